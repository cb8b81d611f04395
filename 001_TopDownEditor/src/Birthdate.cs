/*
 * Holds an in-game date of day, season and year, for birthdates and date arithmetic against the
 * global clock in GameStatePlayGame. Ordering flattens a date to a day count through GetTotalDays,
 * while equality compares the three fields. CurrentDate returns one shared instance that is
 * overwritten with today's date on every read.
 */
using System.Xml.Serialization;

namespace TopDownEditor
{
	public class Birthdate
	{
        /// <summary>
        /// Shared by CurrentDate, so a reference held by any caller changes whenever CurrentDate is
        /// read again.
        /// </summary>
        [XmlIgnore]
        private static Birthdate _currentDate = new Birthdate();
		
		public const int defaultYear = -11;
		public const int defaultSeason = 1;
		public const int defaultDay = 1;

        [XmlIgnore]
        public static Birthdate CurrentDate
        {
            get
            {
                _currentDate.SetCurrentDate();
                return _currentDate;
            }
        }

        public int year= defaultYear;
        public int season = defaultSeason;
        public int day = defaultDay;

		public Birthdate ()
		{

		}
        public Birthdate(Birthdate copyFrom)
        {
            year = copyFrom.year;
            season = copyFrom.season;
            day = copyFrom.day;
        }

        public Birthdate(int day, int season, int year)
        {
            this.day = day;
            this.season = season;
            this.year = year;
        }
        /// <summary>
        /// Walks one day at a time from today, forward for a positive daysAfter and back for a
        /// negative one, with zero leaving today. Day overflow rolls into the next season and
        /// season overflow into the next year.
        /// </summary>
        public Birthdate(int daysAfter)
        {
            SetCurrentDate();
            for (int i = 0; i < daysAfter; i++)
            {
                day++;
                if (day > GameStatePlayGame.DAYS_IN_SEASON)
                {
                    day = 1;
                    season++;
                }
                if (season > GameStatePlayGame.SEASONS_IN_YEAR)
                {
                    season = 1;
                    year++;
                }
            }
            // Runs only for a negative daysAfter, wrapping to the last day of the previous season
            // and from season 0 to the last season of the previous year.
            for (int i = 0; i > daysAfter; i--)
            {
                day--;
                if (day <= 0)
                {
                    day = GameStatePlayGame.DAYS_IN_SEASON;
                    season--;
                }
                if (season <= 0)
                {
                    season = GameStatePlayGame.SEASONS_IN_YEAR;
                    year--;
                }
            }
        }
        /// <summary>
        /// Puts the birthday in the current year, where the age as of today is 1 if the birthday
        /// has been reached and 0 if not, then moves the year back by the rest. For age 20 with the
        /// birthday already reached, the year drops by 19, and the age as of today becomes 19 + 1 =
        /// 20.
        /// </summary>
        public static Birthdate CreateFromNPCInfo(NPCInfo info,int age)
        {
            var date = new Birthdate(info.Birthdate.Day, info.Birthdate.Season, GameStatePlayGame.CURRENT_YEAR);
            date.year -= (age  - date.GetCurrentAgeAsOfToday());
            return date;
        }

        /// <summary>
        /// Formats only the day and season through the string cache, leaving out the year.
        /// </summary>
        public string DaySeasonString()
        {
            return MonoProtoFramework.StringCache.GetDate(day, season);
            
        }
        public int GetCurrentAgeAsOfToday()
        {
            return GetCurrentAgeInYears(GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON, GameStatePlayGame.CURRENT_YEAR);
        }
        /// <summary>
        /// Adds one once this year's birthday has been reached, so a date equal to today gives 1.
        /// For a birth on season 2 day 5 of year 3, season 2 day 4 of year 10 gives 7 and season 2
        /// day 5 gives 8.
        /// </summary>
        public int GetCurrentAgeInYears(int currentday, int currentseason, int currentyear)
        {
            var yearsOld =  currentyear-year;
            if (currentseason > this.season)
                return yearsOld + 1;
            else if (currentseason == this.season)
            {
                if (currentday >= this.day)
                    return yearsOld + 1;
            }
            return yearsOld;
        }
        public static int GetCurrentAgeInYearsStatic(int currentday, int currentseason, int currentyear)
        {
            var yearsOld = currentyear - Birthdate.defaultYear;
            if (currentseason > Birthdate.defaultSeason)
                return yearsOld + 1;
            else if (currentseason == Birthdate.defaultSeason)
            {
                if (currentday >= Birthdate.defaultDay)
                    return yearsOld + 1;
            }
            return yearsOld;
        }

