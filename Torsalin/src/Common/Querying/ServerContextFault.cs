/*
 * Fault detail types for WCF service faults. Each one wraps a server exception in ExceptionDetail,
 * so the exception's message, type and inner details reach the client as a data contract, and the
 * class itself tells the client which kind of failure occurred. ValidateFault also carries the
 * list of validation errors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

using Torsalin.Exceptions;

namespace Torsalin.Common.Querying
{
	/// <summary>
	/// Ошибка контекста сервера.
	/// </summary>
	[DataContract]
	public class ServerContextFault: ExceptionDetail
	{
		/// <summary>
		/// Конструктор ошибки.
		/// </summary>
		/// <param name="ex">Ошибка сервера.</param>
		public ServerContextFault(Exception ex)
			: base(ex)
		{
		}
	}

	/// <summary>
	/// Ошибка контекста аутентификации.
	/// </summary>
	[DataContract]
	public class AuthenticationFault: ExceptionDetail
	{
		/// <summary>
		/// Конструктор ошибки.
		/// </summary>
		/// <param name="ex">Ошибка сервера.</param>
		public AuthenticationFault(Exception ex)
			: base(ex)
		{
		}
	}

	/// <summary>
	/// Ошибка контекста авторизации.
	/// </summary>
	[DataContract]
	public class AuthorisationFault: ExceptionDetail
	{
		/// <summary>
		/// Конструктор ошибки.
		/// </summary>
		/// <param name="ex">Ошибка сервера.</param>
		public AuthorisationFault(Exception ex)
			: base(ex)
		{
		}
	}

	/// <summary>
	/// Ошибка контекста валидации.
	/// </summary>
	[DataContract]
	public class ValidateFault: ExceptionDetail 
	{
		/// <summary>
		/// Конструктор ошибки валидации.
		/// </summary>
		/// <param name="ex">Ошибка сервера.</param>
		public ValidateFault(ValidationListException ex) :base(ex)
		{
			// The errors are copied into a new list owned by the fault; a null ErrorList makes the
			// List constructor throw ArgumentNullException.
			ErrorList = new List<ValidationErrorInfo>(ex.ErrorList);
		}

		/// <summary>
		/// Список ошибок валидации.
		/// </summary>
		[DataMember]
		public List<ValidationErrorInfo> ErrorList
		{
			get;
			// The setter is private, so the list can be set only in the constructor or by the data
			// contract serializer when a received fault is read.
			private set;
		}
	}
}
