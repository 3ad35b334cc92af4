/*
 * Builds a set of reports one after another. Each report is driven by reflection from its XML
 * description, and its progress is reported to the reports window. For every entry, the window is
 * first told the report is in work. The report's method is then looked up on this class by name,
 * and its arguments are taken from the set or from the report's defaults. They are converted to
 * the method's parameter types and the method is invoked. A final state, Done or an error message,
 * is sent afterwards.
 */
using Common;
using Common.Filter.FilterElements;
using Common.Reporting;
using Sets;
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Torsalin.Common;

using System.Diagnostics.CodeAnalysis;

//https://msdn.microsoft.com/en-us/library/Bb613591.aspx  SuppressMessage
//https://msdn.microsoft.com/en-us/library/system.diagnostics.codeanalysis.suppressmessageattribute(v=vs.110).aspx
[assembly: SuppressMessage("Microsoft.Design", "CA1014:MarkAssembliesWithClsCompliant")]  

[assembly: SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Scope = "type", Target = "~T:Reporting.ReportHandlers")]
[assembly: SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Scope = "type", Target = "~T:Reporting.ReportHandlers")]

namespace Reporting
{
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
    public partial class ReportHandlers
    {
        /// <summary>
        /// Delegate shape for a message-box call: parent form, text, box type and buttons in that
        /// order, returning the chosen MsgBoxResult.
        /// </summary>
        private delegate Interfaces.IMsgBox.MsgBoxResult ShowMsgBoxDelegateShow(Form MsgParent, string MsgText, Interfaces.IMsgBox.MsgBoxType MsgType, Interfaces.IMsgBox.MsgBoxBtns Btns);

        /// <summary>
        /// Построение набора отчетов (ReportsFrm.BuildReportSet). Каждый ReportInReportSet ищется в
        /// XML отчетов по Container и ReportName, его метод вызывается со значениями ReportParameter
        /// набора, а для не заданных в наборе параметров - со значениями по умолчанию из описания
        /// отчета. Состояние каждого отчета передается в окно отчетов (DoUpdateReportFilterElement).
        /// </summary>
        public void ReportSetExecuter(XmlNodeList reportsInReportSet, bool isOpenReportAfterBuilding)
        {
            XmlDocument reportingXml = ReportsFrm.ReportingXML;
            foreach (XmlNode reportInSet in reportsInReportSet)
            {
                string id = reportInSet.Attributes["ID"].Value;
                string name = reportInSet.Attributes["ReportName"].Value;
                // The Work state is sent before anything can fail, so the window always gets a
                // start update and a finish update for each entry.
                ReportsFrm.DoUpdateReportFilterElement(new ReportInformation { Id = id, Name = name, State = ReportState.Work, IsOpenReportAfterBuilding = isOpenReportAfterBuilding });
                // done is created without a State. It only becomes Done after a successful invoke;
                // on failure only ErrorMessage is filled.
                var done = new ReportInformation { Id = id, Name = name, IsOpenReportAfterBuilding = isOpenReportAfterBuilding };
                try
                {
                    XmlElement report = Common.Helpers.Xml.GetReportNode(reportingXml, reportInSet.Attributes["Container"].Value, name);
                    XmlNode execution = report.SelectSingleNode("Execution");
                    // GetMethod with a name alone finds only public methods of this class. If the
                    // ReportingMethod name is not found, the null method throws below, and the
                    // entry ends with that error.
                    MethodInfo method = GetType().GetMethod(execution.Attributes["ReportingMethod"].Value);
                    ParameterInfo[] methodParameters = method.GetParameters();
                    XmlNodeList parameterNames = execution.SelectNodes("Parameters/Parameter");
                    object[] values = new object[parameterNames.Count];
                    // Arguments match the method's parameters by position: the i-th Parameter
                    // element of Execution feeds the i-th method parameter.
                    for (int i = 0; i < values.Length; i++)
                    {
                        string parameterName = parameterNames[i].Attributes["Name"].Value;
                        XmlNode setValue = reportInSet.SelectSingleNode("ReportParameter[@Name='" + parameterName + "']/@Value");
                        // A set value wins when present and non-empty. For example, if the set
                        // gives Period='Q1', then 'Q1' is used. If the set has no Period entry,
                        // the Value of the report's own Parameters/Parameter[@Name='Period'] is
                        // used.
                        string value = setValue != null && setValue.Value != string.Empty
                            ? setValue.Value
                            : report.SelectSingleNode("Parameters/Parameter[@Name='" + parameterName + "']/@Value").Value;
                        // Only values containing GetSetting[ are resolved through
                        // GlobSet.ParseGetSetting; all other values stay plain strings.
                        object parsed = value.Contains("GetSetting[") ? GlobSet.ParseGetSetting(value, Interfaces.CommonEnums.RowEditorState.SERCH) : value;
                        // For example, "5" for an int parameter becomes 5. A value that cannot be
                        // converted throws, and only this entry fails; the loop goes on with the
                        // next report.
                        values[i] = Convert.ChangeType(parsed, methodParameters[i].ParameterType);
                    }
                    method.Invoke(this, values);
                    done.State = ReportState.Done;
                }
                catch (Exception ex)
                {
                    // Errors raised inside the report method arrive wrapped by Invoke, so the
                    // inner exception's message is preferred when there is one.
                    done.ErrorMessage = (ex.InnerException ?? ex).Message;
                }
                ReportsFrm.DoUpdateReportFilterElement(done);
            }
        }
    }
}
