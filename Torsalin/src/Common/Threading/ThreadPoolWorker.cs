using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Torsalin.Common.Threading
{
	// класс потока пула
	public class ThreadPoolWorker: IDisposable
	{
		// поток-исполнитель
		private Thread thread;
		// задание для выполнения
		private ThreadPoolTask task;
		// пул потоков, которому принадлежит поток
		private ThreadPool owner;
		// событие, защищающее задание(при Cancel задачи)
		private ManualResetEvent canWorkEvent = new ManualResetEvent( true );
		// условие прерывания потока
		private bool aborted = false;
		// флаг, говорящий о вызове метода Dispose
		private bool disposed;

		// конструктор
		public ThreadPoolWorker( ThreadPool owner, ThreadPoolTask task )
		{
			// сохраняем объект поток-управляющий задания 
			this.owner = owner;
			// сохраняем задание для выполнения
			this.task = task;
		}
		// финализатор
		~ThreadPoolWorker( )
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
			// WorkerDone disposes each worker under the pool lock once its thread ends.
			if ( !this.disposed )
			{
				// убираем при выходе
				if ( canWorkEvent != null )
				{
					canWorkEvent.Close( );
					canWorkEvent = null;
				}
				disposed = true;
			}
		}

		// стартует поток
		public void Start( )
		{
			// создаем новый поток - с нормальным приоритетом
			thread = new Thread(new ThreadStart(ThreadProc));
			thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			thread.Start( );
		}

		// прерывает выполнение задания (если пришло задания для отмены)
		public bool CancelTask( IRunnable runnable )
		{
			// проверяем, если поток уже прерван
			if ( aborted )
				return false;

			// While the event is reset, RunTask cannot report success, so a matching job is either
			// aborted here or has already cleared its task field.
			canWorkEvent.Reset();
			try
			{
				// проверяем, выполняет ли поток заданное задание
				ThreadPoolTask currentTask = task;
				if ( ( currentTask == null ) || ( (object) currentTask.Runnable != (object) runnable ) )
					return false;
			
				if ( thread != null )
				{
					// The whole worker thread is aborted. Its finally block then calls WorkerDone,
					// and the control thread may start replacements.
					thread.Abort(  );
				}
			}
			finally
			{
				canWorkEvent.Set();
			}

			// задание найдено или досрочно завершено
			return true;
		}

		// прерывает выполнение задания
		public void Abort( )
		{
			// проверяем, если поток уже прерван
			if ( aborted )
				return;

			// метка, говорящая о прерывании выполнения потока
			aborted = true;
			// прерываем его, если он была запущен
			if ( thread != null )
			{
				thread.Abort( );
			}            
		}

		// ожидает завершение выполнения потока заданных секунд
		public bool Join( int waitTimeout )
		{
			// A worker that was never started counts as finished.
			return ( ( thread == null ) || ( thread.Join( waitTimeout ) ) );           
		}

		// текущее задание выполняемое потоком
		public ThreadPoolTask Task
		{
			get {
				return task;   
			}
		}
		[SuppressMessage( "Microsoft.Performance", "CA1800:DoNotCastUnnecessarily" )]
		private void RunTask( )
		{
			// сохраняем текущее задание локально
			ThreadPoolTask localTask = task;

			// After Run returns, success is reported only once no CancelTask is in progress.
			try
			{
				// выполняем обработку начала задания:
				// устанавливаем время выполнения задания, событие,
				// выполняем пользовательский функционал
				localTask.OnTaskStarted( );
				// выполняем метод Run(..)
				localTask.Runnable.Run( );
				// Задание выполнено – обнуляем переменную задания (задание принадлежит локальной переменной)
				task = null;
				// ждем если был  cancelTask
				canWorkEvent.WaitOne( );
				// выполняем обработку завершения задания
				localTask.OnTaskComplete( TaskExecutionResult.Succeeded, null );                
			}
			catch ( ThreadAbortException )
			{
				// задание было прервано,
				// выполняем обработку завершения задания
				localTask.OnTaskComplete( TaskExecutionResult.Canceled, null );
			}
			catch ( Exception e )
			{
				// поиск вложенной ошибки могла возникнуть из-за вызова OnTaskComplete
				Exception innerException = e.InnerException;
				// The inner-exception chain and the message text are both searched for a thread
				// abort, which is reported as Canceled. Any other error is reported as Failed with
				// its message.
				while ( (innerException != null) && !(innerException is ThreadAbortException ) )
				{
					innerException = innerException.InnerException;
				}
				if ( ( ( innerException != null ) && innerException is ThreadAbortException )
					|| e.Message.IndexOf( "System.Threading.ThreadAbortException" ) >= 0 )
				{
					localTask.OnTaskComplete( TaskExecutionResult.Canceled, null );
				}
				else
				{
					// задание не выполнено в силу той или иной ошибки об этом говорит исключение.
					localTask.OnTaskComplete( TaskExecutionResult.Failed, e.Message );
				}               
			}
		}

		// управляющий метод потока
		private void ThreadProc( )
		{
			// The finally block always reports to the pool, so the worker count drops even when
			// the thread is aborted.
			try
			{
				// если в задании установлен запускаемый объект
				if ( task != null )
					// запускаем его выполнение
					RunTask( );
				// теперь получаем задания из пула заданий владельца (удаляем их из очереди)
				while ( ( task = owner.GetTask( ) ) != null )
				{
					// запускаем выполнение полученного задания
					RunTask( );
				}
			}
			catch ( ThreadAbortException )
			{
				// прерываем исключение далее.
				throw;
			}
			catch ( Exception )
			{
				// что-то пошло не так
				return;
			}
			finally
			{
				// говорим пулу, что поток закончил работу, и нужно сменить его состояние
				owner.WorkerDone( this );
			}
		}
	}
}
