using System;
using System.Collections.Generic;
using System.Threading;
using Torsalin.Common.Collections;



namespace Torsalin.Common.Threading
{
	// класс пула потоков
	public class ThreadPool: IDisposable, IThreadPool
	{
		// очередь заданий для выполнения
		protected FastSyncQueue taskQueue;
		// число открытых потоков на данный момент
		private uint workersCount;
		// список работающих потоков
		protected List<ThreadPoolWorker> workers = new List<ThreadPoolWorker>();
		// переменная для условия останова
		protected bool shutdownFlag;
		// максимальное число потоков в пуле
		protected uint maxPoolSize;
		// максимальный размер очереди
		protected uint maxQueueCapacity;
		// метод останова
		protected ManualResetEvent stopEvent = new ManualResetEvent(false);
		// поток, создающий рабочие потоки
		protected Thread workThread;
		// событие добавления нового задания к пулу
		protected AutoResetEvent newTaskEvent = new AutoResetEvent(false);
		// событие об освободении рабочего потока
		protected AutoResetEvent workerDoneEvent = new AutoResetEvent(false);
		// флаг, говорящий о вызове метода Dispose
		private bool disposed;
		// значения по умолчанию
		public const uint DefaultMaxPoolSize = 10;
		public const uint DefaultMaxQueueCapacity = 100;
		// конструкторы
		public ThreadPool() : this( DefaultMaxPoolSize, DefaultMaxQueueCapacity ) { }
		public ThreadPool( uint maxQueueCapacity ) : this( DefaultMaxPoolSize, maxQueueCapacity ) { }
		public ThreadPool( uint maxPoolSize, uint maxQueueCapacity )
		{
			// установка числа потоков в пуле
			if ( maxPoolSize <= 0 )
				this.maxPoolSize = DefaultMaxPoolSize;
			else
				this.maxPoolSize = maxPoolSize;
			// установка максимального размера очереди
			if ( maxQueueCapacity <= 0 )
				this.maxQueueCapacity = DefaultMaxQueueCapacity;
			else
				this.maxQueueCapacity = maxQueueCapacity;

			// A zero argument falls back to the defaults, so ThreadPool(0, 0) gets 10 workers and
			// a queue of 100.
			taskQueue = new FastSyncQueue( this.maxQueueCapacity );
			// запускаем поток, создающий рабочие потоки пула
			StartInternalThread( );
		}
		// финализатор
		~ThreadPool( )
		{
			Dispose( false );
		}
		// Реализация IDisposable.
		// Нельзя сделать этот метод виртуальным.
		// Производные классы не должны переопределить его.
		public void Dispose( )
		{
			Dispose( true );
			// Объект более не нужен. Подавляем GC finalize.
			GC.SuppressFinalize( this );
		}

		// Dispose (освобождение ресурсов)
		private void Dispose( bool disposing )
		{
			// A pool not shut down yet is shut down first, so the control thread and the workers
			// stop before the wait handles and the queue are closed.
			if ( !this.disposed)
			{
				if ( disposing && !shutdownFlag )
					Shutdown( );
				// очищаем lock-объекты
				if ( stopEvent != null )
				{
					stopEvent.Close( );
					stopEvent = null;
				}
				if ( newTaskEvent != null )
				{
					newTaskEvent.Close( );
					newTaskEvent = null;
				}
				lock ( this )
				{
					if ( workerDoneEvent != null )
					{
						workerDoneEvent.Close( );
						workerDoneEvent = null;
					}
				}
				if ( taskQueue != null )
				{
					taskQueue.Dispose( );
					taskQueue = null;
				}
				disposed = true;
			}
		}

