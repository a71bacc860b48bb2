using System;

namespace Melvimex.ExtensionMethods
{
	public static class DateTimeExtenders
	{
		public static string ToShortDate(this DateTime date)
		{
			// Uses ExtensionMethodsSettings.DefaultCulture, not the culture of the calling thread.
			return date.ToString(ExtensionMethodsSettings.DefaultCulture.DateTimeFormat.ShortDatePattern, ExtensionMethodsSettings.DefaultCulture);
		}

		public static string ToShortDate(this DateTime? date)
		{
			if (!date.HasValue) return null;
			return date.Value.ToString(ExtensionMethodsSettings.DefaultCulture.DateTimeFormat.ShortDatePattern, ExtensionMethodsSettings.DefaultCulture);
		}

		public static string ToString(this DateTime? date, string format, string nullText)
		{
			if (!date.HasValue) return nullText;
			// Unlike the other formatters here, this uses the current thread culture.
			return date.Value.ToString(format);
		}

		public static string ToShortDate(this DateTime date, System.Globalization.CultureInfo culture)
		{
			return date.ToString(culture.DateTimeFormat.ShortDatePattern, culture);
		}

		public static string ToShortDate(this DateTime date, string culture)
		{
			// An unknown culture name throws CultureNotFoundException.
			return date.ToShortDate(new System.Globalization.CultureInfo(culture));
		}

		public static string ToLongDate(this DateTime date)
		{
			return date.ToString(ExtensionMethodsSettings.DefaultCulture.DateTimeFormat.LongDatePattern, ExtensionMethodsSettings.DefaultCulture);
		}

		public static string ToLongDate(this DateTime date, string culture)
		{
			return date.ToLongDate(new System.Globalization.CultureInfo(culture));
		}

		public static string ToLongDate(this DateTime date, System.Globalization.CultureInfo culture)
		{
			return date.ToString(culture.DateTimeFormat.LongDatePattern, culture);
		}

		public static string ToShortTime(this DateTime time)
		{
			return time.ToString(ExtensionMethodsSettings.DefaultCulture.DateTimeFormat.ShortTimePattern, ExtensionMethodsSettings.DefaultCulture);
		}

		public static string ToShortTime(this DateTime date, string culture)
		{
			return date.ToShortTime(new System.Globalization.CultureInfo(culture));
		}

		public static string ToShortTime(this DateTime time, System.Globalization.CultureInfo culture)
		{
			return time.ToString(culture.DateTimeFormat.ShortTimePattern, culture);
		}

		public static string ToLongTime(this DateTime time)
		{
			return time.ToString(ExtensionMethodsSettings.DefaultCulture.DateTimeFormat.LongTimePattern, ExtensionMethodsSettings.DefaultCulture);
		}

		public static string ToLongTime(this DateTime date, string culture)
		{
			return date.ToLongTime(new System.Globalization.CultureInfo(culture));
		}

		public static string ToLongTime(this DateTime time, System.Globalization.CultureInfo culture)
		{
			return time.ToString(culture.DateTimeFormat.LongTimePattern, culture);
		}

		/// <summary>
		/// Gets the first day of the month for the given date
		/// </summary>
		/// <param name="date">the date</param>
		/// <returns>first day of month</returns>
		public static DateTime FirstDayOfMonth(this DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1);
		}

		/// <summary>
		/// Gets the last day of the month for the given date
		/// </summary>
		/// <param name="date">the date</param>
		/// <returns>last day of month</returns>
		public static DateTime LastDayOfMonth(this DateTime date)
		{
			// Example: 2024-02-15 gives 2024-02-01, then 2024-03-01, then 2024-02-29. The time of
			// day is dropped.
			DateTime result = date.FirstDayOfMonth();
			result = result.AddMonths(1);
			result = result.AddDays(-1);
			return result;
		}

		/// <summary>
		/// Gets the first day of the week for the given date
		/// </summary>
		/// <param name="date">the date</param>
		/// <returns>first day of week</returns>
		public static DateTime FirstDayOfWeek(this DateTime date)
		{
			// Weeks here start on Sunday (DayOfWeek 0). Wednesday 2024-05-15 gives Sunday
			// 2024-05-12, while WeekOfYear counts from Monday.
			DateTime result = new DateTime(date.Year, date.Month, date.Day);
			result = result.AddDays(-(int)date.DayOfWeek);
			return result;
		}

