/*
 * Wraps one accepted client socket for the server. The constructor adopts the socket, takes the
 * server's Parent, stores the key and starts waiting for data. Each received message is then
 * raised with the remote endpoint and this item's key, so the server can tell clients apart.
 */
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using Interfaces;

namespace CSocketComponents
{
    [ToolboxItem(false)]
    public class CSocketItem : CSocketRecive
    {
        public event ClientReciveMessage OnClientReciveMessage;
        protected CSocketServer p_Server;
        private string m_Key;
        private Socket _bindedSocket;
        public Socket BindedSocket
        {
            get { return _bindedSocket; }
        }
        public CSocketItem(CSocketServer p_Server, ref Socket p_Socket, string p_key)
        {
            p_Server = p_Server;
            createSocket(ref p_Socket);
            m_Key = p_key;
            m_Parent = p_Server.Parent;
            _bindedSocket = p_Socket;
            WaitForData(p_Socket);
        }

        public string Key
        {
            get
            {
                return m_Key;
            }
            set
            {
                m_Key = value;
            }
        }



        public bool Close()
        {
            if (base.Close(false)) return true;
            else return false;
        }

        /// <summary>
        /// Raises only while a handler is attached and the socket is still connected. The length
        /// and point arguments are not passed on: handlers get the buffer as it is and the endpoint
        /// read from the socket.
        /// </summary>
        protected override void DoGetMessage(byte[] message, int length, IPEndPoint point)
        {
            if (OnClientReciveMessage != null && h_socket != null && h_socket.Connected)
            {
                OnClientReciveMessage(message, h_socket.RemoteEndPoint as IPEndPoint, m_Key);
            }
        }
    }
}
