using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.IO;
using System.Security.Principal;
using System.Xml;
using System.Text;
using System.Threading;
using System.Configuration;
using System.Reflection;
using System.Data.Services;
using System.ServiceModel.Dispatcher;
using System.Data.SqlClient;
using Torsalin.Common.Logging;
using Torsalin.Common.IO;
using Torsalin.Exceptions;

namespace Torsalin.Common.WCF
{
    /// <summary>
    /// Предоставляет услуги управления службами WCF.
    /// </summary>
    public class ServiceHostManager : IDisposable, IServiceHostManager, IBindingResolver
    {

        /// <summary>
        /// Файл конфигурации WCF.
        /// </summary>
        private string configFileName;

        /// <summary>
        /// Коллекция секционных элементов конфигурации WCF.
        /// </summary>
        private ServiceModelSectionGroup group;

        /// <summary>
        /// хэш-таблица для публикаций WCF-серверов
        /// </summary>
        private readonly Hashtable serviceHosts = new Hashtable();

        /// <summary>
        /// хэш-таблица для публикаций серверов данных
        /// </summary>
        private readonly Hashtable dataServiceHosts = new Hashtable();

        /// <summary>
        /// хэш-таблица для публикаций WEB-серверов данных
        /// </summary>
        private readonly Hashtable webServiceHosts = new Hashtable();

        /// <summary>
        /// Признак того, что объект удален
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Базовый Url-адрес для публикации сервисов данных
        /// Может быть несколько адресов онформат: http://server1/dataServices ; http://server/dataServices
        /// </summary>
        private string serviceUrl;

        /// <summary>
        /// Удаленный журнал событий ведется через лог, описанный на сервере.
        /// </summary>
        private Logger log;

        private const string ProtoEndpointBehaviorName = "protoEndpointBehavior";

        #region .ctor finalizer

        /// <summary>
        ///Создает новый экземпляр класса ServiceHostManager.
        ///</summary>
        public ServiceHostManager()
        {
            log = new Logger(GetType().Name);
        }

        /// <summary>
        ///Освобождает ресурсы занятые объектом.
        ///</summary>
        ~ServiceHostManager()
        {
            Dispose(false);
        }

        /// <summary>
        ///Освобождает ресурсы занятые объектом.
        ///</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Both explicit disposal and finalisation delete the temporary configuration file.
            // Hosts still held in the tables are not closed here, so they must be closed through
            // CloseEndpoint or CloseDataServiceHost beforehand.
            if (!disposed)
            {
                // очищаем управляемые ресурсы 
                if (File.Exists(configFileName))
                {
                    File.Delete(configFileName);
                    configFileName = null;
                }

                if (log != null)
                {
                    log.Dispose();
                    log = null;
                }
            }
            disposed = true;
        }


        #endregion

        #region IWCFServer Members

        /// <summary>
        /// Признак того, что WCF-сервер запущен.
        /// </summary>
        public bool IsWorking
        {
            // True from the first successful Start onward; neither Stop nor Dispose clears the
            // group.
            get { return group != null; }
        }

        /// <summary>
        /// Адрес, по которому работает сервис WCF
        /// </summary>
        public string ServiceUrl
        {
            get
            {
                return serviceUrl;
            }
            set
            {
                serviceUrl = value;
            }
        }

        /// <summary>
        /// Публикует WCF-контракт с указанием привязок  и поведений.
        /// </summary>
        /// <param name="contractType">Тип контракта.</param>
        /// <param name="implementationObject">Объект, который реализует контракт.</param>
        /// <param name="bindingNames">Наименования привязки (через разделитель ';').</param>
        /// <param name="behaviorName">Наименования поведения.</param>
        /// <param name="addressName">Публикуемый адрес WCF-сервиса</param>
        public void PublishEndpoint(Type contractType, object implementationObject, string bindingNames, string behaviorName, string addressName)
        {
            // Публикуем сервис в кэше
            PublishEndpoint(contractType, null, implementationObject, bindingNames, behaviorName, addressName, null);
        }

