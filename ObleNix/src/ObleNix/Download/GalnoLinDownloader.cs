/*
 * Copies reference data for a chosen year, and for some tables a chosen region, from a remote
 * service into a local database. The constructor builds one Torsalin Downloader. It gets a local
 * provider whose connection string comes from the ini file, and a remote provider whose address
 * parts come from application settings and the ini file. GetTer and DownloadData each run on a
 * background task. For each entity they register a remote query, a local predicate with the same
 * condition, a mapping to the Data.SellaBex.Model type, a key match and a key copy, then call
 * Download. Any failure is wrapped in TorsalinException, and Dispose releases the shared
 * downloader.
 */
using System;
using System.Data.Objects;
using System.Linq;
using System.Threading.Tasks;
using Data.GalnoLin.Model.Old;
using DataBaseSQLite;
using Torsalin.Download;
using Torsalin.Exceptions;

namespace ObleNix.Download
{
	/// <summary>
	/// Загрузка данных из удаленной базы в локальную через провайдер GalnoLin
	/// </summary>
	public class GalnoLinDownloader : IDisposable
	{
		/// <summary>
		/// Объект сервисов и параметров для удаленного соединения
		/// </summary>
		private Torsalin.Download.Downloader downloader;

		/// <summary>
		/// Логин по умолчанию для удаленной базы (используется пользователь с минимальными правами в удаленной связи)
		/// </summary>
		const string RemoteIasLogin = "IAS";

		/// <summary>
		/// Пароль по умолчанию для удаленной базы (используется пользователь с минимальными правами в удаленной связи)
		/// </summary>
		const string RemoteIasPassword = "<remote-password>";

		/// <summary>
		/// Конструктор для загрузчика из <see cref="GalnoLin"/>
		/// </summary>
		/// <param name="notifyAction">Метод для уведомления во время закачки</param>
		public GalnoLinDownloader(Action<int?, string> notifyAction = null)
		{
			// The remote endpoint pieces (IP, port and the three WCF addresses) come from
			// application settings, while the local connection and the inside IAS IP come from the
			// ini file read below.
			string RemoteIpAddress = Properties.Settings.Default.RemoteIpAddress;
			string RemotePort = Properties.Settings.Default.RemotePort;
			string RemoteWcfAddress = Properties.Settings.Default.RemoteWcfAddress;
			string RemoteAuthWcfAddress = Properties.Settings.Default.RemoteAuthWcfAddress;
			string RemoteClientContextWcfAddress = Properties.Settings.Default.RemoteClientContextWcfAddress;
			// notifyAction may be null and is handed straight to the Downloader; this single
			// instance is then shared by GetTer, DownloadData and Dispose.
			downloader = new Torsalin.Download.Downloader(notifyAction);

			// All local connection values and the inside IAS IP are read from the "app" section of
			// the file opened here.
			Sets.XMLIniFile ini = new Sets.XMLIniFile("ini");
			// Data source, catalog, timeout, login, password and the uselp flag each come from a
			// separate ConStr subkey; the third argument is passed as null.
			string LocConnStr = DataBaseSQLite.VDB.GetConnString(
				ini.readString("app", "ConStr", "DataSource"),
				ini.readString("app", "ConStr", "InitialCatalog"),
				null,
				ini.readInteger("app", "ConStr", "TimeOut", 5),
				ini.readString("app", "ConStr", "login"),
				ini.readString("app", "ConStr", "pass"),
				ini.readInteger("app", "ConStr", "uselp", 1));

			// The local provider only receives the connection string built above.
			downloader.LocalDataProvider = new LocalDbContextProvider() { ConnectionString = LocConnStr };
			// The IasInside IP goes in as the second argument next to the settings IP; the login
			// and password are the class constants, not values from settings or the ini file.
			string ias = ini.readString("app", "IasInside", "Ip");
			downloader.RemoteDataProvider
				= new RemoteIasDataAccessProvider(RemoteIpAddress, ias, RemotePort, RemoteWcfAddress,
					RemoteIasLogin, RemoteIasPassword, RemoteAuthWcfAddress, RemoteClientContextWcfAddress);
		}

