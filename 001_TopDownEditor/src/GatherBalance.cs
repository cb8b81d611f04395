/*
 * Keeps balance data per gather location, indexed by location number, and answers combat checks
 * and dice rolls for a location. An index at or past the list count gives false from the combat
 * check or null from the roll.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public class GatherBalance
    {
        public List<GatherLocationBalance> allGatherLocations = new List<GatherLocationBalance>();

        internal bool IsCombatLocation(int gatherLocation)
        {
            return allGatherLocations.Count > gatherLocation && allGatherLocations[gatherLocation].locationType == GatherLocationBalance.LocationType.Combat;
        }

        internal GatherDiceRollBalance RollDiceForLocation(int gatherLocation)
        {
            if (allGatherLocations.Count > gatherLocation)
            {
                return allGatherLocations[gatherLocation].RollDice();
            }
            return null;
        }
    }
}
