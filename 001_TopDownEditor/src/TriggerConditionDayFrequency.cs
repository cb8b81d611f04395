/*
 * Holds on day Day and on every Frequency days after it within the season.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerConditionDayFrequency : TriggerConditionBase
    {
        [Counter(1, 14)]
        public int Day = 1;
        [Counter(1, 10)]
        public int Frequency = 1;

        internal override string GetDisplayInfo()
        {
            return $"Takes place on day {Day} and every {Frequency} days after that";
        }

        internal override bool IsConditionMet(int region, System.Collections.Generic.List<int> charactersToFilter)
        {
            // Days at or past DAYS_IN_SEASON are never tested; Day 2 with Frequency 3 tests 2, 5,
            // 8, 11 and onward while below that bound.
            for (int i = Day; i < GameStatePlayGame.DAYS_IN_SEASON; i += Frequency)
            {
                if (GameStatePlayGame.CURRENT_DAY == i)
                    return true;
            }
            return false;
        }
    }
}
