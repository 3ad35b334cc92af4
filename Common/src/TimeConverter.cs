/*
 * Converts a DateTime to whole minutes counted from DateTime.MinValue and back, so Int2Time
 * applied to Time2Int's result returns the input cut down to the minute.
 */
namespace Common
{
	using System;
	using System.Globalization;

	public static class TimeConverter
	{ 
		public static int Time2Int(DateTime value)
		{ 
			TimeSpan ts;
			ts = TimeSpan.FromTicks(value.Ticks);
			// The cast drops the fraction, so 90.7 minutes gives 90.
			return (int)ts.TotalMinutes;
		}

		public static DateTime Int2Time(int value)
		{ 
			TimeSpan ts;
			ts = TimeSpan.FromMinutes(value);

			GregorianCalendar g = new GregorianCalendar();
			DateTime dtResult = DateTime.MinValue;
			dtResult = g.AddDays(dtResult, ts.Days);
			dtResult = g.AddHours(dtResult, ts.Hours);
			dtResult = g.AddMinutes(dtResult, ts.Minutes);
			return dtResult;
		}
		public static TimeSpan Int2TimeSpan(int value)
		{ 
			TimeSpan ts;
			ts = TimeSpan.FromMinutes(value);
			return ts;
		}
	}
}
