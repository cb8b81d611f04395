/*
 * Chooses a random found item of one pickup type whose cost passes a comparison against a
 * configured value, from 1 to 100. The ID goes into a cooking or item-wanted field, or into a new
 * request on a request task. Any other task type throws. GetExamples lists the items that
 * currently fit.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Text;

namespace TopDownEditor
{
    public class TriggerDetailItemTypeWithinCost : TriggerDetailBase
    {
        public PickupType ItemType = PickupType.FRUIT;
        public ValueComparison CostComparison;
        [Counter(1, 100)]
        public int Cost = 1;

        protected override bool FitsDetail(int i)
        {
            // ComparisonCheck gets the configured Cost before the item's own Cost, so the
            // comparison's direction follows that argument order.
            return GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && LootManager.EAItems[i].IsSuitableWantedItem()
                    && LootManager.EAItems[i].typeOfPickup == ItemType && TriggerConditionBase.ComparisonCheck(CostComparison, Cost, LootManager.EAItems[i].Cost);
        }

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

        internal override string GetDisplayInfo()
        {
            return string.Format("Player needs to find item type {0} worth {1} {2}", ItemType, CostComparison, Cost);
        }

        /// <summary>
        /// Names are joined with ", " and a trailing separator is left. The result depends on the
        /// player's found items, since FitsDetail requires them.
        /// </summary>
        internal override string GetExamples()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < LootManager.EAItems.Count; i++)
            {
                if (FitsDetail(i))
                {
                    builder.Append(LootManager.EAItems[i].Name);
                    builder.Append(", ");
                }
            }
            return builder.ToString();
        }
    }
}
