/*
 * Keeps a list of background workers, each found by a name or a numeric id, and starts work on
 * them. Clashes are reported through the error event inherited from IAsynchronousMethod.
 * CFonWorker wraps one BackgroundWorker that allows cancellation, together with its lookup name or
 * id, a stored parameter, an error flag and an auto-reset event for callers that want to signal
 * and wait. doBackgroundWork looks a worker up by id or name, creates and registers one on a miss,
 * then hands it to runWorker. freeBackgroundWorker and clearList cancel and dispose workers.
 * AsynchronousException carries a message, source and stack trace captured as strings.
 */
using System;
using System.ComponentModel;
using System.Collections;
namespace Interfaces
{
    public class CFonWorker
    {
        public BackgroundWorker h_Worker;
        private bool m_IsError = false;
        public string name;
        /// <summary>
        /// Starts unsignalled; Set releases a single WaitOne caller and the event then resets
        /// itself automatically.
        /// </summary>
        protected System.Threading.AutoResetEvent m_ResetEvent;
        public int unique_id;
        public object Param;
        public CFonWorker()
        {
            m_ResetEvent = new System.Threading.AutoResetEvent(false);
            h_Worker = new BackgroundWorker();
            h_Worker.WorkerSupportsCancellation = true;
        }
        /// <summary>
        /// The finalizer disposes the wrapped worker when the object is collected without explicit
        /// cleanup.
        /// </summary>
        ~CFonWorker()
        {
            if (h_Worker != null)
                h_Worker.Dispose();
        }

        public bool Set()
        {
            return m_ResetEvent.Set();
        }
        public bool Reset()
        {
            return m_ResetEvent.Reset();
        }
        public bool WaitOne()
        {
            return m_ResetEvent.WaitOne();
        }
        public void setError(bool value)
        {
            m_IsError = value;
        }

        public bool isError { get { return m_IsError; } }
    }

    public class BackgroundWorkerCollection : IAsynchronousMethod
    {
        /// <summary>
        /// Holds only CFonWorker entries, which every lookup casts back with as.
        /// </summary>
        protected ArrayList h_listhBackgroundWorker;

        public BackgroundWorkerCollection()
        {
            h_listhBackgroundWorker = new ArrayList();
        }
        ~BackgroundWorkerCollection()
        {
            clearList(true);
        }

        /// <summary>
        /// With FreeCloseName true, every worker is cancelled if running, disposed, and the list is
        /// emptied. With false, workers named "Close" are left alone, and the rest are cancelled
        /// and disposed but stay in the list.
        /// </summary>
        protected bool clearList(bool FreeCloseName)
        {
            int Count = h_listhBackgroundWorker.Count;
            for (int i = 0; i < Count; i++)
            {
                if (FreeCloseName || ((h_listhBackgroundWorker[i] as CFonWorker).name != "Close"))
                {
                    // CancelAsync only sets a request flag, so the DoWork handler must check
                    // CancellationPending for it to take effect.
                    if ((h_listhBackgroundWorker[i] as CFonWorker).h_Worker.IsBusy && !(h_listhBackgroundWorker[i] as CFonWorker).h_Worker.CancellationPending)
                        (h_listhBackgroundWorker[i] as CFonWorker).h_Worker.CancelAsync();
                    (h_listhBackgroundWorker[i] as CFonWorker).h_Worker.Dispose();
                }
            }
            if (FreeCloseName)
                h_listhBackgroundWorker.Clear();
            return true;
        }
        /// <summary>
        /// A linear scan that returns the first match, or null; workers created under an int key
        /// have a null name.
        /// </summary>
        public CFonWorker findWorker(string name)
        {
            int Count = h_listhBackgroundWorker.Count;
            for (int i = 0; i < Count; i++)
                if ((h_listhBackgroundWorker[i] as CFonWorker).name == name)
                    return h_listhBackgroundWorker[i] as CFonWorker;
            return null;
        }
        public CFonWorker findWorkerById(int id)
        {
            int Count = h_listhBackgroundWorker.Count;
            for (int i = 0; i < Count; i++)
                if ((h_listhBackgroundWorker[i] as CFonWorker).unique_id == id)
                    return h_listhBackgroundWorker[i] as CFonWorker;
            return null;
        }
        /// <summary>
        /// The type of name chooses the key: an int is matched against unique_id and a string
        /// against name. Any other type never matches, so it always creates a new worker with
        /// neither key set. Handlers are attached only when a worker is created, so on a reused
        /// worker the DoWork and RunWorkerCompleted passed here are ignored and Param keeps its
        /// first value. obj still reaches RunWorkerAsync.
        /// </summary>
        protected bool doBackgroundWork(object name, DoWorkEventHandler DoWork, RunWorkerCompletedEventHandler RunWorkerCompleted, object obj)
        {
            CFonWorker FonWorker = null;
            if (name is int)
                FonWorker = findWorkerById((int)name);
            if (name is string)
                FonWorker = findWorker((string)name);
            if (FonWorker == null)
            {
                #region старый подход
                FonWorker = new CFonWorker();
                if (name is int)
                    FonWorker.unique_id = (int)name;
                if (name is string)
                    FonWorker.name = (string)name;
                FonWorker.Param = obj;
                FonWorker.h_Worker.DoWork += DoWork;
                FonWorker.h_Worker.RunWorkerCompleted += RunWorkerCompleted;
                h_listhBackgroundWorker.Add(FonWorker);
                #endregion
            }
            return runWorker(ref FonWorker, obj);
        }

        private bool runWorker(ref CFonWorker item, object obj)
        {
            // A BackgroundWorker cannot run twice at once, so a busy worker yields an error event
            // and false instead of the exception RunWorkerAsync would throw.
            if (item.h_Worker.IsBusy)
            {
                // This error path needs setInvokeParent to have been called first, or DoInit
                // throws.
                raiseErrorEvent("Данная функция уже выполняется, дождитесь её завершения");
                return false;
            }
            else
            {
                if (obj == null)
                    item.h_Worker.RunWorkerAsync();
                else
                    item.h_Worker.RunWorkerAsync(obj);
                return true;
            }
        }
        /// <summary>
        /// Returns true whether or not a worker with this id existed.
        /// </summary>
        protected bool freeBackgroundWorker(int id)
        {
            CFonWorker FonWorker = findWorkerById(id);
            #region old approach
            if (FonWorker != null)
            {
                if (FonWorker.h_Worker.IsBusy && !FonWorker.h_Worker.CancellationPending) FonWorker.h_Worker.CancelAsync();
                FonWorker.h_Worker.Dispose();
                h_listhBackgroundWorker.Remove(FonWorker);
            }
            #endregion
            return true;
        }
    }

    /// <summary>
    /// Message is overridden, but Source and StackTrace are declared as new members rather than
    /// overrides. Reading them through an Exception-typed reference therefore gives the base
    /// values.
    /// </summary>
    public class AsynchronousException : Exception
    {
        private string _message;
        private string _source;
        private string _stackTrace;

        public override string Message { get { return _message; } }
        public string Source           { get { return _source;  } }
        public string StackTrace       { get { return _stackTrace; } }

        public AsynchronousException(string p_message, string p_source, string p_stackTrace)
        {
            _message   = p_message;
            _source    = p_source;
            _stackTrace = p_stackTrace;
        }
    }
}
