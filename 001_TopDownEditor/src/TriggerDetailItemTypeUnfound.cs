/*
 * Chooses a random item of one pickup type that the player has not found yet and that is suitable
 * as a wanted item. It fills the same cooking, item-wanted or request fields as the found-item
 * variant, and GetExamples lists every item that currently fits.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Text;

namespace TopDownEditor
{
    public class TriggerDetailItemTypeUnfound : TriggerDetailBase
    {
        public PickupType ItemType = PickupType.FRUIT;

        protected override bool FitsDetail(int i)
        {
            // The leading ! reverses the found test, so the result depends on the current save's
            // found list. Once the player finds every matching item, nothing fits.
            return !GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && LootManager.EAItems[i].IsSuitableWantedItem()
                     && LootManager.EAItems[i].typeOfPickup == ItemType;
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
            return string.Format("Player needs to find unfound item of type {0}", ItemType);
        }

        /// <summary>
        /// Joins the names of all fitting items with ", ", leaving a trailing separator. For
        /// example, two fitting items X and Y give "X, Y, ", and no fitting items give an empty
        /// string.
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
