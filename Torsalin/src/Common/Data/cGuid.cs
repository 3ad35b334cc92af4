using System;
using System.IO;
using System.Management;
namespace Torsalin.Common.Data
{
  /// <summary>
  /// Генератор и шифриратор Guid
  /// </summary>
  public static class cGuid
  {
    static object lockObject = new object();

    static DateTime dStartDate_;
    static String sUniStr_ = "";    // Таблица кодирования
    static String sHDD_Id_ = "";    // Идентификатор компьютера
    static ulong iLastTick_ = 0;    // Отрезки времени
    static Byte iCnt_ = 0;          // Количество Guid выданных в течении отрезка
    static Random rRnd;             // Random
    /// <summary>
    /// Получить Guid
    /// </summary>
    static public String Guid()
    {
      String Result = null;
      lock (lockObject)
      {
        // Zero means not yet initialized; every entry point checks this before using the table or
        // the start date.
        if (iLastTick_ == 0)
          IniGenGuid();
        // Pads the tick part to six characters with spaces. Space is not in the table, so BToNum
        // skips it. A value of 152^6 (about 1.23e13) or more gives seven digits, and the cut to
        // ten then trims the tail.
        String s = cGuid.NumToB(TickCountn());
        while (s.Length < 6) s = " " + s;
        // The layout is six tick characters, two machine characters and two random ones.
        // 152..20151 always gives exactly two digits, since 152^2 = 23104.
        Result = WinToUnicode(s + sHDD_Id_ + NumToB((ulong)(rRnd.NextDouble() * 20000 + 152)));
        if (Result.Length > 10)
          Result = Result.Substring(0, 10);
      }
      return Result;
    }
    /// <summary>
    /// Инициализация генератора Guid
    /// </summary>
    static public void IniGenGuid()
    {
      // Order matters. The table and start date must exist before TickCount and NumToB. iLastTick_
      // must be non-zero before GetCompId, so NumToB does not re-enter here. rRnd must exist for
      // GetCompId's random fallback.
      sUniStr_ = GetUniString();
      dStartDate_ = new DateTime(2004, 1, 1);
      iLastTick_ = cGuid.TickCount();
      rRnd = new Random();
      sHDD_Id_ = GetCompId();
    }
    /// <summary>
    /// Получить количество прошедших 100-мсекунд с начала отсчета (01.01.2004)
    /// </summary>
    /// <returns>Последовательность 100-мсекунд</returns>
    static public ulong TickCount()
    {
      // One unit is 100000 ticks of 100 ns, which is 10 ms, counted on local time from the start
      // date.
      return (ulong)((DateTime.Now.Ticks - dStartDate_.Ticks) / 100000);
    }
    /// <summary>
    /// Получить счетчик 100-мсекунд + iCnt_
    /// </summary>
    /// <returns>Последовательность 100-мсекунд + iCnt_</returns>
    static public ulong TickCountn()
    {
      ulong ic = cGuid.TickCount();
      if (ic < iLastTick_)
        ic = iLastTick_;
      // Если прежний тик
      if (ic == iLastTick_)
      {
        // The counter fills the last two decimal digits of ic * 100 + iCnt_, so at most 100 ids
        // share one tick.
        if (iCnt_ == 99)
        {
          // Если счетчик переполнен, то спим до следующего тика
          while (ic == iLastTick_)
          {
            System.Threading.Thread.Sleep(10);
            ic = cGuid.TickCount();
            if (ic < iLastTick_)
              ic = iLastTick_ + 1;
          }
          iCnt_ = 0;
        }
        else
          iCnt_++;
      }
      else
      {
        // Если новый тик - обнуляем
        iCnt_ = 0;
      }

      iLastTick_ = ic;

      return ic * 100 + iCnt_;
    }
    /// <summary>
    /// Получить время создания Guid
    /// </summary>
    /// <param name="sGuid">Созданный Guid</param>
    /// <returns>Время создания</returns>
    static public DateTime GetDateTimeFromGuid(String sGuid)
    {
      if (iLastTick_ == 0)
        IniGenGuid();
      if (sGuid.Length > 5)
      {
        // Dividing by 100 drops the per-tick counter, and multiplying by 100000 turns units back
        // into ticks. For example, 1234567 gives 12345 units, or 1234500000 ticks after the start
        // date.
        ulong iTcgu = cGuid.BToNum(UnicodeToWin(sGuid.Substring(0, 6))) / 100;
        iTcgu = iTcgu * 100000;
        return new DateTime(dStartDate_.Ticks + (long)iTcgu);
      }
      // Strings shorter than six characters carry no time, so the current time is returned
      // instead.
      return DateTime.Now;
    }
    /// <summary>
    /// Получить Uni строку из 152 символов
    /// </summary>
    /// <returns>Uni строка символов</returns>
    static public String GetUniString()
    {
      // Builds the base-152 digit table: 3 + 51 + 1 + 33 + 64 = 152 characters, starting at '#'.
      String Result = "";

      Result += '#';//35
      Result += '$';//36
      Result += '%';//37
      for (byte i = 40; i <= 90; i++)
      {
        Result += ((char)i).ToString();
      }
      Result += '\\';//92

      for (byte i = 94; i <= 126; i++)
      {
        Result += ((char)i).ToString();
      }
      for (short i = 192; i <= 255; i++)
      {
        Result += ((char)i).ToString();
      }
      return Result;
    }
    /// <summary>
    /// Перевод строки Win в ANSI
    /// </summary>
    /// <param name="sWin">Строка Win</param>
    /// <returns>Строка Ansi</returns>
    static public String WinToUnicode(String sWin)
    {
      String Result = "";
      for (int i = 0; i < sWin.Length; i++)
      {
        if (sWin[i] < 128)
        {
          Result += sWin[i].ToString();
        }
        else if (sWin[i] >= 192 && sWin[i] <= 255)
        {
          // Codes 192..255 move up by 0x350 to 0x410..0x44F; UnicodeToWin reverses exactly this
          // range.
          Result += ((char)(sWin[i] + 0x350)).ToString();// Win англ щбюяязбацхдуеткпнго 1030-1103
        }
        else
        {
          Result += sWin[i].ToString();
        }
      }
      return Result;
    }
    /// <summary>
    /// Перевод строки ANSI в Win
    /// </summary>
    /// <param name="sUni">Строка ANSI</param>
    /// <returns>Строка Win</returns>
    static public String UnicodeToWin(String sUni)
    {
      String Result = "";
      for (int i = 0; i < sUni.Length; i++)
      {
        if (sUni[i] < 128)
        {
          Result += sUni[i].ToString();
        }
        else if (sUni[i] >= 0x410 && sUni[i] <= 0x44F)
        {
          Result += ((char)(sUni[i] - 0x350)).ToString();// Win англ щбюяязбацхдуеткпнго 1030-1103
        }
        else
        {
          Result += sUni[i].ToString();
        }
      }
      return Result;
    }
    /// <summary>
    /// Получить строку ANSI из десятичного числа
    /// </summary>
    /// <param name="iNum">Десятичное число</param>
    static public String NumToB(ulong iNum)
    {
      if (iLastTick_ == 0)
        IniGenGuid();
      String sBaseStr = sUniStr_;
      String Result = "";
      int iN = sBaseStr.Length;
      ulong ii = iNum;

      // Zero would otherwise give an empty string, so it becomes the single first digit.
      if (iNum == 0)
        Result += sBaseStr[0];
      while (ii > 0)
      {
        Result = sBaseStr[(int)(ii % (ulong)iN)] + Result;
        ii /= (ulong)iN;
      }
      return Result;
    }
    /// <summary>
    /// Получить десятичное число из строки ANSI
    /// </summary>
    /// <param name="sStr">Строка ANSI</param>
    static public ulong BToNum(String sStr)
    {
      if (iLastTick_ == 0)
        IniGenGuid();
      String sBaseStr = sUniStr_;
      int iN = sBaseStr.Length;
      ulong iNum = 0;
      int i1 = 0;
      for (int i = 0; i < sStr.Length; i++)
      {
        // Characters missing from the table are skipped, not rejected.
        i1 = sBaseStr.IndexOf(sStr[i]);// Index from 0
        if (i1 > -1)
          iNum = iNum * (ulong)iN + (ulong)(i1);
      }
      return iNum;
    }
    /// <summary>
    /// generating a unique id for the current machine hardware
    /// </summary>
    /// <returns></returns>
    public static String GetCompId()
    {
      string sVolumeSerialNumber = "";
      string[] drives = Directory.GetLogicalDrives();
      string sDiskC = "";
      // retrieving from logical disk (different than physical drive) the first volume serial number.
      foreach (string q in drives)
      {
        // Takes the first root of the form "X:\" other than A and B.
        if (q.Length == 3 && q[0] != 'A' && q[0] != 'B')
        {
          sDiskC = q.Substring(0, 1);
          break;
        }
      }

      if (sDiskC.Length == 1)
      {
        using (ManagementObject disk =
            new ManagementObject("Win32_LogicalDisk.DeviceID='" + sDiskC + ":'"))
        {
          try
          {
            string s_FreeSpace = disk.Properties["FreeSpace"].Value.ToString();
            // Free space is part of the sum, so the id can change between runs on the same
            // machine.
            string fullSerialNumberVolume = s_FreeSpace + (string)disk.Properties["VolumeSerialNumber"].Value
                            + System.Environment.MachineName + " # " + System.Environment.UserName;
            int i = 0;
            for (int ii = 0; ii < fullSerialNumberVolume.Length; ii++)
              i += fullSerialNumberVolume[ii];
            // Keeps the sum in 152..23103, the two-digit range. For example, 30000 becomes 152 +
            // 7100 = 7252.
            if (i < 152 || i > 23103)
              i = 152 + i % 22900;

            sVolumeSerialNumber = NumToB((ulong)i);
          }
          catch
          { }
        }
      }
      // This also covers WMI errors swallowed above.
      if (sVolumeSerialNumber.Length != 2)
        // Если при тех условиях не получилось получить VolumeSerialNumber - то возвращаем случайное
        sVolumeSerialNumber = NumToB((ulong)(rRnd.NextDouble() * 20000 + 152));
      return sVolumeSerialNumber;
    }
    /// <summary>
    /// getting volume serial... for c when exists
    /// </summary>
    /// <returns></returns>
    public static String GetFirstVolumeSerialNumber()
    {
      string[] drives = Directory.GetLogicalDrives();
      string sDiskC = "";
      // retrieving from logical disk (different than physical drive) the first volume serial number.
      foreach (string q in drives)
      {
        if (q.Length == 3 && q[0] != 'A' && q[0] != 'B')
        {
          sDiskC = q.Substring(0, 1);
          break;
        }
      }
      string RetVal;
      if (sDiskC.Length == 1)
      {
        using (ManagementObject disk =
            new ManagementObject("Win32_LogicalDisk.DeviceID='" + sDiskC + ":'"))
        {
          RetVal = (string)disk.Properties["VolumeSerialNumber"].Value;
        }
      }
      else
      {
        // Unlike GetCompId, this method has no fallback when no drive qualifies.
        throw new Exception("Диск не найден.");
      }
      return RetVal;
    }
  }
}
