/*
 * Saved competition state: whether one is running, its current and previous theme, and the
 * player's entries.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public class CompetitionSaveData
    {
        public bool IsActive;
        public PickupType CurrentTheme;
        /// <summary>
        /// Starts at PickupType.MAX rather than the enum's default value.
        /// </summary>
        public PickupType LastTheme = PickupType.MAX;
        public List<CompetitionPrize> CurrentPlayerEntries = new List<CompetitionPrize>();
    }
}
