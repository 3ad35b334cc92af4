/*
 * Runs a single query operator on an Entity Framework ObjectQuery or ObjectSet. If that first
 * attempt fails while the context's connection is Broken, the connection is reopened and the
 * operator is run once more. The caller passes a lambda whose body is a call to a static operator,
 * such as q => q.First(x => ...). The called method is taken from that body and invoked by
 * reflection, with the source in place of the lambda's parameter and the quoted inner lambda as
 * the second argument. Any other failure, and any failure of the retry, reaches the caller.
 */
using System;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;
using System.Data;

namespace Torsalin.Common.Querying
{
	/// <summary>
	/// Расширение для ObjectQuery
	/// чтобы не заботиться о том, что состояние подключения сломалось.
	/// </summary>
	public static class ObjectQueryExtension
	{
		/// <summary>
		/// Расширение для ObjectQuery
		/// чтобы не заботиться о том, что состояние подключения сломалось.
		/// </summary>
		public static TSource Safe<TSource>(this ObjectQuery<TSource> source, Expression<Func<ObjectQuery<TSource>, TSource>> func) where TSource : class
		{
			try
			{
#region FxCop
#pragma warning disable 1062
#pragma warning disable 1513
				// Only the source and the operand of Arguments[1] are forwarded, so the operator
				// must take exactly two parameters, and its second argument must be a quoted
				// lambda (a UnaryExpression), as Queryable operators receive. The as-cast yields
				// null when the operator returns null. Errors from inside the operator arrive
				// wrapped in TargetInvocationException.
				return (((func.Body as MethodCallExpression)
					.Method)
					.Invoke(null, new object[] { source, ((((func.Body as MethodCallExpression)
					.Arguments[1] as UnaryExpression)
					).Operand) })) as TSource;
#pragma warning restore 1062
#pragma warning restore 1513
#endregion
			}
			catch
			{
				// Every exception type is handled the same way; only the Broken connection state
				// triggers the retry.
				if (source.Context.Connection.State == ConnectionState.Broken)
				{
					// Close and then Open brings the connection out of the Broken state before the
					// same call is repeated.
					source.Context.Connection.Close();
					source.Context.Connection.Open();
					#region FxCop
#pragma warning disable 1062
#pragma warning disable 1513
					return (((func.Body as MethodCallExpression)
					.Method)
					.Invoke(null, new object[] { source, ((((func.Body as MethodCallExpression)
					.Arguments[1] as UnaryExpression)
					).Operand) })) as TSource;
#pragma warning restore 1062
#pragma warning restore 1513
					#endregion
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Расширение для ObjectSet
		/// чтобы не заботиться о том, что состояние подключения сломалось.
		/// </summary>
		public static TSource Safe<TSource>(this ObjectSet<TSource> source, Expression<Func<ObjectQuery<TSource>, TSource>> func) where TSource : class
		{
			// The ObjectSet overload allows the same call on a set directly, while the lambda's
			// parameter stays typed as ObjectQuery.
			try
			{
#region FxCop
#pragma warning disable 1062
#pragma warning disable 1513
				return (((func.Body as MethodCallExpression)
					.Method)
					.Invoke(null, new object[] { source, ((((func.Body as MethodCallExpression)
					.Arguments[1] as UnaryExpression)
					).Operand) })) as TSource;
#pragma warning restore 1062
#pragma warning restore 1513
#endregion
			}
			catch
			{
				if (source.Context.Connection.State == ConnectionState.Broken)
				{
					source.Context.Connection.Close();
					source.Context.Connection.Open();
					#region FxCop
#pragma warning disable 1062
#pragma warning disable 1513
					return (((func.Body as MethodCallExpression)
					.Method)
					.Invoke(null, new object[] { source, ((((func.Body as MethodCallExpression)
					.Arguments[1] as UnaryExpression)
					).Operand) })) as TSource;
#pragma warning restore 1062
#pragma warning restore 1513
					#endregion
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Расширение для ObjectSet
		/// чтобы не заботиться о том, что состояние подключения сломалось.
		/// </summary>
		public static IQueryable<TSource> Safe<TSource>(this ObjectSet<TSource> source, Expression<Func<ObjectQuery<TSource>, IQueryable<TSource>>> func) where TSource : class
		{
			// Here the operator returns a deferred query such as a Where, so the retry covers only
			// building the query, not its later enumeration.
			try
			{
#region FxCop
#pragma warning disable 1062
#pragma warning disable 1513
				return (((func.Body as MethodCallExpression)
					.Method)
					.Invoke(null, new object[] { source, ((((func.Body as MethodCallExpression)
					.Arguments[1] as UnaryExpression)
					).Operand) })) as IQueryable<TSource>;
#pragma warning restore 1062
#pragma warning restore 1513
#endregion
			}
			catch
			{
				if (source.Context.Connection.State == ConnectionState.Broken)
				{
					source.Context.Connection.Close();
					source.Context.Connection.Open();
					#region FxCop
#pragma warning disable 1062
#pragma warning disable 1513
					return (((func.Body as MethodCallExpression)
					.Method)
					.Invoke(null, new object[] { source, ((((func.Body as MethodCallExpression)
					.Arguments[1] as UnaryExpression)
					).Operand) })) as IQueryable<TSource>;
#pragma warning restore 1062
#pragma warning restore 1513
					#endregion
				}
				else
				{
					throw;
				}
			}
		}
	}
}
