/*
 * Builds the client-side WCF settings: a net.tcp binding with security mode None and very large
 * message, array and string limits, and an endpoint address formed from a root URL and an endpoint
 * path.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Torsalin.Common;
using Torsalin.Exceptions;
using Torsalin.Interfaces.WCF;
using Torsalin.MetaData.Configuration.UI;
using Torsalin.MetaData.Interfaces;
using Torsalin.ReferenceCollector;

namespace Torsalin.WCF
{
    //реализация создателя клиентского интерфейса
    public class ClientCreator : IClientCreator
    {
        #region IClientCreator Members

        //построение клиентских настроек для wcf
        public Binding CreateBinding()
        {
            NetTcpBinding tcpBinding = new NetTcpBinding();
            tcpBinding.Security.Mode = SecurityMode.None;
            tcpBinding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
            tcpBinding.MaxReceivedMessageSize = int.MaxValue;
            tcpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            // One byte under 1 GiB: 1024 * 1024 * 1024 - 1 = 1073741823 characters.
            tcpBinding.ReaderQuotas.MaxStringContentLength = 1024 * 1024 * 1024 - 1;
            return tcpBinding;
        }

        //построение клиентских настроек для wcf
        public EndpointAddress CreateEndpointAddress(string wcfRoot, string endpointPath)
        {
            if (wcfRoot.EndsWith("/")) wcfRoot = wcfRoot.Substring(0, wcfRoot.Length - 1);
            return new EndpointAddress(wcfRoot + "/" + endpointPath + "/" + endpointPath);
        }

        #endregion
    }
}
