/*
 * Publishes and closes hosted WCF services: endpoints come from a contract type plus either a
 * ready implementation object or an implementation type, and data service hosts from an
 * implementation type, each under an address name that the close methods take back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel.Channels;

namespace Torsalin.Common.WCF
{
    public interface IServiceHostManager
    {
        void CloseDataServiceHost(String addressName);

        void CloseEndpoint(String addressName);

        void PublishDataServiceHost(Type implementationType, String bindingNames,
            String behaviorName, String addressName);

        void PublishEndpoint(Type contractType, Object implementationObject, String bindingNames,
            String behaviorName, String addressName);

        void PublishEndpoint(Type contractType, Type implementationType, String bindingNames,
            String behaviorName, String addressName);

        Binding ResolveBinding(String name);

        List<Object> ResolveEndpointBehavior(String name);

        /// <summary>
        /// The suppression lets ServiceUrl stay a string rather than a Uri without a code-analysis
        /// warning.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        String ServiceUrl { get; set; }
    }
}