		// добавление нового задания к пулу
		public void Execute( IRunnable runnable, ITaskOwner owner )
		{
			// если пул уже закрыт
			if ( shutdownFlag )
				throw new ThreadPoolException( "Пул уже остановлен." );
			// если невалидное задание
			if ( runnable == null )
				throw new ArgumentNullException( "runnable" );
			// создаем новое задание
			ThreadPoolTask newTask = new ThreadPoolTask( this, runnable, owner );
			// пытаемся добавить задание к очереди
			if ( taskQueue.Add( newTask ) )
			{
				// устанавливаем событие о новом задании, чтобы разбудить поток-управляющий
				newTaskEvent.Set( );
			}
			else
			{
				// кидаем понятное исключение
				throw new ThreadPoolException("В очереди нет места.");
			}
		}
		// удаление/отмена задания из очереди пула
		public TaskCancelResult Cancel( IRunnable runnable, int waitTimeout )
		{
			// если пул уже закрыт
			if ( shutdownFlag )
				throw new ThreadPoolException("Пул уже остановлен.");
			// если невалидное задание
			if ( runnable == null )
				throw new ArgumentNullException( "runnable" );

			ThreadPoolTask runnableTask = null;
			// пытаиемся удалить из очереди задание по условию:
			// задание операции метода Run соответствует указанному
			//
			// нужно, чтобы сообщить, что запрошенное задание найдено (на данный момент)
			Torsalin.Common.Collections.RemoveCondition criteria = new Torsalin.Common.Collections.RemoveCondition( new TaskComparer(runnable).IsRunnableEqual );
			// Tasks are matched by reference to the runnable. A job removed here never ran and is
			// completed as Canceled.
			runnableTask = taskQueue.RemoveWithCondition( criteria ) as ThreadPoolTask;

			if( runnableTask != null )
			{
				// задание было в очереди, но не выполнялось
				// устанавливаем состояние задания – “отменено”
				runnableTask.OnTaskComplete( TaskExecutionResult.Canceled, "" ); 
				// успех
				return TaskCancelResult.Success;
			}
			// надо подождать пока создатся поток
			// 
			// задания в очереди не оказалось: ищем среди выполняющихся заданий
			// с помощью родительского функционала прерываем поток,
			// если в потоке имеется выполняющееся задание,
			// соответствующее запрошенному заданию
			// Если найдено выполняющееся задание (или задание удалено “на лету”),
			// то пытаемся дождаться завершения потока.
			// Если не прибили, то возвращаем результат WaitTimeout
			Thread.Sleep( 26 );
			ThreadPoolWorker threadPoolWorker = null;
			// This lock is the one AddThread and WorkerDone hold while they change the workers
			// list.
			lock ( this )
			{
				foreach ( ThreadPoolWorker worker in workers )
				{
					if ( worker.CancelTask( runnable ) )
					{
						threadPoolWorker = worker;
						break;
					}
				}
			}

			// Success here means the whole worker thread has ended, because CancelTask aborts the
			// thread rather than just the job.
			if ( threadPoolWorker == null )
			{
				// ничего не нашлось
				return TaskCancelResult.TaskNotFound;
			}
			// ждем
			if( threadPoolWorker.Join( waitTimeout ) )
			{
				// поток закрыт
				return TaskCancelResult.Success;
			}
			// таймаут
			return TaskCancelResult.WaitTimeout;
		}	
		// остановка пула
		public bool Shutdown( )
		{
			// если нет ограничения на время ожидания,
			// пытаемся дождаться завершения работы рабочих потоков,
			// обрабатывающих задания из очереди
			return Shutdown( false, false, 0 );
		}

		/// <summary>
		/// A timeout of 0 (the parameterless overload) skips the waiting entirely, so the result is
		/// true only if no workers are left.
		/// </summary>
		public bool Shutdown( int waitTimeout )
		{
			// если нет ограничения на время ожидания,
			// пытаемся дождаться завершения работы рабочих потоков,
			// обрабатывающих задания из очереди
			return Shutdown( false, false, waitTimeout );
		}

