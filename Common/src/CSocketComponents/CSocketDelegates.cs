using System.Net;
using System.Net.Sockets;

namespace CSocketComponents
{
    /// <summary>
    /// Состояние сервера сокетов
    /// </summary>
    public enum SStates
    {
        stoped,
        runing,
        beginstoped
    }

    /// <summary>
    /// Кодировка передаваемых данных
    /// </summary>
    public enum EncodingState
    {
        Default,
        ASCII,
        Unicode,
        UTF32,
        UTF8,
        UTF7,
        BigEndianUnicode
    }

    public delegate void AddressFamilyChange(AddressFamily value);
    public delegate void EncodingTypeChange(EncodingState value);
    public delegate void SocketTypeChange(SocketType value);
    public delegate void ProtocolTypeChange(ProtocolType value);
    public delegate void SocketFlagsChange(SocketFlags value);
    public delegate void BufferChange(int value);
    public delegate void TimeoutChange(int value);
    public delegate void SendMessage(IPEndPoint point, byte[] message, int count);
    public delegate void SendMessageRef(ref byte[] message);
    public delegate void SocketServerStateChange(SStates state);
    public delegate void ClientConnected(IPEndPoint point);
    public delegate void ClientDisonnected(IPEndPoint point);
    public delegate void ReciveMessage(byte[] message, IPEndPoint point);
    public delegate void ClientReciveMessage(byte[] message, IPEndPoint point, string key);
}
