using System;
using Torsalin.Exceptions;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Torsalin.Snap;

namespace Torsalin.Common.Querying
{
	/// <summary>
	/// Сообщение
	/// </summary>
	[DataContract]
    [KnownType(typeof(Message))]
    [KnownType(typeof(SnapRaw))]
    [KnownType(typeof(TorsalinException))]
	public class Message
    {
		/// <summary>
		/// Исключение, если сообщение несет в себе исключение
		/// </summary>
		public TorsalinException exception = null;

        /// <summary>
        /// Only the exception message travels over the wire; the exception object itself is not a
        /// data member.
        /// </summary>
        [DataMember]
        private string exceptionMessage = null;

		/// <summary>
		/// Ветка обработки
		/// </summary>
		[DataMember]
		public string Branch { get; set; }

		/// <summary>
		/// Данные сообщения
		/// </summary>
		[DataMember]
		public Object Data { get; set; }

		/// <summary>
		/// Идентификатор сообщения
		/// </summary>
		[DataMember]
		public Guid MUID { get; set; }

		/// <summary>
		/// Дата и время создания 
		/// </summary>
		[DataMember]
		public DateTime DateCreated { get; private set; }

		/// <summary>
		/// Счетчик обрабока
		/// </summary>
		[DataMember]
		public int Iteration { get; set; }

		/// <summary>
		/// Сообщения, породившее текущее сообщение
		/// </summary>
		[DataMember]
		public Message Source { get; set; }

		/// <summary>
		/// Исключение
		/// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public TorsalinException Exception
		{
			get 
            {
                // After deserialization the exception is rebuilt lazily from the message alone;
                // the original type, stack and inner exception are not restored.
                if (this.exception == null && !string.IsNullOrEmpty(this.exceptionMessage))
                {
                    this.exception = new TorsalinException(this.exceptionMessage);
                }
                
                return exception; 
            }
			set 
            {
                // The setter keeps the serialized message in step with the exception; assigning
                // null clears both.
                this.exception = value;
                if (this.exception != null)
                {
                    this.exceptionMessage = this.exception.Message;
                }
                else
                {
                    this.exceptionMessage = null;
                }
            }
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public Message()
		{
			this.DateCreated = DateTime.Now;
			this.MUID = Guid.NewGuid();
		}

		/// <summary>
		/// Конструктор с данными сообщения
		/// </summary>
		/// <param name="data"></param>
		public Message(Object data)
			: this()
		{
			this.Data = data;
		}

		/// <summary>
		/// Получить новое сообщение, содержащее текущее сообщение в качестве данных.
		/// </summary>
		public Message GetAnswer(TorsalinException ex = null)
		{
			return new Message() { Data = this, Exception = ex };
		}
	}
}
