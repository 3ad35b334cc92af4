/*
 * Typed list of ServerContextClient items built on CollectionBase, with no locking of its own,
 * unlike ServerClientCollection.
 */
using System;
using System.Collections;

namespace Common.Net
{
	public class ServerContextClientCollection : CollectionBase
	{
		public ServerContextClient this[int index]
		{
			get
			{
				return (ServerContextClient)List[index];
			}
			set
			{
				List[index] = (object)value;
			}
		}

		public int Add(ServerContextClient value)
		{
			return List.Add(value);
		}

		public int IndexOf(ServerContextClient value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, ServerContextClient value)
		{
			List.Insert(index, value);
		}

		public void Remove(ServerContextClient value)
		{
			List.Remove(value);
		}
		/// <summary>
		/// Reads the item at index i and then removes it by value, so the first equal occurrence in
		/// the list is the one removed.
		/// </summary>
		public void Remove(int i)
		{
			List.Remove(this[i]);
		}
		public bool Contains(ServerContextClient value)
		{
			return List.Contains(value);
		}

		protected override void OnClear()
		{
			base.OnClear();
		}
	}
}
