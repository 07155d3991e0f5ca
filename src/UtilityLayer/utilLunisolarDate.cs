/*
 * Converts a Gregorian date and time into a record that also carries its Taiwan lunisolar month
 * and day. ToString formats the record as a single Chinese text line.
 */
using System;
using System.Globalization;
namespace JalmeRel.UtilityLayer
{
    public class utilLunisolarDate
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public DayOfWeek Week { get; set; }
        public int LeapMonth { get; set; }
        public int LunisolarMonth { get; set; }
        public int LunisolarDay { get; set; }
        public int Hour { get; set; }
        public int Minute { get; set; }

        /// <summary>
        /// Throws for dates outside the range TaiwanLunisolarCalendar supports.
        /// </summary>
        public static utilLunisolarDate GetTaiwanLunisolar(DateTime BCDateTime)
        {
            TaiwanLunisolarCalendar tc = new TaiwanLunisolarCalendar();
            utilLunisolarDate cLD = new utilLunisolarDate
            {
                Year = BCDateTime.Year,
                Month = BCDateTime.Month,
                Day = BCDateTime.Day,
                Week = BCDateTime.DayOfWeek,
                LeapMonth = tc.GetLeapMonth(tc.GetYear(BCDateTime)),
                LunisolarMonth = tc.GetMonth(BCDateTime),
                LunisolarDay = tc.GetDayOfMonth(BCDateTime),
                Hour = BCDateTime.Hour,
                Minute = BCDateTime.Minute
            };
            // The calendar numbers every month from the leap month onward one higher. With leap
            // month 7, months 7 and 8 become 6 and 7, so the leap month reports the same number as
            // the month before it.
            if (cLD.LeapMonth > 0 && cLD.LeapMonth <= cLD.LunisolarMonth)
                cLD.LunisolarMonth--;
            return cLD;
        }

        public static utilLunisolarDate GetNowTaiwanLunisolar()
        {
            return GetTaiwanLunisolar(DateTime.Now);
        }

        /// <summary>
        /// Declared without override, so it runs only when called through a utilLunisolarDate
        /// reference. Minutes are padded to two digits but hours are not, which gives 9:05.
        /// </summary>
        public string ToString()
        {
            string strWeek = "";
            switch (this.Week)
            {
                case DayOfWeek.Monday: strWeek = "星期一"; break;
                case DayOfWeek.Tuesday: strWeek = "星期二"; break;
                case DayOfWeek.Wednesday: strWeek = "星期三"; break;
                case DayOfWeek.Thursday: strWeek = "星期四"; break;
                case DayOfWeek.Friday: strWeek = "星期五"; break;
                case DayOfWeek.Saturday: strWeek = "星期六"; break;
                case DayOfWeek.Sunday: strWeek = "星期天"; break;
            }
            return string.Format("{0}年{1}月{2}日 {3} | 農曆：{4} 月 {5} 日 | 現在時間：{6}:{7}",
                                 this.Year, this.Month, this.Day, strWeek,
                                 this.LunisolarMonth, this.LunisolarDay,
                                 this.Hour, this.Minute.ToString("00")
                                );
        }
    }
}
