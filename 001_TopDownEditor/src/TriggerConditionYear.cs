using System;
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Compares the save's YearCount against Year.
    /// </summary>
    public class TriggerConditionYear : TriggerConditionBase
    {
        [Counter(0, Int32.MaxValue - 1)]
        public int Year = 1;

        public ValueComparison YearComparison;

        internal override string GetDisplayInfo()
        {
            return $"Takes place in year {YearComparison} {Year}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            // For example, Greater_Or_Equal_To with Year 2 passes from the second year onward.
            return ComparisonCheck(YearComparison, Year, GameStatePlayGame.saveData.YearCount);
        }
    }
}
