/*
 * Runs a framed TCP messaging layer that works either as a server accepting many clients or as a
 * client attached to one server, and routes each decoded frame by its two-character sign to a
 * registered server or client context. Incoming bytes are buffered per ServerClient until whole
 * frames are available; frames are then handled under a shared lock. System-sign frames carry echo
 * pings and a database connection string request, while all other frames go to the context whose
 * sign matches. A one-second timer sends keep-alive pings and counts quiet ticks per client to
 * detect silence. Start must be called after WorkingType and the host and port fields are set.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common.Dumper;
using Common.Plugin;
using CSocketComponents;
using Interfaces;
using Interfaces.Plugin;
using Sets;
using DataBaseSQLite;

#endregion

namespace Common.Net
{
    #region Net Core

    /// <summary>
    /// Owns both a server socket and a client socket; WorkingType decides which one Start opens,
    /// Active reports on, and SendData uses when an endpoint is given.
    /// </summary>
    public class NetCore : IDisposable
    {
        public event EventHandler CoreStarted;
        public event ClientConnectStatusChangedDelegate ClientConnected;
        public event ClientConnectStatusChangedDelegate ClientDisconnected;
        public event EventHandler DisconnectedFromServer;
        public event EventHandler ConnectedToServer;

        /// <summary>
        /// Counted in timer ticks, so at the 1000 ms ping interval a client is reported silent
        /// after about 10 seconds without received data.
        /// </summary>
        public const int CONST_SERVERCLIENT_SILENCE_DETECTION_TIMEOUT = 10;

        public const int CONST_PINGALIVE_INTERVAL = 1000;		//	milliseconds
        
		public NetCoreWorkingTypeEnum WorkingType;
		public int LocalPort = CONST_DEFVALUE_PORT;
		public string LocalHost = CONST_DEFVALUE_HOST;
        public const int CONST_DEFVALUE_PORT = 2006;
		public const string CONST_DEFVALUE_HOST = "localhost";
        
        public int RemotePort = CONST_DEFVALUE_PORT;
		public string RemoteHost = CONST_DEFVALUE_HOST;
		public const string CONST_NODE_HOST = "RemoteHost";
		public const string CONST_NODE_PORT = "RemotePort";

		public const string CONST_INI_NETCORE = "NetCore";

		/// <summary>
		/// Used only when WorkingType is AsServer; in client mode the server connection goes
		/// through ClientSocket instead.
		/// </summary>
		private CSocketServer _serverSocket = new CSocketServer();
		private CSocketClient  ClientSocket = new CSocketClient();
		public ServerContextCollection Servers;
		/// <summary>
		/// In server mode this holds one entry per connected endpoint; in client mode it holds a
		/// single entry at index 0 whose buffer reassembles frames from the server.
		/// </summary>
		public ServerClientCollection ServerClients;
		public ClientContextCollection ClientContexts = new ClientContextCollection();

		private Timer _tmrPingAliver;
		#region private fileds

		/// <summary>
		/// Static, so every NetCore instance in the process shares this lock for frame dispatch.
		/// </summary>
		private static readonly object            _syncRoot = new object();
	    private static object _locker = new object();

	    /// <summary>
	    /// Created anew by each GetDBStringFromServer call and signalled by the receive handler
	    /// when the reply arrives.
	    /// </summary>
	    private AutoResetEvent _autoResetGotDBString;
        /// <summary>
        /// Created by client-mode Start before the socket opens, so WaitForConnection has something
        /// to wait on even if the connection completes at once.
        /// </summary>
        private AutoResetEvent _autoResetNetCoreConnected;
        /// <summary>
        /// Set only by client-mode Start and cleared by Stop; while false, the timer tick does
        /// nothing.
        /// </summary>
        private bool _tmrPingAliverEnabled;
        private bool _dataSent;
		private string _recivedDBString;

		#endregion

		private const int CONST_WAIT_FOR_NETCORECONNECTED = 10000;		//	msec
        public NetCore(System.Windows.Forms.Control Parent)
        {

			// The timer runs from construction on, first firing after one interval, but ticks do
			// nothing until _tmrPingAliverEnabled is set.
			_tmrPingAliver = new Timer(_tmrPinAliverTick, null, CONST_PINGALIVE_INTERVAL, CONST_PINGALIVE_INTERVAL);

			Servers = new ServerContextCollection();
			ServerClients = new ServerClientCollection();

        	_serverSocket.setInvokeParent(Parent);
        	ClientSocket.setInvokeParent(Parent);

        	_serverSocket.OnClientReciveMessage += ServerSocket_OnClientReciveMessage;
			_serverSocket.OnClientConnected += ServerSocket_OnClientConnected;
			_serverSocket.OnConnectionLost += ServerSocket_OnConnectionLost;

			ClientSocket.OnReciveMessage += ClientSocket_OnReciveMessage;
			ClientSocket.OnConnected += ClientSocket_OnConnected;
			ClientSocket.OnConnectionLost += ClientSocket_OnDisconnected;
			ClientSocket.OnErrorOccurs += ClientSocket_OnErrorOccurs;
        }
		/// <summary>
		/// The timer is disposed first so that no tick runs against collections that are about to
		/// be nulled; each step checks for null, so repeated calls do nothing more.
		/// </summary>
		public void Dispose()
		{
			if (_tmrPingAliver != null)
			{
				_tmrPingAliver.Dispose();
				_tmrPingAliver = null;
			}

			if (_serverSocket != null)

			{
				_serverSocket.Dispose();
				_serverSocket = null;
			}
			if (Servers != null)
			{
				Servers.Clear();
				Servers = null;
			}
			if (ServerClients != null)
			{
				ServerClients.Clear();
				ServerClients = null;
			}
			if (ClientContexts != null)
			{
				ClientContexts.Clear();
				ClientContexts = null;
			}
			if (ClientSocket != null)
			{
				ClientSocket.Dispose();
				ClientSocket = null;
			}

		}
		~NetCore()
		{
			Dispose();
		}

        /// <summary>
        /// Server mode reports whether the listening socket is running; any other mode reports
        /// whether the client socket is connected.
        /// </summary>
        public bool Active
        {
            get
            {
                if (WorkingType == NetCoreWorkingTypeEnum.AsServer)
                {
                    return _serverSocket.getState() == SStates.runing;
                }
                return ClientSocket.Connected;
            }
        }
		/// <summary>
		/// Returns true only if the chosen socket opened. In server mode a running listener is
		/// stopped and reopened, and an empty LocalHost logs an error and returns false. In client
		/// mode the result comes straight from ClientSocket.Open.
		/// </summary>
		public bool Start()
		{
			if (WorkingType == NetCoreWorkingTypeEnum.AsServer)
			{
				if (_serverSocket.getState() == SStates.runing)
				{
					Stop();
				}
				if (!string.IsNullOrEmpty(LocalHost))
				{
					_serverSocket.LocalPort = LocalPort;
					_serverSocket.LocalHost = LocalHost;

					_serverSocket.protocolType = ProtocolType.Tcp;
					if (_serverSocket.Open())
					{
						if (CoreStarted != null)
						{
							CoreStarted(this, null);
						}
						return true;
					}
				}
				else
				{
					AdvLogSystem.AddLogRecord("Неуказан IP-адрес сетевого интерфейса...", null, LogRecordType.Error);
				}
			}
			else
			{
				// Dropping an earlier connection first means a repeated Start always begins a
				// fresh connection attempt.
				if (ClientSocket.Connected) ClientSocket.Close();

                _autoResetNetCoreConnected = new AutoResetEvent(false);

				ClientSocket.RemotePort = RemotePort;
				ClientSocket.RemoteHost = RemoteHost;

				ClientSocket.protocolType = ProtocolType.Tcp;
                _tmrPingAliverEnabled = true;
				return ClientSocket.Open();
			}
			return false ;
		}
		/// <summary>
		/// Closes both the client connection and the listener whatever the mode; after Dispose the
		/// server socket is null and this only returns true.
		/// </summary>
		public bool Stop()
		{
			if (_serverSocket != null)
			{
                _tmrPingAliverEnabled = false;
				if (ClientSocket != null && ClientSocket.Connected) ClientSocket.Close();
				return _serverSocket.Close();
			}
			return true ;
		}
        #region ServerSocket
        /// <summary>
        /// Runs for every chunk a connected client sends. The chunk is appended to that client's
        /// buffer, every complete frame is extracted, and each frame is then handled while
        /// _syncRoot is still held.
        /// </summary>
        private void ServerSocket_OnClientReciveMessage(byte[] message, IPEndPoint point)
		{
			ArrayList result = new ArrayList();
			lock (_syncRoot)
			{
				if (ServerClients != null)
				{
					ServerClient clientIp = ServerClients[point];
					if (clientIp != null)
					{
					    // Any received data resets the silence counter that the timer tick
					    // increments.
					    clientIp.ResetLastReceiveTicks();
						clientIp.AppendData(message);
						// The loop ends only when GetBuffer leaves the buffer in a state other
						// than AllGot or OverFull, so several frames in one chunk each become a
						// message.
						while (clientIp.BufferState == BufferStateEnum.AllGot || clientIp.BufferState == BufferStateEnum.OverFull)
						{
							HostProtoMessage msg = new HostProtoMessage(clientIp.GetBuffer(), point);
							result.Add(msg);
						}
					}
				}

				if (result.Count > 0)
				{
					foreach (HostProtoMessage msg in result)
					{
						switch (msg.Command)
						{
							case HostProtocolCommandsEnum.EchoPing:
								// The reply carries a fixed four-byte payload; if it cannot be
								// sent, the client is dropped as if its connection were lost.
								if (!SendData(point, CONST_SYSTEM_SIGN, HostProtocolCommandsEnum.EchoPing, new byte[] { 1, 2, 3, 4 }))
								{
									ServerSocket_OnConnectionLost(point);
								}
						    	break;

							case HostProtocolCommandsEnum.GetDBString:
								AdvLogSystem.AddLogRecord(
									string.Format(Vacab.recivedGetDBStringFormClient, point.Address), null, DateTime.Now,
									LogRecordType.Service, null);
									// The connection string is rebuilt from the ini settings on
									// every request, with a timeout of 5 and uselp of 1 when those
									// keys are missing, and sent back as Encoding.Default bytes.
									XMLIniFile ini = new XMLIniFile("ini");

								string DBConnectionString = VDB.GetConnString(
									ini.readString("app", "ConStr", "DataSource"),
									ini.readString("app", "ConStr", "InitialCatalog"),
									ini.readString("app", "ConStr", "FailoverPartner"),
									ini.readInteger("app", "ConStr", "TimeOut", 5),
									ini.readString("app", "ConStr", "login"),
									ini.readString("app", "ConStr", "pass"),
									ini.readInteger("app", "ConStr", "uselp", 1));

							SendData(point, CONST_SYSTEM_SIGN, HostProtocolCommandsEnum.GetDBString,
								Encoding.Default.GetBytes(DBConnectionString));
                                break;

							default:
								// Frames whose sign has no registered server context are dropped.
								if (Servers[msg.Sign] != null)
								{
									if (msg.Command == HostProtocolCommandsEnum.Register)
									{
										// A Register frame joins the sending client to the context
										// named by its sign, so later broadcasts from that context
										// reach it.
										Servers[msg.Sign].AddClient(ServerClients[point]);
									}
									else
									{
									    if (Servers[msg.Sign] != null)
									    {
									        try
									        {
									            // Other commands are handed to the thread pool so
									            // the context handles them outside the socket
									            // callback and outside _syncRoot; errors raised
									            // while queuing are logged.
									            ThreadPool.QueueUserWorkItem(((Servers[msg.Sign] as ServerContextReal).PushCommand), msg);
									        }
									        catch(Exception ex)
									        {
									            AdvLogSystem.AddLogRecord(Vacab.serverElementError, null, LogRecordType.Error, ex.Message, ex.Source, ex.StackTrace);
									        }
									    }
									}
								}
							    break;
						}
					}
				}
			}
		}

	    /// <summary>
	    /// Builds a spaced hex dump, two uppercase digits per byte; for example 171 gives 171/16 =
	    /// 10 -&gt; 'A' and 171%16 = 11 -&gt; 'B', so "AB ".
	    /// </summary>
	    private string GetBytesRepresentation(byte[] p_bytes)
	    {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < p_bytes.Length; ++i)
			{
				int b1, b2;

				b1 = p_bytes[i] / 16;
				b2 = p_bytes[i] % 16;

				sb.Append(TransHex(b1).ToString() + TransHex(b2).ToString() + " ");
			}
		    return sb.ToString();
		}
        
	    /// <summary>
		/// Возвращает строку
		/// Для команд управления перед самим символов добавляем \
		/// </summary>
		/// <param name="p_byte"></param>
		/// <returns></returns>
		private string GetEncodedByte(byte p_byte)
		{
			// Newline, byte 0 and tab become the two-character escapes "\n", "\0" and "\t"; every
			// other byte is returned as its ASCII character.
			string s = Encoding.ASCII.GetString(new byte[] { p_byte });

			if (s == "\n")
				s = "\\n";
			else if (p_byte == 0)
				s = "\\0";
			else if (p_byte == 9)
				s = "\\t";

			return s;
		}
        /// <summary>
        /// Maps 0..15 to one hex digit: values above 9 are shifted by 0x37, so 10 becomes 0x41 'A'
        /// and 15 becomes 'F'.
        /// </summary>
        private char TransHex(int p_val)
        {
            if (p_val > 9)
                return (char)(p_val + 0x37);
            return p_val.ToString()[0];
        }

        #region ServerClientOperations

		/// <summary>
		/// Any earlier client from the same IP address, whatever its port, is first removed as
		/// lost, so each address keeps at most one fresh entry.
		/// </summary>
		void ServerSocket_OnClientConnected(IPEndPoint EndPoint)
        {
        	for (int i = 0; i < ServerClients.Count; i++)
            {
                if (ServerClients[i].EndPoint.Address.ToString() == EndPoint.Address.ToString())
                {
                    ServerSocket_OnConnectionLost(ServerClients[i].EndPoint);
                }
            }
        	ServerClient newClient = new ServerClient(EndPoint, this);
            ServerClients.Add(newClient);
            if (ClientConnected != null)
            {
                ClientConnected(EndPoint);
            }
        }

        /// <summary>
        /// Unknown endpoints are ignored. ClientDisconnected is raised before removal, so handlers
        /// still find the client in the collections, and the client is then removed from every
        /// context and from ServerClients.
        /// </summary>
        void ServerSocket_OnConnectionLost(IPEndPoint EndPoint)
        {
            ServerClient thisClient = ServerClients[EndPoint];
            if (thisClient != null)
            {
                if (ClientDisconnected != null)
                {
                    ClientDisconnected(EndPoint);
                }
                foreach (ServerContext context in Servers)
                {
                    // DeleteClient raises the context's OnClientDisconnected; the Contains check
                    // after it only removes the client if it is still listed.
                    context.DeleteClient(thisClient);
					
					if (context.ServerClients.Contains(thisClient))
						context.ServerClients.Remove(thisClient);
					
					

                }
                ServerClients.Remove(thisClient);
            }
        }

		/// <summary>
		/// In server mode with a non-null endpoint the frame goes to that client; otherwise it goes
		/// through the client socket to the server. Any exception is rethrown wrapped, so callers
		/// see a single exception type.
		/// </summary>
		public bool SendData(IPEndPoint p_point, string p_sign, HostProtocolCommandsEnum CommandType, byte[] p_bts)
		{
			try
			{
				byte[] btSend = PrepareCommandBytes(p_sign, CommandType, p_bts);

				// The server answers the client at p_point; a client always sends to its server.
				if (WorkingType == NetCoreWorkingTypeEnum.AsServer && p_point != null)
					return _serverSocket.SendTo(p_point, btSend);
				if (ClientSocket.Send(btSend))
				{
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				throw new Exception("Ошибка в NetCore.SendData", ex);
			}
		}

		/// <summary>
		/// Frame layout: "##", the total frame length as four big-endian bytes, two sign
		/// characters, the command byte, then the payload. A four-byte payload gives a length of
		/// 13, written as 0,0,0,13. An empty sign becomes "00"; the sign needs at least two
		/// characters and only the first two are sent.
		/// </summary>
		private static byte[] PrepareCommandBytes(string p_sign, HostProtocolCommandsEnum CommandType, byte[] p_bts)
		{
			if (String.IsNullOrEmpty(p_sign))
			{
				p_sign = CONST_SYSTEM_SIGN;
			}

			byte[] btSend = new byte[p_bts.Length + 9];

			btSend[0] = (byte)'#';
			btSend[1] = (byte)'#';
			//LEN
			int nLen = btSend.Length;
			btSend[2] = (byte)((nLen >> 24) % (byte.MaxValue + 1));
			btSend[3] = (byte)((nLen >> 16) % (byte.MaxValue + 1));
			btSend[4] = (byte)((nLen >> 8) % (byte.MaxValue + 1));
			btSend[5] = (byte)(nLen % (byte.MaxValue + 1));

			btSend[6] = (byte)p_sign[0];
			btSend[7] = (byte)p_sign[1];

			btSend[8] = (byte)CommandType;
			Array.Copy(p_bts, 0, btSend, 9, p_bts.Length);
			return btSend;
		}
		#endregion
		#endregion
        #region ClientSocket

		/// <summary>
		/// Client-side counterpart of the server receive handler: bytes from the server are
		/// reassembled in ServerClients[0], which ClientSocket_OnConnected keeps pointing at the
		/// current connection.
		/// </summary>
		private void ClientSocket_OnReciveMessage(byte[] message, IPEndPoint point)
		{
			Collection<HostProtoMessage> msgs = new Collection<HostProtoMessage>();
            // String literals are interned, so every call locks the same object and frame
            // extraction runs one call at a time.
            string lockObj = "OneDecodeMsg";
		    bool lockWasTaken = false;
            try
		    {
		        Monitor.Enter(lockObj, ref lockWasTaken);
		        if (ServerClients != null)
			{
				ServerClient clientIp = ServerClients[0];
				if (clientIp != null)
				{
					clientIp.AppendData(message);
					while (clientIp.BufferState == BufferStateEnum.AllGot || clientIp.BufferState == BufferStateEnum.OverFull)
					{
						HostProtoMessage msg = new HostProtoMessage(clientIp.GetBuffer(), point);
							msgs.Add(msg);
                    }
				}
			}
            }
            finally
            {
                if (lockWasTaken)
                    Monitor.Exit(lockObj);
            }
			if (msgs.Count > 0)
			{
                // Dispatch uses _syncRoot, the same lock as the server handler, and is wrapped per
                // message, so a failing handler is logged as a warning and the remaining messages
                // are still handled.
                lock (_syncRoot)
				{
						foreach (HostProtoMessage msg in msgs)
						{
				            try
				            {
							if (msg.Command == HostProtocolCommandsEnum.GetDBString)
							{
								// Stores the reply for GetDBStringFromServer and wakes its wait.
								_recivedDBString = Encoding.Default.GetString(msg.Data);
								_autoResetGotDBString.Set();
							}
							else
							{
                                // Frames for signs with no registered client context are dropped;
                                // matching ones are pushed synchronously on this thread.
                                if (ClientContexts.Contains(msg.Sign))
                                    if (ClientContexts[msg.Sign] != null)
                                    {
                                        (ClientContexts[msg.Sign] as ClientContextReal).PushCommand(msg);
                                    }
							}
						}
                            catch (Exception ex)
                            {
                                AdvLogSystem.AddLogRecord(Vacab.netErrorAccure, null, LogRecordType.Warning, ex.Message, ex.Source, ex.StackTrace);
                            }
                }
			}
		}
		}
		
        /// <summary>
        /// Raises DisconnectedFromServer, then tells every client context which endpoint was lost.
        /// </summary>
        void ClientSocket_OnDisconnected(IPEndPoint EndPoint)
        {
            if (DisconnectedFromServer != null)
            {
                DisconnectedFromServer(this, null);
            }
            if (ClientContexts != null)
            {
                foreach (ClientContextReal context in ClientContexts)
                {
                    context.YouDisconnected(EndPoint);
                }
            }
        }

		/// <summary>
		/// A socket error is logged and reported to subscribers as a disconnection.
		/// </summary>
		void ClientSocket_OnErrorOccurs(CBaseError ErrorObject)
		{
			AdvLogSystem.AddLogRecord(Vacab.netErrorAccure, null, DateTime.Now, LogRecordType.Warning, ErrorObject.Error);
			if (DisconnectedFromServer != null)
			{
				DisconnectedFromServer(this, null);
			}
		}

        /// <summary>
        /// The first connection adds the buffer entry at index 0. On a reconnect the entry is
        /// replaced with a fresh buffer, and every client context re-sends Register and is told it
        /// is connected, since the server side rebuilt its client lists. The connected event is
        /// signalled last, releasing WaitForConnection.
        /// </summary>
        void ClientSocket_OnConnected(IPEndPoint EndPoint)
        {
        	ServerClient newClient = new ServerClient(EndPoint, this);
			if (ServerClients.Count == 0)
			{
				ServerClients.Add(newClient);
			}
			else
			{
				ServerClients[0] = newClient;
				foreach (ClientContextReal context in ClientContexts)
				{
                    SendData(null, context.Sign, HostProtocolCommandsEnum.Register, new byte[0]);
					context.YouConnected(ClientSocket.getIPEndPointRemote());
				}
					
			}
        	
            if (ConnectedToServer != null)
            {
                ConnectedToServer(this, null);
            }
            if (_autoResetNetCoreConnected != null) _autoResetNetCoreConnected.Set();
        }
		#endregion

		#region IRegisterMe
		public ServerContext RegisterMeAsServerContext(string sign)
		{
			return RegisterMeAsServerContext(sign,null);
		}
		/// <summary>
		/// A null delegate is allowed; adding null to an event leaves it without subscribers.
		/// </summary>
		public ServerContext RegisterMeAsServerContext(string sign, ReciveMessage p_messageReceiveDelegate)
		{
			ServerContextReal newServerContext = new ServerContextReal();
			newServerContext.OnMessageRecieved += p_messageReceiveDelegate;
			newServerContext.Sign = sign;
			Servers.Add(newServerContext);
			return newServerContext;
		}
		public ClientContext RegisterMeAsClientContext(string sign)
		{
			return RegisterMeAsClientContext(sign, null);
		}
		/// <summary>
		/// Register is sent before the context exists locally. If the socket is already connected,
		/// YouConnected is called later from the thread pool; otherwise ClientSocket_OnConnected
		/// announces the connection on a reconnect.
		/// </summary>
		public ClientContext RegisterMeAsClientContext(string sign, ReciveMessage p_messageReceiveDelegate)
		{
			SendData(null, sign, HostProtocolCommandsEnum.Register, new byte[0]);
			ClientContextReal newServerContext = new ClientContextReal(this);
			newServerContext.Sign = sign;
			ClientContexts.Add(newServerContext);
			newServerContext.OnMessageRecieved += p_messageReceiveDelegate;
			if (ClientSocket.Connected)
			{
                ThreadPool.QueueUserWorkItem(ClientContextConnected, newServerContext);
			}
			return newServerContext;
		}
		/// <summary>
		/// Server contexts are checked first and have their client list cleared before removal;
		/// nothing is sent to the remote side.
		/// </summary>
		public void UnregisterMe(string Sign)
		{
			if (Servers.Contains(Sign))
			{
				Servers[Sign].ServerClients.Clear();
				Servers.Remove(Servers[Sign]);
			}
			else
				if (ClientContexts.Contains(Sign))
				{
					ClientContexts.Remove(ClientContexts[Sign]);
				}
		}
		/// <summary>
		/// The "00" sign marks protocol frames handled by NetCore itself rather than by a
		/// registered context.
		/// </summary>
		public const string CONST_SYSTEM_SIGN = "00";


		/// <summary>
		/// Waits two seconds on a pool thread before notifying the context, so the caller of
		/// RegisterMeAsClientContext gets the context back first.
		/// </summary>
		private void ClientContextConnected(object Context)
		{
            Thread.Sleep(2000);
			(Context as ClientContextReal).YouConnected(ClientSocket.getIPEndPointRemote());
		}


		#endregion

		/// <summary>
		/// Sends the request with a five-byte zero payload and blocks for up to p_timeout
		/// milliseconds. On timeout it returns whatever _recivedDBString last held, which is null
		/// if no reply ever arrived.
		/// </summary>
		public string GetDBStringFromServer(int p_timeout)
		{
			_autoResetGotDBString = new AutoResetEvent(false);
            SendData(null, CONST_SYSTEM_SIGN, HostProtocolCommandsEnum.GetDBString, new byte[5]);
			_autoResetGotDBString.WaitOne(Convert.ToInt32(p_timeout), true);
			return _recivedDBString;
		}

        /// <summary>
        /// Every tick sends an echo ping unless _dataSent is set, in which case the flag is cleared
        /// and this tick's ping skipped. Each client's silence counter is then increased under the
        /// collection's SyncRoot, and OnClientSilenceDetected fires on every tick once a counter
        /// reaches the timeout, until received data resets it.
        /// </summary>
        public void _tmrPinAliverTick(object p_obj)
        {
            if (_tmrPingAliverEnabled)
            {
                if (_dataSent)
                {
                    _dataSent = false;
                }
                else
                {
                    SendData(null, CONST_SYSTEM_SIGN, HostProtocolCommandsEnum.EchoPing, new byte[1]);
                }
                //Проверка соединений клиентов.
                if (ServerClients != null)
                {
                    lock (ServerClients.SyncRoot)
                    {
                        foreach (ServerClient serverClient in ServerClients)
                        {
                            serverClient.IncreaseLastReceiveTicks();
                            if (serverClient.LastReceiveTicks >= CONST_SERVERCLIENT_SILENCE_DETECTION_TIMEOUT)
                                OnClientSilenceDetected(serverClient);
                        }
                    }
                }
            }
        }
        public event NetCoreServerClientSilenceDetected ServerClientSilenceDetected;
        /// <summary>
        /// Starts the subscribers on a thread-pool thread through BeginInvoke, so the timer tick
        /// does not wait for them.
        /// </summary>
        protected virtual void OnClientSilenceDetected(ServerClient p_serverClient)
        {
            if (ServerClientSilenceDetected != null)
            {
                ServerClientSilenceDetected.BeginInvoke(p_serverClient, ServerClientSilenceDetectedCallBack, p_serverClient);
            }
        }

        /// <summary>
        /// Waits for the asynchronous call to complete, then raises ServerClientSilenceDetected
        /// again on this thread with the same client.
        /// </summary>
        void ServerClientSilenceDetectedCallBack(IAsyncResult p_ar)
        {
            p_ar.AsyncWaitHandle.WaitOne();
            if (p_ar.AsyncState is ServerClient)
                ServerClientSilenceDetected((ServerClient)p_ar.AsyncState);
            else
                throw new Exception("Wrong parameter. AsyncState is not ServerClient!\n " +
                                    "                                   NetCore.ServerClientSilenceDetectedCallBack");
        }

        /// <summary>
        /// Returns false if client-mode Start never ran. Otherwise it waits up to 10000 ms; because
        /// the event auto-resets, a successful wait consumes the signal and a second call waits
        /// again.
        /// </summary>
        public bool WaitForConnection()
        {
            if (_autoResetNetCoreConnected != null)
                return _autoResetNetCoreConnected.WaitOne(CONST_WAIT_FOR_NETCORECONNECTED, true);
            else 
                return false;
        }

        /// <summary>
        /// Может выполнить проверку наличия обработчика IP-адреса.
        /// </summary>
        /// <param name="p_address"></param>
        /// <param name="p_port"></param>
        /// <returns></returns>
        public static bool TestConnectionTo(string p_address, int p_port)
        {
            Socket sk = null;
            try
            {
                // If the global NetCore is active and already set to this host and port, the
                // target counts as reachable without opening a new socket.
                p_address = PluginManager.HostToIPAddress(p_address);
                if ((PluginManager.NetCore != null) && PluginManager.NetCore.Active)
                    if ((PluginManager.NetCore.RemoteHost == p_address) && (PluginManager.NetCore.RemotePort == p_port))
                        return true;

                IPAddress ipadr = null;
                if (IPAddress.TryParse(p_address, out ipadr) == false)
                    return false;

                IPEndPoint ep = new IPEndPoint(ipadr, p_port);
                if (ep == null)
                    return false;

                // Only IPv4 TCP is tried; any failure in resolving, connecting or sending ends in
                // false, and the finally block always closes the socket.
                sk = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                sk.Connect(ep);
                byte[] btSend = PrepareCommandBytes(CONST_SYSTEM_SIGN, HostProtocolCommandsEnum.EchoPing, new byte[] { 0, 1, 2, 3, 4, 5 });
                sk.Send(btSend);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (sk != null)
                    sk.Close();
            }
        }
    }

    #endregion

    #region ServerContext
    /// <summary>
    /// A named group of server-side clients. Its Sign selects which incoming frames reach it, and
    /// the Send methods send frames tagged with that sign to its members.
    /// </summary>
    public abstract class ServerContext : IDisposable
    {
        public string Sign;
        ~ServerContext()
        {
        	Dispose();
        }
		
		public void Dispose()
		{
			ServerClients = null;
		}
        public ServerClientCollection ServerClients = new ServerClientCollection();

		/// <summary>
		/// Static, so sends and deletions across all server contexts are serialised on one lock.
		/// </summary>
		static object locker = new object();
        public void SendData(byte[] bts)
        {
        	lock (locker)
			{
	            foreach (object Client in ServerClients)
	            {
	                (Client as ServerClient).SendData(Sign, bts);
	            }
			}
        }
        public void SendDataExceptOne(byte[] bts, ServerClient ExceptClient)
        {
			lock (locker)
			{
	            foreach (ServerClient Client in ServerClients)
	            {
	                if (Client != ExceptClient)
	                {
	                    Client.SendData(Sign, bts);
	                }
	            }
			}
        }
        /// <summary>
        /// The except list is copied first; members are compared by reference, the same as in
        /// SendDataExceptOne.
        /// </summary>
        public void SendDataExceptMany(byte[] bts, ServerClient[] ExceptClients)
        {
            List<ServerClient> except = new List<ServerClient>(ExceptClients);
			lock (locker)
			{
		        foreach (ServerClient Client in ServerClients)
		        {
		            if (!except.Contains(Client))
		            {
		                Client.SendData(Sign, bts);
		            }
		        }
			}
		}
        /// <summary>
        /// Sends directly to the given client, without taking the lock and without checking that
        /// the client belongs to this context.
        /// </summary>
        public void SendDataToOne(byte[] bts, ServerClient Client)
        {
            Client.SendData(Sign, bts);
        }
        /// <summary>
        /// Already-listed clients are ignored. For each listed client with the same IP address,
        /// OnClientDisconnected is raised with the incoming client as its argument, and the older
        /// entry stays in the list; OnClientConnected is then raised for the newcomer.
        /// </summary>
        public void AddClient(ServerClient p_client)
        {
            if (!ServerClients.Contains(p_client))
            {
            	foreach (object item in ServerClients)
            	{
            		if (((ServerClient)item).EndPoint.Address.Equals(p_client.EndPoint.Address))
            			if (OnClientDisconnected != null)
						{
							OnClientDisconnected(p_client);
						}
				}
                ServerClients.Add(p_client);
                if (OnClientConnected != null)
                {
                    OnClientConnected(p_client);
                }
            }
        }

        /// <summary>
        /// Under the shared lock, OnClientDisconnected is raised only if the client was actually a
        /// member.
        /// </summary>
        public void DeleteClient(ServerClient Client)
        {
        	lock (locker)
			{
	            if (ServerClients.Contains(Client))
				{
					ServerClients.Remove(Client);
					if (OnClientDisconnected != null)
		            {
		                OnClientDisconnected(Client);
		            }
	            }
			}
        }
		public virtual event ReciveMessage OnMessageRecieved;
        public event SimpleTemplateDelegate<ServerClient> OnClientConnected;
        public event SimpleTemplateDelegate<ServerClient> OnClientDisconnected;
    }
    #endregion
}
