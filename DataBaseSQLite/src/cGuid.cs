/**************************************************
 *
 * Generation unic guids.
 * 
 * */

using System;
using System.IO;
using System.Management;

namespace DataBaseSQLite
{
    public static class cGuid
    {
        /// <summary>
        /// Digit alphabet built by GetUniString. Its length is the base that NumToB and BToNum use.
        /// </summary>
        private static string sUniStr_ = "";
        private static string sHDD_Id_ = "";

        private static DateTime dStartDate_;

        /// <summary>
        /// Zero means not initialized: Guid, NumToB, BToNum and GetDateTimeFromGuid check it and
        /// run IniGenGuid first.
        /// </summary>
        private static ulong iLastTick_ = 0;
        private static byte iCnt_ = 0;

        private static System.Random rRnd;

        /// <summary>
        /// Joins the time code padded to 6 characters, the 2-character machine code and a
        /// 2-character random code, maps the result with WinToUnicode and caps it at 10 characters.
        /// Space is not in the alphabet, so BToNum skips the padding when the time is read back.
        /// </summary>
        public static String Guid()
        {   
            if (iLastTick_ == 0)
                IniGenGuid();
            string s = NumToB(TickCountn());

            while (s.Length < 6)
                s = " " + s;
            
            var guid = WinToUnicode(s + sHDD_Id_+NumToB((ulong)(rRnd.NextDouble() * 20000 + 152)));

            if (guid.Length > 10)
                guid = guid.Substring(0, 10);

            return guid;
        }

        /// <summary>
        /// Order matters. iLastTick_ must be nonzero and rRnd must be set before GetCompId runs,
        /// because GetCompId calls NumToB, which would otherwise re-enter this method, and its
        /// fallback uses rRnd.
        /// </summary>
        public static void IniGenGuid()
        {
            sUniStr_ = GetUniString();

            dStartDate_ = new System.DateTime(2004, 1, 1);
            
            iLastTick_ = TickCount();
            
            rRnd = new System.Random();
            
            sHDD_Id_ = GetCompId();
        }
        
