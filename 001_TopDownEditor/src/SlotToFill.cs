/*
 * Represents one slot the player fills from a filtered item list, tracking the selected index and
 * a star rating. The item values (ID, sprite, heat point, name) read the selected entry and fall
 * back to -1, -1, 0 or empty text when the index is out of range or the entry is null. MoveUp and
 * MoveDown step the rating to the next level where the player's inventory holds more of this item
 * than other slots already claim at that level. ResetList rebuilds the choices and ClearSlot
 * empties them.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SlotToFill
    {
        public List<PickupableObject> filteredItemList;
        /// <summary>
        /// Moves keep the rating in 1..5, but ResetList can set it to the inventory's lowest
        /// rating, 0 included.
        /// </summary>
        public int StarRating = 1;
        public int filteredIdx;

        public SlotToFill(List<PickupableObject> filteredList)
        {
            filteredItemList  = new List<PickupableObject>();
            // A leading null stands for no choice, and with filteredIdx at 0 a new slot starts
            // empty.
            filteredItemList.Add(null);
            for (int i = 0; i < filteredList.Count; i++)
            {
                filteredItemList.Add(filteredList[i]);
            }
        }

        public int GetItemID()
        {
            // The same count, bounds and null checks guard every accessor below, so a cleared slot
            // (index -1) or a null selection never indexes a missing item.
            if (filteredItemList.Count > 0 && filteredIdx > -1 && filteredItemList.Count > filteredIdx && filteredItemList[filteredIdx] != null)
                return filteredItemList[filteredIdx].UniqueID;
            return -1;
        }

        internal int GetSprite()
        {
            if (filteredItemList.Count > 0 && filteredIdx > -1 && filteredItemList.Count > filteredIdx && filteredItemList[filteredIdx] != null)
                return filteredItemList[filteredIdx].spriteIdx;
            return -1;
        }

        public int OptimumHeatPoint
        {
            get 
            {
                if (filteredItemList.Count > 0 && filteredIdx > -1 && filteredItemList.Count > filteredIdx && filteredItemList[filteredIdx] != null)
                    return HeatLevelManager.GetHeatPoint(filteredItemList[filteredIdx].UniqueID); 
                return 0;
            }
        }

        public string Name
        {
            get 
            {
                if (filteredItemList.Count > 0 && filteredIdx > -1 && filteredItemList.Count > filteredIdx && filteredItemList[filteredIdx] != null)
                    return filteredItemList[filteredIdx].Name; 
                return "";
            }
        }

        internal void MoveUp(List<SlotToFill> slotsToFill)
        {
            if (!HasValidNonLiquidItem())
                return;

            // Example: at rating 2 with one item held at 3 that another slot already uses at 3,
            // the loop skips to 4; if no level up to 6 has spare stock, it ends at 6 and the
            // rating is unchanged.
            int rightOne = StarRating;
            while (rightOne < 6)
            {
                rightOne++;
                
                if (GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(GetItemID(), rightOne) > GetExistingAtRating(slotsToFill, rightOne))
                    break;
            }


            if (rightOne < 6)
            {
                StarRating = rightOne;
                SoundManager.PlaySound("UITick", 1f, 0f, false);
            }
        }

        private int GetExistingAtRating(List<SlotToFill> slotsToFill, int rating)
        {
            // Only other slots holding the same item at this rating are counted, so stock they
            // have claimed is not treated as free.
            int count = 0;
            for (int i = 0; i < slotsToFill.Count; i++)
            {
                if (slotsToFill[i] != this)
                {
                    if (slotsToFill[i].HasValidItem() && slotsToFill[i].GetItemID() == GetItemID() && slotsToFill[i].StarRating == rating)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        internal void MoveDown(List<SlotToFill> slotsToFill)
        {
            if (!HasValidNonLiquidItem())
                return;

            // Mirrors MoveUp downward; level 0 is checked but never chosen, so without spare stock
            // from the current level down to 1, the rating stays.
            int rightOne = StarRating;
            while (rightOne > 0)
            {
                rightOne--;

                if (GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(GetItemID(), rightOne) > GetExistingAtRating(slotsToFill, rightOne))
                    break;
            }

            if (rightOne > 0)
            {

                SoundManager.PlaySound("UITick", 1f, 0f, false);
                StarRating = rightOne;
            }
        }

        internal void ResetList(List<PickupableObject> newlist, bool allowAndSelectNull)
        {
            // Index 0 selects the null entry when allowAndSelectNull is set, and otherwise the
            // first item.
            filteredIdx = 0;
            filteredItemList.Clear();
            if (allowAndSelectNull)
            {
                filteredItemList.Add(null);
            }
            int rating = 0;
            for (int i = 0; i < newlist.Count; i++)
            {
                filteredItemList.Add(newlist[i]);
                // Only the first item's lowest rating is kept, since that item is selected,
                // and it stays 0 for an empty list.
                if (i == 0)
                    rating = GameStatePlayGame.player.Inventory.GetLowestRatingOfItem(newlist[i].UniqueID);
            }

            // The rating is only taken over when a real item, not the null entry, is selected.
            if (!allowAndSelectNull)
            {
                StarRating = rating;
            }
        }

        internal void ClearSlot()
        {
            // At -1 every accessor returns its fallback and HasValidItem is false until ResetList
            // sets the index back to 0.
            filteredIdx = -1;
            filteredItemList.Clear();
        }

        internal bool HasValidNonLiquidItem()
        {
            // Liquid items are excluded, so MoveUp and MoveDown leave a liquid slot's rating
            // alone; the item is looked up by ID in LootManager.FullItemLookup.
            return HasValidItem() && (LootManager.FullItemLookup[GetItemID()].typeOfPickup != PickupType.LIQUID);
        }

        internal bool HasValidItem()
        {
            return GetItemID() != -1;
        }

    }
}
