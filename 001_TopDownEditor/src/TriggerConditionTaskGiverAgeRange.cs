using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// Filters candidates in place by age.
    /// </summary>
    public class TriggerConditionTaskGiverAgeRange : TriggerConditionBase
    {
        [Counter(0, Int32.MaxValue - 1)]
        public int MinimumAge = 18;
        [Counter(1, Int32.MaxValue)]
        public int MaximumAge = 45;

        internal override string GetDisplayInfo()
        {
            return $"Requires task giver to be between the ages {MinimumAge} and {MaximumAge}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for (int i = 0; i < charactersToFilter.Count; i++)
            {
                // Both bounds are exclusive, so with the defaults 18 and 45 only ages 19 to 44
                // pass.
                if (!(SimManager.PermanentSimLookup[charactersToFilter[i]].DOB.Age < MaximumAge
                && SimManager.PermanentSimLookup[charactersToFilter[i]].DOB.Age > MinimumAge))
                {
                    // Removing an entry and stepping i back keeps the scan from skipping the next
                    // candidate.
                    charactersToFilter.RemoveAt(i);
                    i--;
                }
            }
            return charactersToFilter.Count > 0;
        }
    }
}