        /// <summary>
        /// Публикует WCF-контракт с указанием привязок  и поведений.
        /// </summary>
        /// <param name="contractType">Тип контракта.</param>
        /// <param name="implementationType">Тип объекта реализующего контракт.</param>
        /// <param name="bindingNames">Наименования привязки (через разделитель ';').</param>
        /// <param name="behaviorName">Наименования поведения.</param>
        /// <param name="addressName">Публикуемый адрес WCF-сервиса</param>
        public void PublishEndpoint(Type contractType, Type implementationType, string bindingNames, string behaviorName, string addressName)
        {
            // Публикуем сервис
            PublishEndpoint(contractType, implementationType, null, bindingNames, behaviorName, addressName, null);
        }

        /// <summary>
        /// Публикует WCF-контракт с указанием привязок  и поведений.
        /// </summary>
        /// <param name="contractType">Тип контракта.</param>
        /// <param name="implementationObject">Объект, который реализует контракт.</param>
        /// <param name="bindingNames">Наименования привязки (через разделитель ';').</param>
        /// <param name="behaviorName">Наименования поведения.</param>
        /// <param name="addressName">Публикуемый адрес WCF-сервиса</param>
        /// <param name="realServerIp">реальный IP адрес сервера для хоста</param>
        public void PublishEndpoint(Type contractType, object implementationObject, string bindingNames, string behaviorName,
            string addressName, string realServerIp = null)
        {
            // Публикуем сервис в кэше
            PublishEndpoint(contractType, null, implementationObject, bindingNames, behaviorName, addressName, realServerIp);
        }

        /// <summary>
        /// Публикует WCF-контракт с указанием привязок  и поведений.
        /// </summary>
        /// <param name="contractType">Тип контракта.</param>
        /// <param name="implementationType">Тип объекта реализующего контракт.</param>
        /// <param name="bindingNames">Наименования привязки (через разделитель ';').</param>
        /// <param name="behaviorName">Наименования поведения.</param>
        /// <param name="addressName">Публикуемый адрес WCF-сервиса</param>
        /// <param name="realServerIp">реальный IP адрес сервера для хоста</param>
        public void PublishEndpoint(Type contractType, Type implementationType, string bindingNames, string behaviorName,
            string addressName, string realServerIp = null)
        {
            // Публикуем сервис в кэше
            PublishEndpoint(contractType, implementationType, null, bindingNames, behaviorName, addressName, realServerIp);
        }

