using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// pickups holds one object per item carried; the grouped views are rebuilt from it and use
    /// Count to show how many share a UniqueID.
    /// </summary>
    public class Component_Inventory
    {
        public List<PickupableObject> pickups = new List<PickupableObject>();
        public List<PickupableObject> filteredList = new List<PickupableObject>();

        /// <summary>
        /// A name that matches no loot only shows a red banner; nothing is added.
        /// </summary>
        internal void Add(string objToPickup, bool suppressMessage = false)
        {
            System.Diagnostics.Trace.WriteLine(objToPickup + " added to inventory");
            if (LootManager.GetNewPickupableBasedOnName(objToPickup) != null)
                Add(LootManager.GetNewPickupableBasedOnName(objToPickup), suppressMessage);
            else
                BaseGame.AddBanner("Trying to add Null object with object name that doesn't exist: " + objToPickup, Microsoft.Xna.Framework.Color.Red);
        }

        internal void Add(PickupableObject objToPickup, bool suppressMessage = false)
        {
            if (objToPickup == null)
            {
                BaseGame.AddBanner("Null object added, need to look at the code to figure this out but could be a name change...", Microsoft.Xna.Framework.Color.Red);
                return;
            }

            System.Diagnostics.Trace.WriteLine(objToPickup.Name + " added to inventory");

            pickups.Add(objToPickup);
        }

        /// <summary>
        /// Order matters: undiscovered items are swapped first so they group under their base ID,
        /// then the list is sorted by ID so that identical IDs sit side by side for GroupItems.
        /// </summary>
        internal List<PickupableObject> GetGroupedItemsForCategory(List<PickupType> selectedCategories)
        {
            List<PickupableObject> filtered = new List<PickupableObject>();
            for (int i = 0; i < pickups.Count; i++)
            {
                if (selectedCategories.Contains(pickups[i].pickupType))
                {
                    filtered.Add(pickups[i]);
                    // Count is reset on the shared inventory object, so every call rewrites the
                    // counts stored on the pickups themselves.
                    filtered[filtered.Count - 1].Count = 1;
                }
            }

            HideUndiscoveredTraitItems(filtered);

            filtered.Sort((setA, setB) => { return setA.UniqueID.CompareTo(setB.UniqueID); });

            GroupItems(filtered);

            // Proverbs and recipes keep their ID order with blank slots for entries not yet owned;
            // other categories are sorted by name after grouping.
            if (selectedCategories.Contains(PickupType.PROVERB) || selectedCategories.Contains(PickupType.RECIPE))
            {
                FillListWithSpaces(filtered, selectedCategories);
            }
            else
            {
                filtered.Sort((setA, setB) => { return setA.Name.CompareTo(setB.Name); });
            }

            return filtered;
        }

        /// <summary>
        /// The list must already be sorted by UniqueID, since only neighbouring entries are merged;
        /// e.g. IDs 4,4,4,7 become 4 (Count 3), 7 (Count 1).
        /// </summary>
        private void GroupItems(List<PickupableObject> filtered)
        {
            // set counts based on type
            for (int i = 0; i < filtered.Count; i++)
            {
                if (filtered.Count > i + 1 && filtered[i].UniqueID == filtered[i + 1].UniqueID)
                {
                    filtered.RemoveAt(i + 1);
                    filtered[i].Count++;
                    // Stepping i back rechecks the same entry against its new neighbour, so runs
                    // longer than two merge fully.
                    i--;
                    continue;
                }

            }
        }

        /// <summary>
        /// An item whose trait is not known yet is replaced by a fresh copy of its base object,
        /// unless it already is that base object or none exists (-1).
        /// </summary>
        private void HideUndiscoveredTraitItems(List<PickupableObject> filtered)
        {
            for (int i = 0; i < filtered.Count; i++)
            {
                if (!GameStatePlayGame.player.KnownTraits.Contains(filtered[i].trait))
                {
                    int unknown = LootManager.FindBaseObject(filtered[i].UniqueID);
                    if (unknown != -1&& filtered[i].UniqueID != unknown)
                    {
                        filtered.RemoveAt(i);
                        // The replacement goes to the end and i steps back, so the list must be
                        // re-sorted afterwards before grouping.
                        filtered.Add( LootManager.GetNewPickupableBasedOnID(unknown));
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the full item list in order and inserts a null at the matching position for each
        /// item of the categories that is missing, so slot i lines up with the i-th item of those
        /// categories; callers must handle null entries.
        /// </summary>
        private void FillListWithSpaces(List<PickupableObject> filtered, List<PickupType> categories)
        {

            int i = 0;
            for (int j = 0; j < LootManager.FullItemList.Count; j++)
            {
                if (categories.Contains(LootManager.FullItemList[j].pickupType))
                {
                    if (!filtered.Exists(x => x != null && x.UniqueID == LootManager.FullItemList[j].UniqueID))
                    {
                        filtered.Insert(i, null);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Indexes into the grouped filteredList, so one call removes a single inventory object and
        /// lowers that entry's Count, or drops the entry when it was the last one.
        /// </summary>
        internal void RemoveFromFilterAndInventory(int removeIdx, PlayerEntity player)
        {
            if (filteredList.Count > removeIdx)
            {
                if (pickups.Contains(filteredList[removeIdx]))
                {
                    pickups.Remove(filteredList[removeIdx]);
    
                    player.buttonSlots.RemoveOneOfItemType(filteredList[removeIdx].UniqueID);

                    if (filteredList[removeIdx].Count == 1)
                        filteredList.RemoveAt(removeIdx);
                    else
                        filteredList[removeIdx].Count--;
                }
                else
                {
                    // An entry that is not in pickups is a liquid standing for a bottle; removing
                    // it empties that bottle.
                    if (filteredList[removeIdx].bottle != null)
                    {
                        filteredList[removeIdx].bottle.RemoveContents();
                        filteredList.RemoveAt(removeIdx);
                    }
                }

            }
        }

        /// <summary>
        /// filteredList is cleared and refilled each call, so any indexes into it held from before
        /// are stale afterwards.
        /// </summary>
        internal List<PickupableObject> UpdateFilteredList(FilterForGift filter, bool IncludeLiquids)
        {
            filteredList.Clear();
            for (int i = 0; i < pickups.Count; i++)
            {
                if (MatchesFilter(pickups[i].pickupType, filter))
                {
                    filteredList.Add(pickups[i]);
                    pickups[i].Count = 1;
                }
            }

            if (IncludeLiquids)
            {
                if (filter == FilterForGift.FOOD || filter == FilterForGift.COOK_FOOD)
                {
                    // Each filled bottle of honey, milk or water becomes a new pickup tied to its
                    // slot, so these entries are not in pickups.
                    List<SlotMappingBottle>bottleMappings = GameStatePlayGame.player.buttonSlots.GetFilledBottles();
                    foreach (SlotMappingBottle slot in bottleMappings)
                    {
                        if (slot.contents == BottleContent.HONEY)
                        {
                            filteredList.Add(LootManager.GetNewPickupableBasedOnName("Honey"));
                            filteredList[filteredList.Count - 1].AssociateSlotMapping(slot);
                        }
                        if (slot.contents == BottleContent.MILK)
                        {
                            filteredList.Add(LootManager.GetNewPickupableBasedOnName("Milk"));
                            filteredList[filteredList.Count - 1].AssociateSlotMapping(slot);
                        }
                        if (slot.contents == BottleContent.WATER)
                        {
                            filteredList.Add(LootManager.GetNewPickupableBasedOnName("Water"));
                            filteredList[filteredList.Count - 1].AssociateSlotMapping(slot);
                        }

                    }
                }
            }
        
            HideUndiscoveredTraitItems(filteredList);

            filteredList.Sort((setA, setB) => { return setA.UniqueID.CompareTo(setB.UniqueID); });

            GroupItems(filteredList);

            return filteredList;
        }

        private bool MatchesFilter(PickupType pickupType, FilterForGift filter)
        {
            switch (filter)
            {
                case FilterForGift.ANY:
                    return true;
                case FilterForGift.SEEDS:
                    if (pickupType == PickupType.SEED)
                        return true;
                    break;
                case FilterForGift.FOOD:
                    if (pickupType == PickupType.MEAT || pickupType == PickupType.FRUIT_VEG || pickupType == PickupType.MADE_FOOD)
                        return true;
                    break;
                case FilterForGift.COOK_FOOD:
                    if (pickupType == PickupType.MEAT || pickupType == PickupType.FRUIT_VEG)
                        return true;
                    break;
                case FilterForGift.QUERY:
                    if (pickupType != PickupType.PROVERB && pickupType != PickupType.RECIPE )
                        return true;
                    break;
                default:
                    // Any new FilterForGift value must get a case here, or filtering throws.
                    throw new Exception("Unexpected filter");
            }
            return false;
        }

        internal void RemoveAllItemsOfID(int uniqueID)
        {
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                if (pickups[i].UniqueID == uniqueID)
                {
                    pickups.RemoveAt(i);
                    // The button slots lose one item for each inventory object removed, keeping
                    // both counts in step.
                    GameStatePlayGame.player.buttonSlots.RemoveOneOfItemType(uniqueID);
                }
            }
        }

        internal bool RemoveOneItemOfID(PickupableObject pickupObj)
        {
            if (pickups.Contains(pickupObj))
            {
                pickups.Remove(pickupObj);
                GameStatePlayGame.player.buttonSlots.RemoveOneOfItemType(pickupObj.UniqueID);
                return true;
            }
            else
            {
                // When this exact object is not held, one other object with the same UniqueID is
                // removed.
                return RemoveOneItemOfID(pickupObj.UniqueID);
            }
        }
        internal bool RemoveOneItemOfID(int uniqueID)
        {
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                if (pickups[i].UniqueID == uniqueID)
                {
                    pickups.RemoveAt(i);
                    GameStatePlayGame.player.buttonSlots.RemoveOneOfItemType(uniqueID);
                    return true;
                }
            }
            return false;
        }

        internal bool ContainsItemOfID(int uniqueID)
        {
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                if (pickups[i].UniqueID == uniqueID)
                {
                    return true;
                }
            }
            return false;
        }


        internal bool ContainsItemOfID(ItemLookup item)
        {
            return ContainsItemOfID((int)item);
        }

        internal int GetItemIDCount(ItemLookup item)
        {
            return GetItemIDCount((int)item);
        }

        internal int GetItemIDCount(int uniqueID)
        {
            int count = 0;
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                if (pickups[i].UniqueID == uniqueID)
                {
                    count++;
                }
            }
            return count;
        }

        internal PickupableObject GetItemOfID(int uniqueID)
        {
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                if (pickups[i].UniqueID == uniqueID)
                {
                    return pickups[i];
                }
            }
            return null;
        }
    }
}
