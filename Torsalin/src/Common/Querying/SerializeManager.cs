/*
 * Converts LINQ expression trees to and from bytes, and arbitrary objects to and from Base64 text.
 * Every expression path first wraps the tree in an editable, serializable form from
 * ExpressionBuilder. It then writes that form with DataContract XML, DataContract JSON or
 * Newtonsoft JSON, and reading reverses the same path before calling ToExpression.
 * DeserializeFromJson picks a reader from the opening of the text, so output from either JSON
 * writer can return through one entry point. Failures are rethrown as TorsalinException carrying
 * the original error, except thread aborts, which pass through unchanged. NewtonsoftJsonHelper
 * holds the shared Newtonsoft settings, including a constructor-matching contract resolver and a
 * binder that limits which type names the JSON may name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using ExpressionBuilder;
using System.Runtime.Serialization.Json;
using System.Collections;

using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace Torsalin.Common.Querying
{
	/// <summary>
	/// Вспомогательные функции сериализации / десериализации
	/// </summary>
	public class SerializeManager
	{
		/// <summary>
		/// Сериализация выражения в XML
		/// </summary>
		public static byte[] SerializeToXml(Expression lambda)
		{
			byte[] result = null;
			MemoryStream mem = null;

			try
			{
				#region FxCop
#pragma warning disable 1591,1572,1573,1587
				// The cast requires a lambda at the root; any other node makes the cast throw,
				// which surfaces as TorsalinException.
				EditableLambdaExpression el = ((EditableLambdaExpression)EditableExpression
					.CreateEditableExpression(lambda));
				DataContractSerializer sr = new DataContractSerializer(((Type)el
					.GetType()));
				mem = new MemoryStream();
				// The last argument lets the writer own the stream; the finally block closes the
				// stream whatever happens.
				XmlDictionaryWriter writer = XmlDictionaryWriter
					.CreateTextWriter(((Stream)mem), Encoding.UTF8, true);
#pragma warning restore 1591,1572,1573,1587
				#endregion
				sr.WriteObject(writer, el);
				writer.Flush();
				mem.Flush();
				// ToArray copies the whole buffer regardless of the stream position, so no rewind
				// is needed.
				result = mem.ToArray();
			}
			catch (System.Threading.ThreadAbortException)
			{
				// A thread abort is rethrown as is, so it is never wrapped in TorsalinException.
				throw;
			}
			catch (Exception exc)
			{
				result = null;
				throw new global::Torsalin.Exceptions.TorsalinException("Ошибка сериализации запроса.", exc);
			}
			finally
			{
				if (mem != null)
				{
					mem.Close();
					mem = null;
				}
			}
			return result;
		} //SerializeToXml

		/// <summary>
		/// Десериализация выражения из XML
		/// </summary>
		public static Expression DeserializeFromXml(byte[] query)
		{
			Expression result = null;

			try
			{
				#region FxCop
#pragma warning disable 1591
#pragma warning disable 1512
#pragma warning disable 1513
				// The reader is bound to EditableLambdaExpression as its root contract, so only
				// XML written by SerializeToXml is expected here.
				DataContractSerializer reader = new DataContractSerializer(typeof(EditableLambdaExpression));
				object returnValue = null;
				using (MemoryStream memory = new MemoryStream(query))
				{
					#region FxCop
#pragma warning disable 1591,1572,1573,1587
#pragma warning disable 1512
#pragma warning disable 1513
					System.Xml.XmlDictionaryReader reader2 = XmlDictionaryReader.CreateTextReader(((Stream)memory), new XmlDictionaryReaderQuotas());
					// With the name check on, a root element that does not match the contract
					// makes ReadObject throw.
					returnValue = reader.ReadObject(reader2, true);
#pragma warning restore 1591,1572,1573,1587
#pragma warning restore 1512
#pragma warning restore 1513
					#endregion
				}
				#region FxCop
#pragma warning disable 1591,1572,1573,1587
				EditableLambdaExpression l = returnValue as EditableLambdaExpression;
				if (l != null)
				{
					#region FxCop
#pragma warning disable 1591,1572,1573,1587
					result = (((EditableExpression)l)
						.ToExpression());
#pragma warning restore 1591,1572,1573,1587
#pragma warning restore 1591
#pragma warning restore 1512
#pragma warning restore 1513
					#endregion
				}
				else
				{
					result = null;
				}
#pragma warning restore 1591,1572,1573,1587
				#endregion
#pragma warning restore 1591
#pragma warning restore 1512
#pragma warning restore 1513
				#endregion
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception exc)
			{
				result = null;
				throw new global::Torsalin.Exceptions.TorsalinException("Ошибка десериализации запроса.", exc);
			}
			return result;
		} //DeserializeFromXml

		//Сериализация в JSON
		public static byte[] SerializeToJsonOld(Expression lambda)
		{
			// This delegates to the DataContract JSON writer, so its output is read back through
			// DeserializeFromJsonDc or through DeserializeFromJson.
			return SerializeToJsonDc(lambda);
		} //SerializeToJson

		/// <summary>
		/// Десериализация выражения из JSON
		/// </summary>
		public static Expression DeserializeFromJson(byte[] query)
		{
			Expression result = null;

			try
			{
				string s;
				//Читаем JSON
				using (MemoryStream memory = new MemoryStream(query))
				{
#pragma warning disable 1591,1573,1587
					// StreamReader decodes the bytes as UTF-8 unless a byte-order mark says
					// otherwise. A null array throws in the MemoryStream constructor, and that
					// error is wrapped below.
					s = new StreamReader(memory).ReadToEnd();
#pragma warning restore 1591,1573,1587
				}

				// Empty or whitespace text returns null without an error.
				if (!string.IsNullOrWhiteSpace(s))
				{
					// The Newtonsoft writer in this class writes indented text, which begins with
					// a brace and a line break. Its output therefore never matches this compact
					// prefix and goes to the Newtonsoft reader.
					if (s.StartsWith("{\"NodeType\":"))
					{
						//Если начинается с этого - другие типы мы не 
						//мы не хотим, поэтому десериализуем обычным
						result = DeserializeFromJsonDc(query);
					}
					else
					{
						//Иначе попробуем типизированный вариант
						result = DeserializeFromJsonDotNet(s);
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (global::Torsalin.Exceptions.TorsalinException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new global::Torsalin.Exceptions.TorsalinException("Ошибка десериализации запроса.", exc);
			}
			return result;
		} //DeserializeFromJson

		/// <summary>
		/// Сериализация в JSON со вставкой типов
		/// </summary>
		/// <param name="lambda">Объект выражения.</param>
		/// <returns>Json-представление.</returns>
		/// <remarks>
		/// На клиенте необходимо выполнить следующие настройки:
		/// new JObject { NullValueHandling = NullValueHandling.Ignore }
		/// new JObject { TypeNameHandling = TypeNameHandling.Objects }
		/// </remarks>
		public static byte[] SerializeToJsonDotNet(Expression lambda)
		{
			byte[] result;
			try
			{
				#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
				EditableLambdaExpression editableLambda = ((EditableLambdaExpression)EditableExpression
					.CreateEditableExpression(lambda));
				using (MemoryStream mem = (new MemoryStream()))
				{
					// The writer is not disposed, so the explicit Flush is what moves its buffered
					// characters into mem before ToArray. Without it, the returned bytes could be
					// incomplete.
					StreamWriter streamWriter = new StreamWriter(mem);
					#region FxCop
#pragma warning disable 1591
					// The shared settings emit type names where needed, and the reading side
					// checks those names through QueryTypeBinder.
					string json = Newtonsoft.Json.JsonConvert.SerializeObject(editableLambda, Newtonsoft.Json.Formatting.Indented, NewtonsoftJsonHelper.GetSerializerSettings());
					streamWriter.Write(json);
					streamWriter.Flush();
					mem.Flush();
					result = mem.ToArray();
#pragma warning restore 1591
#pragma warning restore 1591
					#endregion
				}
#pragma warning restore 1591
#pragma warning restore 1513
				#endregion

			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new global::Torsalin.Exceptions.TorsalinException("Ошибка сериализации запроса.", exc);
			}
			return result;
		}

		/// <summary>
		/// Десериализация Json со вставленными типами
		/// </summary>
		/// <param name="query">JSON-строка.</param>
		/// <returns>Объект выражения.</returns>
		/// <remarks>
		/// На клиенте необходимо выполнить следующие настройки:
		/// new JObject { NullValueHandling = NullValueHandling.Ignore }
		/// new JObject { TypeNameHandling = TypeNameHandling.Objects }
		/// </remarks>
		public static Expression DeserializeFromJsonDotNet(string query)
		{
			Expression result;
			try
			{
				#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
				// Through the settings, any type name that QueryTypeBinder rejects throws
				// JsonSerializationException, which surfaces here as TorsalinException. The JSON
				// literal null yields a null result.
				EditableLambdaExpression editableLambda = Newtonsoft.Json.JsonConvert.DeserializeObject<EditableLambdaExpression>(query, NewtonsoftJsonHelper.GetSerializerSettings());
#pragma warning restore 1591
#pragma warning restore 1513
				#endregion
				if (editableLambda != null)
				{
					#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
					result = editableLambda.ToExpression();
#pragma warning restore 1591
#pragma warning restore 1513
					#endregion
				}
				else
				{
					result = null;
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception exc)
			{
				result = null;
				throw new global::Torsalin.Exceptions.TorsalinException("Ошибка десериализации запроса.", exc);
			}
			return result;
		}

		/// <summary>
		/// Десериализация Json со вставленными типами
		/// </summary>
		/// <param name="query">JSON-строка в виде байтов.</param>
		/// <returns>Объект выражения.</returns>
		/// <remarks>
		/// На клиенте необходимо выполнить следующие настройки:
		/// new JObject { NullValueHandling = NullValueHandling.Ignore }
		/// new JObject { TypeNameHandling = TypeNameHandling.Objects }
		/// </remarks>
		public static Expression DeserializeFromJsonDotNet(byte[] query)
		{
			Expression result;
			try
			{
				#region FxCop
#pragma warning disable 1591,1512,1513,1573
				using (MemoryStream memory = new MemoryStream(query))
				{
					// Errors from the string overload are already TorsalinException, and the
					// general catch below wraps them once more.
					result = DeserializeFromJsonDotNet(new StreamReader(memory).ReadToEnd());
				}
#pragma warning restore 1591,1512,1513,1573
				#endregion
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new global::Torsalin.Exceptions.TorsalinException("Ошибка десериализации запроса.", exc);
			}
			return result;
		}

		#region Обычный объект

		/// <summary>
		/// Сериализация в JSON
		/// </summary>
		public static byte[] SerializeToJsonDc(Expression lambda)
		{
			byte[] result = null;
			MemoryStream mem = null;

			try
			{
				#region FxCop
#pragma warning disable 1591,1572,1573,1587
				EditableLambdaExpression el = ((EditableLambdaExpression)EditableExpression
					.CreateEditableExpression(lambda));
				// The known types let constants typed as List<string>, List<Guid> or List<decimal>
				// be written. The In filter, for example, builds a List<string> constant.
				var sr = new DataContractJsonSerializer(el
					.GetType(),
					new Type[] {
						typeof(List<string>),
						typeof(List<Guid>),
						typeof(List<decimal>),
					});
				mem = new MemoryStream();
				// The JSON writer is exposed as an XmlDictionaryWriter, so the DataContract
				// serializer writes JSON through its usual XML interface.
				XmlDictionaryWriter writer = JsonReaderWriterFactory
					.CreateJsonWriter(((Stream)mem), Encoding.UTF8, true);
#pragma warning restore 1591,1572,1573,1587
				#endregion
				sr.WriteObject(writer, el);
				writer.Flush();
				mem.Flush();
				result = mem.ToArray();
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception exc)
			{
				result = null;
				throw new global::Torsalin.Exceptions.TorsalinException("Ошибка сериализации запроса.", exc);
			}
			finally
			{
				if (mem != null)
				{
					mem.Close();
					mem = null;
				}
			}
			return result;
		} //SerializeToJson

		/// <summary>
		/// Десериализация выражения из JSON
		/// </summary>
		public static Expression DeserializeFromJsonDc(byte[] query)
		{
			Expression result = null;

			try
			{
				#region FxCop
#pragma warning disable 1591,1572,1573,1587
#pragma warning disable 1512,1591,1513
				#region FxCop
#pragma warning disable 1591
#pragma warning disable 1512
#pragma warning disable 1513
				DataContractJsonSerializer reader = new DataContractJsonSerializer(typeof(EditableLambdaExpression));
				object returnValue = null;
				using (MemoryStream memory = new MemoryStream(query))
				{
					// MaxDepth is raised to 256, above the default of 32, because nested
					// expression trees quickly exceed the default depth.
					XmlDictionaryReader reader2 = JsonReaderWriterFactory.CreateJsonReader(((Stream)memory), new XmlDictionaryReaderQuotas()
					{
						MaxDepth = 256
					});
					returnValue = reader.ReadObject(reader2, true);
				}
#pragma warning restore 1591
#pragma warning restore 1512
#pragma warning restore 1513
				#endregion
				EditableLambdaExpression l = returnValue as EditableLambdaExpression;
				if (l != null)
				{
					result = (((EditableExpression)l)
						.ToExpression());
				}
				else
				{
					result = null;
				}
#pragma warning restore 1591
#pragma warning restore 1512
#pragma warning restore 1513
				#endregion
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception exc)
			{
				result = null;
				throw new global::Torsalin.Exceptions.TorsalinException("Ошибка десериализации запроса.", exc);
			}
			return result;
		} //DeserializeFromJson

		#endregion

		#region Base64

		/// <summary>
		/// Десериализует класс из кодированной base64 строки.
		/// </summary>
		/// <param name="s">Строка кодированная base64.</param>
		/// <returns>Объект.</returns>
		public static object Base64ToObject(string s)
		{
			#region FxCop
#pragma warning disable 1062
#pragma warning disable 1591
#pragma warning disable 1513
			// A malformed string makes FromBase64String throw FormatException. The stream is
			// read-only, and the result is whatever object graph the bytes encode.
			using (Stream stream = new MemoryStream(
				Convert.FromBase64String(s), false))
			{
				return
				((IFormatter)new BinaryFormatter()).Deserialize(stream);
			}
#pragma warning restore 1062
#pragma warning restore 1591
#pragma warning restore 1513
			#endregion
		}

		/// <summary>
		/// Сериализует объект в строку кодированную base64.
		/// </summary>
		/// <param name="obj">Объект.</param>
		/// <returns>Строка кодированная base64.</returns>
		public static string ObjectToBase64(object obj)
		{
			#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
			IFormatter bf = new BinaryFormatter();
#pragma warning restore 1591
#pragma warning restore 1513
			#endregion
			using (MemoryStream ms = new MemoryStream())
			{
				#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
				// BinaryFormatter requires every object in the graph to be serializable and throws
				// SerializationException otherwise.
				bf.Serialize(ms, obj);
#pragma warning restore 1591
#pragma warning restore 1513
				#endregion
				#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
				return Convert.ToBase64String(ms.ToArray());
#pragma warning restore 1591
#pragma warning restore 1513
				#endregion
			}
		}

		#endregion
	}

	/// <summary>
	/// Настройки JsonSerializer
	/// </summary>
	public static class NewtonsoftJsonHelper
	{
		/// <summary>
		/// Maps constructor parameters to JSON properties for types created through a non-default
		/// constructor. Each parameter is first matched by name. If there is no match, it falls
		/// back to a member named Prop_0, Prop_1 and so on, where the counter advances only for
		/// parameters that needed the fallback. For example, in a constructor (Type a, string b)
		/// where only b matches by name, a is matched to Prop_0.
		/// </summary>
		internal class MyContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
		{
			protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateConstructorParameters(ConstructorInfo constructor, Newtonsoft.Json.Serialization.JsonPropertyCollection memberProperties)
			{
				#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
				ParameterInfo[] constructorParameters = constructor.GetParameters();
				Newtonsoft.Json.Serialization.JsonPropertyCollection jsonPropertyCollection = new Newtonsoft.Json.Serialization.JsonPropertyCollection((Type)constructor.DeclaringType);
#pragma warning restore 1591
#pragma warning restore 1513
				#endregion
				int index = 0;
				foreach (ParameterInfo parameterInfo in constructorParameters)
				{
					#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
					Newtonsoft.Json.Serialization.JsonProperty jsonProperty = parameterInfo.Name != null ? ((Newtonsoft.Json.Serialization.JsonPropertyCollection)memberProperties).GetClosestMatchProperty((string)parameterInfo.Name) : null;
#pragma warning restore 1591
#pragma warning restore 1513
					#endregion
					if (jsonProperty == null)
					{
						#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
						jsonProperty = ((Newtonsoft.Json.Serialization.JsonPropertyCollection)memberProperties).GetClosestMatchProperty("Prop_" + (index++).ToString());
#pragma warning restore 1591
#pragma warning restore 1513
						#endregion
					}
					// A match whose type differs from the parameter type is dropped, and the
					// property is then created from the parameter information alone.
					if (jsonProperty != null && jsonProperty.PropertyType != parameterInfo.ParameterType)
					{
						jsonProperty = null;
					}
					if (jsonProperty != null || parameterInfo.Name != null)
					{
						#region FxCop
#pragma warning disable 1591
#pragma warning disable 1513
						Newtonsoft.Json.Serialization.JsonProperty property = this.CreatePropertyFromConstructorParameter(jsonProperty, parameterInfo);
#pragma warning restore 1591
#pragma warning restore 1513
						#endregion
						if (property != null)
						{
							jsonPropertyCollection.AddProperty(property);
						}
					}
				}
				return (jsonPropertyCollection);
			}
		}

		/// <summary>
		/// Ограничивает набор типов, допустимых при чтении JSON
		/// </summary>
		private class QueryTypeBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
		{
			/// <summary>
			/// The base binder resolves the name; an unresolved or disallowed type throws, which
			/// stops deserialization.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = base.BindToType(assemblyName, typeName);
				if (type == null || !IsAllowed(type))
				{
					throw new Newtonsoft.Json.JsonSerializationException("Недопустимый тип: " + typeName);
				}
				return type;
			}

			/// <summary>
			/// Arrays are checked by their element type, and closed generic types by their
			/// definition plus every type argument. For example, Nullable&lt;int&gt; passes because
			/// Nullable&lt;&gt; is listed and int is primitive. A type named in the JSON as
			/// System.Type is rejected.
			/// </summary>
			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
					return IsAllowed(type.GetElementType());
				if (type.IsGenericType && !type.IsGenericTypeDefinition)
					return IsAllowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);
				return type.Assembly == typeof(EditableExpression).Assembly
					|| type.IsPrimitive || type.IsEnum
					|| type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
					|| type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
					|| type == typeof(Nullable<>)
					|| (type.Namespace == "System.Collections.Generic" && type.Assembly == typeof(List<>).Assembly);
			}
		}

		/// <summary>
		/// Built lazily and shared by every caller, so changing the returned instance changes all
		/// later serialization.
		/// </summary>
		private static Newtonsoft.Json.JsonSerializerSettings _jsonSerializerSettings;

		/// <summary>
		/// Возвращает настройки сериализатора JSON
		/// </summary>
		public static Newtonsoft.Json.JsonSerializerSettings GetSerializerSettings()
		{
			// The field is read once into a local. Concurrent first calls may each build an
			// instance, and the last one stored is kept.
			var settings = _jsonSerializerSettings;
			if (settings == null)
			{
				// With Auto, a type name is written only where the runtime type differs from the
				// declared type, and QueryTypeBinder checks every such name on reading. The Binder
				// property is obsolete, which is why warning 618 is suppressed around it.
				settings = new Newtonsoft.Json.JsonSerializerSettings
				{						
					DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.RoundtripKind,
					DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
					ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
					NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
					TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto,
#pragma warning disable 618
					Binder = new QueryTypeBinder(),
#pragma warning restore 618
					ContractResolver = new MyContractResolver(),
				};
				_jsonSerializerSettings = settings;
			}
			return settings;
		}
	}
}
