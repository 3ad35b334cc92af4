/*
 * Keeps one entity type's download settings: a remote query, a local filter, a remote-to-local
 * converter, a comparer and a key-change action. Register stores them untyped, so settings for
 * different type pairs fit in one class.
 */
using System;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;

namespace Torsalin.Download
{
	class DownloadConfig
	{
		public void Register<TRem, TLoc>( Expression<Func<ObjectQuery<TRem>, IQueryable<TRem>>> downloadRemoteQuery,
												 Func<TLoc, bool> downloadLocalQuery,
												 Func<TRem, TLoc> convertAction,
												 Func<TLoc, TLoc, bool> comparer,
												 Action<TLoc, TLoc> changePkAction,
												 string objectName )
		{
			DownloadRemoteQuery = downloadRemoteQuery;
			DownloadLocalQuery = downloadLocalQuery;
			ConvertAction = convertAction;
			Comparer = comparer;
			ChangePkAction = changePkAction;
			ObjectName = objectName;
		}

		/// <summary>
		/// Typed dynamic, so any call made through it is resolved at run time against the stored
		/// TRem and TLoc types.
		/// </summary>
		public dynamic DownloadRemoteQuery { get; private set; }

		public dynamic DownloadLocalQuery { get; private set; }

		public Delegate ConvertAction { get; private set; }

		public Delegate Comparer { get; private set; }

		public Delegate ChangePkAction { get; private set; }

		public string ObjectName { get; private set; }
	}
}
