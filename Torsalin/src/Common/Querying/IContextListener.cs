/*
 * Callback that receives entity state changes, and ServiceKnownType lets WCF carry DataMessage and
 * DataMessageHeader through it.
 */
using System.ServiceModel;

namespace Torsalin.Common.Querying
{
    [ServiceKnownType(typeof(DataMessage))]
    [ServiceKnownType(typeof(DataMessageHeader))]
    public interface IContextListener
    {
        [OperationContract()]
        void Update(EntityStateEntry entry);
    }
}
