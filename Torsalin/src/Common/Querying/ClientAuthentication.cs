/*
 * Drives a WCF client whose type is supplied at run time, entirely through reflection, to call
 * login, hash login, dongle and user-list operations on a remote service over net.tcp. Each public
 * operation first discards any existing client with CloseConnection, then Open builds a fresh one,
 * then a private Call helper builds a request object found by name beside the client type, invokes
 * the matching method and reads the result field. The shared state is Client: Open sets it,
 * CloseConnection clears it. Failures from the reflective call are unwrapped and then rethrown as
 * ClientContextException, in most paths after logging.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Torsalin.ReferenceCollector;
using System.Reflection;
using Torsalin.Common.Extensions;
using Torsalin.Common.WCF;
using System.ServiceModel.Description;
using Torsalin.Interfaces.Logging;
using Torsalin.Interfaces.Environment;

namespace Torsalin.Common.Querying
{
    public class ClientAuthentication : IClientAuthentication, IDisposable
    {
        /// <summary>
        /// The type is instantiated with (Binding, EndpointAddress) and must expose Endpoint,
        /// State, Open, Close, Abort and the operation methods by these exact names; request types
        /// are looked up in its assembly under its namespace.
        /// </summary>
        private Type _authenticationServiceType;
        /// <summary>
        /// Number of attempts Open makes before it throws.
        /// </summary>
        private const int maxPingTryCount = 3;
        /// <summary>
        /// Only Open takes this lock, so concurrent Open calls cannot both see a null Client and
        /// build two instances.
        /// </summary>
        private object _lockObject = new object();
        /// <summary>
        /// Holds the live client instance, or null when no connection is open; every reflective
        /// call below reads it.
        /// </summary>
        internal object Client { get; private set; }
        private string _endPointAdress;
        public string EndPointAdress
        {
            get
            {
                return _endPointAdress;
            }
        }
        /// <summary>
        /// Stores the settings only; no connection exists until Open is called.
        /// </summary>
        public ClientAuthentication(Type authenticationServiceType, string endPointAdress)
        {
            _authenticationServiceType = authenticationServiceType;
            _endPointAdress = endPointAdress;
        }

        public void Open()
        {
            lock (_lockObject)
            {
                // Open does nothing when a client already exists, which is why the public
                // operations call CloseConnection first to force a fresh connection.
                if (Client == null)
                {
                    var endpointAddr = new EndpointAddress(_endPointAdress);
                    var binding = new NetTcpBinding();
                    binding.Security.Mode = SecurityMode.None;
                    binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
                    // These limits are raised so that large replies, such as a long user list, are
                    // not rejected by the default quotas.
                    binding.MaxReceivedMessageSize = Int32.MaxValue;
                    binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                    binding.ReaderQuotas.MaxStringContentLength = 1073741823;
                    bool success = false;

                    // With a count of 3 the loop runs at most three times; each failed attempt
                    // closes the partly built client and sleeps 10 ms, so the failure path sleeps
                    // 30 ms in total before throwing.
                    var tryNumber = maxPingTryCount;
                    while (tryNumber > 0)
                    {
                        // A new instance is created on every attempt because CloseConnection nulls
                        // Client after each failure.
                        Client = Activator.CreateInstance(_authenticationServiceType, binding, endpointAddr);
                        var op = GetPropertyVal<ServiceEndpoint>("Endpoint", Client);
                        // Lifts the object-graph limit on every operation that uses the data
                        // contract serializer; operations without that behaviour are left as they
                        // are.
                        foreach (OperationDescription o in op.Contract.Operations)
                        {
                            DataContractSerializerOperationBehavior dataContractBehavior =
                                o.Behaviors.Find<DataContractSerializerOperationBehavior>()
                                as DataContractSerializerOperationBehavior;
                            if (dataContractBehavior != null)
                            {
                                dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                            }
                        }

                        // The contract behaviour is added before Open is invoked, because WCF
                        // takes the endpoint description as it stands when the client opens.
                        GetPropertyVal<ServiceEndpoint>("Endpoint", Client).Contract.Behaviors.Add(
                            new CyclicReferencesAwareAttribute(true));
                        try
                        {
                            // Open is reached through reflection, so its errors arrive wrapped in
                            // TargetInvocationException and are caught by the final catch; every
                            // kind of failure counts as one failed attempt.
                            InvokeMethod("Open", Client);
                            success = true;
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

                        // Releases the failed instance and sets Client to null before the next
                        // attempt.
                        CloseConnection();
                        tryNumber--;
                        System.Threading.Thread.Sleep(10);
                    }
                    // Client is already null after the last CloseConnection; the exception reports
                    // the address that could not be reached.
                    if (!success)
                    {
                        Client = null;
                        throw new ClientContextException(string.Format("Не удалось подключиться к удалённому серверу по адресу: {0}", _endPointAdress));
                    }
                }
            }
        }

        /// <summary>
        /// Closes gracefully unless the client is Faulted, in which case it aborts, because Close
        /// on a faulted channel throws. If closing throws, it falls back to Abort. The finally
        /// block sets Client to null even when Abort itself throws.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                if (Client != null)
                {
                    if (GetPropertyVal<CommunicationState>("State", Client) != CommunicationState.Faulted)
                    {
                        InvokeMethod("Close", Client);
                    }
                    else
                    {
                        InvokeMethod("Abort", Client);
                    }
                }
            }
            catch (CommunicationException)
            {
                if (Client != null)
                {
                    InvokeMethod("Abort", Client);
                }
            }
            catch (TimeoutException)
            {
                if (Client != null)
                {
                    InvokeMethod("Abort", Client);
                }
            }
            catch (Exception)
            {
                if (Client != null)
                {
                    InvokeMethod("Abort", Client);
                }
            }
            finally
            {
                Client = null;
            }
        }

        /// <summary>
        /// The finalizer goes through the same path as Dispose; the disposed flag makes
        /// CloseConnection run at most once.
        /// </summary>
        ~ClientAuthentication()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                CloseConnection();
                disposed = true;
            }
        }

        /// <summary>
        /// GetProperty returns null for an unknown name, so a misspelt member fails here with
        /// NullReferenceException instead of a clearer error.
        /// </summary>
        private T GetPropertyVal<T>(string propName, object obj)
        {
            return (T)obj.GetType().GetProperty(propName).GetValue(obj, null);
        }

        private object GetPropertyVal(string propName, object obj)
        {
            return obj.GetType().GetProperty(propName).GetValue(obj, null);
        }

        /// <summary>
        /// GetField without binding flags finds only public fields, which is where the generated
        /// response types keep their results.
        /// </summary>
        private object GetFieldVal(string propName, object obj)
        {
            return obj.GetType().GetField(propName).GetValue(obj);
        }

        private void SetPropertyVal(string propName, object obj, object val)
        {
            obj.GetType().GetProperty(propName).SetValue(obj, val, new object[] { });
        }

        /// <summary>
        /// A null return value becomes default(T), so value-type results do not throw on unboxing.
        /// </summary>
        private T InvokeMethod<T>(string methName, object obj, object[] parameters)
        {
            object retVal = obj.GetType().GetMethod(methName).Invoke(obj, parameters);
            if (retVal == null)
                return default(T);
            return (T)retVal;
        }

        private object InvokeMethod(string methName, object obj, object[] parameters)
        {
            return obj.GetType().GetMethod(methName).Invoke(obj, parameters);
        }

        /// <summary>
        /// Used for parameterless calls such as Open, Close and Abort.
        /// </summary>
        private void InvokeMethod(string methName, object obj)
        {
            InvokeMethod<object>(methName, obj, new object[] { });
        }

        /// <summary>
        /// Builds LoginRequest through its (login, password) constructor, calls Login and reads the
        /// LoginResult field of the reply. Client must already be open, because it is dereferenced
        /// here without a null check.
        /// </summary>
        private IUser CallAuthenticate(string login, string password)
        {
            try
            {
                object request = Activator.CreateInstance(
                _authenticationServiceType.Assembly.GetType(_authenticationServiceType.Namespace + ".LoginRequest"),
                new object[] { login, password });
                object result = Client.GetType().GetMethod("Login").Invoke(Client, new object[]
                    {
                        request
                    });
                return (IUser)GetFieldVal("LoginResult", result);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                throw;
            }
        }
        /// <summary>
        /// Same pattern as CallAuthenticate, but with the AuthenticateByHash request, method and
        /// result names.
        /// </summary>
        private IUser CallAuthenticateByHash(string login, string passwordHash)
        {
            try
            {
                object request = Activator.CreateInstance(
                _authenticationServiceType.Assembly.GetType(_authenticationServiceType.Namespace + ".AuthenticateByHashRequest"),
                new object[] { login, passwordHash });
                object result = Client.GetType().GetMethod("AuthenticateByHash").Invoke(Client, new object[]
                    {
                        request
                    });
                return (IUser)GetFieldVal("AuthenticateByHashResult", result);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                throw;
            }
        }

        /// <summary>
        /// Same pattern, passing the raw byte array into the request constructor and returning the
        /// string result.
        /// </summary>
        private string CallDongleAuthenticate(byte[] data)
        {
            try
            {
                object request = Activator.CreateInstance(
                _authenticationServiceType.Assembly.GetType(_authenticationServiceType.Namespace + ".DongleAuthenticateRequest"),
                new object[] { data });
                object result = Client.GetType().GetMethod("DongleAuthenticate").Invoke(Client, new object[]
                    {
                        request
                    });
                return (string)GetFieldVal("DongleAuthenticateResult", result);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                throw;
            }
        }

        private IList<IUser> CallGetUsers()
        {
            try
            {
                // GetUsersRequest is created through its parameterless constructor.
                object request = Activator.CreateInstance(
                _authenticationServiceType.Assembly.GetType(_authenticationServiceType.Namespace + ".GetUsersRequest"));
                object result = Client.GetType().GetMethod("GetUsers").Invoke(Client, new object[]
                    {
                        request
                    });
                // The result field must really be a List<object>; any other collection type makes
                // this cast throw InvalidCastException.
                List<object> users = (List<object>)GetFieldVal("GetUsersResult", result);

                IList<IUser> retVal = new List<IUser>();
                foreach (var item in users)
                {
                    // The 'as' cast turns items that do not implement IUser into null entries
                    // rather than throwing. For example, three items where the second is not an
                    // IUser give a list of three with null in the middle.
                    retVal.Add(item as IUser);
                }
                return retVal;
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                throw;
            }
        }

        #region IAuthentication Members

        /// <summary>
        /// Errors from closing the previous connection are ignored. Open runs outside the try, so a
        /// connection failure reaches the caller as Open's own ClientContextException without being
        /// logged here. Catch clauses match from top to bottom, so the typed faults must stay ahead
        /// of the general Exception.
        /// </summary>
        public IUser Authenticate(string login, string password)
        {
            try
            {
                CloseConnection();
            }
            catch
            { }
            Open();
            try
            {
                return CallAuthenticate(login, password);
            }
            catch (FaultException<AuthenticationFault> ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new ClientContextException("Сервер сообщает о проблемах с аутентификацией.", ex);
            }
            catch (FaultException<ExceptionDetail> ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new ClientContextException("Сервер сообщает о проблемах.", ex);
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new ClientContextException("Сервер сообщает о ошибке аутентификации.", ex);
            }
        }
        /// <summary>
        /// There is no ExceptionDetail branch here, so such faults fall into the general catch and
        /// its message.
        /// </summary>
        public IUser AuthenticateByHash(string login, string passwordHash)
        {
            try
            {
                CloseConnection();
            }
            catch
            { }
            Open();
            try
            {
                return CallAuthenticateByHash(login, passwordHash);
            }
            catch (FaultException<AuthenticationFault> ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new ClientContextException("Сервер сообщает о проблемах с аутентификацией.", ex);
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new ClientContextException("Сервер сообщает о ошибке аутентификации.", ex);
            }
        }

        /// <summary>
        /// Unlike the other operations, neither branch logs, and both branches rethrow with the
        /// same message.
        /// </summary>
        public string DongleAuthenticate(byte[] data)
        {
            try
            {
                CloseConnection();
            }
            catch
            { }
            Open();
            try
            {
                return CallDongleAuthenticate(data);
            }
            catch (FaultException<AuthenticationFault> ex)
            {
                throw new ClientContextException("Сервер сообщает о проблемах с аутентификацией.", ex);
            }
            catch (Exception ex)
            {
                throw new ClientContextException("Сервер сообщает о проблемах с аутентификацией.", ex);
            }
        }

        /// <summary>
        /// FaultException&lt;T&gt; derives from FaultException, and that derives from Exception, so
        /// the catches run from most to least specific. For the server and authorisation faults,
        /// the text from ExtractInnerMessage is both logged and passed on as the second argument of
        /// ClientContextException.
        /// </summary>
        public IList<IUser> GetUsers()
        {
            try
            {
                CloseConnection();
            }
            catch
            { }
            Open();
            try
            {
                return CallGetUsers();
            }
            catch (FaultException<ServerContextFault> ex)
            {
                string extMessage = ex.ExtractInnerMessage();
                RC.Get<ILog>().Error(extMessage);
                throw new ClientContextException("Сервер сообщает о проблемах с базой данных.", extMessage, ex);
            }
            catch (FaultException<AuthorisationFault> ex)
            {
                string extMessage = ex.ExtractInnerMessage();
                RC.Get<ILog>().Error(extMessage);
                throw new ClientContextException("Сервер сообщает о проблемах с авторизацией.", extMessage, ex);
            }
            catch (FaultException<ExceptionDetail> ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new ClientContextException("На сервере произошла ошибка получения списка сотрудников. Обратитесь к администратору сервера.", ex);
            }
            catch (FaultException ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new ClientContextException("На сервере произошла ошибка получения списка сотрудников. Обратитесь к администратору сервера.", ex);
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new ClientContextException("Нераспознная ошибка получения списка сотрудников.", ex);
            }
        }
        #endregion
    }
}
