/*
 * Client-side authentication contract. Users log in by password, by password hash or by dongle
 * data, and the contract can list users and open or close the connection to EndPointAdress. It is
 * disposable.
 */
using System;
using System.Collections.Generic;
using Torsalin.Interfaces.Environment;
using System.ServiceModel;
using System.Security;
using Torsalin.Common.Querying;
using Torsalin.Exceptions;

namespace Torsalin.Common.Querying
{
    public interface IClientAuthentication : IDisposable
    {
        IUser Authenticate(string login, string password);

        IUser AuthenticateByHash(string login, string passwordHash);

        /// <summary>
        /// Dongle authentication
        /// </summary>
        /// <exception cref="AuthorisationException">Some trouble with authorisation</exception>
        string DongleAuthenticate(byte[] data);

        IList<IUser> GetUsers();

        void Open();
        void CloseConnection();
        string EndPointAdress { get; }
    }
}
