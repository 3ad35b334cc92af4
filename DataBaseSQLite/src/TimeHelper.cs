/*
 * Sets the machine's local clock to the database's time, using the kernel32 SetLocalTime call. The
 * server time comes from the query 'select getdate()'; if no time is returned, the clock is left
 * unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace DataBaseSQLite
{
    public static class TimeHelper
    {
        [DllImport("kernel32.dll")]
        static extern bool SetLocalTime([In] ref VDB.SYSTEMTIME lpLocalTime);

        public static void SyncronizeLocalTime()
        {
            VDB.SYSTEMTIME st = new VDB.SYSTEMTIME();
            object oServerTime = VDB.GetServerDateTime();

            if (oServerTime != null)
            {
                st.FromDateTime((DateTime)oServerTime);
                SetLocalTime(ref st);
            }
        }

        public static object GetServerDateTime()
        {
            if (VDB.IsConnectionOK)
            {
                MyDataTable dt = VDB.SQLExec("select getdate()");
                if (dt != null)
                {
                    // Takes the first column of the first row, which must hold a DateTime for the
                    // cast to succeed.
                    return (DateTime)dt.Rows[0][0];
                }
            }

            return null;
        }
    }
}
