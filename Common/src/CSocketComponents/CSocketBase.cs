/*
 * Wraps a System.Net.Sockets.Socket whose address family, socket type, protocol, flags, buffer
 * size and text encoding can each be set, and raises a change event for every setting; handlers go
 * through m_Parent.Invoke when m_Parent reports InvokeRequired, and are called directly otherwise.
 * Receiving is a chain of BeginReceive calls. WaitForData posts one, and DoDataReceived copies the
 * bytes into Packets, signals eventDataRecieved and posts the next. A BackgroundWorker started by
 * OnConnectedInternal or createSocket(ref Socket) waits on that signal and hands each queued chunk
 * to the overridable DoGetMessage. Sending goes from SendSoc to _Send, which starts BeginSend;
 * _SendAsyncCallBack reports success or failure. Close and Dispose cancel the worker and set the
 * signal before the socket is closed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;

using Interfaces;

using Torsalin.ReferenceCollector;

using Torsalin.Interfaces.Logging;

namespace CSocketComponents {
    [ToolboxItem(false)]
    public class CSocketBase : IAsynchronousMethod, IDisposable {
        /// <summary>
        /// Holds the message text that _SendAsyncCallBack logs when a send fails.
        /// </summary>
        internal static class Vacab {
            public static string socketError = "Системная ошибка при выполнения операции, связанной с использованием сетевого интерфейса";
        }

        [Description("Событие возникает при смене схемы адресации")]
        [Category("Events")]
        public event AddressFamilyChange OnAddressFamilyChanged;
        [Description("Событие возникает при смене алгоритма шифрования данных")]
        [Category("Events")]
        public event EncodingTypeChange OnEncodingTypeChanged;
        [Description("Событие возникает при смене типа объекта сокета")]
        [Category("Events")]
        public event SocketTypeChange OnSocketTypeChanged;
        [Description("Событие возникает при смене протокола")]
        [Category("Events")]
        public event ProtocolTypeChange OnProtocolTypeChanged;
        [Description("Событие возникает при смене постоянные значения для сообщений Socket")]
        [Category("Events")]
        public event SocketFlagsChange OnSocketFlagsChanged;
        [Description("Событие возникает после отправки сообщения")]
        [Category("Events")]
        public event SendMessage OnSendMessage;
        /// <summary>
        /// Raised through raiseNotificationEvent when _Send finds the socket not connected, or when
        /// _SendAsyncCallBack catches an exception; both calls pass 0 as the byte count.
        /// </summary>
        public event SendMessage OnSendMessageFail;
        [Description("Событие возникает перед отправкой сообщения")]
        [Category("Events")]
        public event SendMessageRef OnSendMessageBefore;
        [Description("Событие возникает при изменении размера буфера для отправки/приема сообщений")]
        [Category("Events")]
        public event BufferChange OnBufferSizeChanged;
        [Description("Событие возникает при изменении размера буфера для отправки сообщений")]
        [Category("Events")]
        public event TimeoutChange OnSendTimeoutChanged;
        [Description("Событие возникает при изменении размера буфера для отправки сообщений")]
        [Category("Events")]
        public event TimeoutChange OnReceiveTimeoutChanged;
        /// <summary>
        /// Raised with the remote endpoint by WaitForData and DoDataReceived when a receive fails
        /// or the socket is no longer connected; exceptions thrown by handlers are swallowed there.
        /// </summary>
        public virtual event ClientDisonnected OnConnectionLost;

        /// <summary>
        /// Set once, when the instance is constructed.
        /// </summary>
        public DateTime DateCreated = DateTime.Now;

        protected int m_portNumber = 2006;
        AddressFamily m_addressFamily = AddressFamily.InterNetwork;
        SocketType m_socketType = SocketType.Stream;
        ProtocolType m_protocolType = ProtocolType.Tcp;
        /// <summary>
        /// Used both for the socket's send and receive buffer sizes in createSocket and for the
        /// size of each receive buffer in WaitForData, so one receive callback delivers at most
        /// 8196 bytes.
        /// </summary>
        int m_BufferSize = 8196;

        /// <summary>
        /// Runs WorkerTickets_DoWork. Close requests its cancellation, and Dispose disposes it and
        /// sets it to null.
        /// </summary>
        BackgroundWorker WorkerTickets = new BackgroundWorker();
        /// <summary>
        /// Queue of received chunks, each a DictionaryEntry holding the sender's IPEndPoint and a
        /// byte array; every read and write of it happens inside lock (Packets).
        /// </summary>
        Collection<DictionaryEntry> Packets = new Collection<DictionaryEntry>();
        /// <summary>
        /// AutoReset signal. DoDataReceived sets it after queuing, and Close and Dispose set it to
        /// wake the worker; each WaitOne lets one waiter through and resets it.
        /// </summary>
        System.Threading.EventWaitHandle eventDataRecieved = new EventWaitHandle(false, EventResetMode.AutoReset);

        /// <summary>
        /// The worker is only wired up here. It is started later, once a connection exists, by
        /// OnConnectedInternal or createSocket(ref Socket).
        /// </summary>
        public CSocketBase() {
            stoped = false;
            WorkerTickets.WorkerSupportsCancellation = true;
            WorkerTickets.DoWork += WorkerTickets_DoWork;
        }

        /// <summary>
        /// WorkerTickets is nulled before the event is set, so a worker blocked in WaitOne wakes
        /// and fails its loop test WorkerTickets != null. The socket is closed through Close(false)
        /// only while Active.
        /// </summary>
        public virtual void Dispose() {
            stoped = true;
            if (WorkerTickets != null) {
                WorkerTickets.Dispose();
                WorkerTickets = null;
            }

            if (eventDataRecieved != null) {
                eventDataRecieved.Set();
            }

            if (Active) {
                Close(false);
            }
        }

        /// <summary>
        /// The finalizer runs the same Dispose path, so an instance that was never disposed still
        /// calls Close on an active socket when it is collected.
        /// </summary>
        ~CSocketBase() {
            this.Dispose();
        }

        /// <summary>
        /// Возвращает состояние подключения Socket
        /// </summary>
        [Browsable(false)]
        public bool Connected {
            get {
                if (h_socket == null) {
                    return false;
                } else {
                    return h_socket.Connected;
                }
            }
        }

        /// <summary>
        /// Задает размер буфера для отправки/приема сообщения
        /// </summary>
        [Browsable(false)]
        public int BufferSize {
            get {
                return m_BufferSize;
            }
            // The change event fires only when the value actually differs. A new size reaches the
            // OS buffers only at the next createSocket, and the receive buffer only at the next
            // WaitForData.
            set {
                if (m_BufferSize != value) {
                    m_BufferSize = value;
                    if (OnBufferSizeChanged != null) {
                        if (m_Parent.InvokeRequired) {
                            m_Parent.Invoke(OnBufferSizeChanged, new object[] { value });
                        } else {
                            OnBufferSizeChanged.Invoke(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// _Send adds the full array length when BeginSend is started, not when the send completes.
        /// </summary>
        long dataCountSent = 0;

        /// <summary>
        /// Статистика посланных данных
        /// </summary>
        [Description("Статистика посланных данных")]
        public long DataCountSent {
            get {
                return dataCountSent;
            }
        }

        /// <summary>
        /// DoDataReceived adds each non-zero EndReceive count.
        /// </summary>
        long dataCountRecv = 0;

        [Description("Статистика принятых данных")]
        public long DataCountRecv {
            get {
                return dataCountRecv;
            }
        }

        /// <summary>
        /// Задает таймаут отправки сообщения
        /// </summary>
        [Browsable(false)]
        public int SendTimeout {
            get {
                if (h_socket != null) {
                    return h_socket.SendTimeout;
                } else {
                    return 0;
                }
            }
            // With no socket, the getter returns 0 and a set is dropped instead of stored, so a
            // timeout has to be set after createSocket. A Socket newly built by createSocket
            // starts with its own default timeout.
            set {
                if (h_socket != null && h_socket.SendTimeout != value) {
                    h_socket.SendTimeout = value;
                    if (OnSendTimeoutChanged != null) {
                        if (m_Parent.InvokeRequired) {
                            m_Parent.Invoke(OnSendTimeoutChanged, new object[] { value });
                        } else {
                            OnSendTimeoutChanged.Invoke(value);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Задает таймаут приема сообщения
        /// </summary>
        [Browsable(false)]
        public int ReceiveTimeout {
            get {
                if (h_socket != null) {
                    return h_socket.ReceiveTimeout;
                } else {
                    return 0;
                }
            }
            // Follows the same rules as SendTimeout: the value applies only to an existing socket
            // and is lost when createSocket builds a new one.
            set {
                if (h_socket != null && h_socket.ReceiveTimeout != value) {
                    h_socket.ReceiveTimeout = value;
                    if (OnReceiveTimeoutChanged != null) {
                        if (m_Parent.InvokeRequired) {
                            m_Parent.Invoke(OnReceiveTimeoutChanged, new object[] { value });
                        } else {
                            OnReceiveTimeoutChanged.Invoke(value);
                        }
                    }
                }
            }
        }

        protected string m_Host;
        /// <summary>
        /// The current socket. It is null before createSocket and after Close, and createSocket may
        /// replace it.
        /// </summary>
        protected Socket h_socket;
        protected int CriticalSection;
        /// <summary>
        /// WaitForData creates this once and reuses it for every BeginReceive.
        /// </summary>
        protected AsyncCallback pfnWorkerCallBack;

        /// <summary>
        /// Задает схему адресации, которую может использовать экземпляр класса Socket
        /// </summary>
        [Description(@"Задает схему адресации, которую может использовать экземпляр класса Socket")]
        public AddressFamily addressFamily {
            get {
                return m_addressFamily;
            }
            // The new value takes effect only when createSocket next builds a Socket; an existing
            // socket keeps its address family.
            set {
                if (m_addressFamily != value) {
                    m_addressFamily = value;
                    if (OnAddressFamilyChanged != null) {
                        if (m_Parent.InvokeRequired) {
                            m_Parent.Invoke(OnAddressFamilyChanged, new object[] { value });
                        } else {
                            OnAddressFamilyChanged.Invoke(value);
                        }
                    }
                }
            }
        }

        EncodingState m_EncodingState = EncodingState.Default;

        /// <summary>
        /// Алгоритм шифрования
        /// </summary>
        [Description(@"Алгоритм шифрования")]
        public EncodingState EncodingType {
            get {
                return m_EncodingState;
            }
            // Selects the Encoding used by String2byte and by SendSoc(byte[], bool). Received
            // bytes reach DoGetMessage without being decoded.
            set {
                if (m_EncodingState != value) {
                    m_EncodingState = value;
                    if (OnEncodingTypeChanged != null) {
                        if (m_Parent.InvokeRequired) {
                            m_Parent.Invoke(OnEncodingTypeChanged, new object[] { value });
                        } else {
                            OnEncodingTypeChanged.Invoke(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// IP адрес
        /// </summary>
        [Description(@"IP адрес")]
        public EndPoint RemotePoint {
            // Returns null unless a socket exists and reports Connected.
            get {
                if (h_socket != null && h_socket.Connected) {
                    return h_socket.RemoteEndPoint;
                }
                return null;
            }
        }

        /// <summary>
        /// Указывает тип используемого объекта Socket
        /// </summary>
        public SocketType socketType {
            get {
                return m_socketType;
            }
            // Like addressFamily and protocolType, this is read only when createSocket constructs
            // a Socket.
            set {
                if (m_socketType != value) {
                    m_socketType = value;
                    if (OnSocketTypeChanged != null) {
                        if (m_Parent.InvokeRequired) {
                            m_Parent.Invoke(OnSocketTypeChanged, new object[] { value });
                        } else {
                            OnSocketTypeChanged.Invoke(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Задает протокол поддержки для экземпляра класса Socket.
        /// </summary>
        public ProtocolType protocolType {
            get {
                return m_protocolType;
            }
            set {
                if (m_protocolType != value) {
                    m_protocolType = value;
                    if (OnProtocolTypeChanged != null) {
                        if (m_Parent.InvokeRequired) {
                            m_Parent.Invoke(OnProtocolTypeChanged, new object[] { value });
                        } else {
                            OnProtocolTypeChanged.Invoke(value);
                        }
                    }
                }
            }
        }
        
        SocketFlags m_socketFlags = SocketFlags.None;
        /// <summary>
        /// Указывает постоянные значения для сообщений Socket.
        /// </summary>
        public SocketFlags socketFlags {
            get {
                return m_socketFlags;
            }
            // Passed to every BeginReceive in WaitForData and every BeginSend in _Send.
            set {
                if (m_socketFlags != value) {
                    m_socketFlags = value;
                    if (OnSocketFlagsChanged != null) {
                        if (m_Parent.InvokeRequired) {
                            m_Parent.Invoke(OnSocketFlagsChanged, new object[] { value });
                        } else {
                            OnSocketFlagsChanged.Invoke(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Подготавливает объект Socket для работы
        /// </summary>
        protected bool createSocket() {
            // A new socket is made when none exists, or when the old one is bound but no longer
            // connected; a connected socket is shut down, closed and replaced; otherwise the
            // current socket is reused.
            if (h_socket == null || (h_socket.IsBound && !h_socket.Connected)) {
                try {
                    h_socket = new Socket(addressFamily, socketType, protocolType);
                } catch (SocketException err) {
                    raiseErrorEvent(err.Message);
                    return false;
                }
            } else {
                // Reached when the socket is either connected or not yet bound. Shutdown errors
                // are ignored. Only a socket that was connected is closed and rebuilt; an unbound
                // one is kept as it is.
                if (h_socket != null) {
                    bool wasConnected = h_socket.Connected;
                    try {
                        h_socket.Shutdown(SocketShutdown.Both);
                    } catch {
                    }
                    if (wasConnected) {
                        h_socket.Close();
                        h_socket = null;
                        try {
                            h_socket = new Socket(addressFamily, socketType, protocolType);
                        } catch (SocketException err) {
                            raiseErrorEvent(err.Message);
                            return false;
                        }
                    }
                }
            }
            // Установка буфера
            h_socket.SendBufferSize = m_BufferSize;
            // The buffer sizes are applied to whichever socket is kept or built above.
            h_socket.ReceiveBufferSize = m_BufferSize;

            // Clears a signal left over from an earlier Close or Dispose, so the worker does not
            // wake to a stale set.
            eventDataRecieved.Reset();

            return true;            
        }

        /// <summary>
        /// BackgroundWorker.RunWorkerAsync throws when the worker is already busy, so the worker is
        /// started only when idle. After Dispose, WorkerTickets is null and nothing is started.
        /// </summary>
        protected virtual void OnConnectedInternal() {
            if (WorkerTickets != null && 
                !WorkerTickets.IsBusy) {
                WorkerTickets.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Подготавливает объект Socket для работы
        /// </summary>
        protected bool createSocket(ref Socket pSocket) {
            // Adopts pSocket only when no socket is held yet, then marks the object active and
            // starts the worker. This overload sets no buffer sizes.
            mActive = true;
            if (h_socket == null) {
                h_socket = pSocket;
            }

            eventDataRecieved.Reset();

            if (!WorkerTickets.IsBusy) {
                WorkerTickets.RunWorkerAsync();
            }

            return true;
        }

        /// <summary>
        /// Close calls this only for a connected socket and ignores the result, so the socket is
        /// closed even when Shutdown reports an error.
        /// </summary>
        private bool Shutdown() {
            try {
                h_socket.Shutdown(SocketShutdown.Both);
            } catch (SocketException err) {
                raiseErrorEvent(err.Message);
                return false;
            } catch (ObjectDisposedException err) {
                raiseErrorEvent(err.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// isServer lets a socket that is not connected still be closed. A call with isServer false
        /// on a socket that is not connected raises an error and returns false, and h_socket stays
        /// set.
        /// </summary>
        protected virtual bool Close(bool isServer) {
            if (WorkerTickets != null) {
                WorkerTickets.CancelAsync();
            }

            // The signal is set before any check, so a worker blocked in WaitOne wakes and
            // re-tests its loop condition.
            if (eventDataRecieved != null) {
                eventDataRecieved.Set();
            }

            if (h_socket == null) {
                raiseErrorEvent(@"Объект сокета не иницилизирован");
                return false;
            }
            bool bConnected = h_socket.Connected;
            if (isServer | bConnected) {
                if (bConnected) {
                    Shutdown();               
                }
                h_socket.Close();
                h_socket = null;
                mActive = false;
                return true;
            } else {
                raiseErrorEvent(@"Объект сокета не подключен");
            }
            return false;
        }

        /// <summary>
        /// В виде строки получает данные с сервера
        /// </summary>
        protected string getMesage() {
            return null;
        }

        /// <summary>
        /// Преобразует строку в байтовый массив
        /// </summary>
        public byte[] str2byte(string str) {
            // Определение длины строки
            int len = str.Length;
            // Буфер
            byte[] b = new byte[len];
            // Each char is cast to a byte, keeping only its low 8 bits, one byte per char. "AB"
            // gives 65, 66; a char above 255 loses its high byte.
            for (int i = 0; i < len; i++) {
                b[i] = (byte)str[i];
            }
            return b;
        }

        /// <summary>
        /// Преобразует строку в байтовый массив
        /// </summary>
        public byte[] String2byte(string message) {
            System.Text.Encoding enc = null;
            // Unknown EncodingState values also fall back to Encoding.Default.
            switch (m_EncodingState) {
                case EncodingState.Default:
                    enc = System.Text.Encoding.Default;
                    break;
                case EncodingState.ASCII:
                    enc = System.Text.Encoding.ASCII;
                    break;
                case EncodingState.Unicode:
                    enc = System.Text.Encoding.Unicode;
                    break;
                case EncodingState.UTF32:
                    enc = System.Text.Encoding.UTF32;
                    break;
                case EncodingState.UTF8:
                    enc = System.Text.Encoding.UTF8;
                    break;
                case EncodingState.UTF7:
                    enc = System.Text.Encoding.UTF7;
                    break;
                case EncodingState.BigEndianUnicode:
                    enc = System.Text.Encoding.BigEndianUnicode;
                    break;
                default:
                    enc = System.Text.Encoding.Default;
                    break;
            }
            return enc.GetBytes(message);
        }
        /// <summary>
        /// Преобразует байтовый массив в байтовый массив
        /// </summary>
        public static byte[] Byte2Byte(byte[] Message, EncodingState EncodingState) {
            System.Text.Encoding enc = null;
            switch (EncodingState) {
                case EncodingState.Default:
                    enc = System.Text.Encoding.Default;
                    break;
                case EncodingState.ASCII:
                    enc = System.Text.Encoding.ASCII;
                    break;
                case EncodingState.Unicode:
                    enc = System.Text.Encoding.Unicode;
                    break;
                case EncodingState.UTF32:
                    enc = System.Text.Encoding.UTF32;
                    break;
                case EncodingState.UTF8:
                    enc = System.Text.Encoding.UTF8;
                    break;
                case EncodingState.UTF7:
                    enc = System.Text.Encoding.UTF7;
                    break;
                case EncodingState.BigEndianUnicode:
                    enc = System.Text.Encoding.BigEndianUnicode;
                    break;
                default:
                    enc = System.Text.Encoding.Default;
                    break;
            }
            // The input is taken as Encoding.Default bytes and transcoded to the chosen encoding.
            // With EncodingState.Default, source and target encodings are the same.
            return System.Text.Encoding.Convert(System.Text.Encoding.Default, enc, Message);
        }
        /// <summary>
        /// Преобразует байтовый массив в строку
        /// </summary>
        public static string Byte2String(byte[] bytes, EncodingState EncodingState) {
            System.Text.Encoding enc = null;
            switch (EncodingState) {
                case EncodingState.Default:
                    enc = System.Text.Encoding.Default;
                    break;
                case EncodingState.ASCII:
                    enc = System.Text.Encoding.ASCII;
                    break;
                case EncodingState.Unicode:
                    enc = System.Text.Encoding.Unicode;
                    break;
                case EncodingState.UTF32:
                    enc = System.Text.Encoding.UTF32;
                    break;
                case EncodingState.UTF8:
                    enc = System.Text.Encoding.UTF8;
                    break;
                case EncodingState.UTF7:
                    enc = System.Text.Encoding.UTF7;
                    break;
                case EncodingState.BigEndianUnicode:
                    enc = System.Text.Encoding.BigEndianUnicode;
                    break;
                default:
                    enc = System.Text.Encoding.Default;
                    break;
            }
            // Decodes with the chosen encoding; unknown values use Encoding.Default.
            return enc.GetString(bytes);
        }

        /// <summary>
        /// Posts one receive into a fresh SocketPacket of m_BufferSize bytes, and DoDataReceived
        /// posts the next one. A SocketException here is treated as a lost connection: the error is
        /// raised, OnConnectionLost is tried and the whole object is disposed. Other exceptions are
        /// only reported.
        /// </summary>
        protected void WaitForData(Socket soc) {
            if (soc != null) {
                try {
                    if (pfnWorkerCallBack == null) {
                        pfnWorkerCallBack = new AsyncCallback(DoDataReceived);
                    }
                    SocketPacket theSocPkt = new SocketPacket(m_BufferSize);
                    theSocPkt.m_currentSocket = soc;
                    soc.BeginReceive(theSocPkt.dataBuffer, 0, theSocPkt.dataBuffer.Length, m_socketFlags, pfnWorkerCallBack, theSocPkt);
                } catch (SocketException err) {
                    raiseErrorEvent(err.Message);
                    try {
                        if (OnConnectionLost != null) {
                            OnConnectionLost.Invoke(h_socket.RemoteEndPoint as IPEndPoint);
                        }
                    } catch (Exception) {
                    }
                    this.Dispose();
                } catch (Exception err) {
                    raiseErrorEvent(err.Message);
                }
            }
        }

        /// <summary>
        /// Called on the worker thread, inside lock (Packets), for each queued chunk with its
        /// length and sender. The base version does nothing.
        /// </summary>
        protected virtual void DoGetMessage(byte[] message, int length, IPEndPoint point) {
        }
        /// <summary>
        /// Событие приема сообщения
        /// </summary>
        private void DoDataReceived(IAsyncResult asyn) {
            try {
                // Blocks until the operation has finished before EndReceive is called.
                asyn.AsyncWaitHandle.WaitOne();
                SocketPacket theSocPkt = (SocketPacket)asyn.AsyncState;
                int iRx = 0;

                iRx = theSocPkt.m_currentSocket.EndReceive(asyn);
                // Only non-zero counts are added to the total and queued. The copy trims the
                // buffer: 10 bytes received into an 8196-byte buffer give a 10-byte array.
                if (iRx != 0) {
                    dataCountRecv += iRx;
                    byte[] bb = new byte[iRx];
                    System.Array.Copy(theSocPkt.dataBuffer, bb, iRx);

                    lock (Packets) {
                        DictionaryEntry de = new DictionaryEntry(((SocketPacket)asyn.AsyncState).m_currentSocket.RemoteEndPoint as IPEndPoint, bb);
                        Packets.Add(de);
                        // Set inside the lock after Add, so when the worker wakes the entry is
                        // already in the queue.
                        eventDataRecieved.Set();
                    }
                }

                if (theSocPkt.m_currentSocket != null && theSocPkt.m_currentSocket.Connected) {
                    // After a zero-byte read on a socket that still reports Connected, it waits
                    // 100 ms and sends one zero byte before posting the next receive. If that Send
                    // throws, the catch below treats it as a lost connection.
                    if (iRx == 0) {
                        Thread.Sleep(100);
                        theSocPkt.m_currentSocket.Send(new byte[1]);
                    }
                    WaitForData(theSocPkt.m_currentSocket);
                } else {
                    try {
                        if (OnConnectionLost != null) {
                            OnConnectionLost.Invoke(((SocketPacket)asyn.AsyncState).m_currentSocket.RemoteEndPoint as IPEndPoint);
                        }
                    } catch (Exception) {
                    }
                    raiseErrorEvent("Потеряно соединение с {0}");
                    // Only the object's own socket is closed; for any other socket the receive
                    // chain simply ends here.
                    if (theSocPkt.m_currentSocket == h_socket) {
                        Close(true);
                    }
                }
            } catch (Exception err) {
                // Any exception, including one from EndReceive on a closed socket, is logged and
                // handled as a lost connection, and no further receive is posted.
                Common.Plugin.AdvLogSystem.AddLogRecord("Потеря соединения...", null, Interfaces.Plugin.LogRecordType.Error, err.Message, err.Source, err.StackTrace);
                try {
                    if (OnConnectionLost != null) {
                        OnConnectionLost.Invoke(((SocketPacket)asyn.AsyncState).m_currentSocket.RemoteEndPoint as IPEndPoint);
                    }
                } catch (Exception) {
                }
                raiseErrorEvent("Потеряно соединение с {0}");
                if (((SocketPacket)asyn.AsyncState).m_currentSocket == h_socket) {
                    Close(true);
                }
            }
        }
        bool stoped = false;
        /// <summary>
        /// Runs on the worker thread while the socket is connected. Each wake-up drains the whole
        /// queue under the lock, calling DoGetMessage for every entry, then clears it; if it wakes
        /// to an empty queue it sleeps 50 ms. An exception from DoGetMessage is logged through
        /// RC.Get&lt;ILog&gt;(), and the remaining entries are still delivered.
        /// </summary>
        private void WorkerTickets_DoWork(object sender, DoWorkEventArgs e) {
            while (WorkerTickets != null && (!WorkerTickets.CancellationPending || stoped) && h_socket.Connected) {
                eventDataRecieved.WaitOne();

                lock (Packets) {
                    if (Packets.Count > 0) {
                        foreach (DictionaryEntry pair in Packets) {
                            byte[] bb = pair.Value as byte[];

                            try {
                                DoGetMessage(bb, bb.Length, pair.Key as IPEndPoint);
                            } catch (Exception err) {
                                RC.Get<ILog>().Error(err);
                            }
                        }
                        Packets.Clear();
                    } else {
                        Thread.Sleep(50);
                    }
                }
            }
        }

        /// <summary>
        /// Отправка данных
        /// </summary>
        protected bool SendSoc(byte[] Message) {
            // Sends the bytes as given, with no re-encoding.
            return _Send(Message);
        }
        protected bool SendSoc(byte[] Message, bool Encode) {
            // Message is transcoded from Encoding.Default to the EncodingType encoding before it
            // is sent.
            return _Send(Byte2Byte(Message, m_EncodingState));
        }
        /// <summary>
        /// Отправка данных
        /// </summary>
        protected bool SendSoc(string Message) {
            // Encodes the string with the EncodingType encoding.
            return _Send(String2byte(Message));
        }
        /// <summary>
        ///  Отправка сообщения
        /// </summary>
        private bool _Send(byte[] Message) {
            // Returns true once BeginSend has started, not once the bytes are delivered; the
            // outcome arrives later in _SendAsyncCallBack. The array is passed as the async state
            // so the callback can report which message was sent.
            try {
                if (h_socket != null) {
                    if (h_socket.Connected) {
                        if (OnSendMessageBefore != null) {
                            if (m_Parent.InvokeRequired) {
                                m_Parent.Invoke(OnSendMessageBefore, new object[] { Message });
                            } else {
                                OnSendMessageBefore.Invoke(ref Message);
                            }
                        }
                        h_socket.BeginSend(Message, 0, Message.Length, socketFlags, new AsyncCallback(this._SendAsyncCallBack), Message);
                        dataCountSent += Message.Length;
                        return true;
                    } else {
                        raiseErrorEvent("Подключение не активно");
                        // A socket that is not connected gets both an error event and
                        // OnSendMessageFail with a count of 0.
                        raiseNotificationEvent(OnSendMessageFail, false, h_socket.RemoteEndPoint, Message, 0);
                        return false;
                    }
                } else {
                    raiseErrorEvent("Объект сокета не иницилизирован");
                    return false;
                }
            } catch (SocketException err) {
                raiseErrorEvent(err.Message);
                return false;
            } catch (Exception err) {
                raiseErrorEvent(err.Message);
                return false;
            }
        }
        /// <summary>
        /// Обработчик события передачи сообщения от сервера к клиенту
        /// </summary>
        private void _SendAsyncCallBack(IAsyncResult ar) {
            try {
                ar.AsyncWaitHandle.WaitOne();
                // EndSend is called only while h_socket is set and connected, so a send that
                // finishes after Close is neither ended nor reported. bytecount is the count
                // EndSend returns.
                if (h_socket != null && h_socket.Connected) {
                    int bytecount = h_socket.EndSend(ar);
                    if (OnSendMessage != null) {
                        OnSendMessage.Invoke(h_socket.RemoteEndPoint as IPEndPoint, (byte[])ar.AsyncState, bytecount);
                    }
                }
            } catch (System.Exception err) {
                try {
                    // Failures are logged under Vacab.socketError and reported through
                    // OnSendMessageFail with a count of 0; any error raised while reporting is
                    // swallowed.
                    Common.Plugin.AdvLogSystem.AddLogRecord(Vacab.socketError, null, Interfaces.Plugin.LogRecordType.System, err.Message, err.Source, err.StackTrace);
                    raiseNotificationEvent(OnSendMessageFail, false, h_socket.RemoteEndPoint, ar.AsyncState, 0);
                } catch {
                }
            }
        }
    }
}
