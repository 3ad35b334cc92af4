/*
 * Contract for loading entities, either by shaping an ObjectQuery or by filtering with a
 * predicate, and for saving lists of them.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;

namespace Torsalin.Download
{
	public interface IDataAccess:IDisposable
	{
		void Initialize();

		IList<T> Get<T>( Expression<Func<ObjectQuery<T>, IQueryable<T>>> query ) where T : class;

		IList<T> Get<T>( Func<T, bool> query ) where T : class;

		void Save<T>( List<T> entities ) where T : class;
	}
}
