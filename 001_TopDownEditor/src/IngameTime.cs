/*
 * Stores a point in game time (year, season, day, hour) and compares it with the global clock in
 * GameStatePlayGame. Constructors take the current date and may add hours or days;
 * AdjustForOutOfRangeDate then carries any overflow from hours into days, days into seasons and
 * seasons into years. The pass checks normalise first, then compare from year down to day, and
 * HasTimePassed also compares the hour. Day counts are made by walking one day at a time on local
 * copies (GetDaysDifference) or by season arithmetic (GetDaysLeft), and the hour helpers build on
 * those counts. Seasons are 1-based and days run from 1 to DAYS_IN_SEASON.
 */
using System;
using System.Xml.Serialization;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class IngameTime
	{
		public int Hour;
		public int Year;
		public int Season = 1;
		public int Day = 1;

		/// <summary>
		/// Takes today's date; Hour is left at 0.
		/// </summary>
		public IngameTime()
		{
			Season = GameStatePlayGame.CURRENT_SEASON;
			Year = GameStatePlayGame.CURRENT_YEAR;
			Day = GameStatePlayGame.CURRENT_DAY;
		}

		/// <summary>
		/// hourslater is added to the current hour, and normalising moves the remainder forward;
		/// for example 22 + 5 = 27 becomes hour 3 of the next day.
		/// </summary>
		public IngameTime(int hourslater)
		{
			Hour = GameStatePlayGame.TimeOfDay + hourslater;
			Season = GameStatePlayGame.CURRENT_SEASON;
			Year = GameStatePlayGame.CURRENT_YEAR;
			Day = GameStatePlayGame.CURRENT_DAY;

			AdjustForOutOfRangeDate();
		}

		/// <summary>
		/// Hour is set to a fixed time of day, not added to the current hour; only the day is moved
		/// forward by daysLater.
		/// </summary>
		public IngameTime(int daysLater, int timeofDay)
		{
			Hour = timeofDay;
			Season = GameStatePlayGame.CURRENT_SEASON;
			Year = GameStatePlayGame.CURRENT_YEAR;
			Day = GameStatePlayGame.CURRENT_DAY + daysLater;

			AdjustForOutOfRangeDate();
		}


		/// <summary>
		/// True once the clock has reached or passed the stored hour on the stored day, so at the
		/// exact hour it already counts as passed.
		/// </summary>
		public bool HasTimePassed()
		{
			// Normalising here changes the stored fields, so an overflowed date is rewritten the
			// first time it is checked.
			AdjustForOutOfRangeDate();
			
			if (GameStatePlayGame.CURRENT_YEAR > Year)
			{
				return true;
			}
			if (GameStatePlayGame.CURRENT_YEAR == Year && GameStatePlayGame.CURRENT_SEASON > Season)
			{
				return true;
			}
			if (GameStatePlayGame.CURRENT_YEAR == Year && GameStatePlayGame.CURRENT_SEASON == Season &&
				(GameStatePlayGame.CURRENT_DAY > Day || (GameStatePlayGame.CURRENT_DAY == Day && GameStatePlayGame.TimeOfDay >= Hour)))
			{
				return true;
			}			
			return false;
		}

		/// <summary>
		/// Compares only the date; the hour is ignored.
		/// </summary>
		public bool IsToday()
		{
			return Year == GameStatePlayGame.CURRENT_YEAR && 
				Season == GameStatePlayGame.CURRENT_SEASON && 
				Day == GameStatePlayGame.CURRENT_DAY;
		}

		/// <summary>
		/// Moves back one day, wrapping day 1 to the last day of the previous season and season 1
		/// to the last season of the previous year.
		/// </summary>
		public void SubtractDay()
		{
			Day--;
			if (Day == 0)
			{
				Day = GameStatePlayGame.DAYS_IN_SEASON;
				Season--;
			}
			if (Season == 0)
			{
				Season = GameStatePlayGame.SEASONS_IN_YEAR;
				Year--;
			}
		}

		public void AddDay()
		{
			Day++;
			if (Day > GameStatePlayGame.DAYS_IN_SEASON)
			{
				Day = 1;
				Season++;
			}
			if (Season > GameStatePlayGame.SEASONS_IN_YEAR)
			{
				Season = 1;
				Year++;
			}
		}

		public void SubtractDays(int days)
		{
			for (int i = 0; i < days; i++)
			{
				SubtractDay();
			}
		}
		public void AddDays(int days)
		{
			for (int i = 0; i < days; i++)
			{
				AddDay();
			}
		}

		/// <summary>
		/// Returns a negative count of days for a date in the past and a positive count for a date
		/// in the future, and 0 for today. For example, stored day 5 and today day 3 in the same
		/// season gives 2. Local copies are stepped so the stored fields are not changed.
		/// </summary>
		public int GetDaysDifference()
		{
			int cachedDay = Day;
			int cachedSeason = Season;
			int cachedYear = Year;

			int difference = 0;
			// The date is in the past, so step forward until today is reached and count down.
			if (HasDatePassed())
			{
				while (true)
				{
					if (cachedDay == GameStatePlayGame.CURRENT_DAY && 
						cachedSeason == GameStatePlayGame.CURRENT_SEASON &&
						cachedYear == GameStatePlayGame.CURRENT_YEAR)
					{						
						return difference;
					}
					cachedDay++;
					difference--;
					if (cachedDay == GameStatePlayGame.DAYS_IN_SEASON + 1)
					{
						cachedDay = 1;
						cachedSeason++;

					}
					if (cachedSeason == GameStatePlayGame.SEASONS_IN_YEAR + 1)
					{
						cachedSeason = 1;
						cachedYear++;
					}
				}
			}
			else
			{
				// Today or later: step backward until today is reached. For today the loop returns
				// 0 at once.
				while (true)
				{
					if (cachedDay == GameStatePlayGame.CURRENT_DAY &&
						cachedSeason == GameStatePlayGame.CURRENT_SEASON &&
						cachedYear == GameStatePlayGame.CURRENT_YEAR)
					{
						return difference;
					}
					cachedDay--;
					difference++;
					if (cachedDay == 0)
					{
						cachedDay = GameStatePlayGame.DAYS_IN_SEASON;
						cachedSeason--;

					}
					if (cachedSeason == 0)
					{
						cachedSeason = GameStatePlayGame.SEASONS_IN_YEAR;
						cachedYear--;
					}
				}
			}
		}

		/// <summary>
		/// Strictly earlier days only; today does not count as passed, whatever the hour.
		/// </summary>
		public bool HasDatePassed()
		{
			AdjustForOutOfRangeDate();
			if (GameStatePlayGame.CURRENT_YEAR > Year)
			{
				return true;
			}
			if (GameStatePlayGame.CURRENT_YEAR == Year && GameStatePlayGame.CURRENT_SEASON > Season)
			{
				return true;
			}
			if (GameStatePlayGame.CURRENT_YEAR == Year && GameStatePlayGame.CURRENT_SEASON == Season && GameStatePlayGame.CURRENT_DAY > Day)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Only overflow is carried; hour values below 0 and days or seasons below 1 are not
		/// corrected here.
		/// </summary>
		private void AdjustForOutOfRangeDate()
		{
			// Whole days are split off from the hours, for example Hour 50 gives Day + 2 and Hour
			// 2.
			if (Hour > 23)
			{
				Day += Hour / 24;
				Hour = Hour % 24;
			}

			while (Day > GameStatePlayGame.DAYS_IN_SEASON)
			{
				Day -= GameStatePlayGame.DAYS_IN_SEASON;
				Season = Season + 1;
			}
			while (Season > GameStatePlayGame.SEASONS_IN_YEAR)
			{
				Season -= GameStatePlayGame.SEASONS_IN_YEAR;
				Year++;
			}
		}

		/// <summary>
		/// Adds the day-of-season difference to whole seasons and years worked out from the season
		/// and year fields; the result can be negative for past dates.
		/// </summary>
		internal int GetDaysLeft()
		{
			int seasonsDifference = 0;
			if (Season>GameStatePlayGame.CURRENT_SEASON)
			{
				seasonsDifference += (Season - GameStatePlayGame.CURRENT_SEASON) * GameStatePlayGame.DAYS_IN_SEASON;
			}
			if (Year > GameStatePlayGame.CURRENT_YEAR)
			{
				if (Season<GameStatePlayGame.CURRENT_SEASON && Year == GameStatePlayGame.CURRENT_YEAR+1)
				{
					int cacheMonths = 4 - (GameStatePlayGame.CURRENT_SEASON - Season);
					seasonsDifference += cacheMonths * GameStatePlayGame.DAYS_IN_SEASON;
				}
				else if (Season < GameStatePlayGame.CURRENT_SEASON )
				{
					seasonsDifference += (Year - GameStatePlayGame.CURRENT_YEAR+1) * GameStatePlayGame.DAYS_IN_SEASON * GameStatePlayGame.SEASONS_IN_YEAR;
				}
				else
				{
					seasonsDifference += (Year - GameStatePlayGame.CURRENT_YEAR) * GameStatePlayGame.DAYS_IN_SEASON * GameStatePlayGame.SEASONS_IN_YEAR;
				}
			}
			
			return Day- GameStatePlayGame.CURRENT_DAY + seasonsDifference;
		}

		/// <summary>
		/// Orders by year, then season, then day, then hour, and returns the sign of the first
		/// field that differs, like the usual CompareTo.
		/// </summary>
		internal int CompareTo(IngameTime time)
		{
			if (Year != time.Year)
			{
				return Year.CompareTo(time.Year);
			}
			else if (Season != time.Season)
			{
				return Season.CompareTo(time.Season);
			}
			else if (Day != time.Day)
			{
				return Day.CompareTo(time.Day);
			}
			else
			{
				return Hour.CompareTo(time.Hour);
			}
		}

		internal string GetDayAndSeason()
		{
			return string.Format("Day {0} of {1}", Day, GameStatePlayGame.ConvertSeasonToName(Season));
		}

		/// <summary>
		/// Days 1 to 7 are week 1 and every later day is week 2.
		/// </summary>
		internal string GetWeekAndSeason()
		{
			return "Week " + (Day < 8 ? "1" : "2") + " of " + GameStatePlayGame.ConvertSeasonToName(Season);
		}
		
		/// <summary>
		/// Returns -1 once the time has passed. On the same day it is the gap in hours; otherwise
		/// it is the hours left today, plus full days in between, plus the target hour. For
		/// example, target hour 10 tomorrow at TimeOfDay 20 with 24-hour days gives 10 + 4 = 14.
		/// </summary>
		internal int GetHoursLeft()
		{
			if (HasTimePassed())
			{
				return -1;
			}

			int daysStillToPass = GetDaysLeft();
			if (daysStillToPass == 0)
			{
				return Hour - GameStatePlayGame.TimeOfDay;
			}
			else
			{				
				return Hour + (GameStatePlayGame.HOURS_IN_DAY - GameStatePlayGame.TimeOfDay) + ( (daysStillToPass-1) * GameStatePlayGame.HOURS_IN_DAY);
			}
		}

		internal bool MatchesDate(IngameTime date)
		{
			return date.Day == Day && date.Season == Season && date.Year == Year;
		}

		internal bool MatchesCurrentDate()
		{
			return GameStatePlayGame.CURRENT_DAY == Day && GameStatePlayGame.CURRENT_SEASON == Season
				&& GameStatePlayGame.CURRENT_YEAR == Year;
		}

		/// <summary>
		/// Moves the season by delta and wraps the year only once, so a delta within ±4 lands
		/// correctly.
		/// </summary>
		internal void AdjustSeason(int delta)
		{
			// Values larger than 4 only raise a banner; the change is still applied.
			if (Math.Abs(delta) > 4)
			{
				BaseGame.AddBanner("AdjustSeason doesn't support this big a value change right now", Microsoft.Xna.Framework.Color.Red);
			}
			Season += delta;
			if (Season < 1 )
			{
				Year--;
				Season = 4;
			}
			else if (Season > 4 )
			{
				Year++;
				Season = 1;
			}
			
		}

		/// <summary>
		/// Returns 0 for a future date. Otherwise it is days elapsed times hours per day, plus or
		/// minus the hour gap; for example, yesterday at hour 20 with the clock now at 8 gives 24 -
		/// 12 = 12.
		/// </summary>
		internal int GetHoursPast()
		{
			if (HasDatePassed()==false && MatchesCurrentDate()==false )
			{
				return 0;
			}

			if (GameStatePlayGame.TimeOfDay < Hour)
			{
				return -GetDaysDifference() * GameStatePlayGame.HOURS_IN_DAY - (Hour - GameStatePlayGame.TimeOfDay);
			}
			return -GetDaysDifference() * GameStatePlayGame.HOURS_IN_DAY + (GameStatePlayGame.TimeOfDay - Hour);
		}
	}
}
