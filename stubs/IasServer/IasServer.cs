// Stand-in for the remote IAS server that reference data is downloaded from, written from
// ObleNix's callers (Download/RemoteIasDataAccessProvider, Torsalin ClientAuthentication/
// ClientContext): one net.tcp host with the login service and the data service; rows come from the
// reference tables of a SQLite file (same schema as ObleNix.db). Its own small reference data set,
// IasServer.sql beside this file, is built into IasServer.db next to IasServer.exe.
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.ServiceModel;
using Data.GalnoLin.Client.WcfAuthenticationGalretia;
using Data.GalnoLin.Client.WcfGalretiaEntities;
using Torsalin.Common.Environment;
using Torsalin.Common.Querying;

namespace IasServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class IasServer : IWcfAuthentication, IWcfContextDataService, IDisposable
    {
        private readonly string database;
        private readonly string login;
        private readonly string password;
        private readonly HashSet<Guid> sessions = new HashSet<Guid>();
        private ServiceHost host;

        /// <param name="database">SQLite file with the reference tables.</param>
        /// <param name="login">Accepted login.</param>
        /// <param name="password">Accepted password.</param>
        public IasServer(string database, string login, string password)
        {
            this.database = database;
            this.login = login;
            this.password = password;
        }

        /// <summary>
        /// Listens on net.tcp://{address}:{port}/ with the endpoints
        /// WcfAuthentication/WcfAuthentication and WcfContextDataService/WcfContextDataService.
        /// </summary>
        public void Start(string address, int port)
        {
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            string root = string.Format("net.tcp://{0}:{1}/", address, port);
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IWcfAuthentication), binding, root + "WcfAuthentication/WcfAuthentication");
            host.AddServiceEndpoint(typeof(IWcfContextDataService), binding, root + "WcfContextDataService/WcfContextDataService");
            host.Open();
        }

        public LoginResponse Login(LoginRequest request)
        {
            if (request.login != login || request.password != password)
                throw new FaultException<AuthenticationFault>(new AuthenticationFault(new Exception("Неверный логин или пароль")));
            var user = new User { Id = Guid.NewGuid(), Login = request.login, SessionId = Guid.NewGuid() };
            lock (sessions)
                sessions.Add(user.SessionId);
            return new LoginResponse { LoginResult = user };
        }

        public PingResponse Ping(PingRequest request)
        {
            return new PingResponse { PingResult = request.val };
        }

        public UnsubscribeAllResponse UnsubscribeAll(UnsubscribeAllRequest request)
        {
            return new UnsubscribeAllResponse();
        }

        /// <summary>
        /// Reads every row of the table named after the type, then applies the client's query to them.
        /// </summary>
        public GetObjectsResponse GetObjects(GetObjectsRequest request)
        {
            Guid session = OperationContext.Current.IncomingMessageHeaders.GetHeader<Guid>("Guid", "ns");
            lock (sessions)
                if (!sessions.Contains(session))
                    throw new FaultException<AuthenticationFault>(new AuthenticationFault(new Exception("Сеанс не открыт")));
            Type type = typeof(Data.GalnoLin.Model.Old.Ter).Assembly.GetType("Data.GalnoLin.Model.Old." + request.typeName);
            var query = (LambdaExpression)SerializeManager.DeserializeFromJson(request.query);
            var rows = (IEnumerable<object>)GetType().GetMethod("Query", BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(type).Invoke(this, new object[] { query });
            return new GetObjectsResponse { GetObjectsResult = rows.ToList() };
        }

        private IEnumerable<object> Query<T>(LambdaExpression query) where T : class, new()
        {
            List<T> rows = Read<T>(typeof(T).Name);
            var ter = rows as List<Data.GalnoLin.Model.Old.Ter>;
            if (ter != null)
            {
                var alo = Read<Data.GalnoLin.Model.Old.ALO>("ALO").ToDictionary(a => a.id);
                foreach (var t in ter)
                    t.ALO = t.id_alo != null && alo.ContainsKey(t.id_alo) ? alo[t.id_alo] : null;
            }
            Expression body = new Source { From = query.Parameters[0], To = Expression.Constant(rows.AsQueryable()) }.Visit(query.Body);
            return Expression.Lambda<Func<IQueryable<T>>>(body).Compile()().Cast<object>();
        }

        private List<T> Read<T>(string table) where T : new()
        {
            var result = new List<T>();
            using (var connection = new SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                using (var cmd = new SQLiteCommand("select * from \"" + table + "\"", connection))
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        var item = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            PropertyInfo prop = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                            if (prop != null && !reader.IsDBNull(i))
                                prop.SetValue(item, Convert.ChangeType(reader.GetValue(i), Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType), null);
                        }
                        result.Add(item);
                    }
            }
            return result;
        }

        /// <summary>
        /// Puts the rows in place of the ObjectQuery parameter; Include(path) is dropped, the
        /// navigation properties are filled beforehand.
        /// </summary>
        private class Source : ExpressionVisitor
        {
            public ParameterExpression From;
            public Expression To;

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == From ? To : node;
            }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (node.Method.Name == "Include" && node.Object != null && node.Object.Type.IsGenericType
                    && node.Object.Type.GetGenericTypeDefinition() == typeof(ObjectQuery<>))
                    return Visit(node.Object);
                return base.VisitMethodCall(node);
            }
        }

        public void Dispose()
        {
            if (host != null)
                host.Close();
            host = null;
        }

        /// <summary>IasServer.exe database.db [port] [login] [password]; serves until the process is ended.</summary>
        public static void Main(string[] args)
        {
            using (var server = new IasServer(args[0], args.Length > 2 ? args[2] : "IAS", args.Length > 3 ? args[3] : "<remote-password>"))
            {
                server.Start("127.0.0.1", args.Length > 1 ? int.Parse(args[1]) : 8733);
                Console.WriteLine("IAS stand-in is listening");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
