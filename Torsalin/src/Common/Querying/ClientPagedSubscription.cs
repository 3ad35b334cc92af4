using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using Torsalin.Common.Logging;
using Torsalin.Common.Querying;
using Torsalin.Common.Threading;
using Torsalin.Exceptions;
using Torsalin.Snap;

namespace Torsalin.Common.Querying
{
	/// <summary>
	/// Серверная подписка на изменения объекта на стороне клиента
	/// </summary>
	[DataContract]
	public class ClientPagedSubscription : ClientSubscription, IDisposable
	{
	    /// <summary>
	    /// The queue and the fields below are shared between callers of SendToListener and the
	    /// notify thread; they are touched only under changeEventsSyncObject.
	    /// </summary>
	    private List<EntityStateEntry> changeEvents = new List<EntityStateEntry>();							// очередь событий изменнеия объекта
		private object changeEventsSyncObject = new object();											// объект синхронизации работы с очередью событий
		private ManualResetEvent stopEvent = new ManualResetEvent(false);								// событие остановки потока отправки извещений
		private AutoResetEvent updateEvent = new AutoResetEvent(false);									// событие обновления очереди событий изменения объекта
		private Thread notifyThread;																	// поток отправки извещений
		private static readonly object initSyncObject = new object();									// объект синхронизации создания очереди и потока
		private bool disposed;
	    /// <summary>
	    /// Idle wait in milliseconds; it drops to 10 ms while the queue still holds entries after a
	    /// page was sent.
	    /// </summary>
	    private const int updateTimeoutIntervalDefault = 60000;												// таймаут ожидания любого события
		private int updateTimeoutInterval = updateTimeoutIntervalDefault;									// таймаут ожидания любого события

        [DataMember]
	    private int pageSize;
        private int pageSizeDefault = 100;
        private Logger log;

        /// <summary>
        /// Создает объект серверной подписки на изменения объекта на стороне клиента
        /// </summary>
        /// <param name="listener">адрес сервиса, на который транслируется информация об изменении объекта</param>
        public ClientPagedSubscription(IContextListener listener, int pageSize)
			: base(listener)
		{
			log = new Logger(this.GetType().Name);

			// Instances built by these constructors own their queue and events; an instance
			// arriving through deserialization has owner false and builds them on first use.
			owner = true;

			this.pageSize = pageSize;
	        // Clamps to the range 1..100; a pageSize of 0 or less falls back to the default so that
	        // pages are never empty.
	        if ((this.pageSize <= 0) || (this.pageSize > this.pageSizeDefault))
	        {
	            this.pageSize = pageSizeDefault;
	        }
		}

		/// <summary>
		/// Создает объект серверной подписки на изменения объекта на стороне клиента
		/// </summary>
		/// <param name="listener">адрес сервиса, на который транслируется информация об изменении объекта</param>
		/// <param name="type">тип объекта</param>
		public ClientPagedSubscription(IContextListener listener, Type type, int pageSize)
            : base(listener, type)
		{
            log = new Logger(this.GetType().Name);

			owner = true;
            this.pageSize = pageSize;
            if ((this.pageSize <= 0) || (this.pageSize > this.pageSizeDefault))
            {
                this.pageSize = pageSizeDefault;
            }
		}

		/// <summary>
		/// Освобождает ресурсы
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (!this.disposed)
            {
                // The thread is stopped before the events are closed so it never waits on a closed
                // handle.
                StopInternalThread();

                if (disposing)
                {
                    if (this.stopEvent != null)
                    {
                        this.stopEvent.Close();
                        this.stopEvent = null;
                    }
                    if (this.updateEvent != null)
                    {
                        this.updateEvent.Close();
                        this.updateEvent = null;
                    }

                    if (this.log != null)
                    {
                        this.log.Dispose();
                        this.log = null;
                    }
                }

                this.disposed = true;
            }
            
            base.Dispose(disposing);
		}

        public bool EnableResultPaging { get; set; }

