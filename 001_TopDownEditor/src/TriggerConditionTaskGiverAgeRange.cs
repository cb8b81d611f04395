/*
 * Keeps candidates whose Age compares to the configured Age by AgeComparison, and holds if any
 * remain; Less_Than with Age 18 keeps sims aged 17 or younger.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverAgeRange : TriggerConditionBase
    {
        public ValueComparison AgeComparison;
        [Counter(1, 100)]
        public int Age = 1;

        internal override string GetDisplayInfo()
        {
            return string.Format("Requires task giver age to be {0} {1}", AgeComparison, Age);
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for(int i = 0; i < charactersToFilter.Count; i++)
            {
                if(!ComparisonCheck(AgeComparison, this.Age, SimManager.PermanentSimLookup[charactersToFilter[i]].Age))
                {
                    charactersToFilter.RemoveAt(i);
                    // Re-checks slot i, which now holds the next candidate after RemoveAt.
                    i--;
                }
            }

            return (charactersToFilter.Count > 0);
        }
    }
}
