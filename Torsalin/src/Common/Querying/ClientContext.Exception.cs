using System;
using Torsalin.Exceptions;

namespace Torsalin.Common.Querying
{
	/// <summary>
	/// Исключение в контексте клиента.
	/// </summary>
	[Serializable]
	public class ClientContextException : UIException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ClientContextException"/> class.
		/// </summary>
		/// <param name="uiMessage">Сообщение об ошибке, отображаемое пользователю, которое описывает текущее исключение.</param>
		public ClientContextException(String uiMessage)
			: base(uiMessage)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ClientContextException"/> class.
		/// </summary>
		/// <param name="uiMessage">Сообщение об ошибке, отображаемое пользователю, которое описывает текущее исключение.</param>
		/// <param name="message">Сообщение об ошибке, которое объясняет причину исключения.</param>
		public ClientContextException(String uiMessage, String message)
			: base(uiMessage, message)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ClientContextException"/> class.
		/// </summary>
		/// <param name="uiMessage">Сообщение об ошибке, отображаемое пользователю, которое описывает текущее исключение.</param>
		/// <param name="innerException">Исключение, вызвавшее текущее исключение; если значение параметра <paramref name="innerException"/> не равно null, то текущее исключение возникло в блоке catch
		/// , обрабатывающем внутреннее исключение.</param>
		public ClientContextException(String uiMessage, Exception innerException)
			: base(uiMessage, innerException)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ClientContextException"/> class.
		/// </summary>
		/// <param name="uiMessage">Сообщение об ошибке, отображаемое пользователю, которое описывает текущее исключение.</param>
		/// <param name="message">Сообщение об ошибке, которое объясняет причину исключения.</param>
		/// <param name="innerException">Исключение, вызвавшее текущее исключение; если значение параметра <paramref name="innerException"/> не равно null, то текущее исключение возникло в блоке catch
		/// , обрабатывающем внутреннее исключение.</param>
		public ClientContextException(String uiMessage, String message, Exception innerException)
			: base(uiMessage, message, innerException)
		{
		}
	}
}
