/*
 * Holds an in-game date as a season and a day, and compares it with the game's current season and
 * day kept in GameStatePlayGame or fills it from them. It can be parsed from a "season,day"
 * string, and its text comes from StringCache.GetDate.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class IngameCalendarDate
    {
        public int Season = 1;
        public int Day = 1;

        public IngameCalendarDate()
        {
        }
        public IngameCalendarDate(string info)
        {
            // Only input that splits into exactly two comma parts is parsed: "2,15" gives Season 2
            // and Day 15, and any other shape leaves the defaults of 1 and 1.
            string[] data = info.Split(new char[] { ',' });
            if (data.Length == 2)
            {
                this.Season = UtilityFunctions.ParseInt(data[0]);
                this.Day = UtilityFunctions.ParseInt(data[1]);
            }
        }

        internal bool IsInGameDate()
        {
            return (GameStatePlayGame.CURRENT_SEASON == this.Season
                && GameStatePlayGame.CURRENT_DAY == this.Day);
        }

        internal void SetCurrentDate()
        {
            this.Day = GameStatePlayGame.CURRENT_DAY;
            this.Season = GameStatePlayGame.CURRENT_SEASON;
        }

        public override string ToString()
        {
            // Differs from ToStringWithTodayTomorrow only in the last flag passed to GetDate.
            return StringCache.GetDate(Day, Season, GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON, false);
        }
        public string ToStringWithTodayTomorrow()
        {
            return StringCache.GetDate(Day, Season, GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON, true);
        }

        /// <summary>
        /// True when the current date comes before this one: with the game at season 1 day 20, a
        /// date of season 2 day 3 gives true, and an equal date gives false.
        /// </summary>
        internal bool IsBeforeDate()
        {
            return ( GameStatePlayGame.CURRENT_SEASON < this.Season ||
                    (GameStatePlayGame.CURRENT_SEASON == this.Season && GameStatePlayGame.CURRENT_DAY < this.Day));
        }

        internal static IngameCalendarDate CreateToday()
        {
            IngameCalendarDate d = new IngameCalendarDate();
            d.Day = GameStatePlayGame.CURRENT_DAY;
            d.Season = GameStatePlayGame.CURRENT_SEASON;
            return d;
        }
    }
}
