/*
 * Builds a WCF binding and an endpoint address from a root and an endpoint path.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Torsalin.Interfaces.WCF
{
    public interface IClientCreator
    {
        Binding CreateBinding();

        EndpointAddress CreateEndpointAddress(string wcfRoot, string endpointPath);
    }
}
