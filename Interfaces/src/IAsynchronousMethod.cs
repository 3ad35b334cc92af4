/*
 * Base component for classes that report errors and notifications to a Windows Forms control's
 * thread. A parent control, set once through setInvokeParent, marshals delegates with Invoke or
 * BeginInvoke. raiseNewEventThread instead runs a delegate on a thread-pool thread. Errors become
 * CBaseError objects that pass through the overridable BeforeRaiseError hook and are then raised
 * synchronously on OnErrorOccurs.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Interfaces
{
    [ToolboxItem(false)]
    public class IAsynchronousMethod : Component
    {
        /// <summary>
        /// The control whose thread receives marshalled calls; it stays null until setInvokeParent
        /// is called.
        /// </summary>
        protected Control m_Parent;
        private bool   m_Active;

        #region Events
        [Category("Events")]
        [Description("Событие возникает при возникновении ошибки")]
        public event ErrorOccurs OnErrorOccurs;
        #endregion

        public          IAsynchronousMethod() { }
        ~IAsynchronousMethod()
        {
            m_Active = false;
        }

        #region Properties
        [Description("Возвращает указатель на Parent")]
        [Browsable(false)]
        public Control Parent { get { return m_Parent; } }

        [Description("Показывает активен ли объект в данный момент")]
        [Browsable(false)]
        public bool Active { get { return m_Active; } }

        [Browsable(false)]
        protected bool mActive { set { m_Active = value; } }
        #endregion

        protected bool DoInit()
        {
            if (m_Parent == null)
                throw new Exception("Метод " + "setInvokeParent(this)" + " должен быть обязательно вызван перед началов работы с компонентом");
            return true;
        }

        /// <summary>
        /// Only the first non-null parent sticks; later calls are ignored.
        /// </summary>
        public void setInvokeParent(Control parent)
        {
            if (m_Parent == null)
                m_Parent = parent;
        }

        /// <summary>
        /// Здесь можно в наследуемых классах настроить формирование сообщений
        /// </summary>
        protected virtual void BeforeRaiseError(CBaseError obj) { }
        
        /// <summary>
        /// Needs m_Parent to be set, since it is read before any check. Returns the delegate's
        /// result only for synchronous calls; asynchronous posting returns null. A params call with
        /// no extra arguments passes an empty array, not null, so it still goes through the
        /// parameter-count check.
        /// </summary>
        protected object raiseNotificationEvent(Delegate method, bool synchronously, params object[] args)
        {
            if (m_Parent.IsDisposed)
                return null;
            if (method != null)
            {
                if (args != null)
                {
                    // A count mismatch is reported as an error instead of letting Invoke fail.
                    if (method.Method.GetParameters().Length == args.Length)
                    {
                        try
                        {
                            if (synchronously)
                                return m_Parent.Invoke(method, args);
                            else
                                m_Parent.BeginInvoke(method, args);
                        }
                        catch (Exception ex)
                        { 
                            // Failures while raising OnErrorOccurs itself are not reported again,
                            // since reporting them would recurse.
                            if (!Equals(method, OnErrorOccurs))
                                raiseErrorEvent(ex.Message); 
                        }
                    }
                    else
                        raiseErrorEvent("Неверно указаны параметры события: " + method.ToString());
                }
                else
                {
                    if (synchronously)
                        return m_Parent.Invoke(method);
                    else
                    {
                        // EndInvoke blocks until the UI thread has run the delegate, so this
                        // branch waits just like Invoke.
                        IAsyncResult async = m_Parent.BeginInvoke(method);
                        return m_Parent.EndInvoke(async);
                    }
                }
            }
            return null;
        }
        protected void raiseNewEventThread(Delegate method, params object[] args)
        {
            // The delegate and its argument array travel together as one object[] of two elements.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(_NewThreadForEvent),
                new object[] { method, args });
        }
        private void _NewThreadForEvent(object obj)
        {
            try
            {
                object[] parms = (object[])obj;
                Delegate method = parms[0] as Delegate;
                if (parms.Length > 1)
                    method.DynamicInvoke((object[])parms[1]);
                else
                    method.DynamicInvoke();
            }
            catch (Exception e)
            {
                // DynamicInvoke wraps handler exceptions in TargetInvocationException, so the
                // inner exception is shown when there is one.
                Exception inner = e.InnerException ?? e;
                MessageBox.Show("Ошибка:\n" + inner.Message + "\n" + inner.Source + "\n" + inner.StackTrace);
            }
        }

        protected void raiseErrorEvent(CBaseError obj)
        {
            BeforeRaiseError(obj);
            // Throws when no parent was set, before any event is raised.
            DoInit();
            raiseNotificationEvent(OnErrorOccurs, true, new object[] { obj });
        }
        protected virtual void raiseErrorEvent(string message)
        {
            // Text-only errors are wrapped with code 0.
            CBaseError obj = new CBaseError(0, message);
            raiseErrorEvent(obj);
        }

    }
}