		public bool Shutdown( bool includeWorkingTask, bool includeQueuedTask, int waitTimeout )
		{
			// устанавливаем флаг останова
			lock( this )
			{
				// Setting this first makes Execute and Cancel throw from now on.
				shutdownFlag = true;
			}

			// удаление списка рабочих потоков
			int tickCount = System.Environment.TickCount;
			// Stopping the control thread first means no new workers appear while the pool is
			// being drained.
			StopInternalThread( waitTimeout );

			lock ( this )
			{
				// устанавливаем максимальное число рабочих потоков в 0
				if ( workersCount == 0 )
					return true;

				// With neither flag set, running workers are aborted at once and queued jobs are
				// dropped. With a flag set, workers keep going until the timeout and are aborted
				// only after it.
				if ( !includeWorkingTask && !includeQueuedTask )
					maxPoolSize = 0;

				if ( !includeQueuedTask )
					taskQueue.Clear( );

				if ( !includeWorkingTask && !includeQueuedTask )
				{
					// несмотря на то, что потоки не были созданы,
					// кидаем по всем потокам сигнал выйти,
					// т.к. обработка задания уже начата...
					// Вызываем метод Abort() для всех потоков
					foreach ( ThreadPoolWorker worker in workers )
					{
						worker.Abort( );
					}
				}
			}

			// считаем разницу по времени,
			// чтобы корректно пытаться ждать завершения выполнения работы  
			// рабочих потоков, обрабатывающих задания из очереди
			int delta;
			// -1 means wait without limit and is passed through unchanged. Otherwise only the time
			// left is used, so a timeout of 5000 with 1200 ms already spent stopping gives 3800.
			if ( waitTimeout == -1 )
				delta = waitTimeout;
			else
			{
				delta = waitTimeout - GetTicksFrom( tickCount );
			}

			if ( delta > 0 )
			{
				WaitHandle[] handles = new WaitHandle[] { workerDoneEvent } ;
				// пытаемся ждать завершения выполнения работы рабочих потоков,
				// обрабатывающих задания из очереди
				while ( WaitHandle.WaitAny( handles, delta, false ) != WaitHandle.WaitTimeout )
				{
					// Every finished worker wakes this loop, and the remaining time is recomputed
					// after each wake.
					if ( workersCount == 0 )
					{
						// The reset at zero keeps a leftover signal from cutting a later wait
						// short.
						workerDoneEvent.Reset();
						break;
					}

					if ( waitTimeout != -1 )
					{
						delta = waitTimeout - GetTicksFrom( tickCount );
					}
				}
			}
			// если не успели дождаться завершения...
			// вызываем метод Abort для всех потоков?
			lock ( this )
			{
				// Workers that are still alive cause a false result whatever the flags. They were
				// already aborted above if neither flag was set.
				if ( workersCount > 0 )
				{
					if ( includeWorkingTask || includeQueuedTask )
					{
						foreach ( ThreadPoolWorker worker in workers )
						{
							worker.Abort( );
						}
					}
					// возвращаем результат - неуспеха
					return false;
				}
			}
			// возвращаем результат
			return true;
		}

		// текущее число рабочих потоков
		public uint Count
		{
			get
			{
				lock ( this ){
					return workersCount;
				}
			}
		}

		// максимальное число рабочих потоков
		public uint MaxPoolSize
		{
			get {
				lock ( this ){
					return this.maxPoolSize;
				}
			}
			set
			{
				lock ( this ){
					this.maxPoolSize = value;
				}
			}
		}

		// метод, необходимый для рабочего потока, чтобы получить задание для обработки
		internal ThreadPoolTask GetTask( )
		{
			lock ( this )
			{
				// если число постоянно выполняемых потоков в пуле больше данного, тогда больше потоков не остается
				if ( this.workersCount > this.maxPoolSize )
					return null;
			}
			return ( ThreadPoolTask ) taskQueue.Extract( );
		}

        // метод, вызываемый при завершении потока
        internal void WorkerDone( ThreadPoolWorker worker )
        {
            // The WorkerDone call comes from each worker's finally block. The event is an
            // AutoResetEvent, so one waiter takes it: the control thread, or Shutdown once the
            // control thread has stopped.
            lock ( this )
            {
                // удаляем поток из списка потоков пула
                workers.Remove( worker );
                worker.Dispose( );
                // уменьшаем число используемых потоков
                workersCount--;
                // говорим, что поток завершил свою работу; a worker aborted by Dispose may get
                // here after the event is closed
                if ( workerDoneEvent != null )
                    workerDoneEvent.Set( );
            }
        }