		/// <summary>
		/// Отправляет уведомление о изменении объекта
		/// </summary>
		/// <param name="entry">информация о взменении объекта</param>
		protected override void SendToListener(EntityStateEntry entry)
		{
			// A List<EntityStateEntry> in Entity is a batch that gets split back into single
			// entries; any other single entry is either passed through directly or queued for
			// paged delivery.
			if (null == entry || null == entry.Entity)
				return;

			try
			{
				if (owner)
				{
					// так пришла пачка, и все сидят на месте
					// или так пришел 1 элемент, и внутренний поток не запущен - добавляется в очередь, и ставится в очередь на обработку
					List<EntityStateEntry> entries = entry.Entity as List<EntityStateEntry>;
					if (null != entries)
					{
						foreach (EntityStateEntry e in entries)
							Update(e);
					}
				    else if (!EnableResultPaging)
				    {
                        // если постраничная передача данных отключена, передаем порцию данных без деления на страницы.
                        base.SendToListener(entry);
                    }
					else
					{
						lock (changeEventsSyncObject)
						{
							changeEvents.Add(entry);
							updateEvent.Set();
						}

						// Once the notify thread has failed, entries are still queued but no new
						// thread is started.
						if (!broken)
							StartInternalThread();
					}
				}
				else
				{
					// так пришла пачка, и все переходят в режим когда все сидит на месте
					// или поток стоит и так пришел 1 элемент - добавляется в очередь, и ставится в очедь на обраблтку
					lock (initSyncObject)
					{
						if (null == notifyThread && !broken)
						{
							stopEvent = new ManualResetEvent(false);
							updateEvent = new AutoResetEvent(false);
							changeEvents = new List<EntityStateEntry>();
							changeEventsSyncObject = new object();
							log = new Logger(this.GetType().Name);

							owner = false;
							StartInternalThread();
						}
					}

					lock (changeEventsSyncObject)
					{
						changeEvents.Add(entry);
						updateEvent.Set();
					}
				}
			}
			catch (ThreadPoolException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new TorsalinException("Ошибка помещения извещения о новом состоянии объекта на отсылку.", exception);
			}
		}


		/// <summary>
		/// Запуск основного потока, который отправляет уведомления об изменении объекта
		/// </summary>
		private void StartInternalThread()
		{
			if (null != notifyThread)
				return;
            if (this.stopEvent != null)
            {
                this.stopEvent.Reset();
            }
			notifyThread = new Thread(NotifyThreadProc);
			// The notify thread inherits the caller's UI culture so its log messages stay in the
			// same language.
			notifyThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				notifyThread.Start();
			}
			catch (Exception)
			{
				// Clears the field on a failed start so that a later call can try again.
				notifyThread = null;
				throw;
			}

		}

		/// <summary>
		/// Остановка потока, который формирует уведомления об изменении объекта
		/// </summary>
		public void StopInternalThread(int waitTimeout = 100)
		{
            if (this.stopEvent != null)
            {
                this.stopEvent.Set();
            }
			
            // ждем его завершения
			if (null != notifyThread)
			{
				// Waits briefly, 100 ms by default, and aborts the thread if it has not finished.
				if (!notifyThread.Join(waitTimeout))
					notifyThread.Abort();
				notifyThread = null;
			}
		}

		/// <summary>
		/// Основной метод потока извещения об изменении объекта
		/// </summary>
		private void NotifyThreadProc()
		{
			// Index 1 is stopEvent; WaitAny returning 1 means stop, while 0 or a timeout both fall
			// through to send a page.
			WaitHandle[] handles = { updateEvent, stopEvent };
			bool attempt = false;
			try
			{
				while (true)
				{
					int signaledEvent = WaitHandle.WaitAny(handles, updateTimeoutInterval, false); // 10 мс или 60 сек.
					if (signaledEvent == 1)
						break;

					List<EntityStateEntry> chevs = null;
					lock (changeEventsSyncObject)
					{
					    // At most one page is taken per pass; with 250 queued and pageSize 100,
					    // the sends are 100, 100 and 50, about 10 ms apart.
					    int countToBeSended = Math.Min(changeEvents.Count, this.pageSize);
                        if (countToBeSended > 0)
                        {
                            chevs = changeEvents.GetRange(0, countToBeSended);// берем только страницу, извещений от виртуалтных записей
                            changeEvents.RemoveRange(0, countToBeSended);
                        }
					}

					// отсылаем извещения
					if (listener != null && chevs != null && chevs.Count > 0)
					{
					    log.Debug(string.Format("begin send page(count='{0}') to listener", chevs.Count));
                        // The page goes out wrapped as a single Modified entry whose Entity is the
                        // list.
                        EntityStateEntry res = new EntityStateEntry(chevs, EntityState.Modified);
					    listener.Update(res);
                        log.Debug(string.Format("finished send page(count='{0}') to listener", chevs.Count));
					}

					// Checks for a stop request after sending, so the page that was already taken
					// is never lost.
					if (attempt || stopEvent.WaitOne(0))
					{
						attempt = true;
						break;
					}

					lock (changeEventsSyncObject)
					{
						if (changeEvents.Count > 0)
							updateTimeoutInterval = 10; // быстрыми порциями 10 миллисекунд,если есть что отсылать
						else
							updateTimeoutInterval = updateTimeoutIntervalDefault;// иначе каждую минуту по таймауту
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				// Marks the subscription broken so that SendToListener stops restarting the thread
				// after a failure.
				broken = true;
				log.Error("Ошибка в основном потоке рассылки уведомлений по клиентским подпискам.", ex);
			}
		}
	}
}
