/*
 * Holds process-wide static settings: the working year, a subject code, a control department and a
 * division code (Prinad). The CurrentYear and Prinad setters mirror their values into
 * GlobSet.TheSystemIDs under fixed keys. The SettingsDataSource getter builds a settings source on
 * first use, binds three of these properties to it and loads values.
 */
using System;
using System.Drawing.Design;
using Common.Settings;

namespace Sets
{
    public class SystemSet
    {
        /// <summary>
		/// Источник данных настроек
		/// </summary>
		private static SettingsDataSource _SetsDS = null;
        /// <summary>
        /// The default is the calendar year at type initialization; the field initializer bypasses
        /// the property setter, so "ТекущийГод" is written to TheSystemIDs only when CurrentYear is
        /// assigned.
        /// </summary>
        private static int _CurrentYear = DateTime.Now.Year;
        private static string _SubjectCode = string.Empty;
        private static string _ControlDepartment = string.Empty;

        public static string ControlDepartment { get => _ControlDepartment; set => _ControlDepartment = value; }
        public static string SubjectCode { get => _SubjectCode; set => _SubjectCode = value; }
        /// <summary> The working year, which GetSetting[ТекущийГод] gives once it is set. </summary>
        public static int CurrentYear { get => _CurrentYear; set { _CurrentYear = value; GlobSet.TheSystemIDs["ТекущийГод"] = value.ToString(); } }
		/// <summary>
		/// Подразделение
		/// </summary>
        private static string sysPrinad;
        public static string Prinad
		{
			get{return sysPrinad;}
			set
			{
                // The same value goes under three keys, so each of them reads the division code.
                sysPrinad= value;
				GlobSet.TheSystemIDs["prinad"] = value;
                GlobSet.TheSystemIDs["main_id"] = value;
                GlobSet.TheSystemIDs["КодОтделения"] = value;
			}
		}
		/// <summary>
		/// Источник данных настроек 
		/// </summary>
		public static SettingsDataSource SettingsDataSource
		{
			get
			{
                // The first access creates, binds and loads the source; later accesses return that
                // same instance.
                if (_SetsDS == null)
                {
                    _SetsDS = new SettingsDataSource();
                    _SetsDS.RegSource("МФОАвиа", SetsValuesStoreTypeEnum.FilePropertys);

                    // The bindings are set before LoadValues runs, so all three properties are
                    // already bound when the load happens.
                    _SetsDS["МФОАвиа"].SetBindings("CurrentYear", typeof(SystemSet), null, "CurrentYear");
                    _SetsDS["МФОАвиа"].SetBindings("SubjectCode", typeof(SystemSet), null, "SubjectCode");
                    _SetsDS["МФОАвиа"].SetBindings("ControlDepartment", typeof(SystemSet), null, "ControlDepartment");
                    _SetsDS.LoadValues();
				}

				return _SetsDS;
			}
		}
        /// <summary>
        /// Устанавливает начальные значения некоторых параметров системы
        /// </summary>
		public static void InitInstance()
		{
            // Seeds the three division keys with empty strings, which the Prinad setter later
            // overwrites.
            GlobSet.TheSystemIDs.Add("prinad", "");
            GlobSet.TheSystemIDs.Add("main_id", "");
            GlobSet.TheSystemIDs.Add("КодОтделения", "");
        }
	}
}
