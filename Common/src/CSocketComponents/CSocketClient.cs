using System;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;

namespace CSocketComponents
{
    /// <summary>
    /// Клиентский сокет: подключается к серверу RemoteHost:RemotePort и принимает его сообщения.
    /// </summary>
    [ToolboxItem(true)]
    public class CSocketClient : CSocketRecive
    {
        [Description("Событие возникает после подключения к серверу")]
        [Category("Events")]
        public event ClientConnected OnConnected;
        [Description("Событие возникает при получении сообщения от сервера")]
        [Category("Events")]
        public event ReciveMessage OnReciveMessage;

        [Description("Адрес сервера")]
        public string RemoteHost
        {
            get { return m_Host; }
            set { m_Host = value; }
        }

        [Description("Номер порта сервера")]
        public int RemotePort
        {
            get { return m_portNumber; }
            set { m_portNumber = value; }
        }

        /// <summary>
        /// Подключение к серверу; false, если подключиться не удалось (ошибка передаётся в OnErrorOccurs).
        /// </summary>
        public bool Open()
        {
            DoInit();
            if (!createSocket())
                return false;
            try
            {
                h_socket.Connect(m_Host, m_portNumber);
            }
            catch (Exception err)
            {
                raiseErrorEvent(err.Message);
                return false;
            }
            mActive = true;
            WaitForData(h_socket);
            OnConnectedInternal();
            if (OnConnected != null)
                OnConnected(getIPEndPointRemote());
            return true;
        }

        public bool Close()
        {
            return base.Close(false);
        }

        protected override void DoGetMessage(byte[] message, int length, IPEndPoint point)
        {
            if (OnReciveMessage != null)
                OnReciveMessage(message, point);
        }
    }
}
