/*
 * Narrows candidates by whether their home has a farmable area on the level they belong to, and
 * holds if any remain. A candidate survives only when its level has remembered objects, its
 * farm-area status matches HasFarmareas, and the player has no farm watering task for that home.
 */
using System.Collections.Generic;

using MonoProtoFramework;

namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverFarmareas : TriggerConditionBase
    {
        public bool HasFarmareas = true;

        internal override string GetDisplayInfo()
        {
            return "Requires taskgiver to have " + (this.HasFarmareas ? "one or more" : "no") + " farm areas and no existing task";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for(int i = 0; i < charactersToFilter.Count; i++)
            {
                // A level with no remembered objects drops the candidate whether HasFarmareas is
                // true or false.
                if(!GameStatePlayGame.saveData.RememberedGameObjectsPerLevel.ContainsKey(SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedLevel))
                {
                    charactersToFilter.RemoveAt(i);
                    i--;
                }
                else
                {
                    bool hasfarmarea = false;
                    // Scans the level's remembered objects for an InteractableObject of type
                    // FarmableArea whose HomeID is the candidate's home, stopping at the first one
                    // found.
                    for(int ii = 0; ii < GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedLevel].Count; ii++)
                    {
                        if(GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedLevel][ii].HomeID == SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedHome)
                        {
                            InteractableObject farmarea = GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedLevel][ii] as InteractableObject; if (farmarea != null)
                            {
                                if(farmarea.type == InteractType.FarmableArea)
                                {
                                    hasfarmarea = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Drops the candidate when its found status differs from HasFarmareas.
                    if(!hasfarmarea && this.HasFarmareas || hasfarmarea && !this.HasFarmareas)
                    {
                        charactersToFilter.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        // This check also runs when HasFarmareas is false, so a candidate with no
                        // farm area but an existing watering task for its home is dropped as well.
                        for(int ii = 0; ii < GameStatePlayGame.player.ptm.GameTasks.Count; ii++)
                        {
                            if(GameStatePlayGame.player.ptm.GameTasks[ii].noticeboardTask != null)
                            {
                                NoticeboardFarmWateringTask existingFarmTask = GameStatePlayGame.player.ptm.GameTasks[ii].noticeboardTask as NoticeboardFarmWateringTask; if (existingFarmTask != null)
                                {
                                    if(existingFarmTask.HomeID == SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedHome)
                                    {
                                        charactersToFilter.RemoveAt(i);
                                        i--;
                                        // Breaks out because slot i already holds the next
                                        // candidate, which the outer loop reaches after its i++.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // An empty candidate list returns false.
            return (charactersToFilter.Count > 0);
        }
    }
}
