/*
 * Creates spreadsheet writers, either as new files or from templates, and shows either a writer's
 * file or a file given by name.
 */
using System.Net.Mail;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Torsalin.Common.Reporting
{
    public interface IExcelManager
    {
        IExcelWriter CreateNew(string fileName);
        IExcelWriter OpenTemplate(string templateFileName, string fileName=null);
        void Show(IExcelWriter writer, string fileName=null, bool overwrite=true);
        void Show(string fileName);
    }
}
