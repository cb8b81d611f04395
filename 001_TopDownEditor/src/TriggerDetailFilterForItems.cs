/*
 * Chooses a random item that the player has already found, that is suitable as a wanted item, and
 * that matches an inventory filter. Cooking and item-wanted tasks get the ID set through the base
 * helper, and request tasks get a new request appended. Any other task type throws.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerDetailFilterForItems : TriggerDetailBase
    {
        public FilterForItems FilterForItems = TopDownEditor.FilterForItems.FRUITNVEG;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCookingTask cookingTask = task as NoticeboardCookingTask;
            if (cookingTask != null)
            {
                // The ID field is passed by ref so that the base helper can write the chosen item
                // straight into the task.
                SetRandomItemIDFittingsDetailsIfAvailable(ref cookingTask.SpecificID);
                return;
            }

            NoticeboardItemWantedTask itemWantedTask = task as NoticeboardItemWantedTask;
            if (itemWantedTask != null)
            {
                SetRandomItemIDFittingsDetailsIfAvailable(ref itemWantedTask.WantedItemID);
                return;
            }

            NoticeboardRequestTask request = task as NoticeboardRequestTask;
            if (request != null)
            {
                // For request tasks, candidates are narrowed by the RandomItemRarity that a
                // TriggerDetailItemRarity placed earlier in the list set while no requests
                // existed.
                List<int> ids = GetItemIDsFittingDetails();

                //Check for rarity details
                for (int i = ids.Count - 1; i >= 0; i--)
                {
                    if (!ItemRequest.ItemMatchesRarity(request.RandomItemRarity, ids[i]))
                        ids.RemoveAt(i);
                }
                // When nothing matches, no request is added, and CreateTask then returns null for
                // a Big_Request with no requests.
                if (ids.Count > 0)
                {
                    int id = ids[BaseGame.randgenerator.Next(ids.Count)];
                    request.requests.Add(new ItemRequest()
                    {
                        UID = id,
                    });
                }
                return;
            }

            throw new Exception();
        }

        /// <summary>
        /// i is an index into LootManager.EAItems, not an item UID.
        /// </summary>
        protected override bool FitsDetail(int i)
        {
            return GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && LootManager.EAItems[i].IsSuitableWantedItem()
                    && Component_Inventory.MatchesFilter(LootManager.EAItems[i], FilterForItems);
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Player needs to find item type {0}", FilterForItems);
        }
    }
}
