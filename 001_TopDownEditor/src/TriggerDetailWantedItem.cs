/*
 * Picks a wanted item for an item-wanted task from items the player has already found that also
 * pass IsSuitableWantedItem; other task types throw a bare Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailWantedItem : TriggerDetailBase
    {
        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardItemWantedTask)
            {
                NoticeboardItemWantedTask t = task as NoticeboardItemWantedTask;

                List<int> suitableWantedItems = new List<int>();
                // Scans every EA item; both tests must pass for its ID to be kept.
                for(int i=0; i<LootManager.EAItems.Count; i++)
                {
                    if (GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && LootManager.EAItems[i].IsSuitableWantedItem())
                    {
                        suitableWantedItems.Add(LootManager.EAItems[i].UniqueID);
                    }
                }

                // With no candidates, WantedItemID keeps its earlier value; otherwise Next(Count)
                // picks an index uniformly, e.g. 0..2 for three candidates.
                if (suitableWantedItems.Count > 0)
                {
                    t.WantedItemID = suitableWantedItems[BaseGame.randgenerator.Next(suitableWantedItems.Count)];
                }
            }
            else
            {
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return "Player needs to find any wanted item";
        }
    }
}
