/*
 * Holds ServerClient objects that can be looked up by index, by full endpoint or by IP address
 * alone. Add, Insert, Remove, IndexOf, Contains and Clear lock one static object shared by every
 * instance. The endpoint and address indexers scan the list without locking and return the first
 * match or null.
 */
using System;
using System.Collections;
using System.Net;

namespace Common.Net
{
	public class ServerClientCollection : CollectionBase
	{
		/// <summary>
		/// Because this object is static, all collections serialize on the same lock, which
		/// SyncRoot exposes for callers iterating the list.
		/// </summary>
		private static readonly object _syncRoot = new object();
		public ServerClient this[int index]
		{
			get
			{
				return (ServerClient)List[index];
			}
			set
			{
				List[index] = (object)value;
			}
		}
		public ServerClient this[IPEndPoint point]
		{
			get
			{
				for (int i = 0; i < this.Count; i++)
				{
					if (Equals(this[i].EndPoint, point))
					{
						return this[i];
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Compares only the address and ignores the port, so with several clients from one host
		/// the earliest one in the list wins.
		/// </summary>
		public ServerClient this[IPAddress p_ipAddr]
		{
			get
			{
				for (int i = 0; i < this.Count; i++)
				{
					if (this[i].EndPoint.Address.Equals(p_ipAddr))
					{
						return this[i];
					}
				}
				return null;
			}
		}

		public object SyncRoot
		{
			get { return _syncRoot; }
		}
		public int Add(ServerClient value)
		{
			lock (_syncRoot)
			{
				return List.Add(value);
			}
		}
		public int IndexOf(ServerClient value)
		{
			lock (_syncRoot)
			{
				return List.IndexOf(value);
			}
		}
		public void Insert(int index, ServerClient value)
		{
			lock (_syncRoot)
			{
				List.Insert(index, value);
			}
		}
		public void Remove(ServerClient value)
		{
			lock (_syncRoot)
			{
				List.Remove(value);
			}
		}
		public void Remove(int i)
		{
			lock (_syncRoot)
			{
				List.Remove(this[i]);
			}
		}
		public bool Contains(ServerClient value)
		{
			lock (_syncRoot)
			{
				return List.Contains(value);
			}
		}

		protected override void OnClear()
		{

			lock (_syncRoot)
			{
				base.OnClear();
			}
		}
	}
}
