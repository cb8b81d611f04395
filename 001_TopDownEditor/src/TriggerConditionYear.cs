/*
 * Compares CURRENT_YEAR with Year by YearComparison; Greater_Or_Equal_To with Year 2 holds from
 * year 2 onward, and Equal_To with Year 1 holds only in year 1.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    public partial class TriggerConditionYear : TriggerConditionBase
    {
        public ValueComparison YearComparison;
        [Counter(1, 14)]
        public int Year = 1;

        internal override string GetDisplayInfo()
        {
            return string.Format("Takes place on Year {0} {1}", this.YearComparison, this.Year);
        }

        internal override bool IsConditionMet(int region, System.Collections.Generic.List<int> charactersToFilter)
        {
            return ComparisonCheck(this.YearComparison, this.Year, GameStatePlayGame.CURRENT_YEAR);
        }
    }
}
