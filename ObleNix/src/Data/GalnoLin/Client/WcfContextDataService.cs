/*
 * Client side of a duplex WCF data service. The contract offers Ping, GetObjects and
 * UnsubscribeAll, and the server pushes change lists back through the one-way Notify callback.
 * GetObjectsRequest carries a user, a type name and the query as bytes, and the response is a list
 * of objects whose runtime types must be among the model classes listed as known types.
 * ClientContextCallback collects pushed changes in a shared list under a lock and sets an
 * AutoResetEvent, so a waiting reader wakes and drains the list under the same lock.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Data.GalnoLin.Model.Old;
using Torsalin.Common.Environment;
using Torsalin.Common.Querying;

namespace Data.GalnoLin.Client.WcfGalretiaEntities
{
    /// <summary>
    /// Служба данных сервера ИАС (net.tcp, дуплекс): строки справочников (Data.GalnoLin.Model.Old)
    /// по имени типа и сериализованному запросу LINQ. Вызывается через
    /// Torsalin.Common.Querying.ClientContext; заголовок сообщения «Guid» несет сеанс пользователя.
    /// </summary>
    [ServiceContract(Namespace = "ns", CallbackContract = typeof(IWcfContextDataServiceCallback))]
    public interface IWcfContextDataService
    {
        [OperationContract]
        PingResponse Ping(PingRequest request);

        /// <summary>
        /// Server errors may come back as a FaultException of either declared fault type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServerContextFault))]
        [FaultContract(typeof(AuthenticationFault))]
        GetObjectsResponse GetObjects(GetObjectsRequest request);

        [OperationContract]
        UnsubscribeAllResponse UnsubscribeAll(UnsubscribeAllRequest request);
    }

    /// <summary>Уведомления сервера об изменении данных, на которые подписан клиент.</summary>
    public interface IWcfContextDataServiceCallback
    {
        /// <summary>
        /// One-way, so the server sends changes without waiting for the client to handle them.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Notify(List<EntityStateEntry> changes);
    }

    [MessageContract]
    public class PingRequest
    {
        [MessageBodyMember]
        public UserInfo user;

        [MessageBodyMember]
        public int val;

        public PingRequest()
        {
        }

        public PingRequest(UserInfo user, int val)
        {
            this.user = user;
            this.val = val;
        }
    }

    [MessageContract]
    public class PingResponse
    {
        [MessageBodyMember]
        public int PingResult;
    }

    /// <summary>
    /// This is a data contract rather than a message contract, so the whole object travels as one
    /// serialized parameter.
    /// </summary>
    [DataContract(Namespace = "ns")]
    public class GetObjectsRequest
    {
        [DataMember]
        public UserInfo user;

        [DataMember]
        public string typeName;

        /// <summary>
        /// Carried as raw bytes; this code neither builds nor reads them.
        /// </summary>
        [DataMember]
        public byte[] query;

        public GetObjectsRequest()
        {
        }

        public GetObjectsRequest(UserInfo user, string typeName, byte[] query)
        {
            this.user = user;
            this.typeName = typeName;
            this.query = query;
        }
    }

    /// <summary>
    /// Because the result is List&lt;object&gt;, only types listed here can be read back, and a row
    /// of any other type fails deserialization.
    /// </summary>
    [DataContract(Namespace = "ns")]
    [KnownType(typeof(Okrug)), KnownType(typeof(Ter)), KnownType(typeof(ALO)), KnownType(typeof(Lesnichestva))]
    [KnownType(typeof(KatDolg)), KnownType(typeof(KatDolgTable1)), KnownType(typeof(KatDolgTable2)), KnownType(typeof(Dolg))]
    [KnownType(typeof(ParachuteProp)), KnownType(typeof(Prinad)), KnownType(typeof(Prich)), KnownType(typeof(Zona))]
    [KnownType(typeof(Org)), KnownType(typeof(District)), KnownType(typeof(Marka))]
    public class GetObjectsResponse
    {
        [DataMember]
        public List<object> GetObjectsResult;
    }

    [MessageContract]
    public class UnsubscribeAllRequest
    {
        [MessageBodyMember]
        public UserInfo user;

        public UnsubscribeAllRequest()
        {
        }

        public UnsubscribeAllRequest(UserInfo user)
        {
            this.user = user;
        }
    }

    /// <summary>
    /// No members: a returned response only confirms that the call completed.
    /// </summary>
    [MessageContract]
    public class UnsubscribeAllResponse
    {
    }

    /// <summary>Клиент службы данных.</summary>
    public class WcfContextDataServiceClient : DuplexClientBase<IWcfContextDataService>, IWcfContextDataService
    {
        /// <summary>
        /// callbackInstance wraps the object whose Notify receives the server's pushes for this
        /// channel.
        /// </summary>
        public WcfContextDataServiceClient(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress)
            : base(callbackInstance, binding, remoteAddress)
        {
        }

        public PingResponse Ping(PingRequest request)
        {
            return Channel.Ping(request);
        }

        public GetObjectsResponse GetObjects(GetObjectsRequest request)
        {
            return Channel.GetObjects(request);
        }

        public UnsubscribeAllResponse UnsubscribeAll(UnsubscribeAllRequest request)
        {
            return Channel.UnsubscribeAll(request);
        }
    }

    /// <summary>
    /// Прием уведомлений сервера: ClientContext ждет UpdateEvent и забирает накопленные ChangeEvents.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class ClientContextCallback : IWcfContextDataServiceCallback
    {
        /// <summary>
        /// The event starts unsignalled, so a waiter blocks until the first Notify.
        /// </summary>
        public ClientContextCallback()
        {
            UpdateEvent = new AutoResetEvent(false);
            ChangeEventsSyncObject = new object();
            ChangeEvents = new List<EntityStateEntry>();
        }

        /// <summary>
        /// Unlike the other two properties this one can be replaced. If it is set to null, Notify
        /// still stores changes but wakes nobody.
        /// </summary>
        public AutoResetEvent UpdateEvent { get; set; }

        /// <summary>
        /// Readers must lock this same object while reading or clearing ChangeEvents, because
        /// Notify may run on several threads at once.
        /// </summary>
        public object ChangeEventsSyncObject { get; private set; }

        public List<EntityStateEntry> ChangeEvents { get; private set; }

        /// <summary>
        /// Changes are appended under the lock before the event is set, so a woken reader finds
        /// them. AutoResetEvent coalesces signals: two Notify calls before one wait wake it once,
        /// yet both batches are in the list. A null list makes AddRange throw before any signal.
        /// </summary>
        public void Notify(List<EntityStateEntry> changes)
        {
            lock (ChangeEventsSyncObject)
                ChangeEvents.AddRange(changes);
            if (UpdateEvent != null)
                UpdateEvent.Set();
        }
    }
}