        /// <summary>
        /// Публикует WCF-контракт с указанием привязок  и поведений.
        /// </summary>
        /// <param name="contractType">Тип контракта.</param>
        /// <param name="implementationType">Тип объекта реализующего контракт.</param>
        /// <param name="implementationObject">Объект, который реализует контракт.</param>
        /// <param name="bindingNames">Наименования привязки (через разделитель ';').</param>
        /// <param name="behaviorName">Наименования поведения.</param>
        /// <param name="addressName">Публикуемый адрес WCF-сервиса</param>
        /// <param name="realServerIp">реальный IP адрес сервера для хоста</param>
        [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals")]
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        internal void PublishEndpoint(Type contractType,
            Type implementationType,
            object implementationObject,
            string bindingNames,
            string behaviorName,
            string addressName,
            string realServerIp)
        {
            if (contractType == null)
            {
                throw new ArgumentNullException("contractType");
            }

            if ((implementationType == null) && (implementationObject == null))
            {
                throw new ArgumentNullException("implementationType");
            }

            if (string.IsNullOrEmpty(bindingNames))
            {
                throw new ArgumentNullException("bindingNames");
            }

            // базовый сервис
            var curAddressName = addressName;
            ServiceHost host = null;
            WebServiceHost wHost = null;
            bool isWcfService = false;
            bool isServiceHost = true;
            // Any binding list that mentions "web" (case-insensitive) also gets a WebServiceHost.
            // Only a single name with no ';' skips the ordinary ServiceHost. For example,
            // "basicHttp;webHttp" creates both hosts, while "webHttp" creates only the web host
            // and leaves host null.
            if (bindingNames.ToLower().Contains("web"))
            {
                isWcfService = true;
                if (!bindingNames.Contains(";"))
                {
                    isServiceHost = false;
                }
            }

            try
            {
                // сделаем адрес
                string[] baseAdresses = ServiceUrl.Trim(new[] { ';' }).Split(new[] { ';' });
                var baseUrls = new Uri[baseAdresses.Length];
                var baseWebUrls = new Uri[baseAdresses.Length];
                for (int i = 0; i < baseAdresses.Length; i++)
                {
                    // добавляем хост, указанный в конфиге (ip-адрес будет заменён, если указан)
                    Uri url = new Uri(baseAdresses[i] + "\\" + curAddressName);
                    Uri webUrl = new Uri(baseAdresses[i] + "\\" + curAddressName + "Web");
                    // Only the host part is replaced; scheme, port and path from the configured
                    // address stay as they are.
                    if (!string.IsNullOrEmpty(realServerIp))
                    {
                        //заменяем Хост
                        url = new UriBuilder(url) { Host = realServerIp }.Uri;
                        webUrl = new UriBuilder(webUrl) { Host = realServerIp }.Uri;
                    }

                    baseUrls[i] = url;
                    baseWebUrls[i] = webUrl;
                }

                //нужно созадть host-json 
                if (implementationObject != null)
                {
                    if (isServiceHost)
                        host = new ServiceHost(implementationObject, baseUrls);
                    if (isWcfService)
                        wHost = new WebServiceHost(implementationObject, baseWebUrls);
                }
                else
                {
                    // создаём хост-сервис
                    if (isServiceHost)
                        host = new ServiceHost(implementationType, baseUrls);
                    if (isWcfService)
                        wHost = new WebServiceHost(implementationType, baseWebUrls);
                }
                // добавляем контракт
                string[] bindingNamesList = bindingNames.Split(new[] { ';' });
                // Behaviour groups pair with bindings by position, so bindings past the last group
                // get none. For example, bindings "a;b;c" with behaviours "x" give only "a" the
                // behaviour "x".
                string[] behaviorNList = behaviorName.Split(';');
                string publishedAddress = "";
                for (int i = 0; i < bindingNamesList.Length; i++)
                {
                    string bindingName = bindingNamesList[i];
                    string curBehaviorName = null;
                    if (i < behaviorNList.Length)
                    {
                        curBehaviorName = behaviorNList[i];
                    }

                    Binding binding = ResolveBinding(bindingName);
                    ServiceEndpoint endpoint = null;
                    bool curIsWeb = false;
                    //если выбран хост WCF и привязка веб, создаем WebServiceHost вместо сервице хоста
                    if (wHost != null && bindingName.ToLower().Contains("web"))
                    {
                        endpoint = wHost.AddServiceEndpoint(contractType, binding, (curAddressName + "Web"));
                        curIsWeb = true;
                    }
                    else
                    {
                        endpoint = host.AddServiceEndpoint(contractType, binding, curAddressName);
                        curIsWeb = false;
                    }

                    // The addresses of all endpoints are joined with "; " only for the log
                    // messages.
                    if (string.IsNullOrEmpty(publishedAddress))
                    {
                        publishedAddress = endpoint.Address.Uri.OriginalString;
                    }
                    else
                    {
                        publishedAddress = publishedAddress + "; " + endpoint.Address.Uri.OriginalString;
                    }

                    // добавляем поведение (некоторые поведения могут повторяться)
                    if (!string.IsNullOrEmpty(curBehaviorName))
                    {
                        List<string> names = new List<string>(curBehaviorName.Split(','));
                        foreach (var name in names)
                        {
                            IEnumerable<object> behaviors = ResolveEndpointBehavior(name);
                            foreach (var behavior in behaviors)
                            {
                                // Endpoint behaviours attach to this endpoint only. Service
                                // behaviours go to the host that owns the endpoint, and are
                                // skipped if one of the same type is already there, because
                                // Description.Behaviors is keyed by type and throws on a second
                                // instance of it.
                                if (behavior is IEndpointBehavior)
                                {
                                    endpoint.Behaviors.Add((IEndpointBehavior)behavior);
                                }
                                else
                                {
                                    if (behavior is IServiceBehavior)
                                    {
                                        bool behaviorFound = false;
                                        if ((wHost != null) && curIsWeb)
                                        {
                                            foreach (var checkBehavoir in wHost.Description.Behaviors)
                                            {
                                                if (Equals(behavior.GetType(), checkBehavoir.GetType()))
                                                {
                                                    behaviorFound = true;
                                                }
                                            }
                                            if (!behaviorFound)
                                                wHost.Description.Behaviors.Add((IServiceBehavior)behavior);
                                        }
                                        else
                                            if (host != null)
                                            {
                                                foreach (var checkBehavoir in host.Description.Behaviors)
                                                {
                                                    if (Equals(behavior.GetType(), checkBehavoir.GetType()))
                                                    {
                                                        behaviorFound = true;
                                                    }
                                                }
                                                if (!behaviorFound)
                                                    host.Description.Behaviors.Add((IServiceBehavior)behavior);
                                            }
                                    }
                                }
                            }
                        }
                    }
                    //привязки и поведение установлены

                    if (host != null)
                    {
                        // Add the service metadata support for the WCF-server
                        ServiceMetadataBehavior smd = host.Description.Behaviors.Find<ServiceMetadataBehavior>();
                        if (smd == null)
                        {
                            smd = new ServiceMetadataBehavior();
                            host.Description.Behaviors.Add(smd);
                        }
                        smd.HttpGetEnabled = true; //Enable metadata for this service
                    }

                    if (wHost != null)
                    {
                        // Add the service metadata support for the WCF-server
                        ServiceMetadataBehavior smd = wHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                        if (smd == null)
                        {
                            smd = new ServiceMetadataBehavior();
                            wHost.Description.Behaviors.Add(smd);
                        }
                        smd.HttpGetEnabled = true; //Enable metadata for this service
                    }
                }
                // включаем сервис
                if (host != null)
                {
                    //Установки максимального размера передаваемого запроса
                    foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
                    {
                        foreach (OperationDescription description in endpoint.Contract.Operations)
                        {
                            DataContractSerializerOperationBehavior dataContractBehavior =
                                description.Behaviors.Find<DataContractSerializerOperationBehavior>()
                                as DataContractSerializerOperationBehavior;
                            if (dataContractBehavior != null)
                            {
                                dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                            }
                        }
                    }

                    // The host is opened before it is registered, so a host that fails to open
                    // never enters the table. Hashtable.Add throws on a duplicate addressName
                    // after the host is already open, and the catch below then closes it.
                    host.Open();
                    lock (serviceHosts.SyncRoot)
                    {
                        serviceHosts.Add(addressName, host);
                    }

                    //Вывод инфо в журнал
                    log.Info(string.Format("WCF: '{0} : {1}' published on: {2}", curAddressName, contractType.Name, publishedAddress));

                }
                if (wHost != null)
                {
                    wHost.Open();
                    lock (webServiceHosts.SyncRoot)
                    {
                        // The web host is stored under addressName plus "Web"; CloseEndpoint looks
                        // it up with the same suffix.
                        webServiceHosts.Add((addressName + "Web"), wHost);
                    }

                    log.Info(string.Format("WCF: '{0} : {1}' published on: {2}", curAddressName, contractType.Name, publishedAddress));
                }
            }
            catch (Exception ex)
            {
                // ошибка, сбрасываем сервис
                string message = string.Format("Ошибка при публикации сервиса '{0}' по адресу '{1}'/'{2}'. {3}",
                    contractType.Name, ServiceUrl, curAddressName, ex.Message);
                // Any failure ends as a WCFException carrying the original exception, including a
                // null ServiceUrl, a bad address or a duplicate addressName. The ordinary host is
                // closed first so its port is released.
                log.Error(message);

                if (host != null)
                {
                    if (host.State == CommunicationState.Faulted)
                        host.Abort();
                    else
                        host.Close();
                    ((IDisposable)host).Dispose();
                }
                throw new WCFException(message, ex);
            }
        }

        /// <summary>
        /// Закрывает опубликованный сервис и закрывает порт.
        /// </summary>
        /// <param name="addressName"> Адрес, который нужно закрыть</param>
        public void CloseEndpoint(string addressName)
        {
            ServiceHost host = null;
            // The entry is taken out under the lock and closed outside it, so a slow close does
            // not block other publishing. An addressName that was never published is ignored for
            // both tables.
            lock (serviceHosts.SyncRoot)
            {
                if (serviceHosts.Contains(addressName))
                {
                    host = serviceHosts[addressName] as ServiceHost;
                    serviceHosts.Remove(addressName);
                }
            }

            // Если адрес был опубликован, закрываем его    
            if (host != null)
            {
                host.Close(TimeSpan.Zero);
                log.Info(string.Format("Отменена публикация сервиса данных по адресу '{0}'/{1}", ServiceUrl, addressName));
                if (host != null)
                {
                    ((IDisposable)host).Dispose();
                }
            }

            // то же самое для WEB-сервисов
            WebServiceHost webHost = null;
            lock (webServiceHosts.SyncRoot)
            {
                // The web host is looked up with the same "Web" suffix it was registered under
                // when published.
                if (webServiceHosts.Contains(addressName + "Web"))
                {
                    webHost = webServiceHosts[addressName + "Web"] as WebServiceHost;
                    webServiceHosts.Remove(addressName + "Web");
                }
            }

            // Если адрес был опубликован, закрываем его    
            if (webHost != null)
            {
                webHost.Close();
                log.Info(string.Format("Отменена публикация web сервиса данных по адресу '{0}'/{1}Web", ServiceUrl, addressName));
                if (webHost != null)
                {
                    ((IDisposable)webHost).Dispose();
                }
            }
        }

        /// <summary>
        /// Опубликовать ADO.NET сервис данных
        /// </summary>
        /// <param name="implementationType">Тип контекста данных, к которому предоставляется доступ. Должен быть наследовником от DataService</param>
        /// <param name="bindingNames">Наименования привязки (через разделитель ';').</param>
        /// <param name="behaviorName">Наименования поведения.</param>
        /// <param name="addressName">Внешний адрес сервиса данных</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void PublishDataServiceHost(Type implementationType, string bindingNames, string behaviorName, string addressName)
        {
            if (string.IsNullOrEmpty(bindingNames))
            {
                throw new ArgumentNullException("bindingNames");
            }

            // базовый сервис
            var curAddressName = addressName;
            DataServiceHost host = null;
            try
            {
                // сделаем адреса
                string[] baseAdresses = ServiceUrl.Trim(new[] { ';' }).Split(new[] { ';' });
                var baseUrls = new Uri[baseAdresses.Length];
                for (int i = 0; i < baseAdresses.Length; i++)
                {
                    // Addresses are built the same way as in PublishEndpoint, but with no web
                    // variant and no host replacement.
                    baseUrls[i] = new Uri(baseAdresses[i] + "\\" + curAddressName);
                }

                // создаём хост-сервис данных
                host = new DataServiceHost(implementationType, baseUrls);

                // включаем сервис
                host.Open();
                log.Info(string.Format("Опубликован сервис данных '{0}' по адресу '{1}'/{2}", implementationType.Name, ServiceUrl, curAddressName));
                // The data host is registered only after Open succeeds. A duplicate addressName
                // throws from Hashtable.Add, and the catch then closes the already opened host.
                lock (dataServiceHosts.SyncRoot)
                {
                    dataServiceHosts.Add(addressName, host);
                }
            }
            catch (Exception ex)
            {
                // ошибка, сбрасываем сервис
                string message = string.Format("Ошибка при публикации сервиса данных '{0}' по адресу '{1}'/'{2}'", implementationType.Name, ServiceUrl, curAddressName);
                log.Error(message);
                if (host != null)
                {
                    host.Close();
                    ((IDisposable)host).Dispose();
                }
                throw new WCFException(message, ex);
            }
        }

        /// <summary>
        /// Закрывает опубликованный сервис данных и закрывает порт.
        /// </summary>
        /// <param name="addressName"> Адрес, который нужно закрыть</param>
        ///<remarks>
        ///В основном требуется при выводе из эксплуатации
        /// </remarks>
        public void CloseDataServiceHost(string addressName)
        {
            DataServiceHost host = null;
            lock (dataServiceHosts.SyncRoot)
            {
                if (dataServiceHosts.Contains(addressName))
                {
                    host = dataServiceHosts[addressName] as DataServiceHost;
                    dataServiceHosts.Remove(addressName);
                }
            }

            // Если адрес был опубликован, закрываем его    
            if (host != null)
            {
                host.Close();
                log.Info(string.Format("Остановлен сервис данных '{0}' по адресу {1}", host.Description.Name, addressName));
                if (host != null)
                    ((IDisposable)host).Dispose();
            }
        }

        /// <summary>
        /// Конфигурация WCF-сервера.
        /// </summary>
        ///<remarks>
        ///Xml-файл конфигурации сохраняется во временной папке пользователя. Получить XML элемент конфигурации можно через обращение к 
        ///системному классу ConfigurationManager.
        ///</remarks>
        public XmlElement Configuration
        {
            // The getter always returns null; the settings can only be read back from the file.
            get { return null; }
            set
            {
                XmlTextWriter cfgWriter;
                try
                {
                    // Each assignment writes to a new, uniquely named .tmp file in the user temp
                    // folder, and Start reads the settings from that file.
                    string path = Path.GetTempPath();
                    string fileName = string.Format("{0}.tmp", Guid.NewGuid());
                    configFileName = Path.Combine(path, fileName);
                }
                catch (IOException)
                {
                    // On IOException, temporary files are purged through FileUtils and the name is
                    // built once more. A second failure becomes a TorsalinException.
                    FileUtils.deleteAllTmpFiles();
                    try
                    {
                        string path = Path.GetTempPath();
                        string fileName = string.Format("{0}.tmp", Guid.NewGuid());
                        configFileName = Path.Combine(path, fileName);
                    }
                    catch
                    {
                        throw new TorsalinException("Не удаётся создать временный файл.");
                    }
                }
                cfgWriter = null;
                try
                {
                    cfgWriter = new XmlTextWriter(configFileName, Encoding.ASCII);
                    // WriteContentTo writes the children of the element, not the element itself,
                    // so the value must hold the configuration root element as a child.
                    value.WriteContentTo(cfgWriter);
                }
                finally
                {
                    cfgWriter.Close();
                }
            }
        }

        /// <summary>
        /// Запуск WCF-сервера.
        /// </summary>
        public void Start()
        {
            // File.Exists returns false for a null path, so calling Start before any Configuration
            // assignment throws WCFException.
            if (File.Exists(configFileName))
            {
                Configuration cfg = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap
                                                                    {
                                                                        ExeConfigFilename = configFileName
                                                                    }, ConfigurationUserLevel.None);
                // Once the system.serviceModel group is loaded, IsWorking becomes true and the
                // binding and behaviour lookups are allowed.
                group = ServiceModelSectionGroup.GetSectionGroup(cfg);
            }
            else
            {
                throw new WCFException("Не найден файл конфигурации WCF.");
            }
        }

