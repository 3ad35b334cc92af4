/*
 * Callbacks for an object's registration with an IManagementServer and its removal.
 */
using System;

namespace Torsalin.Common.Management
{
    public interface IRegistrationListener
    {
        void OnRegister(IManagementServer server, String objName);
        void OnUnregister();
    }
}
