/*
 * Finds plugin assemblies under a root folder, creates one instance of every type implementing
 * IPluginBase that fits the current client or server context, and keeps those instances in a
 * shared static list. The name-to-path table built during the scan is what the AppDomain assembly
 * and type resolve handlers use to load plugin dependencies later. Load mode and user settings for
 * each plugin are read from, and written back to, the all/Plugins section of the XML document
 * passed to InitPluginManager, with one Plugin element per plugin name. InitPluginManager must run
 * before the XML, binding and resolve methods, because it creates the tables and the document
 * reference they all use. Network setup and shutdown are handled through the shared NetCore
 * instance and the plugin manager form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using BaseForm=Common.Forms.BaseForm;
using System.Net;
using System.Linq;

using Interfaces.Plugin;

namespace Common.Plugin
{
    #region plugin
    public static class PluginManager
    {
        public static string xmlAtbName = "Name";
        public static string xmlAtbValue = "Value";
        public static string xmlAtbLoadMode = "LoadMode";
        public static string xmlSettings = "Settings";
        public static string xmlSetting = "Setting";
        public static string xmlPlugin = "Plugin";
 
        /// <summary>
        /// Плагины.
        /// Класс PluginBase является базовым (Предка) для модулей плагинов,
        /// необходимо наследоваться от данного класса в созданных модулях.
        /// </summary>
        private static ArrayList _pluginList = new ArrayList();
        public static ArrayList PluginArrayList
        {
            get { return _pluginList; }
        }

        public static bool IsNetCoreActive
        {
            get { return NetCore != null && NetCore.Active; }
        }

        public static string PluginRootPath
        {
            get { return _pluginPath; }
        }
        
        private static bool AllreadyTriedToSave = false;
        
        /// <summary>
        /// Cache for CurrentDomain_TypeResolve, mapping a type name to the assembly that defines
        /// it, or to null when no plugin assembly defines it.
        /// </summary>
        private static Hashtable AssemTypes = new Hashtable();

				private static string _pluginPath;
		    private static XmlDocument _xDoc;
        
        /// <summary>
        /// Таблица подключаемых сборок. Используего для объектов форм Plugin,
        /// необходимо для корректной подгрузки сборок с компонентами плагинов.
        /// </summary>
		    private static Hashtable AssemHT;
				private static Collection<BaseForm> _bindedBaseForms;

        public static PluginManager_frm _pluginManagerForm = null;

        public static Common.Net.NetCore NetCore = null;

        /// <summary>
        /// Контекст подключаемого модуля
        /// </summary>
        public static PluginContext _context;

        /// <summary>
        /// Создает и загружает объект плагина из *.ipl - файла.
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="IniXML"></param>
				public static void InitPluginManager(string Path, XmlDocument IniXML, PluginContext p_context)
        {
            List<Exception> exceptions = new List<Exception>();

            try
            {
                _context = p_context;
                _bindedBaseForms = new  Collection<BaseForm>();
                
                AssemHT = new Hashtable();

                // Both handlers read AssemHT, which is created just above so it exists before
                // either can fire.
                AppDomain.CurrentDomain.AssemblyResolve +=new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                AppDomain.CurrentDomain.TypeResolve += new ResolveEventHandler(CurrentDomain_TypeResolve);

                _xDoc = IniXML;

                // When the folder does not exist, no plugins are created, but the path is still
                // stored and the client form is still built below.
                DirectoryInfo Dir = new DirectoryInfo(Path);
                if (Dir.Exists)
                {
									// The scan covers the root folder, each direct subfolder, and
									// a subfolder named exactly "Files" inside each of those; for
									// example root\A\x.dll and root\A\Files\y.ipl are found, but
									// root\A\B\z.dll is not.
									ArrayList Dlls = new ArrayList();
									Dlls.AddRange(Dir.GetFiles("*.ipl"));
									Dlls.AddRange(Dir.GetFiles("*.dll"));
									// Сканирование всех подкаталогов
									DirectoryInfo[] cInfo = Dir.GetDirectories();
									foreach (DirectoryInfo DirInfo in cInfo)
									{
										Dlls.AddRange(DirInfo.GetFiles("*.ipl"));
										Dlls.AddRange(DirInfo.GetFiles("*.dll"));
										
										DirectoryInfo[] cInDirInfo = DirInfo.GetDirectories();
										foreach (DirectoryInfo CDirInfo in cInDirInfo)
										{
											if (CDirInfo.Name == "Files")
											{
												Dlls.AddRange(CDirInfo.GetFiles("*.ipl"));
												Dlls.AddRange(CDirInfo.GetFiles("*.dll"));
											}	
										}
									}
									// Обработка всех найденных файлов
									for (int cFile = Dlls.Count - 1; cFile >= 0; cFile--)
									{
										// Files are processed from the end of the list. On a
										// simple-name clash, the file met later in the scan is
										// registered and the earlier one is logged; for example,
										// with root\P.dll and root\A\P.dll, the subfolder copy
										// wins.
										FileInfo f = (FileInfo)Dlls[cFile];
										// Extension comparison is case-sensitive, so a file named
										// X.DLL returned by GetFiles is skipped here.
										if (f.Extension == ".ipl" || f.Extension == ".dll")
										{
												// The assembly is loaded before the clash check, so
												// a conflicting file is still loaded into the domain
												// but its types are never scanned.
												Assembly Asm = System.Reflection.Assembly.LoadFile(f.FullName);
												string asmFullName = Asm.FullName.Substring(0, Asm.FullName.IndexOf(',', 0));
												if (AssemHT.ContainsKey(asmFullName) == false)
												{	
													AssemHT.Add(asmFullName, f.FullName);
												}
												else
												{
													Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(PluginBase.Vacab.msgReflectionTypeLoadException + "Файл " + f.FullName + " конфликтует с файлом " + AssemHT[asmFullName] + "InitPluginManager");
													continue;
												}

                        // GetTypes throws ReflectionTypeLoadException if any type cannot load;
                        // it is logged and the types that did load are still scanned.
                        Type[] asmTypes;
                        try
                        {
                            asmTypes = Asm.GetTypes();
                        }
                        catch (ReflectionTypeLoadException rex)
                        {
                            Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(PluginBase.Vacab.msgReflectionTypeLoadException, rex);
                            asmTypes = rex.Types.Where(t => t != null).ToArray();
                        }
													foreach (Type oneType in asmTypes)
													{
														// Interfaces are matched by full name with case
														// ignored, not by type identity.
														if (oneType.GetInterface("Interfaces.Plugin.IPluginBase", true) != null)
														{
                              Type oneClone = null;
                              try
                              {

															// Server-only types are created only in the Server
															// context, client-only types only in the Client
															// context, and types implementing neither in either
															// context. A type implementing both is created in
															// whichever context applies.
															if (oneType.GetInterface("Interfaces.Plugin.IPluginServer", true) != null && p_context == PluginContext.Server)
																InitPlugin(oneType, ref oneClone, p_context, f.FullName);
															else if (oneType.GetInterface("Interfaces.Plugin.IPluginClient", true) != null && p_context == PluginContext.Client)
																InitPlugin(oneType, ref oneClone, p_context, f.FullName);
															else if (oneType.GetInterface("Interfaces.Plugin.IPluginClient", true) == null && oneType.GetInterface("Interfaces.Plugin.IPluginServer", true) == null)
																InitPlugin(oneType, ref oneClone, p_context, f.FullName);

                              }
                              catch (Exception cex)
                              {
                                // oneClone is set by InitPlugin only after the constructor
                                // succeeds, so the type name appears in this log only for failures
                                // after construction.
                                Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error("Ошибка при иницализации подключаемого модуля..." + (oneClone != null ? oneClone.ToString() : ""), cex);
                              }
														}
													}
										}
									}
                }
                // The root path is recorded only once the scan has finished without an exception
                // escaping to the outer catch.
                _pluginPath = Path;

								// The manager form exists only in the Client context;
								// ShowPluginManagerForm relies on it.
								if (p_context == PluginContext.Client)
								    _pluginManagerForm  = new PluginManager_frm();
				
								// WARNING! - В ЭТОМ МЕСТЕ ПРОИСХОДИТ ПОДПИСКА НА СОБЫТИЕ ЗАГРУЗКИ
								// ПРИЛОЖЕНИЯ. ФОРМА ПЛАГИНОВ ПОЯВИТСЯ ПЕРВОЙ.

                if (IniXML == null || IniXML.SelectSingleNode("all/Plugins") == null)
                {
                    // No Plugins section in the XML is treated as a first start, so the settings
                    // form is offered before the rest of the system loads.
                    Sets.GlobSet.SetSystemEvents.BeforeOnSystemLoaded += SetSystemEvents_BeforeOnSystemLoaded;
                }
            }
            catch (Exception ex)
            {
                // Only a ReflectionTypeLoadException that carries loader errors gets the type-load
                // message; every other failure is logged as a general initialization error.
                if (ex.GetType() == typeof(ReflectionTypeLoadException) && (ex as ReflectionTypeLoadException).LoaderExceptions.Length != 0)
                    Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(PluginBase.Vacab.msgReflectionTypeLoadException, ex);
                else
                    Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(PluginBase.Vacab.msgInitializePluginManager, ex);
            }
        }

				public static void InitPlugin(Type p_type, ref Type p_pluginType, PluginContext p_context, string p_fullFileName)
				{
					// p_type must have a public parameterless constructor and derive from
					// PluginBase, or this throws into the caller's per-type catch.
					PluginBase newPlCopy = (PluginBase)Activator.CreateInstance(p_type);

					p_pluginType = newPlCopy.GetType();
					// The instance joins the list before its settings are applied and before it
					// initializes, so if either of those steps throws, it remains in the list
					// uninitialized.
					_pluginList.Add(newPlCopy);
					// Applying the LoadMode from the XML before InitializePlugin lets the plugin
					// see its configured mode during initialization.
					FillPluginCommonSets(ref newPlCopy);
			    newPlCopy.SetPluginFullName(p_fullFileName);
					newPlCopy.InitializePlugin(p_context);
				}

        /// <summary>
        /// Запускает, автоматические плагины.
        /// </summary>
				public static void StartAutomaticPlugins()
				{
					// Only plugins configured as AutoStart that also finished initialization are
					// started; the rest wait for a manual start.
					foreach (PluginBase plugin in PluginArrayList)
						if (plugin != null)
							if (plugin.LoadMode == PluginLoadMode.AutoStart && plugin.IsInitialized)
							{
								plugin.Start();
							}
				}

				#region Начало

				/// <summary>
				/// Деинициализация менеджера подключаемых модулей.
				/// </summary>
				public static void DeinitPluginManager()
				{
						// Only the form and the network core are released here; plugin instances
						// are torn down separately by DestroyAllPlugins.
						if (_pluginManagerForm != null)
						{
							_pluginManagerForm.Dispose();
							_pluginManagerForm = null;
						}

						if (NetCore != null)
						{
							NetCore.Dispose();
							NetCore = null;
						}
				}
    
				/// <summary>
				/// Инициализация сетевой подсистемы менеджера подключаемых модулей.
				/// </summary>
				/// <param name="AsServer"></param>
				/// <param name="Port"></param>
				/// <param name="Host"></param>
				/// <returns></returns>
				public static bool InitNetCore(bool AsServer, int Port, string Host)
				{
						// An existing NetCore is reconfigured and restarted in place; a new one is
						// created only when none exists yet.
						try
						{
							Common.Net.NetCore nc = NetCore;

							if (nc == null)
							{
								// The new core is bound to the application's main form.
								nc = new Common.Net.NetCore(Sets.GlobSet.CMFC.TheForm);
							}

							if (AsServer == false)
							{
								// A client already connected to the same host and port is reported
								// as started without being restarted.
								if (nc.RemoteHost == Host && nc.RemotePort == Port && nc.Active == true)
									return true;
								
								nc.WorkingType = Common.Net.NetCoreWorkingTypeEnum.AsClient;
								nc.RemoteHost = Host;
								nc.RemotePort = Port;
							}
							else
							{
								// A server already running on the same host and port is left alone;
								// an inactive one with the same endpoint is started again.
								if (nc.LocalHost == Host && nc.LocalPort == Port && nc.Active == true)
									return true;
								
								nc.WorkingType = Common.Net.NetCoreWorkingTypeEnum.AsServer;
								nc.LocalPort = Port;
								nc.LocalHost = Host;
							}

							 // The core is stored even when Start returns false, so
							 // IsNetCoreActive then reflects its inactive state.
							 bool b = nc.Start();

							NetCore = nc;

							return b;
						}
						catch (Exception)
						{
							// Any exception drops the shared reference, so IsNetCoreActive reports
							// false afterwards.
							NetCore = null;
							return false;
						}
				}

				#endregion Начало

        /// <summary>
        /// Удаляет все созданные объекты плагинов.
        /// </summary>
        public static void DestroyAllPlugins()
        {
            // The first pass only gathers names for a single tab-separated log line; errors while
            // reading a name are ignored.
            StringBuilder plNames = new StringBuilder();
            foreach (PluginBase oneInst in PluginArrayList)
            {
                try
                {
                    if (oneInst != null && oneInst.PluginInformation != null && !String.IsNullOrEmpty(oneInst.PluginInformation.Name))
                        plNames.Append(String.Format("{0}\t", oneInst.PluginInformation.Name));
                }
                catch (Exception)
                {
                }
            }
            
            Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Info("{0} {1}", Vacab._log_DestroyAllPlugins, plNames.ToString());
            // Each plugin is destroyed and then disposed, and a failure in one does not stop the
            // rest. The list itself keeps its entries.
            foreach(PluginBase oneInst in PluginArrayList)
                try
                {
                    if (oneInst != null)
                    {
                        oneInst.DestroyPlugin();
                        oneInst.Dispose();
                    }
                }
                catch (Exception)
                {
                    //Сбой при уничтожении, не информативный лог
                }
        }

        #region plXML

        /// <summary>
        /// Загружает настраиваемые пользователем переменные плагина.
        /// </summary>
        /// <param name="_plugin"></param>
        /// <returns></returns>

				public static Hashtable LoadPluginAdtSets(PluginBase _plugin)
				{
						// Each child of Plugins is expected to be an element with a Name
						// attribute; a child without one makes this comparison throw.
						if (_plugin != null && _xDoc != null)
						{
								XmlNode plugins = _xDoc.SelectSingleNode("all/Plugins");
								if (plugins != null)
								{
										foreach (XmlNode plNode in plugins.ChildNodes)
										{
												// The settings come from the first Plugin node whose
												// Name equals the plugin's info name, and from the
												// first Settings child of that node.
												if (plNode.Attributes[xmlAtbName].Value == _plugin.GetPluginInfo().Name)
												{
														foreach (XmlNode plChild in plNode.ChildNodes)
														{
																if (plChild.Name == xmlSettings)
																{
																		Hashtable setHash = new Hashtable();

																		foreach (XmlNode setNode in plChild.ChildNodes)
																		{
																				string setName = setNode.Attributes[xmlAtbName].Value.ToString();
																				string setValue = setNode.Attributes[xmlAtbValue].Value.ToString();

                                                // Values are stored as strings; a repeated setting
                                                // name in one Settings section throws instead of
                                                // overwriting.
                                                if (!setHash.Contains(setName))
                                                    setHash[setName] = setValue;
                                                else
                                                    throw new Exception("Ошибка! Дублирование имен настраиваемых параметров - невозможно!");
																		}
                                    // A matching Plugin node without a Settings child does not
                                    // return here, so the search moves on to later nodes and may
                                    // end with an empty table.
                                    return setHash;
																}
														}
												}
										}
								}
								else 
								{
										// When the section is missing, an empty Plugins element is
										// added under each top-level node named "all" in any
										// letter case, and an empty table is returned.
										XmlNode xPlugins = _xDoc.CreateElement("Plugins");
										foreach (XmlNode xNode in _xDoc.ChildNodes)
										{
												if (xNode.Name.ToLower() == "all")
														xNode.AppendChild(xPlugins);
										}

								}
						}
						return new Hashtable();
				}

        /// <summary>
        /// Заполняет поля "Общих настриваемых параметров" плагина
        /// И возможно другие поля которые необходимо зарегистрировать на форме
        /// </summary>
        /// <param name="_plugin"></param>
        /// <returns></returns>
				public static void FillPluginCommonSets(ref PluginBase _plugin)
				{
						// Every Plugin node with a matching name is applied in turn, so the last
						// one wins; a missing or unknown LoadMode value makes Enum.Parse throw.
						if (_plugin != null && _xDoc != null)
						{
								XmlNode plugins = _xDoc.SelectSingleNode("all/Plugins");
								if (plugins != null)
								{
										foreach (XmlNode plNode in plugins.ChildNodes)
										{
												if (plNode.Attributes[xmlAtbName].Value == _plugin.GetPluginInfo().Name)
												{
														_plugin.LoadMode = (PluginLoadMode)Enum.Parse(typeof(PluginLoadMode), plNode.Attributes[xmlAtbLoadMode].Value);
												}
										}
								}
						}
				}
        

        /// <summary>
        /// Сохранение информации о плагине в Xml Конфиги
        /// </summary>
        /// <param name="_plugin"></param>
				public static void SavePluginToXml(PluginBase _plugin)
				{
						if (_xDoc != null && _plugin != null)
						{
								// Settings are refreshed from the plugin before the node is
								// rebuilt, so the saved values are current ones.
								_plugin.UpdateSettingsHashTable();
								XmlNode plugins = _xDoc.SelectSingleNode("all/Plugins");
								if (plugins != null)
								{
										for (int i = 0; i < plugins.ChildNodes.Count; i++)
										{
												XmlNode plNode = plugins.ChildNodes[i];
												if (plNode.Attributes[xmlAtbName].Value == _plugin.GetPluginInfo().Name)
												{
														// Only the first node with the plugin's name is
														// replaced; with no match, a new node is appended
														// after the loop.
														plugins.ReplaceChild(GetPluginNode(_plugin), plNode);
														return;
												}
										}
								}
								else
								{
										XmlNode xmlPlugins = _xDoc.CreateElement("Plugins");
										xmlPlugins.AppendChild(GetPluginNode(_plugin));
										// Throws if the document has no "all" root element.
										_xDoc.SelectSingleNode("all").AppendChild(xmlPlugins);
										return;
								}
								plugins.AppendChild(GetPluginNode(_plugin));
						}
				}

        /// <summary>
        /// Сохранение настраиваемых пользователем переменных плагина.
        /// </summary>
        /// <param name="_setsHT"></param>
				private static XmlNode GetSettingsSectionNode(Hashtable _setsHT)
				{
						// Requires _xDoc to be set. Keys must be strings, or the cast below
						// throws; a null value gives an empty Value attribute.
						XmlNode xmlSettingsSection = _xDoc.CreateElement(xmlSettings);
					
						if (_setsHT != null)
						{
								foreach (DictionaryEntry setEntry in _setsHT)
								{
										XmlNode xmlSettingSect = _xDoc.CreateElement(xmlSetting);

										XmlAttribute setAtbName = _xDoc.CreateAttribute(xmlAtbName);
										setAtbName.Value = (string)setEntry.Key;
										xmlSettingSect.Attributes.Append(setAtbName);

										XmlAttribute setAtbValue = _xDoc.CreateAttribute(xmlAtbValue);
										if (setEntry.Value != null)
												setAtbValue.Value = setEntry.Value.ToString();
										xmlSettingSect.Attributes.Append(setAtbValue);

										xmlSettingsSection.AppendChild(xmlSettingSect);
								}
						}
						return xmlSettingsSection;
				}

				/// <summary>
				/// Возвращает узел плагина в XML файле.
				/// </summary>
				/// <param name="_plugin">Экземпляр плагина</param>
				/// <returns></returns>
				private static XmlNode GetPluginNode(PluginBase _plugin)
				{
						// Returns null for a null plugin; otherwise the node carries Name and
						// LoadMode, plus a Settings child when the plugin has a settings table.
						XmlNode xmlPluginSect = null;
						if (_plugin != null)
						{
								IPluginBaseInfo plInfo = _plugin.GetPluginInfo();
								xmlPluginSect = _xDoc.CreateElement(xmlPlugin);
								XmlAttribute atbName = _xDoc.CreateAttribute(xmlAtbName);
								atbName.Value = plInfo.Name;
								xmlPluginSect.Attributes.Append(atbName);

								XmlAttribute atbLoadMode = _xDoc.CreateAttribute(xmlAtbLoadMode);
								atbLoadMode.Value = _plugin.LoadMode.ToString();
								xmlPluginSect.Attributes.Append(atbLoadMode);

								//Установка - Пользовательская
								if (_plugin.GetSettingsHashTable() != null)
								{
										xmlPluginSect.AppendChild(GetSettingsSectionNode(_plugin.GetSettingsHashTable()));
								}
						}
						return xmlPluginSect;
				}
				#endregion plXML

				/// <summary>
				/// Открывает окно с настройками активных плагинов.
				/// </summary>
				public static PluginManager_frm ShowPluginManagerForm(Form p_ownerFrm, string p_InfoTipText)
				{
						// Works only in the Client context, where the form was created. The dialog
						// is shown modally only when it is not already visible, and the same form
						// is returned either way.
						_pluginManagerForm.TipText = p_InfoTipText;

						if (!_pluginManagerForm.Visible)
								_pluginManagerForm.ShowDialog(p_ownerFrm);
						return _pluginManagerForm;
				}
				
				/// <summary>
				/// Открывает окно с настройками NetCore
				/// </summary>
				/// <param name="p_parentForm"></param>
				public static void ShowPluginManagerFormNetCore(Form p_parentForm)
				{
						PluginManager_frm.ShowNetCoreSettingsPopup(p_parentForm, null);
				}

				/// <summary>
				/// Обновляет интерфейс.
				/// </summary>
				public static void UpdatePluginManagerForm()
				{
						// This is skipped quietly when the form was never created or has been
						// disposed.
						if (_pluginManagerForm != null && !_pluginManagerForm.IsDisposed)
								_pluginManagerForm.UpdatePluginList();
				}

				/// <summary>
				/// Привязка/Отвязка плагинов к форме приложения.
				/// </summary>
				/// <param name="p_bindableForm"></param>
				public static void DoPluginBindableForm(BaseForm p_bindableForm, bool p_reg)
				{
						// Requires InitPluginManager to have created _bindedBaseForms. The form is
						// attached to, or detached from, every initialized plugin and kept in the
						// bound set only while it is registered.
						if (p_bindableForm != null && p_bindableForm.GetType().GetInterface("Interfaces.Plugin.IPluginBindable", true) != null)
						{
								if (!_bindedBaseForms.Contains(p_bindableForm))
										_bindedBaseForms.Add(p_bindableForm);

								foreach (object oneObj in _pluginList)
								{
										try
										{
												if (((PluginBase)oneObj).IsInitialized == true)
												{
														if (p_reg == true)
																((IPluginBindable)p_bindableForm).AttachPlugin(oneObj);
														else
																((IPluginBindable)p_bindableForm).DetachPlugin(oneObj);
												}
										}
										catch (Exception ex)
										{
												// A FileNotFoundException, such as a plugin
												// dependency that cannot be found, skips that
												// plugin; any other exception is rethrown and stops
												// the loop.
												if (ex.GetType() != typeof(System.IO.FileNotFoundException))
														throw ex;
										}
								}

								if (p_reg == false)
										_bindedBaseForms.Remove(p_bindableForm);
						}
				}

				/// <summary>
				/// Обновляет привязку (для всех форм реализующих интерфейс IPluginBindable) к плагину.
				/// </summary>
				/// <param name="p_plugin"></param>
				public static void UpdatePluginBindableForms(PluginBase p_plugin)
				{
						// Unlike DoPluginBindableForm, this attaches the plugin to every bound
						// form without checking whether it is initialized.
						if (_bindedBaseForms != null)
								foreach (BaseForm form in _bindedBaseForms)
								{
										(form as IPluginBindable).AttachPlugin(p_plugin);
								}
				}

        /// <summary>
        /// Обновляет привязку
        /// </summary>
        /// <param name="p_plugin"></param>
				public static void UnregPlugin(PluginBase p_plugin)
				{
				}

        /// <summary>
        /// Возвращает плагин по типу.
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
				public static PluginBase GetPluginByType(Type _type)
				{
						// Matches the exact runtime type only, so asking for a base type finds
						// nothing; the first match in list order is returned.
						if (_type != null)
						{
								foreach (PluginBase one in _pluginList)
								{
										if (one.GetType() != null && one.GetType() == _type)
												return one;
								}
						}
						return null;
				}

        /// <summary>
        /// Преобразование доменного имени к IP-адресу.
        /// </summary>
        /// <param name="p_hostName">Доменное имя</param>
        /// <returns></returns>
				public static string HostToIPAddress(string p_hostName)
				{
						// The pattern matches a dotted quad with each part from 0 to 255. It is
						// not anchored, so any text containing such a quad is returned unchanged.
						Regex regIPPattern = new Regex(@"\b(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b");

						if (regIPPattern.IsMatch(p_hostName) == false)
						{
								if (p_hostName != "localhost")
								{
										IPAddress[] addresslist = Dns.GetHostAddresses(p_hostName);
										if (addresslist != null && addresslist.Length != 0)
										{
												p_hostName = addresslist[0].ToString();
										}
								}
								else
										p_hostName = "127.0.0.1";
						}
						return p_hostName;
				}

        /// <summary>
        /// Загрузка типов и сборок по необходимости.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
					// The simple name is taken before the first comma, the same key
					// InitPluginManager stores; a name without a comma is used whole.
					int commaIndex = args.Name.IndexOf(",");
					string reqAssemName = commaIndex >= 0 ? args.Name.Substring(0, commaIndex) : args.Name;
					if (!String.IsNullOrEmpty(reqAssemName))
					{
							if (AssemHT.Contains(reqAssemName))
									{
											string filePath = (string)AssemHT[reqAssemName];
											if (!String.IsNullOrEmpty(filePath))
											{
												FileInfo fI = new FileInfo(filePath);
												if (fI.Exists)
														return Assembly.LoadFrom(filePath);
											}
									}
					}
					// Returning null leaves the request to other handlers or to the runtime's
					// normal failure.
					return null;
        }

        /// <summary>
        /// Поиск и загрузка сборки в TYPES ссылке.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
		private static Assembly CurrentDomain_TypeResolve(object sender, ResolveEventArgs args)
		{
				// Misses are cached as null too, so a second request for an unknown type returns
				// at once without reloading any assembly.
				if (AssemTypes.ContainsKey(args.Name))
						return AssemTypes[args.Name] as Assembly;
			
				foreach (DictionaryEntry oneAssemHT in AssemHT)
				{
						try
						{
								// Each recorded plugin file is tried in turn, and load errors are
								// ignored so the search can go on.
								Assembly tmpAss = Assembly.LoadFrom(oneAssemHT.Value.ToString());
								if (tmpAss.GetType(args.Name, false) != null)
								{
										AssemTypes[args.Name] = tmpAss;
										return tmpAss;
								}
						}
						catch { }
				}
				AssemTypes[args.Name] = null;
				return null;
		}
	
		/// <summary>
		/// On first start, a logged-in non-administrator only sees a message; otherwise, including
		/// when no user or main form context exists, the plugin settings form opens.
		/// </summary>
		private static void SetSystemEvents_BeforeOnSystemLoaded()
		{
		    if (PluginArrayList != null && PluginArrayList.Count > 0)
				{
		        if (Sets.GlobSet.CMFC != null && Sets.GlobSet.CMFC.CurrentUser != null && Sets.GlobSet.CMFC.CurrentUser.UserState != Interfaces.ObleNixUserType.Administrator)
		        {
		            Common.MsgBox.MsgBox.Show(Sets.GlobSet.CMFC.TheForm, Vacab.firstStartAdminRightsRequired);
		            return;
		        }

		        ShowPluginManagerForm(Sets.GlobSet.CMFC.TheForm, Vacab.firsStartSetSystemSettings);
			}
		}
    	/// <summary>
    	/// User-facing and log texts for this class, separate from PluginBase.Vacab.
    	/// </summary>
    	private static class Vacab
    	{
            public static string _log_DestroyAllPlugins = "Команда деинициализации всех подключаемы модулей";
						public static string firsStartSetSystemSettings = "При первом запуске необходимо настроить сервер сопряжения и подключаемые модули";
            public static string firstStartAdminRightsRequired = "При первом запуске приложения Вам необходио авторизоваться под учетной записью администратора";
    	}
}
    #endregion
}
