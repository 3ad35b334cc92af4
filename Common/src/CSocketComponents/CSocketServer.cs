/*
 * Runs a listening socket server and keeps a locked list of connected client items. Open resolves
 * the host, binds, listens and starts an accept loop. Each accepted socket becomes a CSocketItem
 * with a counter key and is added to the list with its events wired back to this server; the loop
 * re-arms itself in a finally block. Messages, errors and lost connections from items come back
 * out as server events, and a lost connection prunes disconnected items. Send, SendTo and the
 * lookups scan the list under LockConnectionList, and Close shuts every item and then the
 * listening socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Interfaces;

namespace CSocketComponents
{
    [ToolboxItem(true)]
    public class CSocketServer : CSocketBase
    {
        #region Events
        [Description("Событие возникает когда статус сревера изменяется")]
        [Category("Events")]
        public event SocketServerStateChange OnStateChanged;
        [Description("Событие возникает когда подключается новый пользователь")]
        [Category("Events")]
        public event ClientConnected OnClientConnected;
        [Description("Событие возникает когда пользователь получает сообщение")]
        [Category("Events")]
        public event ReciveMessage OnClientReciveMessage;
        [Description("Событие возникает когда пользователь отключается")]
        [Category("Events")]
        public override event ClientDisonnected OnConnectionLost;
        #endregion
        /// <summary>
        /// Guards _connectionList, since the accept callback adds items on another thread while
        /// callers read and send. Count, Connections and RemoveConnection read or change the list
        /// without taking it.
        /// </summary>
        object LockConnectionList = new object();
        private Collection<CSocketItem> _connectionList = new Collection<CSocketItem>();
        /// <summary>
        /// Read and incremented only in DoClientConnect. Only one accept is outstanding at a time,
        /// because the next one is started in that method's finally block.
        /// </summary>
        private int _nextKey = 0;
        SStates m_state;
        public CSocketServer()
            : base()
        {
            State = SStates.stoped;
        }

        [Browsable(false)]
        public int Count
        {
            get { return _connectionList.Count; }
        }

        public Collection<CSocketItem> Connections
        {
            get { return _connectionList; }
        }





        /// <summary>
        /// Setter only: writing stores the state and raises OnStateChanged. The event goes through
        /// m_Parent.Invoke when called off the parent's thread. getState reads the stored value.
        /// </summary>
        private SStates State
        {
            set
            {
                m_state = value;
                if (OnStateChanged != null)
                {
                    if (this.m_Parent.InvokeRequired) this.m_Parent.Invoke(OnStateChanged, new object[] { m_state });
                    else OnStateChanged(m_state);
                }
            }
        }
        public SStates getState()
        {
            return m_state;
        }
        /// <summary>
        /// Every failure, including a null socket, is reported through raiseErrorEvent and turned
        /// into false rather than thrown.
        /// </summary>
        private Boolean _bind(IPEndPoint hostEndPoint)
        {
            try
            {
                if (h_socket != null) h_socket.Bind(hostEndPoint);
                else
                {
                    raiseErrorEvent("Объект сокета не иницилизирован");
                    return false;
                }
            }
            catch (ArgumentNullException e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            catch (SocketException e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            catch (ObjectDisposedException e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            catch (System.Security.SecurityException e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            catch (Exception e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Puts h_socket into listening mode with the given backlog, and reports failures as false
        /// in the same way as _bind.
        /// </summary>
        private Boolean _listen(int backlog)
        {
            try
            {
                if (h_socket != null) h_socket.Listen(backlog);
                else
                {
                    raiseErrorEvent("Объект сокета не иницилизирован");
                    return false;
                }
            }
            catch (SocketException e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            catch (ObjectDisposedException e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            catch (Exception e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only stored here; it takes effect at the next Open, which builds the endpoint from it.
        /// </summary>
        [Description("номер порта для сервера")]
        public int LocalPort
        {
            get { return m_portNumber; }
            set
            {
                m_portNumber = value;
            }
        }
        /// <summary>
        /// Steps run in order and stop at the first failure with an error event and false: create
        /// socket, build endpoint, bind, listen with a backlog of 4, begin accepting. Only full
        /// success sets the state to runing.
        /// </summary>
        public Boolean Open()
        {
            DoInit();
            if (createSocket())
            {
                IPEndPoint hostEndPoint;
                // A literal IP address is used as is. Otherwise an empty host means all local
                // interfaces, and a name is resolved through DNS.
                if (!IPAddress.TryParse(m_Host, out var ipAddr))
                {
                    try
                    {
                        if (string.IsNullOrEmpty(m_Host))
                        {
                            hostEndPoint = new IPEndPoint(IPAddress.Any, m_portNumber);
                        }
                        else
                        {
                            IPAddress[] ipAddress = Dns.GetHostAddresses(this.m_Host);
                            // Starts from the first resolved address, then the loop replaces it
                            // with each IPv4 address in turn, so the last IPv4 entry wins.
                            // Example: results [IPv6 a, IPv4 b, IPv4 c] give c. An empty result
                            // throws here and is caught below.
                            hostEndPoint = new IPEndPoint(ipAddress[0], m_portNumber);
                            foreach (IPAddress ip in ipAddress)
                            {
                                if (ip.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    hostEndPoint = new IPEndPoint(ip, m_portNumber);
                                }
                            }
                        }
                    }
                    catch (SocketException e)
                    {
                        raiseErrorEvent(e.Message);
                        return false;
                    }
                    catch (ArgumentException e)
                    {
                        raiseErrorEvent(e.Message);
                        return false;
                    }
                    catch (Exception e)
                    {
                        raiseErrorEvent(e.Message);
                        return false;
                    }
                }
                else hostEndPoint = new IPEndPoint(ipAddr, m_portNumber);
                if (_bind(hostEndPoint))
                {
                    if (_listen(4))
                    {
                        if (_beginAccept())
                        {
                            State = SStates.runing;
                            return true;
                        }
                        else
                        {
                            raiseErrorEvent("Не удалось начать асинхронную операцию, чтобы принять попытку входящего подключения");
                            return false;
                        }
                    }
                    else
                    {
                        raiseErrorEvent("Не удалось устанавливить объект Socket в состояние прослушивания");
                        return false;
                    }
                }
                else
                {
                    raiseErrorEvent("Не удалось связать объект Socket с локальной конечной точкой");
                    return false;
                }
            }
            else
            {
                raiseErrorEvent("Не удалось инициализировать новый экземпляр класса Socket");
                return false;
            }
        }
        /// <summary>
        /// Starts one asynchronous accept with DoClientConnect as the callback. A failure is
        /// reported and returns false.
        /// </summary>
        private Boolean _beginAccept()
        {
            try
            {
                if (h_socket != null) h_socket.BeginAccept(new AsyncCallback(DoClientConnect), h_socket);
                else
                {
                    raiseErrorEvent("Объект сокета не иницилизирован");
                    return false;
                }
            }
            catch (Exception e)
            {
                raiseErrorEvent(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs once per accept: it ends the accept, wraps the new socket and then, in finally,
        /// starts the next accept. This keeps the loop going after errors too.
        /// </summary>
        private void DoClientConnect(IAsyncResult asyn)
        {
            try
            {
                asyn.AsyncWaitHandle.WaitOne();
                Socket workerSocket = null;
                try
                {
                    workerSocket = h_socket.EndAccept(asyn);
                }
                catch (SocketException e)
                {
                    // Only error code 10054 is swallowed, leaving workerSocket null so no item is
                    // created. Any other socket error goes to the outer handlers.
                    if (e.ErrorCode != 10054) throw e;
                }
                if (workerSocket != null)
                {
                    IPEndPoint point = (IPEndPoint)workerSocket.RemoteEndPoint;
                    // The key is a running counter that is never reused, so a key stays unique
                    // after earlier clients have been removed.
                    string key = Convert.ToString(_nextKey++);
                    CSocketItem connection = new CSocketItem(this, ref workerSocket, key);
                    AddConnection(connection);
                    // Raised directly on the accept callback's thread, not marshalled through
                    // m_Parent as state changes are.
                    if (OnClientConnected != null) OnClientConnected(point);
                }
            }
            catch (ObjectDisposedException e)
            {
                raiseErrorEvent(e.Message);
            }
            catch (SocketException e)
            {
                raiseErrorEvent(e.Message);
            }
            catch (Exception e)
            {
                raiseErrorEvent(e.Message);
            }
            finally
            {
                _beginAccept();
            }
        }

        /// <summary>
        /// Subscribes the server to the item's message, error and lost-connection events before
        /// adding it under the lock. Items passed in from outside get the same forwarding as
        /// accepted ones.
        /// </summary>
        public void AddConnection(CSocketItem item)
        {
            item.OnClientReciveMessage += DoClientReciveMessage;
            item.OnErrorOccurs += DoErrorOccurs;
            item.OnConnectionLost += item_OnConnectionLost;
            lock (LockConnectionList)
            {
                Connections.Add(item);
            }
        }

        /// <summary>
        /// A lost connection on any item triggers a sweep that removes every item whose Connected
        /// is false, not just the sender. The index advances only when nothing was removed, because
        /// a removal shifts the next item into slot i. The server event is then raised outside the
        /// lock.
        /// </summary>
        void item_OnConnectionLost(IPEndPoint info)
        {
            lock (LockConnectionList)
            {
                int i = 0;
                while (_connectionList.Count != i)
                {
                    if (!_connectionList[i].Connected)
                    {
                        RemoveConnection(_connectionList[i]);
                    }
                    else i++;
                }
            }

            if (OnConnectionLost != null) OnConnectionLost(info);
        }

        /// <summary>
        /// Takes no lock itself; inside this class it is called only from item_OnConnectionLost
        /// while the lock is held.
        /// </summary>
        public void RemoveConnection(CSocketItem item)
        {
            _connectionList.Remove(item);
        }

        /// <summary>
        /// Only errors with a positive Errno are passed up; zero or negative ones are dropped.
        /// </summary>
        private void DoErrorOccurs(CBaseError ErrorObject)
        {
            if (ErrorObject.Errno > 0) base.raiseErrorEvent(ErrorObject);
        }
        private void DoClientReciveMessage(byte[] message, IPEndPoint point, string key)
        {
            // Drops the key and forwards just the message and endpoint. The message is dropped
            // when no handler is attached.
            if (OnClientReciveMessage != null) OnClientReciveMessage(message, point);
        }

        /// <summary>
        /// Returns null rather than an empty array when there are no connections. A null item
        /// leaves a null slot at its index.
        /// </summary>
        public string[] getClientKeys()
        {
            lock (LockConnectionList)
            {
                int m_clientCount = _connectionList.Count;
                if (m_clientCount > 0)
                {
                    string[] keys = new string[m_clientCount];
                    for (int i = 0; i < m_clientCount; i++)
                    {
                        if (_connectionList[i] != null) keys[i] = _connectionList[i].Key;
                    }
                    return keys;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the first item with a matching key and returns its local or remote endpoint as
        /// Local selects. Returns null when no key matches.
        /// </summary>
        public IPEndPoint getIPEndPointByKey(string key, Boolean Local)
        {
            lock (LockConnectionList)
            {
                int m_clientCount = _connectionList.Count;
                for (int i = 0; i < m_clientCount; i++)
                {
                    if (_connectionList[i] != null && _connectionList[i].Key == key)
                    {
                        if (Local)
                        {
                            return _connectionList[i].getIPEndPointLocal();
                        }
                        else return _connectionList[i].getIPEndPointRemote();
                    }
                }
            }
            return null;
        }

        public CSocketItem GetConnectionByKey(string key)
        {
            lock (LockConnectionList)
            {
                for (int i = 0; i < _connectionList.Count; i++)
                {
                    if (_connectionList[i].Key == key)
                        return _connectionList[i];

                }
                return null;
            }
        }

        /// <summary>
        /// An item whose check throws is removed, and i is stepped back so the item now at that
        /// index is not skipped.
        /// </summary>
        public CSocketItem GetConnectionByPoint(IPEndPoint point)
        {
            lock (LockConnectionList)
            {
                for (int i = 0; i < _connectionList.Count; i++)
                {
                    try
                    {
                        if (_connectionList[i].Connected && _connectionList[i].getIPEndPointRemote().Equals(point))
                            return _connectionList[i];
                    }
                    catch
                    {
                        _connectionList.RemoveAt(i--);
                    }

                }
                return null;
            }
        }

        /// <summary>
        /// Sends only to the first connected item whose remote endpoint equals point and returns
        /// that send's result. Returns false when nothing matches.
        /// </summary>
        public Boolean SendTo(IPEndPoint point, byte[] message)
        {
            lock (LockConnectionList)
            {
                int m_clientCount = _connectionList.Count;
                for (int i = 0; i < m_clientCount; i++)
                {
                    if (_connectionList[i] != null && _connectionList[i].Connected && Equals(_connectionList[i].getIPEndPointRemote(), point))
                    {
                        return _connectionList[i].Send(message);

                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Broadcasts to each connected item and returns true if at least one send succeeded. A
        /// failed send to one client does not stop the rest.
        /// </summary>
        public Boolean Send(byte[] message)
        {
            Boolean sent = false;
            lock (LockConnectionList)
            {
                foreach (CSocketItem item in _connectionList)
                {
                    if (item != null && item.Connected && item.Send(message)) sent = true;
                }
            }
            return sent;
        }

        /// <summary>
        /// Holds the lock throughout: it sets beginstoped, closes and clears every item, then
        /// closes the listening socket. The state becomes stoped only if that last close succeeds;
        /// otherwise it stays beginstoped and false is returned.
        /// </summary>
        public Boolean Close()
        {
            lock (LockConnectionList)
            {
                State = SStates.beginstoped;
                int m_clientCount = _connectionList.Count;
                for (int i = 0; i < m_clientCount; i++)
                {
                    if (_connectionList[i] != null)
                    {
                        _connectionList[i].Close();
                    }
                }
                _connectionList.Clear();
                if (base.Close(true))
                {
                    State = SStates.stoped;
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Read by the next Open as an IP literal, a host name to resolve, or empty for all
        /// interfaces.
        /// </summary>
        [Description("Адрес локального хоста")]
        public string LocalHost
        {
            get { return m_Host; }
            set
            {
                m_Host = value;
            }
        }
    }
}
