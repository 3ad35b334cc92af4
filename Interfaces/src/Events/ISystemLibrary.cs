/*
 * Declares the main system events: a pre-load and a loaded notice, base form creation before and
 * after, and unload. Each event is paired with a WorkOut_ method that takes the same arguments as
 * its delegate, so an implementer exposes both.
 */
using System.Windows.Forms;


namespace Interfaces.Events
{
    public delegate void SystemEventDelegate();
    public delegate void SimpleBaseFormDelegate(Form argFrm);
    /// <summary>
    /// Интерфейс основных событий ТИС
    /// </summary>
    public interface IBaseSystemEvents
    {

        #region Системные события
        event SystemEventDelegate OnSystemLoaded;
        void WorkOut_OnSystemLoaded();

        event SystemEventDelegate BeforeOnSystemLoaded;
        void WorkOut_BeforeOnSystemLoaded();

        event SimpleBaseFormDelegate OnBaseFormCreating;
        void WorkOut_OnBaseFormCreating(Form argFrm);

        event SimpleBaseFormDelegate OnBaseFormCreated;
        void WorkOut_OnBaseFormCreated(Form argFrm);

        event SystemEventDelegate OnSystemUnloaded;
        void WorkOut_OnSystemUnloaded();
        #endregion // События

    } // interface IBaseSystemEvents
}
