/*
 * Describes a requirement that the given weather occurred within the last Days days;
 * GetDisplayInfo puts both values into its text, so Days 3 gives 'in the last 3 days'.
 */
using System.Collections.Generic;

using MonoProtoFramework;

namespace TopDownEditor
{
    public partial class TriggerConditionWeather : TriggerConditionBase
    {
        [Counter(1, 14)]
        public int Days = 1;
        public WeatherCondition weather;

        internal override string GetDisplayInfo()
        {
            return string.Format("Requires {0} in the last {1} days", weather, Days);
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            return false;
        }
    }
}