		// стартуем поток-управляющий пулом
		private void StartInternalThread( )
		{
			// если поток не остановлен, сразу возвращаемся
			if ( ( workThread != null ) )
				return;

			// сбрасываем переменные, на которых зависит
			// формирование пула
			this.stopEvent.Reset( );
			this.newTaskEvent.Reset( );
			this.workerDoneEvent.Reset( );

			// создаем и стартуем поток-управляющий пулом
			workThread = new Thread( new ThreadStart( ThreadProc ) );
			// Workers and the control thread inherit the creator's UI culture.
			workThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				workThread.Start( );
			}
			catch ( Exception )
			{
				// Clearing the field keeps the null guard above from blocking a later start
				// attempt.
				workThread = null;
				throw;
			}
		}

		// пытается остановить поток-управляющий пулом
		private void StopInternalThread( int waitTimeout )
		{
			// если поток-управляющий остановлен, сразу возвращаемся
			if ( workThread == null )
				return;
			// устанавливаем событие об остановке потока
			stopEvent.Set( );
			// ожидаем завершения работы потока-управляющего
			if ( ( workThread != null ) && ( !workThread.Join ( waitTimeout ) ) )
				// если не получилось закрыть без Abort - то аборним.
				workThread.Abort( );
			// очищаем переменные
			workThread = null;
		}

		// управляющий метод для реализации рабочих потоков пула
		private void ThreadProc( )
		{
			// A failed AddThread stops the current round of worker creation, and the next signal
			// tries again. Any other exception ends the control loop silently.
			try
			{
				WaitHandle[] handles = new WaitHandle[ ] { newTaskEvent, workerDoneEvent, stopEvent };
				int num = 0;

				// The first wait has a zero timeout, so the body runs once at start-up even with
				// no signal. After that it waits without limit, and the loop ends only when
				// WaitAny returns index 2, which is stopEvent.
				while ( WaitHandle.WaitAny( handles, num, false ) != 2 )
				{
					lock ( this )
					{
						// This check keeps the unsigned subtraction below from wrapping around.
						if ( workersCount < maxPoolSize )
						{
							// Starts only as many workers as there are queued jobs and free slots.
							// With a maximum of 10, 7 workers and 5 queued jobs, 3 workers are
							// added.
							for ( int cntr = Math.Min( taskQueue.Count, (int) (maxPoolSize - workersCount) ); cntr > 0; cntr -- ) 
                            {
								// A null task makes the new worker pull its jobs from the queue
								// through GetTask.
								try
								{
									AddThread( null );
								}
								catch ( ThreadPoolException )
								{
									break;
								}
							}
						}
					}
					num = -1;
				}
			}
			catch ( ThreadAbortException )
			{
			}
			catch ( Exception )
			{
			}
		}

		// добавляет поток
		private void AddThread( ThreadPoolTask task )
		{
			// создаем новый рабочий поток
			ThreadPoolWorker worker = null;
			try
			{
				worker = new ThreadPoolWorker( this, task );
				worker.Start( );
			} 
			catch ( Exception e )
			{
				// если что-то пошло не так, закрываем поток
				if ( worker != null )
				{
					worker.Dispose();
					worker = null;
				}
				throw new ThreadPoolException( "Ошибка добавления задания.", e );
			}
            // добавляем поток, увеличиваем счётчик потоков
            workers.Add( worker );
            // The worker is counted and listed only after Start succeeds. A failed start leaves
            // both unchanged and is rethrown wrapped.
            workersCount++;
		}

		// возвращает разницу по времени между заданным моментом и текущим моментом
		private int GetTicksFrom(int t)
		{
			int ticks = System.Environment.TickCount;
			// Returns the milliseconds elapsed since t. The second branch covers a start value
			// above the current tick count.
			if (t <= ticks)
			{
				return (ticks - t);
			}
			return (int.MaxValue - t) + ticks;
		}

        // класс, реализующий сравнение по заданию метода Run
        protected class TaskComparer
        {
            private IRunnable runnable;
            public TaskComparer( IRunnable runnable )
            {
                this.runnable = runnable;
            }

            public bool IsRunnableEqual( object item )
            {
                ThreadPoolTask task = item as ThreadPoolTask;
                // The reference comparison ignores any Equals override on the runnable.
                return ( task != null ) && ( (object) runnable == (object) task.Runnable );
            }
        }
    }
}