		/// <summary>
		/// Получить структуру территориального деления России
		/// </summary>
		/// <param name="year">Год, по которому нужно получить структуру</param>
		/// <returns></returns>
		public Task GetTer(int year)
		{
			// Running the body through StartNew returns at once; an exception thrown inside faults
			// the returned Task rather than reaching the caller directly, so it shows up on await,
			// or wrapped in AggregateException on Wait.
			return Task.Factory.StartNew(() =>
			{
				try
				{
					// The remote query and the local predicate use the same condition, so for year
					// 2015 only Okrug rows with year 2015 are read on both sides; rows are matched
					// by id and the local id is copied onto the new object.
					downloader.Register<Okrug, Data.SellaBex.Model.Okrug>(
							q => q.Where(x => x.year == year),
							x => x.year == year,
							rem => new Data.SellaBex.Model.Okrug()
							{
								id = rem.id,
								year = rem.year,
								cod = rem.cod,
								act = rem.act,
								nSort = rem.nSort,
								name = rem.name,
								sokr = rem.sokr
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Округ");
					// Ter rows for every region of the year are loaded; id_alo is always written
					// as null here, so none of these rows keeps an ALO link.
					downloader.Register<Ter, Data.SellaBex.Model.Ter>(
							q => q.Where(x => x.year == year),
							x => x.year == year,
							rem => new Data.SellaBex.Model.Ter()
							{
								id = rem.id,
								id_alo = null,
								id_okrug = rem.id_okrug,
								year = rem.year,
								cod = rem.cod,
								act = rem.act,
								nPl = rem.nPl,
								name = rem.name,
								PlAviaZone = rem.PlAviaZone
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Субъект");
					// Download is called only after both registrations are made.
					downloader.Download();
				}
				catch (Exception ex)
				{
					// The original exception is kept as the inner exception under a fixed message.
					throw new TorsalinException("Ошибка загрузки субъектов", ex);
				}
			});
		}

		/// <summary>
		/// Загрузка данных из Danger Of Fire
		/// </summary>
		/// <param name="year">Год</param>
		/// <param name="regionId">Идентификатор субъекта</param>
		/// <returns></returns>
		public Task DownloadData(int year, string regionId)
		{
			return Task.Factory.StartNew(() =>
			{
				try
				{
					// ALO rows are narrowed by both year and regionId, so only the chosen region's
					// rows are read remotely and compared locally.
					downloader.Register<ALO, Data.SellaBex.Model.ALO>(
							q => q.Where(x => x.year == year && x.id_ter == regionId),
							x => x.year == year && x.id_ter == regionId,
							rem => new Data.SellaBex.Model.ALO()
							{
								id = rem.id,
								cod = rem.cod,
								name = rem.name,
								sokr = rem.sokr,
								id_ter = rem.id_ter,
								year = rem.year,
								loc = rem.loc,
								poas = rem.poas,
								act = rem.act
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Авиаотделение");
					// Only the chosen region's row is asked for; its ALO link is kept only when the
					// ALO is loaded and lies in the same region. The local filter has no ALO condition,
					// so it covers every local row for that year and region.
					downloader.Register<Ter, Data.SellaBex.Model.Ter>(
							q => q.Include("ALO").Where(x => x.year == year && x.id == regionId),
							x => x.year == year && x.id == regionId,
							rem => new Data.SellaBex.Model.Ter()
							{
								id = rem.id,
								id_alo = (rem.ALO != null && rem.ALO.id_ter == regionId) ? rem.id_alo : null,
								id_okrug = rem.id_okrug,
								year = rem.year,
								cod = rem.cod,
								act = rem.act,
								nPl = rem.nPl,
								name = rem.name,
								PlAviaZone = rem.PlAviaZone
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Субъект");
					// Forestry rows use the same year and id_ter condition as ALO.
					downloader.Register<Lesnichestva, Data.SellaBex.Model.Lesnichestva>(
							q => q.Where(x => x.year == year && x.id_ter == regionId),
							x => x.year == year && x.id_ter == regionId,
							rem => new Data.SellaBex.Model.Lesnichestva()
							{
								id = rem.id,
								name = rem.name,
								id_ter = rem.id_ter,
								kod_OIV = rem.kod_OIV,
								kod_LV = rem.kod_LV,
								kod_LV_unikalniy = rem.kod_LV_unikalniy,
								year = rem.year
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Лесничества");
					// The position category tables filter on Year only, so the whole year's
					// catalogue is loaded whatever region is chosen.
					downloader.Register<KatDolg, Data.SellaBex.Model.KatDolg>(
							q => q.Where(x => x.Year == year),
							x => x.Year == year,
							rem => new Data.SellaBex.Model.KatDolg()
							{
								id = rem.id,
								cName = rem.cName,
								cod = rem.cod,
								Sokr = rem.Sokr,
								Year = rem.Year
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Категории должностей");
					downloader.Register<KatDolgTable1, Data.SellaBex.Model.KatDolgTable1>(
							q => q.Where(x => x.Year == year),
							x => x.Year == year,
							rem => new Data.SellaBex.Model.KatDolgTable1()
							{
								id = rem.id,
								name = rem.name,
								cod = rem.cod,
								Year = rem.Year
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Категории должностей 1");
					downloader.Register<KatDolgTable2, Data.SellaBex.Model.KatDolgTable2>(
							q => q.Where(x => x.Year == year),
							x => x.Year == year,
							rem => new Data.SellaBex.Model.KatDolgTable2()
							{
								id = rem.id,
								id_KatDolg = rem.id_KatDolg,
								name = rem.name,
								cod = rem.cod,
								Year = rem.Year
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Категории должностей 2");
					// Dolg has no filter on either side: q => q and x => true select every row,
					// whatever the year and region.
					downloader.Register<Dolg, Data.SellaBex.Model.Dolg>(
							q => q,
							x => true,
							rem => new Data.SellaBex.Model.Dolg()
							{
								id = rem.id,
								cName = rem.cName,
								id_katdolg = rem.id_katdolg,
								nDolgOrSpec =rem.nDolgOrSpec,
								cod1c = rem.cod1c,
								id_KatDolgTable1 = rem.id_KatDolgTable1,
								id_KatDolgTable2 = rem.id_KatDolgTable2,
								cod = rem.cod
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Должности");
					// ParachuteProp is matched and keyed on ParachutePropId instead of id;
					// District and Marka below likewise use their own key properties.
					downloader.Register<ParachuteProp, Data.SellaBex.Model.ParachuteProp>(
							q => q.Where(x => x.Year == year),
							x => x.Year == year,
							rem => new Data.SellaBex.Model.ParachuteProp()
							{
								ParachutePropId = rem.ParachutePropId,
								Name = rem.Name,
								Code = rem.Code,
								IsActive = rem.IsActive,
								Year = rem.Year
							},
							(x, y) => x.ParachutePropId == y.ParachutePropId,
							(newObj, locObj) => newObj.ParachutePropId = locObj.ParachutePropId,
							"Парашютисты");
					// Prinad, Prich and Zona below filter on lower-case year only, with no region
					// condition.
					downloader.Register<Prinad, Data.SellaBex.Model.Prinad>(
							q => q.Where(x => x.year == year),
							x => x.year == year,
							rem => new Data.SellaBex.Model.Prinad()
							{
								id = rem.id,
								name = rem.name,
								name_god = rem.name_god,
								cod = rem.cod,
								year = rem.year,
								act = rem.act,
								sokr = rem.sokr
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Принадлежность земель");
					downloader.Register<Prich, Data.SellaBex.Model.Prich>(
							q => q.Where(x => x.year == year),
							x => x.year == year,
							rem => new Data.SellaBex.Model.Prich()
							{
								id = rem.id,
								name = rem.name,
								cod = rem.cod,
								year = rem.year,
								act = rem.act,
								sokr = rem.sokr
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Причины пожаров");
					downloader.Register<Zona, Data.SellaBex.Model.Zona>(
							q => q.Where(x => x.year == year),
							x => x.year == year,
							rem => new Data.SellaBex.Model.Zona()
							{
								id = rem.id,
								name = rem.name,
								cod = rem.cod,
								year = rem.year,
								act = rem.act,
								sokr = rem.sokr
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Зоны мониторинга");
					// Organizations are narrowed by both year and id_ter.
					downloader.Register<Org, Data.SellaBex.Model.Org>(
							q => q.Where(x => x.year == year && x.id_ter == regionId),
							x => x.year == year && x.id_ter == regionId,
							rem => new Data.SellaBex.Model.Org()
							{
								id = rem.id,
								name = rem.name,
								year = rem.year,
								email = rem.email,
								id_ter = rem.id_ter,
								id_prinad = rem.id_prinad,
								okpo = rem.okpo,
								fio = rem.fio,
								phone = rem.phone,
								fax = rem.fax,
								teletype = rem.teletype,
								prim = rem.prim
							},
							(x, y) => x.id == y.id,
							(newObj, locObj) => newObj.id = locObj.id,
							"Организации");
					// District takes the region from TerId and the year from Year.
					downloader.Register<District,Data.SellaBex.Model.District>(
							q => q.Where(x => x.Year == year && x.TerId == regionId),
							x => x.Year == year && x.TerId == regionId,
							rem => new Data.SellaBex.Model.District()
							{
								DistrictId = rem.DistrictId,
								Name = rem.Name,
								Year = rem.Year,
								Code = rem.Code,
								TerId = rem.TerId,
								IsActive = rem.IsActive
							},
							(x, y) => x.DistrictId == y.DistrictId,
							(newObj, locObj) => newObj.DistrictId = locObj.DistrictId,
							"Районы");
					// Aircraft marks are filtered by Year alone.
					downloader.Register<Marka, Data.SellaBex.Model.Marka>(
							q => q.Where(x => x.Year == year),
							x => x.Year == year,
							rem => new Data.SellaBex.Model.Marka()
							{
								MarkaId = rem.MarkaId,
								Name = rem.Name,
								Year = rem.Year,
								MarkaCode = rem.MarkaCode,
								AircraftKindId =rem.AircraftKindId,
								IsActive = rem.IsActive
							},
							(x, y) => x.MarkaId == y.MarkaId,
							(newObj, locObj) => newObj.MarkaId = locObj.MarkaId,
							"Марки ВС");
					// A single Download runs after all fifteen registrations.
					downloader.Download();
				}
				catch (Exception ex)
				{
					//Методы более высокого уровня будут отображать ошибки
					throw new TorsalinException("Ошибка загрузки данных", ex);
				}
			});
		}

		#region ICanDispose members

		/// <summary>
		/// Освобождение ресурсов
		/// </summary>
		public void Dispose()
		{
			// Passing true releases the downloader; SuppressFinalize then tells the garbage
			// collector that this object needs no finalization.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Флаг освобождения ресурсов
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// Освобождение ресурсов
		/// </summary>
		/// <param name="disposing">Освобождать ли ресурсы</param>
		protected virtual void Dispose(bool disposing)
		{
			// The disposed flag turns any call after the first into a no-op.
			if (!disposed)
			{
				if (disposing)
				{
					// The null check guards the downloader field before it is disposed.
					if (downloader != null)
					{
						downloader.Dispose();
					}
				}
				// The flag is set even when disposing is false, so later calls do nothing.
				disposed = true;
			}
		}

		#endregion
	}
}
