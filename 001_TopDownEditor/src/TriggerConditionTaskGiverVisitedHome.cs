/*
 * Keeps candidates by whether their home ID is in PlayerData.MonumentsVisited, requiring presence
 * when HasVisited is true and absence when it is false, and holds if any remain.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverVisitedHome : TriggerConditionBase
    {
        public bool HasVisited;

        internal override string GetDisplayInfo()
        {
            return "Requires " + (this.HasVisited ? "" : "NOT") + " to have visited the task giver's home";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for(int i = 0; i < charactersToFilter.Count; i++)
            {
                // The two sides cover HasVisited true with the home unvisited, and HasVisited
                // false with it visited; either one drops the candidate.
                if((this.HasVisited && !GameStatePlayGame.saveData.PlayerData.MonumentsVisited.Contains(SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedHome)) || 
                    (!this.HasVisited && GameStatePlayGame.saveData.PlayerData.MonumentsVisited.Contains(SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedHome)))
                {
                    charactersToFilter.RemoveAt(i);
                    i--;
                }
            }

            return (charactersToFilter.Count > 0);
        }
    }
}
