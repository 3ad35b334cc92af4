using System;
using System.Collections;
using System.Net;
using Common.Plugin;
using CSocketComponents;
using Interfaces.Plugin;

namespace Common.Net
{
	/// <summary>
	/// Клиентский контекст: обмен данными с сервером сопряжения под своей подписью (Sign).
	/// </summary>
	public abstract class ClientContext
	{
		public string Sign;
		protected NetCore _netCore;

		public virtual event ReciveMessage OnMessageRecieved;
		public event ClientConnectStatusChangedDelegate OnConnected;
		public event ClientConnectStatusChangedDelegate OnDisconnected;

		public bool SendData(byte[] bts)
		{
			return _netCore.SendData(null, Sign, HostProtocolCommandsEnum.SendData, bts);
		}

		protected void RaiseConnected(IPEndPoint p_point)
		{
			if (OnConnected != null)
				OnConnected(p_point);
		}

		protected void RaiseDisconnected(IPEndPoint p_point)
		{
			if (OnDisconnected != null)
				OnDisconnected(p_point);
		}
	}

	public class ClientContextReal : ClientContext
	{
		public override event ReciveMessage OnMessageRecieved;

		public ClientContextReal(NetCore p_netCore)
		{
			_netCore = p_netCore;
		}

		public void PushCommand(HostProtoMessage msg)
		{
			try
			{
				if (OnMessageRecieved != null)
					OnMessageRecieved.Invoke(msg.Data, msg.Point);
			}
			catch (Exception ex)
			{
				AdvLogSystem.AddLogRecord("ClientContextReal.PushCommand(HostProtoMessage msg)", null, LogRecordType.Error, ex);
			}
		}

		public void YouConnected(IPEndPoint p_point)
		{
			RaiseConnected(p_point);
		}

		public void YouDisconnected(IPEndPoint p_point)
		{
			RaiseDisconnected(p_point);
		}
	}

	public class ClientContextCollection : CollectionBase
	{
		public ClientContext this[int index]
		{
			get { return (ClientContext)List[index]; }
		}

		public ClientContext this[string Sign]
		{
			get
			{
				foreach (ClientContext t in this)
				{
					if (t.Sign == Sign)
						return t;
				}
				return null;
			}
		}

		public int Add(ClientContext value)
		{
			return List.Add(value);
		}

		public void Remove(ClientContext value)
		{
			List.Remove(value);
		}

		public bool Contains(string Sign)
		{
			return this[Sign] != null;
		}
	}
}
