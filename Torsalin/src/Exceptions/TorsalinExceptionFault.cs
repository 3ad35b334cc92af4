/*
 * Wraps a TorsalinException in a WCF ExceptionDetail so the error can travel to a client as a
 * data-contract fault.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Torsalin.Exceptions
{
    [DataContractAttribute]
    public class TorsalinExceptionFault : ExceptionDetail
    {
        public TorsalinExceptionFault(TorsalinException ex):base(ex)
        {
        }
    }
}
