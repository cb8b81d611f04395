/*
 * Noticeboard requests: the abstract base sets what every request must answer (is it complete,
 * does an item count toward it, what it is worth in brass, how it is logged), and ItemRequest is
 * the one subclass that XmlInclude lets the XmlSerializer write and read in its place. An
 * ItemRequest asks for Count of an item and tracks how many have been Given. RequiresItem applies
 * its criteria in turn, each only while the item still passes.
 */
using System;
using System.Linq;

using MonoProtoFramework;

using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    [XmlInclude(typeof(ItemRequest))]
    public abstract class NoticeboardRequest
    {
        internal abstract bool IsCompleted();
        internal abstract bool RequiresItem(int itemID);

        internal abstract int GetRequestBrassWorth();

        internal abstract void LogComplete();
    }

    public class ItemRequest : NoticeboardRequest
    {
        public int UID;
        public int StarRating = 1;
        public int Count = 1;
        public int Given;

        public int Requester;

        public ItemRequestRarity Rarity;
        public FilterForItems? ItemFilter;
        public ItemTrait? HasTrait;
        public PickupType? PickupType;

        public CookingRequestType? CookingRequestType;
        public int? CookingRequestSpecificItemID;

        public int GiftedItemStarRating = -1;
        public int GiftedItemID = -1;

        public ItemRequest()
        {
            
        }

        /// <summary>
        /// Only UID, StarRating, Count, Given and Requester are copied; rarity, filter, trait,
        /// pickup type, cooking and gifted fields keep their defaults.
        /// </summary>
        public ItemRequest(ItemRequest existing)
        {
            UID = existing.UID;
            StarRating = existing.StarRating;
            Count = existing.Count;
            Given = existing.Given;
            Requester = existing.Requester;
        }

        internal override bool IsCompleted()
        {
            // With Count 3, the request completes once Given reaches 3.
            return Count <= Given;
        }

        internal override bool RequiresItem(int itemID)
        {
            // Starts true so that a request with no criteria set accepts any item.
            bool result = true;

            //cooking specific
            if (CookingRequestType.HasValue)
            {
                PickupableObject theItem = LootManager.FullItemLookup[itemID];
                result = NoticeboardCookingTask.IsCorrectTypeOfFood(itemID, CookingRequestType.Value, theItem, CookingRequestSpecificItemID, HasTrait);
            }

            // Filter
            if (result && ItemFilter.HasValue && LootManager.FullItemLookup.TryGetValue(itemID, out PickupableObject theItem2))
            {
                result = Component_Inventory.MatchesFilter(theItem2, ItemFilter.Value);
            }

            // Type
            if (result && PickupType.HasValue && LootManager.FullItemLookup.TryGetValue(itemID, out PickupableObject theItem3))
            {
                result = theItem3.typeOfPickup == PickupType;
            }

            // An item with no trait details fails a trait criterion.
            if (result && HasTrait.HasValue)
            {
                ItemTraitDetails details = ItemTraitManager.GetTraitInfoForItem(itemID);
                if (details == null)
                {
                    result = false;
                } 
                else
                {
                    result = details.itemTraits.Contains(HasTrait.Value);
                }
            }

            // Rarity
            if (result && Rarity != 0)
            {
                result = ItemMatchesRarity(Rarity, itemID);
            }

            // Uid
            if (result && UID > 0)
            {
                result = itemID == UID && Count > Given;
            }

            return result;
        }

        /// <summary>
        /// Common and Rare compare the item's pickup rarity, Fae asks the loot manager; any other
        /// value accepts the item.
        /// </summary>
        public static bool ItemMatchesRarity(ItemRequestRarity rarity, int itemID)
        {
            if (rarity == ItemRequestRarity.Common)
            {
                return PickupableObject.GetRarity((ItemLookup)itemID) == PickupRarity.Common;
            }
            else if (rarity == ItemRequestRarity.Rare)
            {
                return PickupableObject.GetRarity((ItemLookup)itemID) == PickupRarity.Rare;
            }
            else if (rarity == ItemRequestRarity.Fae)
            {
                return LootManager.IsFaeItem((ItemLookup)itemID);
            }

            return true;
        }

        internal override void LogComplete()
        {
            GameStatePlayGame.log.AddEntry(LogEntryType.REQUEST_COMPLETE, Requester, UID, StarRating, this.Count);
        }

        public override string ToString()
        {
            // The star rating goes into the tag only above 1, followed by progress such as "2/3".
            if (NewUI.Settings.NoticeBoard) return StringCache.GetItemTag(UID, StarRating > 1 ? (int?)StarRating : null) + " - " + Given + "/" + Count;
            return LootManager.FullItemLookup[UID].Name + " (" + Given + "/" + Count + ")";
        }

        internal override int GetRequestBrassWorth()
        {
            // The reward price at the request's star rating, times Count: a price of 10 with Count
            // 3 is worth 30.
            return LootManager.FullItemLookup[UID].GetRewardPriceBasedOnRating(StarRating) * Count;
        }
    }
}
