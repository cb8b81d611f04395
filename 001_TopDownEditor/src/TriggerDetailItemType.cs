/*
 * Chooses a random item of one pickup type from the items the player has found that are suitable
 * as wanted items. The ID goes into the cooking or item-wanted field, or into a new request
 * appended to a request task. Any other task type throws.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerDetailItemType : TriggerDetailBase
    {
        public PickupType ItemType = PickupType.FRUIT;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCookingTask cookingTask = task as NoticeboardCookingTask;
            if (cookingTask != null)
            {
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
                // Unlike TriggerDetailFilterForItems, this does not apply the task's
                // RandomItemRarity, so every fitting ID has an equal chance.
                List<int> ids = GetItemIDsFittingDetails();
                // When nothing fits, no request is added, and CreateTask then returns null for a
                // Big_Request with no requests.
                if(ids.Count > 0)
                {
                    int id = ids[BaseGame.randgenerator.Next(ids.Count)];
                    request.requests.Add(new ItemRequest()
                    {
                        UID = id
                    });
                }
                return;
            }

            throw new Exception();
        }

        /// <summary>
        /// All three tests must hold: the player has found the item, it is suitable as a wanted
        /// item, and its pickup type matches exactly.
        /// </summary>
        protected override bool FitsDetail(int i)
        {
            return GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && LootManager.EAItems[i].IsSuitableWantedItem()
                && LootManager.EAItems[i].typeOfPickup == ItemType;
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Player needs to find item type {0}", ItemType);
        }
    }
}
