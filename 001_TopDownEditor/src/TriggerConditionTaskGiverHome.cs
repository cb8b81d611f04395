/*
 * Keeps candidates whose AssociatedHome equals HomeID and holds if any remain; the display text
 * reads the home's name from the overview's HomeLookup.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverHome : TriggerConditionBase
    {
        [Home]
        public int HomeID;

        internal override string GetDisplayInfo()
        {
            return "Requires task giver family to live in home " + GameStatePlayGame.Overview.HomeLookup[HomeID].Name;
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for(int i = 0; i < charactersToFilter.Count; i++)
            {
                if(SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedHome != this.HomeID)
                {
                    charactersToFilter.RemoveAt(i);
                    // Steps back so the entry moved into slot i is still tested.
                    i--;
                }
            }

            return (charactersToFilter.Count > 0);
        }
    }
}
