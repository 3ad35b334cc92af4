/*
 * Connects to a data service whose client proxy type is supplied at run time, and reaches that
 * proxy only through reflection. Each call builds a request object by name from the proxy's
 * namespace (for example "<namespace>.GetObjectsRequest"), invokes the method of the same name,
 * and reads the result from a field such as "GetObjectsResult". Every public data call uses the
 * same loop: Open, lock _lockObject, add the session header inside an OperationContextScope, and
 * make the call. It tries at most three times, with CloseConnection between tries, but server and
 * authorization faults fail at once. A timer pings the server every 26 seconds and re-sends
 * subscriptions when the count it returns differs from the local one. When a callback instance is
 * given, a background thread drains its change events and passes each one to every subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Objects;
using System.Data.Services.Client;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Torsalin.Common.Extensions;
using Torsalin.Common.Querying;
using Torsalin.Common.Querying.Filters;
using Torsalin.Exceptions;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.UI;
using Torsalin.MetaData.Interfaces;
using Torsalin.ReferenceCollector;
using Torsalin.Common.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Torsalin.Common.WCF;
using System.ServiceModel.Description;
using Torsalin.Interfaces.Environment;
using Torsalin.Interfaces.Logging;
using System.Threading;
using System.Runtime.Serialization;
using Torsalin.Common.Environment;

namespace Torsalin.Common.Querying
{
    /// <summary>
    /// Клиентский контекст выборки данных.
    /// </summary>
    public class ClientContext : IClientContext, IGenUIConfigurationManager, IDisposable
    {
        /// <summary>
        /// Guards proxy creation in Open and every request sequence, so the session header and its
        /// call are never interleaved with another caller's on the same channel.
        /// </summary>
        private object _lockObject = new object();
        /// <summary>
        /// Held around the Ping call and around CloseConnectionInt, so a close cannot tear the
        /// proxy down while a ping is in flight.
        /// </summary>
        private object pingLockObject = new object();
        /// <summary>
        /// Guards creation and shutdown of notifyThread, because Start runs from Open under
        /// _lockObject and Stop runs under pingLockObject on other threads.
        /// </summary>
        private object notifyLockObject = new object();
        /// <summary>
        /// Period of the ping timer in milliseconds. It is also used as the due time, so the first
        /// ping comes 26 seconds after a successful Open.
        /// </summary>
        private int pingTimerPeriod = 26000;
        /// <summary>
        /// The proxy class. Request types such as PingRequest and SaveObjectsRequest are looked up
        /// in its assembly under its namespace, so they must live beside it.
        /// </summary>
        Type _clientServiceType = null;
        IUser _currentUser;
        /// <summary>
        /// Used as the attempt count both for opening the connection and for a single ping run.
        /// </summary>
        const int maxPingTryCount = 3;
        string _endPointAdress;
        /// <summary>
        /// Created in Initialize with no schedule. It is started only after the first Open, or by
        /// Open's failure path.
        /// </summary>
        System.Threading.Timer _pingTimer = null;
        UserInfo _user;
        /// <summary>
        /// When non-null, the proxy is created as a duplex client around it. The notify thread then
        /// reads its UpdateEvent, ChangeEvents and ChangeEventsSyncObject properties by name.
        /// </summary>
        internal object _callbackInstance = null;
        /// <summary>
        /// Null means no live proxy. Open creates it, and the finally block of CloseConnectionInt
        /// always resets it to null.
        /// </summary>
        internal object Client { get; private set; }
        private readonly object listenersSyncObject = new object();
        /// <summary>
        /// Snapshot that the notify thread walks. It is refreshed from clientSubscribtions only
        /// when needUpdateSubscribtionsList is set, so the thread never iterates the live list.
        /// </summary>
        private List<ClientSubscription> tmpSubscribtions = new List<ClientSubscription>();
        /// <summary>
        /// Set under listenersSyncObject whenever the live list changes, and cleared by the notify
        /// thread after it copies the list.
        /// </summary>
        private bool needUpdateSubscribtionsList;
        private Thread notifyThread;
        /// <summary>
        /// Second wait handle of the notify thread; setting it ends the loop. It is null after
        /// Dispose, which makes Stop a no-op.
        /// </summary>
        private ManualResetEvent stopEvent = new ManualResetEvent(false);

        /// <summary>
        /// Live subscription list, guarded by listenersSyncObject. Its Count is sent with every
        /// ping, and Open re-sends each entry after reconnecting.
        /// </summary>
        List<ClientSubscription> clientSubscribtions = new List<ClientSubscription>();

        /// <summary>
        /// Default wait of the notify thread, 60000 ms. It drops to 10 ms while events are still
        /// queued after a pass.
        /// </summary>
        private const int updateTimeoutIntervalDefault = 60 * 1000;
        private int updateTimeoutInterval = updateTimeoutIntervalDefault;

        /// <summary>
        /// Runs the same shutdown as Dispose when the object is collected without being disposed.
        /// </summary>
        ~ClientContext()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // SuppressFinalize keeps the finalizer from repeating the shutdown; the disposed flag
            // also makes repeated calls harmless.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool disposed = false;
        /// <summary>
        /// The order matters. The timer goes first so that no ping reopens the connection midway.
        /// The notify thread is stopped next, and only then are the events it waits on closed. The
        /// connection is closed last.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (_pingTimer != null)
                {
                    _pingTimer.Dispose();
                    _pingTimer = null;

                }
                // Waits up to 300 ms for the notify thread, then clears subscriptions locally and
                // on the server. This must run while stopEvent still exists, because Stop signals
                // it.
                Stop(300, true);
                if (stopEvent != null)
                {
                    stopEvent.Close();
                    stopEvent = null;
                }
                
                // The callback's UpdateEvent is closed only after the notify thread has stopped,
                // since that thread waits on it. The property is then set to null so it is not
                // closed twice.
                if(_callbackInstance != null && GetPropertyVal<AutoResetEvent>("UpdateEvent", _callbackInstance) != null)
                {
                    GetPropertyVal<AutoResetEvent>("UpdateEvent", _callbackInstance).Close();
                    SetPropertyVal("UpdateEvent", _callbackInstance, null);
                }
                try
                {
                    // Passes false because Stop above has already sent the unsubscribe. Close
                    // errors are swallowed here, except a thread abort, which must keep
                    // propagating.
                    CloseConnectionInt(false);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch
                {
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Reads a public instance property by name from the runtime type. When no such property
        /// exists, GetProperty returns null and the call fails with NullReferenceException.
        /// </summary>
        T GetPropertyVal<T>(string propName, object obj)
        {
            return (T)obj.GetType().GetProperty(propName).GetValue(obj, null);
        }
        object GetPropertyVal(string propName, object obj)
        {
            return obj.GetType().GetProperty(propName).GetValue(obj, null);
        }

        /// <summary>
        /// Response objects here carry their results in public fields, such as GetObjectsResult or
        /// PingResult, so those are read with GetField rather than GetProperty.
        /// </summary>
        object GetFieldVal(string propName, object obj)
        {
            return obj.GetType().GetField(propName).GetValue(obj);
        }

        void SetPropertyVal(string propName, object obj, object val)
        {
            // Passes an empty index array, which means the property is not an indexer.
            obj.GetType().GetProperty(propName).SetValue(obj, val, new object[] { });
        }

        /// <summary>
        /// A null result becomes default(T), so a void method or a null return does not fail the
        /// unboxing cast when T is a value type.
        /// </summary>
        T InvokeMethod<T>(string methName, object obj, object[] parameters)
        {
            object result = obj.GetType().GetMethod(methName).Invoke(obj, parameters);
            if (result == null)
                return default(T);
            else return (T)result;
        }
        object InvokeMethod(string methName, object obj, object[] parameters)
        {
            return obj.GetType().GetMethod(methName).Invoke(obj, parameters);
        }

        /// <summary>
        /// Used for the proxy's parameterless Open, Close and Abort calls.
        /// </summary>
        void InvokeMethod(string methName, object obj)
        {
            this.InvokeMethod<object>(methName, obj, new object[] { });
        }

        /// <summary>
        /// Sends the user and the local subscription count. The returned PingResult is compared
        /// with that count in PingClient.
        /// </summary>
        int CallPing(UserInfo user, int val)
        {
            try
            {
                // The request type is resolved by name each time. Its constructor must accept
                // exactly (UserInfo, int) in this order.
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".PingRequest"), new object[] { user, val });
                object resp = Client.GetType().GetMethod("Ping").Invoke(Client, new object[] { parameter });
                return (int)GetFieldVal("PingResult", resp);
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps every exception from the proxy in TargetInvocationException.
                // Rethrowing the inner one lets callers catch FaultException<...> and
                // CommunicationException directly.
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// Sends the short type name and the JSON-serialized query expression. The server side
        /// decides what the bytes mean.
        /// </summary>
        object CallGetObjects(UserInfo user, string typeName, byte[] bts)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".GetObjectsRequest"), new object[] { user, typeName, bts });
                return Client.GetType().GetMethod("GetObjects").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// Saving and deletion both go through this call. A deletion is an object already marked as
        /// deleted by its change tracker.
        /// </summary>
        object CallSaveObject(UserInfo user, object obj)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".SaveObjectsRequest"), new object[] { user, obj });
                return Client.GetType().GetMethod("SaveObjects").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// Server-side counterpart of ValidateSimpleRules. Rule failures come back as
        /// FaultException&lt;ValidateFault&gt;.
        /// </summary>
        object CallValidateObject(UserInfo user, object obj)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".ValidateObjectsRequest"), new object[] { user, obj });
                return Client.GetType().GetMethod("ValidateObjects").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// Passes the method name and a parameter dictionary that the server applies to the object.
        /// The result is read from ProcessObjectsResult by ProcessObject.
        /// </summary>
        object CallProcessObject(UserInfo user, object obj, string methodName, Dictionary<object, object> parameters)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".ProcessObjectsRequest"), new object[] { user, obj, methodName, parameters });
                return Client.GetType().GetMethod("ProcessObjects").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// Fetches the object definition for a name, usually a CLR type's short Name. It is used by
        /// New and by rule evaluation.
        /// </summary>
        object CallGetDOD(UserInfo user, string name)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".GetDODRequest"), new object[] { user, name });
                return Client.GetType().GetMethod("GetDOD").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// The name parameter is typed object, so anything the request constructor accepts is
        /// passed through unchanged.
        /// </summary>
        object CallGetDODView(UserInfo user, object name)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".GetDODViewRequest"), new object[] { user, name });
                return Client.GetType().GetMethod("GetDODView").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// The request type is named just "GetRequest", and the method "Get". Its result field is
        /// therefore "GetResult".
        /// </summary>
        object CallGetConfiguration(UserInfo user, ConfigurationConsumerType consumer, string dodName, string configurationName)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".GetRequest"), new object[] { user, consumer, dodName, configurationName });
                return Client.GetType().GetMethod("Get").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// Unlike the other Call methods, this checks that the request type exists before creating
        /// it. A proxy built without that operation then gives a logged, readable error.
        /// </summary>
        object CallGetDODs(Environment.UserInfo user)
        {
            try
            {
                Type paramType = _clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".GetDODsRequest");
                if (paramType == null)
                {
                    RC.Get<ILog>().Error(string.Format("Type '{0}' doesn't found.", _clientServiceType.Namespace + ".GetDODsRequest"));
                    // UIException is caught separately in GetDODs and turned into
                    // ClientContextException with no retry, since a missing type cannot succeed on
                    // a second attempt.
                    throw new UIException("Точка обращения к серверу несуществет. Подробности для программиста в логе.");
                }
                object parameter = Activator.CreateInstance(paramType, new object[] { user });
                return Client.GetType().GetMethod("GetDODs").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// Called with no session header. Subscribe, ReSubscribe and UnsubscribeAll call the
        /// Subscribe and Unsubscribe operations outside OperationContextScope.
        /// </summary>
        object CallSubscribe(UserInfo user, ClientSubscription clientSubscribtion)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".SubscribeRequest"), new object[] { user, clientSubscribtion });
                return Client.GetType().GetMethod("Subscribe").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        object CallUnsubscribe(UserInfo user, ClientSubscription clientSubscribtion)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".UnsubscribeRequest"), new object[] { user, clientSubscribtion });
                return Client.GetType().GetMethod("Unsubscribe").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// This overload drops every server-side subscription of the user in one call.
        /// ReSubscribe(true) uses it before re-sending, and UnsubscribeAll uses it too.
        /// </summary>
        object CallUnsubscribe(UserInfo user)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".UnsubscribeAllRequest"), new object[] { user });
                return Client.GetType().GetMethod("UnsubscribeAll").Invoke(Client, new object[] { parameter });
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="clientServiceType"></param>
        /// <param name="endPointAdress"></param>
        /// <param name="currentUser"></param>
        /// <param name="callbackInstance"></param>
        /// <param name="userInfo"></param>
        /// <param name="checkEndPointAdress"></param>
        public ClientContext(Type clientServiceType, string endPointAdress, IUser currentUser, object callbackInstance, Environment.UserInfo userInfo = null, bool checkEndPointAdress = false)
        {
            _clientServiceType = clientServiceType;
            _endPointAdress = endPointAdress;
            _currentUser = currentUser;
            _callbackInstance = callbackInstance;
            _user = userInfo;
            // Must be set before Initialize, because Open reads it on the first connection
            // attempt.
            CheckEndPointAdress = checkEndPointAdress;
            // Connects immediately. A server that is unreachable makes the constructor throw
            // ClientContextException.
            Initialize();
        }

        /// <summary>
        /// Имплементация конструктора.
        /// </summary>
        private void Initialize()
        {
            // A missing UserInfo is replaced with a default instance, so request constructors
            // always get an object.
            if (_user == null)
            {
                _user = new Environment.UserInfo();
            }
            // No due time is given yet, so no ping can race the first Open. The timer must still
            // exist before Open, because Open's failure path reschedules it.
            _pingTimer = new Timer(new TimerCallback(PingClient));
            Open();
            // When Open throws, this line is skipped. Open has already scheduled the timer,
            // though, so later pings keep trying to connect.
            _pingTimer.Change(pingTimerPeriod, pingTimerPeriod);
        }

        /// <summary>
        /// Возвращает значение, указывающее - или не доступность адреса сервера контекста следует предварительно проверять.
        /// </summary>
        public bool CheckEndPointAdress { get; set; }

        /// <summary>
        /// Возвращает адрес сервера контекста, с которым соединяется данный клиент.
        /// </summary>
        public string EndPointAdress
        {
            get { return _endPointAdress; }
        }

        /// <summary>
        /// Открывает подключение к сервису - источнику данных
        /// </summary>
        public void Open()
        {
            // Monitor locks are re-entrant, so Open may be reached again on a thread that already
            // holds _lockObject.
            lock (_lockObject)
            {
                // With a live proxy, nothing is rebuilt. Only the notify-thread check at the end
                // runs.
                if (Client == null)
                {
                    EndpointAddress endPoint = new EndpointAddress(_endPointAdress);
                    NetTcpBinding binding = new NetTcpBinding();
                    // Transport and message security are both off. The header added in
                    // ApplyHeadersToContext therefore travels as plain message content.
                    binding.Security.Mode = SecurityMode.None;
                    binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;

                    // Limits are raised to near their maximum so that large object lists and deep
                    // graphs are accepted. 1024*1024*1024-1 is 1073741823 characters.
                    binding.MaxReceivedMessageSize = int.MaxValue;
                    binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                    binding.ReaderQuotas.MaxStringContentLength = 1024 * 1024 * 1024 - 1;
                    binding.ReaderQuotas.MaxBytesPerRead = 1024 * 1024 * 200;
                    binding.ReaderQuotas.MaxDepth = 1024 * 1024 * 200;
                    binding.ReaderQuotas.MaxNameTableCharCount = 1024 * 1024 * 200;
                    // At most maxPingTryCount, that is 3, attempts, 10 ms apart. Both a failed
                    // probe and a failed Open use up one attempt.
                    bool OpenSucces = false;
                    int retryCount = maxPingTryCount;
                    while (retryCount > 0)
                    {
                        // When an earlier attempt created the proxy but its Open threw, the same
                        // proxy object is opened again rather than rebuilt.
                        if (Client == null)
                        {
                            // With CheckEndPointAdress set, NetLib.CheckAddressAvailability is
                            // asked first. A negative answer skips proxy creation for this
                            // attempt.
                            if (CheckEndPointAdress && !NetLib.CheckAddressAvailability(_endPointAdress, 2600))
                            {
                                retryCount--;
                                Thread.Sleep(10);
                                continue;
                            }
                            else
                            {
                                if (_callbackInstance != null)
                                {
                                    // For a duplex proxy the type must have a constructor taking
                                    // (InstanceContext, Binding, EndpointAddress). Server
                                    // callbacks then land on _callbackInstance.
                                    InstanceContext instanceDataContext = new InstanceContext(_callbackInstance);
                                    Client = Activator.CreateInstance(_clientServiceType, instanceDataContext, binding, endPoint);
                                }
                                else
                                {
                                    // Without a callback instance, the constructor taking
                                    // (Binding, EndpointAddress) is used instead.
                                    Client = Activator.CreateInstance(_clientServiceType, binding, endPoint);
                                }

                                // Raises MaxItemsInObjectGraph on every operation's serializer, so
                                // large graphs are not rejected by the default item limit.
                                foreach (OperationDescription opDesc in GetPropertyVal<ServiceEndpoint>("Endpoint", Client).Contract.Operations)
                                {
                                    DataContractSerializerOperationBehavior dataContractBehavior = opDesc.Behaviors.Find<DataContractSerializerOperationBehavior>() as DataContractSerializerOperationBehavior;
                                    if (dataContractBehavior != null)
                                    {
                                        dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                                    }
                                }
                                // Added before the proxy is opened, since WCF applies contract
                                // behaviors when the channel is built.
                                GetPropertyVal<ServiceEndpoint>("Endpoint", Client).Contract.Behaviors.Add(new CyclicReferencesAwareAttribute(true));
                            }
                        }
                        try
                        {
                            // Any exception from Open is swallowed and counted as a failed
                            // attempt. All three catch branches behave the same way.
                            InvokeMethod("Open", Client);
                            OpenSucces = true;
                            break;
                        }
                        catch (EndpointNotFoundException)
                        {
                        }
                        catch (CommunicationException)
                        {
                        }
                        catch (Exception)
                        {
                        }
                        
                        retryCount--;
                        Thread.Sleep(10);
                    }

                    // After three failures, the timer is rescheduled so that pings keep retrying
                    // in the background. The failure is logged and then thrown to the caller.
                    if (!OpenSucces)
                    {
                        _pingTimer.Change(pingTimerPeriod, pingTimerPeriod);
                        RC.Get<ILog>().Error("Не удалось подключиться к удалённому серверу по адресу: {0}".f(_endPointAdress));
                        throw new ClientContextException("Не удалось подключиться к удалённому серверу по адресу: {0}".f(_endPointAdress));
                    }

                    // Re-sends every local subscription on the new connection. It takes
                    // listenersSyncObject while _lockObject is held, so that is the nesting order
                    // here.
                    ReSubscribe();

                    _pingTimer.Change(pingTimerPeriod, pingTimerPeriod);
                }
                // Runs on every Open call, not only for new connections. Start returns at once
                // when the thread already exists, which also restarts it after a close has stopped
                // it.
                if (_callbackInstance != null)
                    Start();
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. Open reconnects when a previous failure dropped
        /// the proxy. The ping then carries the local subscription count, and a mismatch triggers a
        /// full re-subscribe.
        /// </summary>
        private void PingClient(object obj)
        {
            int retryCount = maxPingTryCount;
            while (retryCount > 0)
            {
                try
                {
                    Open();
                    // Read without listenersSyncObject, so a concurrent Subscribe can change the
                    // count after it is sent. ReSubscribe(true) clears the server side first for
                    // that reason.
                    var cnt = clientSubscribtions.Count;
                    var val = 0;
                    lock (pingLockObject)
                    {
                        // Held under pingLockObject so that CloseConnectionInt, which takes the
                        // same lock, cannot close the proxy during the call.
                        val = CallPing(_user, cnt);
                    }
                    if (val != cnt)
                    {
                        ReSubscribe(true); // true - для избежания дублей, т.к. мы сейчас не можем синхронизировать val и cnt
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Passes false, so the local subscription list survives a failed ping and
                        // the next Open's ReSubscribe restores it. The notify thread is stopped
                        // here and restarted by that Open.
                        CloseConnectionInt(false);
                    }
                    catch
                    {
                    }
                    retryCount--;
                    // After the last failed attempt, the timer period is restarted from now, so
                    // the next ping run comes a full period later.
                    if (retryCount == 0 && _pingTimer != null)
                        _pingTimer.Change(pingTimerPeriod, pingTimerPeriod);
                    // Здесь нужно создать новый клиент, т.к. старый - вылетел.
                    Thread.Sleep(10);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Закрывает подключение к сервису - источнику данных
        /// </summary>
        public void CloseConnection()
        {
            // Passes the default unSubscribe = true, so with a callback instance the local
            // subscription list is cleared and UnsubscribeAll is sent. The retry loops of the data
            // calls also go through here.
            CloseConnectionInt();
        }

        /// <summary>
        /// Имплементация закрытия подключения к сервису - источнику данных
        /// </summary>
        /// <param name="unSubscribe">Значение, указывающее отсылать или нет запросы на отписку.</param>
        private void CloseConnectionInt(bool unSubscribe = true)
        {
            try
            {
                lock (pingLockObject)
                {
                    // Stops the notify thread before the proxy is closed, waiting at most 300 ms
                    // under pingLockObject.
                    if (_callbackInstance != null)
                        Stop(300, unSubscribe);
                    if (Client != null)
                    {
                        // A Faulted channel cannot be closed gracefully, so it is aborted instead.
                        if (GetPropertyVal<CommunicationState>("State", Client) != CommunicationState.Faulted)
                            InvokeMethod("Close", Client);
                        else InvokeMethod("Abort", Client);
                    }
                }
            }
            catch (CommunicationException)
            {
                // Communication and timeout errors during Close are absorbed by aborting. Any
                // other error also aborts, but is then rethrown wrapped.
                if (Client != null) InvokeMethod("Abort", Client);
            }
            catch (TimeoutException)
            {
                if (Client != null) InvokeMethod("Abort", Client);
            }
            catch (Exception ex)
            {
                if (Client != null) InvokeMethod("Abort", Client);
                throw new ClientContextException("Невозможно закрыть подключение к серверу контекста.", ex);
            }
            finally
            { Client = null; }
        }

        /// <summary>
        /// Применяет всю необходимую информацию к OperationContext.
        /// </summary>
        private void ApplyHeadersToContext()
        {
            // A null user means no session. The call is refused before any header is built.
            if (_currentUser != null)
            { Guid sessionId = _currentUser.SessionId; } // Проверяем наличие SessionId
            else
            {
                throw new ClientContextException("Вы не авторизованы. Доступ к данным закрыт.");
            }

            try
            {
                // Adds the session id as an outgoing header named "Guid" in namespace "ns". This
                // works only inside an OperationContextScope, which every caller opens just before
                // this call.
                MessageHeader<Guid> header = new MessageHeader<Guid>(_currentUser.SessionId);
                MessageHeader untypedHeader = header.GetUntypedHeader("Guid", "ns");
                OperationContext.Current.OutgoingMessageHeaders.Add(untypedHeader);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Получает коллекцию объектов заданного типа согласно заданному выражению выборки.
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        IList getList(Type objectType, Expression query)
        {
            // The query is serialized once, before the loop, and the same bytes are reused for
            // every attempt.
            byte[] serializedQuery = SerializeManager.SerializeToJsonOld(ExpressionUtility.Ensure(query));
            object response = null;
            // Open runs at the top of each attempt, because a failed attempt has called
            // CloseConnection, which set Client to null.
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    // The scope binds OperationContext.Current to this proxy's channel, so the
                    // header goes with this one call only.
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            response = CallGetObjects(_user, objectType.Name, serializedQuery);
                            // Breaking out here disposes the scope and releases the lock before
                            // the loop ends.
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой данных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (Exception ex)
                {
                    // Any other error closes the connection and retries. The third failure is
                    // logged and thrown as ClientContextException.
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка получения объектов.", ex);
                    }
                }
            }

            // response can still be null here only if the proxy call itself returned null.
            if (response == null)
            {
                RC.Get<ILog>().Warn("Object 'response' is null - server can't return value.");
                return new List<object>();
            }

            object obj = GetFieldVal("GetObjectsResult", response);
            if (obj == null)
            {
                RC.Get<ILog>().Warn("Object 'response.GetObjectsResult' is null - server can't return value.");
                return new List<object>();
            }
            // A result that is not an IList becomes null. list2list and list2observable treat null
            // as an empty list.
            return obj as IList;
        }

        /// <summary>
        /// Items that cannot be cast to T are silently dropped, and a null list yields an empty
        /// one.
        /// </summary>
        IList<T> list2list<T>(IList list) where T : class
        {
            List<T> l = new List<T>();
            if (list != null)
            {
                T item;
                foreach (var obj in list)
                {
                    item = obj as T;
                    if (item != null) l.Add(item);
                }
            }
            return l;
        }

        /// <summary>
        /// Same filtering as list2list, but the result is an ObservableCollection.
        /// </summary>
        ObservableCollection<T> list2observable<T>(IList list) where T : class
        {
            ObservableCollection<T> l = new ObservableCollection<T>();
            if (list != null)
            {
                T item;
                foreach (var obj in list)
                {
                    item = obj as T;
                    if (item != null) l.Add(item);
                }
            }
            return l;
        }

        /// <summary>
        /// Построить выражение для запроса к ДБ по типу Т.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filters"></param>
        /// <param name="includes"></param>
        /// <returns></returns>
        public Expression BuildExpression<T>(IList<FilterDescriptor> filters, string[] includes) where T : class
        {
            // Builds Q => Q.Include(i1)...Where(f1)...Where(f2) over ObjectQuery<T>. For example,
            // includes ["A"] and two filters give Q =>
            // Queryable.Where(Queryable.Where(Q.Include("A"), f1), f2).
            Expression<Func<ObjectQuery<T>, IQueryable<T>>> query = null;
            try
            {
                // 0. Converting filters
                List<System.Linq.Expressions.Expression<Func<T, bool>>> fs = FilterToQueryableConverter.ConvertToExpressions<T>(filters);

                // Named "Q", the same name as in the Q => Q lambdas of the parameterless GetList
                // and GetObservable.
                var objectQueryParameter = Expression.Parameter(typeof(ObjectQuery<T>), "Q");
                // left side query
                // 1. Запрос сводится к выборке из таблицы записей. Первым шагом мы включаем все ссылки по ForeignKey.
                MethodCallExpression queryIncludeSide = null;
                // ObjectQuery<T>.Include returns ObjectQuery<T>, so each include can wrap the
                // previous call. Include is an instance method, hence the instance argument.
                if (includes != null)
                {
                    foreach (var include in includes)
                    {
                        if (queryIncludeSide == null)
                            queryIncludeSide = Expression.Call(objectQueryParameter,
                                typeof(ObjectQuery<T>).GetMethod("Include"), Expression.Constant(include));
                        else queryIncludeSide = Expression.Call(queryIncludeSide,
                                typeof(ObjectQuery<T>).GetMethod("Include"), Expression.Constant(include));
                    }
                }

                MethodCallExpression queryLink = null;
                // The test uses filters, not fs. Where is found by name and parameter count on
                // Queryable and closed over T, then called statically, hence the null instance.
                if (filters != null && filters.Count > 0)
                {
                    var method = typeof(System.Linq.Queryable).GetMethods().Where(x => x.Name == "Where" && x.GetParameters().Count() == 2).FirstOrDefault().MakeGenericMethod(typeof(T));
                    foreach (var f in fs)
                    {
                        // The first Where wraps the include chain when one exists, otherwise the
                        // bare parameter. Each later Where wraps the previous one.
                        if (queryLink != null)
                            queryLink = Expression.Call(null, method, queryLink, f);
                        else if (queryIncludeSide != null)
                            queryLink = Expression.Call(null, method, queryIncludeSide, f);
                        else queryLink = Expression.Call(null, method, objectQueryParameter, f);
                    }

                }

                // main query
                Expression queryEnd = null;
                // The outermost call becomes the lambda body. With neither filters nor includes,
                // the body is the parameter itself, which gives Q => Q.
                if (queryLink != null)
                {
                    queryEnd = queryLink;
                }
                else if (queryLink == null && queryIncludeSide != null)
                {
                    queryEnd = queryIncludeSide;
                }
                else queryEnd = objectQueryParameter;

                // compose query
                query = Expression.Lambda<Func<ObjectQuery<T>, IQueryable<T>>>(queryEnd, objectQueryParameter);
            }
            catch (Exception ex)
            {
                // Any failure in conversion or expression building is reported as one
                // ClientContextException, with the cause attached.
                throw new ClientContextException("Ошибка создания LINQ-запроса.", ex);
            }
            return query;
        }

        /// <summary>
        /// Получить список объектов по заданному запросу.
        /// </summary>
        /// <typeparam name="T">Тип объектов.</typeparam>
        /// <param name="query">Выражение выборки.</param>
        /// <returns>Список полученных объектов.</returns>
        public IList<T> GetList<T>(Expression<Func<ObjectQuery<T>, IQueryable<T>>> query) where T : class
        {
            IList list = getList(typeof(T), query);
            return list2list<T>(list);
        }

        /// <summary>
        /// Получить список объектов заданного типа.
        /// </summary>
        /// <typeparam name="T">Тип объектов.</typeparam>
        /// <returns>Список полученных объектов.</returns>
        public IList<T> GetList<T>() where T : class
        {
            // The identity query asks the server for every object of the type.
            Expression<Func<ObjectQuery<T>, IQueryable<T>>> query = Q => Q;
            return GetList<T>(query);
        }

        /// <summary>
        /// Получить список объектов указанного типа, в соответствии с фильтрами.
        /// </summary>
        /// <typeparam name="T">Тип объектов.</typeparam>
        /// <param name="filters">Фильтры.</param>
        /// <param name="includes">Names of related entities to return.</param>
        /// <returns>Список полученных объектов.</returns>
        public IList<T> GetList<T>(IList<FilterDescriptor> filters, string[] includes) where T : class
        {
            Expression query = BuildExpression<T>(filters, includes);

            IList list = getList(typeof(T), query);
            return list2list<T>(list);
        }

        /// <summary>
        /// Получить список объектов указанного типа, в соответствии с фильтрами и выражением (если указано).
        /// </summary>
        /// <typeparam name="T">Тип объектов.</typeparam>
        /// <param name="filters">Фильтры.</param>
        /// <param name="query">начальный запрос.</param>
        /// <returns>Список полученных объектов.</returns>
        public IList<T> GetList<T>(IList<FilterDescriptor> filters, Expression<Func<ObjectQuery<T>, IQueryable<T>>> query = null) where T : class
        {
            throw new NotImplementedException("Not yet implemented. Comming soon ...");
        }

        /// <summary>
        /// Get a list of objects of specified type.
        /// </summary>
        /// <param name="objectType">The type of the objects.</param>
        /// <returns>List of retrieved objects.</returns>
        public IList GetList(Type objectType)
        {
            // An empty filter list and no includes produce the identity query Q => Q.
            return GetList(objectType, new List<FilterDescriptor>(), null);
        }

        /// <summary>
        /// Get a list of objects of specified type according to specified filters.
        /// </summary>
        /// <param name="objectType">The type of the objects.</param>
        /// <param name="filters">Filters.</param>
        /// <param name="includes">Names of related entities to return.</param> 
        /// <returns>List of retrieved objects.</returns>
        public IList GetList(Type objectType, IList<FilterDescriptor> filters, string[] includes)
        {
            // The element type is known only at run time, so the generic BuildExpression<T> is
            // closed over objectType by reflection. Its class constraint makes MakeGenericMethod
            // reject value types.
            Expression query = this.GetType().GetMethod("BuildExpression", new Type[] { typeof(IList<FilterDescriptor>), typeof(string[]) }).MakeGenericMethod(new Type[] { objectType }).Invoke(this, new object[] { filters, includes }) as Expression;
            return getList(objectType, query);
        }

        /// <summary>
        /// Retrieves the observable.
        /// </summary>
        /// <typeparam name="T">The TYpe</typeparam>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public ObservableCollection<T> GetObservable<T>(Expression<Func<ObjectQuery<T>, IQueryable<T>>> query) where T : class
        {
            // Same request path as GetList<T>, with the result wrapped in an observable
            // collection.
            IList list = getList(typeof(T), query);
            return list2observable<T>(list);
        }
        /// <summary>
        /// Retrieves the observable.
        /// </summary>
        /// <typeparam name="T">The TYpe</typeparam>
        /// <returns></returns>
        public ObservableCollection<T> GetObservable<T>() where T : class
        {
            Expression<Func<ObjectQuery<T>, IQueryable<T>>> query = Q => Q;
            return GetObservable<T>(query);
        }

        public ObservableCollection<object> GetObservable(Type objectType)
        {
            // Same as GetList(Type), but the result is an observable collection.
            return GetObservable(objectType, new List<FilterDescriptor>(), null);
        }

        public ObservableCollection<object> GetObservable(Type objectType, IList<FilterDescriptor> filters, string[] includes)
        {
            Expression query = this.GetType().GetMethod("BuildExpression", new Type[] { typeof(IList<FilterDescriptor>), typeof(string[]) }).MakeGenericMethod(new Type[] { objectType }).Invoke(this, new object[] { filters, includes }) as Expression;
            IList list = getList(objectType, query);
            // With object as the target type, every non-null item is kept.
            return list2observable<object>(list);
        }

        /// <summary>
        /// Получить список объектов по заданному запросу.
        /// </summary>
        /// <typeparam name="T">Тип объектов.</typeparam>
        /// <typeparam name="TRet">Тип возвращаемого значения linq запроса.</typeparam>
        /// <param name="query">Выражение выборки.</param>
        /// <returns>Список полученных объектов.</returns>
        public IList<TRet> GetListExt<T, TRet>(Expression<Func<ObjectQuery<T>, IQueryable<TRet>>> query) where T : class
        {
            // The request is named after T, the queried entity. The query's projection decides
            // what the server returns, and each item is then cast to TRet.
            byte[] serializedQuery = SerializeManager.SerializeToJsonOld(ExpressionUtility.Ensure(query));
            object response = null;
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            response = CallGetObjects(_user, typeof(T).Name, serializedQuery);
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (Exception ex)
                {
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка получения объектов.", ex);
                    }
                }
            }

            var list = new List<TRet>();
            // The result must be a List<object> whose items cast to TRet. A null response or a
            // null result field gives an empty list.
            if (response != null && GetFieldVal("GetObjectsResult", response) != null)
                foreach (var fld in GetFieldVal("GetObjectsResult", response) as List<object>)
                {
                    list.Add((TRet)fld);
                }
            return list;
        }

        /// <summary>
        /// Создаёт новый объект заданного типа.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T New<T>() where T : class
        {
            // The cast assumes that the DOD for T creates an instance of T.
            return (T)New(typeof(T));
        }

        /// <summary>
        /// Создаёт новый объект заданного типа.
        /// </summary>
        /// <param name="objectType">Тип создаваемого объекта.</param>
        public object New(Type objectType)
        {
            if (objectType == null) throw new ArgumentNullException("objectType");

            // Each call fetches the definition from the server by the type's short Name.
            ObjectDefinition dod = this.GetDOD(objectType.Name);

            return New(dod);
        }

        /// <summary>
        /// Создаёт новый объект по определению DOD.
        /// </summary>
        /// <param name="dod">Определение объекта слоя данных.</param>
        /// <returns>Новый объект.</returns>
        public object New(ObjectDefinition dod)
        {
            // dod.Type needs a public parameterless constructor, because Activator.CreateInstance
            // is called without arguments.
            if (dod == null) throw new ArgumentNullException("dod");
            // Создание объекта
            object obj = Activator.CreateInstance(dod.Type);

            //9. Заполнение свойств объекта дефолтными значениями
            foreach (var pr in dod.Properties.Where(it => it.DefaultRule != null))
            {
                try
                {
                    // Default rules are evaluated with no data object. A rule whose source type is
                    // This therefore fails, with "Data Object should exist", and surfaces as the
                    // exception below.
                    object val = this.GetDataByDefinition(pr.DefaultRule, null);
                    dod.Type.GetProperty(pr.Name).SetValue(obj, val, null);
                }
                catch (Exception ex)
                {
                    // The log gets the technical property and DOD names and the rule text. The
                    // thrown message uses the native names only.
                    RC.Get<ILog>().Error(string.Format("Не удалось вычислить значение по умолчанию для свойства '{0}' объекта '{1}' согласно правилу: {2}.", pr.Name, dod.Name, pr.DefaultRule.ToString()), ex);
                    throw new ClientContextException(string.Format("Не удалось вычислить значение по умолчанию для свойства '{0}' объекта '{1}'. Подробности для программиста в логе.", pr.NativeName, dod.NativeName));
                }
            }
            return obj;
        }

        /// <summary>
        /// Сохранить объект в источнике данных.
        /// </summary>
        /// <param name="obj"></param>
        public void SaveObject(object obj)
        {
            // Same retry loop as getList. The save and the change-tracker reset both happen inside
            // one lock and scope.
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            CallSaveObject(_user, obj);
                            // An object whose assembly has no change tracker is saved as it is.
                            var methodObj = obj.GetType().Assembly.GetType(obj.GetType().Namespace + ".ObjectWithChangeTrackerExtensions")
                                ?.GetMethods().Where(meth => meth.Name == "MarkAsUnchanged").FirstOrDefault();
                            // MarkAsUnchanged is called only after the server accepted the save,
                            // so a failed save leaves the object's change state as it was.
                            if (methodObj != null)
                                methodObj.MakeGenericMethod(new Type[] { obj.GetType() }).Invoke(null, new object[] { obj });
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    // The text is matched as space-delimited numbers in the fault message. 2601
                    // maps to the duplicate-row message, 547 to the missing-parent message, and
                    // anything else to a general database message.
                    if (msg.Contains(" 2601 "))
                        throw new ClientContextException("Попытка вставить дублируюшие строки. (По какому-то полю наложен запрет на встаку неуникальных значений.)", msg);
                    else if (msg.Contains(" 547 "))
                        throw new ClientContextException("Попытка вставить строку в дочернюю таблицу без ссылки на родительскую.", msg);
                    else throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (FaultException<ValidateFault> faultEx)
                {
                    // A ValidateFault on save is reported with no retry, as a
                    // ClientContextException rather than a ValidationListException.
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах.", msg);
                }
                catch (Exception ex)
                {
                    // Transport and other errors close the connection and retry. The third failure
                    // is logged and thrown.
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознанная ошибка сохранения объекта.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Удалить объект.
        /// </summary>
        /// <param name="obj">Объект.</param>
        public void DeleteObject(object obj)
        {
            // Only objects with an interface whose name contains "IObjectWithChangeTracker" are
            // deleted. Any other object is ignored without error.
            if (obj.GetType().GetInterfaces().Where(inter => inter.Name.Contains("IObjectWithChangeTracker")).FirstOrDefault() != null)
            {
               var methodObj = obj.GetType().Assembly.GetType(obj.GetType().Namespace + ".ObjectWithChangeTrackerExtensions")
                    .GetMethods().Where(meth => meth.Name == "MarkAsDeleted").FirstOrDefault();
               if (methodObj != null)
                   methodObj = methodObj.MakeGenericMethod(new Type[] { obj.GetType() });
               methodObj.Invoke(null, new object[] { obj });

                // The deletion is sent as a save of the object marked as deleted. SaveObject's
                // retries and fault mapping apply, and MarkAsUnchanged follows a successful save.
                SaveObject(obj);
            }
        }

        /// <summary>
        /// Проверка на валидацию объекта
        /// </summary>
        /// <param name="obj"></param>
        public void ValidateObject(object obj)
        {
            // Local rules run first. Any failure throws ValidationListException before the server
            // is contacted.
            ValidateSimpleRules(obj);
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            try
                            {
                                ApplyHeadersToContext();
                                CallValidateObject(_user, obj);
                                break;
                            }
                            catch { throw; }
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (FaultException<ValidateFault> faultEx)
                {
                    // Server-side rule failures come back as a ValidationListException carrying
                    // the server's error list, the same type the local check throws.
                    throw new ValidationListException(faultEx.Message, faultEx.Detail.ErrorList);
                }
                catch (Exception ex)
                {
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка проверки объекта", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers every local rule failure into one list instead of stopping at the first. Errors
        /// that are not rule failures are wrapped in TorsalinException, while thread aborts pass
        /// through.
        /// </summary>
        void ValidateSimpleRules(object obj)
        {
            List<ValidationException> errorList = new List<ValidationException>();
            try
            {
                // null is passed as the path, so the first level uses the DOD name as prefix.
                ValidateSimpleRules(obj, null, errorList);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (TorsalinException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TorsalinException(string.Format("Ошибка проверки: '{0}'", obj), ex);
            }

            if (errorList != null && errorList.Count > 0)
                throw new ValidationListException("При проверке объекта произошли ошибки.", errorList);
        }

        /// <summary>
        /// Walks the object through its DOD. Each property with rules is checked, and sub-objects
        /// whose declared type is a data contract are descended into with a longer path. For
        /// example, Order.Customer.Name is reported for Customer's Name rule.
        /// </summary>
        void ValidateSimpleRules(object obj, string objPath, List<ValidationException> errorList)
        {
            if (errorList == null)
                errorList = new List<ValidationException>();
            // A null sub-object is not validated, so a required reference must have its own rule
            // on the parent property.
            if (obj == null)
                return;

            var dataObject = obj;
            System.Reflection.PropertyInfo prp = null;
            string fullPath = null;
            try
            {
                // The DOD comes from the IGenUIConfigurationManager registered in RC, not
                // necessarily from this instance.
                var genUIConfigurationManager = RC.Get<IGenUIConfigurationManager>();
                ObjectDefinition dod = null;
                try
                {
                    dod = genUIConfigurationManager.GetDOD(dataObject.GetType().Name);
                }
                // Если для класса нет определения ДОД, то мы его просто не проверяем.
                catch (GenUIConfigurationFileNotFoundException)
                {
                    dod = null;
                }

                // Если для класса нет определения ДОД, то мы его просто не проверяем.
                if (dod == null)
                    return;

                // When a BeforeValidate trigger exists, the whole object and its sub-objects are
                // skipped by the local check.
                if (dod.Triggers != null && dod.Triggers.Count > 0 &&
                    dod.Triggers.Where(t => t.TriggerType == TriggerType.BeforeValidate).ToList().Count > 0)
                    // Если заведен триггер на валидацию, то сначала выполняем его, а уже потом проверяем
                    return;

                // The path prefix ends in a dot. At the top level it is the DOD name, for example
                // "Order.", and below that it is the caller's path, for example "Order.Customer.".
                if (!string.IsNullOrEmpty(objPath))
                    fullPath = string.Format("{0}.", objPath);
                else fullPath = string.Format("{0}.", dod.Name);

                foreach (var prop in dod.Properties)
                {
                    // Validation by ObjectDefinitionProperty.Rules
                    if (prop.Rules != null && prop.Rules.Count > 0)
                    {
                        // DOD properties that the runtime type lacks are skipped without error.
                        prp = dataObject.GetType().GetProperty(prop.Name);
                        if (null != prp)
                        {
                            var propValue = prp.GetValue(dataObject, null);
                            foreach (var rule in prop.Rules)
                            {
                                try
                                {
                                    // A rule signals a failure by throwing ValidationException.
                                    // The current UI culture is passed along.
                                    rule.Validate(propValue, System.Threading.Thread.CurrentThread.CurrentUICulture);
                                }
                                catch (ThreadAbortException)
                                {
                                    throw;
                                }
                                catch (ValidationException vex)
                                {
                                    // The path and native name are filled in only when the rule
                                    // left the object name empty. A fixed placeholder stands in
                                    // for a missing NativeName.
                                    if (string.IsNullOrEmpty(vex.ErrorInfo.ObjectName))
                                    {
                                        vex.ErrorInfo.ObjectName = string.Format("{0}{1}", fullPath, prp.Name);
                                        vex.ErrorInfo.NativePropertyName = string.IsNullOrWhiteSpace(prop.NativeName) ? "=программист не задал свойству имя=" : prop.NativeName;
                                    }
                                    errorList.Add(vex);
                                }
                                catch (TorsalinException)
                                {
                                    throw;
                                }
                                catch (Exception ex)
                                {
                                    throw new TorsalinException(string.Format("Ошибка проверки: '{0}'", dataObject), ex);
                                }
                            }
                        }
                    }
                    // Recursion depends on the type declared in the DOD, not on the runtime type
                    // of the value.
                    if (null != prop.Type)
                    {
                        // Validation each subordinary object by link from ObjectDefinitionProperty.Name            
                        prp = dataObject.GetType().GetProperty(prop.Name);
                        if (null != prp)
                        {
                            var propValue = prp.GetValue(dataObject, null);
                            bool isNeedCheck = false;
                            // Either RegisterAsKnownTypeAttribute or DataContractAttribute on the
                            // declared type, and not inherited, marks the value as a sub-object to
                            // validate.
                            object[] attrs = prop.Type.GetCustomAttributes(typeof(RegisterAsKnownTypeAttribute), false);
                            if (attrs != null && attrs.Length != 0)
                                isNeedCheck = true;

                            object[] datacontract_attrs = prop.Type.GetCustomAttributes(typeof(DataContractAttribute), false);

                            if (datacontract_attrs != null && datacontract_attrs.Length != 0)
                                isNeedCheck = true;

                            if (isNeedCheck)
                                ValidateSimpleRules(propValue, fullPath + prp.Name, errorList);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (TorsalinException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TorsalinException(string.Format("Ошибка проверки: '{0}'", dataObject), ex);
            }
        }

        public object ProcessObject(object obj, string methodName, Dictionary<object, object> parameters)
        {
            // Same retry loop as the other data calls, with the ProcessObjects request.
            object response = null;
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            response = CallProcessObject(_user, obj, methodName, parameters);
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (Exception ex)
                {
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка обработки объекта.", ex);
                    }
                }
            }

            // Должен быть возвращён только этот результат.
            var val = GetFieldVal("ProcessObjectsResult", response);
            // Returns the ProcessObjectsResult field, or null when the server gave nothing back.
            if (response != null && val != null)
                return val;
            else return null;
        }

        public void Subscribe(IContextListener listener)
        {
            // A new wrapper is created for each call. Duplicate detection in Subscribe, and
            // removal in Unsubscribe, depend on how ClientSubscription's equality treats two
            // wrappers of one listener.
            Subscribe(new ClientSubscription(listener));
        }

        public void Subscribe(ClientSubscription clientSubscribtion)
        {
            lock (listenersSyncObject)
            {
                // A subscription already in the list is ignored, both locally and on the server.
                if (clientSubscribtions.Contains(clientSubscribtion))
                {
                    return;
                }
                clientSubscribtions.Add(clientSubscribtion);
                needUpdateSubscribtionsList = true;
            }
            // The server call happens outside listenersSyncObject. Without a connection the
            // subscription is only local, and ReSubscribe sends it on the next Open.
            if (Client != null)
            {
                try
                {
                    CallSubscribe(_user, clientSubscribtion);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // A failed remote subscribe leaves the local entry in place, so the next ping
                    // mismatch or reconnect can send it again.
                    throw new TorsalinException("Ошибка удалённой подписки на события в контексте.", ex);
                }
            }
        }

        /// <summary>
        /// With unsubscribeAll set, the server's subscriptions are cleared first so that re-sending
        /// does not create duplicates. The first failing subscription stops the rest.
        /// </summary>
        void ReSubscribe(bool unsubscribeAll = false)
        {
            lock (listenersSyncObject)
            {
                if (Client != null)
                {
                    if (unsubscribeAll)
                        CallUnsubscribe(_user);
                    foreach (var cs in clientSubscribtions)
                    {
                        try
                        {
                            // Each subscription is given a chance to update itself before it is
                            // sent again.
                            cs.UpdateForReSubscribe();
                            CallSubscribe(_user, cs);
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new TorsalinException("Ошибка удалённой переподписки на события в контексте.", ex);
                        }
                    }
                }
            }
        }

        public void Unsubscribe(IContextListener listener)
        {
            Unsubscribe(new ClientSubscription(listener));
        }

        public void Unsubscribe(ClientSubscription clientSubscribtion)
        {
            lock (listenersSyncObject)
            {
                // An unknown subscription is ignored, and nothing is sent to the server.
                if (!clientSubscribtions.Contains(clientSubscribtion))
                {
                    return;
                }
                clientSubscribtions.Remove(clientSubscribtion);
                needUpdateSubscribtionsList = true;
            }
            // As with Subscribe, the server call happens outside the lock and only while a proxy
            // exists. A remote failure leaves the local removal in place.
            if (Client != null)
            {
                try
                {
                    CallUnsubscribe(_user, clientSubscribtion);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new TorsalinException("Ошибка удалённой отписки на события в контексте.", ex);
                }
            }
        }

        /// <summary>
        /// Turns a definition into a value. A DataValueDefinition returns its constant; a
        /// DataSourceDefinition reads from a context query, an RC service, a type or the data
        /// object, as its SourceType says. Nested parameter and filter definitions are resolved
        /// recursively.
        /// </summary>
        public object GetDataByDefinition(IDataDefinition dataDef, object dataObject = null,List<FilterDescriptor> extraFilters = null)
        {
            // DataValueDefinition
            DataValueDefinition dataValueDefinition = dataDef as DataValueDefinition;
            if (dataValueDefinition != null)
            {
                // A literal value of null is rejected, so a constant definition always yields an
                // object.
                if (dataValueDefinition.Value == null)
                    throw new ClientContextException("Value is empty");

                return dataValueDefinition.Value;
            }
            
            // DataSourceDefinition
            DataSourceDefinition dataSourceDef = dataDef as DataSourceDefinition;
            if (dataSourceDef != null)
            {
                switch (dataSourceDef.SourceType)
                {
                    case DataSourceDefinition.SourceTypeEnum.ClientContext:
                        {
                            if (dataSourceDef.DodName == null)
                                throw new ClientContextException("Dod expected");

                            // The query runs through the context named in the DOD's view, found
                            // via RC, which need not be this instance.
                            IClientContext clientContext = RC.Get<IClientContext>();
                            clientContext = RC.Get<IClientContext>(clientContext.GetDODView(dataSourceDef.DodName).ClientContext);
                            ObjectDefinition dod = clientContext.GetDOD(dataSourceDef.DodName);

                            List<FilterDescriptor> filters = null;
                            ObservableCollection<object> result;

                            // Every filter's data sources are resolved recursively into the
                            // filter's value array. This assumes Filters is never null.
                            if (dataSourceDef.Filters.Count > 0)
                            {
                                filters = new List<FilterDescriptor>();
                                foreach (var filter in dataSourceDef.Filters)
                                {
                                    List<object> filterDataList = new List<object>();
                                    foreach (var filterData in filter.DataSources)
                                    {
                                        // Resolved without a data object, so a filter value taken
                                        // from This fails.
                                        filterDataList.Add(GetDataByDefinition(filterData));
                                    }
                                    FilterDescriptor filterDescriptor = new FilterDescriptor(filter.Property, filter.Condition, filterDataList.ToArray());
                                    filters.Add(filterDescriptor);
                                }
                            }
                            if(extraFilters != null)
                            {
                                if(filters == null)
                                {
                                    // Copied into a new list, so the caller's extraFilters list
                                    // itself is never appended to.
                                    filters = new List<FilterDescriptor>(extraFilters);
                                }
                                else
                                {
                                    filters.AddRange(extraFilters);
                                }
                            }
                            result = clientContext.GetObservable(dod.Type, filters, null);

                            // With Property set and rows found, only the first row's property
                            // value is returned. For example, Property "Name" over three rows
                            // returns row 0's Name. With no rows, the empty collection itself is
                            // returned.
                            if (result.Count > 0 && !string.IsNullOrEmpty(dataSourceDef.Property))
                            {
                                PropertyInfo prop = result[0].GetType().GetProperty(dataSourceDef.Property);
                                if (prop == null)
                                    throw new ClientContextException(string.Format("Property '{0}' is not found in DOD '{1}'", dataSourceDef.Property, dataSourceDef.DodName));
                                
                                return prop.GetValue(result[0], null);
                            }
                            else return result;
                        }
                    case DataSourceDefinition.SourceTypeEnum.RC:
                        {
                            // With throwOnError false, Type.GetType returns null for an unknown
                            // name, so the code's own message is thrown instead.
                            Type t = Type.GetType(dataSourceDef.Type, false);
                            if (t == null)
                                throw new ClientContextException(string.Format("Type '{0}' not found", dataSourceDef.Type));
                            object dependObject = RC.Get(t);
                            // When both are set, Property wins over Method.
                            if(dataSourceDef.Property != null)
                                return GetPropertyValue(dependObject.GetType(), dataSourceDef.Property, dependObject);
                            else if (dataSourceDef.Method != null)
                            {
                                return InvokeMethod(dependObject.GetType(), dataSourceDef.Method, dependObject, dataSourceDef.Parameters);
                            }
                            else throw new ClientContextException("Property or method expected");
                        }
                    case DataSourceDefinition.SourceTypeEnum.Type:
                        {
                            Type t = Type.GetType(dataSourceDef.Type, false);
                            if (t == null)
                                throw new ClientContextException(string.Format("Type '{0}' not found", dataSourceDef.Type));
                            // Static members are read directly. For instance members,
                            // GetPropertyValue and InvokeMethod create a throwaway instance.
                            if (dataSourceDef.Property != null)
                                return GetPropertyValue(t, dataSourceDef.Property, null);
                            else if (dataSourceDef.Method != null)
                            {
                                return InvokeMethod(t, dataSourceDef.Method, null, dataSourceDef.Parameters);
                            }
                            else throw new ClientContextException("Property or method expected");
                        }
                    case DataSourceDefinition.SourceTypeEnum.This:
                        // Only a property is supported here, and it is read from the object being
                        // evaluated.
                        if(string.IsNullOrWhiteSpace(dataSourceDef.Property))
                            throw new ClientContextException("Property expected");
                        if(dataObject == null)
                            throw new ClientContextException("Data Object should exist");

                        PropertyInfo property = dataObject.GetType().GetProperty(dataSourceDef.Property);
                        if (property == null)
                            throw new ClientContextException(string.Format("Property '{0}' is not found in type '{1}'", dataSourceDef.Property, dataObject.GetType().ToString()));

                        return property.GetValue(dataObject, null);
                    default:
                        throw new InvalidOperationException("SourceType is wrong");
                }
            }
            throw new InvalidOperationException("Unknown IDataDefinition implementer detected");
        }

        object InvokeMethod(Type type, string methodName, object obj, List<IDataDefinition> parameters)
        {
            // GetMethod by name alone requires the name to be unique on the type.
            MethodInfo method = type.GetMethod(methodName);
            if (method == null)
                throw new ClientContextException(string.Format("Method '{0}' is not found in type '{1}'", methodName, type.ToString()));

            object thisObject = obj;
            // An instance method with no target gets a fresh instance, which needs a public
            // parameterless constructor.
            if (thisObject == null && !method.IsStatic)
            {
                thisObject = Activator.CreateInstance(type);
            }
            ArrayList paramList = new ArrayList();
            // Each parameter definition is resolved in order, without a data object, and the
            // results are passed positionally.
            if (parameters != null)
                foreach (IDataDefinition dt in parameters)
                {
                    paramList.Add(GetDataByDefinition(dt));
                }
            return method.Invoke(thisObject, paramList.ToArray());
        }

        object GetPropertyValue(Type type, string propertyName, object obj)
        {
            PropertyInfo propInfo = type.GetProperty(propertyName);
            if (propInfo == null)
                throw new ClientContextException(string.Format("Property '{0}' is not found in type '{1}'", propertyName, type.ToString()));

            object thisObject = obj;
            // The same rule as InvokeMethod: a non-static getter with no target gets a fresh
            // instance.
            if (thisObject == null && !propInfo.GetGetMethod().IsStatic)
            {
                thisObject = Activator.CreateInstance(type);
            }

            return propInfo.GetValue(thisObject, null);
        }

        public ObjectDefinition GetDOD(string name)
        {
            // Same retry loop, with the GetDOD request.
            object response = null;
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            response = CallGetDOD(_user, name);
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (Exception ex)
                {
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка получения конфигурации ДОД", ex);
                    }
                }
            }

            var val = GetFieldVal("GetDODResult", response);

            // The result is cast with as, so a result of another type also returns null.
            if (response != null && val != null)
                return val as ObjectDefinition;
            else return null;
        }

        public List<string> GetDODs()
        {
            object response = null;
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            response = CallGetDODs(_user);
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (UIException uiEx)
                {
                    throw new ClientContextException(uiEx.UIMessage, uiEx);
                }
                catch (Exception ex)
                {
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка получения списка конфигураций ДОД", ex);
                    }
                }
            }

            var val = GetFieldVal("GetDODsResult", response);

            // Returns the GetDODsResult field as a list of names, or null.
            if (response != null && val != null)
                return val as List<string>;
            else return null;
        }

        public ViewDefinition GetDODView(string name)
        {
            object response = null;
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            response = CallGetDODView(_user, name);
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (Exception ex)
                {
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка получения конфигурации представления для ДОД", ex);
                    }
                }
            }

            var val = GetFieldVal("GetDODViewResult", response);

            // Returns GetDODViewResult, or null when the server gave nothing back.
            if (response != null && val != null)
                return val as ViewDefinition;
            else return null;
        }

        public IConfiguration GetConfiguration(ConfigurationConsumerType consumer, string dodName, string configurationName)
        {
            IConfiguration result = null;
            object response = null;
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            response = CallGetConfiguration(_user, consumer, dodName, configurationName);
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (Exception ex)
                {
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка получения конфигурации GenUI", ex);
                    }
                }
            }

            var val = GetFieldVal("GetResult", response);

            // The result is cast with as to IConfiguration; any other type leaves result null.
            if (response != null && val != null)
                result = val as IConfiguration;

            return result;
        }

        private void Start()
        {
            // Start (under _lockObject) and Stop (under pingLockObject) run on different threads:
            // the notify thread is created and stopped under a lock of its own
            lock (notifyLockObject)
            {
                // A non-null field means a thread is already running. Stop clears the field when
                // it ends the thread.
                if (notifyThread != null)
                    return;

                // Reset is needed because a previous Stop left the event signalled, which would
                // end the new thread at once.
                this.stopEvent.Reset();
                notifyThread = new Thread(NotifyThreadProc);
                // The caller's UI culture is copied, so subscription updates run under the same
                // culture as the thread that opened the connection.
                notifyThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                try
                {
                    notifyThread.Start();
                }
                catch (Exception)
                {
                    // The field is cleared when the start fails, so a later Open can try again.
                    notifyThread = null;
                    throw;
                }
            }
        }


        private void Stop(int waitTimeout = 300, bool unSubscribe = true)
        {
            // After Dispose, stopEvent is null and Stop does nothing, not even unsubscribe.
            if (stopEvent == null)
                return;

            lock (notifyLockObject)
            {
                this.stopEvent.Set();
                if (this.notifyThread != null)
                {
                    // Waits up to waitTimeout ms, 300 by default, then aborts the thread. The
                    // field is cleared either way.
                    if(!notifyThread.Join(waitTimeout))
                    {
                        notifyThread.Abort();
                    }
                    this.notifyThread = null;
                }
            }
            if (unSubscribe)
            {
                try
                {
                    // Clears the local list and tells the server. Any failure is swallowed, so
                    // closing a connection never throws because of unsubscribing.
                    UnsubscribeAll();
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Loops until stopEvent is signalled. Each wake-up, by UpdateEvent or by timeout, moves
        /// queued change events out of the callback, refreshes the subscription snapshot if needed
        /// and passes every event to every subscription.
        /// </summary>
        private void NotifyThreadProc()
        {
            List<EntityStateEntry> tmpEvents = new List<EntityStateEntry>();

            // The order matters: WaitAny returns 1 only for stopEvent. An update signal returns 0
            // and a timeout returns WaitHandle.WaitTimeout, and both continue the loop.
            WaitHandle[] handles = 
            { 
                GetPropertyVal<AutoResetEvent>("UpdateEvent", _callbackInstance),
                stopEvent
            };
            try
            {
                while (WaitHandle.WaitAny(handles, updateTimeoutInterval) != 1)
                {
                    bool sucess = false;
                    // The queue is copied and cleared under the callback's own lock, so the
                    // producer can keep adding while the events are delivered.
                    var criticalObject = GetPropertyVal<object>("ChangeEventsSyncObject", _callbackInstance);
                    Monitor.Enter(criticalObject, ref sucess);
                    try
                    {
                        tmpEvents.AddRange(GetPropertyVal<List<EntityStateEntry>>("ChangeEvents", _callbackInstance));
                        GetPropertyVal<List<EntityStateEntry>>("ChangeEvents", _callbackInstance).Clear();
                    }
                    finally
                    {
                        if (sucess)
                        {
                            Monitor.Exit(criticalObject);
                        }
                    }

                    // Checked once without the lock and again under it, so the list is copied only
                    // when something really changed.
                    if (needUpdateSubscribtionsList)
                    {
                        criticalObject = listenersSyncObject;
                        sucess = false;
                        Monitor.Enter(criticalObject, ref sucess);
                        try
                        {
                            if (needUpdateSubscribtionsList)
                            {
                                // A copy is made, so delivery below holds no lock and is not
                                // disturbed by Subscribe or Unsubscribe.
                                this.tmpSubscribtions = new List<ClientSubscription>(this.clientSubscribtions);
                                this.needUpdateSubscribtionsList = false;
                            }
                        }
                        finally
                        {
                            if (sucess)
                            {
                                Monitor.Exit(criticalObject);
                            }
                        }
                    }

                    // Each event goes to each subscription in snapshot order. A subscription whose
                    // Update throws is unsubscribed, and the rest continue.
                    foreach (var val in tmpEvents)
                    {
                        foreach (var clientSubscribe in this.tmpSubscribtions)
                        {
                            try
                            {
                                clientSubscribe.Update(val);
                            }
                            catch (ThreadAbortException)
                            {
                                throw;
                            }
                            catch
                            {
                                criticalObject = listenersSyncObject;
                                sucess = false;
                                // Unsubscribe takes listenersSyncObject again, which is allowed
                                // because Monitor is re-entrant. A failed subscription stays in
                                // the snapshot until the next refresh, and later calls to
                                // Unsubscribe for it return at once.
                                Monitor.Enter(criticalObject, ref sucess);
                                try
                                {
                                    Unsubscribe(clientSubscribe);
                                }
                                catch (TorsalinException)
                                {
                                    // the subscription is already dropped here; a failed remote
                                    // unsubscribe must not end the notify thread
                                }
                                finally
                                {
                                    if (sucess)
                                    {
                                        Monitor.Exit(criticalObject);
                                    }
                                }
                            }
                        }
                    }

                    // Cleared only after delivery. An exception escaping the loop ends the thread
                    // with the batch undelivered.
                    tmpEvents.Clear();

                    // Изменить период Wait:
                    criticalObject = GetPropertyVal<object>("ChangeEventsSyncObject", _callbackInstance);
                    sucess = false;
                    Monitor.Enter(criticalObject, ref sucess);
                    try
                    {
                        if (_callbackInstance != null &&
                            GetPropertyVal<List<EntityStateEntry>>("ChangeEvents", _callbackInstance).Count > 0)
                        {
                            this.updateTimeoutInterval = 10;
                        }
                        else
                        {
                            this.updateTimeoutInterval = updateTimeoutIntervalDefault;
                        }
                    }
                    finally
                    {
                        if (sucess)
                        {
                            Monitor.Exit(criticalObject);
                        }
                    }
                }
            }
            catch(ThreadAbortException)
            {
            }
            catch(Exception)
            {

            }
        }

        private void UnsubscribeAll()
        {
            // The local list is cleared and the flag is set before the server call, so the notify
            // thread stops delivering even if the remote call fails.
            lock (listenersSyncObject)
            {
                if (clientSubscribtions != null)
                {
                    this.clientSubscribtions.Clear();
                    this.needUpdateSubscribtionsList = true;
                }
                if (Client != null)
                {
                    try
                    {
                        // Sent only while a proxy exists. Its failure is rethrown as
                        // TorsalinException, and Stop swallows it.
                        CallUnsubscribe(_user);
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new TorsalinException("Ошибка удалённой отписки на события в контексте.", ex);
                    }
                }
            }
        }

        public void Notify(EntityStateEntry entry)
        {
            // Same retry loop as the data calls, with the Notify request carrying one change
            // entry.
            int retryCount = 3;
            while (retryCount > 0)
            {
                Open();
                try
                {
                    lock (_lockObject)
                    {
                        using (new OperationContextScope(GetPropertyVal<IContextChannel>("InnerChannel", Client)))
                        {
                            ApplyHeadersToContext();
                            CallNotify(_user, entry);
                            break;
                        }
                    }
                }
                catch (FaultException<ServerContextFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с базой банных.", msg);
                }
                catch (FaultException<AuthorisationFault> faultEx)
                {
                    string msg = faultEx.ExtractInnerMessage();
                    RC.Get<ILog>().Error(msg);
                    throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", msg);
                }
                catch (Exception ex)
                {
                    retryCount--;
                    CloseConnection();
                    if (retryCount == 0)
                    {
                        RC.Get<ILog>().Error(ex);
                        throw new ClientContextException("Нераспознная ошибка демонстрации объекта.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a NotifyRequest from the user and the entry, and calls the proxy's Notify. The
        /// return value is not used by Notify above.
        /// </summary>
        object CallNotify(UserInfo user, EntityStateEntry entry)
        {
            try
            {
                object parameter = Activator.CreateInstance(_clientServiceType.Assembly.GetType(_clientServiceType.Namespace + ".NotifyRequest"), new object[] { user, entry });
                return Client.GetType().GetMethod("Notify").Invoke(Client, new object[] { parameter});
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else throw;
            }
        }
    }

}
