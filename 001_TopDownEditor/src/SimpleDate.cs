/*
 * Value-type day, season and year date with the same day-count arithmetic and field-wise equality
 * as Birthdate. CurrentDate builds a fresh copy from the global clock on each read, and EmptyDate
 * marks an unset date with -1 in all three fields.
 */
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public struct SimpleDate
    {
        [XmlIgnore]
        public static SimpleDate CurrentDate
        {
            get { return new SimpleDate(GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON, GameStatePlayGame.CURRENT_YEAR); }
        }
        [XmlIgnore]
        public static SimpleDate EmptyDate
        {
            get { return new SimpleDate(-1,-1,-1); }
        }
        /// <summary>
        /// Needs all three fields at -1, so a date with only some fields at -1 is not empty.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get { return this.Day == -1 && this.Season == -1 && this.Year == -1; }
        }
        [XmlIgnore]
        public bool IsToday
        {
            get { return this == CurrentDate; }
        }

        public int Day;
        public int Season;
        public int Year;

        public SimpleDate(int day, int season, int year)
        {
            Day = day;
            Season = season;
            Year = year;
           
        }
        public override string ToString()
        {
            return string.Format("{0}/{1}/{2}",Day,Season,Year);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only boxed SimpleDate values can be equal, so a Birthdate with the same fields returns
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SimpleDate)
            {
                var t = (SimpleDate)obj;
                return t == this;
            }
            return false;
        }

        public int GetTotalDays()
        {
            // Same formula as Birthdate.GetTotalDays, so counts from the two types can be compared
            // directly, as DayDiff does.
            return GameStatePlayGame.DAYS_IN_YEAR * this.Year + GameStatePlayGame.DAYS_IN_SEASON * (this.Season - 1) + (this.Day - 1);
        }

        public int GetTotalWeeks()
        {
            return GetTotalDays()/GameStatePlayGame.DAYS_IN_WEEK+1;
        }
        /// <summary>
        /// Takes a Birthdate, not a SimpleDate, and the absolute value makes the order of the two
        /// dates irrelevant.
        /// </summary>
        public int DayDiff(Birthdate date)
        {
            return Math.Abs(date.GetTotalDays() - GetTotalDays());
        }
        /// <summary>
        /// CurrentDate here is a new value, so nothing shared is changed.
        /// </summary>
        public int DayDiffCurrentDate()
        {
            var date = CurrentDate;
            return Math.Abs(date.GetTotalDays() - GetTotalDays());
        }
        public static bool operator ==(SimpleDate b1, SimpleDate b2)
        {
            return (b1.Day == b2.Day && b1.Season == b2.Season && b1.Year == b2.Year);
        }

        public static bool operator !=(SimpleDate b1, SimpleDate b2)
        {
            return !(b1==b2);
        }

        /// <summary>
        /// Ordering uses day counts, while == compares the fields.
        /// </summary>
        public static bool operator >(SimpleDate b1, SimpleDate b2)
        {
            return b1.GetTotalDays() > b2.GetTotalDays();
        }
        public static bool operator <(SimpleDate b1, SimpleDate b2)
        {
            return b1.GetTotalDays() < b2.GetTotalDays();
        }

    }
}
