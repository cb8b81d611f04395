/*
 * Scripted condition on the in-game date, where a Season or Year of 0 means any. It checks either
 * the exact day or, with IncludeDaysAfter, whether a full date has passed. It saves as Day, Season
 * and Year after the type ID, ending in T or F.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedConditionIsDay : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.IS_DAY;

        public int Day;
        public int Season;
        public int Year;
        public bool IncludeDaysAfter;//Check if the date provided has been exceeded

        public ScriptedConditionIsDay()
        {

        }

        public ScriptedConditionIsDay(string line)
        {
            // IncludeDaysAfter is read as "T" from a fourth part; older saves without it read as false.
            string[] parts = line.Split(new char[] { ':' });
            Day = UtilityFunctions.ParseInt(parts[0]);
            Season = UtilityFunctions.ParseInt(parts[1]);
            Year = UtilityFunctions.ParseInt(parts[2]);
            if (parts.Length > 3)
                IncludeDaysAfter = parts[3] == "T";
        }

        /// <summary>
        /// Season and year default to 0, so new ScriptedConditionIsDay(5) matches day 5 of any
        /// season and year.
        /// </summary>
        public ScriptedConditionIsDay(int day, int season = 0, int year = 0, bool includefuturedays = false)
        {
            Day = day;
            Season = season;
            Year = year;
            IncludeDaysAfter = includefuturedays;
        }

        public override string GetDetails()
        {
            // Season 0 gets the short text even when Year is set.
            if (Season == 0)
            {
                return "For day " + Day;
            }
            return string.Format("For day {0} season {1} year {2} including days after {3}", Day, Season, Year, IncludeDaysAfter);
        }

        public override bool IsConditionMet()
        {
            // IncludeDaysAfter counts only when both Season and Year are non-zero; otherwise the
            // flag is ignored and the exact-day check below is used.
            if(IncludeDaysAfter && Season != 0 && Year != 0)
            {
                IngameTime date = new IngameTime();
                date.Day = Day;
                date.Season = Season;
                date.Year = Year;
                return date.HasTimePassed();

            }
            // The day matches only once TimeOfDay has reached PLAYER_DAY_START, so the condition
            // is false before then, even on the right day.
            if (GameStatePlayGame.CURRENT_DAY == Day && GameStatePlayGame.TimeOfDay >= GameStatePlayGame.PLAYER_DAY_START)
            {
                if(Season == 0 || GameStatePlayGame.CURRENT_SEASON == Season)
                {
                    return Year == 0 || GameStatePlayGame.CURRENT_YEAR == Year;
                }
            }
            return false;
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + Day + ":" + Season + ":" + Year + ":" + (IncludeDaysAfter ? "T" : "F");
        }

        /// <summary>
        /// Returns "Any" for Year 0, the wildcard value.
        /// </summary>
        internal string GetYear()
        {
            if(Year != 0)
            {
                return Year.ToString();
            }
            return "Any";
        }
    }
}
