/*
 * A user record with a Guid id, login, description, role, active flag and a separate session Guid.
 */
using System;
using Torsalin.Enums;

namespace Torsalin.Interfaces.Environment
{
    public interface IUser
    {
        string Description { get; set; }

        Guid Id { get; set; }

        string Login { get; set; }

        UserRole UserRole { get; set; }

        bool Active { get; set; }

        Guid SessionId { get; set; }
    }
}
