/*
 * Shows a scrollable grid of pickup objects and lets the player move a selection through it with
 * mapped keys, gamepad triggers and shoulder buttons, the scroll wheel and the mouse. The items
 * come either from a list the caller passes in or from the player's inventory, rebuilt for a
 * filter and a star rating. Update runs each frame: it moves selectedObjectIdx and LineOffset, the
 * index of the first visible item, and switches filters or ratings, which calls RefreshItems to
 * rebuild currentCategoryList. Draw lays out ItemsPerRow by LinesOnscreen cells starting at
 * LineOffset. It also records what the mouse is over in hoveredObjectIdx, mouseOverRating,
 * mouseOverFilter, mouseOverUp and mouseOverDown, which the following Update reads. An InitItemBox
 * overload must run first to set the list and the grid size; until then Update and Draw return at
 * once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class UI_ItemBox
    {
        /// <summary>
        /// Items in display order: either the caller's own list from the list overload of
        /// InitItemBox, which RemoveOneOfSelectedItem and AddToFilteredItems then edit in place, or
        /// a new list each time RefreshItems or SetupForAwaitingItem runs.
        /// </summary>
        internal List<PickupableObject> currentCategoryList;

        /// <summary>
        /// Pixel pitch between cell origins; with the 64-pixel cell size below this leaves a
        /// 1-pixel gap, and AdjustItemBoxSize divides the grid rectangle by these to get the column
        /// and row counts.
        /// </summary>
        public int INVENTORY_ITEM_WIDTH_SPACE = (65);
        public int INVENTORY_ITEM_HEIGHT_SPACE = (65);

        /// <summary>
        /// Both stay zero until AdjustItemBoxSize runs, and Update and Draw return early while
        /// ItemsPerRow is zero.
        /// </summary>
        private int ItemsPerRow;
        private int LinesOnscreen;

        /// <summary>
        /// Index into currentCategoryList; CheckSelectedBounds clamps it to 0..Count-1, which makes
        /// it -1 for an empty list, so IsValidSelection checks both ends.
        /// </summary>
        internal int selectedObjectIdx;
        /// <summary>
        /// Rebuilt by every Draw: -1, or the list index of the cell under the mouse.
        /// </summary>
        internal int hoveredObjectIdx;
        /// <summary>
        /// Game time in seconds before held directions or triggers act again; -1 lets the next
        /// press act at once.
        /// </summary>
        internal double heldDelay = -1;
        /// <summary>
        /// Read by HasItemSelected: when set, the mouse must be over the selected cell for its
        /// label to show.
        /// </summary>
        public bool HighlightSelects;
        private Rectangle ItemGridSize;
        public bool UseMouseSelection = true;
        private Rectangle ItemGridBorder;
        /// <summary>
        /// Item id kept at full strength while every other item is drawn at 0.3 alpha; -1 turns the
        /// dimming off.
        /// </summary>
        private int highlightItemID = -1;
        /// <summary>
        /// List index of the first visible cell; the scrolling code moves it in whole rows of
        /// ItemsPerRow.
        /// </summary>
        private int LineOffset = 0;
        private int HIGHLIGHT_SELECT = 6317;
        public bool showBox = true;
        /// <summary>
        /// A value from 1 to 5 limits the inventory list to that rating, while 0 shows all ratings
        /// together and draws each item's own stars. The filter overload of InitItemBox starts it
        /// at 0.
        /// </summary>
        private int CurrentStarRating = 1;
        /// <summary>
        /// Given the selected item id, returns the number drawn above the item when showPrice is
        /// set.
        /// </summary>
        public Func<int, int> GetPriceToShow = null;

        public bool ShowRatings = false;
        public bool showPrice = false;
        public bool showHaveCount = false;

        /// <summary>
        /// Set only by the filter overload of InitItemBox; turns on the rating selector, its input
        /// handling and the rating-split inventory query.
        /// </summary>
        private bool SplitRatings = false;

        /// <summary>
        /// Index into filterChoices, kept in range by FilterDown, FilterUp and the tab click in
        /// Update.
        /// </summary>
        public int filterIdx = 0;
        public int mouseOverFilter;
        public Point RatingPositionOverride = Point.Zero;

        public static int INVENTORY_ITEM_WIDTH = 64;
        public static int INVENTORY_ITEM_HEIGHT = 64;
        /// <summary>
        /// Seconds a held direction or trigger waits before it repeats; at 0.2 a held key moves
        /// about five cells per second.
        /// </summary>
        public static double INVENTORY_HELD_TIME_TILL_MOVE = 0.2;
        /// <summary>
        /// Checks the upper bound too, because the list can shrink after the index was set, for
        /// example in RemoveOneOfSelectedItem.
        /// </summary>
        public bool IsValidSelection { get { return selectedObjectIdx != -1 && selectedObjectIdx < currentCategoryList.Count; } }
        public bool IsMouseOverSelectedItem { get { return selectedObjectIdx != -1 && selectedObjectIdx == hoveredObjectIdx; } }
        private List<FilterForItems> filterChoices;
        private FilterForItems filter;

        /// <summary>
        /// Removes every entry whose UniqueID is UI_Gifting.NAMING_NUT, but only when the saved
        /// player data has no record of this animal's UniqueID. The i-- after RemoveAt stops the
        /// loop from skipping the entry that shifts into slot i.
        /// </summary>
        internal void CheckForNamingNut(ScriptSimBase animal)
        {
            for (int i = 0; i < currentCategoryList.Count; i++)
            {
                if (currentCategoryList[i].UniqueID == UI_Gifting.NAMING_NUT && !GameStatePlayGame.saveData.PlayerData.HasAnimalID(animal.UniqueID))
                {
                    currentCategoryList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Returns the chosen rating when one is set. In the all-ratings mode (0) it returns the
        /// selected item's own rating, or 1 when nothing valid is selected.
        /// </summary>
        public int GetCurrentStarRating()
        {
            if (CurrentStarRating != 0)
            {
                return CurrentStarRating;
            }
            else
            {
                if (IsValidSelection)
                {
                    return currentCategoryList[selectedObjectIdx].StarRating;
                }
            }
            return 1;
        }

        /// <summary>
        /// Uses the chosen tab when SetupFilters supplied a list, otherwise the single filter given
        /// to InitItemBox.
        /// </summary>
        private FilterForItems currentfilter { get { return filterChoices != null ? filterChoices[filterIdx] : filter; } }
        /// <summary>
        /// Sets up the inventory-backed mode: split ratings with all ratings shown and no
        /// background box. RefreshItems must run before CheckSelectedBounds, which reads the list
        /// count, and AdjustItemBoxSize sets the grid that Update and Draw need.
        /// </summary>
        internal void InitItemBox(Rectangle size, Rectangle border, FilterForItems customFilter)
        {
            filter = customFilter;
            SplitRatings = true;
            showBox = false;
            CurrentStarRating = 0;
            RefreshItems();
            CheckSelectedBounds();

            AdjustItemBoxSize(size, border);
        }

        /// <summary>
        /// Uses the same arguments as the unsplit query in RefreshItems, so the answer ignores the
        /// chosen rating.
        /// </summary>
        internal bool HasItemsOfOverallFilter()
        {
            return GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(currentfilter, false, -1).Count > 0;
        }

        /// <summary>
        /// Shows the given list by reference and scrolls back to the top; the selection index is
        /// kept but clamped to the new list.
        /// </summary>
        internal void InitItemBox(List<PickupableObject> list, Rectangle size, Rectangle border)
        {
            currentCategoryList = list;
            LineOffset = 0;

            CheckSelectedBounds();

            AdjustItemBoxSize(size, border);
        }

        /// <summary>
        /// Switches currentfilter to the tab list and reloads; filterIdx is not reset, so it must
        /// already be a valid index into the new list.
        /// </summary>
        internal void SetupFilters(List<FilterForItems> list)
        {
            filterChoices = list;
            RefreshItems();
        }

        /// <summary>
        /// Replaces currentCategoryList with a new grouped list. With split ratings it passes true
        /// and the chosen rating, sending 0 as -1 like the unsplit call; IsValidSelection guards
        /// reads until the selection is clamped again.
        /// </summary>
        internal void RefreshItems()
        {
            if (SplitRatings)
            {
                currentCategoryList = GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(currentfilter, true, CurrentStarRating != 0 ? CurrentStarRating : -1);
            }
            else
            {
                currentCategoryList = GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(currentfilter, false, -1);
            }
        }

        /// <summary>
        /// Lower bound first, then upper: for an empty list 0 becomes -1, leaving no valid
        /// selection.
        /// </summary>
        internal void CheckSelectedBounds()
        {
            if (selectedObjectIdx < 0)
            {
                selectedObjectIdx = 0;
            }
            if (selectedObjectIdx >= currentCategoryList.Count)
            {
                selectedObjectIdx = currentCategoryList.Count - 1;
            }
        }

        /// <summary>
        /// Flags each item that any of the given NPCs is waiting for as sparkling, then moves
        /// flagged items to the front. OrderByDescending is a stable sort, so each group keeps its
        /// order. The result is a new list, so a list passed to InitItemBox is no longer the one
        /// shown.
        /// </summary>
        internal void SetupForAwaitingItem(List<ScriptSim_NPC> npcs)
        {
            for (int i = 0; i < currentCategoryList.Count; i++)
            {
                bool hasOne = false;
                for (int j = 0; j < npcs.Count; j++)
                {
                    if (npcs[j].WaitingForItem(currentCategoryList[i].UniqueID))
                    {
                        hasOne = true;
                        break;
                    }
                }
                currentCategoryList[i].Sparkle = hasOne;
            }

            currentCategoryList = currentCategoryList.OrderByDescending(itemA => itemA.Sparkle).ToList();
            CheckSelectedBounds();
        }

        /// <summary>
        /// Takes one of the selected item out of the inventory at the current rating, then mirrors
        /// that locally: a stack of one leaves the list and a larger stack loses one from its
        /// count.
        /// </summary>
        internal void RemoveOneOfSelectedItem()
        {
            if (IsValidSelection)
            {
                GameStatePlayGame.player.Inventory.RemoveOneItemOfID(GetSelectedItem(), GetCurrentStarRating());
                if (currentCategoryList[selectedObjectIdx].Count == 1)
                {
                    currentCategoryList.RemoveAt(selectedObjectIdx);
                }
                else
                {
                    currentCategoryList[selectedObjectIdx].Count--;
                }
            }
        }
        internal void SetHighlightItemID(int itemID)
        {
            highlightItemID = itemID;
        }

        /// <summary>
        /// Merges a stack of uid and quality into the shown list. A matching entry has its count
        /// raised and keeps its place; otherwise a new pickup is added and the list is re-sorted by
        /// name, then rating. Example: an entry with id 10, rating 2, count 1 plus (10, 2, 3) gives
        /// count 4, while (10, 3, 1) adds an entry sorted after it.
        /// </summary>
        internal void AddToFilteredItems(int uid, int itemCount, int itemQuality)
        {
            for (int i = 0; i < currentCategoryList.Count; i++)
            {
                if (currentCategoryList[i].UniqueID == uid && currentCategoryList[i].StarRating == itemQuality)
                {
                    currentCategoryList[i].Count += itemCount;
                    return;
                }
            }
            currentCategoryList.Add(LootManager.GetNewPickupableBasedOnID(uid));
            currentCategoryList[currentCategoryList.Count - 1].Count = itemCount;
            currentCategoryList[currentCategoryList.Count - 1].StarRating = itemQuality;
            currentCategoryList.Sort((setA, setB) => setA.Name == setB.Name ? setA.StarRating.CompareTo(setB.StarRating) : setA.Name.CompareTo(setB.Name));
        }

        /// <summary>
        /// Column and row counts round down. Example: a 400x200 grid gives 400/65 = 6.15, so 6
        /// columns, and 200/65 = 3 rows, 18 visible cells; a grid under 65 pixels wide gives 0
        /// columns, which turns Update and Draw off.
        /// </summary>
        internal void AdjustItemBoxSize(Rectangle size, Rectangle border)
        {
            ItemGridSize = size;
            ItemGridBorder = border;
            ItemsPerRow = (int)(ItemGridSize.Width / (float)INVENTORY_ITEM_WIDTH_SPACE);
            LinesOnscreen = ItemGridSize.Height / INVENTORY_ITEM_HEIGHT_SPACE;
        }

        /// <summary>
        /// Moves one tab left with a sound and a reload; at tab 0 nothing happens.
        /// </summary>
        internal void FilterDown()
        {
            if (filterIdx > 0)
            {
                filterIdx--;
                SoundManager.PlaySound("switch");
                RefreshItems();
            }
        }

        /// <summary>
        /// Moves one tab right, stopping at the last choice; it does nothing when no tab list is
        /// set.
        /// </summary>
        internal void FilterUp()
        {
            if (filterChoices != null)
            {
                if (filterIdx < filterChoices.Count - 1)
                {
                    filterIdx++;
                    SoundManager.PlaySound("switch");
                    RefreshItems();
                }
            }
        }

        /// <summary>
        /// Returns -1 when nothing valid is selected.
        /// </summary>
        internal int GetSelectedItem()
        {
            if (IsValidSelection)
            {
                return currentCategoryList[selectedObjectIdx].UniqueID;
            }
            return -1;
        }

        internal PickupableObject GetSelectedPickup()
        {
            if (IsValidSelection)
            {
                return currentCategoryList[selectedObjectIdx];
            }
            return null;
        }

        /// <summary>
        /// True while any of the four mapped UI directions is held, whether or not it moved the
        /// selection.
        /// </summary>
        private bool MovementKeyDown()
        {
            return GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT);
        }

        /// <summary>
        /// Runs once per frame. Directional moves, trigger tab changes and the selection clamp run
        /// only after heldDelay has passed, so a held input repeats every
        /// INVENTORY_HELD_TIME_TILL_MOVE seconds. Rating, tab, wheel, arrow and Home/End handling
        /// run every frame and use the hover values that the previous Draw recorded.
        /// </summary>
        internal void Update()
        {
            if (currentCategoryList != null && ItemsPerRow != 0)
            {
                if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
                {
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN))
                    {
                        // A down press jumps one row, and if that lands past the visible rows the
                        // view follows by one row. Example: with 6 per row, 3 rows and LineOffset
                        // 0, selection 14 becomes 20, which is at least 18, so LineOffset becomes
                        // 6.
                        selectedObjectIdx += ItemsPerRow;
                        if (selectedObjectIdx - LineOffset >= LinesOnscreen * ItemsPerRow)
                        {
                            LineOffset += ItemsPerRow;
                        }
                    }
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP))
                    {
                        // Up has no scroll step of its own; the re-sync below brings the view back
                        // to a selection above it.
                        selectedObjectIdx -= ItemsPerRow;
                    }
                    // Shift with left or right is kept for rating changes further down, so it does
                    // not move the selection.
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT) && !BaseGame.IsShiftDown())
                    {
                        selectedObjectIdx--;
                    }
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT) && !BaseGame.IsShiftDown())
                    {
                        selectedObjectIdx++;
                    }

                    // Each trigger changes one tab and starts the hold delay, so a held trigger
                    // steps once per delay period.
                    if (BaseGame.currentGamePadState.Triggers.Left > PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY)
                    {
                        FilterDown();
                        heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + INVENTORY_HELD_TIME_TILL_MOVE;
                    }
                    if (BaseGame.currentGamePadState.Triggers.Right > PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY)
                    {
                        FilterUp();
                        heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + INVENTORY_HELD_TIME_TILL_MOVE;
                    }

                    // Any held direction, even one that Shift stopped from moving, ticks and
                    // starts the delay.
                    if (MovementKeyDown())
                    {
                        SoundManager.PlaySound("UITick");
                        heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + INVENTORY_HELD_TIME_TILL_MOVE;
                    }
                    else if (BaseGame.currentGamePadState.Triggers.Left <= PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY && BaseGame.currentGamePadState.Triggers.Right <= PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY)
                    {
                        // With no movement key or trigger held, this line resets heldDelay to -1,
                        // so the next press acts at once.
                        heldDelay = -1;
                    }

                    // Clamps the moved index: moving right from the last item stays on it, and
                    // moving up from the first row gives a negative index that becomes 0.
                    CheckSelectedBounds();

                    int ItemsOnscreen = LinesOnscreen * ItemsPerRow;

                    int setIdx = selectedObjectIdx - LineOffset;

                    // When the selection lies outside the visible rows, its row becomes the top
                    // row. Example: with 6 per row, LineOffset 12 and selection 3, setIdx is -9,
                    // so LineOffset becomes (3/6)*6 = 0.
                    if (setIdx >= ItemsOnscreen || setIdx < 0)
                    {
                        LineOffset = Math.Max(0, selectedObjectIdx / ItemsPerRow) * ItemsPerRow;
                    }
                }

                // Shoulder buttons, or Shift with left or right, step the rating with wraparound.
                // A click uses the rating Draw found under the mouse, which can come from a star
                // or from one of the two arrow areas.
                if (SplitRatings)
                {
                    if (BaseGame.WasButtonPressed(Buttons.LeftShoulder) || (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_LEFT) && BaseGame.IsShiftDown()))
                    {
                        LeftRating();
                    }

                    if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_RIGHT) && BaseGame.IsShiftDown()))
                    {                        
                        RightRating();
                    }

                    if (GameStatePlayGame.IsPrimaryMouseButtonClicked() && !BaseGame.LastUsedController && mouseOverRating != -1)
                    {
                        CurrentStarRating = mouseOverRating;
                        SoundManager.PlaySound(GetSoundForRatingChange());
                        RefreshItems();
                    }
                }

                if (filterChoices != null)
                {
                    // A click on a tab that Draw marked as hovered selects that tab directly.
                    if (mouseOverFilter != -1 && GameStatePlayGame.IsPrimaryMouseButtonClicked() && !BaseGame.LastUsedController)
                    {
                        filterIdx = mouseOverFilter;
                        SoundManager.PlaySound("switch");
                        RefreshItems();
                    }
                }

                // Wheel down or a click on the down arrow scrolls one row, stopping when the last
                // row is at the top. With 20 items and 6 per row the cap is (19/6)*6 = 18, and an
                // empty list keeps LineOffset at 0. A selection that has left the view moves down
                // one row, capped at the last item.
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 || (mouseOverDown && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    LineOffset = Math.Min(((currentCategoryList.Count - 1) / ItemsPerRow) * ItemsPerRow, LineOffset + ItemsPerRow);

                    int DialogsOnscreen = LinesOnscreen * ItemsPerRow;
                    int setIdx = selectedObjectIdx - LineOffset;

                    if (setIdx > DialogsOnscreen || setIdx < 0)
                    {
                        selectedObjectIdx = Math.Min(currentCategoryList.Count - 1, selectedObjectIdx + ItemsPerRow);
                    }
                }

                // Wheel up or a click on the up arrow scrolls one row toward the top, not past 0;
                // a selection now outside the view moves up one row, not below index 0.
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 || (mouseOverUp && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    LineOffset = Math.Max(0, LineOffset - ItemsPerRow);
                    int DialogsOnscreen = LinesOnscreen * ItemsPerRow;
                    int setIdx = selectedObjectIdx - LineOffset;

                    if (setIdx >= DialogsOnscreen || setIdx < 0)
                    {
                        selectedObjectIdx = Math.Max(0, selectedObjectIdx - ItemsPerRow);
                    }
                }

                // Home and End jump to the first and last items only when those keys are not bound
                // to a mapping; End on an empty list gives -1. The view catches up through the
                // re-sync above on a later frame.
                if (BaseGame.WasKeyPressed(Keys.Home, false) && !GameStatePlayGame.keybindings.HasMapping(Keys.Home))
                {
                    SoundManager.PlaySound("UITick");
                    selectedObjectIdx = 0;
                }
                if (BaseGame.WasKeyPressed(Keys.End, false) && !GameStatePlayGame.keybindings.HasMapping(Keys.End))
                {
                    SoundManager.PlaySound("UITick");
                    selectedObjectIdx = currentCategoryList.Count - 1;
                }
            }
        }

        /// <summary>
        /// Steps the rating up through 1 to 5 and wraps from 5 to 0, the all-ratings mode, then
        /// plays that rating's sound and reloads the list.
        /// </summary>
        private void RightRating()
        {
            if(CurrentStarRating < 5)
            {
                CurrentStarRating++;
            }
            else
            {
                CurrentStarRating = 0;
            }

            SoundManager.PlaySound(GetSoundForRatingChange());
            RefreshItems();
        }

        /// <summary>
        /// Mirror of RightRating: steps the rating down and wraps from 0 to 5.
        /// </summary>
        private void LeftRating()
        {
            if(CurrentStarRating > 0)
            {
                CurrentStarRating--;
            }
            else
            {
                CurrentStarRating = 5;
            }
            
            SoundManager.PlaySound(GetSoundForRatingChange());
            RefreshItems();
        }

        /// <summary>
        /// Ratings 1 to 5 each have their own sound; 0 uses the generic switch sound.
        /// </summary>
        private string GetSoundForRatingChange()
        {
            switch(CurrentStarRating)
            {
                case (1):
                    return "Star Rating (short) 1";
                case (2):
                    return "Star Rating (short) 2";
                case (3):
                    return "Star Rating (short) 3";
                case (4):
                    return "Star Rating (short) 4";
                case (5):
                    return "Star Rating (short) 5";
            }
            return "switch";
        }

        /// <summary>
        /// Draws the box, the rating selector, the filter tabs, the visible cells, the scroll
        /// arrows and a label for the selected item, recording mouse hover state along the way.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            if (currentCategoryList == null || ItemsPerRow == 0)
            {
                return;
            }

            // Built every frame even when showBox is false, because its Location positions the
            // arrows and is hit-tested in HasItemSelected.
            UI_TileBox mainAreaBox = new UI_TileBox(ItemGridBorder, GameStatePlayGame.CompleteDarkTileBoxSource);

            //draw big ole box
            if(showBox)
            {
                mainAreaBox.Draw(game);
            }

            if (SplitRatings)
            {
                // Reset every frame, so a click in Update acts only on something hovered during
                // the last Draw.
                mouseOverRating = -1;

                // The sprite id is offset by the current rating, with a separate sprite for rating
                // 0.
                UI_Helpers.DrawSpriteIsMouseOver(game, CurrentStarRating > 0 ? 7571 + CurrentStarRating : 7719, GetRatingPosition());

                for (int a = 0; a < 5; a++)
                {
                    // Builds five star hit boxes side by side, each as wide as the highlight
                    // layout rectangle. Subtracting the layout's rating position and adding
                    // GetRatingPosition lets RatingPositionOverride move the boxes with the rating
                    // sprite. Hovering star a sets mouseOverRating to a + 1, so 1 to 5.
                    Point offset = GetRatingPosition() + UIPositionManager.ItemBox_RatingHighlight.OnScreenPosition - UIPositionManager.ItemBox_Rating.OnScreenPosition;
                    Rectangle tempRect = new Rectangle(offset + new Point((a) * UIPositionManager.ItemBox_RatingHighlight.OnScreenRect.Width, 0), UIPositionManager.ItemBox_RatingHighlight.OnScreenRect.Size);

                    if (GameStatePlayGame.DrawDebug)
                    {
                        game.DrawRectOutline(Color.White, tempRect, 1);
                    }
                    if (tempRect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
                    {
                        mouseOverRating = a + 1;
                    }
                }

                // Two fixed areas at x offsets 15 and 171 from the rating position act as arrows.
                // The left one targets the rating below, with 0 wrapping to 5, and the right one
                // the rating above, with 5 wrapping to 0, the same steps as LeftRating and
                // RightRating. Example: at rating 5 the right area gives 0.
                if (BaseGame.mouseInput.MousePosition.Intersects(new Rectangle(GetRatingPosition() + new Point(15, 7), new Point(36, 29))))
                {
                    mouseOverRating = CurrentStarRating - 1;
                    if (mouseOverRating < 0)
                    {
                        mouseOverRating = 5;
                    }
                }
                else if (BaseGame.mouseInput.MousePosition.Intersects(new Rectangle(GetRatingPosition() + new Point(171, 7), new Point(36, 29))))
                {
                    mouseOverRating = CurrentStarRating + 1;
                    if (mouseOverRating > 5)
                    {
                        mouseOverRating = 0;
                    }
                }
                // Highlights the one hovered star, or all five when the hover target is 0, the
                // all-ratings mode.
                if (mouseOverRating != -1)
                {
                    for (int a = 0; a < 5; a++)
                    {
                        Point offset = GetRatingPosition() + UIPositionManager.ItemBox_RatingHighlight.OnScreenPosition - UIPositionManager.ItemBox_Rating.OnScreenPosition;
                        Rectangle rectRect = new Rectangle(offset + new Point((a) * UIPositionManager.ItemBox_RatingHighlight.OnScreenRect.Width, 0), UIPositionManager.ItemBox_RatingHighlight.OnScreenRect.Size);

                        if (GameStatePlayGame.DrawDebug)
                        {
                            game.DrawRectOutline(Color.White, rectRect, 1);
                        }

                        if (mouseOverRating == a + 1 || mouseOverRating == 0)
                        {
                            UI_Helpers.DrawSprite(game, 7587, rectRect.Location + new Point(0, 2));
                        }
                    }
                }
            }

            if (filterChoices != null)
            {
                mouseOverFilter = -1;
                // Draws one tab per filter, using a different sprite for the chosen one, and
                // records the hovered index in mouseOverFilter. Each tab's icon uses a sprite id
                // offset by its index.
                for (int a = 0; a < filterChoices.Count; a++)
                {
                    if (UI_Helpers.DrawSpriteIsMouseOver(game, a == filterIdx ? 7566 : 7567, UIPositionManager.ItemBox_Filter.OnScreenPosition + new Point((UIPositionManager.ItemBox_Filter.OnScreenRect.Width) * a, 0)))
                    {
                        mouseOverFilter = a;
                    }
                    UI_Helpers.DrawSprite(game, 7590 + a, UIPositionManager.ItemBox_Filter.OnScreenPosition + new Point((UIPositionManager.ItemBox_Filter.OnScreenRect.Width + 2) * a, 0) + new Point(12, 8));
                }

                UI_Helpers.DrawSprite(game, 7581, UIPositionManager.ItemBox_FilterInfo.OnScreenPosition);
                game.DrawStyledString(GetFilterName(), UIPositionManager.ItemBox_FilterText.OnScreenPosition.ToVector2());

                // Controller users see trigger prompts; mouse users see the clickable left and
                // right buttons.
                if (BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawSprite(game, 7579, UIPositionManager.ItemBox_FilterLT.OnScreenPosition);
                }
                else
                {
                    UIPositionManager.ItemBox_FilterLeft.Draw(game);
                }

                if (BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawSprite(game, 7580, UIPositionManager.ItemBox_FilterRT.OnScreenPosition);
                }
                else
                {
                    UIPositionManager.ItemBox_FilterRight.Draw(game);
                }
            }            

            int ItemsOnscreen = LinesOnscreen * ItemsPerRow;
            Point offsetForOperation = Point.Zero;

            // Each visible slot maps to list index LineOffset + setIdx, column setIdx %
            // ItemsPerRow and row setIdx / ItemsPerRow. Example: with 6 per row, LineOffset 6 and
            // setIdx 8, item 14 sits at column 2, row 1, so its cell starts 130 pixels right of
            // and 65 below the grid origin.
            hoveredObjectIdx = -1;
            for (int setIdx = 0; setIdx < ItemsOnscreen; setIdx++)
            {
                int truIdx = LineOffset + setIdx;
                int count = (setIdx / ItemsPerRow);

                // Stops at the end of the list, leaving the remaining slots empty.
                if (currentCategoryList.Count <= truIdx)
                {
                    break;
                }
                // A null entry shows a question mark at the cell centre, plus the selection
                // highlight if it is selected.
                if (currentCategoryList[truIdx] == null)
                {
                    game.DrawStyledString("?", new Vector2((setIdx % ItemsPerRow) * INVENTORY_ITEM_WIDTH_SPACE + ItemGridSize.X + INVENTORY_ITEM_WIDTH / 2, ItemGridSize.Y + count * INVENTORY_ITEM_HEIGHT_SPACE + INVENTORY_ITEM_HEIGHT / 2));
                    if (truIdx == selectedObjectIdx)
                    {
                        if (showBox)
                        {
                            UI_Helpers.DrawItemSelectHighlight(game, new Point((setIdx % ItemsPerRow) * INVENTORY_ITEM_WIDTH_SPACE + ItemGridSize.X + INVENTORY_ITEM_WIDTH / 2, ItemGridSize.Y + count * INVENTORY_ITEM_HEIGHT_SPACE + INVENTORY_ITEM_HEIGHT / 2), new Point(INVENTORY_ITEM_WIDTH / 2, INVENTORY_ITEM_HEIGHT / 2));
                        }
                        else
                        {
                            UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, HIGHLIGHT_SELECT, new Point((setIdx % ItemsPerRow) * INVENTORY_ITEM_WIDTH_SPACE + ItemGridSize.X + INVENTORY_ITEM_WIDTH / 2, ItemGridSize.Y + count * INVENTORY_ITEM_HEIGHT_SPACE + INVENTORY_ITEM_HEIGHT / 2));
                        }
                    }
                }
                else
                {
                    Rectangle itemArea = new Rectangle((setIdx % ItemsPerRow) * INVENTORY_ITEM_WIDTH_SPACE + ItemGridSize.X, ItemGridSize.Y + count * INVENTORY_ITEM_HEIGHT_SPACE, INVENTORY_ITEM_WIDTH, INVENTORY_ITEM_HEIGHT);

                    // A cell that reaches below the grid ends the whole Draw call, so the arrows
                    // and the selected-item label are skipped for that frame.
                    if (itemArea.Bottom > ItemGridSize.Bottom)
                    {
                        return;
                    }

                    // The hover is recorded whenever the mouse is over the cell. The selection
                    // follows it only when the mouse moved this frame, so a still cursor does not
                    // undo keyboard moves.
                    if (!BaseGame.LastUsedController && itemArea.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        hoveredObjectIdx = truIdx;
                        if (BaseGame.mouseInput.GetPositionChange() != Vector2.Zero && UseMouseSelection )
                        {
                            if(selectedObjectIdx != truIdx)
                            {
                                SoundManager.PlaySound("UITick");
                                selectedObjectIdx = truIdx;
                            }
                        }
                    }

                    // A bottle's own sprite replaces the item sprite.
                    Sprite spLooking = BaseGame.allSprites.GetExpandedSprite(currentCategoryList[truIdx].spriteIdx);
                    if (currentCategoryList[truIdx].bottle != null)
                    {
                        spLooking = currentCategoryList[truIdx].bottle.GetSprite();
                    }
                    
                    // With no sprite, only a selected cell draws anything: a highlight around a
                    // fixed 42x44 area centred on the cell.
                    if (spLooking == null)
                    {
                        if (truIdx == selectedObjectIdx)
                        {
                            itemArea.X = itemArea.Center.X - 21;
                            itemArea.Y = itemArea.Center.Y - 22;
                            itemArea.Width = 42;
                            itemArea.Height = 44;

                            if (showBox)
                            {
                                UI_Helpers.DrawItemSelectHighlight(game, itemArea.Center, itemArea.Size / new Point(2) + new Point(6));
                            }
                            else
                            {
                                UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, HIGHLIGHT_SELECT, itemArea.Center - new Point(1));
                            }
                        }
                    }
                    else
                    {
                        // Resizes itemArea to twice the sprite's source size, centred on the cell.
                        // Example: a 16x16 source in a cell whose centre x is 132 gives X 116 and
                        // width 32.
                        itemArea.X = itemArea.Center.X - spLooking.sourcerect.Width;
                        itemArea.Y = itemArea.Center.Y - spLooking.sourcerect.Height;
                        itemArea.Width = (spLooking.sourcerect.Width) * 2;
                        itemArea.Height = (spLooking.sourcerect.Height) * 2;

                        if (truIdx == selectedObjectIdx)
                        {
                            if (showBox)
                            {
                                UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, HIGHLIGHT_SELECT, itemArea.Center - new Point(1));
                                UI_Helpers.DrawItemSelectHighlight(game, itemArea.Center, itemArea.Size / new Point(2) + new Point(6));
                            }
                            else
                            {
                                UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, HIGHLIGHT_SELECT, itemArea.Center - new Point(1));
                            }

                            // Full alpha unless another item is highlighted, then 0.3; unselected
                            // items below use 0.8 and 0.3.
                            game.DrawSprite(spLooking, itemArea, Color.White * ((highlightItemID == currentCategoryList[truIdx].UniqueID || highlightItemID == -1) ? 1f : 0.3f));

                            // When the label will be drawn, itemArea returns to the full cell, so
                            // the label sits 5 pixels under the cell bottom rather than under the
                            // sprite.
                            if(HasItemSelected(mainAreaBox))
                            {
                                itemArea = new Rectangle((setIdx % ItemsPerRow) * INVENTORY_ITEM_WIDTH_SPACE + ItemGridSize.X, ItemGridSize.Y + count * INVENTORY_ITEM_HEIGHT_SPACE, INVENTORY_ITEM_WIDTH, INVENTORY_ITEM_HEIGHT);
                            }

                            offsetForOperation.X = itemArea.Center.X;
                            offsetForOperation.Y = itemArea.Bottom + 5;
                        }
                        else
                        {                            
                            UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7589, itemArea.Center - new Point(1));
                            game.DrawSprite(spLooking, itemArea, Color.White * ((highlightItemID == currentCategoryList[truIdx].UniqueID || highlightItemID == -1) ? 0.8f : 0.3f));
                        }

                        // Per-item stars are drawn when ShowRatings asks for them or in the
                        // all-ratings mode, where the list mixes ratings. Star b is filled when b
                        // is below the item's StarRating. It is raised or lowered by the Y of a
                        // point at angle -b*45 on a radius-10 circle, plus 10, so the five stars
                        // follow a curve above the sprite.
                        if (ShowRatings || CurrentStarRating == 0)
                        {
                            for (int b = 0; b < 5; b++)
                            {
                                float angle = -b * 45;
                                int radiusBump = (int)MonoProtoFramework.VectorMath.GetPositionOnCircle(Vector2.Zero, angle, 10).Y + 10;
                                game.DrawSprite(b < currentCategoryList[truIdx].StarRating ? StarRatingWindow.GetMiniUnlockedStarSprite() : StarRatingWindow.GetMiniLockedStarSprite(), new Rectangle(itemArea.Center.X - 38 + (b * 14), itemArea.Y - 20 + radiusBump, 20, 20), Color.White);
                            }
                        }
                        // Any count other than 1, including 0, gets an x-count label.
                        if (currentCategoryList[truIdx].Count != 1)
                        {
                            game.DrawStyledString("x" + (currentCategoryList[truIdx].Count), new Vector2(itemArea.Center.X, itemArea.Center.Y + INVENTORY_ITEM_HEIGHT / 2));
                        }
                        if (currentCategoryList[truIdx].Sparkle)
                        {
                            // The pulse is created on first draw and stored on the pickup, so it
                            // carries on across frames.
                            if (currentCategoryList[truIdx].pulse == null)
                            {
                                currentCategoryList[truIdx].pulse = new Pulse();
                                currentCategoryList[truIdx].pulse.variation = 24;
                            }

                            currentCategoryList[truIdx].pulse.Draw(game, new Point(itemArea.Center.X, itemArea.Center.Y));
                        }
                    }
                }
            }

            DrawArrows(game, mainAreaBox, ItemsOnscreen);
            // Draws the name box under the selected cell. When showPrice is set it also draws a
            // price box and dish sprite above the cell, from GetPriceToShow; otherwise, with
            // showHaveCount, it draws a box with the inventory count below. showPrice wins when
            // both are set.
            if (HasItemSelected(mainAreaBox))
            {
                UI_Helpers.DrawCenteredMiniBox(game, LootManager.FullItemLookup[GetSelectedItem()].Name, offsetForOperation, true);

                if (showPrice && GetPriceToShow != null)
                {
                    UI_Helpers.DrawCenteredMiniBox(game, GetPriceToShow(GetSelectedItem()) + "   ", offsetForOperation + new Point(0, -INVENTORY_ITEM_HEIGHT - 60));

                    Point offs = offsetForOperation + new Point(-10, -INVENTORY_ITEM_HEIGHT - 30 - 42);
                    UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 25087, offs);//coin dish
                }
                else if (showHaveCount)
                {
                    UI_Helpers.DrawCenteredMiniBox(game, "Have " + GameStatePlayGame.player.Inventory.GetItemIDCount(GetSelectedItem()), offsetForOperation + new Point(0, 40));
                }

                // Debug panel: trait info for the selected item, plus gift debug info when the
                // player targets an NPC; the item name and id are drawn only when the trait info
                // left YBump at 60.
                if (BaseGame.IsDebugEnabled && GameStatePlayGame.DrawItemDebug && IsValidSelection)
                {
                    new UI_TileBox(new Rectangle(BaseGame.GameWindowWidth - 400, 50, 180, 200), GameStatePlayGame.ChatTileBoxSource).Draw(game);

                    int YBump;
                    ItemTraitManager.DrawDebugTraitInfo(game, GetSelectedItem(), out YBump);
                    ScriptSim_NPC animal;
                    if ((animal = GameStatePlayGame.player.TargetedSim as ScriptSim_NPC) != null)
                    {
                        if (YBump == 60)
                        {
                            game.DrawStyledString(LootManager.FullItemLookup[GetSelectedItem()].Name + " " + GetSelectedItem(), new Vector2(BaseGame.GameWindowWidth - 400 + 10, 60), TextStyleEnum.miniReadableSelect, TextAlignment.LEFT);
                        }
                        animal.DrawItemGiftDebug(game, GetSelectedItem(), GetCurrentStarRating(), YBump + 20);
                    }
                }
            }
        }

        /// <summary>
        /// With UseMouseSelection off this is always false, and it also needs the selected id to be
        /// in FullItemLookup. For such an item it is true under controller input. With the mouse
        /// and HighlightSelects off, it is true while the cursor is inside the box; with
        /// HighlightSelects on, only while the cursor is over the selected cell.
        /// </summary>
        private bool HasItemSelected(UI_TileBox mainAreaBox)
        {
            if (UseMouseSelection)
            {
                if (LootManager.FullItemLookup.ContainsKey(GetSelectedItem()))
                {
                    if (BaseGame.LastUsedController || !(HighlightSelects || !(mainAreaBox.Location.Intersects(BaseGame.mouseInput.MousePosition))))
                    {
                        return true;
                    }
                    return HighlightSelects && IsMouseOverSelectedItem;
                }
            }
            return false;
        }

        /// <summary>
        /// Point.Zero means no override, so an override placed at the origin has no effect.
        /// </summary>
        private Point GetRatingPosition()
        {
            return RatingPositionOverride != Point.Zero ? RatingPositionOverride : UIPositionManager.ItemBox_Rating.OnScreenPosition;
        }

        /// <summary>
        /// Two filters get fixed labels; any other uses its enum name.
        /// </summary>
        private string GetFilterName()
        {
            if(currentfilter == FilterForItems.GODDESS_BOON_LIKE_NEWUI)
            {
                return "DESIRED";
            }
            if(currentfilter == FilterForItems.GODDESS_JINX_LIKE_NEWUI)
            {
                return "UNDESIRED";
            }
            return currentfilter.ToString();
        }

        /// <summary>
        /// With the box, static arrow sprites sit outside its right edge: the top one when scrolled
        /// down, the bottom one when more items exist than fit, each brighter while hovered.
        /// Without the box, clickable arrows centred on it set mouseOverUp and mouseOverDown for
        /// Update, and a second sprite is drawn over a hovered one.
        /// </summary>
        private void DrawArrows(BaseGame game, UI_TileBox mainAreaBox, int ItemsOnscreen)
        {
            if (showBox)
            {
                int spr = 4150;

                if (LineOffset > 0)
                {
                    Rectangle DOWN_selectLoc = new Rectangle(mainAreaBox.Location.Right, mainAreaBox.Location.Y + 6, BaseGame.allSprites.sprites[spr].sourceSize.X * 2, BaseGame.allSprites.sprites[spr].sourceSize.Y * 2);
                    game.DrawSprite(BaseGame.allSprites.sprites[spr], DOWN_selectLoc, Color.White * (DOWN_selectLoc.Intersects(BaseGame.mouseInput.MousePosition) ? 1 : 0.8f), 2);
                }

                Rectangle UP_selectLoc = new Rectangle(mainAreaBox.Location.Right, mainAreaBox.Location.Bottom - BaseGame.allSprites.sprites[spr].sourceSize.Y * 2, BaseGame.allSprites.sprites[spr].sourceSize.X * 2, BaseGame.allSprites.sprites[spr].sourceSize.Y * 2);

                if (currentCategoryList.Count > ItemsOnscreen)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[spr], UP_selectLoc, Color.White * (UP_selectLoc.Intersects(BaseGame.mouseInput.MousePosition) ? 1 : 0.8f));
                }
            }
            else
            {
                if (LineOffset > 0)
                {
                    mouseOverUp = UI_Helpers.DrawSpriteIsMouseOver(game, 6327, new Point(mainAreaBox.Location.Center.X - 32, mainAreaBox.Location.Y + 20));
                    if (mouseOverUp)
                    {
                        UI_Helpers.DrawSpriteIsMouseOver(game, 6330, new Point(mainAreaBox.Location.Center.X - 32, mainAreaBox.Location.Y + 20));
                    }
                }
                if (currentCategoryList.Count > ItemsOnscreen)
                {
                    // The down arrow shows while LineOffset is below Count - ItemsPerRow - 1.
                    // Example: with 20 items and 6 per row it shows at offset 12 and is hidden at
                    // 18.
                    if (LineOffset < currentCategoryList.Count - ItemsPerRow - 1)
                    {
                        mouseOverDown = UI_Helpers.DrawSpriteIsMouseOver(game, 6328, new Point(mainAreaBox.Location.Center.X - 32, mainAreaBox.Location.Bottom - 16));
                        if (mouseOverDown)
                        {
                            UI_Helpers.DrawSpriteIsMouseOver(game, 6329, new Point(mainAreaBox.Location.Center.X - 32, mainAreaBox.Location.Bottom - 16));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Written by Draw and DrawArrows and read by the next Update, which turns clicks into
        /// rating and scroll changes.
        /// </summary>
        private int mouseOverRating;
        private bool mouseOverUp;
        private bool mouseOverDown;
    }
}
