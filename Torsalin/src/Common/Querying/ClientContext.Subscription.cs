using System;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Torsalin.Exceptions;
using Torsalin.Common.Querying.Condition;
using System.ServiceModel;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Torsalin.Common.Querying
{
	/// <summary>
	/// Подписка (с точки зрения клиента).
	/// Идентфицируется id.
	/// Реализует методы Equals и GetHashCode, зависящие только от id.
	/// </summary>
	[DataContract]
	public class ClientSubscription
	{
		/// <summary>
		/// Идентификатор подписки.
		/// </summary>
		[DataMember]
		private Guid id;
		/// <summary>
		/// Имя исходного типа после компиляции запроса.
		/// </summary>
		[DataMember]
		private string typeString;
		/// <summary>
		/// Закешированый тип по которому строится подписка.
		/// Используется когда typeString с информацией о типе в виде MyObject'a, или если информация неполная то о базовом классе.
		/// </summary>
		private Type cachedParentType;
		/// <summary>
		/// Лямбда-выражение, описывающее условие, которому должен удовлетворять экземпляр интересующего типа, 
		/// чтобы подписчик получил оповещение об изменении этого экземпляра.
		/// </summary>
		[DataMember]
		private object expression;

		[DataMember]
		private string conditionTypeName;
		[DataMember]
		private Hashtable conditionParameters;

		[NonSerialized]
		protected bool notCheckOnUpdate; // Обновлять при любых изменениях.
		[NonSerialized]
		protected bool owner; // subscription owner
		private Type rawType;
		private Assembly typeAssembly;
		private object compiledQuery;
		private MethodInfo invokeQueryMethod;
		private MethodInfo toListMethod;

		[NonSerialized]
		protected IContextListener listener;
		private Expression exp;
		[NonSerialized]
		protected bool broken;
		/// <summary>
		/// Условие проверяющее во время всего жизненного цикла контекста,
		/// нужно для условий имеющих внутреннее состояние.
		/// </summary>
		[NonSerialized]
		private IConditionWithMemory longLiveCondition;
		[NonSerialized]
		private bool disposed;

		/// <summary>
		/// Конструктор для сериализации.
		/// </summary>
		internal ClientSubscription()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientSubscription"/> class.
		/// </summary>
		/// <param name="listener">The listener.</param>
		public ClientSubscription(IContextListener listener)
		{
			this.listener = listener;
			this.id = Guid.NewGuid();
			owner = true;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ClientSubscription"/> class.
		/// </summary>
		/// <param name="listener">The listener.</param>
		/// <param name="type">The type.</param>
		public ClientSubscription(IContextListener listener, Type type) : this(listener)
		{
			this.typeString = type.FullName;
			this.rawType = type;
			this.typeAssembly = rawType.Assembly;
			
			compiledQuery = null;
			invokeQueryMethod = null;
			expression = null;
		}
		~ClientSubscription()
		{
			Dispose(false);
		}

		/// <summary>
		/// Вызвать это с клиента, если объект перестал использоваться.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
		public void DisposeLongLiveCondition()
		{
			if (longLiveCondition != null)
			{
				longLiveCondition.Dispose(); longLiveCondition = null;
			}
		}
		/// <summary>
		/// Выполняет определяемые пользователем задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}
		/// <summary>
		/// При переопределении в производном классе освобождает неуправляемые ресурсы, а при необходимости освобождает и управляемые ресурсы.
		/// </summary>
		/// <param name="disposing">Значение true освобождает управляемые и неуправляемые ресурсы; значение false освобождает только неуправляемые ресурсы.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed == false)
			{
				if (disposing)
				{
					if (longLiveCondition != null)
					{
						longLiveCondition.Dispose(); longLiveCondition = null;
					}
				}
				disposed = true;
			}
		}

		public void UpdateForReSubscribe()
		{
			id = Guid.NewGuid();
		}
		/// <summary>
		/// Устанавливает, равен ли заданный объект текущему объекту.
		/// </summary>
		/// <param name="obj">Объект для сравнения с текущим объектом.</param>
		/// <returns>
		/// Значение true, если объекты совпадают; в противном случае — значение false.
		/// </returns>
		public override bool Equals(object obj)
		{
			ClientSubscription other = obj as ClientSubscription;
			if (other == null)
			{
				return false;
			}
			return id.Equals(other.id);
		}
		/// <summary>
		/// Служит хэш-функцией для определенного типа.
		/// </summary>
		/// <returns>
		/// Хэш-код для текущей системы <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			return id.GetHashCode();
		}
		/// <summary>
		/// Возвращает строку, описывающую подписку.
		/// </summary>
		/// <returns>
		/// Строка с данными типа подписки и запросом.
		/// </returns>
		public override string ToString()
		{
			return String.Format("id='{0}', typeString='{1}', conditionTypeName='{2}', exp = '{3}'", id, typeString, conditionTypeName, exp);
		}


		/// <summary>
		/// Gets the type of the target queryable.
		/// </summary>
		/// <value>The type of the target queryable.</value>
		public String TypeString
		{
			get { return typeString; }
		}

		/// <summary>
		/// Gets the expression.
		/// </summary>
		/// <value>The expression.</value>
		public object Expression
		{
			get { return expression; }
		}

		/// <summary>
		/// Слушатель клиентского контекста (Client Context).
		/// </summary>
		/// <value>The listener.</value>
		public IContextListener Listener
		{
			get { return listener; }
			set { listener = value; }
		}

		public Assembly TypeAssembly
		{
			get
			{
				if (rawType != null)
					return rawType.Assembly;

				return typeAssembly;
			}
			set { typeAssembly = value; }
		}

		/// <summary>
		/// Обновить (при необходимости).
		/// </summary>
		/// <param name="entry"></param>
		public bool Update(EntityStateEntry entry)
		{
			if (broken)
			{
				throw new TorsalinException("Подписка поломалась.");
			}

			try
			{
				if (notCheckOnUpdate)
				{
					SendToListener(entry);
					return true;
				}

				if (entry == null)
				{
					return false;
				}

				PrepareQueryMethod();
				List<EntityStateEntry> entries = entry.Entity as List<EntityStateEntry>;
				if (entries != null)
				{
					SendToListener(entry);
					return true;
				}

				if (invokeQueryMethod != null)
				{
					if (entry.Entity != null && !string.IsNullOrEmpty(typeString) && typeString.Equals(entry.Entity.GetType().FullName))
					{
						bool satisfied = false;
						try
						{
							ParameterInfo[] parameterInfoArray = invokeQueryMethod.GetParameters();
							var listGenericType = typeof(List<>).MakeGenericType(new Type[] { rawType });
							if (parameterInfoArray[0].ParameterType.Equals(listGenericType))
							{
								var list = Activator.CreateInstance(listGenericType);
								typeof(IList).GetMethod("Add").Invoke(list, new object[] { entry.Entity });
								object hot = invokeQueryMethod.Invoke(compiledQuery, new object[] { list });
								IEnumerable hotList = toListMethod.Invoke(hot, new object[] { hot }) as IEnumerable;
								foreach (var item in hotList)
								{
									if (item == null) break;
									satisfied = true;
									break;
								}
							}
							else
							{
								var invokeResult = invokeQueryMethod.Invoke(compiledQuery, new object[] { entry.Entity });
								if (invokeResult is bool && invokeResult.Equals(true))
								{
									satisfied = true;
								}
							}
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (Exception)
						{
							throw;
						}
						if (satisfied)
						{
							SendToListener(entry);
							return true;
						}
					}
				}
				else if (!string.IsNullOrEmpty(typeString))
				{
					if (entry.Entity != null && typeString.Equals(entry.Entity.GetType().FullName))
					{
						SendToListener(entry);
						return true;
					}

					if (entry.Entity != null && typeString.LastIndexOf('.') > 0 && typeString.Substring(0, typeString.LastIndexOf('.')).Equals(entry.Entity.GetType().Namespace))
					{
						if (cachedParentType == null)
						{
							var asm = entry.Entity.GetType().Assembly;
							cachedParentType = asm != null ? asm.GetType(typeString, false) : null;
						}
						if (cachedParentType != null && cachedParentType.IsInstanceOfType(entry.Entity))
						{
							SendToListener(entry);
							return true;
						}
					}
				}
				else if (!string.IsNullOrEmpty(conditionTypeName))
				{
					if (entry.Entity != null)
					{
						ICondition condition = null;
						if (longLiveCondition == null)
						{
							// Тип условия.
							var conditionType = Type.GetType(conditionTypeName);
							if (conditionType == null)
							{
								throw new TorsalinException(String.Format("Тип объекта '{0}' не найден.", conditionTypeName));
							}
							if (!typeof(ICondition).IsAssignableFrom(conditionType) || conditionType.IsAbstract)
							{
								throw new TorsalinException(String.Format("Тип объекта '{0}' не является реализацией ICondition.", conditionTypeName));
							}

							// Создаем объект условия, через который будет вычисляется, попадает ли объект в условия подписки.
							condition = (ICondition)Activator.CreateInstance(conditionType);
							if (condition == null)
							{
								throw new TorsalinException(String.Format("Ошибка при создании реализации объекта для проверки '{0}'.", conditionTypeName));
							}

							// SetObjectQuery takes a null parameter table: it sets no properties.
							foreach (DictionaryEntry parameter in conditionParameters ?? new Hashtable())
							{
								try
								{
									var propInfo = condition.GetType().GetProperty((String)parameter.Key);
									if (propInfo == null)
									{
										throw new TorsalinException(String.Format("Свойство '{0}' не найдено.", parameter.Key));
									}

									// Для простых типов (Int, Double, DateTime...) хватает и такого.
									var valueToSet = Convert.ChangeType(parameter.Value, propInfo.PropertyType);
									propInfo.SetValue(condition, valueToSet, BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
								}
								catch (ThreadAbortException)
								{
									throw;
								}
								catch (Exception e)
								{
									throw new TorsalinException(String.Format("Ошибка установки свойства '{1}' в '{0}'.", condition.GetType().Name, parameter.Key), e);
								}
							}

							// Если условие независимо по памяти.
							longLiveCondition = condition as IConditionWithMemory;
						}
						else
						{
							condition = longLiveCondition;
						}
						if (condition.IsSatisfied(entry.Entity))
						{
							SendToListener(entry);
							return true;
						}
					}
				}
				else
				{
					SendToListener(entry);
					return true;
				}

				return false;

			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (CommunicationObjectAbortedException)
			{
				throw;
			}
			catch (TorsalinException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new TorsalinException(String.Format("Ошибка в обработке подписки: {0}", this.ToString()), e);
			}
		}

		/// <summary>
		/// Сообщить об изменениях слушателю.
		/// </summary>
		/// <param name="entry">The entry.</param>
		protected virtual void SendToListener(EntityStateEntry entry)
		{
			if (listener != null)
			{
				List<EntityStateEntry> entries = entry.Entity as List<EntityStateEntry>;
				if (entries != null)
				{
					foreach (var it in entries)
					{
						listener.Update(it);
					}
				}
				else
				{
					listener.Update(entry);
				}
			}
		}

		public void SetTypeQuery(Type type)
		{
			if (type != null)
			{
				typeString = type.FullName;
				rawType = type;
				typeAssembly = rawType.Assembly;
				compiledQuery = null;
				invokeQueryMethod = null;
				expression = null;

				id = Guid.NewGuid();
				notCheckOnUpdate = false;
			}
		}

		/// <summary>
		/// Sets the query.
		/// </summary>
		/// <param name="conditionTypeNameArg">typeof(MyCondition).Name, where MyCondition : ICondition.</param>
		/// <param name="conditionParametersArg"></param>
		/// <param name="notCheckOnUpdateArg"></param>
		public void SetObjectQuery(string conditionTypeNameArg, Hashtable conditionParametersArg, bool notCheckOnUpdateArg = false)
		{
			if (String.IsNullOrEmpty(conditionTypeNameArg))
			{
				throw new ArgumentNullException("conditionTypeNameArg");
			}

			this.conditionTypeName = conditionTypeNameArg;
			this.conditionParameters = conditionParametersArg;
			DisposeLongLiveCondition();

			typeString = null;
			rawType = null;
			typeAssembly = null;
			compiledQuery = null;
			invokeQueryMethod = null;
			expression = null;

			id = Guid.NewGuid();
			notCheckOnUpdate = notCheckOnUpdateArg;
		}

		/// <summary>
		/// Sets the query.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="query">The query.</param>
		public void SetQuery<T>(Expression<Func<List<T>, IEnumerable<T>>> query = null)
			where T : class
		{
			if (query == null)
			{
				typeString = typeof(T).FullName;
				rawType = typeof(T);
				typeAssembly = rawType.Assembly;
				compiledQuery = null;
				invokeQueryMethod = null;
				expression = null;

				id = Guid.NewGuid();
			}
			else
			{
				typeString = typeof(T).FullName;
				rawType = typeof(T);
				typeAssembly = rawType.Assembly;
				compiledQuery = query.Compile();
				invokeQueryMethod = compiledQuery.GetType().GetMethod("Invoke");

				var json = SerializeManager.SerializeToJsonDc(ExpressionUtility.Ensure(query));

				expression = json;

				id = Guid.NewGuid();
			}
			notCheckOnUpdate = false;
		}

		/// <summary>
		/// Установка подписки через лямбда-выражение. Можно отправить выражение написанное на клиенте.
		/// Выражение должно возвращать тип bool, то есть проверять нужный тип в выражении.
		/// </summary>
		/// <typeparam name="T">Тип объекта по которому устанавливается подписка.</typeparam>
		/// <param name="query">Лямбда-выражение.</param>
		public void SetLambdaQuery<T>(LambdaExpression query = null)
			where T : class
		{
			if (query == null)
			{
				typeString = typeof(T).FullName;
				rawType = typeof(T);
				typeAssembly = rawType.Assembly;
				compiledQuery = null;
				invokeQueryMethod = null;
				expression = null;

				id = Guid.NewGuid();
				notCheckOnUpdate = false;
			}
			else
			{
				typeString = typeof(T).FullName;
				rawType = typeof(T);
				typeAssembly = rawType.Assembly;
				compiledQuery = query.Compile();
				invokeQueryMethod = compiledQuery.GetType().GetMethod("Invoke");
				if (invokeQueryMethod.ReturnType != typeof(bool))
				{
					// Сбрасываем поля.
					typeString = null;
					rawType = null;
					typeAssembly = null;
					compiledQuery = null;
					invokeQueryMethod = null;
					throw new TorsalinException("Неправильный тип возвращаемого значения в запросе.");
				}

				var json = SerializeManager.SerializeToJsonDc(ExpressionUtility.Ensure(query));

				expression = json;
				id = Guid.NewGuid();
				notCheckOnUpdate = false;
			}
		}

		private void PrepareQueryMethod()
		{
			if (String.IsNullOrEmpty(typeString))
			{
				return;
			}

			if (rawType == null)
			{
				rawType = Type.GetType(typeString);
				if (rawType == null && typeAssembly != null)
				{
					rawType = typeAssembly.GetType(typeString);
				}
				if (rawType == null)
				{
					throw new TorsalinException("Запрашиваемый тип объектов не найден.");
				}
			}

			if (expression != null && invokeQueryMethod == null)
			{
				// Пересобираем выражение.
				exp = SerializeManager.DeserializeFromJson(expression as byte[]);

				var listGenericType = typeof(List<>).MakeGenericType(new Type[] { rawType });
				var ieGenericType = typeof(IEnumerable<>).MakeGenericType(new Type[] { rawType });
				var funcType = typeof(Func<,>).MakeGenericType(new Type[] { listGenericType, ieGenericType });
				var exprType = typeof(Expression<>).MakeGenericType(new Type[] { funcType });
				try
				{
					var compileMethod = exprType.GetMethod("Compile", new Type[0]);
					compiledQuery = compileMethod.Invoke(exp, null);
					invokeQueryMethod = compiledQuery.GetType().GetMethod("Invoke");
				}
				catch (ThreadAbortException)
				{
					throw;
				}
				catch (Exception)
				{
					var mi = typeof(LambdaExpression).GetMethod("Compile", new Type[] { });
					compiledQuery = mi.Invoke(exp, null);
					invokeQueryMethod = compiledQuery.GetType().GetMethod("Invoke");
				}
			}

			if (toListMethod == null)
			{
				toListMethod = typeof(Enumerable).GetMethod("ToList").MakeGenericMethod(new Type[] { rawType });
			}
		}
	}
}
