/*
 * Swaps each contract operation's data-contract serializer behavior for one that preserves object
 * references, so object graphs with shared or cyclic references survive a round trip. WCF calls
 * ApplyClientBehavior on the client side and ApplyDispatchBehavior on the service side. Both route
 * to ReplaceSerializers, which does nothing when the attribute is off. The replacement copies the
 * old behavior's settings, so reference preservation is the only thing that changes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace Torsalin.Common.WCF
{
    /// <summary>
    /// Поведение контракта: при включении все операции сериализуются DataContractSerializer с
    /// сохранением ссылок на объекты, так что графы с циклическими ссылками передаются целиком.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class CyclicReferencesAwareAttribute : Attribute, IContractBehavior
    {
        public CyclicReferencesAwareAttribute(bool on)
        {
            // On is fixed when the attribute is constructed; with false, every hook leaves the
            // contract untouched.
            On = on;
        }

        public bool On { get; private set; }

        /// <summary>
        /// No binding parameters or validation are needed, because the whole change is made on
        /// operation behaviors.
        /// </summary>
        public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            ReplaceSerializers(contractDescription);
        }

        public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
            ReplaceSerializers(contractDescription);
        }

        public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// The same swap runs on the client and on the service, so both ends serialize with
        /// reference preservation.
        /// </summary>
        private void ReplaceSerializers(ContractDescription contractDescription)
        {
            if (!On)
                return;
            foreach (OperationDescription operation in contractDescription.Operations)
            {
                var old = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                // Operations serialized without a data-contract behavior are left alone. An
                // already-replaced behavior is skipped, so applying the attribute twice never
                // wraps it again.
                if (old == null || old is ReferencePreservingBehavior)
                    continue;
                // The old behavior is removed first so that only one data-contract serializer
                // behavior remains on the operation.
                operation.Behaviors.Remove(old);
                operation.Behaviors.Add(new ReferencePreservingBehavior(operation, old));
            }
        }

        /// <summary>
        /// Overrides only serializer creation; everything else is inherited from the standard
        /// behavior.
        /// </summary>
        private class ReferencePreservingBehavior : DataContractSerializerOperationBehavior
        {
            /// <summary>
            /// The base constructor takes the old format attribute. The copied quota,
            /// extension-data flag and surrogate keep the configured limits and hooks in force.
            /// </summary>
            public ReferencePreservingBehavior(OperationDescription operation, DataContractSerializerOperationBehavior old)
                : base(operation, old.DataContractFormatAttribute)
            {
                MaxItemsInObjectGraph = old.MaxItemsInObjectGraph;
                IgnoreExtensionDataObject = old.IgnoreExtensionDataObject;
                DataContractSurrogate = old.DataContractSurrogate;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                // The true argument is preserveObjectReferences; the other arguments repeat the
                // copied settings.
                return new DataContractSerializer(type, name, ns, knownTypes, MaxItemsInObjectGraph, IgnoreExtensionDataObject, true, DataContractSurrogate);
            }

            public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
            {
                // Mirrors the string overload for callers that pass dictionary strings, so both
                // creation paths preserve references.
                return new DataContractSerializer(type, name, ns, knownTypes, MaxItemsInObjectGraph, IgnoreExtensionDataObject, true, DataContractSurrogate);
            }
        }
    }
}
