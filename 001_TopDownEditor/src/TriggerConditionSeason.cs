/*
 * Compares CURRENT_SEASON with Season by SeasonComparison; Not_Equal_To with Season 4 holds in any
 * other season. The display text names the season through ConvertSeasonToName.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerConditionSeason : TriggerConditionBase
    {
        [Counter(1, 4)]
        public int Season = 1;

        public ValueComparison SeasonComparison;

        internal override string GetDisplayInfo()
        {
            return $"Takes place in season {SeasonComparison} {GameStatePlayGame.ConvertSeasonToName(Season)}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            return ComparisonCheck(SeasonComparison, Season, GameStatePlayGame.CURRENT_SEASON);
        }
    }
}
