/*
 * Defines a serializable user record and builds one for the Windows account running the process.
 * That account's SID is turned into a Guid that stays the same for the same account.
 */
using System;
using System.ServiceModel;
using Torsalin.Enums;
using Torsalin.Interfaces.Environment;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace Torsalin.Common.Environment
{
    [DataContract]
    public class User : IUser
    {
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public UserRole UserRole { get; set; }

        [DataMember]
        public bool Active { get; set; }

        [DataMember]
        public Guid SessionId { get; set; }

        public static User GetSystemUser()
        {
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            SecurityIdentifier si = wi.User;
            byte[] sidBytes = new byte[si.BinaryLength];
            si.GetBinaryForm(sidBytes, 0);
            Guid systemId;
            // The account's binary SID is hashed with MD5. The 16-byte digest exactly fills a
            // Guid, so one account always maps to one Id. The same value also serves as SessionId.
            // UserRole, Active and Description keep their default values.
            using (MD5 md5 = MD5.Create())
            {
                byte[] sidHash = md5.ComputeHash(sidBytes);
                systemId = new Guid(sidHash);
            }

            return new User()
                {
                    Login = wi.Name,
                    Id = systemId,
                    SessionId = systemId
                ,
                };
        }
    }
}
