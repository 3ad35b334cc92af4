using System;
using System.ServiceModel;
using System.Linq.Expressions;

namespace Torsalin.Statistic
{
	/// <summary>
	/// Элемент статистики - обертка над датой и событием.
	/// </summary>
	internal class StatisticEventInfo
	{
		/// <summary>
		/// Дата-время события.
		/// </summary>
		public DateTime EventDate;
		/// <summary>
		/// Тело события.
		/// </summary>
		public string EventBody;
	}
}