        /// <summary>
        /// Counts units of 100000 ticks (10 ms) since dStartDate_, so one second after that date
        /// gives 100.
        /// </summary>
        public static ulong TickCount()
        {
            return (ulong)((System.DateTime.Now.Ticks - dStartDate_.Ticks) / (10000 * 10));
        }
 
 
        /// <summary>
        /// Keeps results increasing: a clock that went back counts as the last tick, and after the
        /// counter reaches 99 within one tick, the next call spins until the tick moves on. The
        /// result is tick × 100 + counter, so tick 500 with counter 3 gives 50003.
        /// </summary>
        public static ulong TickCountn()
        {
            ulong iTeek = TickCount();
            if (iTeek < iLastTick_)
                iTeek = iLastTick_;
            
            if (iTeek == iLastTick_)
            {
                if (iCnt_ == 99)
                {
                    
                    while (iTeek == iLastTick_)
                    {
                        iTeek = TickCount();
                        // Stepping one past the last tick ends the spin when the clock has gone
                        // back, instead of waiting for it.
                        if (iTeek < iLastTick_)
                            iTeek = iLastTick_ + 1;
                    }

                    iCnt_ = 0;
                }
                else
                {
                    iCnt_ += 1;
                }
            }
            else
            {
                
                iCnt_ = 0;
                
                
            }
            
            iLastTick_ = iTeek;
            
            return (iTeek * 100 + iCnt_);

        }
        /// <summary>
        /// Reverses Guid. The first six characters are mapped back and read as a number, divided by
        /// 100 to drop the counter, then scaled back to ticks from dStartDate_. Strings of five
        /// characters or fewer give the current time.
        /// </summary>
        public static DateTime GetDateTimeFromGuid(string sGuid)
        {


            if (iLastTick_ == 0)
                IniGenGuid();
            if (sGuid.Length > 5)
            {
                ulong ul = cGuid.BToNum(UnicodeToWin(sGuid.Substring(0, 6))) / 100;
                ul = ul * 10 * 10000;
                return new System.DateTime(dStartDate_.Ticks + (long)ul); 
            }
            else
                return DateTime.Now;
        }
        /// <summary>
        /// The alphabet has 3 + 51 + 1 + 33 + 64 = 152 characters. In this base, 152 and 23103
        /// (152² − 1) are the smallest and largest two-digit values, which bounds the ranges in
        /// GetCompId.
        /// </summary>
        public static string GetUniString()
        {
            
            string Rez = "";
            Rez = Rez + ((char)35).ToString();//#
            Rez = Rez + ((char)36).ToString();//$
            Rez = Rez + ((char)37).ToString();//%
            
            for (byte i = 40; i <= 90; i++) //64 - @ 0 - 48 A - 65 Z - 90 a - 97
                Rez = Rez + ((char)i).ToString();
            
                Rez = Rez + ((char)92).ToString();//\

            for (byte i = 94; i <= 126; i++)

                Rez = Rez + ((char)i).ToString();

            for (short i = 192; i <= 255; i++)

                Rez = Rez + ((char)i).ToString();

            return Rez;
        }
        public static string WinToUnicode(string sWin)
        {
            string Rez = "";
            for(int i = 0; i < sWin.Length; i++)
            {
                // Characters below 128 are kept. Codes 192 to 255 move up by 848 into 1040 to
                // 1103, and UnicodeToWin moves them back, so the alphabet's upper 64 characters
                // round-trip.
                if ((byte)sWin[i] < (byte)128)
                    Rez = Rez + ((char)sWin[i]).ToString();
                else if ((ushort)sWin[i] >= 192 && (ushort)sWin[i] <= 255)
                    Rez = Rez + ((char)((ushort)sWin[i] + 848)).ToString();
                else
                   Rez = Rez + ((char)sWin[i]).ToString();

            }
            return Rez;
        }
        public static string UnicodeToWin(string sUni)
        {
            string Rez = "";
            for (int i = 0; i < sUni.Length; i++)
            {
                if ((ushort)sUni[i] < (ushort)128)
                    Rez = Rez + ((char)sUni[i]).ToString();
                else if (sUni[i] >= 1040 && sUni[i] <= 1103)
                    Rez = Rez + ((char)(sUni[i] - 848)).ToString();
                else
                    Rez = Rez + ((char)sUni[i]).ToString();

            }
            return Rez;
        }
        /// <summary>
        /// Converts to base 152 with the alphabet's characters as digits, most significant first.
        /// Zero gives the alphabet's first character.
        /// </summary>
        public static string NumToB(ulong iNum)
        {
            if (iLastTick_ == 0)
                IniGenGuid();
        
            string sUn = sUniStr_;
            string Res = "";
            int iLen = sUn.Length;
            ulong iN = iNum;
            if (iNum == 0)
                Res += sUn[0];
            while (iN > 0)
            {
                Res = sUn[(int)(iN % (ulong)iLen)] + Res;
                iN = iN / (ulong)iLen;
            }
            return Res;
        }
        public static ulong BToNum(string sStr)
        {
            if (iLastTick_ == 0)
                IniGenGuid();
            string sUn = sUniStr_;
            int iLen = sUn.Length;
            ulong ul = 0;
           
            int iPos = 0;
            for (int i = 0; i < sStr.Length; i++)
            {
                // Characters outside the alphabet are skipped rather than counted as zero.
                iPos = sUn.IndexOf(sStr[i]); 
                if (iPos > -1)
                    ul = ul * (ulong)iLen + (ulong)iPos;
            }
            return ul;
        }
        public static string GetCompId()
        {
            string Rez = "";

            string[] dr = Directory.GetLogicalDrives();
            string sDisk = "";
            foreach (string sDr in dr)
            {
                // Picks the first three-character drive root other than A or B. If there is none,
                // the random fallback below is used.
                if ((sDr.Length == 3) && (sDr[0] != 'A') && (sDr[0] != 'B'))
                {
                    sDisk = sDr.Substring(0, 1);
                    break;
                }
            }
            if (sDisk.Length == 1)
            {
                ManagementObject disk = new
                ManagementObject("Win32_LogicalDisk.DeviceID='" + sDisk + ":'");
                try
                {
                    string sData = 
                       disk.Properties["FreeSpace"].Value.ToString() +
                       (string)disk.Properties["VolumeSerialNumber"].Value +
                       System.Environment.MachineName + " # " +
                       System.Environment.UserName;
                    // Sums the character codes of the free space, volume serial number, machine
                    // name and user name. Sums outside 152 to 23103 fold into 152 to 23051, so
                    // NumToB gives exactly two characters.
                    int iData = 0;
                    for (int i = 0; i < sData.Length; i++)
                        iData = iData + sData[i];
                    if (iData < 152 || iData > 23103)
                        iData = 152 + iData % 22900;
                    Rez = NumToB((ulong) iData);

                }
                catch (Exception)
                {

                }
            }
            // A failure above leaves Rez empty. A random value from 152 up to 20152, also two
            // characters, replaces it.
            if (Rez.Length != 2)
            {
                Rez = NumToB((ulong)(rRnd.NextDouble() * 20000 + 152));
            }
            return Rez;
        }

        


    }
}
