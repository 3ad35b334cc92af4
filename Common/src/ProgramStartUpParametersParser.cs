/*
 * Scans the command-line arguments for a "setrights" token, matched case-insensitively. It
 * Base64-decodes the next argument with the system default encoding, splits the result into
 * non-empty lines, and passes them to SetWriteAccessToAllSids.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Common
{
    public class ProgramStartUpParametersParser
    {
        public static void ParseStartupParameters(string[] Param)
        {
            for (int ii = 0; ii < Param.Length; ii++)
            {
                if (Param[ii].ToLower() == "setrights")
                {
                    // The pre-increment consumes the value argument, so the loop does not scan it
                    // again as a token.
                    string base64SetRights = Param[++ii];
                    base64SetRights = Encoding.Default.GetString(Convert.FromBase64String(base64SetRights));
                    Common.Security.BaseActions.SetWriteAccessToAllSids(base64SetRights.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
        }
    }
}
