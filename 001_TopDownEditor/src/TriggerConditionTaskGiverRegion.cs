/*
 * Holds when the region passed in equals regionRep's numeric value; the candidate list is neither
 * read nor changed.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverRegion : TriggerConditionBase
    {
        public RegionRep regionRep;

        internal override string GetDisplayInfo()
        {
            return string.Format("Requires task giver region to be {0}", regionRep);
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            return (region == (int)this.regionRep);
        }
    }
}
