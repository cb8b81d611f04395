/*
 * Shows a scrolling grid of item tiles on top of UIGridBase. The items come from the player's
 * inventory, from supplied larder stacks or from a plain object list. Tiles are built into
 * Contents, and a second set of proverb tiles goes into ContentsProverbs. SetFilteredList picks
 * the tiles that pass the master, category, trait, specific-id and star filters, lays them out row
 * by row and parents only those tiles to the grid. UpdateQuantities then recomputes each tile's
 * count from inventory, extra larders or the supplied stacks, minus pending removals. A click on
 * the hovered tile either opens a shared star-rating ring or runs the caller's action. Update
 * limits the cursor at the edges and plays the hint and flash shakes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI
{
    internal class UI_ObjectGrid : UIGridBase
    {
        /// <summary>
        /// This root is shared by every grid. Clicked creates it on the first ring-opening click
        /// and re-adds it after that, and it casts children[0] to ItemRing. UpdateQuantities pushes
        /// adjusted counts to that ring whenever the root exists, whichever grid opened it.
        /// </summary>
        public static UIRoot ItemRingRoot;
        public static UIRoot GamepadEquipRoot;

        /// <summary>
        /// Set by SetInventoryFilter. UpdateQuantities copies it to DrawStars on tiles whose count
        /// is non-zero.
        /// </summary>
        private bool showStarRatings;

        /// <summary>
        /// A static scratch list shared by all grids. AddOtherContents fills it with book tiles,
        /// and later with proverb tiles, sorts it by name and clears it after each batch. It must
        /// therefore be empty whenever that method starts.
        /// </summary>
        private static List<UIPickupableObject> TempList = new List<UIPickupableObject>(256);
        /// <summary>
        /// All (0) means no rating limit. Any other value is cast to int and used directly as a
        /// star rating by UpdateQuantities and SetFilteredList.
        /// </summary>
        public StarFilters StarFilter { get; private set; } = StarFilters.All;

        /// <summary>
        /// A tile passes this check if it matches any entry. The setters in this class keep exactly
        /// one entry.
        /// </summary>
        public List<FilterForItems> InventoryFilter { get; private set; }

        /// <summary>
        /// Checked alongside InventoryFilter, and a tile must match both. ClearInventoryFilter does
        /// not reset it, so it keeps limiting the grid.
        /// </summary>
        public FilterForItems MasterFilter { get; private set; }
        /// <summary>
        /// For filtering based on item traits
        /// </summary>
        public List<ItemTrait> TraitFilter { get; private set; }

        /// <summary>
        /// Stays null, which means no limit, until SetSpecificItemsFilter runs. After that only the
        /// listed ids are shown, and book tiles never pass.
        /// </summary>
        public List<int> SpecificItemsFilter { get; private set; }
        /// <summary>
        /// Needs to be true if we want to keep order for adding to hotbar
        /// </summary>
        public bool CanAssignHotbar { get; set; } = false;

        /// <summary>
        /// Maps a unique id to a slot color. A key that resolves to a bottle content also colors
        /// containers holding that content. HintGreen entries additionally make the tile shake
        /// every 120 frames in Update.
        /// </summary>
        private Dictionary<int, Colors> colorOverrides;
        /// <summary>
        /// Maps a unique id to the exact Root.Frames value on which the tile should shake once.
        /// </summary>
        private Dictionary<int, int> flashItems;

        public Inventory.UIInventory Inventory { get; set; }
        /// <summary>
        /// Records whether the last SetFilteredList call showed the proverb set instead of
        /// Contents.
        /// </summary>
        public bool FilteredProverbs { get; private set; }
        public List<UIPickupableObject> Contents { get; private set; }
        public List<UIPickupableObject> ContentsProverbs { get; private set; }
        public List<UIPickupableObject> FilteredContents { get; private set; }

        /// <summary>
        /// The filtered tile at the current grid coordinate, or null when the coordinate lies past
        /// the last filtered tile.
        /// </summary>
        public UIPickupableObject Hovered { get; private set; }

        /// <summary>
        /// Larders whose stacks GetInventoryCountIncAdditionalStock adds to the player's own
        /// counts.
        /// </summary>
        private List<NewLarder> additionalStockToInclude;

        /// <summary>
        /// Raised with LastMouseDown's object when the background pressable starts a drag. It does
        /// nothing if no tile was under the cursor at press time.
        /// </summary>
        public Action<PickupableObject> BeginDrag;
        public UIPickupableObject LastMouseDown { get; private set; }

        /// <summary>
        /// The base grid navigates over the filtered tiles only, so cursor bounds follow the
        /// current filter.
        /// </summary>
        protected override int ItemCount => FilteredContents.Count;

        public UILabel TitleLabel { get; private set; }
        /// <summary>
        /// When true, a left click skips the star ring and calls itemAction directly.
        /// SetSpecificItemsFilter sets it whenever it applies a star filter other than All.
        /// </summary>
        public bool neverOpenRing { get; set; }
        /// <summary>The cursor may leave the grid past its top row.</summary>
        public bool AllowScrollingOffTop { get; set; }
        /// <summary>The cursor may leave the grid past its last row.</summary>
        public bool AllowScrollingOffBottom { get; set; }
        /// <summary>The cursor cannot leave the grid in any direction.</summary>
        public bool RestrictAccess { get; set; }
        /// <summary>
        /// When true, AddOtherContents adds each empty fake container only once, and
        /// UpdateQuantities gives it the total count. Such containers may also open the star ring
        /// on click.
        /// </summary>
        private bool onlyEmptyContainers_ThisWillStackThem;
        /// <summary>
        /// The screen position of the slot just after the last filtered tile. SetFilteredList
        /// recomputes it, and GetUIPickupableObjectPosition returns it when an id is not shown.
        /// </summary>
        private Point locationWhereNextItemWouldBe;

        /// <summary>
        /// Builds a visible nine-slice frame, an invisible inner slice and the grid inside that.
        /// Example with itemsWide 5, itemsHigh 4 and no title: the frame is 232 by 192 and raised
        /// by 40, and the inner slice sits at (16,16) with size 180 by 160.
        /// </summary>
        public static UI_ObjectGrid CreateInNineSlice(UIElementBase parent, int itemsWide, int itemsHigh,
            UIPickupableObject.ClickAction itemAction, Point offset, UIElementBase.Aligns align,
            List<PickupableObject> contents, bool willScroll = true, UINineSlice.Types sliceType = UINineSlice.Types.Inventory,
            UIPickupableObject.ClickAction itemActionRight = null, string title = null, bool onlyEmptyContainers_ThisWillStackThem = false)
        {
            // A title adds 16 to the frame height, to the inner slice top and to the inner slice
            // height.
            int extraHeight = title == null ? 0 : 32 / 2;
            UIElementBase el = new UINineSlice(parent, sliceType,
                new Rectangle(offset.X, offset.Y - itemsHigh * 10, 32 + itemsWide * 40, 32 + itemsHigh * 40 + extraHeight),
                UINineSliceBase.Modes.Stretch)
                .Align(align);

            UINineSlice slice = new UINineSlice(el, UINineSlice.Types.Invisible, new Rectangle(32 / 2, 32 / 2 + extraHeight, itemsWide * 40 - 20, itemsHigh * 40 + extraHeight));

            // The grid is nudged 4 left when scrolling. Right-click support is switched on only
            // when a right action is given.
            var g = new UI_ObjectGrid(slice, new Point(willScroll ? -32 / 8 : 0, 0),
                new Point(itemsWide, itemsHigh), itemActionRight == null ? UIPickupableObject.Features.Pressable : UIPickupableObject.Features.LeftAndRightPressable,
                itemAction, contents, onlyEmptyContainers_ThisWillStackThem: onlyEmptyContainers_ThisWillStackThem, 
                itemActionRight: itemActionRight);
            // Moves the scroll bar that Init placed at x 14 in the parent a further 32 to the
            // left.
            g.scrollBar.Offset.X -= 32;

            if (title != null)
            {
                // The title bar is attached to the outer frame, not the grid. Its label is exposed
                // as TitleLabel so callers can change the text later.
                ThreeSlice diaryPinned = new ThreeSlice(el, "UI/ThreeSlice", "diary_pinned",
                                new Point(0, 16), el.Offset.Width - 32, title, -2, false, false, TextStyleEnum.SMALL_GIBSON_GRAY, true, true
                                , textSolidBackground: new Color(64, 30, 57)).Align(UIElementBase.Aligns.TOP_CENTER) as ThreeSlice;
                g.TitleLabel = diaryPinned.Label;
            }

            return g;
        }
        /// <summary>
        /// Filter-based variant: the grid fills itself from the player's inventory through the
        /// filter constructor and is aligned top-left inside the inner slice.
        /// </summary>
        public static UI_ObjectGrid CreateInNineSlice(UIElementBase parent, int itemsWide, int itemsHigh,
            UIPickupableObject.ClickAction itemAction, Point offset, UIElementBase.Aligns align,
            FilterForItems filter, bool willScroll = true, UINineSlice.Types sliceType = UINineSlice.Types.Inventory,
            UIPickupableObject.ClickAction itemActionRight = null, string title = null, bool onlyEmptyContainers_ThisWillStackThem = false,
            bool includeLiquids = true)
        {
            int extraHeight = title == null ? 0 : 32 / 2;
            UIElementBase el = new UINineSlice(parent, sliceType,
                new Rectangle(offset.X, offset.Y - itemsHigh * 10, 32 + itemsWide * 40, 32 + itemsHigh * 40 + extraHeight),
                UINineSliceBase.Modes.Stretch)
                .Align(align);

            // The value is -20 when scrolling (-16 - 4) and 0 otherwise. With itemsWide 5 the
            // inner slice is 180 wide when scrolling and 200 wide when not.
            int width = willScroll ? -32 / 2 - 32 / 8 : 0;
            UINineSlice slice = new UINineSlice(el, UINineSlice.Types.Invisible, new Rectangle(32 / 2, 32 / 2 + extraHeight,
                itemsWide * 40 + width, itemsHigh * 40 + extraHeight));

            var g = new UI_ObjectGrid(slice, new Point(willScroll ? -32 / 8 : 0, 0),
                new Point(itemsWide, itemsHigh), itemActionRight == null ? UIPickupableObject.Features.Pressable : UIPickupableObject.Features.LeftAndRightPressable,
                itemAction, filter, onlyEmptyContainers_ThisWillStackThem: onlyEmptyContainers_ThisWillStackThem,
                itemActionRight: itemActionRight, includeLiquids: includeLiquids).Align(UIElementBase.Aligns.TOP_LEFT) as UI_ObjectGrid;
            g.scrollBar.Offset.X -= 32;

            if (title != null)
            {
                ThreeSlice diaryPinned = new ThreeSlice(el, "UI/ThreeSlice", "diary_pinned",
                                new Point(0, 16), el.Offset.Width - 32, title, -2, false, false, TextStyleEnum.SMALL_GIBSON_GRAY, true, true
                                , textSolidBackground: new Color(64, 30, 57)).Align(UIElementBase.Aligns.TOP_CENTER) as ThreeSlice;
                g.TitleLabel = diaryPinned.Label;
            }

            return g as UI_ObjectGrid;
        }
        /// <summary>
        /// Wraps each given object in a tile and shows them all under the ANY filter. Quantities
        /// are not recomputed here, and no inventory lookups are made.
        /// </summary>
        public UI_ObjectGrid(UIElementBase parent, Point location, Point size, UIPickupableObject.Features itemFeature,
            UIPickupableObject.ClickAction itemAction, List<PickupableObject> contents, InventoryTempRemovalList removalList = null,
            bool neverOpenRing = false, Themes theme = Themes.Default, UIPickupableObject.ClickAction itemActionRight = null,
            bool onlyEmptyContainers_ThisWillStackThem = false)
            : base(parent, theme, location, size, new Point(UIPickupableObject.PickupSize), new Point(-2, -2))
        {
            this.onlyEmptyContainers_ThisWillStackThem = onlyEmptyContainers_ThisWillStackThem;
            // Init creates Contents and the other lists, so it must run before the loop below adds
            // tiles.
            Init(size, itemFeature, itemAction, itemActionRight, removalList, neverOpenRing);
            foreach (var item in contents)
            {
                Contents.Add(new UIPickupableObject(this, item, false, false));
            }

            MasterFilter = FilterForItems.ANY;
            SetInventoryFilter(FilterForItems.ANY);
        }
        /// <summary>
        /// Covers every tile in Contents, hidden ones included. HideTooltips and
        /// NewCoordinateSelected then only toggle AlwaysVisible on these tooltips.
        /// </summary>
        public void AddTooltipForCurrentItems()
        {
            foreach (var item in Contents)
            {
                item.AddTooltip();
            }
        }
        //For use in shops and larders. Generates stacks for buying/withdrawing from the larder.
        //Unlike other grids, it will sell/withdraw 1 stack at a time, and is not reliant on inventory containing items
        public void SetSpecificContents(List<NewLarder.ItemStack> contents, bool combineStacks = false, bool animateDropIn = false)
        {
            foreach (UIPickupableObject pickup in Contents)
                pickup.Destroy();
            Contents.Clear();

            // The list is reused between calls. No method shown resets it to null, so later
            // UpdateQuantities calls keep counting from these stacks.
            if (specificContents == null)
                specificContents = new List<NewLarder.ItemStack>(contents.Count);
            specificContents.Clear();
            specificContents.AddRange(contents);

            
            foreach (NewLarder.ItemStack stack in contents)
            {
                // Index s covers the five star slots, and slot s holds the count for rating s + 1.
                for(int s = 0; s < 5; s++)
                {
                    if (stack.Count[s] == 0)
                        continue;
                    bool addStack = true;
                    // Matching here uses UniqueID only, so with combineStacks the first non-zero
                    // slot of the first stack for an id makes the one tile and every other slot or
                    // stack for that id is skipped.
                    if (combineStacks)
                    {
                        foreach (UIPickupableObject pickup in Contents)
                        {
                            if (pickup.PickupableObject.UniqueID == stack.UniqueID)
                            {
                                addStack = false;
                                break;
                            }
                        }
                    }
                    
                    if(addStack)
                    {
                        // Each tile gets a new object built from the item template. A stack with
                        // bottle content also gets a container carrying that content and its
                        // rating.
                        PickupableObject obj = new PickupableObject(LootManager.FullItemLookup[stack.UniqueID]);
                        obj.StarRating = s + 1;
                        if (stack.BottleContent != null)
                        {
                            obj.bottle = new SlotMappingBottle(new ItemContainer(obj)
                            {
                                contents = stack.BottleContent.Value,
                                ContentStarRating = stack.BottleContentRating
                            });
                        }
                        Contents.Add(new UIPickupableObject(this, obj, false, false));
                    }
                }
                
            }
            // Reset to ANY so that every new tile is shown.
            MasterFilter = FilterForItems.ANY;
            SetInventoryFilter(FilterForItems.ANY, animateDropIn: animateDropIn);
            // The merged tile's count is the sum of every slot of every stack sharing its id,
            // including the stacks whose own tiles were skipped above. Its rating is the highest
            // slot that holds anything.
            if (combineStacks)
            {
                foreach (UIPickupableObject item in Contents)
                {
                    int newCount = 0;
                    int maxStar = 1;
                    foreach (NewLarder.ItemStack stack in contents)
                    {
                        if (stack.UniqueID == item.PickupableObject.UniqueID)
                        {
                            for (int s = 0; s < 5; s++)
                            {
                                newCount += stack.Count[s];
                                if(stack.Count[s] > 0)
                                    maxStar = Math.Max(maxStar, s + 1);
                            }
                        }
                    }
                    // maxStar starts at 1, and Math.Max keeps the tile's own rating when that
                    // rating is higher.
                    item.PickupableObject.StarRating = Math.Max(item.PickupableObject.StarRating, maxStar);
                    item.PickupableObject.Count = newCount;
                    item.UpdateQuantityLabel();
                    item.ConfigureStarRating();
                }
            } else
            {
                // Without combining, each tile stands for a single stack slot, so no quantity is
                // drawn.
                foreach (UIPickupableObject item in Contents)
                    item.DrawQuantity = UIPickupableObject.NumberModes.None;
            }
        }
        /// <param name="additionalStockToInclude">Larders and Lockboxes to include in display</param>
        /// <param name="initiallyFilterOutEverything">Render with the initial collection invisible</param>
        public UI_ObjectGrid(UIElementBase parent, Point location, Point size, UIPickupableObject.Features itemFeature, UIPickupableObject.ClickAction itemAction, 
            FilterForItems inventoryFilter,
            List<NewLarder> additionalStockToInclude = null, InventoryTempRemovalList removalList = null, bool initiallyFilterOutEverything = false, 
            bool includeLiquids = false,
            UIPickupableObject.ClickAction itemActionRight = null, bool onlyEmptyContainers_ThisWillStackThem = false)
            : base(parent, Themes.Default, location, size, new Point(UIPickupableObject.PickupSize), new Point(-2, -2))
        {
            this.onlyEmptyContainers_ThisWillStackThem = onlyEmptyContainers_ThisWillStackThem;
            Init(size, itemFeature, itemAction, itemActionRight, removalList, false);
            SetContentsFromInventory(inventoryFilter, additionalStockToInclude, includeLiquids);
        }
        /// <summary>
        /// Destroys the current tiles and rebuilds them from the inventory, asking for all
        /// categories. The given filter is applied afterwards as both MasterFilter and
        /// InventoryFilter. Fake containers, insects, books and proverbs are appended, and counts
        /// are recomputed before the tiles are filtered with the drop-in animation.
        /// </summary>
        public void SetContentsFromInventory(FilterForItems inventoryFilter, List<NewLarder> additionalStockToInclude = null, bool includeLiquids = false)
        {
            foreach (UIPickupableObject pickup in Contents)
                pickup.Destroy();
            Contents.Clear();

            this.additionalStockToInclude = additionalStockToInclude;

            var input = GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(FilterForItems.ANY, -1, additionalStockToInclude, includeLiquids);
            foreach (PickupableObject obj in input)
            {
                // Only the first object per UniqueID gets a tile, even if later objects differ in
                // rating. With StarFilter All, UpdateQuantities then gives that tile the highest
                // rating held.
                bool duplicateFound = false;
                foreach (UIPickupableObject pickup in Contents)
                {
                    if (pickup.PickupableObject.UniqueID == obj.UniqueID)
                        duplicateFound = true;
                }
                if (!duplicateFound)
                {
                    int count = GameStatePlayGame.player.Inventory.GetItemIDCount(obj.UniqueID);
                    UIPickupableObject newPickup = new UIPickupableObject(this, new PickupableObject(obj), false, false);
                    Contents.Add(newPickup);
                }
            }

            // AddOtherContents must come before UpdateQuantities so that the appended containers,
            // insects and books also receive counts.
            AddOtherContents();
                UpdateQuantities();

            MasterFilter = inventoryFilter;
            SetInventoryFilter(inventoryFilter, animateDropIn: true);
        }
        /// <summary>
        /// Matches by reference, not by id. Returns null for a tile that is hidden or not in this
        /// grid.
        /// </summary>
        public int? FilteredIndexOf(UIPickupableObject uiPickup)
        {
            for (int i = 0; i < FilteredContents.Count; i++)
            {
                if (FilteredContents[i] == uiPickup)
                    return i;
            }
            return null;
        }
        /// <summary>
        /// Returns false if any tile already has this id, shown or hidden. Otherwise it adds a tile
        /// built from the item template, refilters with the drop-in animation and recounts every
        /// tile (-1 means all).
        /// </summary>
        public bool AddItemIfItDoesntExistInContents(int uniqueId)
        {
            foreach (UIPickupableObject obj in Contents)
            {
                if (obj.PickupableObject.UniqueID == uniqueId)
                    return false;
            }
            var newPickup = new UIPickupableObject(this, new PickupableObject((ItemLookup)uniqueId), false, false);
            Contents.Add(newPickup);
            SetFilteredList(false);
            UpdateQuantities(-1);
            return true;
        }
        /// <summary>
        /// Applies to hidden tiles too. UpdateQuantities rewrites DrawQuantity on each tile it
        /// visits, so this must be called after any recount to keep the cost labels.
        /// </summary>
        public void SetLabelsToCost()
        {
            foreach (var item in Contents)
            {
                item.DrawQuantity = UIPickupableObject.NumberModes.Cost;
                item.UpdateQuantityLabel(true);
            }
        }
        /// <summary>
        /// Appends the non-inventory tiles to Contents: fake containers, insect collection entries
        /// and picked-up books. It also rebuilds ContentsProverbs from LootManager.ItemProverbs.
        /// </summary>
        private void AddOtherContents()
        {
            if (!onlyEmptyContainers_ThisWillStackThem)
            {
                foreach (PickupableObject fakeContainer in GameStatePlayGame.player.Inventory.GetAllFakeContainers())
                {
                    UIPickupableObject newContainer = new UIPickupableObject(this, fakeContainer, false, false);
                    Contents.Add(newContainer);
                }
                // Sorts all of Contents, including the inventory tiles added before, by name. Ties
                // are broken by star rating when setA has no bottle, or by bottle contents
                // otherwise. Insects and books are added after this sort and stay in their own
                // order.
                Contents.Sort((setA, setB) =>
                {
                    if (setA.PickupableObject.Name != setB.PickupableObject.Name)
                        return setA.PickupableObject.Name.CompareTo(setB.PickupableObject.Name);
                    if (setA.PickupableObject.bottle == null)
                        return setA.PickupableObject.StarRating.CompareTo(setB.PickupableObject.StarRating);
                    else return setA.PickupableObject.bottle.contents.CompareTo(setB.PickupableObject.bottle.contents);
                });
            } else
            {
                // Stacking mode adds only empty fake containers, one per UniqueID, and does not
                // sort.
                foreach (PickupableObject fakeContainer in GameStatePlayGame.player.Inventory.GetAllFakeContainers())
                {
                    if(fakeContainer.bottle.contents == BottleContent.EMPTY)
                    {
                        bool duplicateFound = false;
                        for (int i = 0; i < Contents.Count; ++i)
                        {
                            if (Contents[i].PickupableObject.UniqueID == fakeContainer.UniqueID)
                            {
                                duplicateFound = true;
                                break;
                            }
                        }
                        if(!duplicateFound)
                        {
                            UIPickupableObject newContainer = new UIPickupableObject(this, fakeContainer, false, false);
                            // This placeholder count is replaced by UpdateQuantities, which in
                            // stacking mode sums either the specific stacks or the empty
                            // containers in the inventory.
                            fakeContainer.Count = 1;
                            Contents.Add(newContainer);
                        }
                    }
                }
            }
            // Each collected insect becomes a tile whose name and sprite are taken from
            // SimManager.InsectSpriteLookup. The quantity is hidden here, and UpdateQuantities
            // sets the count to 1.
            foreach (int key in GameStatePlayGame.player.InsectCollection)
            {
                InsectObject insectObject = new InsectObject();
                UIPickupableObject newPickup = new UIPickupableObject(this, insectObject, false, false);
                newPickup.DrawQuantity = UIPickupableObject.NumberModes.None;
                insectObject.InsectName = SimManager.InsectSpriteLookup[key].GetName();
                insectObject.spriteIdx = SimManager.InsectSpriteLookup[key].Sprite;
                insectObject.instancePickupType = PickupType.INSECT_FOR_NEWUI_INVENTORY;
                Contents.Add(newPickup);
            }
            // Book indices outside BookManager.Books are skipped. The UniqueID is set to the book
            // index, so it can equal an item id. SetFilteredList's specific-id check and
            // SetSpecificItemsFilter's duplicate check both exclude book tiles for this reason.
            foreach (int index in GameStatePlayGame.saveData.PlayerData.PickedUpBooks)
            {
                if (BookManager.Books.Count > index && index >= 0)
                {
                    BookObject bookObject = new BookObject();
                    UIPickupableObject newPickup = new UIPickupableObject(this, bookObject, false, false);
                    newPickup.DrawQuantity = UIPickupableObject.NumberModes.None;
                    bookObject.BookTitle = BookManager.Books[index].TitleWithoutAuthor;
                    bookObject.spriteIdx = 44281;
                    bookObject.inGameSpriteIdx = 1601;
                    bookObject.UniqueID = index;
                    // An index without an entry in bookTypes, or with an unlisted type, becomes a
                    // lore book.
                    if(index < BookManager.bookTypes.Count)
                    {
                        switch (BookManager.bookTypes[index])
                        {
                            case BookManager.BookType.Useful:
                                bookObject.instancePickupType = PickupType.BOOK_USEFUL_FOR_NEWUI_INVENTORY;
                                break;
                            case BookManager.BookType.Nonsense:
                                bookObject.instancePickupType = PickupType.BOOK_NONSENSE_FOR_NEWUI_INVENTORY;
                                break;
                            case BookManager.BookType.Lore:
                            default:
                                bookObject.instancePickupType = PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY;
                                break;
                        }
                    } else
                    {
                        bookObject.instancePickupType = PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY;
                    }
                    // Books are collected in TempList so they can be name-sorted as one group and
                    // placed after the containers and insects.
                    TempList.Add(newPickup);
                }
            }
            if(TempList.Count > 0)
            {
                foreach (UIPickupableObject pickup in TempList.OrderBy(p => p.PickupableObject.Name))
                {
                    Contents.Add(pickup);
                }
                TempList.Clear();
            }

            // Each proverb entry becomes a blank object that copies the display fields of its item
            // template. The tile is drawn black unless the player holds one of the three proverb
            // items or knows rating info at level 1, 2, 3 or 4.
            foreach(var kv in LootManager.ItemProverbs)
            {
                var item = LootManager.FullItemLookup[kv.Key];
                UIPickupableObject newPickup = new UIPickupableObject(this, new PickupableObject(), false, false);
                newPickup.DrawQuantity = UIPickupableObject.NumberModes.None;
                newPickup.PickupableObject.Name = item.Name;
                newPickup.PickupableObject.UniqueID = item.UniqueID;
                newPickup.PickupableObject.spriteIdx = item.spriteIdx;
                newPickup.PickupableObject.inGameSpriteIdx = item.inGameSpriteIdx;
                newPickup.PickupableObject.instancePickupType = item.instancePickupType;
                // May be null. The ?. with == true treats a missing record as not knowing the
                // rating.
                RatingInfo rating = GameStatePlayGame.saveData.PlayerData.GetItemRatingInfo(newPickup.PickupableObject.UniqueID);

                bool playerUnderstands = false;
                if (GameStatePlayGame.player.Inventory.ContainsItemOfID(kv.Value.LocationProverb1) ||
                   GameStatePlayGame.player.Inventory.ContainsItemOfID(kv.Value.LocationProverb2) ||
                   GameStatePlayGame.player.Inventory.ContainsItemOfID(kv.Value.UseProverb) ||
                   rating?.KnowsRatingInfo(1) == true ||
                   rating?.KnowsRatingInfo(2) == true ||
                   rating?.KnowsRatingInfo(3) == true ||
                   rating?.KnowsRatingInfo(4) == true)
                    playerUnderstands = true;

                if (!playerUnderstands)
                    newPickup.Color = Color.Black;
                TempList.Add(newPickup);
            }
            // Replaced with a new list on each call. SetFilteredList shows this list only when it
            // is called with proverbs set to true.
            ContentsProverbs = new List<UIPickupableObject>(LootManager.ItemProverbs.Count);
            if (TempList.Count > 0)
            {
                foreach (UIPickupableObject pickup in TempList.OrderBy(p => p.PickupableObject.Name))
                {
                    ContentsProverbs.Add(pickup);
                }
                TempList.Clear();
            }
        }
        /// <summary>
        /// Allocates the tile and filter lists and stores the click actions and removal list. It
        /// adds an invisible background the size of the grid that carries the pressables, so clicks
        /// land on the grid rather than on tiles and are resolved through Hovered. Finally it
        /// widens the grid and creates its scroll bar.
        /// </summary>
        private void Init(Point size, UIPickupableObject.Features itemFeature, UIPickupableObject.ClickAction itemAction, 
            UIPickupableObject.ClickAction itemActionRight, InventoryTempRemovalList removalList, bool neverOpenRing)
        {
            Contents = new List<UIPickupableObject>(16);
            FilteredContents = new List<UIPickupableObject>(16);
            TraitFilter = new List<ItemTrait>();
            InventoryFilter = new List<FilterForItems>();
            tempRemovals = new List<KeyValuePair<int, int>>();
            this.neverOpenRing = neverOpenRing;
            showStarRatings = true;
            this.itemFeature = itemFeature;
            this.itemAction = itemAction;
            this.itemActionRight = itemActionRight;
            this.removalList = removalList;
            // Grid background
            UIElementBase empty = new UIEmpty(this, new Rectangle(0, 0, size.X * ItemSize.X, size.Y * ItemSize.Y))
            {
                IgnoreParentChildOffset = true
            };
            // Both pressable modes get a left pressable. Only LeftAndRightPressable gets a right
            // one, so RightPressable can be null and is read with ?. elsewhere.
            if (itemFeature == UIPickupableObject.Features.Pressable || itemFeature == UIPickupableObject.Features.LeftAndRightPressable)
            {
                Pressable = empty.AddFeature(new UIFeature_Pressable(empty, UIManagerBase.Actions.LeftClick)) as UIFeature_Pressable;
                Pressable.Clicked += delegate
                {
                    Clicked(false);
                };
                Pressable.StateChanged += StateChanged;
                // A drag is reported with the tile recorded at press time, not with the current
                // Hovered.
                Pressable.BeginDrag += delegate ()
                {
                    if (LastMouseDown != null)
                    {
                        BeginDrag?.Invoke(LastMouseDown.PickupableObject);
                    }
                };
            }
            if (itemFeature == UIPickupableObject.Features.LeftAndRightPressable)
            {
                RightPressable = empty.AddFeature(new UIFeature_Pressable(empty, UIManagerBase.Actions.RightClick, mouseClick: UIFeature_Pressable.MouseClicks.Right)) as UIFeature_Pressable;
                RightPressable.Clicked += delegate
                {
                    Clicked(true);
                };
                RightPressable.StateChanged += StateChanged;
            }
            // The width grows before the scroll bar is built. The scroll bar takes its height from
            // Offset and scrolls one item height per step.
            Offset.Width += 32;
            scrollBar = new ScrollBar(Parent, new Point(14, 0), Offset.Height, this, ItemSize.Y, ScrollBar.Styles.Inventory);
        }
        /// <summary>
        /// Does nothing with no hovered tile or a grayscale tile. A right click only runs
        /// itemActionRight and shakes the tile if it returns false. A left click opens the star
        /// ring for a rated item when the ring is allowed, the item is not a container (unless
        /// containers are stacked) and there is no star filter. Otherwise it runs itemAction, where
        /// a null action counts as success.
        /// </summary>
        private void Clicked(bool rightClick)
        {
            if (Hovered == null)
                return;
            if (Hovered.Grayscale)
                return; // Grayscaled items can't be selected
            if (rightClick)
            {
                if (itemActionRight != null && !itemActionRight(Hovered, false))
                    Hovered?.Shake();
                return;
            }
            if (!neverOpenRing && Hovered.PickupableObject.HasStarRating() &&
                (Hovered.PickupableObject.typeOfPickup != PickupType.CONTAINER || onlyEmptyContainers_ThisWillStackThem) &&
                 StarFilter == StarFilters.All)
            {
                // The first ring-opening click creates the shared root with ItemRing as its first
                // child. Later clicks re-add the same root, so one ring instance serves every
                // grid.
                if (ItemRingRoot == null)
                {
                    ItemRingRoot = UIManager.Instance.AddNewRoot(false, false, true, UIRoot.SoundSets.None);
                    ItemRingRoot.SetCloseAnimation(UIElementBase.AnimationTypes.None);
                    ItemRingRoot.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
                    ItemRingRoot.CloseOnCancel = UIRoot.CloseStyles.Close;
                    ItemRing ring = new ItemRing(ItemRingRoot);
                }
                else
                    UIManager.Instance.AddRoot(ItemRingRoot, false);
                (ItemRingRoot.children[0] as ItemRing).Open(this, Hovered, itemAction, itemActionRight, tempRemovals, removalList, specificContents);
            }
            else
            {
                if (itemAction == null || itemAction(Hovered, false))
                {
                    // Success
                }
                else
                {
                    Hovered?.Shake();
                }
            }
        }
        /// <summary>
        /// Only acts if a controller was used last. It checks the X, Y and B mappings in that order
        /// and puts the item's mapping into HOTBAR_1, 2 or 3 for the first one that is empty or
        /// holds a mapping of the same type. If none fits, HOTBAR_1 is overwritten. A null mapping
        /// makes the type comparisons false.
        /// </summary>
        public void GamepadEquip(PickupableObject obj)
        {
            if (!BaseGame.LastUsedController)
                return;
            SlotMappingBase mapX = GameStatePlayGame.player.buttonSlots.X_Mapping?.slotMapping;
            SlotMappingBase mapY = GameStatePlayGame.player.buttonSlots.Y_Mapping?.slotMapping;
            SlotMappingBase mapB = GameStatePlayGame.player.buttonSlots.B_Mapping?.slotMapping;
            SlotMappingBase map = GameStatePlayGame.player.buttonSlots.GetOrCreateMapping(obj);
            if (mapX == null || GameStatePlayGame.player.buttonSlots.X_Mapping.slotMapping.GetType() == map?.GetType())
                GameStatePlayGame.player.buttonSlots.SetNewMapping(MappingLookup.HOTBAR_1, map);
            else if (mapY == null || GameStatePlayGame.player.buttonSlots.Y_Mapping.slotMapping.GetType() == map?.GetType())
                GameStatePlayGame.player.buttonSlots.SetNewMapping(MappingLookup.HOTBAR_2, map);
            else if (mapB == null || GameStatePlayGame.player.buttonSlots.B_Mapping.slotMapping.GetType() == map?.GetType())
                GameStatePlayGame.player.buttonSlots.SetNewMapping(MappingLookup.HOTBAR_3, map);
            else GameStatePlayGame.player.buttonSlots.SetNewMapping(MappingLookup.HOTBAR_1, map);
        }
        /// <summary>
        /// Shared by both pressables. A press on either one records LastMouseDown and plays the
        /// down effect. Any other state shrinks the stars, and the button-up sound plays only when
        /// the left pressable's previous state was Pressed.
        /// </summary>
        private void StateChanged()
        {
            if (Pressable.State == UIFeature_Pressable.States.Pressed || RightPressable?.State == UIFeature_Pressable.States.Pressed)
            {
                LastMouseDown = Hovered;
                Hovered?.DownClick();
                SoundManager.Play("UI-ButtonDown");
            }
            else
            {
                Hovered?.MinimizeStars();
                if (Pressable.PreviousState == UIFeature_Pressable.States.Pressed)
                    SoundManager.Play("UI-ButtonUp");
            }
        }
        /// <summary>
        /// Adds random sample items until 32 tiles exist. Items without a star rating are
        /// discarded, so the loop finishes only if LootManager.EAItems has rated items. Counts
        /// range from 1 to 10 and ratings from 1 to 5. The tiles are shown without the drop-in
        /// animation.
        /// </summary>
        public void AddSampleItems()
        {
            while (Contents.Count < 32)
            {
                PickupableObject obj = new PickupableObject(LootManager.EAItems[BaseGame.randgenerator.Next(LootManager.EAItems.Count)]);
                obj.Count = 1 + BaseGame.randgenerator.Next(10);
                if (obj.HasStarRating())
                {
                    obj.StarRating = 1 + BaseGame.randgenerator.Next(5);

                    UIPickupableObject newPickup = new UIPickupableObject(this, obj, false, false);
                    Contents.Add(newPickup);
                }
            }
            SetFilteredList(true);
        }
        /// <summary>
        /// Resets only the category filter to ANY. MasterFilter and the trait, id and star filters
        /// still apply.
        /// </summary>
        internal void ClearInventoryFilter()
        {
            InventoryFilter.Clear();
            InventoryFilter.Add(FilterForItems.ANY);
            SetFilteredList(false);
        }
        /// <summary>
        /// Converts a filtered index to grid coordinates; for example, index 7 in a grid 5 wide
        /// gives (2,1). The scroll puts that row at the bottom of the view. The loop does not stop,
        /// so the last matching tile wins.
        /// </summary>
        internal void SelectObject(PickupableObject obj)
        {
            for (int i = 0; i < FilteredContents.Count; i++)
            {
                if (FilteredContents[i].PickupableObject.UniqueID == obj.UniqueID)
                {
                    SetCoordinate(new Point(i % GridSize.X, i / GridSize.X));
                    SetScroll((new Point(0, Coordinate.Y - GridSize.Y + 1) * ItemSize).ToVector2());
                    Root.SelectElement(this);
                }
            }
        }
        /// <summary>
        /// Replaces the category filter with a single entry and refilters, using either Contents or
        /// the proverb set. Afterwards it sets DrawStars on every Contents tile, which overrides
        /// the zero-count rule that UpdateQuantities applied.
        /// </summary>
        internal void SetInventoryFilter(FilterForItems inventoryFilter, bool showStarRatings = true, bool forProverbs = false, bool animateDropIn = true)
        {
            InventoryFilter.Clear();
            InventoryFilter.Add(inventoryFilter);
            SetFilteredList(false, forProverbs, animateDropIn: animateDropIn);
            this.showStarRatings = showStarRatings;
            foreach (UIPickupableObject pickup in Contents)
                pickup.DrawStars = showStarRatings;
        }
        private bool HasInventoryFilter(FilterForItems inventoryFilter)
        {
            foreach (FilterForItems filter in InventoryFilter)
            {
                if (inventoryFilter == filter)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the traits given. An empty list turns the trait filter off.
        /// </summary>
        internal void SetTraitFilter(List<ItemTrait> traits)
        {
            TraitFilter.Clear();
            foreach (ItemTrait filter in traits)
                TraitFilter.Add(filter);
            SetFilteredList(false);
        }
        /// <summary>
        /// Each call adds one (id, rating) entry, and duplicates are allowed. All tiles are then
        /// recounted so the removal shows right away.
        /// </summary>
        public void AddTempRemoval(int itemId, int starRating)
        {
            this.tempRemovals.Add(new KeyValuePair<int, int>(itemId, starRating));
            UpdateQuantities();
        }
        /// <summary>
        /// Removes only the first equal entry, so an entry added twice needs two calls to remove.
        /// </summary>
        public void RemoveTempRemoval(int itemId, int starRating)
        {
            this.tempRemovals.Remove(new KeyValuePair<int, int>(itemId, starRating));
            UpdateQuantities();
        }
        /// <summary>
        /// Counts pending removals from two sources: removalList objects and tempRemovals entries
        /// with this id. A null starRating matches any rating. Bottle content is compared only when
        /// both the object and the argument have one, and tempRemovals ignore bottles. Example:
        /// removalList holds id 5 at ratings 2 and 3, and tempRemovals holds (5,3). Rating 3 gives
        /// 2, and a null rating gives 3.
        /// </summary>
        public int CountTempRemovals(int itemId, int? starRating, BottleContent? bottleContent)
        {
            int sum = 0;
            if (removalList != null)
            {
                foreach (PickupableObject p in removalList.PickupableObjects())
                {
                    if(p.UniqueID == itemId)
                    {
                        if(!starRating.HasValue || p.StarRating == starRating.Value)
                        {
                            if (p.bottle == null || !bottleContent.HasValue)
                                sum++;
                            else if (p.bottle.contents == bottleContent.Value) sum++;
                        }
                    }
                }
            }
            foreach (KeyValuePair<int, int> pair in tempRemovals)
            {
                if (pair.Key == itemId)
                {
                    if (!starRating.HasValue || pair.Value == starRating.Value)
                        sum++;
                }
            }
            return sum;
        }
        /// <summary>
        /// Recomputes the count, number mode and star visibility of every tile, or only tiles with
        /// specificItem when one is given. It then refreshes the shared ring and empties the
        /// container scratch list.
        /// </summary>
        public void UpdateQuantities(int specificItem = -1)
        {
            foreach (UIPickupableObject pickup in Contents)
            {
                if (specificItem == -1 || pickup.PickupableObject.UniqueID == specificItem)
                {
                    switch (pickup.PickupableObject.instancePickupType)
                    {
                        case PickupType.CONTAINER:
                            int containerItemCount;
                            // In stacking mode an empty container shows the total from the
                            // specific stacks, or from the inventory's empty containers when there
                            // are no stacks.
                            if (onlyEmptyContainers_ThisWillStackThem)
                            {
                                containerItemCount = 0;
                                if (specificContents != null)
                                {
                                    foreach (var item in specificContents)
                                    {
                                        if (item.UniqueID == pickup.PickupableObject.UniqueID && (pickup.PickupableObject.bottle == null || pickup.PickupableObject.bottle.contents == BottleContent.EMPTY))
                                            containerItemCount += item.TotalCount;
                                    }
                                }
                                else
                                {
                                    containerItemCount += GameStatePlayGame.player.Inventory.GetEmptyContainerCount(pickup.PickupableObject.UniqueID, null);
                                }
                                pickup.PickupableObject.Count = containerItemCount;
                            } else
                            {
                                // Without stacking, each container tile stands for one physical
                                // container and shows 1 or 0. Tiles already processed in this pass
                                // that have the same id, rating and contents count as taken.
                                // Example: with 2 water jars and three matching tiles, the results
                                // are 2-0 gives 1, 2-1 gives 1, and 2-2 gives 0.
                                if(containersAlreadyTempRemoved == null)
                                    containersAlreadyTempRemoved = new List<PickupableObject>();
                                containerItemCount = GameStatePlayGame.player.Inventory.GetContainerCount(pickup.PickupableObject.UniqueID, pickup.PickupableObject.bottle.contents);
                                int adjusted = CountTempRemovals(pickup.PickupableObject.UniqueID, null, pickup.PickupableObject.bottle?.contents);
                                foreach (PickupableObject removed in containersAlreadyTempRemoved)
                                {
                                    if (removed.IdAndStarRatingEqual(pickup.PickupableObject) && removed.bottle.contents == pickup.PickupableObject.bottle.contents)
                                        adjusted++;
                                }
                                pickup.PickupableObject.Count = (containerItemCount - adjusted) > 0 ? 1 : 0;
                                containersAlreadyTempRemoved.Add(pickup.PickupableObject);
                            }
                            break;
                        case PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY:
                        case PickupType.BOOK_USEFUL_FOR_NEWUI_INVENTORY:
                        case PickupType.BOOK_NONSENSE_FOR_NEWUI_INVENTORY:
                        case PickupType.INSECT_FOR_NEWUI_INVENTORY:
                            pickup.PickupableObject.Count = 1;
                            break;
                        default:
                            int itemCount;
                            // With supplied stacks the count is the total over every rating for
                            // that id. With no star filter it is the inventory plus larder count,
                            // and the rating becomes the highest held. With a star filter only
                            // that rating is counted and the tile's rating is forced to it.
                            if(specificContents != null)
                            {
                                itemCount = 0;
                                foreach (var item in specificContents)
                                {
                                    if (item.UniqueID == pickup.PickupableObject.UniqueID)
                                        itemCount += item.TotalCount;
                                }
                            } else if (StarFilter == StarFilters.All)
                            {
                                itemCount = GetInventoryCountIncAdditionalStock(pickup.PickupableObject.UniqueID);
                                pickup.PickupableObject.StarRating = GameStatePlayGame.player.Inventory.GetHighestRatingOfItem(pickup.PickupableObject.UniqueID);
                            } else
                            {
                                itemCount = GetInventoryCountIncAdditionalStock(pickup.PickupableObject.UniqueID, (int)StarFilter);
                                pickup.PickupableObject.StarRating = (int)StarFilter;
                            }
                            // Null for items without a bottle, which makes CountTempRemovals skip
                            // the content check.
                            BottleContent? key = pickup.PickupableObject.bottle?.contents;
                            // Displayed count is stock minus pending removals (removalList entries
                            // plus tempRemovals), counted at the same star ratings as the stock. It
                            // can reach zero, which hides the stars below.
                            pickup.PickupableObject.Count = itemCount - CountTempRemovals(pickup.PickupableObject.UniqueID,
                                specificContents == null && StarFilter != StarFilters.All ? (int?)StarFilter : null, key);
                            break;
                    }

                    switch (pickup.PickupableObject.instancePickupType)
                    {
                        case PickupType.CONTAINER:
                            // In stacking mode a container uses number mode 1, otherwise mode 0.
                            pickup.DrawQuantity = (UIPickupableObject.NumberModes)(onlyEmptyContainers_ThisWillStackThem ? 1 : 0);
                            break;
                        case PickupType.WEAPON:
                        case PickupType.KEY_ITEM:
                        case PickupType.FW_ARCANE:
                        case PickupType.INSECT_FOR_NEWUI_INVENTORY:
                            pickup.DrawQuantity = UIPickupableObject.NumberModes.None;
                            break;
                        default:
                            // Mode 0 is used when the item hides its quantity, otherwise mode 1.
                            pickup.DrawQuantity = (UIPickupableObject.NumberModes)(pickup.PickupableObject.HideQuantity() ? 0 : 1);
                            break;
                    }

                    if (pickup.PickupableObject.Count == 0)
                        pickup.DrawStars = false;
                    else pickup.DrawStars = showStarRatings;
                }
            }
            // Runs whenever the shared root exists, even if the ring is closed or was opened from
            // another grid.
            if (ItemRingRoot != null)
                (ItemRingRoot.children[0] as ItemRing).UpdateAdjustedQuantities(tempRemovals, removalList);
            // Emptied after each pass so the next pass starts counting containers from zero.
            containersAlreadyTempRemoved?.Clear();
        }
        /// <summary>
        /// Adds every larder stack with this id to the player's own count. With a rating, only slot
        /// rating - 1 of each stack is read, so the rating must be between 1 and 5. Example: 3 held
        /// at rating 2 and a stack [0,4,0,0,1] give 7 for rating 2, or the inventory total plus 5
        /// for no rating.
        /// </summary>
        internal int GetInventoryCountIncAdditionalStock(int uniqueId, int? starRating = null)
        {
            int count = 0;
            if (starRating != null)
                count = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(uniqueId, starRating.Value);
            else count = GameStatePlayGame.player.Inventory.GetItemIDCount(uniqueId);
            if (additionalStockToInclude != null)
            {
                foreach (NewLarder larder in additionalStockToInclude)
                {
                    foreach (KeyValuePair<string, NewLarder.StackList> keyValuePair in larder.stacks)
                    {
                        foreach (NewLarder.ItemStack stack in keyValuePair.Value.Stacks)
                        {
                            if (stack.UniqueID == uniqueId)
                            {
                                if (starRating != null)
                                    count += stack.Count[starRating.Value - 1];
                                else count += stack.TotalCount;
                            }
                        }
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Replaces the id list, sets the star filter and turns the ring off while filtering by
        /// rating. If asked, it also adds template tiles for ids that have no non-book tile yet. It
        /// then refilters without the zero-stock star check for those added tiles and recounts.
        /// </summary>
        internal void SetSpecificItemsFilter(List<int> items, bool addItemsNotInPlayerInventory = false, StarFilters stars = StarFilters.All)
        {
            if (SpecificItemsFilter == null)
                SpecificItemsFilter = new List<int>();
            else SpecificItemsFilter.Clear();
            SpecificItemsFilter.AddRange(items);
            StarFilter = stars;
            neverOpenRing = stars != StarFilters.All;
            if (addItemsNotInPlayerInventory)
            {
                foreach (int id in items)
                {
                    bool fail = false;
                    foreach (var pick in Contents)
                    {
                        // The ANY_NOT_BOOK_NEWUI match keeps a book tile, whose UniqueID is a book
                        // index, from counting as an existing item.
                        if (Component_Inventory.MatchesFilter(pick.PickupableObject, FilterForItems.ANY_NOT_BOOK_NEWUI, true) && pick.PickupableObject.UniqueID == id)
                            fail = true;
                    }
                    if (!fail)
                        Contents.Add(new UIPickupableObject(this, new PickupableObject((ItemLookup)id), false, false));
                }
                UpdateQuantities();
            }
            SetFilteredList(false, addItemsThatArentInInventory: addItemsNotInPlayerInventory);
            UpdateQuantities();
        }
        /// <summary>
        /// Changes only TraitFilter, selecting every trait whose name initial equals the character.
        /// A space clears the trait filter. InventoryFilter is left as it is.
        /// </summary>
        internal void SetInventoryFilter(char traitFilterInitial)
        {
            TraitFilter.Clear();
            if (TraitFilter != null && traitFilterInitial != ' ')
            {
                foreach (ItemTrait trait in Enum.GetValues(typeof(ItemTrait)))
                {
                    if (ItemTraitManager.GetNameInitialChar(trait) == traitFilterInitial)
                        TraitFilter.Add(trait);
                }
            }
            SetFilteredList(false);
        }
        /// <summary>
        /// Refilters before recounting. A rating filter hides tiles with no stock at that rating
        /// and makes the counts cover only that rating. Clicked also stops opening the ring while
        /// the filter is set.
        /// </summary>
        public void SetStarFilter(StarFilters filter)
        {
            StarFilter = filter;
            SetFilteredList(false);
            UpdateQuantities();
        }
        /// <summary>
        /// The first filtered tile's tooltip is used as a quick check, because
        /// AddTooltipForCurrentItems gives tooltips to all tiles at once.
        /// </summary>
        protected override void HideTooltips()
        {
            if (FilteredContents.Count > 0 && FilteredContents[0].Tooltip != null)
            {
                foreach (UIPickupableObject pickup in FilteredContents)
                {
                    if(pickup.Tooltip != null)
                        pickup.Tooltip.AlwaysVisible = false;
                }
            }
        }
        /// <summary>
        /// Clears every forced tooltip and shrinks the previous tile's stars. It then takes the
        /// tile at index X + Y × width; for example, (2,1) in a grid 5 wide is index 7. Coordinates
        /// past the last tile give a null Hovered. Stars grow only for a non-grayscale tile while
        /// the grid is selected, and OnChangeHovered fires only on a change.
        /// </summary>
        protected override void NewCoordinateSelected()
        {
            if (FilteredContents.Count > 0 && FilteredContents[0].Tooltip != null)
            {
                foreach (UIPickupableObject pickup in FilteredContents)
                {
                    if (pickup.Tooltip != null)
                        pickup.Tooltip.AlwaysVisible = false;
                }
            }
            var prev = Hovered;
            if(Hovered?.StarsMaximised == true)
                Hovered?.MinimizeStars();
            if (Coordinate.X + Coordinate.Y * GridSize.X < ItemCount)
            {
                Hovered = FilteredContents[Coordinate.X + Coordinate.Y * GridSize.X];
                if (Hovered.Tooltip != null)
                    Hovered.Tooltip.AlwaysVisible = true;
            }
            else Hovered = null;
            if (Hovered?.Grayscale == false && IsSelfSelected)
                Hovered?.MaximiseStars();
            if (Hovered != prev)
                OnChangeHovered?.Invoke();
        }
        /// <summary>
        /// Takes the first filtered tile with the id. Nothing changes if no tile has it. The grid
        /// coordinate, tooltips and stars are left untouched.
        /// </summary>
        public void SetHovered(int objectId)
        {
            var prev = Hovered;
            foreach (var pickup in FilteredContents)
            {
                if (pickup.PickupableObject.UniqueID == objectId)
                {
                    Hovered = pickup;
                    if (Hovered != prev)
                        OnChangeHovered?.Invoke();
                    return;
                }
            }
        }
        public event Action OnChangeHovered;
        /// <summary>
        /// Raised at the end of every SetFilteredList call, after layout, hover and colored slots
        /// have been refreshed.
        /// </summary>
        public event Action OnFiltered;
        /// <summary>
        /// Does nothing while hidden. Edge blocking runs after base.Update so it overrides the
        /// base's own edge handling for this frame.
        /// </summary>
        protected override void Update()
        {
            if (!Visible)
                return;
            base.Update();
            // At an edge the base lets the cursor leave; the top and bottom stay shut unless
            // allowed, and every side when access is restricted.
            int last = ItemCount - 1;
            if (Coordinate.Y == 0 && (RestrictAccess || !AllowScrollingOffTop))
                BlockScrolling(Directions.Up, null, true);
            // Down is blocked on the last occupied row. Example: 5 wide with 12 tiles (last index
            // 11): row 1 gives 10, which is not above 11, while row 2 gives 15, which is.
            if ((Coordinate.Y + 1) * GridSize.X > last && (RestrictAccess || !AllowScrollingOffBottom))
                BlockScrolling(Directions.Down, null, true);
            if (RestrictAccess && Coordinate.X == 0)
                BlockScrolling(Directions.Left, null, true);
            // Right is blocked in the last column or on the last tile; with 12 tiles 5 wide, (1,2)
            // is index 11 and is blocked.
            if (RestrictAccess && !(Coordinate.X < GridSize.X - 1 && Coordinate.X + Coordinate.Y * GridSize.X < last))
                BlockScrolling(Directions.Right, null, true);
            // Only shown tiles shake. HintGreen overrides shake every 120 frames while this root
            // is current or an overlay. A flash shakes once on the exact frame stored by Flash,
            // matched by id or bottle contents.
            foreach (UIPickupableObject obj in FilteredContents)
            {
                if (colorOverrides != null)
                {
                    if (Root.IsCurrentRootOrOverlay && Root.Frames % 120 == 0)
                    {
                        foreach (KeyValuePair<int, Colors> colorOverride in colorOverrides)
                        {
                            if (colorOverride.Value == Colors.HintGreen && colorOverride.Key == obj.PickupableObject.UniqueID)
                                obj.Shake(1f, UIElementBase.ShakeModes.Half);
                        }
                    }
                }
                if (flashItems != null)
                {
                    foreach (KeyValuePair<int, int> flashItem in flashItems)
                    {
                        if (flashItem.Value == Root.Frames && obj.PickupableObject.IdOrBottleContentsEqual(flashItem.Key))
                        {
                            obj.Shake(1f, UIElementBase.ShakeModes.Half);
                            break;
                        }
                    }
                }
            }

            // With the mouse over the grid, each hotbar binding pressed this frame maps the
            // hovered item to PC hotbar slot i.
            if (CanAssignHotbar && MouseOver() && Hovered != null)
            {
                for (int i = 0; i < ButtonSlots.HotBarButtons.Length; i++)
                {
                    if (GameStatePlayGame.keybindings.IsMappingJustDown(ButtonSlots.HotBarButtons[i]))
                        GameStatePlayGame.player.buttonSlots.SetPCMapping(i, GameStatePlayGame.player.buttonSlots.GetOrCreateMapping(Hovered.PickupableObject, null));
                }
            }
            // Called every frame while either pressable is held down.
            if (Pressable?.State == UIFeature_Pressable.States.Pressed || RightPressable?.State == UIFeature_Pressable.States.Pressed)
                Hovered?.HoldDown(3);
        }
        /// <summary>
        /// Also shakes hidden tiles, since it scans Contents rather than FilteredContents.
        /// </summary>
        public void BounceItem(int uniqueId)
        {
            foreach (var pickup in Contents)
            {
                if (pickup.PickupableObject.UniqueID == uniqueId)
                    pickup.Shake(1f, UIElementBase.ShakeModes.Half);
            }
        }
        /// <summary>
        /// Rebuilds FilteredContents from Contents, or from ContentsProverbs when proverbs is true.
        /// The checks run in order: zero stock at the star filter, wrong group, master and category
        /// filters, traits, then specific ids. Passing tiles are placed row by row and become the
        /// grid's only children. The method then refreshes the next-slot position, hover and
        /// colored slots, and raises OnFiltered.
        /// </summary>
        private void SetFilteredList(bool onInit, bool proverbs = false, bool animateDropIn = true, bool addItemsThatArentInInventory = false)
        {
            FilteredContents.Clear();
            ResetScroll();
            // Both maps are keyed by grid point, and tile indices change here, so SetColoredSlots
            // rebuilds them at the end.
            ColoredSlots.Clear();
            FlashSlots.Clear();
            int index = 0;
            FilteredProverbs = proverbs;
            for (int g = 0; g < 2; g++)
            {
                List<UIPickupableObject> list = g == 0 ? Contents : ContentsProverbs;
                if (list != null)
                {
                    foreach (UIPickupableObject pickup in list)
                    {
                        pickup.Visible = false;
                        // This stock check reads only the player's inventory, not larders or
                        // supplied stacks. It is skipped when tiles were added for items that are
                        // not held.
                        if (!addItemsThatArentInInventory && StarFilter != StarFilters.All && GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(pickup.PickupableObject.UniqueID, (int)StarFilter) == 0)
                            UnParent(pickup);
                        else if ((g == 0 && proverbs) || (g == 1 && !proverbs))
                            UnParent(pickup);
                        else
                        {
                            bool matchesMasterFilter = Component_Inventory.MatchesFilter(pickup.PickupableObject, MasterFilter, true);
                            bool matchesInventoryFilter = false;
                            foreach (FilterForItems inventoryFilter in InventoryFilter)
                            {
                                if (Component_Inventory.MatchesFilter(pickup.PickupableObject, inventoryFilter, true))
                                {
                                    matchesInventoryFilter = true;
                                    break;
                                }
                            }
                            if (!matchesMasterFilter || !matchesInventoryFilter)
                                UnParent(pickup);
                            else
                            {
                                // To pass, an item needs one of the listed traits and also a use
                                // proverb.
                                if (TraitFilter.Count > 0)
                                {
                                    bool passTraitFilter = false;
                                    foreach (ItemTrait traitToFilter in TraitFilter)
                                    {
                                        var info = ItemTraitManager.GetTraitInfoForItem(pickup.PickupableObject.UniqueID);

                                        if (info != null)
                                        {
                                            foreach (ItemTrait traitForItem in info.itemTraits)
                                            {
                                                if (traitToFilter == traitForItem && pickup.PickupableObject.HasUseProverb())
                                                {
                                                    passTraitFilter = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (passTraitFilter) break;
                                    }
                                    if (!passTraitFilter)
                                    {
                                        UnParent(pickup);
                                        continue;
                                    }
                                }
                                if (SpecificItemsFilter != null)
                                {
                                    bool passsSpecificFilter = false;
                                    foreach (int uniqueIdFilter in SpecificItemsFilter)
                                    {
                                        if (uniqueIdFilter == pickup.PickupableObject.UniqueID && !(pickup.PickupableObject is BookObject))
                                        {
                                            passsSpecificFilter = true;
                                            break;
                                        }
                                    }
                                    if (!passsSpecificFilter)
                                    {
                                        UnParent(pickup);
                                        continue;
                                    }
                                }

                                pickup.Visible = true;
                                int x = index % GridSize.X;
                                int y = index / GridSize.X;
                                if (!onInit)
                                {
                                    // Tiles further right and down start later. With a grid 5 by 4
                                    // the scale is 1.25, so tile (2,3) waits (2 + 3.75) / 10 =
                                    // 0.575, capped at 1. Initial fills skip the animation.
                                    float scale = (float)GridSize.X / GridSize.Y;
                                    float delay = (x + y * scale) / 10f;
                                    if (animateDropIn)
                                        pickup.AnimateDropIn(AnimationTypes.ScaleXFirstHalf, Math.Min(delay, 1f));
                                }
                                // Each slot is offset by one pixel up and left and shifted by the
                                // current scroll. The position update runs only if the offset
                                // changed.
                                Point offsetPoint = new Point(x * ItemSize.X - 1, y * ItemSize.Y - 1) - (RealScroll * ItemSize.Y).ToPoint();
                                if (pickup.Offset.Location != offsetPoint)
                                {
                                    pickup.Offset.Location = offsetPoint;
                                    pickup.UpdatePosition();
                                }
                                FilteredContents.Add(pickup);
                                SetParent(pickup);

                                ++index;
                            }
                        }
                    }
                }
            }
            // Every tile is detached and only the filtered tiles are reattached in filtered order,
            // so the grid's children match FilteredContents.
            foreach (var pickup in Contents)
                pickup.SetParent(null);
            if (ContentsProverbs != null)
            {
                foreach (var pickup in ContentsProverbs)
                    pickup.SetParent(null);
            }
            foreach (UIPickupableObject pickup in FilteredContents)
                pickup.SetParent(this);
            // With 12 tiles in a grid 5 wide the next slot is (2,2).
            int maxX = FilteredContents.Count % GridSize.X;
            int maxY = FilteredContents.Count / GridSize.X;
            locationWhereNextItemWouldBe = Position.Location + new Point(maxX * ItemSize.X - 1, maxY * ItemSize.Y - 1) - (RealScroll * ItemSize.Y).ToPoint();
            NewCoordinateSelected();
            SetColoredSlots();
            OnFiltered?.Invoke();
        }
        /// <summary>
        /// Clears color overrides and colored slots. Flash entries are not affected.
        /// </summary>
        public void ResetColorOverrides()
        {
            colorOverrides?.Clear();
            ColoredSlots?.Clear();
            SetColoredSlots();
        }
        /// <summary>
        /// One color per id, and a later call replaces the earlier color.
        /// </summary>
        public void AddColorOverride(int uniqueId, Colors color)
        {
            if (colorOverrides == null)
                colorOverrides = new Dictionary<int, Colors>();
            colorOverrides[uniqueId] = color;
            SetColoredSlots();
        }
        /// <summary>
        /// Stores the target frame, by default 40 frames ahead. The shake only fires if Update runs
        /// on that exact frame.
        /// </summary>
        public void Flash(int uniqueId, int frames = 40)
        {
            if (flashItems == null)
                flashItems = new Dictionary<int, int>();
            flashItems[uniqueId] = Root.Frames + frames;
            SetColoredSlots();
        }
        /// <summary>
        /// Maps each filtered tile's index to its grid point. A tile matches a key by UniqueID, or
        /// through the key's bottle content when the tile's bottle holds that content. This method
        /// only adds entries; removals come from the clears in SetFilteredList and
        /// ResetColorOverrides.
        /// </summary>
        private void SetColoredSlots()
        {
            if (colorOverrides != null || flashItems != null)
            {
                for (int i = 0; i < FilteredContents.Count; i++)
                {
                    if (colorOverrides != null)
                    {
                        foreach (KeyValuePair<int, Colors> colorOverride in colorOverrides)
                        {
                            if (colorOverride.Key == FilteredContents[i].PickupableObject.UniqueID)
                                ColoredSlots[new Point(i % GridSize.X, i / GridSize.X)] = colorOverride.Value;
                            else
                            {
                                BottleContent? content = ItemContainer.GetBottleContentFromUniqueId(colorOverride.Key);
                                if (content != null)
                                {
                                    BottleContent? containerContent = FilteredContents[i].PickupableObject.bottle?.contents;
                                    BottleContent bottleContent = content.Value;
                                    // The null check makes a tile without a bottle never match,
                                    // even if the content's default value equals the key's
                                    // content.
                                    if (containerContent.GetValueOrDefault() == bottleContent && containerContent != null)
                                        ColoredSlots[new Point(i % GridSize.X, i / GridSize.X)] = colorOverride.Value;
                                }
                            }
                        }
                    }
                    if (flashItems != null)
                    {
                        foreach (KeyValuePair<int, int> flashItem in flashItems)
                        {
                            if (flashItem.Key == FilteredContents[i].PickupableObject.UniqueID)
                                FlashSlots[new Point(i % GridSize.X, i / GridSize.X)] = flashItem.Value;
                            else
                            {
                                BottleContent? content = ItemContainer.GetBottleContentFromUniqueId(flashItem.Key);
                                if (content != null)
                                {
                                    BottleContent? containerContent = FilteredContents[i].PickupableObject.bottle?.contents;
                                    BottleContent bottleContent = content.Value;
                                    if (containerContent.GetValueOrDefault() == bottleContent && containerContent != null)
                                        FlashSlots[new Point(i % GridSize.X, i / GridSize.X)] = flashItem.Value;
                                }
                            }
                        }
                    }
                }
            }
        }
        private void SetParent(UIElementBase child)
            => child.SetParent(this);
        private void UnParent(UIElementBase child)
            => child.SetParent(null);

        /// <summary>
        /// Returns the first shown tile with the id, or falls back to the slot just after the last
        /// tile.
        /// </summary>
        public Point GetUIPickupableObjectPosition(int uniqueId)
        {
            foreach (UIPickupableObject uiObj in FilteredContents)
            {
                if (uiObj.PickupableObject.UniqueID == uniqueId)
                {
                    return uiObj.Position.Location;
                }
            }
            return locationWhereNextItemWouldBe;
        }

        /// <summary>
        /// Null until SetSpecificContents runs. When set, UpdateQuantities counts from these stacks
        /// instead of from the inventory.
        /// </summary>
        private List<NewLarder.ItemStack> specificContents;
        private UIPickupableObject.Features itemFeature;
        private UIPickupableObject.ClickAction itemAction;
        private UIPickupableObject.ClickAction itemActionRight;
        private InventoryTempRemovalList removalList;
        /// <summary>
        /// Pairs of item id and star rating for removals that are pending but not yet applied.
        /// </summary>
        private List<KeyValuePair<int, int>> tempRemovals;
        /// <summary>
        /// Created lazily as scratch space for one UpdateQuantities pass.
        /// </summary>
        private List<PickupableObject> containersAlreadyTempRemoved;

        /// <summary>
        /// One to Five equal star ratings and are cast straight to int. All is 0, meaning no rating
        /// filter, and NONE is the same value.
        /// </summary>
        public enum StarFilters
        {
            All = 0,
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,

            NONE = All,
        }
    }
}
