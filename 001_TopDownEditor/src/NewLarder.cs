/*
 * Stores larder contents as named pages. Each page is a StackList of at most 16 ItemStacks, and
 * each stack keeps per-rating counts (ratings 1 to 5) for one item ID. Init or InitFromOldStock
 * creates the pages from a name-to-filter map, and an item is routed to the first page whose
 * filter accepts it. Adding goes through GetStack, which also moves currentPage to the item's
 * page, so CurrentStack and CurrentStackList then refer to that page unless overridePage is set.
 * Removal and lookups search every page through FindExistingStack, which also matches jar stacks
 * by their bottle content for liquid items.
 */
using MonoProtoFramework;
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class NewLarder
    {
        /// <summary>
        /// Keyed by page name. When several filters accept an item, the first page in iteration
        /// order wins.
        /// </summary>
        public MonoProtoFramework.SerializableDictionary<string, StackList> stacks = new MonoProtoFramework.SerializableDictionary<string, StackList>();

        private string currentPage;
        /// <summary>
        /// When non-empty, CurrentStack and CurrentStackList read this page instead of currentPage,
        /// and InitFromOldStock uses it as the target page.
        /// </summary>
        public string overridePage;

        /// <summary>
        /// Caps the stacks per page: GetStack adds no stack beyond this, and ConfigureJars pads a
        /// jar page up to it.
        /// </summary>
        const int NewUniqueStockCount = 16;

        public NewLarder()
        {

        }

        internal StackList CurrentStack
        {
            get
            {
                string name = string.IsNullOrEmpty(overridePage) ? currentPage : overridePage;
                return stacks[name];
            }
        }

        /// <summary>
        /// Makes the same page choice as CurrentStack. GetStack searches and grows this list, so
        /// with overridePage set it works on that page even though it looked up the item's own
        /// page.
        /// </summary>
        internal List<ItemStack> CurrentStackList
        {
            get
            {
                string name = string.IsNullOrEmpty(overridePage) ? currentPage : overridePage;
                return stacks[name].Stacks;
            }
        }

        /// <summary>
        /// Adds a page for each filter not already present, keeping existing pages and their
        /// stacks, such as ones loaded from XML. currentPage is set to the first key seen only if
        /// it is still null.
        /// </summary>
        public void Init(Dictionary<string, FilterForItems> filters)
        {
            foreach (KeyValuePair<string, FilterForItems> page in filters)
            {
                if (!this.stacks.ContainsKey(page.Key))
                    stacks.Add(page.Key, new StackList(page.Value));

                if (currentPage == null)
                    currentPage = page.Key;
            }
        }

        /// <summary>
        /// Converts a flat list of old Stock entries. After creating pages as Init does, it re-adds
        /// each entry one item at a time through TryToAddOneItem, so a Stock with Count 3 at rating
        /// 2 becomes three adds of rating 2. The result of each add is ignored, so items that find
        /// no room are not stored.
        /// </summary>
        public void InitFromOldStock(Dictionary<string, FilterForItems> filters, List<Stock> stock)
        {
            foreach (KeyValuePair<string, FilterForItems> page in filters)
            {
                if (!this.stacks.ContainsKey(page.Key))
                    stacks.Add(page.Key, new StackList(page.Value));

                if (currentPage == null)
                    currentPage = page.Key;
            }

            if (stock == null)
                return;

            foreach (Stock oldStock in stock)
            {
                foreach (KeyValuePair<string, FilterForItems> page in filters)
                {
                    if (Component_Inventory.MatchesFilter(LootManager.FullItemLookup[oldStock.UID], page.Value))
                    {
                        currentPage = page.Key;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(overridePage))
                    currentPage = overridePage;

                for (int i = 0; i < oldStock.Count; i++)
                {
                    TryToAddOneItem(oldStock.UID, oldStock.StarRating);
                }
            }
        }

        /// <summary>
        /// Finds or creates the stack an itemID goes into, on the first page whose filter matches,
        /// and stores that page in currentPage as a side effect. Returns null when no page matches
        /// (with a red banner unless assertOnMissing is false), or when no stack can take the item
        /// and the list already holds 16 stacks.
        /// </summary>
        private ItemStack GetStack(int itemID, bool assertOnMissing = true)
        {
            this.currentPage = GetPageForItem(itemID);

            if (this.currentPage == null)
            {
                if (assertOnMissing)
                    BaseGame.AddBanner("Not found matching page for item to add " + (ItemLookup)itemID, Microsoft.Xna.Framework.Color.Red);

                return null;
            }
            StackList cStackList = stacks[currentPage];

            // Stackable pages reuse a stack: first one that already has this ID, otherwise the
            // first empty one, which is relabelled to the ID. Non-stackable pages, such as jar
            // pages, go straight to appending a new stack.
            if (cStackList.ItemsCanStack)
            {
                ItemStack openStack = null;

                //Step 1 - does one of these item stacks have the item we want
                foreach (ItemStack stack in CurrentStackList)
                {
                    if (stack.UniqueID == itemID)
                    {
                        stack.UniqueID = itemID;
                        openStack = stack;
                        break;
                    }
                }

                //Step 2 - does one of these item stacks have 0 items
                if (openStack == null)
                {
                    foreach (ItemStack stack in CurrentStackList)
                    {
                        if (stack.TotalCount == 0)
                        {
                            stack.UniqueID = itemID;
                            openStack = stack;
                            break;
                        }
                    }
                }

                //Step 3 - requeue if the found stack is empty
                if (openStack != null)
                {
                    // Moves an empty stack one step later at a time while the next stack is
                    // non-empty, so it ends up after the run of filled stacks that followed it.
                    // With totals [0, 5, 3, 0], the empty first stack ends at index 2, giving [5,
                    // 3, 0, 0].
                    while (openStack.TotalCount == 0 && CurrentStackList.IndexOf(openStack) < CurrentStackList.Count - 1 && CurrentStackList[CurrentStackList.IndexOf(openStack) + 1].TotalCount > 0) //requeue if the found stack is empty
                    {
                        int openIndex = CurrentStackList.IndexOf(openStack);
                        CurrentStackList.Remove(openStack);
                        CurrentStackList.Insert(openIndex + 1, openStack);
                    }
                    return openStack;
                }
            }

            //add a new stack if there is room
            if (CurrentStackList.Count < NewUniqueStockCount)
            {
                // The new stack gets the page's stacking setting and the item ID but no count; the
                // caller adds the item.
                CurrentStackList.Add(new ItemStack(cStackList.ItemsCanStack) { UniqueID = itemID });
                return CurrentStackList[CurrentStackList.Count - 1];
            }

            return null;
        }

        /// <summary>
        /// Returns the key of the first page whose filter accepts the item, or null when none does.
        /// </summary>
        private string GetPageForItem(int itemID)
        {
            foreach (KeyValuePair<string, StackList> stack in stacks)
            {
                if (Component_Inventory.MatchesFilter(itemID, stack.Value.Filter))
                {
                    return stack.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first page that ConfigureJars has flagged, or null.
        /// </summary>
        private StackList GetBottleModeStack()
        {
            foreach (KeyValuePair<string, StackList> stack in stacks)
            {
                if (stack.Value.BottleMode)
                    return stack.Value;
            }
            return null;
        }

        /// <summary>
        /// Searches every page in order. For a liquid item, a stack on a JARS page also matches
        /// when its bottle content maps to this ID, and that check runs before the stack's own
        /// UniqueID is compared. Returns the first match or null.
        /// </summary>
        private ItemStack FindExistingStack(int uid)
        {
            bool needsToCheckForBottles = LootManager.FullItemLookup[uid].IsLiquid();

            foreach (KeyValuePair<string, StackList> iter in stacks)
            {
                foreach (ItemStack stack in iter.Value.Stacks)
                {
                    if (needsToCheckForBottles)
                    {
                        if (iter.Value.Filter == FilterForItems.JARS && stack.GetBottleContent().HasValue)
                        {
                            if ((int)stack.GetBottleContent().Value == uid)
                            {
                                return stack;
                            }
                        }
                    }

                    if (stack.UniqueID == uid)
                    {
                        return stack;
                    }
                }
            }

            return null;
        }

        public void SetPage(string page)
        {
            currentPage = page;
        }

        internal bool TryToAddOneItem(PickupableObject pickupableGameObject)
        {
            return TryToAddOneItem(pickupableGameObject.UniqueID, pickupableGameObject.StarRating);
        }

        /// <summary>
        /// Fills the first jar whose content is unset or EMPTY with the given content and rating,
        /// and returns false when the jar page has no such jar.
        /// </summary>
        internal bool TryAddToEmptyJar(BottleContent content, int rating)
        {
            StackList stackList = GetBottleModeStack();

            if (stackList != null && stackList.BottleMode)
            {
                ItemStack emptyJarEntry = stackList.GetEmptyJar();
                if (emptyJarEntry == null)
                {
                    return false;
                }
                else
                {
                    emptyJarEntry.SetBottleContent(content, rating);
                }
            }

            return true;
        }

        /// <summary>
        /// Fails when GetStack finds no place, when the stack already holds 100 items, or when
        /// starRating is below 1. starRating is expected to be 1 to 5 because it indexes Count.
        /// </summary>
        internal bool TryToAddOneItem(int uniqueId, int starRating)
        {
            ItemStack stack = GetStack(uniqueId);
            if (stack == null)
                return false;

            return stack.Add(starRating);
        }

        /// <summary>
        /// Acts on the first stack FindExistingStack returns. With no rating, the lowest-rated item
        /// there is taken. With a rating, the call fails when that stack has none of it, even if
        /// another stack with the same ID does. A given rating must be 1 to 5.
        /// </summary>
        internal bool RemoveOneItem(int uniqueId, int? starRating = null)
        {
            ItemStack stack = FindExistingStack(uniqueId);

            if (stack == null)
                return false;

            if (starRating.HasValue)
            {
                return stack.Remove(starRating.Value);
            }
            else
            {
                return stack.RemoveLowestRatingItem();
            }
        }

        internal int CountItems(ItemLookup item, int? starRating = null)
        {
            return CountItems((int)item, starRating);
        }

        /// <summary>
        /// Sums the matching stacks on the item's page without changing currentPage or the stacks.
        /// </summary>
        internal int CountItems(int uniqueId, int? starRating = null)
        {
            // Only the item's own page is summed.
            string page = GetPageForItem(uniqueId);
            if (page == null)
                return 0;

            int total = 0;
            foreach (ItemStack stack in stacks[page].Stacks)
            {
                if (stack.UniqueID != uniqueId)
                    continue;

                if (starRating.HasValue)
                {
                    // starRating indexes Count as rating minus one, so it must be 1 to 5; for
                    // rating 3 it adds Count[2].
                    total += stack.Count[starRating.Value - 1];
                }
                else
                {
                    total += stack.TotalCount;
                }
            }
            return total;
        }

        /// <summary>
        /// True when no stack on any page holds an item; pages with no stacks, or only empty
        /// stacks, count as empty.
        /// </summary>
        internal bool IsCompletelyEmpty()
        {
            foreach (KeyValuePair<string, StackList> stack in stacks)
            {
                for (int i = 0; i < stack.Value.Stacks.Count; i++)
                {
                    if (stack.Value.Stacks[i].TotalCount > 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns -1 when no stack has the ID. Otherwise returns the highest rating (1 to 5)
        /// present in the first matching stack, or 0 if that stack is empty.
        /// </summary>
        internal int GetHighestRating(int itemID)
        {
            ItemStack stack = FindExistingStack(itemID);
            if (stack == null)
                return -1;
            return stack.GetHighestRating();
        }

        internal bool TakeOneItemOfType(PickupableObject pickup)
        {
            ItemStack stack = FindExistingStack(pickup.UniqueID);
            if (stack == null)
                return false;
            return stack.Remove(pickup.StarRating);
        }

        /// <summary>
        /// On JARS pages, each jar whose bottle content maps to an item adds that item's ID, with
        /// the filter applied to the jar stack's own ID. Other pages add the ID of each non-empty
        /// matching stack, so an item held in several stacks is listed once per stack.
        /// </summary>
        internal List<int> GetContents(FilterForItems filter)
        {
            List<int> safeFire = new List<int>();
            foreach (KeyValuePair<string, StackList> iter in stacks)
            {
                foreach (ItemStack stack in iter.Value.Stacks)
                {
                    if (iter.Value.Filter == FilterForItems.JARS)
                    {
                        if (stack.GetBottleContent().HasValue && Component_Inventory.MatchesFilter(stack.UniqueID, filter))
                        {
                            safeFire.Add((int)stack.GetBottleContent().Value);
                        }
                    }
                    else
                    {
                        if (stack.TotalCount > 0 && Component_Inventory.MatchesFilter(stack.UniqueID, filter))
                        {
                            safeFire.Add(stack.UniqueID);
                        }
                    }
                }
            }

            return safeFire;
        }

        /// <summary>
        /// Calls GetStack, so it moves currentPage just as an add would. With a stack, it returns
        /// 100 minus that stack's total, for example 100 - 37 = 63. With no stack, it returns 0
        /// when no page was found, and otherwise 100 or 0 depending on whether the current page has
        /// room for a new stack.
        /// </summary>
        internal int GetAmountCanAdd(int itemid, int starrating)
        {
            ItemStack stack = GetStack(itemid);
            if (stack == null)
            {
                if (string.IsNullOrEmpty(overridePage) && currentPage == null)
                    return 0;

                if (CurrentStackList.Count < NewUniqueStockCount)
                {
                    return 100;
                }
                else
                {
                    return 0;
                }
            }
            return 100 - stack.TotalCount;
        }

        /// <summary>
        /// Picks uniformly among the GetContents entries, so an ID listed for several stacks is
        /// more likely to be chosen. Returns -1 when the list is empty.
        /// </summary>
        internal int GetRandomItem()
        {
            var contents = GetContents(FilterForItems.ANY);

            if (contents.Count > 0)
                return contents[BaseGame.randgenerator.Next(contents.Count)];

            return -1;
        }

        /// <summary>
        /// Returns the ID of the first stack with the strictly largest total across all pages, so
        /// ties keep the earlier stack. Returns -1 when every stack is empty.
        /// </summary>
        internal int GetHighestStackItem()
        {
            int maxCount = 0;
            int UID = -1;
            foreach (KeyValuePair<string, StackList> iter in stacks)
            {
                foreach (ItemStack stack in iter.Value.Stacks)
                {
                    if (stack.TotalCount > maxCount)
                    {
                        maxCount = stack.TotalCount;
                        UID = stack.UniqueID;
                    }
                }
            }

            return UID;
        }

        /// <summary>
        /// One page: its filter, its stacks and two flags. Both flags are XmlIgnore'd, so after
        /// loading from XML BottleMode is false and ItemsCanStack is true until ConfigureJars runs
        /// again.
        /// </summary>
        public class StackList
        {
            public FilterForItems Filter;

            public List<ItemStack> Stacks;

            [XmlIgnore]
            public bool BottleMode
            {
                get;
                private set;
            }

            [XmlIgnore]
            public bool ItemsCanStack = true;

            public StackList()
            {

            }

            public StackList(FilterForItems filter)
            {
                this.Filter = filter;
                Stacks = new List<ItemStack>();
            }

            public ItemStack GetEmptyJar()
            {
                foreach (ItemStack stack in this.Stacks)
                {
                    if (!stack.BottleContent.HasValue || stack.BottleContent == BottleContent.EMPTY)
                    {
                        return stack;
                    }
                }
                return null;
            }

            /// <summary>
            /// Compares by reference, so it finds this exact stack object; returns null when it is
            /// absent.
            /// </summary>
            public int? GetIndex(ItemStack stack)
            {
                for (int i = 0; i < this.Stacks.Count; i++)
                {
                    if (stack == this.Stacks[i])
                        return i;
                }
                return null;
            }

            /// <summary>
            /// Turns the page into a jar page. Stacks stop merging, the list is padded to 16
            /// non-stacking stacks, and each empty stack gets one rating-1 Water item. Padding only
            /// adds, so a page that already has more stacks keeps them all.
            /// </summary>
            public void ConfigureJars()
            {
                BottleMode = true;

                ItemsCanStack = false;

                while (Stacks.Count < NewUniqueStockCount)
                {
                    Stacks.Add(new ItemStack(false));
                }

                foreach (ItemStack stack in Stacks)
                {
                    if (stack.TotalCount == 0)
                    {
                        stack.UniqueID = (int)ItemLookup.Water;
                        stack.Add(1);
                    }
                }
            }
        }

        /// <summary>
        /// Builds new pickup objects, one per counted item, without emptying the stacks. A stack
        /// with Count [2,0,1,0,0] yields two rating-1 pickups and one rating-3 pickup.
        /// </summary>
        internal List<PickupableObject> GetPileOfPickups(FilterForItems filter)
        {
            List<PickupableObject> returnThis = new List<PickupableObject>();

            foreach (KeyValuePair<string, StackList> iter in stacks)
            {
                foreach (ItemStack stack in iter.Value.Stacks)
                {
                    if (stack.TotalCount == 0)
                        continue;

                    if (!Component_Inventory.MatchesFilter(stack.UniqueID, filter))
                        continue;

                    for (int rating = 0; rating < 5; rating++)
                    {
                        for (int ratingCount = 0; ratingCount < stack.Count[rating]; ratingCount++)
                        {
                            returnThis.Add(LootManager.GetNewPickupableBasedOnID(stack.UniqueID, rating + 1));
                        }
                    }
                }
            }

            return returnThis;
        }

        /// <summary>
        /// Sums the cost of every non-empty stack on every page, as priced by
        /// ItemStack.GetTotalCost.
        /// </summary>
        internal int GetTotalCost()
        {
            int total = 0;
            foreach (KeyValuePair<string, StackList> iter in stacks)
            {
                foreach (ItemStack stack in iter.Value.Stacks)
                {
                    if (stack.TotalCount > 0)
                        total += stack.GetTotalCost();
                }
            }


            return total;
        }

        /// <summary>
        /// Counts for one item ID, where Count[i] is how many items have star rating i+1, capped at
        /// 100 in total. UniqueID is reset to 0 when the last item is removed.
        /// </summary>
        public class ItemStack
        {
            public const int NewStackCount = 100;

            public int TotalCount
            {
                get
                {
                    int total = 0;
                    foreach (int number in this.Count)
                    {
                        total += number;
                    }
                    return total;
                }
            }

            /// <summary>
            /// Set only by the constructor that takes it; the parameterless constructor, which
            /// XmlSerializer uses, leaves it false.
            /// </summary>
            readonly bool itemsCanStack;

            public int UniqueID;

            public int[] Count = new int[5];

            /// <summary>
            /// Null for ordinary stacks; jar stacks set it via SetBottleContent. Removing an item
            /// from a stack that has it resets it to EMPTY with rating 1.
            /// </summary>
            public BottleContent? BottleContent;
            public int BottleContentRating;

            public ItemStack()
            {

            }

            public ItemStack(bool itemsCanStack)
            {
                this.itemsCanStack = itemsCanStack;
            }

            public void SetBottleContent(BottleContent content, int rating)
            {
                this.BottleContent = content;
                this.BottleContentRating = rating;
            }

            /// <summary>
            /// Maps the stored content to an item through ItemContainer.BottleContentToItemLookup;
            /// returns null when the content is unset or has no mapping.
            /// </summary>
            public ItemLookup? GetBottleContent()
            {
                if (BottleContent.HasValue && ItemContainer.BottleContentToItemLookup.ContainsKey(BottleContent.Value))
                {
                    return ItemContainer.BottleContentToItemLookup[BottleContent.Value];
                }
                return null;
            }

            /// <summary>
            /// Fails once the stack holds 100 items in total, or for ratings below 1; rating 2
            /// increments Count[1].
            /// </summary>
            public bool Add(int starRating)
            {
                if (TotalCount >= NewStackCount || starRating < 1)
                    return false;

                Count[starRating - 1]++;
                return true;
            }

            /// <summary>
            /// Takes from the lowest rating present, so Count [0,3,1,0,0] becomes [0,2,1,0,0].
            /// </summary>
            public bool RemoveLowestRatingItem()
            {
                for (int i = 0; i < 5; i++)
                {
                    if (Count[i] > 0)
                    {
                        Count[i]--;

                        if (TotalCount == 0)
                            UniqueID = 0;

                        if (BottleContent.HasValue)
                        {
                            SetBottleContent(TopDownEditor.BottleContent.EMPTY, 1);
                        }
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// starRating must be 1 to 5 because it indexes Count directly.
            /// </summary>
            public bool Remove(int starRating)
            {
                if (Count[starRating - 1] > 0)
                {
                    Count[starRating - 1]--;

                    if (TotalCount == 0)
                        UniqueID = 0;

                    if (BottleContent.HasValue)
                    {
                        SetBottleContent(TopDownEditor.BottleContent.EMPTY, 1);
                    }
                    return true;
                }

                return false;
            }

            internal int GetHighestRating()
            {
                for (int i = 4; i >= 0; i--)
                {
                    if (Count[i] > 0)
                    {
                        return i + 1;
                    }
                }

                return 0;
            }

            /// <summary>
            /// Multiplies each rating's count by the item's order cost for that rating and sums the
            /// results. With two rating-1 items at cost 5 and one rating-3 item at cost 12, the
            /// total is 2*5 + 1*12 = 22.
            /// </summary>
            internal int GetTotalCost()
            {
                int total = 0;
                for (int i = 0; i < 5; i++)
                {
                    total += LootManager.FullItemLookup[UniqueID].GetOrderCostBasedOnRating(i + 1) * Count[i];
                }

                return total;
            }
        }

        /// <summary>
        /// Empties each page's stack list but keeps the pages with their filters and flags.
        /// </summary>
        internal void Clear()
        {
            foreach (KeyValuePair<string, StackList> iter in stacks)
            {
                iter.Value.Stacks.Clear();
            }
        }
    }
}
