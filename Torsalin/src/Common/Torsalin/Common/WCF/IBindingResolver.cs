using System.ServiceModel;

namespace Torsalin.Common.WCF
{
    /// <summary>
    /// Синхронный резолвер именованного binding
    /// </summary>
    public interface IBindingResolver
    {
        /// <summary>
        /// Returns a WCF binding for a name; the call blocks until the binding is available.
        /// </summary>
        System.ServiceModel.Channels.Binding ResolveBinding(string name);
    }
}