        /// <summary>
        /// Остановка WCF-сервера.
        /// </summary>
        public void Stop()
        {
            // Only the temporary file is removed; the loaded group stays, so bindings already
            // parsed remain resolvable. Errors other than a thread abort are ignored.
            if (File.Exists(configFileName))
            {
                try
                {
                    //Если файл не используется(сервер не был запущен), удаляем его 
                    File.Delete(configFileName);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Получение привязки службы по названию.
        /// </summary>
        /// <param name="name">Имя привязки.</param>
        /// <returns>Коллекция привязок службы.</returns>
        public Binding ResolveBinding(string name)
        {
            // проверяем подключение
            if (group == null)
            {
                throw new WCFException("Менеджер соединений не сконфигурирован.");
            }

            // получаем привязки
            BindingsSection section = group.Bindings;
            try
            {
                // Every binding section is scanned for a configured binding whose name equals name
                // exactly, case-sensitive. The first match wins, and no match returns null.
                foreach (BindingCollectionElement element in section.BindingCollections)
                {
                    for (int i = 0; i < element.ConfiguredBindings.Count; i++)
                    {
                        // проверяем имя
                        if ((element.ConfiguredBindings.Count > 0) && (element.ConfiguredBindings[i].Name == name))
                        {
                            // создаем
                            IBindingConfigurationElement elementConfig = element.ConfiguredBindings[i];
                            // The binding class is built with its parameterless constructor, named
                            // after the configuration entry, and then given the configured values.
                            Binding configBinding = (Binding)Activator.CreateInstance(element.BindingType);
                            configBinding.Name = elementConfig.Name;
                            elementConfig.ApplyConfiguration(configBinding);
                            return configBinding;
                        }
                    }
                }
            }
            catch (NotImplementedException)
            {
                // Если класс привязки не реализован, создаем без конфигурации
                BindingCollectionElement element = section[name];
                IBindingConfigurationElement elementConfig = element.ConfiguredBindings[0];
                Binding configBinding = (Binding)Activator.CreateInstance(element.BindingType);
                if (configBinding != null)
                {
                    configBinding.Name = elementConfig.Name;
                    elementConfig.ApplyConfiguration(configBinding);
                    return configBinding;

                }
                throw;
            }

            // не нашли ничего
            return null;
        }

        /// <summary>
        /// Получение поведения по указанному имени
        /// </summary>
        /// <param name="name">Имя поведения</param>
        /// <returns>Поведения с указанным именем</returns>
        public List<Object> ResolveEndpointBehavior(string name)
        {
            // проверяем подключение
            if (group == null)
            {
                throw new WCFException("Менеджер соединений не сконфигурирован.");
            }

            // получаем поведения элементов
            BehaviorsSection section = group.Behaviors;
            List<Object> result = new List<Object>();

            // Осуществляем поиск по конечным поведениям
            if (section.EndpointBehaviors.Count > 0)
                foreach (EndpointBehaviorElement behaviorElement in section.EndpointBehaviors)
                {
                    // The match is a case-sensitive prefix: "proto" selects
                    // "protoEndpointBehavior" and every other group whose name starts with
                    // "proto". An empty or whitespace name matches nothing and yields an empty
                    // list.
                    if (!string.IsNullOrWhiteSpace(behaviorElement.Name) && !string.IsNullOrWhiteSpace(name) && behaviorElement.Name.StartsWith(name))
                    {
                        // CreateBehavior is non-public on BehaviorExtensionElement, so it is
                        // called through reflection.
                        foreach (var extensionElement in behaviorElement)
                        {
                            //CreateBehavior - метод, скрытый в классе
                            object behavior = extensionElement.GetType().GetMethod("CreateBehavior",
                                                                                     BindingFlags.Instance |
                                                                                     BindingFlags.NonPublic).Invoke(extensionElement,
                                                                                                                  new object[] { });
                            if (behavior != null)
                            {
                                Type behaviorType = behavior.GetType();
                                // Endpoint groups contribute only IEndpointBehavior results and
                                // service groups only IServiceBehavior results, so callers can
                                // sort them by type.
                                if (typeof(IEndpointBehavior).IsAssignableFrom(behaviorType))
                                {
                                    result.Add((IEndpointBehavior)behavior);
                                }
                            }
                        }
                    }
                }

            // Осуществляем поиск по сервисым поведенияем
            if (section.ServiceBehaviors.Count > 0)
                foreach (ServiceBehaviorElement behaviorElement in section.ServiceBehaviors)
                {
                    if (!string.IsNullOrWhiteSpace(behaviorElement.Name) && !string.IsNullOrWhiteSpace(name) && behaviorElement.Name.StartsWith(name))
                    {
                        foreach (var extensionElement in behaviorElement)
                        {
                            // создаом экземпляр поведения
                            
                            //CreateBehavior - метод, скрытый в классе
                            object behavior = extensionElement.GetType().GetMethod("CreateBehavior",
                                                                                     BindingFlags.Instance |
                                                                                     BindingFlags.NonPublic).Invoke(extensionElement,
                                                                                                                  new object[] { });

                            if (behavior != null)
                            {
                                Type behaviorType = behavior.GetType();
                                if (typeof(IServiceBehavior).IsAssignableFrom(behaviorType))
                                {
                                    result.Add((IServiceBehavior)behavior);
                                }
                            }
                        }
                    }
                }
            // Endpoint behaviours come first in the list, followed by service behaviours.
            return result;
        }

        #endregion
    }
}
