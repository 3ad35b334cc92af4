/*
 * Runs IRunnable tasks on a thread pool, tracks which ones are in flight and publishes their state
 * changes to registered listeners from a dedicated thread. Execute hands a task to the pool and
 * records it in tasks, and the pool reports back through the ITaskOwner callbacks, which update
 * the task's State and drop it from tasks on completion. Each state change is appended to
 * changeEvents under lock(this) only while listeners exist, and updateEvent wakes the publishing
 * thread, which drains the buffer and calls every listener. Start must run before Execute or
 * Cancel, which throw while the executor is stopped. Stop ends the publishing thread and, for an
 * owned pool, shuts the pool down.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ServiceModel;

namespace Torsalin.Common.Threading
{
    /// <summary>
    /// Управляет выполнением заданий через внутренний пул потоков.   
    /// </summary>
    public sealed class Executor : IExecutor, ITaskOwner, IDisposable
    {
        /// <summary>
        /// Set by the first constructor from the caller, or created by Start when poolOwner is
        /// true; in that second case it stays null until Start runs.
        /// </summary>
        private IThreadPool pool; // пул потоков
        /// <summary>
        /// True only when the executor builds the pool itself; only then do Stop and Dispose shut
        /// the pool down.
        /// </summary>
        private bool poolOwner;   // признак владельца
        /// <summary>
        /// Used only by Start to size a pool it creates; both limits stay zero when an external
        /// pool is supplied.
        /// </summary>
        private uint maxPoolSize;          // максимальный размер пула потоков
        private uint maxQueueCapacity;     // максимальный размер очереди

        /// <summary>
        /// Tasks handed to the pool and not yet reported complete, guarded by lock(this). With
        /// checkUniqueness false the same task can appear more than once, and each completion
        /// removes one entry.
        /// </summary>
        private List<IRunnable> tasks = new List<IRunnable>(); // список заданий
        private bool checkUniqueness;                          // признак уникальности заданий

        /// <summary>
        /// Pending state changes awaiting publication; filled by Execute and the callbacks under
        /// lock(this) and emptied by the publishing thread under the same lock.
        /// </summary>
        private List<TaskStateChangeEvent> changeEvents = new List<TaskStateChangeEvent>(); // буфер событий
        /// <summary>
        /// Mirror of listeners.Count updated under lock(this), so producers can skip buffering
        /// without taking the listeners lock.
        /// </summary>
        private uint listenerCount;                                // количество слушателей событий
        private List<ITaskStateListener> listeners = new List<ITaskStateListener>(); // список слушателей

        private Thread notifyThread;      // поток публикации
        /// <summary>
        /// Manual-reset, so once Stop signals it the publishing thread sees it on every later wait;
        /// Start resets it before creating the thread.
        /// </summary>
        private ManualResetEvent stopEvent = new ManualResetEvent(false); // останов потока публикации
        /// <summary>
        /// Auto-reset: several Sets before the thread wakes collapse into one wake-up, which is why
        /// the whole buffer is drained each time.
        /// </summary>
        private AutoResetEvent updateEvent = new AutoResetEvent(false);     // обновление буфера событий

        /// <summary>
        /// Set by Start only after the publishing thread is running and cleared first in Stop;
        /// Execute and Cancel read it before taking any lock.
        /// </summary>
        private bool workingFlag;         // признак активности Executor'a
        private bool disposed;            // объект освобожден

        /// <summary>
        /// Создает новый экземпляр класса Executor.
        /// </summary>
        /// <param name="pool">пул потоков</param>
        /// <param name="checkUniqueness">признак необходимости проверять уникальность заданий</param>
        public Executor(IThreadPool pool, bool checkUniqueness)
        {
            if (pool == null)
            {
                throw new ArgumentNullException("pool");
            }
            // An externally supplied pool is not owned, so Stop and Dispose leave it running.
            this.pool = pool;
            this.checkUniqueness = checkUniqueness;
            this.poolOwner = false;
        }

        /// <summary>
        /// Создает новый экземпляр класса Executor.
        /// </summary>
        /// <param name="maxPoolSize">максимальный размер пула потоков</param>
        /// <param name="maxQueueCapacity">максимальный размер очереди</param>
        public Executor(uint maxPoolSize, uint maxQueueCapacity, bool checkUniqueness)
        {
            // The pool itself is created later by Start from these limits.
            this.maxPoolSize = maxPoolSize;
            this.maxQueueCapacity = maxQueueCapacity;
            this.checkUniqueness = checkUniqueness;
            this.poolOwner = true;
        }

        ~Executor()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes both wait handles and, only for an owned pool, shuts down and disposes it; the
        /// disposed flag makes repeated calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // освобождаем управляемые ресурсы
                if (stopEvent != null)
                {
                    stopEvent.Close();
                    stopEvent = null;
                }
                if (updateEvent != null)
                {
                    updateEvent.Close();
                    updateEvent = null;
                }
                if (poolOwner && pool != null)
                {
                    pool.Shutdown();
                    pool.Dispose();
                    pool = null;
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Выполняет задание.
        /// </summary>
        /// <param name="runnable">задание</param>
        /// <exception cref="ExecutorException">
        /// Executor остановлен.
        /// Задание уже выполняется.
        /// </exception>
        public void Execute(IRunnable runnable)
        {
            if (!workingFlag)
            {
                throw new ExecutorException("Executor остановлен.");
            }
            // pool.Execute runs inside the lock, and OnTaskStarted and OnTaskCompleted also lock
            // this, so a task that finishes at once cannot be marked Started or removed from tasks
            // before it is added and marked Pooled here.
            lock (this)
            {
                // Uniqueness uses tasks.Contains, so it follows the task's Equals; a rejected task
                // never reaches the pool.
                if (checkUniqueness && tasks.Contains(runnable))
                {
                    throw new ExecutorException("Задание уже выполняется.");
                }
                pool.Execute(runnable, this);
                tasks.Add(runnable);
                runnable.State = TaskState.Pooled;
                runnable.PooledTime = DateTime.Now;
                // Events are buffered only while at least one listener is registered, so nothing
                // accumulates otherwise.
                if (listenerCount > 0)
                {
                    changeEvents.Add(new TaskStateChangeEvent(runnable, TaskState.Pooled, null));
                    updateEvent.Set();
                }
            }
        }

        /// <summary>
        /// Пытается прервать выполнение задания.
        /// </summary>
        /// <param name="runnable">задание</param>
        /// <param name="waitTimeout">время ожидания прерывания задания в миллисекундах</param>
        /// <returns>результат прерывания задания</returns>
        /// <exception cref="ExecutorException">
        /// Executor остановлен.
        /// </exception>
        public TaskCancelResult Cancel(IRunnable runnable, int waitTimeout)
        {
            if (!workingFlag)
            {
                throw new ExecutorException("Executor остановлен.");
            }
            lock (this)
            {
                // Only tasks still tracked in tasks are passed on; finished or unknown ones yield
                // TaskNotFound without touching the pool.
                if (tasks.IndexOf(runnable) < 0)
                {
                    return TaskCancelResult.TaskNotFound;
                }
            }
            // Called after the lock is released, so callbacks that lock this are not blocked while
            // the pool waits up to waitTimeout.
            return pool.Cancel(runnable, waitTimeout);
        }

        /// <summary>
        /// Регистрирует слушатель событий изменения состояния заданий.
        /// </summary>
        /// <param name="listener">слушатель событий изменения состояния заданий</param>
        /// <exception cref="ArgumentNullException">listener == null</exception>
        public void AddTaskStateListener(ITaskStateListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            // Lock order is listeners, then this, as in RemoveTaskStateListener; the publishing
            // thread never holds both at once. Duplicates are allowed, so a listener added twice
            // gets each event twice.
            lock (listeners)
            {
                listeners.Add(listener);
                lock (this)
                {
                    ++listenerCount;
                }
            }
        }

        /// <summary>
        /// Отменяет регистрацию слушателя событий изменения состояния заданий.
        /// </summary>
        /// <param name="listener">слушатель событий изменения состояния заданий</param>
        /// <exception cref="ArgumentNullException">listener == null</exception>
        public void RemoveTaskStateListener(ITaskStateListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            lock (listeners)
            {
                // Removes only the first listener equal to the argument; an unregistered listener
                // is ignored without error.
                for (int i = 0; i < listeners.Count; i++)
                {
                    if (listener.Equals(listeners[i]))
                    {
                        listeners.RemoveAt(i);
                        lock (this)
                        {
                            --listenerCount;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Указывает, выполняется ли задание.
        /// </summary>
        /// <param name="runnable">задание</param>
        /// <returns>true - задание выполняется, false - задание не выполняется</returns> 
        public bool IsExecuting(IRunnable runnable)
        {
            lock (this)
            {
                // A task counts as executing from Execute until OnTaskCompleted, including while
                // it only waits in the pool queue.
                return tasks.IndexOf(runnable) >= 0;
            }
        }

        /// <summary>
        /// Возвращает заходящиеся на исполнении задания.
        /// </summary>
        public IList<IRunnable> ExecutingTasks
        {
            get
            {
                lock (this)
                {
                    // Returns a copy taken under the lock, so callers can iterate it while tasks
                    // keeps changing.
                    return new List<IRunnable>(tasks);
                }
            }
        }

        /// <summary>
        /// Запускает службу Executor.
        /// </summary>
        /// <exception cref="ThreadStateException">Не удается запустить поток публикации</exception>
        public void Start()
        {
            // A live publishing thread means Start already ran, so a second call does nothing.
            if (notifyThread != null)
            {
                return;
            }
            if (poolOwner)
            {
                // An owned pool is rebuilt from the stored limits on each Start that gets past the
                // check above.
                pool = new ThreadPool(maxPoolSize, maxQueueCapacity);
            }
            stopEvent.Reset();
            notifyThread = new Thread(NotifyThreadProc);
            // The publishing thread takes the caller's UI culture, so text produced during
            // listener calls follows the same language settings.
            notifyThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                notifyThread.Start();
            }
            catch (Exception)
            {
                // Clearing the field lets a later Start try again; workingFlag stays false, so
                // Execute still rejects tasks.
                notifyThread = null;
                throw;
            }
            workingFlag = true;
        }

        /// <summary>
        /// Останавливает службу Executor.
        /// </summary>
        /// <param name="waitTimeout">время ожидания останова службы в миллисекундах</param>
        public void Stop(int waitTimeout)
        {
            // Cleared first so that new Execute and Cancel calls are rejected while shutdown
            // proceeds.
            workingFlag = false;
            stopEvent.Set();
            if (notifyThread != null)
            {
                // Waits up to waitTimeout for the publishing thread to see stopEvent, and aborts
                // the thread if it has not finished by then.
                if (!notifyThread.Join(waitTimeout))
                {
                    notifyThread.Abort();
                }
                notifyThread = null;
            }
            if (poolOwner && pool != null)
            {
                // When the graceful Shutdown with waitTimeout returns false, the plain Shutdown is
                // called, then the pool is disposed and the field cleared.
                if (!pool.Shutdown(true, false, waitTimeout))
                {
                    pool.Shutdown();
                    pool.Dispose();
                    pool = null;
                }
            }
        }

        #region ITaskOwner

        void ITaskOwner.OnTaskStarted(IRunnable runnable)
        {
            if (runnable == null)
            {
                // запуск был прерван до запуска задания
                return;
            }
            lock (this)
            {
                runnable.State = TaskState.Started;
                if (listenerCount > 0)
                {
                    changeEvents.Add(new TaskStateChangeEvent(runnable, TaskState.Started, null));
                    updateEvent.Set();
                }
            }
        }

        void ITaskOwner.OnTaskCompleted(TaskCompleteEvent completeEvent)
        {
            // Any result not matched below leaves the state Unknown.
            TaskState newState = TaskState.Unknown;
            switch (completeEvent.Result)
            {
                case TaskExecutionResult.Succeeded:
                    newState = TaskState.Completed;
                    break;
                case TaskExecutionResult.Failed:
                    newState = TaskState.Failed;
                    break;
                case TaskExecutionResult.Canceled:
                    newState = TaskState.Canceled;
                    break;
            }
            lock (this)
            {
                // After this the runnable is no longer reported by IsExecuting or ExecutingTasks,
                // and Cancel returns TaskNotFound for it.
                tasks.Remove(completeEvent.Runnable);
                completeEvent.Runnable.State = newState;
                if (listenerCount > 0)
                {
                    changeEvents.Add(new TaskStateChangeEvent(completeEvent.Runnable, newState, completeEvent.Message));
                    updateEvent.Set();
                }
            }
        }

        #endregion

        /// <summary>
        /// Поток публикации.
        /// </summary>
        private void NotifyThreadProc()
        {
            // The local list is reused across wake-ups; events are copied out under lock(this) and
            // delivered outside it, so slow listeners do not block Execute or the pool callbacks.
            List<TaskStateChangeEvent> events = new List<TaskStateChangeEvent>();
            WaitHandle[] handles = new WaitHandle[] { updateEvent, stopEvent };
            try
            {

                // WaitAny returns the index of the signalled handle: 0 (updateEvent) continues the
                // loop, 1 (stopEvent) ends it. When both are set the lower index is returned, so
                // pending events are drained once more before stopping.
                while (WaitHandle.WaitAny(handles) != 1)
                {
                    lock (this)
                    {
                        events.AddRange(changeEvents);
                        changeEvents.Clear();
                    }
                    // Holding listeners during delivery makes AddTaskStateListener and
                    // RemoveTaskStateListener wait until the batch is published.
                    lock (listeners)
                    {
                        foreach (var evt in events)
                        {
                            foreach (ITaskStateListener listener in listeners)
                            {
                                // A throwing listener is ignored so the remaining listeners and
                                // later events are still delivered.
                                try
                                {
                                    listener.OnTaskStateChange(evt);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    events.Clear();
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A change affects only later Execute calls; tasks already tracked are not rechecked.
        /// </summary>
        public bool CheckUniqueness
        {
            get
            {
                return checkUniqueness;
            }
            set
            {
                checkUniqueness = value;
            }
        }

    }

    /// <summary>
    /// Checked exception, возбуждаемый Executorом.
    /// </summary>
    [Serializable]
    public class ExecutorException : Exception
    {
        public ExecutorException(string message)
            : base(message)
        {
        }

        public ExecutorException(string message, Exception inner) :
            base(message, inner)
        {
        }
    }

    /// <summary>
    /// Информация о завершении выполнения задания.
    /// </summary>
    public class TaskCompleteEvent
    {
        private IRunnable runnable;              // задание
        private TaskExecutionResult result;      // результат завершения задания
        private string message;                  // сообщение

        /// <summary>
        /// Consumed by the executor's OnTaskCompleted, which maps Result to a TaskState and
        /// forwards Message into the published state change.
        /// </summary>
        public TaskCompleteEvent(IRunnable runnable, TaskExecutionResult result, string message)
        {
            this.runnable = runnable;
            this.result = result;
            this.message = message;
        }

        /// <summary>
        /// Возвращает задание.
        /// </summary>
        public IRunnable Runnable
        {
            get { return runnable; }
        }

        /// <summary>
        /// Возвращает код результата завершения задания.
        /// </summary>
        public TaskExecutionResult Result
        {
            get { return result; }
        }

        /// <summary>
        /// Возвращает сообщение о результате завершения задания.
        /// </summary>
        public string Message
        {
            get { return message; }
        }
    }

    /// <summary>
    /// Информация о смене состояния задания.
    /// </summary>
    public class TaskStateChangeEvent
    {
        private IRunnable runnable;              // задание
        private TaskState state;                 // состояние задания
        private DateTime time;                   // время смены состояния
        private string message;                  // сообщение

        /// <summary>
        /// time records when the executor created the event, not when a listener receives it; a
        /// null message becomes an empty string, so Message is never null.
        /// </summary>
        public TaskStateChangeEvent(IRunnable runnable, TaskState state, string message)
        {
            this.runnable = runnable;
            this.state = state;
            this.time = DateTime.Now;
            this.message = message == null ? "" : message;
        }

        /// <summary>
        /// Возвращает задание.
        /// </summary>
        public IRunnable Runnable
        {
            get { return runnable; }
        }

        /// <summary>
        /// Возвращает состояние задания.
        /// </summary>
        public TaskState State
        {
            get { return state; }
        }

        /// <summary>
        /// Возвращает время смены состояния.
        /// </summary>
        public DateTime Time
        {
            get { return time; }
        }

        /// <summary>
        /// Возвращает сообщение.
        /// </summary>
        public string Message
        {
            get { return message; }
        }
    }
}
