using Common;
using System.Windows.Forms;
using DBExplore;
using Torsalin.Common.WebHelper;
using Torsalin.Common;

using System.Diagnostics.CodeAnalysis;
using Reports;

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
    }
}
