/*
 * Lets IContextListener callbacks be added to a context and removed from it.
 */
namespace Torsalin.Common.Querying
{
    public interface IObservableContext
    {
        void Subscribe(IContextListener listener);
        void Unsubscribe(IContextListener listener);
    }
}
