/*
 * Turns a list of filter descriptors into LINQ predicate expressions over one entity type. A plain
 * descriptor carries a property path, a condition and its values. The LINQ subclass instead
 * carries a ready predicate, which is passed through unchanged. For every other descriptor, the
 * converter starts from a fresh parameter, builds a member-access chain along the dotted path,
 * then builds the comparison its condition selects, and wraps the result in a lambda over that
 * parameter. Descriptors whose condition yields no expression add nothing, so the output list can
 * be shorter than the input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Torsalin.Common.Querying.Filters
{
	/// <summary>
	/// Дескриптор фильтра
	/// </summary>
	public class FilterDescriptor
	{
		/// <summary>
		/// Имя свойства, по которому выполняется фильтрация
		/// </summary>
		public string Property { get; set; }
		/// <summary>
		/// Условие фильтрации
		/// </summary>
		public FilterCondition Condition { get; set; }

#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
		/// <summary>
		/// Значения для фильтрации
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public object[] Values { get; set; }
#pragma warning restore 1591
#pragma warning restore 1513
#endregion

#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="Name">Имя свойства</param>
		/// <param name="Condition">Условие фильтрации</param>
		public FilterDescriptor(string Name, FilterCondition Condition)
		{
			// This constructor leaves Values null, so a condition that reads Values[0] fails
			// during conversion. The In condition with null Values yields no predicate at all.
			this.Property = Name;
			this.Condition = Condition;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="Name">Имя свойства</param>
		/// <param name="Condition">Условия фильтрации</param>
		/// <param name="Values">Параметры фильтрации</param>
		public FilterDescriptor(string Name, FilterCondition Condition, params object[] Values)
		{
			this.Property = Name;
			this.Condition = Condition;
			// Because of params, a call with no trailing values gives an empty array, and
			// Values[0] then fails during conversion. A single null argument binds as a null
			// array, not as one null value.
			this.Values = Values;
		}
#pragma warning restore 1591
#pragma warning restore 1513
#endregion
	}

	/// <summary>
	/// LINQ-фильтр
	/// </summary>
	/// <typeparam name="T">Тип фильтруемой коллекции.</typeparam>
	public class FilterDescriptorLinqToSql<T> : FilterDescriptor where T : class
	{
		/// <summary>
		/// Linq-выражение.
		/// </summary>
		public Expression<Func<T, bool>> SelectFunction { get; set; }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="SelectFunc">Linq-выражение.</param>
		public FilterDescriptorLinqToSql(Expression<Func<T, bool>> SelectFunc) : base("LINQ", FilterCondition.Equal)
		{
			// The base name "LINQ" and the Equal condition are fixed placeholders. The converter
			// recognises this type by its runtime type and reads only SelectFunction, ignoring
			// Property, Condition and Values.
			this.SelectFunction = SelectFunc;
		}
	}

	/// <summary>
	/// Конвертер фильтроа в выражения
	/// </summary>
	public class FilterToQueryableConverter
	{
		/// <summary>
		/// Преобразовать фильтры в выражения
		/// </summary>
		#region FxCop
#pragma warning disable 1591
		public static List<Expression<Func<T, bool>>> ConvertToExpressions<T>(IList<FilterDescriptor> filters) where T : class
#pragma warning restore 1591
		#endregion
		{
			// A null or empty filter list returns null rather than an empty list, so callers must
			// handle both cases.
			if (filters != null && filters.Count > 0)
			{
				List<Expression<Func<T, bool>>> result = new List<Expression<Func<T, bool>>>();
				foreach (FilterDescriptor FD in filters)
				{
					#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
					Expression be = null;
					// Each descriptor gets its own parameter, named after the entity type, and its
					// lambda is bound to that parameter alone.
					ParameterExpression entity = Expression.Parameter(typeof(T), typeof(T).Name);
#pragma warning restore 1591
#pragma warning restore 1513
					#endregion

					// The type test matches only a FilterDescriptorLinqToSql with the same T. One
					// built for another type falls into the path branch, which then looks up a
					// property named "LINQ" on T.
					if (FD is FilterDescriptorLinqToSql<T>)
					{
						result.Add((FD as FilterDescriptorLinqToSql<T>).SelectFunction);
					}
					else
					{
						Expression left = null;
						// The path is split on dots, so "Customer.Name" reads Customer first and
						// then Name. A null Property throws here.
						string[] properties = FD.Property.Split(new char[] { '.' });

						// With a single segment, First requires an exact, case-sensitive match
						// among the public properties and throws InvalidOperationException when
						// there is none.
						if (properties.Length == 1)
							#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
							left = Expression.Property(entity, entity.Type.GetProperties().First(x => x.Name == FD.Property));
#pragma warning restore 1591
#pragma warning restore 1513
						#endregion
						else
						{
							// With a dotted path, a missing first segment makes the whole call
							// return null, discarding the predicates already built for earlier
							// descriptors.
							if (entity.Type.GetProperty(properties[0]) != null)
#pragma warning disable 1591
#pragma warning disable 1513
								left = Expression.Property(entity, properties[0]);
#pragma warning restore 1591
#pragma warning restore 1513
							else
								return null;
							// A later segment that does not exist makes Expression.Property throw.
							for (int i = 1; i < properties.Length; i++)
							{
								// When the current member implements IList, the next segment is
								// read from each element instead. For a string property, the
								// predicate becomes "the element values contain the text of
								// Values[0]". For example, the path "Orders.Code" with value "A1"
								// gives Orders.Select(x => x.Code).Contains("A1"). Because be is
								// set here, the condition switch below is skipped, and left is not
								// advanced past the collection.
								if (left.Type.GetInterfaces().Contains(typeof(IList)))
								{
#pragma warning disable 1591
#pragma warning disable 1513
									// The element type is taken from the indexer of the generic
									// IList interface, for example Order for IList<Order>.
									Type type = left.Type.GetInterfaces().Where(x => x.Name.StartsWith("IList") && x.IsGenericType).FirstOrDefault().GetProperty("Item").PropertyType;
									Type type2 = type.GetProperty(properties[i]).PropertyType;
#pragma warning restore 1591
#pragma warning restore 1513
									// Both methods are found by reflection as the first Enumerable
									// overload with that name and two parameters.
									var selectStatic = typeof(System.Linq.Enumerable).GetMethods().Where(x => x.Name == "Select" && x.GetParameters().Count() == 2).FirstOrDefault().MakeGenericMethod(type, type2);
									var containsStatic = typeof(System.Linq.Enumerable).GetMethods().Where(x => x.Name == "Contains" && x.GetParameters().Count() == 2).FirstOrDefault();

									// The match value is converted to text with ToString, so
									// Contains is built with a string constant.
									string matchText = FD.Values[0].ToString();
									var text = Expression.Parameter(type, type.Name);
#pragma warning disable 1591
#pragma warning disable 1513
									// This builds the lambda x => x.Segment over the element
									// parameter, which feeds Select.
									var startsWithSelectPath = Expression.Lambda(Expression.Property(text, properties[i]), new[] { text });
									MethodCallExpression selectExpression = Expression.Call(selectStatic, left, startsWithSelectPath);
									be = Expression.Call(containsStatic.MakeGenericMethod(type2), selectExpression, Expression.Constant(matchText));
#pragma warning restore 1591
#pragma warning restore 1513
								}
								else
									left = Expression.Property(left, properties[i]);
							}

						}

						Expression lower;
						Expression right;
						// The condition switch runs only when the collection branch has not
						// already produced a predicate.
						if (be == null)
						switch (FD.Condition)
						{
							case FilterCondition.Equal:
								// A null value for Equal yields no predicate, so the filter is
								// skipped instead of testing for null. NotEqual below behaves the
								// same way.
								if (FD.Values[0] == null) be = null;
#pragma warning disable 1591
#pragma warning disable 1513
								else be = Expression.Equal(left, Expression.Constant(FD.Values[0]));
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							case FilterCondition.NotEqual:
								if (FD.Values[0] == null)
#pragma warning disable 1591
#pragma warning disable 1513
									be = null;
								else be = Expression.NotEqual(left, Expression.Constant(FD.Values[0]));
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							case FilterCondition.More:
#pragma warning disable 1591
#pragma warning disable 1513
								// More alone converts the member to the runtime type of the value,
								// so an int? member compared with 5 becomes (int)member > 5. The
								// other comparisons need the member and value types to match
								// exactly; an int member compared with a long value, for example,
								// makes Expression throw.
								be = Expression.GreaterThan(Expression.Convert(left, FD.Values[0].GetType()), Expression.Constant(FD.Values[0]));
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							case FilterCondition.MoreOrEqual:
#pragma warning disable 1591
#pragma warning disable 1513
								be = Expression.GreaterThanOrEqual(left, Expression.Constant(FD.Values[0]));
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							case FilterCondition.Less:
#pragma warning disable 1591
#pragma warning disable 1513
								be = Expression.LessThan(left, Expression.Constant(FD.Values[0]));
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							case FilterCondition.LessOrEqual:
#pragma warning disable 1591
#pragma warning disable 1513
								be = Expression.LessThanOrEqual(left, Expression.Constant(FD.Values[0]));
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							// Between uses exclusive bounds, and a null bound becomes the constant
							// true, which leaves that side of the range open. For example, Values
							// {10, null} gives member > 10 & true. Values must hold at least two
							// elements, or the index throws. Expression.And on booleans evaluates
							// both sides.
							case FilterCondition.Between:
								if (FD.Values[0] == null)
#pragma warning disable 1591
#pragma warning disable 1513
									lower = Expression.Constant(true);
								else lower = Expression.GreaterThan(left, Expression.Constant(FD.Values[0]));
								if (FD.Values[1] == null)
									right = Expression.Constant(true);
								else right = Expression.LessThan(left, Expression.Constant(FD.Values[1]));
								be = Expression.And(lower, right);
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							// EqualBetween makes the lower bound inclusive and the upper bound
							// exclusive.
							case FilterCondition.EqualBetween:
								if (FD.Values[0] == null)
#pragma warning disable 1591
#pragma warning disable 1513
									lower = Expression.Constant(true);
								else lower = Expression.GreaterThanOrEqual(left, Expression.Constant(FD.Values[0]));
								if (FD.Values[1] == null)
									right = Expression.Constant(true);
								else right = Expression.LessThan(left, Expression.Constant(FD.Values[1]));
								be = Expression.And(lower, right);
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							// BetweenEqual makes the lower bound exclusive and the upper bound
							// inclusive.
							case FilterCondition.BetweenEqual:
								if (FD.Values[0] == null)
#pragma warning disable 1591
#pragma warning disable 1513
									lower = Expression.Constant(true);
								else lower = Expression.GreaterThan(left, Expression.Constant(FD.Values[0]));
								if (FD.Values[1] == null)
									right = Expression.Constant(true);
								else right = Expression.LessThanOrEqual(left, Expression.Constant(FD.Values[1]));
								be = Expression.And(lower, right);
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							// EqualBetweenEqual makes both bounds inclusive.
							case FilterCondition.EqualBetweenEqual:
								if (FD.Values[0] == null)
#pragma warning disable 1591
#pragma warning disable 1513
									lower = Expression.Constant(true);
								else lower = Expression.GreaterThanOrEqual(left, Expression.Constant(FD.Values[0]));
								if (FD.Values[1] == null)
									right = Expression.Constant(true);
								else right = Expression.LessThanOrEqual(left, Expression.Constant(FD.Values[1]));
								be = Expression.And(lower, right);
#pragma warning restore 1591
#pragma warning restore 1513
								break;
							case FilterCondition.StartsWith:
								// This uses the string.StartsWith(string) overload, so the member
								// must be a string and Values[0] a string, or Expression.Call
								// throws.
								MethodInfo startWithMethodInfo = typeof(string).GetMethod("StartsWith", new Type[] { typeof(string) });
								be = Expression.Call(left, startWithMethodInfo, Expression.Constant(FD.Values[0]));
								break;
							case FilterCondition.Contains:
								MethodInfo containMethodInfo = typeof(string).GetMethod("Contains", new Type[] { typeof(string) });
								be = Expression.Call(left, containMethodInfo, Expression.Constant(FD.Values[0]));
								break;
							// In compares everything as text. A string member is used as is, and
							// any other member goes through ToString(). The member is then tested
							// against a List<string> built from the values. For example, Values
							// {1, 2} on an int member gives ["1","2"].Contains(member.ToString()).
							// A null element in Values throws here.
							case FilterCondition.In:
								if (FD.Values != null)
								{
									MethodInfo containsMethod = typeof(Enumerable).GetMethods().Where(m => m.Name == "Contains" && m.GetParameters().Count() == 2).FirstOrDefault().MakeGenericMethod(typeof(string));

									var condition = FD.Values.Select(v => v.ToString()).ToList();
#pragma warning disable 1591
#pragma warning disable 1513
									be = Expression.Call(containsMethod, Expression.Constant(condition), left.Type == typeof(string) ? (Expression)Expression.TypeAs(left, typeof(string)) : Expression.Call(left, "ToString", Type.EmptyTypes));
#pragma warning restore 1591
#pragma warning restore 1513
								}
								break;
						}
						// A descriptor that produced no predicate (null Equal or NotEqual value,
						// null In values, or an unhandled condition) adds nothing to the result.
						if (be != null)
#pragma warning disable 1591
#pragma warning disable 1513
							result.Add(Expression.Lambda<Func<T, bool>>(be, entity));
#pragma warning restore 1591
#pragma warning restore 1513
					}
				}
				return result;
			}
			#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
			return null;
#pragma warning restore 1591
#pragma warning restore 1513
			#endregion
		}
	}
}
