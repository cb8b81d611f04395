/*
 * Applies a rarity to item requests and also serves as a rarity test for the base item search.
 */
using System;

namespace TopDownEditor
{
    public class TriggerDetailItemRarity : TriggerDetailBase
    {
        public ItemRequestRarity Rarity;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardRequestTask request = task as NoticeboardRequestTask;
            if (request != null)
            {
                // Placed before any request exists, it sets the task-wide rarity that
                // TriggerDetailFilterForItems uses to narrow its random pick. Placed afterwards,
                // it sets the rarity of the last request only.
                if (request.requests.Count == 0)
                {
                    request.RandomItemRarity = Rarity;
                }
                else
                {
                    ItemRequest itemRequest = request.requests[request.requests.Count - 1] as ItemRequest;
                    if (itemRequest != null)
                    {
                        itemRequest.Rarity = Rarity;
                    }
                }
            }
            else
            {
                throw new Exception();
            }
        }

        protected override bool FitsDetail(int i)
        {
            // Matches by the UniqueID of the item at EAItems index i.
            return ItemRequest.ItemMatchesRarity(Rarity, LootManager.EAItems[i].UniqueID);
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Item matches rarity {0}", Rarity);
        }
    }
}