        /// <summary>
        /// Counts four seasons per year and ignores days, so dates after the current season give
        /// negative counts.
        /// </summary>
        public int GetSeasonsSinceDate()
        {
            var ageYears = GameStatePlayGame.CURRENT_YEAR - year;
            
            return  ageYears*4 + (GameStatePlayGame.CURRENT_SEASON-season);
        }
        internal bool IsToday()
        {
            return CurrentDate == this;
        }

        /// <summary>
        /// True only for dates strictly before today, so today itself returns false.
        /// </summary>
        internal bool HasPassed()
        {
            if (GameStatePlayGame.CURRENT_YEAR == year)
            {
                if (GameStatePlayGame.CURRENT_SEASON == season)
                {
                    if (GameStatePlayGame.CURRENT_DAY > day)
                        return true;
                }
                else if (GameStatePlayGame.CURRENT_SEASON > season)
                    return true;
            }
            else if (GameStatePlayGame.CURRENT_YEAR > year)
                return true;
            
            return false;
        }

        internal void SetCurrentDate()
        {
            this.day = GameStatePlayGame.CURRENT_DAY;
            this.season = GameStatePlayGame.CURRENT_SEASON;
            this.year = GameStatePlayGame.CURRENT_YEAR;
        }

        /// <summary>
        /// Zero-based, so day 1, season 1 of year 0 maps to 0, and negative years give negative
        /// counts.
        /// </summary>
        public int GetTotalDays()
        {
            return GameStatePlayGame.DAYS_IN_YEAR * this.year + GameStatePlayGame.DAYS_IN_SEASON * (this.season - 1) + (this.day - 1);
        }

        /// <summary>
        /// Days 0 to DAYS_IN_WEEK - 1 fall in week 1.
        /// </summary>
        public int GetTotalWeeks()
        {
            return GetTotalDays() / GameStatePlayGame.DAYS_IN_WEEK + 1;
        }

        public int DayDiff(Birthdate date)
        {
            return System.Math.Abs(date.GetTotalDays() - GetTotalDays());
        }
        public int DayDiffCurrentDate()
        {
            var date = CurrentDate;
            return System.Math.Abs(date.GetTotalDays() - GetTotalDays());
        }
        public override bool Equals(object obj)
        {
            var p = obj as Birthdate;
            if (p != null)
            {
                return p == this;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override string ToString()
        {
            return string.Format("Y{0}/S{1}/D{2}",year,season,day);
        }

        /// <summary>
        /// Two nulls are equal, while a null against an instance compares null with an int and
        /// yields false.
        /// </summary>
        public static bool operator ==(Birthdate b1, Birthdate b2)
        {
            return (b1?.day == b2?.day && b1?.season == b2?.season && b1?.year == b2?.year);
        }

        public static bool operator !=(Birthdate b1, Birthdate b2)
        {
            return !(b1 == b2);
        }

		/// <summary>
		/// Unlike ==, a null operand throws here.
		/// </summary>
		public static bool operator >(Birthdate b1, Birthdate b2)
		{
		    return b1.GetTotalDays() > b2.GetTotalDays();
		}

		public static bool operator <(Birthdate b1, Birthdate b2)
		{
		    return b1.GetTotalDays() < b2.GetTotalDays();
		}
	}
}
