/*
 * Client side of a WCF login service. The contract has one Login operation that may fail with an
 * AuthenticationFault. The request carries login and password as message body members and the
 * response returns a User. WcfAuthenticationClient passes each call to a channel built from the
 * binding and address it is given.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Torsalin.Common.Environment;
using Torsalin.Common.Querying;

namespace Data.GalnoLin.Client.WcfAuthenticationGalretia
{
    /// <summary>
    /// Служба входа сервера ИАС (net.tcp): по логину и паролю выдает пользователя с идентификатором
    /// сеанса. Вызывается через Torsalin.Common.Querying.ClientAuthentication.
    /// </summary>
    [ServiceContract(Namespace = "ns")]
    public interface IWcfAuthentication
    {
        /// <summary>
        /// A rejected login reaches the caller as FaultException&lt;AuthenticationFault&gt;, not as
        /// an empty response.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFault))]
        LoginResponse Login(LoginRequest request);
    }

    [MessageContract]
    public class LoginRequest
    {
        [MessageBodyMember]
        public string login;

        [MessageBodyMember]
        public string password;

        public LoginRequest()
        {
        }

        /// <summary>
        /// Values are stored as given; nothing here checks for null or empty.
        /// </summary>
        public LoginRequest(string login, string password)
        {
            this.login = login;
            this.password = password;
        }
    }

    [MessageContract]
    public class LoginResponse
    {
        [MessageBodyMember]
        public User LoginResult;
    }

    /// <summary>Клиент службы входа.</summary>
    public class WcfAuthenticationClient : ClientBase<IWcfAuthentication>, IWcfAuthentication
    {
        public WcfAuthenticationClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public LoginResponse Login(LoginRequest request)
        {
            return Channel.Login(request);
        }
    }
}
