/*
 * Compares CURRENT_DAY with Day using DayComparison; Less_Than with Day 8 holds on day 7 but not
 * on day 8.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerConditionDay : TriggerConditionBase
    {
        [Counter(1, 14)]
        public int Day = 1;

        public ValueComparison DayComparison;

        internal override string GetDisplayInfo()
        {
            return $"Takes place on day {DayComparison} {Day}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            return ComparisonCheck(DayComparison, Day, GameStatePlayGame.CURRENT_DAY);
        }
    }
}
