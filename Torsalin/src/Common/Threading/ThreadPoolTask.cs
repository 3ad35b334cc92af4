namespace Torsalin.Common.Threading
{
	// задание пула: задача и её владелец, которому сообщается о старте и завершении
	public class ThreadPoolTask
	{
		private ThreadPool pool;
		private IRunnable runnable;
		private ITaskOwner owner;

		public ThreadPoolTask( ThreadPool pool, IRunnable runnable, ITaskOwner owner )
		{
			this.pool = pool;
			this.runnable = runnable;
			this.owner = owner;
		}

		// выполняемая задача
		public IRunnable Runnable
		{
			get { return runnable; }
		}

		// вызывается рабочим потоком перед Run
		public void OnTaskStarted( )
		{
			if ( owner != null )
				owner.OnTaskStarted( runnable );
		}

		// вызывается при завершении, ошибке или отмене задачи
		public void OnTaskComplete( TaskExecutionResult result, string message )
		{
			if ( owner != null )
				owner.OnTaskCompleted( new TaskCompleteEvent( runnable, result, message ) );
		}
	}
}