		/// <summary>
		/// Gets the last day of the week for the given date
		/// </summary>
		/// <param name="date">the date</param>
		/// <returns>last day of week</returns>
		public static DateTime LastDayOfWeek(this DateTime date)
		{
			DateTime result = date.FirstDayOfWeek();
			result = result.AddDays(6);
			return result;
		}

		/// <summary>
		/// Removes the time portion of the date
		/// </summary>
		/// <param name="date">the date</param>
		/// <returns>date only</returns>
		public static DateTime DateOnly(this DateTime date)
		{
			// The result has DateTimeKind.Unspecified, whatever the input Kind.
			return new DateTime(date.Year, date.Month, date.Day);
		}

		/// <summary>
		/// Removes the date portion of the time
		/// </summary>
		/// <param name="time">the date</param>
		/// <returns>time only</returns>
		public static DateTime TimeOnly(this DateTime time)
		{
			// A fixed date keeps times comparable. Milliseconds are dropped.
			return new DateTime(2000, 1, 1, time.Hour, time.Minute, time.Second);
		}

		/// <summary>
		/// Return the last second of a day
		/// </summary>
		/// <param name="date">date</param>
		/// <returns>the date with the timestamp set to the last millisecond of the day</returns>
		public static DateTime GetEndOfDay(this DateTime date)
		{
			return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59, 999);
		}

		/*
		 * The first thing, many countries follow the ISO 8601 norm that says, that
		 * the first week of the year is the week, that contains the first thursday of January.
		 * In other words, the first week of the year, is the first week holding more
		 * than 3 days of the year (including weekend days).
		 * 
		 * We are calculating the week from this description.
		 */

		/// <summary>
		/// Gets the week number for this date
		/// </summary>
		/// <param name="date">date to get the week for</param>
		/// <returns>the week number</returns>
		public static int WeekOfYear(this DateTime date)
		{
			bool morethanfiveweeks = false;
			int dayOfYear = date.DayOfYear;
			int startWeekday = (int)new DateTime(date.Year, 1, 1).DayOfWeek;
			int endWeekday = (int)new DateTime(date.Year, 12, 31).DayOfWeek;

			//Since we want to have monday as the first day of the week, a sunday is counted as 7 instead of 0
			if (startWeekday == 0) startWeekday = 7;
			if (endWeekday == 0) endWeekday = 7;

			// Counts the days of the first Monday-based week that fall in this year, from 1 to 7.
			int daysInFirstWeek = 8 - (startWeekday);

			int daysInLastWeek = 8 - (endWeekday);

			// A year has a week 53 only when it starts or ends on a Thursday.
			if ((startWeekday == 4) || (endWeekday == 4))
				morethanfiveweeks = true;

			// Counts the weeks after the first partial week. Example: 2024 starts on a Monday, so
			// daysInFirstWeek is 7, and January 10 gives ceiling(3/7) = 1, which becomes week 2
			// below.
			int wnum = (int)System.Math.Ceiling((double)(dayOfYear - daysInFirstWeek) / 7);

			int resultat = wnum;

			// A first week with four or more days is week 1 of this year.
			if (daysInFirstWeek >= 4)
			{
				resultat = resultat + 1;
			}

			// In a 52-week year, late December days belong to week 1 of the next year.
			if ((resultat > 52) && (!morethanfiveweeks))
				resultat = 1;

			// January days before week 1 take the previous year's last week. For example,
			// 2021-01-02 gives week 53 of 2020.
			if (resultat == 0)
				resultat = new DateTime(date.Year - 1, 12, 31).WeekOfYear();

			return resultat;
		}

		//Method to see if two dates are equal
		public static bool IsDateEqual(this DateTime date1, DateTime date2)
		{
			// Time of day and Kind are ignored, and no time zone conversion happens.
			return ((date1.Year == date2.Year) && (date1.Month == date2.Month) && (date1.Day == date2.Day));
		}

		/// <summary>
		/// Returns true if the date is on a saturday or a sunday
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public static bool IsWeekend(this DateTime date)
		{
			// Saturday and Sunday are fixed, whatever the culture.
			return (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday);
		}

		/// <summary>
		/// Returns true if the date is on a weekday
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public static bool IsWeekDay(this DateTime date)
		{
			return !date.IsWeekend();
		}
	}
}
