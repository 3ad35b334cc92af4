/*
 * Connects to a remote data service and reads entity lists from it for the download process.
 * OpenConnection checks the settings, probes the primary address and then the alternative one,
 * authenticates against the authentication endpoint and builds a client context on the data
 * endpoint. Get then queries through that context. The isOpen flag is shared by all members: Get
 * refuses to run until OpenConnection or Initialize has set it, and CloseConnection or Dispose
 * release the context. StartConnecting and FinishConnecting bracket each connection attempt, and
 * FinishConnecting always reports the final isOpen value.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using Data.GalnoLin.Client.WcfAuthenticationGalretia;
using Data.GalnoLin.Client.WcfGalretiaEntities;
using Data.GalnoLin.Model;
using Torsalin.Common.Environment;
using Torsalin.Common.Net;
using Torsalin.Common.Querying;
using Torsalin.Download;
using Torsalin.Exceptions;
using Torsalin.Interfaces.Environment;
using Torsalin.ReferenceCollector;

namespace ObleNix.Download
{
    public class RemoteIasDataAccessProvider : IDataAccess, IDisposable
    {
        /// <summary>
        /// Created by OpenConnection and released by CloseConnection; null whenever no connection
        /// has been made or after it was closed.
        /// </summary>
        private Torsalin.Common.Querying.IClientContext clientContext; 
        /// <summary>
        /// True only after every step of a connection attempt succeeded; Get and Initialize rely on
        /// it.
        /// </summary>
        private bool isOpen;
        private readonly string remoteIpAddress;
        private readonly string alternativeRemoteIpAddress;
        private readonly string remotePort;
        /// <summary>
        /// Composite format string: {0} receives the IP address and {1} the port when
        /// OpenConnection builds the service root.
        /// </summary>
        private readonly string remoteWcfAddress;
        private readonly string authLogin;
        private readonly string authPassword;
        /// <summary>
        /// Relative endpoint names that CombineUri appends to whichever service root answered.
        /// </summary>
        private readonly string remoteAuthWcfAddress;
        private readonly string remoteClientContextWcfAddress;
        private bool disposed;
        /// <summary>
        /// Raised with the primary IP address before any address is probed.
        /// </summary>
        public event Action<string> StartConnecting;
        /// <summary>
        /// Raised from the finally block with the outcome, also when the attempt throws.
        /// </summary>
        public event Action<bool> FinishConnecting;
        /// <summary>
        /// Only stores the settings; nothing is validated or contacted until OpenConnection.
        /// </summary>
        public RemoteIasDataAccessProvider(string remoteIpAddress, string alternativeRemoteIpAddress, string remotePort, string remoteWcfAddress, string authLogin, string authPassword, string remoteAuthWcfAddress, string remoteClientContextWcfAddress)
        {
            this.remoteIpAddress = remoteIpAddress;
            this.alternativeRemoteIpAddress = alternativeRemoteIpAddress;
            this.remotePort = remotePort;
            this.remoteWcfAddress = remoteWcfAddress;
            this.authLogin = authLogin;
            this.authPassword = authPassword;
            this.remoteAuthWcfAddress = remoteAuthWcfAddress;
            this.remoteClientContextWcfAddress = remoteClientContextWcfAddress;
        }

        public void OpenConnection()
        {
            try
            {
                // Throws a TorsalinException on the first empty setting; the alternative address
                // is not checked here, so it is only used once the primary probe fails.
                CheckParameters();

                if (StartConnecting != null)
                    StartConnecting(remoteIpAddress);

                var uri = new Uri(string.Format(remoteWcfAddress, remoteIpAddress, remotePort));
                // If the primary address does not answer, the alternative one is probed with the
                // same timeout; the attempt aborts only when both fail.
                if (!NetLib.CheckAddressAvailability(uri.ToString(), 10000))
                {
                    uri = new Uri(string.Format(remoteWcfAddress, alternativeRemoteIpAddress, remotePort));
                    if (!NetLib.CheckAddressAvailability(uri.ToString(), 10000))
                        throw new TorsalinException("Сервер недоступен для закачки данных.");
                }


                // Both endpoints hang off the same root, so authentication and data transfer
                // always go to the server that answered.
                string authPointUri = CombineUri(uri.ToString(), remoteAuthWcfAddress);
                string clientContextPointUri = CombineUri(uri.ToString(), remoteClientContextWcfAddress);

                IUser user;
                // The authentication client is disposed as soon as the user is obtained; only the
                // user object is passed on to the client context.
                using (var clientAuthentication = new ClientAuthentication(typeof(WcfAuthenticationClient), authPointUri))
                    user = clientAuthentication.Authenticate(authLogin, authPassword);

                clientContext = new ClientContext(typeof (WcfContextDataServiceClient),
                                                  clientContextPointUri, user, new ClientContextCallback(), (UserInfo)null, false);

                // Set last, so an exception in any earlier step leaves the provider closed.
                isOpen = true;
            }
            catch (TorsalinException)
            {
                isOpen = false;
                throw;
            }
            catch (Exception e)
            {
                // Other failures are logged and not rethrown: the caller learns of them only
                // through FinishConnecting(false) and the closed state.
                isOpen = false;
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(@"Ошибка установки подключения. Подробности в логе", e);
            }
            finally
            {
                if (FinishConnecting != null)
                    FinishConnecting(isOpen);
            }
        }

        public void CloseConnection()
        {
            try
            {
                if (clientContext != null)
                    clientContext.Dispose();

                // Nulled so that a later Dispose does not release the same context again.
                clientContext = null;
                isOpen = false;
            }
            catch (Exception e)
            {
                isOpen = false;
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(@"Ошибка закрытия подключения. Подробности в логе", e);
            }
        }

        public void Initialize()
        {
            if (!isOpen)
                OpenConnection();
        }

        public IList<T> Get<T>(Expression<Func<ObjectQuery<T>, IQueryable<T>>> query) where T : class
        {
            // Service faults and unexpected errors are logged and rewrapped as TorsalinException,
            // so callers handle one exception type; existing TorsalinExceptions, such as the
            // closed-connection one, pass through unchanged.
            try
            {
                if (!isOpen)
                    throw new TorsalinException("Подключение закрыто");

                // A null query becomes the identity projection, so the call returns every entity
                // of type T.
                return clientContext.GetList(query ?? (q => q));
            }
            catch (System.ServiceModel.FaultException<AuthenticationFault>)
            {
                var ex = new TorsalinException("Ошибка авторизации при закачке данных.");
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(ex);
                throw ex;
            }
            catch (System.ServiceModel.FaultException<ServerContextFault> e)
            {
                var ex = new TorsalinException("Ошибка при закачке данных.", e);
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(ex);
                throw ex;
            }
            catch (ClientContextException e)
            {
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(e);
                throw;
            }
            catch (TorsalinException)
            {
                throw;
            }
            catch (System.Threading.ThreadAbortException e)
            {
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(e);
                throw new TorsalinException("Пользователь остановил импорт.", e);
            }
            catch (Exception e)
            {
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(e);
                throw new TorsalinException("Нераспознанная ошибка при закачке данных.", e);
            }
        }

        public IList<T> Get<T>(Func<T, bool> query) where T : class
        {
            throw new NotSupportedException();
        }

        public void Save<T>(List<T> entities) where T : class
        {
           throw new NotSupportedException();
        }

        private void CheckParameters()
        {
            if (string.IsNullOrEmpty(remoteIpAddress))
                throw new TorsalinException("Не указан ip адрес");
            if (string.IsNullOrEmpty(remotePort))
                throw new TorsalinException("Не указан порт");
            if (string.IsNullOrEmpty(remoteWcfAddress))
                throw new TorsalinException("Не указан wcf адрес");
            if (string.IsNullOrEmpty(authLogin))
                throw new TorsalinException("Не указан логин");
            if (string.IsNullOrEmpty(authPassword))
                throw new TorsalinException("Не указан пароль");
            if (string.IsNullOrEmpty(remoteAuthWcfAddress))
                throw new TorsalinException("Не указана конечная точка wcf аутентификации");
            if (string.IsNullOrEmpty(remoteClientContextWcfAddress))
                throw new TorsalinException("Не указана конечная точка передачи данных");
        }

        /// <summary>
        /// Strips slashes from both ends of each piece and appends the part twice, e.g. root "a/b/"
        /// and part "/c/" give "a/b/c/c".
        /// </summary>
        private string CombineUri(string wcfRoot, string partOfuri)
        {
            partOfuri = partOfuri.Trim('/');
            return wcfRoot.Trim('/') + "/" + partOfuri + "/" + partOfuri;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup runs once; the connection is closed only when called with disposing true, as
        /// Dispose does.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                if (isOpen)
                    CloseConnection();

                if (clientContext != null)
                    clientContext.Dispose();
            }

            disposed = true;
        }

        #endregion
    }
}
