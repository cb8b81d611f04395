/*
 * Keeps what the player carries as a flat list, `pickups`, with one entry per unit, plus a
 * separate list of containers such as bottles, jars and buckets that hold contents. Display lists
 * are built in the same order each time. The carried items are filtered, with larder stock and
 * container liquids added on request. Items whose trait is unknown are swapped for their base
 * object. The list is sorted by ID, and each run of one ID is collapsed into its first entry,
 * whose Count becomes the stack size. `filteredList` keeps the last list built by
 * `UpdateFilteredList`, and `RemoveFromFilterAndInventory` takes indexes into it. Removals also
 * tell the player's button slots through `RemoveOneOfItemType`, so those stay in step.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class Component_Inventory
    {
        /// <summary>
        /// One element per carried unit, so five of an item are five entries. The grouping methods
        /// overwrite Count on these same objects, so Count only means something on the entries of a
        /// grouped list.
        /// </summary>
        public List<PickupableObject> pickups = new List<PickupableObject>();
        /// <summary>
        /// Entries taken from `pickups` are the same objects, not copies. Liquid entries are new
        /// objects linked to a container through `bottle`.
        /// </summary>
        public List<PickupableObject> filteredList = new List<PickupableObject>();

        /// <summary>
        /// The item is looked up by name and added through the object overload. When the lookup
        /// gives null, a red banner is shown and nothing is added.
        /// </summary>
        internal void Add(string objToPickup, bool suppressMessage = false)
        {
            System.Diagnostics.Trace.WriteLine(objToPickup + " added to inventory");
            if (LootManager.GetNewPickupableBasedOnName(objToPickup) != null)
                Add(LootManager.GetNewPickupableBasedOnName(objToPickup), suppressMessage);
            else
                BaseGame.AddBanner("Trying to add Null object with object name that doesn't exist: " + objToPickup, Microsoft.Xna.Framework.Color.Red);
        }

        /// <summary>
        /// Container-type items never enter `pickups`. `ContainsItemOfID`, `GetItemIDCount` and
        /// `RemoveOneItemOfID(int)` reach them only through their separate checks on `Containers`.
        /// </summary>
        internal void Add(PickupableObject objToPickup, bool suppressMessage = false)
        {
            if (objToPickup == null)
            {
                BaseGame.AddBanner("Null object added, need to look at the code to figure this out but could be a name change...", Microsoft.Xna.Framework.Color.Red);
                return;
            }

            System.Diagnostics.Trace.WriteLine(objToPickup.Name + " added to inventory");

            // Bottles, jars and buckets are kept as containers, which hold their contents
            if (objToPickup.typeOfPickup == PickupType.CONTAINER)
            {
                Containers.Add(new ItemContainer(objToPickup));
                return;
            }

            pickups.Add(objToPickup);
        }

        /// <summary>
        /// Matches on `pickupType`, unlike the `FilterForItems` overloads, which use `typeOfPickup`
        /// through `MatchesFilter`.
        /// </summary>
        internal List<PickupableObject> GetGroupedItemsForCategory(List<PickupType> selectedCategories)
        {
            List<PickupableObject> filtered = new List<PickupableObject>();
            for (int i = 0; i < pickups.Count; i++)
            {
                if (selectedCategories.Contains(pickups[i].pickupType))
                {
                    filtered.Add(pickups[i]);
                    // Count is reset because these are the inventory's own objects, and an earlier
                    // grouping may have left a larger Count on them.
                    filtered[filtered.Count - 1].Count = 1;
                }
            }

            // Replaced items are appended at the end of the list, so this must run before the ID
            // sort, which brings them next to the others of their base ID.
            HideUndiscoveredTraitItems(filtered);

            // `GroupItems` only merges neighbours, so items with the same ID must be adjacent.
            filtered.Sort((setA, setB) => { return setA.UniqueID.CompareTo(setB.UniqueID); });

            GroupItems(filtered);

            // Proverb and recipe lists keep catalogue order with null gaps, so they skip the name
            // sort that would break that order.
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
        /// The carried items the filter takes (of the star rating, unless it is -1), with the larders'
        /// items and, with includeLiquids, the carried liquids, grouped by ID (and star rating, with
        /// splitRatings) and sorted by name.
        /// </summary>
        internal List<PickupableObject> GetGroupedItemsForCategory(FilterForItems filter, int starRating = -1, List<NewLarder> additionalStockToInclude = null, bool includeLiquids = false, bool splitRatings = false)
        {
            // A `starRating` of -1 lets every rating through. With `includeLiquids` false,
            // `MatchesFilter` drops liquids unless the filter is `STORABLE_LIQUIDS`.
            List<PickupableObject> filtered = pickups.FindAll(item => MatchesFilter(item, filter, includeLiquids) && (starRating == -1 || item.StarRating == starRating));
            if (additionalStockToInclude != null)
            {
                foreach (NewLarder larder in additionalStockToInclude)
                    filtered.AddRange(larder.GetPileOfPickups(filter).FindAll(item => starRating == -1 || item.StarRating == starRating));
            }
            if (includeLiquids)
            {
                foreach (ItemContainer container in Containers)
                {
                    // -1 means the container holds nothing that maps to an item. Otherwise a new
                    // item is made at the container's content rating.
                    int liquidID = container.GetContentItemID();
                    if (liquidID != -1 && MatchesFilter(liquidID, filter, true) && (starRating == -1 || container.ContentStarRating == starRating))
                    {
                        PickupableObject liquid = LootManager.GetNewPickupableBasedOnID(liquidID, container.ContentStarRating);
                        // The link lets `RemoveFromFilterAndInventory` empty this container when
                        // the liquid entry is taken, since the entry is not in `pickups`.
                        liquid.bottle = new SlotMappingBottle(container);
                        filtered.Add(liquid);
                    }
                }
            }
            // Resets Count on the inventory's own objects, which may still carry a stack size from
            // an earlier grouping.
            foreach (PickupableObject item in filtered)
                item.Count = 1;

            HideUndiscoveredTraitItems(filtered);
            // Sorting by ID and then by rating keeps each rating's run contiguous. For example,
            // (5,2),(5,1),(5,2) becomes (5,1),(5,2),(5,2). With `splitRatings` that gives two
            // entries with Counts 1 and 2; without it, one entry with Count 3.
            filtered.Sort((setA, setB) => { return setA.UniqueID != setB.UniqueID ? setA.UniqueID.CompareTo(setB.UniqueID) : setA.StarRating.CompareTo(setB.StarRating); });
            GroupItems(filtered, splitRatings);
            filtered.Sort((setA, setB) => { return setA.Name.CompareTo(setB.Name); });
            return filtered;
        }

        /// <summary>
        /// The item box's form: splitRatings keeps each star rating of an item a stack of its own;
        /// starRating -1 takes every rating.
        /// </summary>
        internal List<PickupableObject> GetGroupedItemsForCategory(FilterForItems filter, bool splitRatings, int starRating = -1)
        {
            // No larder stock and no liquids are included.
            return GetGroupedItemsForCategory(filter, starRating, null, false, splitRatings);
        }

        /// <summary>
        /// Needs a list sorted so that equal IDs are adjacent and every Count starts at 1. When the
        /// next entry has the same ID (and, with `splitRatings`, the same rating), it is removed
        /// and the current Count goes up. `i--` then looks at the same index again, so a run of any
        /// length collapses into its first entry. For example, [A,A,A] becomes [A] with Count 3.
        /// </summary>
        private void GroupItems(List<PickupableObject> filtered, bool splitRatings = false)
        {
            // set counts based on type
            for (int i = 0; i < filtered.Count; i++)
            {
                if (filtered.Count > i + 1 && filtered[i].UniqueID == filtered[i + 1].UniqueID && (!splitRatings || filtered[i].StarRating == filtered[i + 1].StarRating))
                {
                    filtered.RemoveAt(i + 1);
                    filtered[i].Count++;
                    i--;
                    continue;
                }

            }
        }

        /// <summary>
        /// `FindBaseObject` gives -1 or an ID to show in place of an item whose trait the player
        /// doesn't know. The item is removed and a new object of that ID is appended. `i--` checks
        /// the element that shifted into slot i, and the appended object is reached later in the
        /// same pass.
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
                        filtered.Add( LootManager.GetNewPickupableBasedOnID(unknown));
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a null for each catalogue item of the categories that isn't held, so each
        /// catalogue entry gets one slot. For example, with catalogue proverbs 10, 11 and 12 and
        /// only 11 held, [11] becomes [null,11] at 10, stays at 11 and becomes [null,11,null] at
        /// 12. The input must already be sorted by ID for the slots to line up.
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

        internal void RemoveFromFilterAndInventory(int removeIdx, PlayerEntity player)
        {
            // An index past the end of `filteredList` does nothing.
            if (filteredList.Count > removeIdx)
            {
                if (pickups.Contains(filteredList[removeIdx]))
                {
                    pickups.Remove(filteredList[removeIdx]);
    
                    // Only one unit is taken from the button slots, matching the one unit removed
                    // from `pickups`.
                    player.buttonSlots.RemoveOneOfItemType(filteredList[removeIdx].UniqueID);

                    if (filteredList[removeIdx].Count == 1)
                        filteredList.RemoveAt(removeIdx);
                    else
                    {
                        // The shown object has just left `pickups`, so another held object of the
                        // same ID takes its place with Count one lower, and the next removal then
                        // finds it in `pickups`. For example, a stack of 3 becomes another unit
                        // shown with Count 2.
                        int remaining = filteredList[removeIdx].Count - 1;
                        PickupableObject next = GetItemOfID(filteredList[removeIdx].UniqueID);
                        if (next != null)
                            filteredList[removeIdx] = next;
                        filteredList[removeIdx].Count = remaining;
                    }
                }
                else
                {
                    // An entry not in `pickups` is a liquid when it has a bottle link. Its
                    // container is emptied and the entry is dropped.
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
        /// <summary>
        /// filteredList for an item filter: the carried items it takes (and, with includeLiquids,
        /// the carried liquids), grouped by ID.
        /// </summary>
        internal List<PickupableObject> UpdateFilteredList(FilterForItems filter, bool includeLiquids = false)
        {
            // Ratings are merged into one stack per ID, and no larder stock is read.
            filteredList.Clear();
            filteredList.AddRange(GetGroupedItemsForCategory(filter, -1, null, includeLiquids));
            return filteredList;
        }

        /// <summary>
        /// Gift filters match on `pickupType` only. The same hiding, ID sort and grouping follow,
        /// but no name sort, so the result stays in ID order.
        /// </summary>
        internal List<PickupableObject> UpdateFilteredList(FilterForGift filter, bool IncludeLiquids = false)
        {
            filteredList.Clear();
            for (int i = 0; i < pickups.Count; i++)
            {
                if (MatchesFilter(pickups[i].pickupType, filter))
                {
                    filteredList.Add(pickups[i]);
                    // Count is reset on the inventory's own object, because an earlier grouping
                    // may have left a stack size on it.
                    pickups[i].Count = 1;
                }
            }

            if (IncludeLiquids)
            {
                // Liquids are only offered to the two food filters. With any other filter
                // `IncludeLiquids` has no effect.
                if (filter == FilterForGift.FOOD || filter == FilterForGift.COOK_FOOD)
                {
                    // Each filled bottle slot holding honey, milk or water adds a new item of that
                    // name, tied to the slot so the right bottle can be found later.
                    IEnumerable<SlotMappingBottle>bottleMappings = GameStatePlayGame.player.buttonSlots.GetFilledBottles();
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

        internal static bool MatchesFilter(int uniqueID, FilterForItems filter, bool includeLiquids = false)
        {
            // Treats the ID as an index into `LootManager.FullItemList`, so -1 or an ID past the
            // end gives false instead of throwing.
            return uniqueID >= 0 && uniqueID < LootManager.FullItemList.Count && MatchesFilter(LootManager.FullItemList[uniqueID], filter, includeLiquids);
        }

        /// <summary>
        /// Whether the item belongs in the filter, mostly by its type. Liquids only match when
        /// includeLiquids is set or the filter is for liquids.
        /// </summary>
        internal static bool MatchesFilter(PickupableObject item, FilterForItems filter, bool includeLiquids = false)
        {
            // A null item never matches.
            if (item == null || (item.IsLiquid() && !includeLiquids && filter != FilterForItems.STORABLE_LIQUIDS))
            {
                return false;
            }

            PickupType type = item.typeOfPickup;
            // The lookup's enum name is used by the mushroom and seed filters, which match on
            // substrings. For example, a lookup whose name contains "Kynseed" counts as a magic
            // seed, so renaming lookup members changes these filters.
            string name = item.GetItemLookup().ToString();
            bool weapon = type == PickupType.WEAPON || type == PickupType.WEAPON_MELEE || type == PickupType.WEAPON_RANGED;
            bool book = type == PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY || type == PickupType.BOOK_NONSENSE_FOR_NEWUI_INVENTORY || type == PickupType.BOOK_USEFUL_FOR_NEWUI_INVENTORY;
            // `HERB` is in both `rawFood` and `apothIngredient`, so herbs show under the food
            // filters and the apothecary filters.
            bool rawFood = type == PickupType.MEAT || type == PickupType.FRUIT_VEG || type == PickupType.FRUIT || type == PickupType.VEG || type == PickupType.FISH || type == PickupType.EGG || type == PickupType.HERB;
            // Potions and powders are left out even when `IsMadeFood` is set, so they only match
            // the apothecary filters.
            bool madeFood = item.IsMadeFood && type != PickupType.MADE_POTION && type != PickupType.MADE_POWDER;
            bool potion = type == PickupType.MADE_POTION || type == PickupType.MADE_POWDER;
            bool apothIngredient = type == PickupType.HERB || type == PickupType.MONSTER_DROP || type == PickupType.INGREDIENT;
            switch (filter)
            {
                case FilterForItems.ANY: return true;
                case FilterForItems.ANY_NOT_BOOK_NEWUI: return !book;
                case FilterForItems.FOOD:
                case FilterForItems.EDIBLE:
                case FilterForItems.GODDESS_FOOD:
                case FilterForItems.GODDESS_BOON_LIKE_NEWUI:
                case FilterForItems.GODDESS_JINX_LIKE_NEWUI: return rawFood || madeFood;
                case FilterForItems.EDIBLE_AND_DYE: return rawFood || madeFood || item.IsFlower;
                case FilterForItems.COOKABLE_FOOD: return rawFood || type == PickupType.INGREDIENT;
                case FilterForItems.OTHER_FOOD: return type == PickupType.EGG || type == PickupType.INGREDIENT;
                case FilterForItems.DOG_FOOD: return type == PickupType.MEAT || type == PickupType.FISH;
                case FilterForItems.COOKED:
                case FilterForItems.COOKING_RESULT: return madeFood;
                case FilterForItems.BAKED_GOODS: return type == PickupType.MADE_BREAD || type == PickupType.MADE_PIES;
                case FilterForItems.MADE_BREAD: return type == PickupType.MADE_BREAD;
                case FilterForItems.MADE_JAM: return type == PickupType.MADE_JAM;
                case FilterForItems.MADE_PIES: return type == PickupType.MADE_PIES;
                case FilterForItems.MADE_PUDDING: return type == PickupType.MADE_PUDDING;
                case FilterForItems.MADE_SANDWICH: return type == PickupType.MADE_SANDWICH;
                case FilterForItems.MADE_SOUP: return type == PickupType.MADE_SOUP;
                case FilterForItems.MADE_STEW: return type == PickupType.MADE_STEW;
                case FilterForItems.FRUITNVEG: return type == PickupType.FRUIT_VEG || type == PickupType.FRUIT || type == PickupType.VEG;
                case FilterForItems.VEG:
                case FilterForItems.VEGCOMPETITION: return type == PickupType.VEG || type == PickupType.FRUIT_VEG;
                case FilterForItems.FLOWERS:
                case FilterForItems.FLOWERCOMPETITION: return item.IsFlower;
                case FilterForItems.MUSHROOM: return name.Contains("Mushroom") || name.Contains("shroom");
                case FilterForItems.FISH: return type == PickupType.FISH;
                case FilterForItems.HERBS: return type == PickupType.HERB;
                case FilterForItems.MEAT: return type == PickupType.MEAT;
                case FilterForItems.ORE: return type == PickupType.ORE;
                case FilterForItems.MONSTER: return type == PickupType.MONSTER_DROP;
                case FilterForItems.KEY_ITEMS: return type == PickupType.KEY_ITEM;
                case FilterForItems.ARCANE: return type == PickupType.FW_ARCANE;
                case FilterForItems.INSECT: return type == PickupType.INSECT_FOR_NEWUI_INVENTORY;
                case FilterForItems.SEEDS: return type == PickupType.SEED;
                case FilterForItems.MAGICSEED: return type == PickupType.SEED && name.Contains("Kynseed");
                case FilterForItems.NONMAGICSEEDS: return type == PickupType.SEED && !name.Contains("Kynseed");
                case FilterForItems.PROVERB:
                case FilterForItems.OTHER_PROVERB:
                case FilterForItems.PROVERBS_MISC: return type == PickupType.PROVERB;
                case FilterForItems.RECIPE:
                case FilterForItems.COOKING_RECIPE_COMBAT:
                case FilterForItems.COOKING_RECIPE_COMMERCE:
                case FilterForItems.COOKING_RECIPE_GOSSIP:
                case FilterForItems.COOKING_RECIPE_PRANKS:
                case FilterForItems.COOKING_RECIPE_ROMANCE: return type == PickupType.RECIPE;
                case FilterForItems.BOOK_LORE: return type == PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY;
                case FilterForItems.BOOK_USEFUL: return type == PickupType.BOOK_USEFUL_FOR_NEWUI_INVENTORY;
                case FilterForItems.BOOK_NONSENSE: return type == PickupType.BOOK_NONSENSE_FOR_NEWUI_INVENTORY;
                case FilterForItems.TO_SELL: return item.HasStarRating() && !book;
                case FilterForItems.TO_GIFT:
                case FilterForItems.GIFTS:
                case FilterForItems.PRIEST_GIFT: return type == PickupType.GIFT;
                case FilterForItems.ITEMS: return !weapon && type != PickupType.TOOLS && type != PickupType.CLOTHING;
                case FilterForItems.OTHER_ITEMS: return type == PickupType.OTHER || type == PickupType.MATERIALS || type == PickupType.USABLE_ITEM;
                case FilterForItems.EQUIPMENT:
                case FilterForItems.TOOLS_AND_EQUIPABLES: return weapon || type == PickupType.TOOLS || type == PickupType.CLOTHING || type == PickupType.USABLE_ITEM;
                case FilterForItems.OTHER_EQUIP:
                case FilterForItems.Armor:
                case FilterForItems.BLACKSMITH_JEWELRY: return type == PickupType.CLOTHING;
                case FilterForItems.WEAPONS:
                case FilterForItems.BLACKSMITH_WEAPON: return weapon;
                case FilterForItems.TOOLS:
                case FilterForItems.SHOVELS:
                case FilterForItems.BLACKSMITH_TOOL:
                case FilterForItems.GATHER_TOOL_NEWUI:
                case FilterForItems.GATHEREQUIP: return type == PickupType.TOOLS;
                case FilterForItems.BLACKSMITH_CRAFTED:
                case FilterForItems.BLACKSMITH_SELLABLE: return weapon || type == PickupType.TOOLS || type == PickupType.CLOTHING;
                case FilterForItems.BLACKSMITH_CRAFTING: return type == PickupType.ORE || type == PickupType.MATERIALS;
                case FilterForItems.BLACKSMITH_MOULD: return type == PickupType.MOULD;
                case FilterForItems.JARS: return type == PickupType.CONTAINER;
                case FilterForItems.STORABLE_LIQUIDS: return type == PickupType.LIQUID;
                case FilterForItems.APOTH_RESULTS:
                case FilterForItems.APOTH_CURE_RESULTS: return potion;
                case FilterForItems.APOTH_CRAFTING: return apothIngredient;
                case FilterForItems.APOTH_ALL: return potion || apothIngredient;
                case FilterForItems.COMBAT_ITEMS:
                case FilterForItems.WARDS:
                case FilterForItems.CHARMS:
                case FilterForItems.Rune: return type == PickupType.USABLE_ITEM;
                // The rest (NONE, UNKNOWN_TRAITS, MAX) name no kind of item.
                default: return false;
            }
        }

        private bool MatchesFilter(PickupType pickupType, FilterForGift filter)
        {
            // Any gift filter value without a case throws instead of returning false.
            switch (filter)
            {
                case FilterForGift.ANY:
                    return true;
                case FilterForGift.SEEDS:
                    if (pickupType == PickupType.SEED)
                        return true;
                    break;
                case FilterForGift.FOOD:
                    // Only `FOOD` takes `MADE_FOOD`; `COOK_FOOD` takes raw meat and fruit/veg
                    // alone.
                    if (pickupType == PickupType.MEAT || pickupType == PickupType.FRUIT_VEG || pickupType == PickupType.MADE_FOOD)
                        return true;
                    break;
                case FilterForGift.COOK_FOOD:
                    if (pickupType == PickupType.MEAT || pickupType == PickupType.FRUIT_VEG)
                        return true;
                    break;
                case FilterForGift.QUERY:
                    // `QUERY` takes everything except proverbs and recipes.
                    if (pickupType != PickupType.PROVERB && pickupType != PickupType.RECIPE )
                        return true;
                    break;
                default:
                    throw new Exception("Unexpected filter");
            }
            return false;
        }

        internal void RemoveAllItemsOfID(int uniqueID)
        {
            // The loop runs backwards so that `RemoveAt` doesn't skip the element that moves down.
            // Containers linked to the ID are left in place.
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                if (pickups[i].UniqueID == uniqueID)
                {
                    pickups.RemoveAt(i);
                    // Called once per removed unit, so the button slots lose as many units as the
                    // inventory.
                    GameStatePlayGame.player.buttonSlots.RemoveOneOfItemType(uniqueID);
                }
            }
        }

        /// <summary>
        /// Removes that exact object when it is held. Otherwise any unit of the same ID is taken
        /// through the ID overload, which also reaches containers. Returns whether anything was
        /// removed.
        /// </summary>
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
                return RemoveOneItemOfID(pickupObj.UniqueID);
            }
        }
        internal bool RemoveOneItemOfID(int uniqueID)
        {
            // Searching from the end takes the most recently added unit of the ID first.
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                if (pickups[i].UniqueID == uniqueID)
                {
                    pickups.RemoveAt(i);
                    GameStatePlayGame.player.buttonSlots.RemoveOneOfItemType(uniqueID);
                    return true;
                }
            }
            // Containers are taken too, an empty one first
            ItemContainer container = Containers.OrderBy(held => held.contents != BottleContent.EMPTY).FirstOrDefault(held => held.LinkedItemID == uniqueID);
            return container != null && Containers.Remove(container);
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
            // Containers are matched on their own item ID, not on what they hold.
            return Containers.Exists(container => container.LinkedItemID == uniqueID);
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
            // Counts every container of the ID whatever it holds, then each carried unit.
            int count = Containers.Count(container => container.LinkedItemID == uniqueID);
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
            // Searching from the end returns the most recently added unit, or null when none is
            // held.
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                if (pickups[i].UniqueID == uniqueID)
                {
                    return pickups[i];
                }
            }
            return null;
        }

        #region Ratings, containers and filters
        /// <summary>
        /// The bottles, jars and buckets carried, each with its contents.
        /// </summary>
        public List<ItemContainer> Containers = new List<ItemContainer>();

        /// <summary>
        /// The items carried, as one stack per item ID counting each star rating.
        /// </summary>
        internal Dictionary<int, NewLarder.ItemStack> AllItems
        {
            get
            {
                // Built anew on each read, and containers are not counted.
                Dictionary<int, NewLarder.ItemStack> stacks = new Dictionary<int, NewLarder.ItemStack>();
                foreach (PickupableObject pickup in pickups)
                {
                    if (!stacks.ContainsKey(pickup.UniqueID))
                    {
                        stacks.Add(pickup.UniqueID, new NewLarder.ItemStack() { UniqueID = pickup.UniqueID });
                    }
                    // The rating is clamped to 1–5 and used minus one as the index. For example,
                    // rating 0 goes to index 0 and rating 7 to index 4.
                    stacks[pickup.UniqueID].Count[Math.Max(1, Math.Min(5, pickup.StarRating)) - 1]++;
                }
                return stacks;
            }
        }

        internal void ClearInventory()
        {
            pickups.Clear();
            // Clearing `filteredList` too means no index held into it still points at a removed
            // item.
            filteredList.Clear();
            Containers.Clear();
        }

        internal int GetItemIDCountAtRating(int uniqueID, int starRating)
        {
            // Counts carried units at exactly that rating; containers are not counted.
            return pickups.Count(pickup => pickup.UniqueID == uniqueID && pickup.StarRating == starRating);
        }

        internal int GetItemIDCountAtRating(ItemLookup item, int starRating)
        {
            return GetItemIDCountAtRating((int)item, starRating);
        }

        internal PickupableObject GetItemIfPresent(int uniqueID, int starRating)
        {
            // The first unit of the ID at exactly that rating, or null.
            return pickups.Find(pickup => pickup.UniqueID == uniqueID && pickup.StarRating == starRating);
        }

        /// <summary>
        /// True when an item of the ID is held at the rating or better.
        /// </summary>
        internal bool ContainsItemOfIDWithRatingAbove(int uniqueID, int starRating)
        {
            return pickups.Exists(pickup => pickup.UniqueID == uniqueID && pickup.StarRating >= starRating);
        }

        /// <summary>
        /// The best rating held of the item, 0 when none is held.
        /// </summary>
        internal int GetHighestRatingOfItem(int uniqueID)
        {
            // `DefaultIfEmpty(0)` gives one value when nothing matches, so `Max` has something to
            // work on and returns 0 instead of throwing.
            return pickups.Where(pickup => pickup.UniqueID == uniqueID).Select(pickup => pickup.StarRating).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// The worst rating held of the item, 0 when none is held.
        /// </summary>
        internal int GetLowestRatingOfItem(int uniqueID)
        {
            return pickups.Where(pickup => pickup.UniqueID == uniqueID).Select(pickup => pickup.StarRating).DefaultIfEmpty(0).Min();
        }

        /// <summary>
        /// Takes one item of the ID at the rating from the inventory, or, when none is carried,
        /// from the larder given.
        /// </summary>
        internal bool RemoveOneItemOfID(int uniqueID, int starRating)
        {
            // No larder is passed, so only carried items are searched.
            return RemoveOneItemOfIDAtRating(uniqueID, starRating);
        }

        internal bool RemoveOneItemOfIDAtRating(int uniqueID, int starRating, NewLarder larder = null)
        {
            // Carried units are tried first. The larder is only tried when none is carried at that
            // rating, and the result is false when neither has one.
            PickupableObject pickup = GetItemIfPresent(uniqueID, starRating);
            if (pickup != null)
            {
                return RemoveOneItemOfID(pickup);
            }
            return larder != null && larder.RemoveOneItem(uniqueID, starRating);
        }

        internal int GetCategoryItemCount(PickupType type)
        {
            // Counts carried units only. Container-type items are never in `pickups`, so they
            // don't count here.
            return pickups.Count(pickup => pickup.typeOfPickup == type);
        }

        internal PickupableObject GetPickupForTool(ToolLevellingType type)
        {
            // The first carried item of that tool levelling type, or null.
            return pickups.Find(pickup => pickup.GetToolLevellingType() == type);
        }

        internal void GivePlayerItemIfNotAcquired(ItemLookup item)
        {
            GivePlayerItemIfNotAcquired((int)item);
        }

        internal void GivePlayerItemIfNotAcquired(int uniqueID)
        {
            // A container linked to the ID counts as acquired, so no item is added then.
            if (!ContainsItemOfID(uniqueID))
            {
                Add(LootManager.GetNewPickupableBasedOnID(uniqueID));
            }
        }

        internal bool HasAtLeastOneFromFilter(FilterForItems filter)
        {
            // Liquids are left out because `includeLiquids` keeps its default of false, and
            // containers are not examined.
            return pickups.Exists(pickup => MatchesFilter(pickup, filter));
        }

        /// <summary>
        /// The first item carried that the filter takes, null when there is none.
        /// </summary>
        internal PickupableObject GrabFirstItemOfType(FilterForItems filter)
        {
            return pickups.Find(pickup => MatchesFilter(pickup, filter));
        }

        /// <summary>
        /// Each container as an item standing for it, linked back to the container.
        /// </summary>
        internal List<PickupableObject> GetAllFakeContainers()
        {
            // A new list is built on each call.
            return Containers.Select(container => container.GetFakeContainer()).ToList();
        }

        internal int GetContainerIndex(ItemContainer container)
        {
            return Containers.IndexOf(container);
        }

        internal int GetContainerCount(int uniqueID, BottleContent contents)
        {
            // Counts containers of the ID holding exactly those contents.
            return Containers.Count(container => container.LinkedItemID == uniqueID && container.contents == contents);
        }

        /// <summary>
        /// Empty containers of the ID, at the rating when one is given.
        /// </summary>
        internal int GetEmptyContainerCount(int uniqueID, int? starRating)
        {
            // A null rating counts empty containers of every rating.
            return Containers.Count(container => container.LinkedItemID == uniqueID && container.contents == BottleContent.EMPTY
                && (!starRating.HasValue || container.LinkedItemRating == starRating.Value));
        }

        /// <summary>
        /// True when a container holds what the item is, such as a bottle of milk for milk.
        /// </summary>
        internal bool ContainsContainerWithContents(ItemLookup item)
        {
            // Compares the contents' item ID with the lookup's numeric value.
            return Containers.Exists(container => container.GetContentItemID() == (int)item);
        }

        /// <summary>
        /// A container with the contents, with preferFullest the fullest one, null when none has
        /// them.
        /// </summary>
        internal ItemContainer GetBottle(BottleContent contents, bool preferFullest)
        {
            List<ItemContainer> found = Containers.FindAll(container => container.contents == contents);
            if (found.Count == 0)
            {
                return null;
            }
            // `OrderByDescending` keeps list order among ties, so the first of the fullest is
            // returned. Without `preferFullest`, the first holder in `Containers` order is
            // returned.
            return preferFullest ? found.OrderByDescending(container => container.PercentFilled).First() : found[0];
        }
        #endregion
    }
}
