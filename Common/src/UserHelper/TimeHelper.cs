using System;
using System.Diagnostics;

namespace Common.UserHelper
{
    public static class TimeHelper
    {
        /// <summary>
        /// Миллисекунды с момента запуска системы (64-разрядный счётчик).
        /// </summary>
        public static ulong GetLongTickCount()
        {
            return (ulong)(Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000));
        }

        /// <summary>
        /// Время в виде dd.MM.yy HH:mm:ss:ffff, как в строках лог-файла.
        /// </summary>
        public static string TimeTo_dd_MM_yy_HH_mm_ss_ffff(DateTime p_time)
        {
            return p_time.ToString("dd.MM.yy HH:mm:ss:ffff");
        }
    }
}
