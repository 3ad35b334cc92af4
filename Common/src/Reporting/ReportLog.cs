/*
 * Records each report run as one row in the _AuditReport table. The constructor builds a
 * ReportNode XML document, and AddParameter appends Parameter elements to it. BeginReport inserts
 * the row, marked unsuccessful and holding that XML, and keeps its id and start time. End and
 * InvokeReportError, shaped as event handlers, then update the same row with the elapsed time and
 * the outcome. Parameters must be added before BeginReport, because the XML is copied into the row
 * only at insert.
 */
using System;
using System.Collections;
using System.Xml;
using DataBaseSQLite;

namespace Common.Reporting
{
    /// <summary>
    /// Журнал формирования отчётов: каждый запуск отчёта пишется строкой в _AuditReport
    /// (dDate, cReportName, cUserID, ntime в секундах, lsuccess, cerrorlog, xmlparameters);
    /// эти строки показывает AuditReportLog.
    /// </summary>
    public class ReportLog
    {
        public const string TableName = "_AuditReport";

        private readonly string _reportName;
        private readonly string _userGuid;
        private readonly XmlDocument _parameters = new XmlDocument();
        private string _id;
        private DateTime _begin;

        public ReportLog(string reportName, string userGuid)
        {
            _reportName = reportName;
            _userGuid = userGuid;
            XmlElement root = _parameters.CreateElement("ReportNode");
            root.SetAttribute("Name", reportName);
            root.AppendChild(_parameters.CreateElement("Parameters"));
            _parameters.AppendChild(root);
        }

        public void AddParameter(string caption, string id, string displayedText, string typeFullName)
        {
            XmlElement parameter = _parameters.CreateElement("Parameter");
            parameter.SetAttribute("Name", caption);
            parameter.SetAttribute("Value", id);
            parameter.SetAttribute("DisplayedAs", displayedText);
            parameter.SetAttribute("DataType", typeFullName);
            // DocumentElement.FirstChild is the Parameters element appended in the constructor, so
            // nothing may be inserted before it.
            _parameters.DocumentElement.FirstChild.AppendChild(parameter);
        }

        /// <summary>
        /// Начало формирования: запись запуска в журнал (успешным его отмечает End).
        /// </summary>
        public void BeginReport()
        {
            _begin = DateTime.Now;
            Hashtable row = new Hashtable();
            // The id is kept so that Write updates this same row rather than adding a new one.
            row["id"] = _id = cGuid.Guid();
            row["dDate"] = _begin;
            row["cReportName"] = _reportName;
            row["cUserID"] = _userGuid;
            // A run starts as failed, and only End sets lsuccess to true.
            row["lsuccess"] = false;
            row["xmlparameters"] = _parameters.OuterXml;
            VDB.InsertInto(TableName, ref row);
        }

        /// <summary>
        /// Отчёт сформирован: время формирования в секундах.
        /// </summary>
        public void End(object sender, EventArgs e)
        {
            Write(true, null);
        }

        /// <summary>
        /// Ошибка формирования; sender - исключение (подписывается на OnReportError обработчика отчёта).
        /// </summary>
        public void InvokeReportError(object sender, EventArgs e)
        {
            Exception ex = sender as Exception;
            // A sender that is not an exception is stored as its string form.
            Write(false, ex != null ? ex.Message : Convert.ToString(sender));
        }

        private void Write(bool success, string error)
        {
            // If BeginReport was never called there is no row to update, so nothing is written.
            if (_id == null)
                return;
            Hashtable row = new Hashtable();
            // Elapsed time is truncated to whole seconds, so 2.9 s is stored as 2.
            row["ntime"] = (long)(DateTime.Now - _begin).TotalSeconds;
            row["lsuccess"] = success;
            if (error != null)
                row["cerrorlog"] = error;
            VDB.UpdateItem(TableName, ref row, _id);
        }
    }
}
