/*
 * Drives Excel, or the Office.ExcelObject type when no Excel ProgID is registered, through
 * late-bound InvokeMember calls to build report workbooks. It can open a listed template, attach
 * to a running Excel, create a workbook or wrap one, and then write cells, copy rows, format,
 * insert pictures, print and save. A successful constructor fills the references from the
 * application down to the current sheet, in that order. The cell members all act on the sheet held
 * in oWorksheet, which ActiveSheet swaps. Callers fill cells and then call Done to show the
 * workbook or save and close it; Dispose releases the references in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Torsalin.Exceptions;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Torsalin.ReferenceCollector;
using Torsalin.Interfaces.Logging;
using Torsalin.Common;
using System.Linq;

namespace Common
{
    /// <summary>
    /// One object holds one workbook session. State is kept per instance, except the running heads
    /// and the public static constants, which every instance shares. The template constructors and
    /// the parameterless constructor throw ExcelException when neither Excel nor Office.ExcelObject
    /// can be found. PrevEXL shows a message instead of throwing.
    /// </summary>
    public class EXL : IDisposable
    {
        #region Переменные
        /// <summary>
        /// Culture passed to many InvokeMember calls. It is set to en-US when a template is opened,
        /// a running Excel is attached or a workbook is created. EXL(object) leaves it null, so the
        /// calls then get no culture.
        /// </summary>
        private CultureInfo ci;
        // Объявляем переменные
        private object oExcel;
        /// <summary>
        /// oExcel, oWorkbooks, oWorkbook, oWorksheets and oWorksheet are filled in this order by
        /// the constructors and released in reverse order by Dispose. oWorksheet is the sheet that
        /// every cell, row and format method works on.
        /// </summary>
        private object oWorkbooks;
        private object oWorkbook;
        private object oWorksheets;
        private object oWorksheet;
        private object oGlobal;
        /// <summary>
        /// Value of Excel's Hinstance property, or of HinstancePtr when the first cannot be read.
        /// EXLInitialization and Done cast it to int and compare it with each excel process's main
        /// module base address to find this instance's window. It stays null for sessions built by
        /// EXL() or EXL(object).
        /// </summary>
        private object oHinstance;
        /// <summary>
        /// Set by Done once Excel is made visible; Dispose then leaves the workbook open for the
        /// user instead of closing it.
        /// </summary>
        private bool showed;
        /// <summary>
        /// Cached calculation mode. The CalculationType setter calls Excel only when a new value
        /// differs from this field.
        /// </summary>
        private ECalculationType _CalculationType;
        #endregion

        /// <summary>
        /// Used by Done to bring the Excel window it found to the front after showing it.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Releases the COM wrapper; the objects of the Excel stand-in are plain .NET objects and
        /// have none.
        /// </summary>
        private static void ReleaseComObject(object o)
        {
            // Every release in this class except the direct Marshal calls in the constructors'
            // retry paths goes through this check. Marshal.ReleaseComObject throws for an object
            // that is not a COM wrapper, so such objects are passed over here.
            if (Marshal.IsComObject(o))
                Marshal.ReleaseComObject(o);
        }

        [DllImport("User32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Gives PrevEXL a bind context, which it uses to reach the running object table and to
        /// read the display names of the monikers found there.
        /// </summary>
        [DllImport(@"ole32.dll")]
        public static extern int CreateBindCtx(int reserved, out System.Runtime.InteropServices.UCOMIBindCtx bctx);

        /// <summary>
        /// 1-based number of the sheet held in oWorksheet. It starts at 1 because every constructor
        /// takes Item(1) of Worksheets.
        /// </summary>
        int sysSheetNumber = 1;
        /// <summary>
        /// Number last given to AnyActiveSheet. It does not change oWorksheet or ActiveSheet.
        /// </summary>
        int sysAnySheetNumber = 1;
        /// <summary>
        /// True by default. When true, Done shows Excel and Dispose closes a workbook that Done
        /// never showed. When false, Done closes the workbook itself after saving.
        /// </summary>
        private bool _DoShow = true;
        /// <summary>
        /// File that Done saves a copy to; null or empty means no save. SaveIt replaces it with the
        /// name it actually wrote, which may carry an added index.
        /// </summary>
        private string _SaveToFile = string.Empty;
        /// <summary>
        /// Full paths of the templates that EXLInitialization accepts when its check is on. exName
        /// is compared with these strings exactly and case-sensitively, so a caller must build the
        /// path from Sets.GlobSet.TemplPath the same way. The array is built when the instance is
        /// created, from the TemplPath value at that moment. Passing needControlEngineVersion as
        /// false skips the check.
        /// </summary>
        readonly string[] oldReports = new[]
        {
            Sets.GlobSet.TemplPath + "(2020-07-29)СВОДКА о лесопожарной обстановке для руководства РЛХ.xlt",
            Sets.GlobSet.TemplPath + "13_avia.xlt",
            Sets.GlobSet.TemplPath + "14_avia.xlt",
            Sets.GlobSet.TemplPath + "15_avia.xlt",
            Sets.GlobSet.TemplPath + "15_avia_2016.xlt",
            Sets.GlobSet.TemplPath + "1_avia.xlt",
            Sets.GlobSet.TemplPath + "1_avia_2012.xlt",
            Sets.GlobSet.TemplPath + "1_avia_2018.xlt",
            Sets.GlobSet.TemplPath + "1_avia_2022.xlt",
            Sets.GlobSet.TemplPath + "1ЛО_Р1.xlt",
            Sets.GlobSet.TemplPath + "1ЛО_Р2.xlt",
            Sets.GlobSet.TemplPath + "1ЛО_Р3.xlt",
            Sets.GlobSet.TemplPath + "1ЛО_Р4.xlt",
            Sets.GlobSet.TemplPath + "24_1.xlt",
            Sets.GlobSet.TemplPath + "2LoFirePrevention.xlt",
            Sets.GlobSet.TemplPath + "2_1_avia.xlt",
            Sets.GlobSet.TemplPath + "2_2_avia.xlt",
            Sets.GlobSet.TemplPath + "2_Lo_Criminal.xlt",
            Sets.GlobSet.TemplPath + "2_Lo_FirePrevention.xlt",
            Sets.GlobSet.TemplPath + "2ЛО.xlt",
            Sets.GlobSet.TemplPath + "3lo.xlt",
            Sets.GlobSet.TemplPath + "3_avia.xlt",
            Sets.GlobSet.TemplPath + "3ЛО.xlt",
            Sets.GlobSet.TemplPath + "4_avia.xlt",
            Sets.GlobSet.TemplPath + "4_avia_LO.xlt",
            Sets.GlobSet.TemplPath + "5_2_avia.xlt",
            Sets.GlobSet.TemplPath + "5_avia.xlt",
            Sets.GlobSet.TemplPath + "5_avia_2016.xlt",
            Sets.GlobSet.TemplPath + "6_avia.xlt",
            Sets.GlobSet.TemplPath + "7.1.xlt",
            Sets.GlobSet.TemplPath + "7.10.xlt",
            Sets.GlobSet.TemplPath + "7.11.xlt",
            Sets.GlobSet.TemplPath + "7.12_1.xlt",
            Sets.GlobSet.TemplPath + "7.13_1.xlt",
            Sets.GlobSet.TemplPath + "7.13_2.xlt",
            Sets.GlobSet.TemplPath + "7.14_1.xlt",
            Sets.GlobSet.TemplPath + "7.14_1LoPart1.xlt",
            Sets.GlobSet.TemplPath + "7.14_2.xlt",
            Sets.GlobSet.TemplPath + "7.14_3.xlt",
            Sets.GlobSet.TemplPath + "7.14_4.xlt",
            Sets.GlobSet.TemplPath + "7.14_5.xlt",
            Sets.GlobSet.TemplPath + "7.15.xlt",
            Sets.GlobSet.TemplPath + "7.16.xlt",
            Sets.GlobSet.TemplPath + "7.17.xlt",
            Sets.GlobSet.TemplPath + "7.18.xlt",
            Sets.GlobSet.TemplPath + "7.19.xlt",
            Sets.GlobSet.TemplPath + "7.1_1.xlt",
            Sets.GlobSet.TemplPath + "7.1_2018.xlt",
            Sets.GlobSet.TemplPath + "7.1_ned.xlt",
            Sets.GlobSet.TemplPath + "7.2.xlt",
            Sets.GlobSet.TemplPath + "7.20.xlt",
            Sets.GlobSet.TemplPath + "7.21.xlt",
            Sets.GlobSet.TemplPath + "7.22.xlt",
            Sets.GlobSet.TemplPath + "7.22_1.xlt",
            Sets.GlobSet.TemplPath + "7.23.xlt",
            Sets.GlobSet.TemplPath + "7.24.xlt",
            Sets.GlobSet.TemplPath + "7.25.xlt",
            Sets.GlobSet.TemplPath + "7.26.xlt",
            Sets.GlobSet.TemplPath + "7.27.xlt",
            Sets.GlobSet.TemplPath + "7.28.xlt",
            Sets.GlobSet.TemplPath + "7.29.xlt",
            Sets.GlobSet.TemplPath + "7.3.xlt",
            Sets.GlobSet.TemplPath + "7.30.xlt",
            Sets.GlobSet.TemplPath + "7.31.xlt",
            Sets.GlobSet.TemplPath + "7.32.xlt",
            Sets.GlobSet.TemplPath + "7.33.xlt",
            Sets.GlobSet.TemplPath + "7.34.xlt",
            Sets.GlobSet.TemplPath + "7.35.xlt",
            Sets.GlobSet.TemplPath + "7.36.xlt",
            Sets.GlobSet.TemplPath + "7.37.xlt",
            Sets.GlobSet.TemplPath + "7.38.xlt",
            Sets.GlobSet.TemplPath + "7.39.xlt",
            Sets.GlobSet.TemplPath + "7.4.xlt",
            Sets.GlobSet.TemplPath + "7.40.xlt",
            Sets.GlobSet.TemplPath + "7.401.xlt",
            Sets.GlobSet.TemplPath + "7.41.xlt",
            Sets.GlobSet.TemplPath + "7.42.xlt",
            Sets.GlobSet.TemplPath + "7.43.xlt",
            Sets.GlobSet.TemplPath + "7.45.xlt",
            Sets.GlobSet.TemplPath + "7.46.xlt",
            Sets.GlobSet.TemplPath + "7.47.xlt",
            Sets.GlobSet.TemplPath + "7.48.xlt",
            Sets.GlobSet.TemplPath + "7.49.xlt",
            Sets.GlobSet.TemplPath + "7.5.xlt",
            Sets.GlobSet.TemplPath + "7.50.xlt",
            Sets.GlobSet.TemplPath + "7.51.xlt",
            Sets.GlobSet.TemplPath + "7.52.xlt",
            Sets.GlobSet.TemplPath + "7.53.xlt",
            Sets.GlobSet.TemplPath + "7.54.xlt",
            Sets.GlobSet.TemplPath + "7.55.xlt",
            Sets.GlobSet.TemplPath + "7.5_1.xlt",
            Sets.GlobSet.TemplPath + "7.5_1_2.xlt",
            Sets.GlobSet.TemplPath + "7.5_2.xlt",
            Sets.GlobSet.TemplPath + "7.7.xlt",
            Sets.GlobSet.TemplPath + "7.8.xlt",
            Sets.GlobSet.TemplPath + "7.9.xlt",
            Sets.GlobSet.TemplPath + "7_avia.xlt",
            Sets.GlobSet.TemplPath + "8_avia.xlt",
            Sets.GlobSet.TemplPath + "AccountingFireCorrectsReport.xlt",
            Sets.GlobSet.TemplPath + "AircraftWorkingInfo.xlt",
            Sets.GlobSet.TemplPath + "AviationWork.xlt",
            Sets.GlobSet.TemplPath + "CallAccounting.xlsx",
            Sets.GlobSet.TemplPath + "ExtendedAssessmentSituation.xlt",
            Sets.GlobSet.TemplPath + "ExtendedFireDangerSituationEstimation.xlt",
            Sets.GlobSet.TemplPath + "FireCard.xlt",
            Sets.GlobSet.TemplPath + "FireDangerSituationEstimation.xlt",
            Sets.GlobSet.TemplPath + "FireDangerSituationEstimation20200527.xlt",
            Sets.GlobSet.TemplPath + "FireDynamicAndLikvidReport.xlt",
            Sets.GlobSet.TemplPath + "FirefightingSummaryPlan.xlt",
            Sets.GlobSet.TemplPath + "FireReport.xlt",
            Sets.GlobSet.TemplPath + "FireSituationsRegime.xlt",
            Sets.GlobSet.TemplPath + "FiveYearsIndicatorsSituation.xlt",
            Sets.GlobSet.TemplPath + "ForcesAndResourcesExtinguishingFires.xlt",
            Sets.GlobSet.TemplPath + "ForestFireDynamicForPeriodReport.xlt",
            Sets.GlobSet.TemplPath + "ForestProtectionInfo.xlt",
            Sets.GlobSet.TemplPath + "ForMinisterReport.xlt",
            Sets.GlobSet.TemplPath + "FrequencyRatesOfAviapatrol.xlt",
            Sets.GlobSet.TemplPath + "GovernmentTaskReport.xlt",
            Sets.GlobSet.TemplPath + "Indicators7Oip.xlt",
            Sets.GlobSet.TemplPath + "InfoAboutFiresClosedByCommissionOnEmergencySituations.xlt",
            Sets.GlobSet.TemplPath + "InformationFireSituationOnRF.xlt",
            Sets.GlobSet.TemplPath + "MainAviaProtectionForestsReport.xlt",
            Sets.GlobSet.TemplPath + "MaximumDurationFiresReport.xlt",
            Sets.GlobSet.TemplPath + "MobilizationForces.xlt",
            Sets.GlobSet.TemplPath + "NewReportForMinister.xlt",
            Sets.GlobSet.TemplPath + "PdpsWorkingReport.xlt",
            Sets.GlobSet.TemplPath + "pr1_p.xlt",
            Sets.GlobSet.TemplPath + "pr2_o.xlt",
            Sets.GlobSet.TemplPath + "Radiogram.xlt",
            Sets.GlobSet.TemplPath + "RegisterForestFires.xlt",
            Sets.GlobSet.TemplPath + "RegisterForestFiresMoreThan1Day.xlt",
            Sets.GlobSet.TemplPath + "RegisterNonServicedForestFires.xlt",
            Sets.GlobSet.TemplPath + "ReportAirCrafts.xlt",
            Sets.GlobSet.TemplPath + "ReportAirCraftsByType.xlt",
            Sets.GlobSet.TemplPath + "ReportAnalysisOfCausesFires.xlt",
            Sets.GlobSet.TemplPath + "ReportAnalysisOfCausesFires_N.xlt",
            Sets.GlobSet.TemplPath + "ReportAnalysisOfDetectionMethod.xlt",
            Sets.GlobSet.TemplPath + "ReportEmergencyAnalysis.xlt",
            Sets.GlobSet.TemplPath + "ReportEmergencyRegimens.xlt",
            Sets.GlobSet.TemplPath + "ReportFireReason.xlt",
            Sets.GlobSet.TemplPath + "ReportFireReason2.xlt",
            Sets.GlobSet.TemplPath + "ReportForm3Lo.xlt",
            Sets.GlobSet.TemplPath + "ReportForm3LoOkrug.xlt",
            Sets.GlobSet.TemplPath + "ReportForUploadingToMprWebsite.xlt",
            Sets.GlobSet.TemplPath + "ReportGenerateGuid.xlt",
            Sets.GlobSet.TemplPath + "ReportIncident28Lorrorel.xlt",
            Sets.GlobSet.TemplPath + "ReportPeopleAndTechnic.xlt",
            Sets.GlobSet.TemplPath + "ReportTypesOfFiresSituation.xlt",
            Sets.GlobSet.TemplPath + "ResourcesAvailability.xlt",
            Sets.GlobSet.TemplPath + "IxvevanReferencePressReleases.xlt",
            Sets.GlobSet.TemplPath + "SeasonInformation.xlt",
            Sets.GlobSet.TemplPath + "sgbu_pr1.xlt",
            Sets.GlobSet.TemplPath + "sgbu_pr1_all.xlt",
            Sets.GlobSet.TemplPath + "sgbu_pr2.xlt",
            Sets.GlobSet.TemplPath + "sgbu_pr3.xlt",
            Sets.GlobSet.TemplPath + "sgbu_pr4.xlt",
            Sets.GlobSet.TemplPath + "sgbu_pr5.xlt",
            Sets.GlobSet.TemplPath + "ShortActiveFireReport.xlt",
            Sets.GlobSet.TemplPath + "ShortenedBurnabilityInformation.xlt",
            Sets.GlobSet.TemplPath + "ShortFireReport.xlt",
            Sets.GlobSet.TemplPath + "table61.xlt",
            Sets.GlobSet.TemplPath + "table_1.xlt",
            Sets.GlobSet.TemplPath + "table_10.xlt",
            Sets.GlobSet.TemplPath + "table_11.xlt",
            Sets.GlobSet.TemplPath + "table_11_2013.xlt",
            Sets.GlobSet.TemplPath + "table_12.xlt",
            Sets.GlobSet.TemplPath + "table_13.xlt",
            Sets.GlobSet.TemplPath + "table_14.xlt",
            Sets.GlobSet.TemplPath + "table_15.xlt",
            Sets.GlobSet.TemplPath + "table_16.xlt",
            Sets.GlobSet.TemplPath + "table_17.xlt",
            Sets.GlobSet.TemplPath + "table_18.xlt",
            Sets.GlobSet.TemplPath + "table_19.xlt",
            Sets.GlobSet.TemplPath + "table_2.xlt",
            Sets.GlobSet.TemplPath + "table_20.xlt",
            Sets.GlobSet.TemplPath + "table_21.xlt",
            Sets.GlobSet.TemplPath + "table_21_2013.xlt",
            Sets.GlobSet.TemplPath + "table_22.xlt",
            Sets.GlobSet.TemplPath + "table_23.xlt",
            Sets.GlobSet.TemplPath + "table_23_2013.xlt",
            Sets.GlobSet.TemplPath + "table_24.xlt",
            Sets.GlobSet.TemplPath + "table_25.xlt",
            Sets.GlobSet.TemplPath + "table_26.xlt",
            Sets.GlobSet.TemplPath + "table_27.xlt",
            Sets.GlobSet.TemplPath + "table_28_1.xlt",
            Sets.GlobSet.TemplPath + "table_3.xlt",
            Sets.GlobSet.TemplPath + "table_4.xlt",
            Sets.GlobSet.TemplPath + "table_5.xlt",
            Sets.GlobSet.TemplPath + "table_6.xlt",
            Sets.GlobSet.TemplPath + "table_7.xlt",
            Sets.GlobSet.TemplPath + "table_8.xlt",
            Sets.GlobSet.TemplPath + "table_9.xlt",
            Sets.GlobSet.TemplPath + "table_9_2013.xlt",
            Sets.GlobSet.TemplPath + "table_9_2018.xlt",
            Sets.GlobSet.TemplPath + "TemporaryData1LoReport.xlt",
            Sets.GlobSet.TemplPath + "TensionForestFireSituation.xlt",
            Sets.GlobSet.TemplPath + "TotalBurnRatesReport.xlt",
            Sets.GlobSet.TemplPath + "web_21_avia.xlt",
            Sets.GlobSet.TemplPath + "web_21_avia_month.xlt",
            Sets.GlobSet.TemplPath + "web_22_avia.xlt",
            Sets.GlobSet.TemplPath + "web_nalres.xlt",
            Sets.GlobSet.TemplPath + "web_zatrati.xlt",
            Sets.GlobSet.TemplPath + "Сводка о лесопожарной обстановке в РФ.xlt"
        };
        #region Типы объявлений Enum
        /// <summary>
        /// Chooses which of Excel's Before and After arguments receives the current sheet in
        /// AddSheet and CopySheet.
        /// </summary>
        public enum SheetPlace
        {
            Before = 0,
            After = 1
        }
        #endregion

        #region Константы
        #region ALIGN_(HORZ/VERT)
        /// <summary>
        /// Shared by all instances. SetRunningHeads sets them, and EXLInitialization reads them
        /// each time it opens a template; null means that header is left as the template has it.
        /// </summary>
        static string LeftRunningHead = null;
        static string RightRunningHead = null;

        /// <summary>
        /// Excel's numeric alignment constants, handed over as they are. They are static fields,
        /// not const, so an assignment anywhere changes them for every instance.
        /// </summary>
        public static int ALIGN_LEFT = -4131;
        public static int ALIGN_RIGHT = -4152;
        public static int ALIGN_JUSTIFY = -4130;
        public static int ALIGN_CENTER = -4108; //xlHAlignCenter = -4108
        public static int ALIGN_BOTTOM = -4107; //xlVAlignBottom = -4107
        #endregion

        #region BORDER_(WEIGHT/LINESTYLE)
        /// <summary>
        /// Border weight and line style values: SetBottomBorderThick uses the thick weight, and
        /// SetOuterBorders and SetOuterInnerBorders use the continuous line style.
        /// </summary>
        public static int BORDER_WEIGHT_THIN = 2;
        public static int BORDER_WEIGHT_THICK = 4;
        public static int BORDER_LINESTYLE_CONTINUOS = 1;
        #endregion

        #region COLOR 
        /// <summary>
        /// Palette color numbers, stored as mutable static bytes shared by all instances.
        /// </summary>
        public static byte COLOR_AUTO = 0;
        public static byte COLOR_BLACK = 56;
        public static byte COLOR_WHITE = 2;
        public static byte COLOR_GRAYBLACK = 16;
        public static byte COLOR_GRAY = 48;
        public static byte COLOR_GRAYWHITE = 15;
        #endregion
        #endregion

        #region Конструкторы
        /// <summary>
        /// A name containing a dot or a backslash is taken as a template path and opened in a new
        /// application object, with DoShow true and no save file. Any other string goes to PrevEXL,
        /// which matches it against running objects. For example, a full path ending in ".xlt"
        /// opens that template, while a bare report name attaches to an Excel already running.
        /// </summary>
        public EXL(string exName, bool needControlVersion = true)
        {
            if (exName.Contains(".") || exName.Contains("\\"))
            {
                EXLInitialization(exName, true, null, needControlVersion);
            }
            else
                PrevEXL(exName);
        }

        /// <summary>
        /// Opens a template with explicit show and save choices. With DoShow false and a
        /// SaveToFile, Done saves a copy and closes the workbook without ever showing Excel.
        /// </summary>
        public EXL(string exName, bool DoShow, string SaveToFile, bool needControlEngineVersion = true)
        {
            EXLInitialization(exName, DoShow, SaveToFile, needControlEngineVersion);
        }

        /// <summary>
        /// Changes the file that Done will save to; it can be set at any time after construction
        /// and before Done.
        /// </summary>
        public void SetSaveToFile(string saveToFile)
        {
            _SaveToFile = saveToFile;
        }

        /// <summary>
        /// Opens template exName in a new application object and fills the chain of references,
        /// retrying while Excel reports itself busy. It then applies the static running heads,
        /// calls ShowWindow on the matching Excel window, turns Interactive off and asks for
        /// automatic calculation. It throws ExcelException when the check is on and the template is
        /// not listed, or when no Excel type can be found.
        /// </summary>
        public void EXLInitialization(string exName, bool DoShow, string SaveToFile, bool needControlEngineVersion)
        {
            // With the check on, an unlisted path stops here, before any application object is
            // created; & evaluates both operands, but both are plain values.
            if (!oldReports.Contains(exName) & needControlEngineVersion)
            {
                throw new Torsalin.Exceptions.ExcelException("Using obsolete Excel Engine. Use ExcelWriter!");
            }
            _DoShow = DoShow;
            _SaveToFile = SaveToFile;
            Type objClassType;
            try
            {

                // GetTypeFromProgID returns null when the ProgID is not registered; the catch
                // turns any other error into the same null.
                objClassType = Type.GetTypeFromProgID("Excel.Application");
            }
            catch
            {
                objClassType = null;
            }
            // When no ProgID type was found, Office.ExcelObject from the Office assembly is tried.
            // Type.GetType also returns null when that assembly cannot be resolved, so both misses
            // end at the exception below.
            if (objClassType == null)
            {
                try
                {
                    // No Excel registered: the Excel stand-in (stubs/Office).
                    objClassType = Type.GetType("Office.ExcelObject, Office");
                }
                catch { }
            }
            if (objClassType == null)
            {
                throw new Torsalin.Exceptions.ExcelException("Не обнаружен Excel. Установите необходимое программное обеспечение.");
            }
            // Creates a new application object; nothing in this method attaches to an Excel that
            // is already running.
            oExcel = Activator.CreateInstance(objClassType);

            bool stop = false;

            var waitCount = 0;
            // Repeats the whole open sequence until it gets through. There is no delay between
            // attempts, and the counter below only decides when the user is told.
            while (!stop)
            {
                try
                {

                    // Получить handle Excel
                    try
                    {
                        // If Hinstance cannot be read, HinstancePtr is tried. An error there goes
                        // to the outer catch, and the whole attempt is repeated.
                        oHinstance = oExcel.GetType().InvokeMember("Hinstance",
                                BindingFlags.GetProperty, null, oExcel, null);
                    }
                    catch
                    {
                        oHinstance = oExcel.GetType().InvokeMember("HinstancePtr",
                                BindingFlags.GetProperty, null, oExcel, null);
                    }
                    // Узнаем дочернюю коллекцию Workbooks
                    oWorkbooks = oExcel.GetType().InvokeMember("Workbooks",
                                 BindingFlags.GetProperty, null, oExcel, null);
                    // Формируем массив параметров для вызова метода Open дочерней коллекции Workbooks
                    object[] args = new object[1];
                    args[0] = exName;
                    // Вызываем метод
                    ci = new CultureInfo("en-US");
                    // Workbooks.Open receives the path and the en-US culture set just before it;
                    // its errors reach the catch below wrapped by InvokeMember.
                    oWorkbook = oWorkbooks.GetType().InvokeMember("Open",
                                 BindingFlags.InvokeMethod, null, oWorkbooks, args, ci);
                    // Получаем коллекции листов и текущий лист
                    oWorksheets = oWorkbook.GetType().InvokeMember("Worksheets",
                                 BindingFlags.GetProperty, null, oWorkbook, null);
                    // Используем метод Item коллекции Worksheets
                    args[0] = 1;
                    // The first worksheet becomes oWorksheet, matching sysSheetNumber 1.
                    oWorksheet = oWorksheets.GetType().InvokeMember("Item",
                                 BindingFlags.GetProperty, null, oWorksheets, args);
                    stop = true;
                    // Sign runs only after the whole chain has succeeded, and it swallows its own
                    // property errors.
                    Sign(oWorkbook);
                }
                catch (System.Exception ex)
                {
                    // Every failure is logged before it is sorted. An exception that is neither a
                    // COM error nor wraps one passes both checks below, and the loop tries again.
                    RC.Get<ILog>().Error(ex);
                    // ex2 is either the COMException itself or the one wrapped inside
                    // InvokeMember's TargetInvocationException.
                    var ex2 = (ex as System.Runtime.InteropServices.COMException) ?? (ex.InnerException as System.Runtime.InteropServices.COMException);
                    if (ex2 != null)
                    {
                        // This is the code treated as busy: the message below asks the user to
                        // leave Excel's editing mode. Such failures are counted and retried.
                        if (ex2.ErrorCode == -2147417846)
                        {
                            waitCount++;
                            // On every fifth busy failure the user is told through Invoke on the
                            // main form, which runs Show on that form's thread and returns when
                            // Show returns. The collections are then released so the next pass
                            // fetches them anew, and counting starts over. For example, ten busy
                            // failures show the box twice.
                            if (waitCount == 5)
                            {
                                Sets.GlobSet.CMFC.TheForm.Invoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, string, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show)
                                , new object[] {
                                    Sets.GlobSet.CMFC.TheForm,
                                    "Внимание, Excel занят выполнением другой операцией\nПожалуйста, выйдите из режима редактирования в Excel, иначе создание отчета невозможно!",
                                    IMsgBox.MsgBoxType.Information
                                });
                                if (oWorksheets != null)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorksheets);
                                }
                                if (oWorkbook != null)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorkbook);
                                }
                                if (oWorkbooks != null)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorkbooks);
                                }
                                waitCount = 0;
                            }
                        }
                        else if (ex2 == ex)
                        {
                            // A COM error thrown directly, not wrapped, with any other code leaves
                            // the method here. Wrapped errors go on to the check below.
                            throw ex2;
                        }
                    }
                    // InvokeMember wraps the COM error in TargetInvocationException, so the code
                    // is read from the inner exception. The code checked here is reported as a
                    // missing template after the collections are released. Any other inner COM
                    // error, except the busy code, is rethrown as it is.
                    ex2 = ex.InnerException as System.Runtime.InteropServices.COMException;
                    if (ex2 != null && ex2.ErrorCode != -2147417846)
                    {
                        if (ex2.ErrorCode == -2146827284)
                        {
                            if (oWorksheets != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorksheets);
                            }
                            if (oWorkbook != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorkbook);
                            }
                            if (oWorkbooks != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorkbooks);
                            }

                            throw new System.Exception("Не найден файл шаблона для отчета!");
                        }
                        else
                        {
                            throw ex2;
                        }
                    }
                }
            }
            try
            {
                // The static running heads go to the page setup of sheets 1 through
                // GetPageCount(). Math.Max keeps at least sheet 1 when GetPageCount returns -1.
                // Failures here are logged and do not stop the constructor.
                if (LeftRunningHead != null)
                {
                    // GetPageCount is read again on each pass, so a change in the sheet count
                    // would change the bound.
                    for (int i = 0; i < Math.Max(1, GetPageCount()); i++)
                    {
                        SetPageSetupProperty(i + 1, "LeftHeader", LeftRunningHead);
                    }
                }
                if (RightRunningHead != null)
                {
                    for (int i = 0; i < Math.Max(1, GetPageCount()); i++)
                    {
                        SetPageSetupProperty(i + 1, "RightHeader", RightRunningHead);
                    }
                }
            }
            catch (System.Exception ied)
            {
                RC.Get<ILog>().Error(ied);
            }
            try
            {
                // Looks for this instance's window among the processes named excel and calls
                // ShowWindow with command 6 on the one whose title names the template. Any error
                // in the whole search is ignored.
                var excels = System.Diagnostics.Process.GetProcessesByName("excel");
                string fileName = "";
                // Keeps the text after the last backslash, because every backslash empties
                // fileName. For example, "C:\T\FireCard.xlt" leaves "FireCard.xlt".
                for (int k = 0; k < exName.Length; k++)
                {
                    if (exName.Substring(k, 1) == "\\")
                    {
                        fileName = "";
                    }
                    else
                    {
                        fileName += exName.Substring(k, 1);
                    }
                }
                fileName.Replace(".xlt", "");
                if (excels != null && excels.Length > 0)
                {
                    for (int j = 0; j < excels.Length; j++)
                    {
                        // When oHinstance is known, a process is considered only if its main
                        // module base address, as int, equals oHinstance. When oHinstance is null,
                        // every excel process is a candidate.
                        if (oHinstance != null)
                        {
                            if (excels[j].MainModule.BaseAddress.ToInt32() != (int)oHinstance)
                            {
                                continue;
                            }
                        }
                        try
                        {
                            // MainModule and the window title can throw for processes this one may
                            // not inspect; the inner catch passes over such a process and the loop
                            // goes on.
                            if (excels[j].MainWindowHandle.ToInt32() != 0 && excels[j].MainWindowTitle.Contains("Microsoft Excel - " + fileName))
                            {
                                ShowWindow(excels[j].MainWindowHandle, 6);
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
            // Делаем невидимым Excel (или виден процесс но не будет интероп с Excel)
            oExcel.GetType().InvokeMember("Interactive",
                        BindingFlags.SetProperty, null, oExcel,
                        new object[] { true });
            // Interactive ends false, so Excel takes no user input while the report is filled.
            // Done, CloseIt and IsInteractive set it back to true.
            oExcel.GetType().InvokeMember("Interactive",
                        BindingFlags.SetProperty, null, oExcel,
                        new object[] { false });
            // On a new object this makes no call to Excel: the setter compares with
            // _CalculationType, which already holds Automatic as its default.
            CalculationType = ECalculationType.Automatic;
        }

        /// <summary>
        /// Attaches to an Excel object already running. The running object table is searched for a
        /// moniker whose display name contains exName. The application, its first workbook and that
        /// workbook's first sheet are then fetched with the same busy retry as EXLInitialization.
        /// No template is opened and no running heads are applied.
        /// </summary>
        public void PrevEXL(string exName)
        {
            try
            {
                UCOMIBindCtx c;
                // The bind context serves both to reach the running object table and to read
                // moniker display names below.
                CreateBindCtx(0, out c);
                UCOMIRunningObjectTable rot;
                c.GetRunningObjectTable(out rot);
                UCOMIEnumMoniker monikerEnumerator;
                rot.EnumRunning(out monikerEnumerator);
                monikerEnumerator.Reset();
                UCOMIMoniker[] m = new UCOMIMoniker[10];
                int n = 0;
                object pv = new object();
                String name = "";
                // Next returns 0 while it hands over a moniker, so each registered object is
                // visited once. A later match overwrites oExcel, so with several matches the last
                // one enumerated wins.
                while (monikerEnumerator.Next(1, m, out n) == 0)
                {
                    m[0].GetDisplayName(c, m[0], out name);
                    if (name.Contains(exName))
                    {
                        object objval;
                        rot.GetObject(m[0], out objval);
                        oExcel = objval;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while enumerating is reported in a message box and not rethrown.
                // oExcel keeps whatever was found before the failure, possibly null.
                MessageBox.Show("При попытке обращения к отчету возникла ошибка.\n\n"
                                + " Убедитесь, что у вас установлен Microsoft Excel! \n\n",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (oExcel != null)
            {
                bool stop = false;
                var waitCount = 0;
                while (!stop)
                {
                    try
                    {
                        // oExcel is replaced by its Application property, so the object kept is
                        // the application even when the match was another Excel object.
                        oExcel =
                                   oExcel.GetType().InvokeMember("Application",
                                                BindingFlags.GetProperty, null, oExcel, null);
                        oHinstance = oExcel.GetType().InvokeMember("Hinstance",
                                             BindingFlags.GetProperty, null, oExcel, null);
                        // Узнаем дочернюю коллекцию Workbooks
                        oWorkbooks = oExcel.GetType().InvokeMember("Workbooks",
                                     BindingFlags.GetProperty, null, oExcel, null);
                        // Формируем массив параметров для вызова метода Item коллекции Workbooks
                        object[] args = new object[1];

                        args[0] = 1;
                        ci = new CultureInfo("en-US");
                        // Получаем Рабочую книгу
                        oWorkbook = oWorkbooks.GetType().InvokeMember("Item",
                                                    BindingFlags.GetProperty, null, oWorkbooks, args);
                        // Получаем коллекции листов и текущий лист
                        oWorksheets = oWorkbook.GetType().InvokeMember("Worksheets",
                                     BindingFlags.GetProperty, null, oWorkbook, null);
                        // Используем метод Item коллекции Worksheets
                        args[0] = 1;
                        oWorksheet = oWorksheets.GetType().InvokeMember("Item",
                                     BindingFlags.GetProperty, null, oWorksheets, args);
                        stop = true;
                        Sign(oWorkbook);
                    }
                    catch (System.Exception exAny)
                    {
                        // Same busy-wait handling as in EXLInitialization: InvokeMember wraps the
                        // COM error, so the code is read from the inner exception too. Any other
                        // exception leaves the method.
                        var ex = (exAny as System.Runtime.InteropServices.COMException) ?? (exAny.InnerException as System.Runtime.InteropServices.COMException);
                        if (ex != null && ex.ErrorCode == -2147417846)
                        {
                            waitCount++;
                            // As in EXLInitialization, the user is told on every fifth busy
                            // failure, and the collections are released before the next try.
                            if (waitCount == 5)
                            {
                                Sets.GlobSet.CMFC.TheForm.Invoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, string, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show)
                                , new object[] {
                                    Sets.GlobSet.CMFC.TheForm,
                                    "Внимание, Excel занят выполнением другой операцией\nПожалуйста, выйдите из режима редактирования в Excel, иначе обращение к отчету невозможно!",
                                    IMsgBox.MsgBoxType.Information
                                });
                                if (oWorksheets != null)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorksheets);
                                }
                                if (oWorkbook != null)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorkbook);
                                }
                                if (oWorkbooks != null)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorkbooks);
                                }
                                waitCount = 0;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                // Делаем невидимым Excel (или виден процесс но не будет интероп с Excel)
                oExcel.GetType().InvokeMember("Interactive",
                                BindingFlags.SetProperty, null, oExcel,
                                new object[] { true });
                oExcel.GetType().InvokeMember("Interactive",
                                BindingFlags.SetProperty, null, oExcel,
                                new object[] { false });
            }
            // если excel не доступен или книга-шаблон не могла быть открыта, выдать сообщение
            if (oExcel == null || oWorkbook == null)
            {
                // Reached when no running object matched or the chain of fetches did not complete.
                // The partial references are released and the user sees a warning; no exception is
                // thrown. IsNull reports the case where oExcel stayed null.
                if (oWorksheets != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorksheets);
                }
                if (oWorkbooks != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWorkbooks);
                }
                Common.MsgBox.MsgBox.Show(Sets.GlobSet.CMFC.TheForm, "Не создан отчет для печати. Для создания отчета нажмите кнопку \"Просмотр\".", IMsgBox.MsgBoxType.Warning, IMsgBox.MsgBoxBtns.Ok);
            }

            // As in EXLInitialization, this reaches Excel only if the cached mode had been changed
            // before.
            CalculationType = ECalculationType.Automatic;
        }

        /// <summary>
        /// Prints through the Worksheets collection, with 1 and 1 in the first two positions and
        /// Count in the third. The trailing Missing.Value entries leave the remaining optional
        /// arguments to Excel. A Count of zero or less, or a session without sheets, prints
        /// nothing.
        /// </summary>
        public void PrintOut(int Count)
        {
            if (oWorksheets != null && Count > 0)
            {
                object[] Parameters = new object[8];
                Parameters[0] = 1;
                Parameters[1] = 1;
                Parameters[2] = Count;
                Parameters[3] = false;
                Parameters[4] = System.Reflection.Missing.Value;
                Parameters[5] = System.Reflection.Missing.Value;
                Parameters[6] = System.Reflection.Missing.Value;
                Parameters[7] = System.Reflection.Missing.Value;

                oWorksheets.GetType().InvokeMember("PrintOut",
                                     BindingFlags.InvokeMethod, null, oWorksheets, Parameters);
            }
        }

        /// <summary>
        /// Same call as above, with the second position left Missing and Printer in the fifth. A
        /// null or empty printer name prints nothing; the call does not fall back to the default
        /// printer.
        /// </summary>
        public void PrintOut(int Count, string Printer)
        {
            if (oWorksheets != null && Count > 0 && !string.IsNullOrEmpty(Printer))
            {
                object[] Parameters = new object[8];
                Parameters[0] = 1;
                Parameters[1] = System.Reflection.Missing.Value;
                Parameters[2] = Count;
                Parameters[3] = false;
                Parameters[4] = Printer;
                Parameters[5] = System.Reflection.Missing.Value;
                Parameters[6] = System.Reflection.Missing.Value;
                Parameters[7] = System.Reflection.Missing.Value;

                oWorksheets.GetType().InvokeMember("PrintOut",
                                     BindingFlags.InvokeMethod, null, oWorksheets, Parameters);
            }
        }

        /// <summary>
        /// Returns Excel's ActivePrinter text, or an empty string when there is no application or
        /// the property is null.
        /// </summary>
        public string GetActivePrinter()
        {
            if (oExcel != null)
            {
                object res = oExcel.GetType().InvokeMember("ActivePrinter", BindingFlags.GetProperty, null, oExcel, new object[0]);
                if (res != null)
                {
                    return res.ToString();
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        #endregion
        #region Методы
        // Метод для получения данных с указанного диапазона. Данные сохраняются в массиве и возвращаются
        // из метода
        public object[,] GetData(String RangeS, String RangeE)
        {
            object Range;
            // RangeS and RangeE are joined with a colon, so "A1" and "C4" give "A1:C4", and that
            // range's Value is read from the current sheet.
            Range = oWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null,
                         oWorksheet, new object[] { RangeS + ":" + RangeE });

            object Temp;
            Temp = Range.GetType().InvokeMember("Value",
                                    BindingFlags.GetProperty, null, Range, null);
            // Маршалим освобождение RCW
            ReleaseComObject(Range);
            // The cast needs a two-dimensional array. Excel returns one, indexed from 1, for a
            // block of several cells, but a single cell gives a plain value and the cast throws.
            return (object[,])Temp;
        }

        // Метод для установки границ ячейки. Последний параметр, weight - толщина линии. С 8-го диапазона
        // идут границы ограничивающие примыкающие ячейки
        public void SetBottomBorderThick(String Range)
        {
            // Borders is asked for index 9 and its Weight is set to BORDER_WEIGHT_THICK. One
            // Parameters array carries first the index and then the weight.
            object[] Parameters = new Object[1];
            Parameters[0] = 9;

            object oRange;
            object oBorder;
            oRange = oWorksheet.GetType().InvokeMember("Range",
                                         BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            oBorder = oRange.GetType().InvokeMember("Borders", BindingFlags.GetProperty, null, oRange, Parameters);

            Parameters[0] = BORDER_WEIGHT_THICK;
            oBorder.GetType().InvokeMember("Weight",
                            BindingFlags.SetProperty, null, oBorder, Parameters);
            ReleaseComObject(oBorder);
            ReleaseComObject(oRange);
        }

        // Метод для поиска ячеек и диапазонов по значению. При первом нахождении заданной ячейки
        // возвращается имя этой ячейки
        public String Select(Object Value, String RangeS, String RangeE)
        {
            // Scans the block from GetData column by column, top to bottom, comparing each cell
            // with Equals, or looking for empty cells when Value is null. Ret is replaced on each
            // hit, so the address returned is the one reached last, and null when nothing matches.
            // The address is counted from the block's first cell as A1: a hit in the second column
            // and third row of "C5:E9" gives "B3".
            object[,] Temp = GetData(RangeS, RangeE);

            String Ret = null;
            for (int i = 0; i < Temp.GetLength(1); i++)
            {
                for (int j = 0; j < Temp.GetLength(0); j++)
                {
                    if (Value == null)
                    {
                        if (Temp[j + 1, i + 1] == null)
                            Ret = IntToLetter(i + 1) + (j + 1).ToString();

                    }
                    else
                    {
                        // Equals also compares the boxed types, so an int 5 does not match a cell
                        // that Excel returns as the double 5.
                        if (Value.Equals(Temp[j + 1, i + 1]))
                            Ret = IntToLetter(i + 1) + (j + 1).ToString();
                    }
                }
            }
            return Ret;
        }
        #region Реализация интерфейса IDisposable

        /// <summary>
        /// Does nothing when called from the finalizer. For a session with _DoShow, the workbook is
        /// marked saved so no prompt appears, and it is closed unless Done already showed it;
        /// sessions without _DoShow are closed by Done instead. The references are then released
        /// from the sheet up to the application and set to null, so a second Dispose finds nothing
        /// left to do.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_DoShow)
                {
                    NoSaveNeeded();
                }
                if (_DoShow && !showed)
                {
                    CloseIt();
                }
                if (oWorksheet != null)
                {
                    ReleaseComObject(oWorksheet);
                    oWorksheet = null;
                }
                if (oWorksheets != null)
                {
                    ReleaseComObject(oWorksheets);
                    oWorksheets = null;
                }
                if (oWorkbook != null)
                {
                    ReleaseComObject(oWorkbook);
                    oWorkbook = null;
                }
                if (oWorkbooks != null)
                {
                    ReleaseComObject(oWorkbooks);
                    oWorkbooks = null;
                }
                if (oExcel != null)
                {
                    ReleaseComObject(oExcel);
                    oExcel = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer would only call Dispose(false), which releases nothing, so
            // finalization is suppressed.
            GC.SuppressFinalize(this);

        }

        // Метод проверки интерактивна ли таблица в текущий момент
        public void IsInteractive()
        {
            // Не интерактивна
            if ((bool)oExcel.GetType().InvokeMember("Interactive",
                                      BindingFlags.GetProperty, null, oExcel, new object[0]) == false)
            {
                // Делаем интерактивной
                oExcel.GetType().InvokeMember("Interactive",
                                BindingFlags.SetProperty, null, oExcel,
                                new object[] { true });
            }
        }

        // Метод для добавления Листов в шаблон
        public void AddSheet(SheetPlace addingPlace, int CountSheets)
        {
            // Вспомогательная переменная для более читаемого использования метода Add коллекции Worksheets
            object objSheets = oWorkbook.GetType().InvokeMember("Sheets", BindingFlags.GetProperty,
                                        null, oWorkbook, null);
            // New sheets go before or after the sheet numbered ActiveSheet. After a Before
            // insertion that sheet moves to a higher index, while sysSheetNumber keeps its number
            // and oWorksheet keeps the old sheet object. The number and the object then point at
            // different sheets until ActiveSheet is set again.
            int ActiveSheet = this.ActiveSheet;
            // Формируем параметра метода Item
            object[] Parameters = new Object[1];
            Parameters[0] = ActiveSheet;

            // Выбираем текущий лист
            object objActiveSheet = oWorksheets.GetType().InvokeMember("Item",
                                        BindingFlags.GetProperty, null, objSheets, Parameters);

            // Формируем параметры метода Add
            Parameters = new Object[4];
            // Placement - положение добавляемого листа (Before, After)
            switch (addingPlace)
            {
                // Excel's Add takes Before and After as its first two arguments. The one not used
                // is Type.Missing, so Excel ignores it, and Count goes third.
                case SheetPlace.Before:
                    Parameters[0] = objActiveSheet;
                    Parameters[1] = Type.Missing;
                    break;

                case SheetPlace.After:
                    Parameters[0] = Type.Missing;
                    Parameters[1] = objActiveSheet;
                    break;
            }
            // Count - количество добавляемых листов
            Parameters[2] = CountSheets;
            // В версии 8.0 есть пятый параметр - Тип листа. По умолчанию он равен Лист, поэтому им можно пренебречь
            Parameters[3] = Type.Missing;

            // Вызываем метод Add
            objActiveSheet = oWorksheets.GetType().InvokeMember("Add",
                                 BindingFlags.InvokeMethod, null, objSheets, Parameters);

            // Маршалим освобождение RCW
            ReleaseComObject(objSheets);
            // The new sheet returned by Add is only released; it does not become this object's
            // current sheet.
            ReleaseComObject(objActiveSheet);
        }

        // Метод для переименования листа
        public void RenameSheet(string NameSheet)
        {
            // The sheet numbered ActiveSheet is renamed through the Sheets collection.
            int ActiveSheet = this.ActiveSheet;
            // Формируем параметры для метода Item
            object[] Parameters = new Object[1];
            Parameters[0] = ActiveSheet;
            // выбираем активный Лист
            object objSheets = oWorkbook.GetType().InvokeMember("Sheets", BindingFlags.GetProperty, null, oWorkbook, null);
            object objActiveSheet = oWorksheets.GetType().InvokeMember("Item",
                                        BindingFlags.GetProperty, null, objSheets, Parameters);

            // Names are cut to 31 characters, Excel's limit for sheet names, so a 40-character
            // name keeps its first 31.
            if (NameSheet.Length > 31)
            {
                NameSheet = NameSheet.Remove(31);
            }

            // Свойству Name присваивае новое значение - имя листа
            objActiveSheet.GetType().InvokeMember("Name",
                BindingFlags.SetProperty, null, objActiveSheet, new object[] { NameSheet });

            ReleaseComObject(objSheets);
            ReleaseComObject(objActiveSheet);
        }

        // Метод для копирования листа
        public void CopySheet(SheetPlace copyPlace)
        {
            // Вспомогательная переменная для более удобного использования метода Сopy объекта Sheet
            object objSheets = oWorkbook.GetType().InvokeMember("Sheets", BindingFlags.GetProperty, null, oWorkbook, null);

            // The copy is placed before or after the sheet numbered ActiveSheet, using the same
            // Before/After argument order as AddSheet. oWorksheet is not switched to the copy.
            int ActiveSheet = this.ActiveSheet;
            // Выбираем активный лист
            object[] Parameters = new Object[1];
            Parameters[0] = ActiveSheet;
            object objActiveSheet = oWorksheets.GetType().InvokeMember("Item",
                                        BindingFlags.GetProperty, null, objSheets, Parameters);
            // Формируем параметры метода Add
            Parameters = new Object[2];

            // Only the Sheets collection is released afterwards; objActiveSheet is replaced by the
            // value Copy returns.
            switch (copyPlace)
            {
                // Before - имеет индекс 1, После - 0
                // Если выбрано добавлять до текущего листа
                case SheetPlace.Before:
                    Parameters[0] = objActiveSheet;
                    Parameters[1] = Type.Missing;
                    break;
                // Если выбрано добавлять после текущего листа
                case SheetPlace.After:
                    Parameters[0] = Type.Missing;
                    Parameters[1] = objActiveSheet;
                    break;
            }

            // Вызываем метод Copy
            objActiveSheet = oWorksheets.GetType().InvokeMember("Copy",
                                 BindingFlags.InvokeMethod, null, objActiveSheet, Parameters);

            // Маршалим освобождение RCW
            ReleaseComObject(objSheets);
        }

        /// <summary>
        /// Asks the application to recalculate. Only Done calls it, right after making Excel
        /// visible.
        /// </summary>
        private void Calculate()
        {
            // делаем перерасчет данных
            oExcel.GetType().InvokeMember("Calculate", BindingFlags.InvokeMethod, null, oExcel, null);
        }
        // Метод для завершения процесса редактирования и изменения свойств
        public string Done()
        {
            // Ends the filling. With _DoShow, the application is made visible and recalculated,
            // and its window, found through oHinstance, is shown and brought to the front; showed
            // then stops Dispose from closing it. Interactive is restored, a copy is saved when a
            // file name is set, and without _DoShow the workbook is closed. The returned name is
            // the one SaveIt really used.
            if (_DoShow)
            {
                // делаем таблицу видимой и активной
                object[] par = new object[1];
                showed = true;
                par[0] = "true";
                // Visible receives the string "true"; the late-bound call leaves the conversion to
                // the receiving object.
                oExcel.GetType().InvokeMember("Visible", BindingFlags.SetProperty, null, oExcel, par);
                Calculate();
                try
                {
                    var excels = System.Diagnostics.Process.GetProcessesByName("excel");

                    if (excels != null && excels.Length > 0)
                    {
                        for (int j = 0; j < excels.Length; j++)
                        {
                            // A null oHinstance makes this cast throw, and the empty catch then
                            // leaves the window as it is.
                            if (excels[j].MainModule.BaseAddress.ToInt32() == (int)oHinstance)
                            {
                                IntPtr mainWindowHandle = excels[j].MainWindowHandle;
                                ShowWindow(mainWindowHandle, 3);
                                SetForegroundWindow(mainWindowHandle);
                            }
                        }
                    }
                }
                catch { }
            }
            // убираем предупреждающие сообщения Excel
            if ((bool)oExcel.GetType().InvokeMember("Interactive",
                                      BindingFlags.GetProperty, null, oExcel, new object[0]) == false)
            {
                // Делаем интерактивной
                oExcel.GetType().InvokeMember("Interactive",
                                BindingFlags.SetProperty, null, oExcel,
                                new object[] { true });
            }
            // The save comes after Interactive is restored and before any close, so a hidden
            // session is saved before its workbook goes away.
            if (!String.IsNullOrEmpty(_SaveToFile))
            {
                SaveIt(_SaveToFile);
            }
            if (!_DoShow)
            {
                CloseIt();
            }
            return _SaveToFile;
        }

        // Метод для скрытия документа Excel
        public void Hide()
        {
            // Hides the application window; the workbook stays open and can still be filled.
            object[] par = new object[1];
            par[0] = "false";
            oExcel.GetType().InvokeMember("Visible", BindingFlags.SetProperty, null, oExcel, par);
        }


        /// <summary>
        /// ставит флаг, что задание сохранения не будет
        /// Сделано для возможности сценария: обращение к отчету + закрытие отчета без изменения и без сохранения
        /// И при этом сохранение отчета без дополнительных наводящих сообщений
        /// </summary>
        private void NoSaveNeeded()
        {
            try
            {
                // Saved is set only when Excel reports unsaved changes. Any error reading or
                // setting it is ignored, since this runs from Dispose and CloseIt.
                if (!Convert.ToBoolean(oWorkbook.GetType().InvokeMember("Saved", BindingFlags.GetProperty, null, oWorkbook, null, ci)))
                {
                    object[] par = new object[1];
                    par[0] = true;
                    oWorkbook.GetType().InvokeMember("Saved", BindingFlags.SetProperty, null, oWorkbook, par, ci);
                }
            }
            catch (System.Exception)
            {
            }
        }


        // Метод для сохранения файла
        public void SaveIt(String FileName)
        {
            try
            {
                // An ".xlsx" name becomes ".xls", and NewSpecialFileName then picks a free name.
                // For example, "rep.xlsx" with "rep.xls" and "rep_3.xls" already present becomes
                // "rep_4.xls".
                FileName = NewSpecialFileName(FileName.Replace(".xlsx", ".xls"));
                // сам метод SaveAs
                object[] Params = new object[1];

                Params[0] = FileName;

                // SaveCopyAs writes a copy and leaves the open workbook on its own path and its
                // Saved state.
                oWorkbook.GetType().InvokeMember("SaveCopyAs",
                    BindingFlags.InvokeMethod, null, oWorkbook, Params, ci);
                // Done returns this name, so callers learn the indexed name actually written.
                _SaveToFile = FileName;
            }
            catch (System.Exception)
            {
                throw new Torsalin.Exceptions.TorsalinException("Не удалось сохранить Excel файл");
            }
        }

        /// <summary>
        /// An unused name is kept as it is. Otherwise the highest numeric suffix found in the
        /// folder, plus one, is appended; the search starts at 1, so the first added index is 2.
        /// </summary>
        private static string NewSpecialFileName(string fullFileName)
        {
            if (!File.Exists(fullFileName))
                return fullFileName;

            var index = GetFileLastIndexInFolder(fullFileName);

            return AddFileIndex(fullFileName, ++index);
        }

        private static int GetFileLastIndexInFolder(string fullFileName)
        {
            var folderName = Path.GetDirectoryName(fullFileName);
            int index = 1;
            if (Directory.Exists(folderName))
            {
                var filenameWithoutExtension = Path.GetFileNameWithoutExtension(fullFileName) + "_";
                foreach (var filePath in Directory.GetFiles(folderName))
                {
                    var itemName = Path.GetFileNameWithoutExtension(filePath);
                    // Any file whose name without extension contains "name_" counts, including
                    // longer names such as "oldrep_5" when looking for "rep". A suffix that does
                    // not parse as int counts as 0, so "rep_x" leaves the index at 1.
                    if (itemName.Contains(filenameWithoutExtension))
                    {
                        var localIndex = 0;
                        var curIndex = int.TryParse(itemName.Substring(itemName.IndexOf(filenameWithoutExtension) + filenameWithoutExtension.Length), out localIndex) ? localIndex : 0;
                        index = index < curIndex ? curIndex : index;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Joins the folder, the name with "_" and the index, and the extension, so
        /// ("C:\out\rep.xls", 4) gives "C:\out\rep_4.xls".
        /// </summary>
        private static string AddFileIndex(string fullFileName, int index)
        {
            var fileName = Path.GetFileNameWithoutExtension(fullFileName) + "_" + index;
            var folderName = Path.GetDirectoryName(fullFileName);
            var extension = Path.GetExtension(fullFileName);
            return string.Concat(folderName, "\\", fileName, extension);
        }

        /// <summary>
        /// Marks the workbook saved, closes it without a prompt and gives interaction back to
        /// Excel. A COM error with the code noted below returns quietly; other errors are logged
        /// and not rethrown.
        /// </summary>
        public void CloseIt()
        {
            // Running this first makes the close discard unsaved changes without asking; a copy
            // already written by SaveIt is not affected.
            NoSaveNeeded();
            try
            {
                oWorkbooks.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, oWorkbook, null, ci);

                // Делаем интерактивной
                if ((bool)oExcel.GetType().InvokeMember("Interactive", BindingFlags.GetProperty, null, oExcel, new object[0]) == false)
                {
                    oExcel.GetType().InvokeMember("Interactive", BindingFlags.SetProperty, null, oExcel, new object[] { true });
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == -2147417848)//Disposed RCW Exception
                {
                    return;
                }
                RC.Get<ILog>().Error(ex);
            }
            catch (System.Exception ex)
            {
                RC.Get<ILog>().Error(ex);
            }
        }

        // Метод для вставки значения в ячейку/диапазон
        public void Ins(String Range, Object Val)
        {
            // Writes Val as the Value of any range address on the current sheet, passing the
            // culture in ci. Setting a block of several cells to one value fills every cell with
            // it.
            object objRange;
            objRange = oWorksheet.GetType().InvokeMember("Range",
                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            // формируем параметр устанавливаемого значения
            object[] Parameters = new Object[1];
            Parameters[0] = Val;
            objRange.GetType().InvokeMember("Value",
                               BindingFlags.SetProperty, null, objRange, Parameters, ci);

            // Маршалим освобождение RCW
            ReleaseComObject(objRange);
        }

        /// <summary>
        /// "@" is Excel's text number format, so values written to the range later are kept as
        /// typed text, such as the leading zeros of "007".
        /// </summary>
        public void SetCellTextFormat(String Range)
        {
            var objRange = oWorksheet.GetType().InvokeMember("Range",
                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            object[] Parameters = new Object[1];
            Parameters[0] = "@";
            objRange.GetType().InvokeMember("NumberFormat", BindingFlags.SetProperty, null, objRange, Parameters, ci);
            // Маршалим освобождение RCW
            ReleaseComObject(objRange);
        }

        // Метод для вставки массива значений
        // Необходимо указывать левый верхний угол диапазона
        public void InsData(String Range, Object[,] data)
        {
            // Range names only the top-left cell; the bottom-right corner follows from the array
            // size. For example, a 3-row by 2-column array at "B5" fills "B5:C7".
            System.Drawing.Point pnt = RangeToPoint(Range);
            System.Drawing.Point pnt2 = new System.Drawing.Point(pnt.X + data.GetLength(1) - 1, pnt.Y + data.GetLength(0) - 1);


            object objRange;
            objRange = oWorksheet.GetType().InvokeMember("Range",
                        System.Reflection.BindingFlags.GetProperty,
                        null, oWorksheet, new Object[] { Range + ":" + PointToRange(pnt2) });

            objRange.GetType().InvokeMember("Value", System.Reflection.BindingFlags.SetProperty, null, objRange, new object[] { data }, ci);

            ReleaseComObject(objRange);
        }

        public void InsData(String Range, DataTable data)
        {
            // Builds a row-by-column array from the table. DBNull becomes an empty string, values
            // whose text parses as decimal are stored as decimal, and everything else goes in as
            // it is. Parsing uses the current culture, and a text such as "007" becomes the number
            // 7.
            int ColumnCount = data.Columns.Count;
            int RowCount = data.Rows.Count;
            object[,] MyData = new object[RowCount, ColumnCount];
            for (int i = 0; i < ColumnCount; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if (data.Rows[j][i] is DBNull)
                    {
                        MyData.SetValue("", j, i);
                        continue;
                    }
                    decimal decValue;
                    if (decimal.TryParse(data.Rows[j][i].ToString(), out decValue))
                    {
                        MyData.SetValue(decValue, j, i);
                    }
                    else
                    {
                        MyData.SetValue(data.Rows[j][i], j, i);
                    }
                }
            }
            InsData(Range, MyData);
        }

        public void InsData(String Range, DataRow row)
        {
            // The row goes to one line of cells starting at Range. DBNull becomes an empty string,
            // and other values are not converted as the DataTable overload converts them.
            int ColumnCount = row.ItemArray.Length;
            int RowCount = 1;
            object[,] MyData = new object[RowCount, ColumnCount];
            for (int i = 0; i < ColumnCount; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if (row[i] is DBNull)
                    {
                        MyData.SetValue("", j, i);
                        continue;
                    }
                    MyData.SetValue(row[i], j, i);
                }
            }
            InsData(Range, MyData);
        }



        public Point RangeToPoint(String Range)
        {
            // Splits the address at its first digit, so "AB12" gives column "AB", which is 28, and
            // row 12. Point.X is the column and Y is the row. An address starting with a digit
            // fails the check below, and one with no digit makes Substring throw before that
            // check.
            int sep = Range.IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' });
            String Column = Range.Substring(0, sep);
            String Row = Range.Substring(sep);
            if (!String.IsNullOrEmpty(Column) && !String.IsNullOrEmpty(Row))
                return new Point(LetterToInt(Column), Convert.ToInt32(Row));
            else throw new Exception("Не удалось преобразовать строку '" + Range + "' в целочисленные координаты (Point)!");

        }

        public String PointToRange(Point pnt)
        {
            // Reverse of RangeToPoint: (28, 12) gives "AB12".
            StringBuilder Ret = new StringBuilder();
            Ret.Append(IntToLetter(pnt.X));
            Ret.Append(pnt.Y.ToString());
            return Ret.ToString();
        }

        // Метод для  преобразования буквенных обозначений колонок Excel в целочисленные  
        public static int LetterToInt(String IndString)
        {
            // Reads the letters as base-26 digits with A as 1, taking each character's code minus
            // 64, so upper-case letters are expected. For "AB", A gives 1 × 26 = 26 and B then
            // adds 2, giving 28.
            int RetString = 0;
            int TS1 = (IndString[0] - 64);
            RetString = Convert.ToInt32(TS1 * Math.Pow(26, IndString.Length - 1));
            int j = 1;
            for (int i = IndString.Length - 1; i > 0; i--)
            {
                TS1 = (IndString[i] - 64);

                RetString = RetString + Convert.ToInt32(TS1 * Math.Pow(26, (IndString.Length - 1 - j)));
                j++;
            }
            return RetString;
        }


        // Метод для  преобразования целочисленных  в буквенные обозначений колонок Excel  
        // Работает так же как и предыдущий только в обратном направлении
        public static String IntToLetter(int IndInt)
        {
            // Builds the letters from the right. A remainder of 0 stands for Z, and 26 is taken
            // off first so the next division carries correctly. For example, 52 gives Z, then 26 /
            // 26 = 1 gives A, so the result is "AZ"; 28 gives B, then 1 gives A, so the result is
            // "AB". Zero or a negative number gives an empty string.
            StringBuilder Ret = new StringBuilder();
            while (IndInt > 0)
            {
                if (IndInt % 26 == 0)
                {
                    Ret.Insert(0, 'Z');
                    IndInt -= 26;
                }
                else
                {
                    Ret.Insert(0, Convert.ToChar(64 + IndInt % 26).ToString());
                }
                IndInt = IndInt / 26;
            }
            return Ret.ToString();
        }

        // Метод для копирования строки указанное колличество количество ()раз
        public void Expand(int StartRowIndex, int Count)
        {
            // Treats row StartRowIndex and the row below it as two prepared rows and leaves Count
            // of them. Count 1 deletes the lower row, and 0 or 2 change nothing. Any larger Count
            // adds Count − 2 rows between the two, copied from row StartRowIndex.
            object objRows;
            object objRows2;
            objRows = oWorksheet.GetType().InvokeMember("Rows",
                                                        BindingFlags.GetProperty,
                                                        null,
                                                        oWorksheet,
                                                        new object[] { StartRowIndex + 1 });

            switch (Count)
            {
                case 1:
                    {
                        objRows2 = oWorksheet.GetType().InvokeMember("Rows",
                                                        BindingFlags.GetProperty,
                                                         null,
                                                        oWorksheet,
                                                         new object[] { StartRowIndex + 1 });

                        objRows2.GetType().InvokeMember("Delete",
                           BindingFlags.InvokeMethod,
                            null,
                            objRows2,
                            new object[] { }, ci);
                        return;
                    }
                case 0:
                    {
                        return;
                    }
                case 2:
                    {
                        return;
                    }
                default:
                    {
                        // Each Insert on the row object pushes a blank row in at StartRowIndex +
                        // 1, and row StartRowIndex is then copied onto each new row. For example,
                        // StartRowIndex 10 with Count 5 fills rows 11 to 13 with copies of row 10,
                        // and the former row 11 moves to 14.
                        for (int i = 0; i < Count - 2; i++)
                        {
                            objRows.GetType().InvokeMember("Insert",
                                         BindingFlags.InvokeMethod,
                                         null,
                                         objRows,
                                         null, ci);
                        }
                        ReleaseComObject(objRows);

                        objRows = oWorksheet.GetType().InvokeMember("Rows",
                                                                    BindingFlags.GetProperty,
                                                                    null,
                                                                    oWorksheet,
                                                                    new object[] { StartRowIndex });
                        for (int j = 0; j < Count - 2; j++)
                        {
                            objRows2 = oWorksheet.GetType().InvokeMember("Rows",
                                                            BindingFlags.GetProperty,
                                                             null,
                                                            oWorksheet,
                                                             new object[] { StartRowIndex + 1 + j });
                            objRows.GetType().InvokeMember("Copy",
                                             BindingFlags.InvokeMethod,
                                             null,
                                             objRows,
                                             new object[] { objRows2 }, ci);
                            ReleaseComObject(objRows2);
                        }
                        ReleaseComObject(objRows);
                        return;
                    }
            }
        }

        // Метод для вставки рисунка (вход - имя рисунка, выход - указатель на рисунок)
        public void InsertPicture(String Range, String FileName)
        {
            // Selects the target cell first, because the Pictures.Insert path below places the
            // picture at the selection. When the Excel version string contains "12", the picture
            // is added through Shapes.AddPicture at the cell's Left and Top instead. Its size
            // there is the bitmap's pixel size times a fixed factor, and a bitmap without height
            // or width adds nothing.
            object objCells = oWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            objCells.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, objCells, new object[] { });
            // В версии 2007 лист.Pictures не работает, делаем обращение к лист.Shapes
            if (((string)oExcel.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, oExcel, new object[] { })).Contains("12"))
            {
                object objShapes = oWorksheet.GetType().InvokeMember("Shapes", BindingFlags.GetProperty, null, oWorksheet, new object[] { });

                Bitmap BMP = new Bitmap(FileName);
                if (BMP != null && BMP.Height > 0 && BMP.Width > 0)
                {
                    double dImWight = BMP.Width * 0.7468355f;
                    double dImHight = BMP.Height * 0.7468355f;
                    double dImLeft = Convert.ToDouble(objCells.GetType().InvokeMember("Left", BindingFlags.GetProperty, null, objCells, null));
                    double dImtop = Convert.ToDouble(objCells.GetType().InvokeMember("Top", BindingFlags.GetProperty, null, objCells, null));
                    objShapes.GetType().InvokeMember("AddPicture", BindingFlags.InvokeMethod, null, objShapes, new object[] { FileName, true, true, dImLeft, dImtop, dImWight, dImHight });
                }
                ReleaseComObject(objCells);
                ReleaseComObject(objShapes);
                return;
            }

            ReleaseComObject(objCells);

            object objPicture = oWorksheet.GetType().InvokeMember("Pictures", BindingFlags.GetProperty, null, oWorksheet, new object[] { });
            objPicture.GetType().InvokeMember("Insert", BindingFlags.InvokeMethod, null, objPicture, new object[] { FileName });

            ReleaseComObject(objPicture);
        }


        public void InsertPicture(String Range, String FileName, int X, int Y)
        {
            // Works like the two-argument overload, with X and Y as offsets from the cell; the
            // Shapes path is also taken when the version contains "15". On the Pictures path, the
            // inserted picture is moved by X and Y through IncrementLeft and IncrementTop.
            object objCells = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            objCells.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, objCells, new object[] { });
            // В версии 2007 лист.Pictures не работает, делаем обращение к лист.Shapes
            string version = (string)oExcel.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, oExcel, new object[] { });
            if (version.Contains("12") || version.Contains("15"))
            {
                object objShapes = oWorksheet.GetType().InvokeMember("Shapes", BindingFlags.GetProperty, null, oWorksheet, new object[] { });

                Bitmap BMP = new Bitmap(FileName);
                if (BMP != null && BMP.Height > 0 && BMP.Width > 0)
                {
                    double dImWight = BMP.Width * 0.7468355f;
                    double dImHight = BMP.Height * 0.7468355f;
                    object dImLeft = objCells.GetType().InvokeMember("Left", BindingFlags.GetProperty, null, objCells, new object[] { });
                    object dImtop = objCells.GetType().InvokeMember("Top", BindingFlags.GetProperty, null, objCells, new object[] { });
                    objShapes.GetType().InvokeMember("AddPicture", BindingFlags.InvokeMethod, null, objShapes, new object[] { FileName, true, true, (double)dImLeft + X, (double)dImtop + Y, dImWight, dImHight });
                }
                ReleaseComObject(objCells);
                ReleaseComObject(objShapes);
                return;
            }

            object objPicture = oWorksheet.GetType().InvokeMember("Pictures", BindingFlags.GetProperty, null, oWorksheet, new object[] { });
            objPicture.GetType().InvokeMember("Insert", BindingFlags.InvokeMethod, null, objPicture, new object[] { FileName });

            objPicture.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, objPicture, new object[] { });
            object oShapeRange;
            oShapeRange = (object)objPicture.GetType().InvokeMember("ShapeRange", BindingFlags.GetProperty, null, objPicture, new object[] { });
            oShapeRange = oShapeRange.GetType().InvokeMember("IncrementLeft",
                                            BindingFlags.InvokeMethod, null, oShapeRange, new object[] { X });



            objPicture.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, objPicture, new object[] { });
            oShapeRange = (object)objPicture.GetType().InvokeMember("ShapeRange", BindingFlags.GetProperty, null, objPicture, new object[] { });
            oShapeRange = oShapeRange.GetType().InvokeMember("IncrementTop",
                                            BindingFlags.InvokeMethod, null, oShapeRange, new object[] { Y });


            ReleaseComObject(objCells);
            ReleaseComObject(objPicture);
        }
        public void InsertPictureBorder(String Range, String FileName)
        {

            // Inserts the picture at the selected cell through Pictures and then runs the workbook
            // macro "PictBorder" to size and place it, so the template must contain that macro.
            object objCells = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            objCells.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, objCells, new object[] { });

            ReleaseComObject(objCells);

            object objPicture = oWorksheet.GetType().InvokeMember("Pictures", BindingFlags.GetProperty, null, oWorksheet, new object[] { });
            objPicture.GetType().InvokeMember("Insert", BindingFlags.InvokeMethod, null, objPicture, new object[] { FileName });

            ReleaseComObject(objPicture);

            //подгоняем размер и места вставки рисунка макросом
            CallMacro("PictBorder");
        }
        public object GetDocumentProperty(string Name)
        {
            // CustomDocumentProperties is indexed by Name and that property's Value is returned,
            // so the property must already exist in the workbook.
            object objDoc = oWorkbook.
                GetType().InvokeMember("CustomDocumentProperties",
                                       BindingFlags.GetProperty,
                                       null,
                                       oWorkbook,
                                       new object[] { Name });
            object result = objDoc.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, objDoc, new object[] { });
            ReleaseComObject(objDoc);
            return result;
        }

        public void Expand(int StartRowIndex)
        {
            object objRows;
            object objRows2;

            // Inserts one row below StartRowIndex and copies row StartRowIndex into it. For
            // example, StartRowIndex 10 makes row 11 a copy of row 10 and moves the old row 11 to
            // 12.
            objRows = oWorksheet.GetType().InvokeMember("Rows",
                                                        BindingFlags.GetProperty,
                                                        null,
                                                        oWorksheet,
                                                        new object[] { StartRowIndex + 1 });

            objRows.GetType().InvokeMember("Insert",
                                         BindingFlags.InvokeMethod,
                                         null,
                                         objRows,
                                         null, ci);
            objRows = oWorksheet.GetType().InvokeMember("Rows",
                                                                    BindingFlags.GetProperty,
                                                                    null,
                                                                    oWorksheet,
                                                                    new object[] { StartRowIndex });

            objRows2 = oWorksheet.GetType().InvokeMember("Rows",
                                                        BindingFlags.GetProperty,
                                                         null,
                                                        oWorksheet,
                                                         new object[] { StartRowIndex + 1 });
            objRows.GetType().InvokeMember("Copy",
                                             BindingFlags.InvokeMethod,
                                             null,
                                             objRows,
                                             new object[] { objRows2 }, ci);
            ReleaseComObject(objRows);
        }

        public void CallMacro(string MacroName)
        {
            // Runs the macro by name through Run on oExcel, so oExcel must be set; an object built
            // from a workbook alone has none.
            oWorksheet.GetType().InvokeMember("Run", BindingFlags.InvokeMethod, null, oExcel, new object[] { MacroName }, ci);
        }

        public void CopyCell(string rangeCell, string cell, int activeSheet = 1)
        {
            // Switches ActiveSheet to the given sheet, activates it, copies rangeCell onto cell
            // and switches back. oWorksheet is fetched anew on each switch.
            var oldActiveSheet = ActiveSheet;
            ActiveSheet = activeSheet;
            oWorksheet.GetType().InvokeMember("Activate", BindingFlags.InvokeMethod, null, oWorksheet, null);
            object objWorkbook = oWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oWorksheet, new object[] { rangeCell });
            objWorkbook.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, objWorkbook, null);
            object objWorkbook2 = oWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oWorksheet, new object[] { cell });
            objWorkbook.GetType().InvokeMember("Copy", BindingFlags.InvokeMethod, null, objWorkbook, new object[] { objWorkbook2 });
            ActiveSheet = oldActiveSheet;
        }

        public void ActivateCell(string cell, int activeSheet = 1)
        {
            // Activates a cell on the given sheet and then restores ActiveSheet. Excel's active
            // sheet stays the one activated here.
            var oldActiveSheet = ActiveSheet;
            ActiveSheet = activeSheet;
            oWorksheet.GetType().InvokeMember("Activate", BindingFlags.InvokeMethod, null, oWorksheet, null);
            object objWorkbook = oWorksheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oWorksheet, new object[] { cell });
            objWorkbook.GetType().InvokeMember("Activate", BindingFlags.InvokeMethod, null, objWorkbook, null);
            ActiveSheet = oldActiveSheet;
        }


        // Метод для автоподбора ширины столбца в соответствии с содержимым ячейки
        public void AutoFit(string Range)
        {
            // Fits the width of every column in the range to its contents.
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            object o2 = o.GetType().InvokeMember("Columns", BindingFlags.GetProperty, null, o, null);
            o2.GetType().InvokeMember("AutoFit", BindingFlags.InvokeMethod, null, o2, null);
            ReleaseComObject(o2);
            ReleaseComObject(o);
        }

        //Узнать ширину столбца
        public double GetColumnWidth(string Range)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            // ColumnWidth comes back as a number, goes through ToString and is parsed again with
            // the current culture.
            double res = Convert.ToDouble(o.GetType().InvokeMember("ColumnWidth", BindingFlags.GetProperty, null, o, null).ToString());
            ReleaseComObject(o);
            return res;
        }

        // Метод для установки ширины столбца
        public void SetColumnWidth(string Range, double Width)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            // The width, and the height in SetRowHeight, travel as strings made with the current
            // culture.
            o.GetType().InvokeMember("ColumnWidth", BindingFlags.SetProperty, null, o, new object[] { Width.ToString() });
            ReleaseComObject(o);
        }

        public void SetRowHeight(string Range, double Height)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            o.GetType().InvokeMember("RowHeight", BindingFlags.SetProperty, null, o, new object[] { Height.ToString() });
            ReleaseComObject(o);
        }

        public void SetProperty(string Range, string Property, string Value)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            // Property is the name of any settable Range property and is not checked before the
            // call; the string value is handed over as it is.
            o.GetType().InvokeMember(Property, BindingFlags.SetProperty, null, o, new object[] { Value });
            ReleaseComObject(o);
        }

        // Метод для установки размера шрифта
        public void FontSize(string Range, string Size)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            // Получаем объект Font
            object oFnt = o.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, o, null);
            // и устанавливаем его свойству Size значение Size
            oFnt.GetType().InvokeMember("Size", BindingFlags.SetProperty, null, oFnt, new object[] { Size });
            ReleaseComObject(o);
            ReleaseComObject(oFnt);
        }

        // Метод для установки жирного типа
        public void FontBold(string Range, bool Bold)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            // Получаем объект Font
            object oFnt = o.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, o, null);
            // и устанавливаем его свойству Bold значение Bold
            oFnt.GetType().InvokeMember("Bold", BindingFlags.SetProperty, null, oFnt, new object[] { Bold });
            ReleaseComObject(o);
            ReleaseComObject(oFnt);
        }


        // Метод для установки заливки ячейки. ColorIndex - код цвета из стандартной палитры (2003)
        public void BGColor(string Range, string ColorIndex)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            // Получаем объект Interior и свойству его ColorIndex присваиваем новый индекс
            object oInt = o.GetType().InvokeMember("Interior", BindingFlags.GetProperty, null, o, null);
            // ColorIndex is an index into the workbook palette and is passed as a string.
            oInt.GetType().InvokeMember("ColorIndex", BindingFlags.SetProperty, null, oInt, new object[] { ColorIndex });
            ReleaseComObject(oInt);
            ReleaseComObject(o);
        }

        public void BGColor2007(string Range, string ColorIndex)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            // Получаем объект Interior и свойству его ColorIndex присваиваем новый индекс
            object oInt = o.GetType().InvokeMember("Interior", BindingFlags.GetProperty, null, o, null);

            // Sets Interior.Color, a color value, where BGColor sets the palette index; the string
            // is passed as it is.
            oInt.GetType().InvokeMember("Color", BindingFlags.SetProperty, null, oInt, new object[] { ColorIndex });
            ReleaseComObject(oInt);
            ReleaseComObject(o);

        }

        // Функция для заливки цвета клетки:
        // 37 - светло серый;
        // 34 - светло желтый;
        // 35 - светло зеленый;
        // 36 - светло голубой.
        public int GetBGColor(string Range)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            // Получаем объект Interior и свойству его ColorIndex присваиваем новый индекс
            object oInt = o.GetType().InvokeMember("Interior", BindingFlags.GetProperty, null, o, null);
            // Reads the palette index back through its text, so a null or non-integer value makes
            // the call throw.
            int res = Convert.ToInt32(oInt.GetType().InvokeMember("ColorIndex", BindingFlags.GetProperty, null, oInt, null).ToString());
            ReleaseComObject(oInt);
            ReleaseComObject(o);
            return res;
        }


        public int GetBGColor2007(string Range)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            // Получаем объект Interior и свойству его ColorIndex присваиваем новый индекс
            object oInt = o.GetType().InvokeMember("Interior", BindingFlags.GetProperty, null, o, null);

            // Reads Interior.Color as an int, the counterpart of BGColor2007.
            int res = Convert.ToInt32(oInt.GetType().InvokeMember("Color", BindingFlags.GetProperty, null, oInt, null).ToString());
            ReleaseComObject(oInt);
            ReleaseComObject(o);
            return res;
        }


        // Метод формата ячейки
        public void SetCellFormat(string Range, string CellFormat)
        {
            // The format string is set with the culture in ci.
            object Cell = oWorksheet.GetType().InvokeMember("Range",
                                                            BindingFlags.GetProperty, null, oWorksheet,
                                                            new object[] { Range });
            //Присваиваем формат.
            Cell.GetType().InvokeMember("NumberFormat",
                                        BindingFlags.SetProperty, null, Cell,
                                        new object[] { CellFormat }, ci);
            ReleaseComObject(Cell);
        }


        // Метод для установки цвета шрифта в ячейке. ColorIndex - код цвета из стандартной палитры
        public void FontColor(string Range, string ColorIndex)
        {
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            // Получаем объект Font и свойству его ColorIndex присваиваем новый индекс
            object oInt = o.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, o, null);
            // Sets the font's palette index for the whole range.
            oInt.GetType().InvokeMember("ColorIndex", BindingFlags.SetProperty, null, oInt, new object[] { ColorIndex });
        }

        // Метод для объединения ячеек
        public void Merge(string Range)
        {
            // Merges the whole range into one cell.
            object o = oWorksheet.GetType().InvokeMember("Range",
                                                        BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            // Вызываем метод Merge
            o.GetType().InvokeMember("Merge", BindingFlags.InvokeMethod, null, o, new object[] { }, ci);
        }

        //Метод для вставки разрыва страницы
        public void InsPageBreak(string Range)
        {
            object objRange;
            // Adds a horizontal page break positioned by the given range on the current sheet.
            objRange = oWorksheet.GetType().InvokeMember("Range",
                                         BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            object oCol = oWorksheet.GetType().InvokeMember("HPageBreaks", BindingFlags.GetProperty, null, oWorksheet, null);
            object[] Parameters = new Object[1];
            Parameters[0] = objRange;
            Object MyValue = oCol.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oCol, Parameters);
        }

        // Метод для получения данных с указанной ячейки в виде строки
        public string GetValue(string Range)
        {
            object objRange;
            objRange = oWorksheet.GetType().InvokeMember("Range",
                                         BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            // Создаем массив параметров для метода GetValue
            object[] Parameters = new object[1];

            // An empty cell gives an empty string; GetValueZero gives "0" for the same cell.
            object objValue = objRange.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, objRange, Parameters, ci);
            string result = string.Empty;
            if (objValue != null)
            {
                result = objValue.ToString();
            }
            ReleaseComObject(objRange);
            return result;
        }

        // Метод для получения данных с указанной ячейки в виде строки
        // Если ссылка на ячейку не явлется валидной - функция возвращает 0
        // Предыдущая функция генерирует ошибку в подобной ситуации
        public string GetValueZero(string Range)
        {
            object objRange;
            objRange = oWorksheet.GetType().InvokeMember("Range",
                                         BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });

            // Создаем массив параметров для метода GetValue
            object[] Parameters = new object[1];

            object objValue = objRange.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, objRange, Parameters, ci);
            string result = "0";
            if (objValue != null)
            {
                result = objValue.ToString();
            }
            ReleaseComObject(objRange);
            return result;
        }

        #region Методы(не применяемые)

        // Метод для копирования столбца указанное колличество количество ()раз
        public void ExpandColumns(int StartColInd, int NumCols, int Count)
        {
            // Copies the block of NumCols columns starting at StartColInd, Count times. Each pass
            // inserts NumCols blank columns right after the source and pastes the source there,
            // pushing earlier copies to the right. For example, StartColInd 2 with NumCols 2 takes
            // "B:C", inserts at "D:E" and pastes at column D.
            object objRange = oWorksheet.GetType().InvokeMember("Columns",
                                                        BindingFlags.GetProperty,
                                                        null,
                                                        oWorksheet,
                                                        new object[] { IntToLetter(StartColInd) + ":" +
                                        IntToLetter(StartColInd + NumCols - 1) });
            for (int i = 0; i < Count; i++)
            {
                object objRange2 = oWorksheet.GetType().InvokeMember("Columns",
                                                        BindingFlags.GetProperty,
                                                         null,
                                                        oWorksheet,
                                                         new object[] {IntToLetter(StartColInd + NumCols) + ":" +
                                    IntToLetter(StartColInd+NumCols*2-1)});
                objRange2.GetType().InvokeMember("Insert",
                                                 BindingFlags.InvokeMethod,
                                                 null,
                                                 objRange2,
                                                  null, ci);
                objRange2 = oWorksheet.GetType().InvokeMember("Columns",
                                                        BindingFlags.GetProperty,
                                                         null,
                                                        oWorksheet,
                                                         new object[] { IntToLetter(StartColInd + NumCols) });
                objRange.GetType().InvokeMember("Copy",
                                                 BindingFlags.InvokeMethod,
                                                 null,
                                                 objRange,
                                                 new object[] { objRange2 }, ci);
                ReleaseComObject(objRange2);
            }
            ReleaseComObject(objRange);
        }

        // Метод для копирования диапазона по строкам указанное колличество количество ()раз
        public void Expand(int StartRowIndex, int NumRows, int Count)
        {
            // Copies the block of NumRows rows starting at StartRowIndex, Count times, one below
            // the other. Pass i inserts NumRows rows at StartRowIndex + NumRows·(i+1) and pastes
            // the block there. For example, StartRowIndex 5, NumRows 2 and Count 2 take block 5:6
            // and copy it to 7:8 and 9:10.
            object objRange = oWorksheet.GetType().InvokeMember("Rows",
                                                        BindingFlags.GetProperty,
                                                        null,
                                                        oWorksheet,
                                                        new object[] { StartRowIndex.ToString() + ":" + Convert.ToString(StartRowIndex + NumRows - 1) });
            for (int i = 0; i < Count; i++)
            {
                object objRange2 = oWorksheet.GetType().InvokeMember("Rows",
                                                        BindingFlags.GetProperty,
                                                         null,
                                                        oWorksheet,
                                                         new object[] {(StartRowIndex + NumRows * (i + 1)).ToString() + ":" +
                                    Convert.ToString(StartRowIndex + NumRows * (i + 2) - 1) });
                objRange2.GetType().InvokeMember("Insert",
                                                 BindingFlags.InvokeMethod,
                                                 null,
                                                 objRange2,
                                                  null, ci);
                objRange2 = oWorksheet.GetType().InvokeMember("Rows",
                                                        BindingFlags.GetProperty,
                                                         null,
                                                        oWorksheet,
                                                         new object[] { StartRowIndex + NumRows * (i + 1) });
                objRange.GetType().InvokeMember("Copy",
                                                 BindingFlags.InvokeMethod,
                                                 null,
                                                 objRange,
                                                 new object[] { objRange2 }, ci);
                ReleaseComObject(objRange2);
            }
            ReleaseComObject(objRange);
        }

        // Функция для копирования диапазона по строкам большое указанное колличество количество от 0 до 1000!!!!
        public void ExpandBig(int StartRowIndex, int NumRows, int Count)
        {
            // Reaches large counts in fewer passes by copying ever larger blocks of rows that were
            // already copied. The result matches Expand(StartRowIndex, NumRows, Count): the block
            // plus Count copies. For Count 253, 10 single copies make 11 blocks, 9 copies of the
            // first 10 make 101, one copy of the first 100 makes 201, 5 copies of the first 10
            // make 251, and 3 single copies make 254.
            if (Count >= 10)
            {
                //если 10<= Count < 100
                Expand(StartRowIndex, NumRows, 10);
                if (Count >= 100)
                {
                    //если 100<= Count < 1000
                    Expand(StartRowIndex, 10 * NumRows, 9);
                    // (Count − 100) / 100 and Count / 100 are integer divisions done before the
                    // conversion, so the Math.Floor calls around them do not change the result.
                    Expand(StartRowIndex, 100 * NumRows, Convert.ToInt32(Math.Floor(Convert.ToDouble((Count - 100) / 100))));
                    Expand(StartRowIndex, 10 * NumRows, Convert.ToInt32(Math.Floor((Count - Math.Floor(Convert.ToDouble(Count / 100)) * 100) / 10)));
                    Expand(StartRowIndex, NumRows, Convert.ToInt32(Count - Math.Floor(Convert.ToDouble(Count / 10)) * 10));
                }
                else
                {
                    // For a Count from 10 to 99, such as 37: 10 single copies make 11 blocks, 2
                    // copies of the first 10 make 31, and 7 single copies make 38.
                    Expand(StartRowIndex, 10 * NumRows, Convert.ToInt32(Math.Floor(Convert.ToDouble((Count - 10) / 10))));
                    Expand(StartRowIndex, NumRows, Convert.ToInt32(Count - Math.Floor(Convert.ToDouble(Count / 10)) * 10));
                }
            }
            else
            {
                // Below 10, the single-block Expand is called directly; a Count of 0 or less
                // copies nothing.
                Expand(StartRowIndex, NumRows, Count);
            }
        }

        // Метод для удаления строки
        public void DeleteRow(int RowIndex)
        {
            object chosenRow = oWorksheet.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null,
                                                        oWorksheet, new object[] { RowIndex });

            chosenRow.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null,
                                                 chosenRow, new object[] { }, ci);
        }
        // Метод для удаления строки
        public void DeleteRows(int RowIndex, int NumRows)
        {
            // Deletes row RowIndex NumRows times. The rows below move up each time, so NumRows
            // consecutive rows starting at RowIndex are removed.
            for (int item = 0; item < NumRows; item++)
            {
                object chosenRow = oWorksheet.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null,
                                                            oWorksheet, new object[] { RowIndex });

                chosenRow.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null,
                                                     chosenRow, new object[] { }, ci);
            }
        }

        // Метод для удаления столбца
        public void DeleteColum(int ColIndex)
        {
            // Deletes one whole column, given by number and turned into letters, so 28 becomes
            // "AB".
            object chosenRow = oWorksheet.GetType().InvokeMember("Columns", BindingFlags.GetProperty, null,
                                                        oWorksheet, new object[] { IntToLetter(ColIndex) });

            chosenRow.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null,
                                                 chosenRow, new object[] { }, ci);
        }

        // Метод для обрамления диапазона

        public void SetOuterBorders(String Range)
        {
            // Формируем параметр метода Borders
            object[] Parameters = new Object[1];
            // Sets a continuous line on four Borders items, 7, 9, 10 and 8 in that order, reusing
            // one parameter array for each index and style.
            Parameters[0] = 7;

            object oRange;
            object oBorder;

            oRange = oWorksheet.GetType().InvokeMember("Range",
                                         BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            oBorder = oRange.GetType().InvokeMember("Borders", BindingFlags.GetProperty, null, oRange, Parameters);
            Parameters[0] = BORDER_LINESTYLE_CONTINUOS;
            oBorder.GetType().InvokeMember("LineStyle",
                            BindingFlags.SetProperty, null, oBorder, Parameters);
            ReleaseComObject(oBorder);
            Parameters[0] = 9;
            oBorder = oRange.GetType().InvokeMember("Borders", BindingFlags.GetProperty, null, oRange, Parameters);
            Parameters[0] = BORDER_LINESTYLE_CONTINUOS;
            oBorder.GetType().InvokeMember("LineStyle",
                            BindingFlags.SetProperty, null, oBorder, Parameters);
            ReleaseComObject(oBorder);
            Parameters[0] = 10;
            oBorder = oRange.GetType().InvokeMember("Borders", BindingFlags.GetProperty, null, oRange, Parameters);
            Parameters[0] = BORDER_LINESTYLE_CONTINUOS;
            oBorder.GetType().InvokeMember("LineStyle",
                            BindingFlags.SetProperty, null, oBorder, Parameters);
            ReleaseComObject(oBorder);
            Parameters[0] = 8;
            oBorder = oRange.GetType().InvokeMember("Borders", BindingFlags.GetProperty, null, oRange, Parameters);
            Parameters[0] = BORDER_LINESTYLE_CONTINUOS;
            oBorder.GetType().InvokeMember("LineStyle",
                            BindingFlags.SetProperty, null, oBorder, Parameters);
            ReleaseComObject(oBorder);
            ReleaseComObject(oRange);
        }

        public void SetOuterInnerBorders(String range, int? colorIndex = null)
        {
            // Puts a continuous line on each listed Borders item of the range. When colorIndex has
            // a value, it also sets each item's palette color; null leaves the colors as they are.
            var XlBordersIndex = new[] { 7, 8, 9, 10, 11, 12 };

            var parameters = new object[1];

            var oRange = oWorksheet.GetType().InvokeMember("Range",
                BindingFlags.GetProperty, null, oWorksheet, new object[] { range });

            foreach (var xlBordersIndex in XlBordersIndex)
            {
                parameters[0] = xlBordersIndex;
                var oBorder = oRange.GetType().InvokeMember("Borders", BindingFlags.GetProperty, null, oRange, parameters);

                parameters[0] = BORDER_LINESTYLE_CONTINUOS;
                oBorder.GetType().InvokeMember("LineStyle",
                    BindingFlags.SetProperty, null, oBorder, parameters);

                if (colorIndex != null)
                {
                    parameters[0] = colorIndex;
                    oBorder.GetType().InvokeMember("ColorIndex",
                        BindingFlags.SetProperty, null, oBorder, parameters);
                }

                ReleaseComObject(oBorder);
            }
            ReleaseComObject(oRange);
        }


        // Метод для установки свойств диапазонов
        public void SetProperty(String Range, String Property, Int32 Value)
        {
            object oRange;

            // Same as the string overload of SetProperty, but the value is passed as an Int32.
            oRange = oWorksheet.GetType().InvokeMember("Range",
                                         BindingFlags.GetProperty, null, oWorksheet, new object[] { Range });
            oRange.GetType().InvokeMember(Property,
                            BindingFlags.SetProperty, null, oRange, new object[] { Value });

            ReleaseComObject(oRange);
        }
        #endregion
        #endregion

        // Конструктор для стандарта Quick Start
        public EXL()
        {
            // Создаем Excel и делаем созданные объекты привязанными к COM-объектам
            try
            {
                // Если Excel уже открыт, используем существующий запущенный экземпляр
                if (Process.GetProcessesByName("excel").Length > 0)
                {
                    // Получаем указатель на приложение
                    String ClassName = "Excel.Application";
                    // When any excel process is running, the registered active Excel is used and
                    // the new workbook appears there; otherwise a new application object is
                    // created.
                    oExcel = Marshal.GetActiveObject(ClassName);
                }
                else
                {
                    // Пытаемся получить тип класса приложения который мы ищем
                    Type objClassType;
                    // GetTypeFromProgID returns null when Excel is not registered, and the
                    // ExcelException thrown then is rethrown as it is by the first catch.
                    objClassType = Type.GetTypeFromProgID("Excel.Application");
                    if (objClassType == null)
                    {
                        throw new Torsalin.Exceptions.ExcelException("Не обнаружен Excel. Установите необходимое программное обеспечение.");
                    }
                    oExcel = Activator.CreateInstance(objClassType);
                }
            }
            catch (Torsalin.Exceptions.ExcelException)
            {
                throw;
            }
            catch (Exception)
            {
                // Any other failure, such as no active object being registered or no COM
                // activation, falls back to the Excel stand-in (stubs/Office).
                Type objClassType;
                objClassType = Type.GetType("Office.ExcelObject, Office");
                if (objClassType == null)
                {
                    throw new Torsalin.Exceptions.ExcelException("Не обнаружен Excel. Установите необходимое программное обеспечение.");
                }
                oExcel = Activator.CreateInstance(objClassType);
            }

            // Узнаем дочернюю коллекцию Workbooks
            oWorkbooks = oExcel.GetType().InvokeMember("Workbooks", BindingFlags.GetProperty, null, oExcel, null);
            // A new empty workbook is added and its first sheet becomes oWorksheet. No template is
            // opened, no Sign or running heads are applied, and _DoShow keeps its default true.
            ci = new CultureInfo("en-US");
            // Вызываем метод для создания рабочей книги
            oWorkbook = oWorkbooks.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oWorkbooks, null, ci);

            // Получаем коллекции листов и текущий лист
            oWorksheets = oWorkbook.GetType().InvokeMember("Worksheets", BindingFlags.GetProperty, null, oWorkbook, null);

            // Используем метод Item коллекции Worksheets
            object[] args = new object[1];
            args[0] = 1;
            oWorksheet = oWorksheets.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oWorksheets, args);
            CalculationType = ECalculationType.Automatic;
        }

        // Деструктор
        ~EXL()
        {
            // Dispose(false) releases nothing, so the references of an object that was never
            // disposed are left to the runtime.
            Dispose(false);
        }

        // Конструктор объекта EXL из объекта Рабочая книга
        public EXL(object oWorkbookObject)
        {
            // Wraps a workbook obtained elsewhere. oExcel and ci stay null, so IsNull is true, and
            // members that use oExcel, such as Done, CloseIt or CallMacro, cannot run on this
            // object.
            oWorkbook = oWorkbookObject;
            // Получаем коллекции листов и текущий лист
            oWorksheets = oWorkbook.GetType().InvokeMember("Worksheets", BindingFlags.GetProperty, null, oWorkbook, null);

            // Используем метод Item коллекции Worksheets
            object[] args = new object[1];
            args[0] = 1;
            oWorksheet = oWorksheets.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oWorksheets, args);
            // This makes no call, because the cached mode already equals Automatic; that is why it
            // works here without oExcel.
            CalculationType = ECalculationType.Automatic;
        }

        public void SetPageSetupProperty(string sProp, string sVal)
        {
            // Changes are made only when at least one installed printer has a name containing none
            // of "OneNote", "Document Writer" and "Microsoft"; otherwise the call returns without
            // a change. sProp names a PageSetup property of the current sheet, such as
            // "LeftHeader".
            var printerIsExist = false;
            foreach (string p in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                if (!p.Contains("OneNote") && !p.Contains("Document Writer") && !p.Contains("Microsoft"))
                {
                    printerIsExist = true;
                }
            }
            if (!printerIsExist)
                return;
            Object[] Parameters = new Object[1];
            Parameters[0] = sVal;

            object oPageSetup = oWorksheet.GetType().InvokeMember("PageSetup", BindingFlags.GetProperty, null,
                oWorksheet, null);
            oPageSetup.GetType().InvokeMember(sProp, BindingFlags.SetProperty, null, oPageSetup, Parameters);
            ReleaseComObject(oPageSetup);
        }

        public void SetPageSetupProperty(int PageNumber, string sProp, string sVal)
        {
            // PageNumber is a 1-based sheet index. The current sheet goes through the overload
            // above, and any other sheet is fetched from Worksheets and released after the change.
            if (PageNumber == sysSheetNumber)
            {
                SetPageSetupProperty(sProp, sVal);
                return;
            }
            var printerIsExist = false;
            foreach (string p in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                if (!p.Contains("OneNote") && !p.Contains("Document Writer") && !p.Contains("Microsoft"))
                {
                    printerIsExist = true;
                }
            }
            if (!printerIsExist)
                return;
            var oSheet = oWorksheets.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oWorksheets, new object[] { PageNumber });
            Object[] Parameters = new Object[1];
            Parameters[0] = sVal;

            object oPageSetup = oSheet.GetType().InvokeMember("PageSetup", BindingFlags.GetProperty, null,
                oSheet, null);
            oPageSetup.GetType().InvokeMember(sProp, BindingFlags.SetProperty, null, oPageSetup, Parameters);
            ReleaseComObject(oPageSetup);
            ReleaseComObject(oSheet);
        }

        public int GetPageCount()
        {
            try
            {
                // Returns the number of worksheets, or -1 when it cannot be read;
                // EXLInitialization uses Math.Max to fall back to one sheet in that case.
                return Convert.ToInt32(oWorksheets.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oWorksheets, new object[0]));
            }
            catch
            {
                return -1;
            }
        }

        public object GetPageSetupProperty(int PageNumber, string sProp)
        {
            // Reads a PageSetup property of any sheet by index, without the printer check that the
            // setters make.
            if (PageNumber == ActiveSheet)
            {
                return GetPageSetupProperty(sProp);
            }
            var oSheet = oWorksheets.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oWorksheets, new object[] { PageNumber });
            Object[] Parameters = new Object[0];
            object oPageSetup = oSheet.GetType().InvokeMember("PageSetup", BindingFlags.GetProperty, null, oSheet, null);
            object Res = oPageSetup.GetType().InvokeMember(sProp, BindingFlags.GetProperty, null, oPageSetup, Parameters);
            ReleaseComObject(oPageSetup);
            ReleaseComObject(oSheet);
            return Res;
        }


        public object GetPageSetupProperty(string sProp)
        {
            Object[] Parameters = new Object[0];
            object oPageSetup = oWorksheet.GetType().InvokeMember("PageSetup", BindingFlags.GetProperty, null,
                oWorksheet, null);
            object Res = oPageSetup.GetType().InvokeMember(sProp, BindingFlags.GetProperty, null,
                oPageSetup, Parameters);
            ReleaseComObject(oPageSetup);
            return Res;
        }

        // Minimu scale x
        public void ChartMinimumScaleX(int iChart, decimal dValue)
        {
            // Sets the scale on Axes(2) of chart sheet iChart in the workbook's Charts collection.
            // The three methods below differ only in the property they set.
            object oCharts = oWorkbook.GetType().InvokeMember("Charts", BindingFlags.GetProperty, null, oWorkbook, null);
            object oChart = oCharts.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oCharts, new object[] { iChart });

            object oAxis = oChart.GetType().InvokeMember("Axes", BindingFlags.GetProperty, null, oChart, new object[] { 2 });
            oAxis = oAxis.GetType().InvokeMember("MinimumScale", BindingFlags.SetProperty, null, oAxis, new object[] { dValue });
        }

        // Maximum scale x
        public void ChartMaximumScaleX(int iChart, decimal dValue)
        {
            object oCharts = oWorkbook.GetType().InvokeMember("Charts", BindingFlags.GetProperty, null, oWorkbook, null);
            object oChart = oCharts.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oCharts, new object[] { iChart });

            object oAxis = oChart.GetType().InvokeMember("Axes", BindingFlags.GetProperty, null, oChart, new object[] { 2 });
            oAxis = oAxis.GetType().InvokeMember("MaximumScale", BindingFlags.SetProperty, null, oAxis, new object[] { dValue });
        }

        // Major unit x
        public void ChartMajorUnitX(int iChart, decimal dValue)
        {
            object oCharts = oWorkbook.GetType().InvokeMember("Charts", BindingFlags.GetProperty, null, oWorkbook, null);
            object oChart = oCharts.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oCharts, new object[] { iChart });

            object oAxis = oChart.GetType().InvokeMember("Axes", BindingFlags.GetProperty, null, oChart, new object[] { 2 });
            oAxis = oAxis.GetType().InvokeMember("MajorUnit", BindingFlags.SetProperty, null, oAxis, new object[] { dValue });
        }

        // Minor unit x
        public void ChartMinorUnitX(int iChart, decimal dValue)
        {
            object oCharts = oWorkbook.GetType().InvokeMember("Charts", BindingFlags.GetProperty, null, oWorkbook, null);
            object oChart = oCharts.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oCharts, new object[] { iChart });

            object oAxis = oChart.GetType().InvokeMember("Axes", BindingFlags.GetProperty, null, oChart, new object[] { 2 });
            oAxis = oAxis.GetType().InvokeMember("MinorUnit", BindingFlags.SetProperty, null, oAxis, new object[] { dValue });
        }

        private static void Sign(object workbook)
        {
            if (workbook == null)
                throw new ArgumentNullException("workbook");

            var assemblyName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
            string version = string.Format("{0}, version={1}", assemblyName.Name, assemblyName.Version.ToString());

            try
            {
                var author = "Author";
                object builtInDocumentProperties = workbook.GetType().InvokeMember("BuiltInDocumentProperties",
                    BindingFlags.GetProperty,
                    null, workbook, null);
                // Setting Item with a name and a value writes that built-in property in place.
                builtInDocumentProperties.GetType().InvokeMember("Item",
                    BindingFlags.SetProperty,
                    null, builtInDocumentProperties, new object[] { author, version });
            }
            catch (Exception)
            { }

            try
            {
                var generator = "X-Generator";
                // Add's arguments are the name, LinkToContent false, type 4 and the value.
                var xmlProps = new object[] { generator, false, 4, version };

                object customDocumentProperties = workbook.GetType().InvokeMember("CustomDocumentProperties",
                    BindingFlags.GetProperty,
                    null, workbook, null);
                try 
                {
                    customDocumentProperties.GetType().InvokeMember("Add",
                    BindingFlags.InvokeMethod,
                    null, customDocumentProperties, xmlProps);
                }
                catch (TargetInvocationException exAdd)
                {
                    var exCom = exAdd.InnerException as COMException;
                    // When Add fails with this COM code inside the TargetInvocationException, the
                    // existing property's value is set instead; other failures of Add leave the
                    // property unchanged.
                    if (exCom != null && exCom.ErrorCode == -2147467259)
                    {
                        customDocumentProperties.GetType().InvokeMember("Item",
                            BindingFlags.SetProperty,
                            null, customDocumentProperties, new object[] { generator, version });
                    }
                }
            }
            catch (Exception)
            { }
        }

        public static void SetRunningHeads(string Left, string Right)
        {
            // Static: the heads apply to every EXL opened afterwards through EXLInitialization,
            // until they are changed. Null for a side leaves that header alone. Objects from
            // PrevEXL or from the other constructors are not affected.
            LeftRunningHead = Left;
            RightRunningHead = Right;
        }

        // Свойство доступа к активному листу
        public int ActiveSheet
        {
            get
            {
                return sysSheetNumber;
            }
            set
            {
                // Setting a new 1-based number releases the old sheet and fetches
                // Worksheets.Item(number); setting the same number does nothing. An index beyond
                // the sheet count makes the fetch throw after sysSheetNumber has been changed and
                // the old sheet released.
                if (value != sysSheetNumber)
                {
                    sysSheetNumber = value;
                    // Получаем указатель на текущую страницу таблицы, который будет использоваться при работе с другими методами
                    object[] Parameters = new Object[1];
                    Parameters[0] = sysSheetNumber;
                    ReleaseComObject(oWorksheet);
                    oWorksheet = oWorksheets.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, oWorksheets, Parameters);
                }
            }
        }
        public int AnyActiveSheet
        {
            get
            {
                return sysAnySheetNumber;
            }
            set
            {
                // Records the number and looks the sheet up through Sheets. oWorksheet is not
                // changed, so the cell methods keep working on ActiveSheet's sheet.
                if (value != sysAnySheetNumber)
                {
                    sysAnySheetNumber = value;
                    // Получаем указатель на текущую страницу таблицы, который будет использоваться при работе с другими методами
                    object[] Parameters = new Object[1];
                    Parameters[0] = sysAnySheetNumber;
                    object objSheets = oWorkbook.GetType().InvokeMember("Sheets", BindingFlags.GetProperty, null, oWorkbook, null);
                    object objSheet = oWorksheets.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objSheets, Parameters);
                }
            }
        }

        // Свойство доступа к типу калькуляции в таблице
        public ECalculationType CalculationType
        {
            get
            {
                return _CalculationType;
            }
            set
            {
                // Excel is told only when the mode changes compared with the cached field; the
                // constant for each mode is noted below.
                if (value != _CalculationType)
                {
                    _CalculationType = value;
                    object[] Parameters = new Object[1];
                    switch (_CalculationType)
                    {
                        case ECalculationType.Automatic:
                            // xlCalculationAutomatic =  -4105
                            Parameters[0] = -4105;
                            break;
                        case ECalculationType.Manual:
                            //  xlCalculationManual =      -4135
                            Parameters[0] = -4135;
                            break;
                        case ECalculationType.Semiautomatic:
                            //xlCalculationSemiautomatic= 2
                            Parameters[0] = 2;
                            break;
                    }
                    // Calculation is an application setting, so it affects every workbook open in
                    // that Excel.
                    oExcel.GetType().InvokeMember("Calculation", BindingFlags.SetProperty, null, oExcel, Parameters);
                }
            }
        }

        public bool IsNull
        {
            // True when no application object is held, as after a failed PrevEXL or for an object
            // built from a workbook.
            get { return oExcel == null; }
        }
        #endregion
    }

    /// <summary>
    /// Режим пересчёта формул Excel
    /// </summary>
    public enum ECalculationType
    {
        /// <summary>
        /// First member, so the _CalculationType of a new EXL already reads Automatic before any
        /// call to Excel.
        /// </summary>
        Automatic,
        Manual,
        Semiautomatic
    }
}
