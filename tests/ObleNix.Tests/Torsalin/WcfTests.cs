/*
 * Runs an in-process WCF service and a network-free context client to test the client-side
 * authentication and context classes. Server implements both contracts over one in-memory item
 * list and a login session GUID. Its GetObjects rebuilds a client LINQ query from JSON and runs it
 * against that list. In the notification tests the test pushes changes through
 * ClientContextCallback and counts what reaches each listener. The last test hosts Server through
 * ServiceHostManager on free ports, logs in, saves an item and queries it back.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml;
using Data.GalnoLin.Client.WcfGalretiaEntities;
using Torsalin.Common.Environment;
using Torsalin.Common.Net;
using Torsalin.Common.Querying;
using Torsalin.Common.Querying.Condition;
using Torsalin.Common.WCF;
using Torsalin.Interfaces.Environment;
using Torsalin.Interfaces.Logging;
using Torsalin.ReferenceCollector;
using Xunit;

namespace ObleNix.Tests.Torsalin.Wcf
{
    // Сервер, которого в программе нет: контракты и прокси в том виде, в каком их создаёт генератор
    // клиентов WCF; ClientAuthentication и ClientContext вызывают их по именам через отражение.
    [DataContract(Namespace = "ns")]
    public class Item
    {
        [DataMember] public int Id { get; set; }
        /// <summary>
        /// Year is the field the client query filters on.
        /// </summary>
        [DataMember] public int Year { get; set; }
    }

    [ServiceContract(Namespace = "ns")]
    public interface IAuthService
    {
        [OperationContract]
        LoginResponse Login(LoginRequest request);
    }

    [MessageContract]
    public class LoginRequest
    {
        [MessageBodyMember] public string login;
        [MessageBodyMember] public string password;
        public LoginRequest() { }
        public LoginRequest(string login, string password) { this.login = login; this.password = password; }
    }

    [MessageContract]
    public class LoginResponse
    {
        /// <summary>
        /// A null LoginResult means the credentials were rejected.
        /// </summary>
        [MessageBodyMember] public User LoginResult;
    }

    [ServiceContract(Namespace = "ns")]
    public interface IContextService
    {
        [OperationContract]
        PingResponse Ping(PingRequest request);

        /// <summary>
        /// The fault contract lets the client receive the AuthenticationFault thrown for a bad
        /// session header as a typed FaultException.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFault))]
        GetObjectsResponse GetObjects(GetObjectsRequest request);

        [OperationContract]
        SaveObjectsResponse SaveObjects(SaveObjectsRequest request);
    }

    [MessageContract]
    public class PingRequest
    {
        [MessageBodyMember] public UserInfo user;
        [MessageBodyMember] public int val;
        public PingRequest() { }
        public PingRequest(UserInfo user, int val) { this.user = user; this.val = val; }
    }

    [MessageContract]
    public class PingResponse
    {
        [MessageBodyMember] public int PingResult;
    }

    // Mono's client ignores ServiceKnownType for message contract bodies, so the list of objects
    // travels in data contracts that name their known types.
    [DataContract(Namespace = "ns")]
    public class GetObjectsRequest
    {
        /// <summary>
        /// query carries the client's lambda expression as JSON bytes; the server here reads
        /// neither typeName nor user, and checks the session from a header instead.
        /// </summary>
        [DataMember] public UserInfo user;
        [DataMember] public string typeName;
        [DataMember] public byte[] query;
        public GetObjectsRequest() { }
        public GetObjectsRequest(UserInfo user, string typeName, byte[] query) { this.user = user; this.typeName = typeName; this.query = query; }
    }

    [DataContract(Namespace = "ns")]
    [KnownType(typeof(Item))]
    public class GetObjectsResponse
    {
        /// <summary>
        /// Results travel as object, so KnownType(Item) is what lets the serializer write and read
        /// Item values in the list.
        /// </summary>
        [DataMember] public List<object> GetObjectsResult;
    }

    [DataContract(Namespace = "ns")]
    [KnownType(typeof(Item))]
    public class SaveObjectsRequest
    {
        [DataMember] public UserInfo user;
        /// <summary>
        /// Declared as object for the same reason; the server casts it to Item.
        /// </summary>
        [DataMember] public object obj;
        public SaveObjectsRequest() { }
        public SaveObjectsRequest(UserInfo user, object obj) { this.user = user; this.obj = obj; }
    }

    [DataContract(Namespace = "ns")]
    public class SaveObjectsResponse
    {
    }

    /// <summary>
    /// Each method forwards to the channel; the proxy is constructed from a binding and an address.
    /// </summary>
    public class AuthClient : ClientBase<IAuthService>, IAuthService
    {
        public AuthClient(Binding binding, EndpointAddress address) : base(binding, address) { }
        public LoginResponse Login(LoginRequest request) { return Channel.Login(request); }
    }

    public class ContextClient : ClientBase<IContextService>, IContextService
    {
        public ContextClient(Binding binding, EndpointAddress address) : base(binding, address) { }
        public PingResponse Ping(PingRequest request) { return Channel.Ping(request); }
        public GetObjectsResponse GetObjects(GetObjectsRequest request) { return Channel.GetObjects(request); }
        public SaveObjectsResponse SaveObjects(SaveObjectsRequest request) { return Channel.SaveObjects(request); }
    }

    /// <summary>
    /// Single instance mode makes one Server object serve every call, so Session and Items persist
    /// from login to save to query; it also allows an existing instance to be hosted.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Server : IAuthService, IContextService
    {
        public readonly Guid Session = Guid.NewGuid();
        /// <summary>
        /// Seed data: items 2 and 3 share a Year, and item 1 has a different one.
        /// </summary>
        public readonly List<Item> Items = new List<Item> { new Item { Id = 1, Year = 2023 }, new Item { Id = 2, Year = 2024 }, new Item { Id = 3, Year = 2024 } };

        public LoginResponse Login(LoginRequest request)
        {
            // Only the fixed credentials produce a user, and it carries this server's Session,
            // which GetObjects later requires.
            var user = request.login == "ias" && request.password == "secret" ? new User { Login = request.login, SessionId = Session } : null;
            return new LoginResponse { LoginResult = user };
        }

        public PingResponse Ping(PingRequest request) { return new PingResponse { PingResult = request.val }; }

        public GetObjectsResponse GetObjects(GetObjectsRequest request)
        {
            // The session must arrive as a Guid header named Guid in namespace ns; a different
            // value is reported as an AuthenticationFault.
            if (OperationContext.Current.IncomingMessageHeaders.GetHeader<Guid>("Guid", "ns") != Session)
                throw new FaultException<AuthenticationFault>(new AuthenticationFault(new Exception("session")));
            // The lambda's one parameter is replaced by a constant over Items, leaving a
            // parameterless body that is compiled and run; q => q.Where(i => i.Year ==
            // year).OrderByDescending(i => i.Id) becomes
            // Items.AsQueryable().Where(...).OrderByDescending(...).
            var query = (LambdaExpression)SerializeManager.DeserializeFromJson(request.query);
            var source = Expression.Constant(Items.AsQueryable());
            var body = new Replace { From = query.Parameters[0], To = source }.Visit(query.Body);
            var result = Expression.Lambda<Func<IQueryable<Item>>>(body).Compile()();
            // Materialized as a list of object to fit the response's known-type list.
            return new GetObjectsResponse { GetObjectsResult = result.Cast<object>().ToList() };
        }

        public SaveObjectsResponse SaveObjects(SaveObjectsRequest request)
        {
            // The cast throws for anything other than an Item.
            Items.Add((Item)request.obj);
            return new SaveObjectsResponse();
        }

        /// <summary>
        /// Swaps only the exact parameter instance From; other parameters, such as the inner i of
        /// Where, are kept.
        /// </summary>
        private class Replace : ExpressionVisitor
        {
            public ParameterExpression From;
            public Expression To;
            protected override Expression VisitParameter(ParameterExpression node) { return node == From ? To : node; }
        }
    }

    // Клиент службы контекста без сети: ClientContext вызывает те же члены по именам, что у
    // клиента WCF с подпиской; уведомления сервера тест передаёт в ClientContextCallback сам.
    public class SubscribeRequest
    {
        /// <summary>
        /// Both arguments are discarded.
        /// </summary>
        public SubscribeRequest(UserInfo user, ClientSubscription subscription) { }
    }

    public class UnsubscribeAllRequest
    {
        public UnsubscribeAllRequest(UserInfo user) { }
    }

    /// <summary>
    /// Takes a callback, binding and address but opens no connection; its endpoint is built from
    /// the IContextService contract. Open, Close and Abort only change State, and Subscribe and
    /// UnsubscribeAll do nothing and return null.
    /// </summary>
    public class LocalContextClient
    {
        public LocalContextClient(InstanceContext callback, Binding binding, EndpointAddress address)
        {
            Endpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof(IContextService)), binding, address);
        }
        public ServiceEndpoint Endpoint { get; private set; }
        public CommunicationState State { get; private set; }
        public void Open() { State = CommunicationState.Opened; }
        public void Close() { State = CommunicationState.Closed; }
        public void Abort() { State = CommunicationState.Closed; }
        public object Subscribe(SubscribeRequest request) { return null; }
        public object UnsubscribeAll(UnsubscribeAllRequest request) { return null; }
    }

    public class CountingListener : IContextListener
    {
        /// <summary>
        /// Incremented atomically because deliveries can happen off the test thread, which polls
        /// the value.
        /// </summary>
        public int Updates;
        public void Update(EntityStateEntry entry) { Interlocked.Increment(ref Updates); }
    }

    public class FailingListener : IContextListener
    {
        /// <summary>
        /// Throws on every update, to check that one failing listener does not stop delivery to the
        /// others.
        /// </summary>
        public void Update(EntityStateEntry entry) { throw new InvalidOperationException("closed"); }
    }

    public class AnyItem : ICondition
    {
        /// <summary>
        /// Met by any Item, and named by type in the condition subscription below.
        /// </summary>
        public bool IsSatisfied(object value) { return value is Item; }
    }

    public class WcfTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS choose a free port, which is read back and released so a
        /// host can use it.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ClientContextOpenedAgainAfterCloseStillDeliversServerNotifications()
        {
            // Registers a capturing log so errors written during the test are kept in memory.
            RC.Register<ILog>(new MetadataTests.CapturingLog());
            var callback = new ClientContextCallback();
            var listener = new CountingListener();
            var user = new User { Login = "ias", SessionId = Guid.NewGuid() };
            // LocalContextClient never opens a socket, so the address is never contacted; null is
            // cast to UserInfo to fix the argument type.
            using (var context = new ClientContext(typeof(LocalContextClient), "net.tcp://localhost:1/Context", user, callback, (UserInfo)null, false))
            {
                // Each of 200 cycles subscribes, pushes one change, waits for it, then closes and
                // reopens the context. The i-th cycle therefore expects exactly i updates: a
                // reopen that lost the callback would stall, and a duplicate delivery would
                // overshoot.
                for (int i = 1; i <= 200; i++)
                {
                    context.Subscribe(listener);
                    callback.Notify(new List<EntityStateEntry> { new EntityStateEntry(new Item { Id = i }, System.Data.EntityState.Modified) });
                    for (int wait = 0; wait < 500 && listener.Updates < i; wait++)
                        Thread.Sleep(10);
                    Assert.Equal(i, listener.Updates);
                    context.CloseConnection();
                    context.Open();
                }
            }
        }

        [Fact]
        public void ClientContextKeepsNotifyingAfterAListenerFails()
        {
            RC.Register<ILog>(new MetadataTests.CapturingLog());
            var callback = new ClientContextCallback();
            var listener = new CountingListener();
            var user = new User { Login = "ias", SessionId = Guid.NewGuid() };
            using (var context = new ClientContext(typeof(LocalContextClient), "net.tcp://localhost:1/Context", user, callback, (UserInfo)null, false))
            {
                // a notification before the first subscription
                callback.Notify(new List<EntityStateEntry> { new EntityStateEntry(new Item { Id = 1 }, System.Data.EntityState.Modified) });
                // Waits up to half a second for the callback's ChangeEvents queue to drain, then
                // 100 ms more so the change sent with no listeners is fully handled first.
                for (int wait = 0; wait < 50 && callback.ChangeEvents.Count > 0; wait++)
                    Thread.Sleep(10);
                Thread.Sleep(100);
                // the failing listener is dropped; its remote unsubscribe fails (the client has no Unsubscribe)
                context.Subscribe(new FailingListener());
                context.Subscribe(listener);
                // a condition subscription set up without parameters
                var conditioned = new CountingListener();
                // Wraps a listener with an object query naming AnyItem and null parameters, so
                // every Item change should pass it.
                var subscription = new ClientSubscription(conditioned);
                subscription.SetObjectQuery(typeof(AnyItem).AssemblyQualifiedName, null);
                context.Subscribe(subscription);
                // Both counters must equal i after the i-th change, so the dropped failing
                // listener blocks neither kind of subscription.
                for (int i = 1; i <= 2; i++)
                {
                    callback.Notify(new List<EntityStateEntry> { new EntityStateEntry(new Item { Id = i }, System.Data.EntityState.Modified) });
                    for (int wait = 0; wait < 500 && (listener.Updates < i || conditioned.Updates < i); wait++)
                        Thread.Sleep(10);
                    Assert.Equal(i, listener.Updates);
                    Assert.Equal(i, conditioned.Updates);
                }
            }
        }

        [Fact]
        public void ClientAuthenticatesSavesAndQueriesServiceHostedByServiceHostManager()
        {
            // Mono's net.tcp listener does not share a port between hosts: each service gets its own.
            int tcp = FreePort(), tcp2 = FreePort(), http = FreePort(), http2 = FreePort();
            // Holds one net.tcp binding named tcp, with security off and a larger message size;
            // PublishEndpoint refers to it by name.
            var doc = new XmlDocument();
            doc.LoadXml(@"<root><configuration><system.serviceModel><bindings><netTcpBinding>
  <binding name='tcp' maxReceivedMessageSize='1000000'><security mode='None'/></binding>
</netTcpBinding></bindings></system.serviceModel></configuration></root>");
            var server = new Server();
            RC.Register<ILog>(new MetadataTests.CapturingLog());
            using (var hosts = new ServiceHostManager())
            {
                hosts.Configuration = doc.DocumentElement;
                hosts.Start();
                // ServiceUrl lists a net.tcp and an http base address separated by a semicolon,
                // and is set again before the second publish.
                hosts.ServiceUrl = string.Format("net.tcp://localhost:{0}/X;http://localhost:{1}/X", tcp, http);
                hosts.PublishEndpoint(typeof(IAuthService), server, "tcp", "", "Auth");
                hosts.ServiceUrl = string.Format("net.tcp://localhost:{0}/X;http://localhost:{1}/X", tcp2, http2);
                hosts.PublishEndpoint(typeof(IContextService), server, "tcp", "", "Context");
                try
                {
                    string root = string.Format("net.tcp://localhost:{0}/X", tcp);
                    // Waits up to ten seconds for the auth host to accept connections before the
                    // first call.
                    Assert.True(NetLib.CheckAddressAvailability(root, 10000));
                    IUser user;
                    using (var auth = new ClientAuthentication(typeof(AuthClient), root + "/Auth/Auth"))
                        user = auth.Authenticate("ias", "secret");
                    // The session the server issued at login must come back on the user, because
                    // GetObjects checks it.
                    Assert.Equal(server.Session, user.SessionId);

                    string contextRoot = string.Format("net.tcp://localhost:{0}/X", tcp2);
                    // The callback is null: this context only saves and queries, with no
                    // notifications.
                    using (var context = new ClientContext(typeof(ContextClient), contextRoot + "/Context/Context", user, null, (UserInfo)null, false))
                    {
                        // Item has no change tracker: the object is saved once
                        context.SaveObject(new Item { Id = 4, Year = 2024 });
                        // year is a captured local, so the expression reaches it through a closure
                        // object rather than a constant, and the JSON form must carry that value.
                        int year = 2024;
                        var items = context.GetList<Item>(q => q.Where(i => i.Year == year).OrderByDescending(i => i.Id));
                        // Items 2 and 3 and the saved item 4 match the queried year and come back
                        // by descending Id; item 1 does not match.
                        Assert.Equal(new[] { 4, 3, 2 }, items.Select(i => i.Id).ToArray());
                    }
                }
                finally
                {
                    // Endpoints are closed by name before the manager stops.
                    hosts.CloseEndpoint("Auth");
                    hosts.CloseEndpoint("Context");
                    hosts.Stop();
                    // Mono's ServiceHost.Open leaves an ambient transaction on this thread; a SQLite
                    // connection a later test opens here would enlist in it and never commit.
                    System.Transactions.Transaction.Current = null;
                }
            }
        }
    }
}
