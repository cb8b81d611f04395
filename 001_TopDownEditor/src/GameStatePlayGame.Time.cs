using System;

using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// The clock and calendar as the rest of the game asks about them. Hours of the day fall in
    /// bands: dawn 5-6, morning 7-11, afternoon 12-17, dusk 18-19, evening 20-21, and night from
    /// 22 to 4 (IsNight).
    /// </summary>
    public partial class GameStatePlayGame
    {
        /// <summary>
        /// Raised on every new hour of the clock.
        /// </summary>
        public static event Action OnNewHour;

        /// <summary>
        /// The minutes GetMinutesPassed gives while the time of day is fixed.
        /// </summary>
        public static double FixedMinute = 0;

        public static int GetSeason()
        {
            return CURRENT_SEASON;
        }

        /// <summary>
        /// Seasons run 1 to 4; the season sprites follow the calendar's season.
        /// </summary>
        public static void SetSeason(int season)
        {
            CURRENT_SEASON = season;
            SeasonSpriteManager.CURRENT_SEASON = season;
        }

        /// <summary>
        /// Real seconds one game hour lasts.
        /// </summary>
        public static float GetSecondsInHour()
        {
            return (float)SECONDS_IN_HOUR_GAMETIME;
        }

        /// <summary>
        /// Minutes since midnight, 0 to 1439.
        /// </summary>
        public static int GetDayTimeInMinutes()
        {
            return TimeOfDay * 60 + Math.Min(59, (int)GetMinutesPassed());
        }

        public static void SetDayTimeInMinutes(int minutes)
        {
            minutes = ((minutes % (HOURS_IN_DAY * 60)) + HOURS_IN_DAY * 60) % (HOURS_IN_DAY * 60);
            TimeOfDay = minutes / 60;
            FixedMinute = minutes % 60;
            StartHourTime = BaseGame.gametime.TotalGameTime.TotalSeconds - FixedMinute / 60 * SECONDS_IN_HOUR_GAMETIME;
        }

        /// <summary>
        /// Puts the clock on the hour and lets the time-based objects and the ambience catch up.
        /// </summary>
        public static void DebugAdjustGameToTime(int hour)
        {
            TimeOfDay = hour % HOURS_IN_DAY;
            StartHourTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
            if (currentMap != null)
            {
                UpdateTimeBasedObjects();
            }
            if (ambient != null && nightAmbient != null)
            {
                ToggleAmbientFromTimeOfDay();
            }
        }

        public static bool IsDawn(int hour) { return hour >= MORNING_START_HOUR && hour < PLAYER_DAY_START + 1; }
        public static bool IsDawn() { return IsDawn(TimeOfDay); }
        public static bool IsMorning(int hour) { return hour >= PLAYER_DAY_START + 1 && hour < 12; }
        public static bool IsMorning() { return IsMorning(TimeOfDay); }
        public static bool IsAfternoon(int hour) { return hour >= 12 && hour < SunsetStartHour; }
        public static bool IsAfternoon() { return IsAfternoon(TimeOfDay); }
        public static bool IsDusk(int hour) { return hour >= SunsetStartHour && hour < SunsetStartHour + 2; }
        public static bool IsDusk() { return IsDusk(TimeOfDay); }
        public static bool IsEvening(int hour) { return hour >= SunsetStartHour + 2 && hour <= NIGHT_START_HOUR; }
        public static bool IsEvening() { return IsEvening(TimeOfDay); }

        /// <summary>
        /// From 09:00 until sunset the day colour is at its full midday strength.
        /// </summary>
        public static bool IsFullDaylight()
        {
            return TimeOfDay >= MORNING_START_HOUR + 4 && TimeOfDay < SunsetStartHour;
        }

        public static bool IsMidnight()
        {
            return TimeOfDay == 0;
        }

        /// <summary>
        /// The small hours, from midnight until the morning starts.
        /// </summary>
        public static bool IsMidnightHours()
        {
            return TimeOfDay < MORNING_START_HOUR;
        }

        /// <summary>
        /// From the start hour up to, not including, the end hour.
        /// </summary>
        public static bool IsTimeBetween(int startHour, int endHour)
        {
            return TimeOfDay >= startHour && TimeOfDay < endHour;
        }

        /// <summary>
        /// On the first day of every weeks-th week.
        /// </summary>
        public static bool IsEveryXWeeks(int weeks)
        {
            int totalDays = Birthdate.CurrentDate.GetTotalDays();
            return totalDays % DAYS_IN_WEEK == 0 && Birthdate.CurrentDate.GetTotalWeeks() % weeks == 0;
        }

        /// <summary>
        /// The last day of each week is the Goddess Day, when offerings are made.
        /// </summary>
        public static bool IsGoddessDay()
        {
            return (CURRENT_DAY - 1) % DAYS_IN_WEEK == DAYS_IN_WEEK - 1;
        }

        /// <summary>
        /// The time now as "year|season|day|hour", which ConvertTimeStringToTime reads back.
        /// </summary>
        public static string GetTimeAsSaveString()
        {
            return string.Format("{0}|{1}|{2}|{3}", CURRENT_YEAR, CURRENT_SEASON, CURRENT_DAY, TimeOfDay);
        }

        public static IngameTime ConvertTimeStringToTime(string timeString)
        {
            IngameTime time = new IngameTime();
            string[] parts = (timeString ?? "").Split('|');
            if (parts.Length >= 4)
            {
                time.Year = int.Parse(parts[0]);
                time.Season = int.Parse(parts[1]);
                time.Day = int.Parse(parts[2]);
                time.Hour = int.Parse(parts[3]);
            }
            return time;
        }

        /// <summary>
        /// Moves the calendar on one day without running the hours between, and lets the
        /// generations of NPCs live that day; the generation simulation steps the years with it.
        /// </summary>
        public static void NextDay()
        {
            AdvanceCalendarDay();
            DayChanged = true;
            GenerationsManager.NewDay();
        }

        /// <summary>
        /// Jumps to the first day of the given year, the player's shops passing the years away.
        /// </summary>
        public static void MoveYearForward(int toYear)
        {
            MovingTimeForwardForTax = true;
            if (saveData != null)
            {
                saveData.ShopsHandleYearAbsent();
            }
            CURRENT_YEAR = toYear;
            CURRENT_SEASON = 1;
            CURRENT_DAY = 1;
            DayChanged = true;
            MovingTimeForwardForTax = false;
        }

        private static void AdvanceCalendarDay()
        {
            CURRENT_DAY++;
            if (CURRENT_DAY > DAYS_IN_SEASON)
            {
                CURRENT_DAY = 1;
                CURRENT_SEASON++;
                if (CURRENT_SEASON > SEASONS_IN_YEAR)
                {
                    CURRENT_SEASON = 1;
                    CURRENT_YEAR++;
                }
            }
        }
    }
}
