/*
 * Turns WCF faults that carry ServerContextFault, AuthorisationFault or ValidateFault details into
 * readable text. Each overload uses the detail's Message when the detail is present and its
 * message is not empty, and otherwise returns the fault's own Message. The first two overloads add
 * the chain of inner ExceptionDetail messages through extractAllStack. The validation overload
 * instead adds one line for each entry in the detail's ErrorList.
 */
using System;
using System.Linq;
using System.Text;
using System.ServiceModel;
using Torsalin.Common.Querying;
using System.ServiceModel.Web;

namespace Torsalin.Common.Extensions
{
    public static class FaultExceptionExtension
    {
        public static string ExtractInnerMessage(this FaultException<ServerContextFault> ex)
        {
            if (ex.Detail != null && !String.IsNullOrEmpty(ex.Detail.Message))
                return ex.Detail.Message + extractAllStack(ex.Detail.InnerException);
            return ex.Message;
        }

        public static string ExtractInnerMessage(this FaultException<AuthorisationFault> ex)
        {
            if (ex.Detail != null && !String.IsNullOrEmpty(ex.Detail.Message))
                return ex.Detail.Message + extractAllStack(ex.Detail.InnerException);
            return ex.Message;
        }

        public static string ExtractInnerMessage(this FaultException<ValidateFault> ex)
        {
            if (ex.Detail != null && !String.IsNullOrEmpty(ex.Detail.Message))
            {
                StringBuilder sb = new StringBuilder( ex.Detail.Message );
                foreach (var item in ex.Detail.ErrorList)
                {
                    sb.AppendLine();
                    sb.Append("Свойство '");
                    sb.Append(item.NativePropertyName);
                    // An ObjectName with more than two dot-separated parts, such as "A.B.C", is
                    // labelled as belonging to a nested object, while "A.B" is not.
                    if (2 < item.ObjectName.Split('.').Length)
                        sb.Append("' (во вложенном объекте) Ошибка: ");
                    else
                        sb.Append("' Ошибка: ");

                    sb.Append(item.Message);
                }
                return sb.ToString();
            }
            return ex.Message;
        }

        private static string extractAllStack(ExceptionDetail ex)
        {
            // Starting from an empty string means a null detail adds nothing, and each message
            // that is found is placed after a newline.
            string res = ""; 
            for (; ex != null; ex = ex.InnerException)
            {
                res += System.Environment.NewLine + ex.Message;
            }
            return res;
        }
    }
}
