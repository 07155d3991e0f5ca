using JalmeRel.UtilityLayer;
using System;
using System.Globalization;

namespace JalmeRel.UtilityLayer
{
	public class utilDate
	{
		/// <summary>
		/// 取得指定時間的'週數'。
		/// <para> 20150701 -> 27</para>
		/// </summary>
		/// <returns></returns>
		public static int GetDateWeek(DateTime date)
		{
			return GetDateWeek(date, System.Globalization.CultureInfo.CurrentCulture.Calendar, DayOfWeek.Sunday);
		}
		/// <summary>
		/// 取得指定時間的'週數'。
		/// <para> 20150701 -> 27</para>
		/// </summary>
		/// <returns></returns>
		public static int GetDateWeek(DateTime date, Calendar calender, DayOfWeek FirstDayOfWeek)
		{
			// With CalendarWeekRule.FirstDay, week 1 is the possibly partial week holding January
			// 1.
			return calender.GetWeekOfYear(date, CalendarWeekRule.FirstDay, FirstDayOfWeek);
		}
		/// <summary>
		/// 回傳周的起始日。
		/// <para> Year=2015、week=27 -> 2015/6/28</para>
		/// </summary>
		/// <returns></returns>
		public static DateTime GetWeekBeginDate(int year, int week)
		{
			DateTime YearStart = new DateTime(year, 1, 1);
			// Assumes Sunday-start weeks, as in GetDateWeek's default. For 2015, January 1 is a
			// Thursday (4), so week 27 starts 26*7-4 = 178 days later, on June 28. Week 1 can
			// start in the previous year.
			return YearStart.AddDays(((week - 1) * 7) - (int)YearStart.DayOfWeek);
		}

		/// <summary>
		/// 回傳周的結束日。
		/// <para> Year=2015、week=27 -> 2015/7/4</para>
		/// </summary>
		/// <returns></returns>
		public static DateTime GetWeekEndDate(int year, int week)
		{
			DateTime YearStart = new DateTime(year, 1, 1);
			// 27*7-4-1 = 184 days after January 1, 2015 gives July 4.
			return YearStart.AddDays((week * 7) - (int)YearStart.DayOfWeek - 1);
		}

		/// <summary>
		/// 取得 20151124
		/// </summary>
		/// <returns></returns>
		public static int GetDateNumber()
		{
			return GetDateNumber(DateTime.Now.Date);
		}
		/// <summary>
		/// 取得 20151124
		/// </summary>
		/// <returns></returns>
		public static int GetDateNumber(DateTime date)
		{
			// Packs yyyyMMdd into an int: 2015-11-24 gives 20151124.
			return (date.Year * 10000) + (date.Month * 100) + (date.Day);
		}
	}
}
