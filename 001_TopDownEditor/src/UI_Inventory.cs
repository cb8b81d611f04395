/*
 * Runs the player's inventory screen: pickups are sorted into four tabs by pickup type, shown in a
 * grid with a details panel for the selected entry. Update reads keyboard and gamepad each frame.
 * It closes the screen, cycles tabs, steps the selection with a hold-to-repeat delay and runs the
 * current tab's actions. Draw renders the tabs, grid, sliding panel and hints, and also takes
 * mouse hovers and clicks that change the tab or selection. Both methods index into
 * currentCategoryList, so RefreshList must run after every tab change or removal. ResolutionChange
 * resizes the panel and the row length.
 */
using System.Collections.Generic;

using MonoProtoFramework;
using MonoProtoFramework.GUI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    /// <summary>
    /// A screen built on UI_ScreenBase; setting Finished to true is how every close path in Update
    /// ends it.
    /// </summary>
    public class UI_Inventory : UI_ScreenBase
    {
        /// <summary>
        /// Static, so the value is shared by every inventory screen: seconds the details panel
        /// takes to slide into place after a selection move.
        /// </summary>
        public static double INVENTORY_SLIDE_DURATION = 0.3;
        /// <summary>
        /// Seconds a held direction waits before it steps the selection again, giving one step per
        /// 0.2 s while held.
        /// </summary>
        public static double INVENTORY_HELD_TIME_TILL_MOVE = 0.2;
        /// <summary>
        /// Cells are 50 pixels square on a 65-pixel pitch, leaving a 15-pixel gap between
        /// neighbouring items in both directions.
        /// </summary>
        public static int INVENTORY_ITEM_WIDTH = 50;
        public static int INVENTORY_ITEM_WIDTH_SPACE = 65;
        public static int INVENTORY_ITEM_HEIGHT = 50;
        public static int INVENTORY_ITEM_HEIGHT_SPACE = 65;
        /// <summary>
        /// List order is tab order; selectedCategory indexes this list, and Update and Draw pick
        /// behaviour by each entry's Name string.
        /// </summary>
        List<ItemCategory> Categories = new List<ItemCategory>();
        /// <summary>
        /// Game-time second before which Update ignores navigation and actions; -1 is below any
        /// elapsed time, so input is read at once.
        /// </summary>
        double heldDelay = -1;
        /// <summary>
        /// Game-time second at which the panel slide ends; until then Draw shows only the moving
        /// border.
        /// </summary>
        double completeSlideIn = -1;
        
        // ITEMS_PER_ROW and SELECTED_PANEL_SPACE is dynamic via resolution width
        int ITEMS_PER_ROW = 12;
        /// <summary>
        /// Caps how many entries Draw renders; with 12 per row, 40 is three full rows plus four
        /// cells.
        /// </summary>
        int MAX_ITEMS = 40;
        int CATEGORY_STARTING_X = 40;
        int STARTING_X = 25;
        int STARTING_Y = 90;
        /// <summary>
        /// Height of the grid border; EXTRA_SPACE pads it and the panel, and is taken off the width
        /// in ResolutionChange.
        /// </summary>
        int MAIN_AREA_HEIGHT = 420;
        int SELECTED_PANEL_WIDTH = 400;
        int SELECTED_PANEL_SPACE = 420;
        int EXTRA_SPACE = 50;
        /// <summary>
        /// Pixel distance the details panel travels during its slide.
        /// </summary>
        int MOVE_PANEL = 100;
        int selectedCategory = 0;
        /// <summary>
        /// Index into currentCategoryList, not into the whole inventory, so it is only meaningful
        /// after RefreshList.
        /// </summary>
        int selectedObjectIdx = 0;

        /// <summary>
        /// Grouped entries for the selected tab; an entry may be null, and Draw shows it as "?".
        /// </summary>
        List<PickupableObject> currentCategoryList;

        /// <summary>
        /// Builds the four tabs, each holding the pickup types it shows, then fills the list for
        /// tab 0.
        /// </summary>
        public UI_Inventory(PlayerEntity parent) : base(parent)
        {
            // Food
            Categories.Add(new ItemCategory("Food", 0, 
                new List<PickupType> { PickupType.MADE_FOOD, PickupType.MEAT , PickupType.FRUIT_VEG}));
            // Items
            Categories.Add(new ItemCategory("Items", 0, 
                new List<PickupType> { PickupType.MATERIALS, PickupType.OTHER, PickupType.SEED }));
            // Equipment
            Categories.Add(new ItemCategory("Equipment", 0, 
                new List<PickupType> { PickupType.CLOTHING, PickupType.WEAPON, PickupType.TOOLS }));
            // Book Pages
            Categories.Add(new ItemCategory("Book Pages", 0, new List<PickupType> { PickupType.PROVERB, PickupType.RECIPE }));

            // Runs before the button-slot loop below, so the list it builds is computed before
            // those items are added.
            RefreshList(); // include inventory for this category

            // Mapping items only exists in buttonSlot list
            foreach ( PickupableObject p in parent.buttonSlots.GetInventoryItems() ) 
            {
                // Moves each item held only in the button slots into the inventory so it can
                // appear in these tabs.
                parent.Inventory.Add(p, true);
            }
        }

        /// <summary>
        /// Runs each frame. Closing, tab cycling and the delayed navigation/action block are
        /// checked in that order, and nothing returns early.
        /// </summary>
        internal override void Update()
        {
            // Set every frame while the screen is open.
            BaseGame.EnableBlur = true;

            // Only marks the screen finished; the rest of Update still runs this frame, so B on
            // the Equipment tab also rebinds B below.
            if (BaseGame.WasKeyPressed(Keys.Escape) || BaseGame.WasButtonPressed(Buttons.B)
                || BaseGame.WasKeyPressed(Keys.I) || BaseGame.WasKeyPressed(Keys.B)
                || BaseGame.WasKeyPressed(Keys.Space) || BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                this.Finished = true;
            }

            // && binds tighter than ||, so this reads as LB, or Tab together with Shift.
            if (BaseGame.WasButtonPressed(Buttons.LeftShoulder) || 
                BaseGame.WasKeyPressed(Keys.Tab) && BaseGame.IsShiftDown())
            {
                selectedCategory--;
                if ( selectedCategory < 0 ) 
                { 
                    // Wraps backwards: from tab 0, the decrement gives -1, which becomes Count - 1
                    // = 3.
                    selectedCategory = Categories.Count - 1; 
                }

                SoundManager.PlaySound("UITick");
                // The selection index is kept as it is and is wrapped against the new list further
                // down.
                RefreshList(); // include inventory for this category
            }
            else if (BaseGame.WasButtonPressed(Buttons.RightShoulder) ||
                BaseGame.WasKeyPressed(Keys.Tab) && !BaseGame.IsShiftDown())
            {
                selectedCategory++;
                if (selectedCategory >= Categories.Count) 
                { 
                    selectedCategory = 0; 
                }

                SoundManager.PlaySound("UITick");
                RefreshList(); // include inventory for this category
            }

            // Toggle Actions and Item Selects
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
            {
                // Stick and key input are summed. Holding the stick right while D is down steps
                // twice, from 3 to 5.
                StickDirection targetdir = BaseGame.GetLeftStickAsDirection();
                switch (targetdir)
                {
                    case StickDirection.LEFT:
                        selectedObjectIdx--;
                        break;
                    case StickDirection.RIGHT:
                        selectedObjectIdx++;
                        break;
                    case StickDirection.UP:
                        selectedObjectIdx -= ITEMS_PER_ROW;
                        break;
                    case StickDirection.DOWN:
                        selectedObjectIdx += ITEMS_PER_ROW;
                        break;
                    case StickDirection.NONE:
                    default:
                        break;
                }

                // Rows are ITEMS_PER_ROW apart, so vertical moves add or subtract a whole row
                // length.
                if (BaseGame.IsKeyDown(Keys.Down) || BaseGame.IsKeyDown(Keys.S)) { selectedObjectIdx += ITEMS_PER_ROW; }
                if (BaseGame.IsKeyDown(Keys.Up) || BaseGame.IsKeyDown(Keys.W)) { selectedObjectIdx -= ITEMS_PER_ROW; }
                if (BaseGame.IsKeyDown(Keys.Left) || BaseGame.IsKeyDown(Keys.A)) { selectedObjectIdx--; }
                if (BaseGame.IsKeyDown(Keys.Right) || BaseGame.IsKeyDown(Keys.D)) { selectedObjectIdx++; }

                // Any movement blocks further input for INVENTORY_HELD_TIME_TILL_MOVE and restarts
                // the panel slide from its start.
                if (targetdir != StickDirection.NONE || MovementKeyDown())
                {
                    SoundManager.PlaySound("UITick");

                    // Hold Scroll block
                    heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + INVENTORY_HELD_TIME_TILL_MOVE;
                    completeSlideIn = BaseGame.gametime.TotalGameTime.TotalSeconds + INVENTORY_SLIDE_DURATION;
                }
                else
                {
                    // When nothing is held, the delay clears so the next press acts on the same
                    // frame.
                    heldDelay = -1;
                }

                // Wraps rather than clamps. With 5 items, 12 per row and index 3: up gives -9,
                // which becomes 4; down gives 15, which becomes 0. An empty list leaves -1 or 0,
                // hence the guards below.
                if (selectedObjectIdx < 0) { selectedObjectIdx = currentCategoryList.Count - 1; }
                if (selectedObjectIdx >= currentCategoryList.Count) { selectedObjectIdx = 0; }

                // Food and Items get hold, use and discard; Book Pages gets no actions here.
                if (Categories[selectedCategory].Name != "Equipment" && Categories[selectedCategory].Name != "Book Pages")
                {
                    // No usable actions on these categories.
                    // Interact behavior here
                    if (currentCategoryList.Count > selectedObjectIdx && selectedObjectIdx != -1)
                    {
                        // Hands the selected item to the button slots and closes the screen.
                        if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasKeyPressed(Keys.E))
                        {
                            _parent.buttonSlots.AddMapping(currentCategoryList[selectedObjectIdx], true, false);
                            this.Finished = true;
                        }

                        if (BaseGame.WasButtonPressed(Buttons.Y) || BaseGame.WasKeyPressed(Keys.R))
                        {
                            // Only food is consumed: the player reacts to it first, then one is
                            // removed, which refreshes the list.
                            if (currentCategoryList[selectedObjectIdx].IsFood())
                            {
                                _parent.ReactToUse(currentCategoryList[selectedObjectIdx]);
                                RemoveOneOfSelectedObject();
                            }
                        }

                        if (BaseGame.WasButtonPressed(Buttons.X) || BaseGame.WasKeyPressed(Keys.X))
                        {
                            // Discards without any use effect.
                            RemoveOneOfSelectedObject();

                        }
                    }
                }
                else if (Categories[selectedCategory].Name == "Equipment")
                {
                    // Same bounds guard as above, since the index can be -1 on an empty list.
                    if (currentCategoryList.Count > selectedObjectIdx && selectedObjectIdx != -1)
                    {
                        if (BaseGame.WasButtonPressed(Buttons.X) || BaseGame.WasKeyPressed(Keys.D1))
                        {
                            // Looks up the slot mapping already stored under the item's name and
                            // assigns it to the X button; the two blocks below do the same for Y
                            // and B.
                            GameStatePlayGame.player.buttonSlots.SetNewMapping(Buttons.X,
                                GameStatePlayGame.player.buttonSlots.GetMapping(currentCategoryList[selectedObjectIdx].Name));
                        }

                        if (BaseGame.WasButtonPressed(Buttons.Y) || BaseGame.WasKeyPressed(Keys.D2))
                        {
                            GameStatePlayGame.player.buttonSlots.SetNewMapping(Buttons.Y,
                                GameStatePlayGame.player.buttonSlots.GetMapping(currentCategoryList[selectedObjectIdx].Name));
                        }

                        if (BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.D3))
                        {
                            GameStatePlayGame.player.buttonSlots.SetNewMapping(Buttons.B,
                                GameStatePlayGame.player.buttonSlots.GetMapping(currentCategoryList[selectedObjectIdx].Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected entry from the player's pickups, rebuilds the list, then pulls the
        /// index back if it now points past the end. With 3 items at index 2, removal leaves 2
        /// items and index 1.
        /// </summary>
        private void RemoveOneOfSelectedObject()
        {
            _parent.Inventory.pickups.Remove(currentCategoryList[selectedObjectIdx]);
            RefreshList();

            // At index 0, an emptied list keeps the index at 0; callers guard on Count before
            // reading.
            if (selectedObjectIdx > 0 && currentCategoryList.Count <= selectedObjectIdx)
            {
                selectedObjectIdx--;
            }
        }

        /// <summary>
        /// Lists the same eight keys Update steps with, so held keys get the same repeat delay as
        /// the stick.
        /// </summary>
        private bool MovementKeyDown()
        {
            return BaseGame.IsKeyDown(Keys.Up) || BaseGame.IsKeyDown(Keys.Down) ||
                BaseGame.IsKeyDown(Keys.Left) || BaseGame.IsKeyDown(Keys.Right) ||
                BaseGame.IsKeyDown(Keys.W) || BaseGame.IsKeyDown(Keys.S) ||
                BaseGame.IsKeyDown(Keys.A) || BaseGame.IsKeyDown(Keys.D);
        }

        #region Draw

        /// <summary>
        /// Draws in layers: tabs, grid border, items, details panel, hints, then the mouse marker.
        /// Mouse clicks on tabs and cells are handled here, not in Update.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            // Gui element collection
            game.DrawColoredRectangle(new Rectangle(CATEGORY_STARTING_X - 5, 18, 700, 30), Color.SaddleBrown);
            // Labels for the shoulder buttons that cycle tabs, placed just outside either end of
            // the 700-pixel bar.
            game.DrawOutlinedString("LB", new Vector2(CATEGORY_STARTING_X - 30, 20), Color.Black, Color.White);
            game.DrawOutlinedString("RB", new Vector2(CATEGORY_STARTING_X + 700 + 10, 20), Color.Black, Color.White);
            for (int i = 0; i < Categories.Count; i++)
            {
                // Tabs sit on a 140-pixel pitch and are 130 wide; the fourth ends at x = 40 +
                // 3*140 + 130 = 590, inside the bar.
                Rectangle buttonRect = new Rectangle(CATEGORY_STARTING_X + i * (100 + 40), 20, 130, 25);

                Categories[i].Draw(game, buttonRect, i == selectedCategory);
                
                if (buttonRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Yellow * 0.5f, buttonRect, 1);
                    // A click switches tabs and refreshes but keeps the item index, which Update
                    // wraps on its next pass.
                    if (BaseGame.mouseInput.mouseLeftClicked)
                    {
                        selectedCategory = i;
                        RefreshList();
                    }
                }
            }

            // The border grows with the row length. At 12 per row it is 12*65 + 50 = 830 wide,
            // starting 24 pixels above and left of the first cell.
            UI_Border uITitleScreen = new UI_Border(new Rectangle(STARTING_X-24, STARTING_Y-24,
                 ITEMS_PER_ROW * (INVENTORY_ITEM_WIDTH_SPACE) + EXTRA_SPACE, MAIN_AREA_HEIGHT + EXTRA_SPACE), Color.SaddleBrown);
            uITitleScreen.Draw(game);

            // Texture Group at Mouse
            string mouseOverString = "";
            for (int i = 0; i < MAX_ITEMS && i < currentCategoryList.Count; i++)
            {
                // Cell position comes from the index. With 12 per row, i = 13 is row 1, column 1,
                // at x = 25 + 65 = 90, y = 90 + 65 = 155.
                int row = i / ITEMS_PER_ROW;

                if (currentCategoryList[i] == null)
                {
                    // A null entry is shown as a centred "?"; it gets an outline when selected but
                    // never a hover tooltip.
                    game.DrawString("?", new Vector2((i % ITEMS_PER_ROW) * INVENTORY_ITEM_WIDTH_SPACE + STARTING_X + INVENTORY_ITEM_WIDTH / 2, STARTING_Y + row * INVENTORY_ITEM_HEIGHT_SPACE + INVENTORY_ITEM_HEIGHT / 2), Color.White, true);

                    if (i == selectedObjectIdx)
                    {
                        game.DrawRectOutline(Color.Gold, new Rectangle((i % ITEMS_PER_ROW) * INVENTORY_ITEM_WIDTH_SPACE + STARTING_X, STARTING_Y + row * INVENTORY_ITEM_HEIGHT_SPACE, INVENTORY_ITEM_WIDTH, INVENTORY_ITEM_HEIGHT), 1);
                    }
                }
                else
                {
                    Rectangle currentSprite = new Rectangle((i % ITEMS_PER_ROW) * INVENTORY_ITEM_WIDTH_SPACE + STARTING_X, STARTING_Y + row * INVENTORY_ITEM_HEIGHT_SPACE, INVENTORY_ITEM_WIDTH, INVENTORY_ITEM_HEIGHT);

                    if (currentSprite.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        game.DrawRectOutline(Color.Yellow * 0.5f, currentSprite, 1);

                        // Clicking a cell selects it directly without starting the panel slide.
                        if (BaseGame.mouseInput.mouseLeftClicked) { selectedObjectIdx = i; }

                        // The tooltip is only set for hovered items other than the selected one,
                        // whose name already appears in the panel.
                        if (selectedObjectIdx != i)
                        {
                            mouseOverString = currentCategoryList[i].Name;
                        }
                    }

                    if (i == selectedObjectIdx)
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentCategoryList[i].spriteIdx), currentSprite, Color.White);
                        game.DrawRectOutline(Color.Gold, currentSprite, 1);
                    }
                    else
                    {
                        // Unselected items are drawn at half opacity so the selected one stands
                        // out.
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentCategoryList[i].spriteIdx), currentSprite, Color.White * 0.5f);
                    }

                    // A stack count is drawn at the cell's top-right corner for any count other
                    // than 1.
                    if (currentCategoryList[i].Count != 1)
                    {
                        game.DrawOutlinedString("x" + currentCategoryList[i].Count, new Vector2(currentSprite.Right, currentSprite.Top), Color.White, Color.Black, GlobalFonts.GUIFontSmall);
                    }
                }
            }

            // Right hand panel
            // Details panel of selected element
            if (selectedObjectIdx >= 0 && (currentCategoryList.Count > selectedObjectIdx))
            {
                int selectedPanelStartY = STARTING_Y - 24;

                // During the slide window the border is drawn alone. Its x starts MOVE_PANEL to
                // the right and eases back: at 0 s the offset is 100 px, at 0.3 s it is 0.
                if (BaseGame.gametime.TotalGameTime.TotalSeconds < completeSlideIn)
                {
                    // Slide In animation not yet complete
                    // Slide In MovingRect
                    UI_Border uiSelectedPanelM = new UI_Border(new Rectangle(
                        BaseGame.GameWindowWidth - SELECTED_PANEL_SPACE + MOVE_PANEL -
                        (int)(PennerDoubleAnimation.QuadEaseOut(BaseGame.gametime.TotalGameTime.TotalSeconds - (completeSlideIn - INVENTORY_SLIDE_DURATION), 0, MOVE_PANEL, INVENTORY_SLIDE_DURATION))
                        , selectedPanelStartY, SELECTED_PANEL_WIDTH, MAIN_AREA_HEIGHT + EXTRA_SPACE), Color.SaddleBrown);
                    uiSelectedPanelM.Draw(game);
                }
                else
                {
                    DrawSelectedItemPanel(game, selectedPanelStartY);
                }
            }

            DrawButtonChoicesForSelected(game);

            // Controller wording applies only when the controller was last used and mouse override
            // is off; the same test picks the keys in the hints.
            game.DrawOutlinedString(BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride ? "B to Close" : "RMB to Close",
                new Vector2(BaseGame.PixelWindowRect.Width - 140,BaseGame.PixelWindowRect.Height - 45), Color.Black, Color.White);

            // Draws an 8-pixel marker at the mouse and the hover tooltip collected in the grid
            // loop.
            if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
            {
                game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.Location, new Point(8)), 
                    Color.White * 0.5f);
                if (mouseOverString != "")
                {
                    game.DrawTooltip(mouseOverString, BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(20, 20));
                }
            }
        }

        /// <summary>
        /// Static, so it can be called without an inventory screen; it reads the global player's
        /// brass and places the icon left of the number, 230 pixels in from the right edge.
        /// </summary>
        public static void DrawBrassCounter(BaseGame game)
        {
            int y = 15;
            int x = BaseGame.GameWindowWidth - 230;
            game.DrawFullOutlinedString("" + GameStatePlayGame.player.BrassCount, new Vector2(x + 25, y + 5), Color.White, Color.DarkMagenta);
            game.DrawBackgroundTexture(PlayerEntity.dpadBagIdx, new Rectangle(x + 1, y + 4, 24, 24), Color.White);
        }

        /// <summary>
        /// Equipment shows the button slot icons instead of a hint bar, Book Pages shows nothing,
        /// and the two other tabs get the hold/use/discard labels.
        /// </summary>
        private void DrawButtonChoicesForSelected(BaseGame game)
        {
            if (Categories[selectedCategory].Name == "Equipment")
            {
                GameStatePlayGame.player.buttonSlots.DrawActionIcons(game, Buttons.Back);
                return;
            }
            else if (Categories[selectedCategory].Name == "Book Pages")
            {
                return;
            }

            // A 340-pixel bar a fifth of the way across and 50 pixels above the bottom; the labels
            // sit 20, 130 and 240 pixels into it.
            game.DrawColoredRectangle(new Rectangle(BaseGame.GameWindowWidth / 5, BaseGame.GameWindowHeight - 50, 340, 30), Color.DarkRed);

            game.DrawOutlinedString(GetHoldKey() + " - Hold",
                new Vector2(BaseGame.GameWindowWidth / 5 + 20, BaseGame.GameWindowHeight - 45),
                Color.Green, Color.Black);

            game.DrawOutlinedString(GetUseKey() + " - Use",
                new Vector2(BaseGame.GameWindowWidth / 5 + 130, BaseGame.GameWindowHeight - 45),
                Color.Yellow, Color.Black);

            game.DrawOutlinedString(GetDiscardKey() + " - Discard",
                new Vector2(BaseGame.GameWindowWidth / 5 + 240, BaseGame.GameWindowHeight - 45),
                Color.Blue, Color.Black);
        }

        /// <summary>
        /// Every branch returns "X", because X discards on both the gamepad and the keyboard.
        /// </summary>
        private string GetDiscardKey()
        {
            if (BaseGame.LastUsedController)
            {
                if (GameStatePlayGame.MouseOverride)
                {
                    return "X";
                }
                return "X";
            }
            return "X";
        }

        /// <summary>
        /// Matches the use bindings in Update: Y on the gamepad, R on the keyboard.
        /// </summary>
        private string GetUseKey()
        {
            if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
            {
                return "Y";
            }
            return "R";
        }

        /// <summary>
        /// Matches the hold bindings in Update: A on the gamepad, E on the keyboard.
        /// </summary>
        private string GetHoldKey()
        {
            if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
            {
                return "A";
            }
            return "E";
        }

        /// <summary>
        /// Draws the resting panel at SELECTED_PANEL_SPACE from the right edge. Name and
        /// description come first, then recipe output, traits and stars, or a skill bar, depending
        /// on tab.
        /// </summary>
        private void DrawSelectedItemPanel(BaseGame game, int selectedPanelStartY)
        {
            // Panel Start Rect
            int panelStartX = BaseGame.GameWindowWidth - SELECTED_PANEL_SPACE;
            int textStart = BaseGame.GameWindowWidth - SELECTED_PANEL_SPACE + 15;
            UI_Border uiSelectedPanel = new UI_Border(new Rectangle(panelStartX, selectedPanelStartY, SELECTED_PANEL_WIDTH, MAIN_AREA_HEIGHT + EXTRA_SPACE), Color.SaddleBrown);
            uiSelectedPanel.Draw(game);

            // Item info in Panel
            if (currentCategoryList[selectedObjectIdx] == null)
            {
                return;
            }

            game.DrawOutlinedString(currentCategoryList[selectedObjectIdx].Name,
                new Vector2(textStart, selectedPanelStartY + 10), Color.White, Color.Black);

            game.DrawWrappedString(currentCategoryList[selectedObjectIdx].Description,
                new Vector2(textStart, selectedPanelStartY + 50), Color.White, SELECTED_PANEL_WIDTH - 30);

            if (Categories[selectedCategory].Name == "Book Pages" && currentCategoryList[selectedObjectIdx].pickupType == PickupType.RECIPE)
            {
                // Recipe pages are matched to recipes by offset from the ID of "Sleepers Zest".
                // The page with that ID plus 2 shows recipes[2]'s result, so page IDs must follow
                // the recipe list's order.
                game.DrawWrappedString(LootManager.FullItemList[
                    RecipeManager.recipes[currentCategoryList[selectedObjectIdx].UniqueID - LootManager.GetIDFromName("Sleepers Zest")].result].Description,
                    new Vector2(textStart, selectedPanelStartY + 180), Color.Gold, SELECTED_PANEL_WIDTH - 20);
            }

            if (Categories[selectedCategory].Name != "Book Pages")
            {
                // ITEM TRAITS
                int textHeader = selectedPanelStartY + 200;
                int startTraitLines = textHeader;
                // Items with a trait conversion list every possible trait 25 pixels apart; other
                // items show their one assigned trait.
                if (LootManager.TraitConversions.ContainsKey(currentCategoryList[selectedObjectIdx].UniqueID))
                {
                    game.DrawString("Potential Traits", new Vector2(panelStartX + 20, textHeader + 30), Color.White);

                    foreach (var trait in LootManager.TraitConversions[currentCategoryList[selectedObjectIdx].UniqueID].traitsForBaseObject)
                    {
                        game.DrawString(_parent.TraitDisplay(trait), new Vector2(panelStartX + 50, startTraitLines), Color.White);

                        startTraitLines += 25;
                    }
                }
                else
                {
                    // One known trait
                    game.DrawString(_parent.TraitDisplay(currentCategoryList[selectedObjectIdx].trait), new Vector2(panelStartX + 50, startTraitLines), Color.White);
                }

                // Stars are spaced a seventh of the panel width apart. At width 280 that is 40 px,
                // with five stars at 40 to 200 px, drawn 30 pixels below the last trait line.
                int qualitySize = SELECTED_PANEL_WIDTH / 7;
                int qualityStarsStartY = startTraitLines + 30;
                game.DrawGUITexture(GUIControlBase.STAR, new Rectangle(panelStartX + qualitySize, qualityStarsStartY, 30, 30), Color.Gold);
                game.DrawGUITexture(GUIControlBase.EMPTY_STAR, new Rectangle(panelStartX + qualitySize * 2, qualityStarsStartY, 30, 30), Color.White);
                game.DrawGUITexture(GUIControlBase.EMPTY_STAR, new Rectangle(panelStartX + qualitySize * 3, qualityStarsStartY, 30, 30), Color.White);
                game.DrawGUITexture(GUIControlBase.EMPTY_STAR, new Rectangle(panelStartX + qualitySize * 4, qualityStarsStartY, 30, 30), Color.White);
                game.DrawGUITexture(GUIControlBase.EMPTY_STAR, new Rectangle(panelStartX + qualitySize * 5, qualityStarsStartY, 30, 30), Color.White);
            }

            if (Categories[selectedCategory].Name == "Equipment")
            {
                Rectangle barRect = new Rectangle(textStart, selectedPanelStartY + 314, SELECTED_PANEL_WIDTH - 30, 16);

                Skill linkedSkill = null;
                // Skills are chosen by exact item name; any other equipment leaves linkedSkill
                // null, so no bar is drawn.
                if (currentCategoryList[selectedObjectIdx].Name == "Spade")
                {
                    linkedSkill = _parent.skillData.Explorer;
                }
                else if (currentCategoryList[selectedObjectIdx].Name == "Sickle")
                {
                    linkedSkill = _parent.skillData.CropFarmer;
                }
                else if (currentCategoryList[selectedObjectIdx].Name == "Lute")
                {
                    linkedSkill = _parent.skillData.Bard;
                }
                else if (currentCategoryList[selectedObjectIdx].Name == "Slingshot")
                {
                    linkedSkill = _parent.skillData.Rogue;
                }
                else if (currentCategoryList[selectedObjectIdx].Name == "Fishing Rod")
                {
                    linkedSkill = _parent.skillData.Fisherman;
                }
                else if (currentCategoryList[selectedObjectIdx].Name == "Glass Jar")
                {
                    linkedSkill = _parent.skillData.Naturalist;
                }

                if (linkedSkill != null)
                {
                    game.DrawOutlinedString(linkedSkill.UIString(), new Vector2(panelStartX + 30, selectedPanelStartY + 290), Color.White, Color.Black);

                    game.DrawColoredRectangle(barRect, Color.White);
                    game.DrawRectOutline(Color.Black, barRect, 1);

                    // Scales the filled bar by progress toward the next level. A 370-pixel bar
                    // with 30 of 120 XP fills (int)(370 * 0.25) = 92 pixels.
                    barRect.Width = (int)(barRect.Width * ((float)linkedSkill.CurrentXP / (float)linkedSkill.XPToLevel));
                    game.DrawColoredRectangle(barRect, Color.Blue);
                }
            }
        }
        #endregion

        internal override void ResolutionChange()
        {
            // The panel takes a third of the window, up to 300 pixels. At 1280 wide, 426 is capped
            // to 300, leaving a width of 280.
            SELECTED_PANEL_SPACE = System.Math.Min(BaseGame.GameWindowWidth / 3, 300);
            SELECTED_PANEL_WIDTH = SELECTED_PANEL_SPACE - 20;
            
            // The remaining width is divided by the 65-pixel pitch and truncated. At 1280 wide,
            // (1280 - 300 - 50) / 65 = 14.3, giving 14 per row.
            ITEMS_PER_ROW = (int)(((BaseGame.GameWindowWidth - SELECTED_PANEL_SPACE - EXTRA_SPACE)) / ((float)INVENTORY_ITEM_HEIGHT_SPACE)); 
        }

        internal void RefreshList()
        {
            // Rebuilds the list from the inventory using the selected tab's pickup types; any
            // index held across this call may now point elsewhere.
            currentCategoryList = _parent.Inventory.GetGroupedItemsForCategory(Categories[selectedCategory].pickupTypes);
        }
    } 

    /// <summary>
    /// One inventory tab: its label, a sprite index and the pickup types it gathers.
    /// </summary>
    public class ItemCategory
    {
        public string Name;
        public int spriteIdx;
        public List<PickupType> pickupTypes;
        public int FilterEnum = -1;

        public ItemCategory(string name, int sprite, List<PickupType> inPickupTypes)
        {
            Name = name;
            spriteIdx = sprite;
            pickupTypes = inPickupTypes;
        }

        /// <summary>
        /// A dark red box with the label inset by 5 by 2 pixels; the selected tab gets a 3-pixel
        /// yellow outline.
        /// </summary>
        internal void Draw(BaseGame game, Rectangle location, bool selected)
        {
            game.DrawColoredRectangle(location, Color.DarkRed);
            game.DrawOutlinedString(Name, new Vector2(location.X + 5, location.Y + 2), Color.White, Color.Black);

            if (selected)
            {
                game.DrawRectOutline(Color.Yellow, location, 3);
            }
        }
    }
}
