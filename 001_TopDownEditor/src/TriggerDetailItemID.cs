/*
 * Applies one fixed item ID to whichever of the four supported task kinds is given. Any other kind
 * throws.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailItemID : TriggerDetailBase
    {
        [Item]
        public int ItemID = 1;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCookingTask cookingTask = task as NoticeboardCookingTask;
            if (cookingTask != null)
            {
                cookingTask.SpecificID = ItemID;
                return;
            }
            NoticeboardItemWantedTask itemWantedTask = task as NoticeboardItemWantedTask;
            if (itemWantedTask != null)
            {
                itemWantedTask.WantedItemID = ItemID;
                return;
            }
            NoticeboardLostItemTask lostItem = task as NoticeboardLostItemTask;
            if (lostItem != null)
            {
                lostItem.LostItemID = ItemID;
                return;
            }
            NoticeboardRequestTask request = task as NoticeboardRequestTask;
            if (request != null)
            {
                // The new request has no Count set here. A following TriggerDetailItemQuantity
                // sets it, because that detail targets the last request in the list.
                request.requests.Add(new ItemRequest()
                {
                    UID = ItemID,
                });
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            // Assumes ItemID is a key in FullItemLookup.
            return "Player needs to find item " + LootManager.FullItemLookup[ItemID].Name;
        }
    }
}
