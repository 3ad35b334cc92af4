/*
 * Hands a received HostProtoMessage to OnMessageRecieved subscribers as its data and source point.
 * The object overload accepts an untyped argument and ignores anything that is not a
 * HostProtoMessage.
 */
using Common.Plugin;
using Interfaces.Plugin;
using System;

namespace Common.Net
{
	public  class ServerContextReal:ServerContext
	{
		public override event CSocketComponents.ReciveMessage OnMessageRecieved;

		public  void PushCommand(HostProtoMessage msg)
		{
			try
			{
				if (msg == null)
				{
					// A null message is replaced by one built from an empty array and a null
					// point.
					msg = new HostProtoMessage(new byte[0], null);
				}
				if (OnMessageRecieved != null)
					OnMessageRecieved.Invoke(msg.Data, msg.Point);

			}
			catch(Exception ex)
			{
				// Exceptions thrown by subscribers are logged as errors and not rethrown.
				AdvLogSystem.AddLogRecord("ServerContextReal.PushCommand(HostProtoMessage msg)", null, LogRecordType.Error, ex);
			}
		}
		public void PushCommand(Object p_msgObject)
		{
			if(p_msgObject is HostProtoMessage)
				PushCommand(p_msgObject as HostProtoMessage);
		}
	}
}
