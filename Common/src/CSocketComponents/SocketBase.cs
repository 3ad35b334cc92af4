/*
 * Declares a receive buffer holder, a small key and data record, and the receiving socket class
 * that server items build on. CSocketRecive adds send overloads that pass straight to SendSoc,
 * plus endpoint getters reading h_socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Interfaces;

namespace CSocketComponents
{
    public class SocketPacket
    {
        public System.Net.Sockets.Socket m_currentSocket;
        public byte[] dataBuffer;
        public SocketPacket(int size)
        {
            dataBuffer = new byte[size];
        }
    }

    internal class Buffer
    {
        public int key;
        public string data;
    }

    public class CSocketRecive : CSocketBase
    {
        public CSocketRecive()
            : base()
        {
        }

        public bool Send(byte[] Message)
        {
            return SendSoc(Message);
        }

        public bool Send(string Message)
        {
            return SendSoc(Message);
        }

        /// <summary>
        /// The local endpoint is returned only while Active, whereas the remote getter checks only
        /// that the socket exists.
        /// </summary>
        public IPEndPoint getIPEndPointLocal()
        {
            if (Active)
            {
                return (IPEndPoint)h_socket.LocalEndPoint;
            }
            return null;
        }

        public IPEndPoint getIPEndPointRemote()
        {
            if (h_socket != null)
            {
                return (IPEndPoint)h_socket.RemoteEndPoint;
            }
            return null;
        }


    }
}
