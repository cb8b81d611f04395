/*
 * Drives a three-slot cooking screen in four steps: choosing a known recipe, filling ingredient
 * slots, cooking, and showing the dish that results. RecipeUpdate and PressUp/PressDown move
 * through a grid of recipe indices. Accepting a recipe that the inventory can cover calls
 * SetRecipe, which loads each slot with matching inventory items and switches to PREP. In PREP,
 * PrepUpdate handles slot choice, the scroll wheel and the start button, then hands off to the
 * abstract PrepForCookingState before entering COOKING. CreateDinner turns the inPot list into
 * Dinner and stamps the time that DrawDinner uses for its fade. Draw methods set the mouseOver
 * flags that the update methods read on later frames.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace TopDownEditor
{
    /// <summary>
    /// Derived screens supply PressLeft, PressRight and PrepForCookingState. They also call the
    /// protected update and draw helpers, because the Draw, Update and ResolutionChange overrides
    /// here are empty.
    /// </summary>
    public abstract class UI_CookingBase : UI_ScreenBase
    {
        public UI_CookingBase(PlayerEntity parent)
            : base(parent)
        {
           
        }

        /// <summary>
        /// Returns the screen to recipe selection with no dish and no display time. It refills the
        /// first three slots from the freshly filtered inventory, so slotsToFill must already hold
        /// at least three entries. It also sets Finished.
        /// </summary>
        protected void Reset()
        {
            Dinner = null;
            StartDinnerDisplay = -1;
            state = CookingState.RECIPE_SELECT;
            selectedSlot = 0;
            // The filtered list must be rebuilt before it is handed to the slots, or they would be
            // loaded with stale inventory contents.
            UpdateFilteredList();
            slotsToFill[0].ResetList(_parent.Inventory.filteredList, true);
            slotsToFill[1].ResetList(_parent.Inventory.filteredList, true);
            slotsToFill[2].ResetList(_parent.Inventory.filteredList, true);

            Finished = true;
        }

        public override void Cleanup()
        {
            // Stops and disposes any looping sound instance and nulls it, so the next Cleanup does
            // not touch a disposed instance. It also puts the state back to recipe selection.
            base.Cleanup();

            state = CookingState.RECIPE_SELECT;
            if (sound != null)
            {
                sound.Stop();
                sound.Dispose();
                sound = null;
            }
        }

        protected override string InitHelp()
        {
            return "StoveHELP";
        }

        /// <summary>
        /// True once at least one item has been moved into the pot. The list is emptied again by
        /// CreateDinner.
        /// </summary>
        internal bool HasStuffInPot()
        {
            return inPot.Count > 0;
        }

        /// <summary>
        /// A GetSprite result of -1 marks an empty slot. Only the first three slots are checked,
        /// which is enough to decide whether the start-cooking control is offered.
        /// </summary>
        protected bool HasAtLeastOneIngredient()
        {
            if (slotsToFill[0].GetSprite() != -1 || slotsToFill[1].GetSprite() != -1 || slotsToFill[2].GetSprite() != -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Selects the lowest-index slot that still holds a valid item. If none does, selectedSlot
        /// keeps its previous value.
        /// </summary>
        protected void PickFirstFilledSlot()
        {
            for (int i = 0; i < slotsToFill.Count; ++i)
            {
                if (slotsToFill[i].HasValidItem())
                {
                    selectedSlot = i;
                    return;
                }
            }
        }

        /// <summary>
        /// True when no slot still holds a valid item, meaning every selected ingredient has left
        /// the slots. This is also true when slotsToFill is empty.
        /// </summary>
        protected bool AllInPot()
        {
            for (int i = 0; i < slotsToFill.Count; ++i)
            {
                if (slotsToFill[i].HasValidItem())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves the current pot contents into Dinner, records a MAKE event, empties the pot and
        /// starts the result-display timer. It must run before DrawDinner, which dereferences
        /// Dinner.
        /// </summary>
        protected void CreateDinner()
        {
            // A null result means the pot contents match no recipe.
            Dinner = RecipeManager.CheckForMix(inPot);
            if (Dinner == null)
            {
                // A failed mix still yields an item, so DrawDinner always has a non-null Dinner to
                // show. The MAKE event is logged with 0 instead of an item ID.
                Dinner = LootManager.GetNewPickupableBasedOnID(71);
                SoundManager.PlaySound("FailedCook");
                GameStatePlayGame.player.eventsController.Add(EventType.MAKE, 0);//failed!
            }
            else
            {
                // The star sum is integer-divided by a fixed 3. For example, ratings 3, 4 and 5
                // sum to 12 and give 4, while ratings 2, 2 and 3 sum to 7 and give 2.
                int totalrating = 0;
                for (int i = 0; i < inPot.Count; ++i)
                {
                    totalrating += inPot[i].StarRating;
                }
                totalrating /= 3;

                // With this pendant ID equipped, Next(100) < 10 gives a 10% chance of one extra
                // star before the rounding step below.
                if (GameStatePlayGame.saveData.PlayerData.EquippedPendant == 852)
                {
                    totalrating += BaseGame.randgenerator.Next(100) < 10 ? 1 : 0; 
                }

                // The remainder of the base value mod 3 sets the chance of one bonus star. Next(4)
                // returns 0 to 3, so a remainder of 1 wins on 2 or 3 (50%) and a remainder of 2
                // wins only on 3 (25%). A base of 4 has remainder 1 and becomes 5 half the time.
                // Values above 5 are capped at 5.
                Dinner.StarRating = Math.Min(5, totalrating % 3 > 0 
                    ? totalrating + (BaseGame.randgenerator.Next(4) > totalrating % 3 ? 1 : 0) 
                    : totalrating);

                GameStatePlayGame.player.eventsController.Add(EventType.MAKE, Dinner.UniqueID);
            }

            // Clearing the pot here keeps HasStuffInPot false until new ingredients are added.
            inPot.Clear();

            // DrawDinner measures elapsed seconds from this stamp to drive its two-second white
            // fade.
            StartDinnerDisplay = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        /// <summary>
        /// Turns held keyboard, D-pad or left-stick input into repeated PressLeft/Right/Up/Down
        /// calls. The first frame of a hold fires at once, and further presses fire whenever
        /// HoldCount reaches a multiple of HOLD_COUNT. With HOLD_COUNT 20, calls 1, 20, 40 and so
        /// on fire. Releasing every input resets HoldCount to 0.
        /// </summary>
        protected void DirectionKeyCheck()
        {
            if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT)
                || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight)
                || BaseGame.currentGamePadState.ThumbSticks.Left.X > 0
                || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT)
                || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft)
                || BaseGame.currentGamePadState.ThumbSticks.Left.X < 0
                || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP)
                || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp)
                || BaseGame.currentGamePadState.ThumbSticks.Left.Y < 0
                || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN)
                || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown)
                || BaseGame.currentGamePadState.ThumbSticks.Left.Y > 0)
            {
                // Only one direction fires per step, in the priority left, right, up, down.
                if (HoldCount == 0)
                {
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT)
                        || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft)
                        || BaseGame.currentGamePadState.ThumbSticks.Left.X < 0)
                    {
                        PressLeft();
                    }
                    else if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT)
                        || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight)
                        || BaseGame.currentGamePadState.ThumbSticks.Left.X > 0)
                    {
                        PressRight();
                    }
                    else if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP)
                        || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp)
                        || BaseGame.currentGamePadState.ThumbSticks.Left.Y > 0)
                    {
                        PressUp();
                    }
                    else if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN)
                         || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown)
                        || BaseGame.currentGamePadState.ThumbSticks.Left.Y < 0)
                    {
                        PressDown();
                    }
                }


                // Incrementing before the modulo test keeps the first call (HoldCount 0) from also
                // counting as a repeat.
                HoldCount++;


                if (HoldCount % HOLD_COUNT == 0)
                {
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT)
                         || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft)
                        || BaseGame.currentGamePadState.ThumbSticks.Left.X < 0)
                    {
                        PressLeft();
                    }
                    else if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT)
                         || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight)
                        || BaseGame.currentGamePadState.ThumbSticks.Left.X > 0)
                    {
                        PressRight();
                    }
                    else if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP)
                         || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp)
                        || BaseGame.currentGamePadState.ThumbSticks.Left.Y > 0)
                    {
                        PressUp();
                    }
                    else if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN)
                         || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown)
                        || BaseGame.currentGamePadState.ThumbSticks.Left.Y < 0)
                    {
                        PressDown();
                    }
                }
            }
            else
            {
                // Resetting on release makes the next press fire immediately instead of waiting
                // for the repeat interval.
                HoldCount = 0;
            }
        }

        /// <summary>
        /// Per-frame input handling while ingredient slots are being filled. It must run only in
        /// PREP because PressUp/PressDown branch on state.
        /// </summary>
        protected void PrepUpdate()
        {
            if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                Finished = true;
            }

            // Reopening the recipe book first clamps selectedRecipe into range: a negative index
            // becomes 0, and a past-the-end index becomes the last one when any recipes are known.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED)
                || (mouseOverBook && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                if (selectedRecipe < 0)
                {
                    selectedRecipe = 0;
                }
                else if (knownrecipes.Count > 0 && selectedRecipe > knownrecipes.Count - 1)
                {
                    selectedRecipe = knownrecipes.Count - 1;
                }

                state = CookingState.RECIPE_SELECT;
            }

            DirectionKeyCheck();

            // Mouse hover picks a slot by horizontal thirds of the window, but only when the mouse
            // actually moved and the last input was not a controller. For a 1920-wide window, x
            // below 640 gives slot 0, x below 1280 gives slot 1, and anything else gives slot 2.
            if (BaseGame.LastUsedController == false && BaseGame.mouseInput.HasMouseLocationChanged(false))
            {
                if (BaseGame.mouseInput.MousePosition.X < BaseGame.GameWindowWidth / 3)
                {
                    selectedSlot = 0;
                }
                else if (BaseGame.mouseInput.MousePosition.X < (BaseGame.GameWindowWidth / 3) * 2)
                {
                    selectedSlot = 1;
                }
                else
                {
                    selectedSlot = 2;
                }
            }

            // Cooking can start only when at least one slot is filled. PrepForCookingState runs
            // before the state changes, so the derived screen still sees PREP data.
            if (HasAtLeastOneIngredient())
            {
                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.WasButtonPressed(Buttons.A) || (mouseOverStartCookin && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    PrepForCookingState();
                    state = CookingState.COOKING;
                }
            }
            // Wheel down calls PressDown and wheel up calls PressUp, which in PREP move the
            // selected slot through its item list.
            if(BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                PressDown();
            }
            if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                PressUp();
            }
        }

        protected abstract void PressLeft();

        protected abstract void PressRight();

        /// <summary>
        /// Per-frame input for the recipe grid. Confirming needs both the accept press or click and
        /// buttonDownOnUI. The choice is then taken only if the inventory covers every ingredient,
        /// in which case the slots are loaded and the state moves to PREP.
        /// </summary>
        protected void RecipeUpdate()
        {
            if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                Finished = true;
            }

            DirectionKeyCheck();

            if (buttonDownOnUI)
            {
                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    if (HasIngredientsForRecipe())
                    {
                        SetRecipe();
                        state = CookingState.PREP;
                    }
                }
            }
        }

        /// <summary>
        /// For each ingredient position i of the selected recipe, it collects every filtered
        /// inventory item with the same UniqueID and reloads slot i with that list. The recipe's
        /// ingredient count must not exceed slotsToFill.Count. The selection is assumed valid;
        /// RecipeUpdate ensures this by calling HasIngredientsForRecipe first.
        /// </summary>
        protected void SetRecipe()
        {
            for (int i = 0; i < RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo.Count; ++i)
            {
                var nextitem = RecipeManager.recipes[knownrecipes[selectedRecipe]].LookupComboItem(i);
                List<PickupableObject> list = new List<PickupableObject>();
                foreach (var item in _parent.Inventory.filteredList)
                {
                    if (item.UniqueID == nextitem.UniqueID)
                    {
                        list.Add(item);
                    }
                }
                slotsToFill[i].ResetList(list, false); 
            }

            SoundManager.PlaySound("switch");
        }

        /// <summary>
        /// Returns false for an empty or out-of-range selection. Otherwise it tallies how many of
        /// each item ID the recipe needs and checks the inventory count of each. For example,
        /// ingredients [5, 5, 9] tally to {5: 2, 9: 1}, so at least two of item 5 must be held.
        /// </summary>
        protected bool HasIngredientsForRecipe()
        {
            if (knownrecipes.Count == 0 || selectedRecipe == -1 || selectedRecipe > knownrecipes.Count - 1)
            {
                return false;
            }

            Dictionary<int, int> ingredientslookup = new Dictionary<int, int>();
            for (int i = 0; i < RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo.Count; ++i)
            {
                if (ingredientslookup.ContainsKey(RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo[i]) == false)
                {
                    ingredientslookup.Add(RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo[i], 0);
                }
                ingredientslookup[RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo[i]]++;
            }

            foreach (var item in ingredientslookup)
            {
                if (_parent.Inventory.GetItemIDCount(item.Key) < item.Value)
                {
                    return false;
                }
            }

            return true;
        }

        protected abstract void PrepForCookingState();

        /// <summary>
        /// Rebuilds the parent inventory's filtered list for the current filter, which defaults to
        /// cookable food. Reset and SetRecipe read this list.
        /// </summary>
        protected void UpdateFilteredList()
        {
            _parent.Inventory.UpdateFilteredList(currentGiftType, true);
        }

        /// <summary>
        /// In PREP it moves the selected slot down its item list. In RECIPE_SELECT it moves one
        /// grid row down, wrapping past the end.
        /// </summary>
        protected void PressDown()
        {
            switch (state)
            {
                case CookingState.PREP:
                    slotsToFill[selectedSlot].MoveDown(slotsToFill);
                    break;
                case CookingState.RECIPE_SELECT:
                    if (knownrecipes.Count > 0)
                    {
                        // Wrap example with 4 per row and 10 recipes: index 7 becomes 11, which is
                        // past 9. Since 9 > 4, 11 % 4 gives column 3 in the top row. With 3
                        // recipes, index 1 becomes 5; since 2 is not > 4, the result is min(5 - 2,
                        // 2) = 2.
                        selectedRecipe += GetRecipesInRow();
                        if (selectedRecipe > knownrecipes.Count - 1)
                        {
                            if ((knownrecipes.Count - 1) > GetRecipesInRow())
                            {
                                selectedRecipe %= GetRecipesInRow();
                            }
                            else
                            {
                                selectedRecipe = Math.Min(selectedRecipe - (knownrecipes.Count - 1), knownrecipes.Count - 1);
                            }

                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// In PREP it moves the selected slot up its item list. In RECIPE_SELECT it moves one grid
        /// row up, wrapping from the top row to the last row.
        /// </summary>
        protected void PressUp()
        {
            switch (state)
            {
                case CookingState.PREP:
                    slotsToFill[selectedSlot].MoveUp(slotsToFill);
                    break;

                case CookingState.RECIPE_SELECT:
                    if (knownrecipes.Count > 0)
                    {
                        selectedRecipe -= GetRecipesInRow();
                        if (selectedRecipe < 0)
                        {
                            // Undoes the subtraction, then adds the index where the last row
                            // starts, (Count-1) minus (Count-1) % row. With 4 per row and 10
                            // recipes that start is 8. Index 0 goes to 8; index 2 goes to 10 and
                            // is clamped to 9, because the last row is short.
                            selectedRecipe += GetRecipesInRow();
                            selectedRecipe += ((knownrecipes.Count - 1) - ((knownrecipes.Count - 1) % GetRecipesInRow()));
                            if (selectedRecipe < 0)
                            {
                                selectedRecipe = 0;
                            }
                            else if (selectedRecipe > knownrecipes.Count - 1)
                            {
                                selectedRecipe = knownrecipes.Count - 1;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Number of whole recipe cells that fit between the first cell's X and the list panel's
        /// right edge (integer division). Used both for drawing and for the up/down row steps, so
        /// they stay in step.
        /// </summary>
        private int GetRecipesInRow()
        {
            return (UIPositionManager.Cooking_RecipeList.OnScreenRect.Right - UIPositionManager.Cooking_RecipeItemSetup.OnScreenRect.X) / UIPositionManager.Cooking_RecipeItemSetup.OnScreenRect.Width;
        }

        /// <summary>
        /// Draws the recipe grid and the detail panel, or a "No Known Recipes!" box when the list
        /// is empty. Mouse hover over a cell changes selectedRecipe during drawing, and the exit
        /// hint sets mouseOverExit for RecipeUpdate.
        /// </summary>
        protected void DrawRecipeList(BaseGame game)
        {
            if (knownrecipes.Count > 0)
            {
                game.DrawStyledString("Known Recipes",
                     new Vector2(BaseGame.GameWindowWidth / 2, 30),
                     TextStyleEnum.SERIF_GOLD, TextAlignment.CENTER, GlobalFonts.HeadingsFont);
                UI_TileBox grid = new UI_TileBox(UIPositionManager.Cooking_RecipeList.OnScreenRect, GameStatePlayGame.CompleteLightTileBoxSource);
                grid.Draw(game);
                //DRAW THE LIST
                var pos = UIPositionManager.Cooking_RecipeItemSetup.OnScreenRect.Location;
                for (int i = 0; i < knownrecipes.Count; ++i)
                {
                    // Negative IDs and IDs above the recipe table's count are reported with a
                    // banner and skipped. The cell position is not advanced for them.
                    if (RecipeManager.recipes.Count < knownrecipes[i] || knownrecipes[i] < 0)
                    {
                        BaseGame.AddBanner("Unknown recipe found " + knownrecipes[i]);
                        continue;
                    }
                    var sprite = BaseGame.allSprites.GetExpandedSprite(RecipeManager.recipes[knownrecipes[i]].GetResultSprite());
                    // The rectangle starts at pos minus the sprite size and is twice the sprite
                    // size, so the double-scale icon is centred on pos.
                    var bounds = new Rectangle(pos - sprite.sourceSize, sprite.sourceSize * new Point(2));
                    game.DrawSprite(sprite, bounds, Color.White);
                    if(bounds.Intersects(BaseGame.mouseInput.MousePosition) && BaseGame.mouseInput.HasMouseLocationChanged(false) && BaseGame.LastUsedController == false)
                    {
                        selectedRecipe = i;
                    }

                    if (i == selectedRecipe)
                    {
                        UI_Helpers.DrawItemSelectHighlight(game, bounds.Center, new Point(36), true, 3426);
                    }
                    //move by width
                    pos.X += UIPositionManager.Cooking_RecipeItemSetup.OnScreenRect.Width;
                    // Cells advance by the setup rectangle's width. When the next cell would cross
                    // the grid's right edge, X returns to the first column and Y steps down by
                    // that same width, so cells are square.
                    if (pos.X + UIPositionManager.Cooking_RecipeItemSetup.OnScreenRect.Width > grid.Location.Right)
                    {
                        pos.X = UIPositionManager.Cooking_RecipeItemSetup.OnScreenRect.X;
                        pos.Y += UIPositionManager.Cooking_RecipeItemSetup.OnScreenRect.Width;
                    }

                }

                DrawSelectedRecipe(game, grid);
                UI_Helpers.DrawCenteredMiniBox(game, "Move to select recipe", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60), false);
                UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Cooking_SelectRecipe, MappingLookup.UI_ACCEPT);
                mouseOverExit = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Book_Close, MappingLookup.UI_CANCEL);
            }
            else
            {
                UI_Border b = new UI_Border(new Rectangle(BaseGame.GameWindowWidth / 2 - 175, BaseGame.GameWindowHeight / 2, 350, 55), Color.SaddleBrown);
                b.Draw(game);
                game.DrawString("No Known Recipes!", new Vector2(b.Location.X + 40, b.Location.Y + 15), Color.Gold, GlobalFonts.HeadingsFont);

                game.DrawStyledString("B to Exit", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 35), TextStyleEnum.SERIF_GRAY_MID, TextAlignment.CENTER);
            }
        }

        /// <summary>
        /// Draws the panel to the right of the grid: the result name, its description, and one
        /// column per distinct ingredient, each spaced 145 pixels apart. The name and count are
        /// styled underlined gray when the player holds fewer than the recipe needs. Banners are
        /// shown and nothing is drawn for an out-of-range selection.
        /// </summary>
        private void DrawSelectedRecipe(BaseGame game, UI_TileBox recipeSelectGrid)
        {
            if(selectedRecipe < 0 || selectedRecipe >= knownrecipes.Count)
            {
                BaseGame.AddBanner("Selected recipe out of range");
                return;
            }

            if (RecipeManager.recipes.Count < knownrecipes[selectedRecipe] || knownrecipes[selectedRecipe] < 0)
            {
                BaseGame.AddBanner("Selected recipe unknown " + knownrecipes[selectedRecipe]);
                return;
            }

            // The panel starts 20 pixels right of the grid and is narrowed by 40 in total, leaving
            // a 20-pixel margin on each side.
            UI_TileBox opt = new UI_TileBox(new Rectangle(recipeSelectGrid.Location.Right + 20,
                recipeSelectGrid.Location.Y,
                (BaseGame.GameWindowWidth - recipeSelectGrid.Location.Right) - 40,
                recipeSelectGrid.Location.Height), GameStatePlayGame.CompleteLightTileBoxSource);
            opt.Draw(game);

            int indent = opt.Location.X + 100;
            int ypos = opt.Location.Y + 30;
            game.DrawStyledString(RecipeManager.recipes[knownrecipes[selectedRecipe]].GetResultName(), new Vector2(opt.Location.Center.X, ypos), TextStyleEnum.SERIF_GRAY_MID, TextAlignment.CENTER, GlobalFonts.HeadingsFont);
            ypos += 50;
            game.DrawStyledString(RecipeManager.recipes[knownrecipes[selectedRecipe]].GetResultDescription(), new Vector2(opt.Location.X + 45, ypos), TextStyleEnum.SMALLER_SERIF_GRAY_MID, TextAlignment.LEFT, null, opt.Location.Width - 90);
            ypos += 150;
            indent -= 20;

            // Same per-ID tally as HasIngredientsForRecipe, so a repeated ingredient is drawn once
            // with an "X n" count.
            Dictionary<int, int> ingredientslookup = new Dictionary<int, int>();
            for (int i = 0; i < RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo.Count; ++i)
            {
                if (ingredientslookup.ContainsKey(RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo[i]) == false)
                {
                    ingredientslookup.Add(RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo[i], 0);
                }
                ingredientslookup[RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo[i]]++;
            }

            foreach(var ingredient in ingredientslookup)
            {
                var pickup = LootManager.FullItemLookup[ingredient.Key];
                pickup.DrawInventorySprite(game, new Point(indent, ypos));
                int nameX = indent + BaseGame.allSprites.GetExpandedSprite(pickup.spriteIdx).sourcerect.Width;
                bool hasenough = GameStatePlayGame.player.Inventory.GetItemIDCount(ingredient.Key) >= ingredient.Value;
                game.DrawStyledString(pickup.Name,
                    new Vector2(nameX, ypos + 60),
                    !hasenough ? TextStyleEnum.BIG_SERIF_GRAY_UNDERLINED : TextStyleEnum.SERIF_DARK_YELLOW, TextAlignment.CENTER, null, 140); //not has enough
                if (ingredient.Value > 1)
                {
                    game.DrawStyledString("X " + ingredient.Value,
                    new Vector2(nameX, ypos + 80),
                    !hasenough ? TextStyleEnum.BIG_SERIF_GRAY_UNDERLINED : TextStyleEnum.SERIF_DARK_YELLOW, TextAlignment.CENTER, null, 140);
                }

                // Held non-liquid ingredients show five stars for ratings 1 to 5, each lit when at
                // least one item of that rating is held, with the count under it. Liquids, or
                // items not held at all, show a single total count instead.
                if ((GameStatePlayGame.player.Inventory.GetItemIDCount(ingredient.Key) >= 1)
                    && pickup.typeOfPickup != PickupType.LIQUID)
                {
                    int starmidgap = 25;
                    int cursorx = nameX - 75;
                    int cursory = ypos + 90;
                    for (int i = 0; i < 5; ++i)
                    {
                        int teirCount = _parent.Inventory.GetItemIDCountAtRating(pickup.UniqueID, i + 1);
                        if (teirCount > 0)
                        {
                            game.DrawSprite(StarRatingWindow.GetUnlockedStarSprite(), new Rectangle(cursorx + (starmidgap * i),
                                cursory,
                                StarRatingWindow.GetUnlockedStarSprite().sourceSize.X * 2,
                                StarRatingWindow.GetUnlockedStarSprite().sourceSize.Y * 2), Color.White);
                        }
                        else
                        {
                            game.DrawSprite(StarRatingWindow.GetLockedStarSprite(), new Rectangle(cursorx + (starmidgap * i),
                                cursory,
                                StarRatingWindow.GetLockedStarSprite().sourceSize.X * 2,
                                StarRatingWindow.GetLockedStarSprite().sourceSize.Y * 2), Color.White);
                        }
                        game.DrawStyledString(teirCount.ToString(), new Vector2(cursorx + 20 + (starmidgap * i),
                            cursory + 50), TextStyleEnum.SERIF_GRAY_MID, TextAlignment.CENTER);
                    }
                }
                else
                {
                    game.DrawStyledString(GameStatePlayGame.player.Inventory.GetItemIDCount(ingredient.Key).ToString(),
                        new Vector2(nameX, ypos + 140), TextStyleEnum.SERIF_GRAY_MID, TextAlignment.CENTER);
                }

                ///NEXT INGREDIENT
                indent += 145;
            }
        }

        /// <summary>
        /// Draws the slot strip for preparation. The selected slot is drawn at full brightness and
        /// the others at 0.4. Each slot shows its current item, its name, and either a per-rating
        /// star column (non-liquid) or a plain count (liquid). In PREP it also draws the start,
        /// exit and recipe-book controls, whose mouseOver flags PrepUpdate reads.
        /// </summary>
        protected void DrawPrep(BaseGame game)
        {
            // DRAW SELECTED COLORED BAR
            Point selectedsize = BaseGame.allSprites.sprites[3356].sourceSize * new Point(2);
            game.DrawColoredRectangle(new Rectangle(0, (BaseGame.GameWindowHeight / 2) - 20,
                BaseGame.GameWindowWidth, selectedsize.Y + 40), Color.White);

            for (int i = 0; i < slotsToFill.Count; ++i)
            {
                selectedsize = BaseGame.allSprites.sprites[3356].sourceSize * new Point(2);
                // Slot i is centred at a quarter of the window width plus i times the
                // Cooking_IconLevel X offset.
                Rectangle slot = new Rectangle((BaseGame.GameWindowWidth / 4) + (i * UIPositionManager.Cooking_IconLevel.OnScreenPosition.X) - (selectedsize.X / 2),
                    BaseGame.GameWindowHeight / 2, selectedsize.X, selectedsize.Y);
                float brightness = selectedSlot == i ? 1f : 0.4f;
                game.DrawSprite(BaseGame.allSprites.sprites[3356], slot, Color.White * brightness);
                if (slotsToFill[i].GetSprite() != -1)
                {
                    var xsize = BaseGame.allSprites.GetExpandedSprite(slotsToFill[i].GetSprite()).sourceSize * new Point(2);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(slotsToFill[i].GetSprite()), new Rectangle(slot.Center - (xsize / new Point(2)), xsize), Color.White * brightness);
                }

                game.DrawStyledString(slotsToFill[i].Name,
                    new Vector2(slot.Center.X, slot.Bottom + 8),
                    TextStyleEnum.SMALLER_SERIF_GRAY_MID, TextAlignment.CENTER, null, 140, brightness);

                if (slotsToFill[i].HasValidNonLiquidItem())
                {
                    // A negative gap stacks the rating stars upward. cursory starts 100 pixels
                    // below slot.Y - 22, so rating 1 sits lowest and rating 5 sits at slot.Y - 22.
                    int starmidgap = -25;
                    int cursorx = slot.Right + 20;
                    int cursory = (slot.Y - 22) + (-starmidgap * 4);
                    for (int starrating = 0; starrating < 5; ++starrating)
                    {
                        int teirCount = _parent.Inventory.GetItemIDCountAtRating(slotsToFill[i].GetItemID(), starrating + 1);
                        if (teirCount > 0)
                        {
                            game.DrawSprite(StarRatingWindow.GetUnlockedStarSprite(), new Rectangle(cursorx,
                                cursory + (starmidgap * starrating),
                                StarRatingWindow.GetUnlockedStarSprite().sourceSize.X * 2,
                                StarRatingWindow.GetUnlockedStarSprite().sourceSize.Y * 2), Color.White);
                        }
                        else
                        {
                            game.DrawSprite(StarRatingWindow.GetLockedStarSprite(), new Rectangle(cursorx,
                                cursory + (starmidgap * starrating),
                                StarRatingWindow.GetLockedStarSprite().sourceSize.X * 2,
                                StarRatingWindow.GetLockedStarSprite().sourceSize.Y * 2), Color.White);
                        }
                        // The count for the rating the slot currently holds is drawn gold, so the
                        // active tier stands out.
                        game.DrawStyledString(teirCount.ToString(), new Vector2(cursorx + 50, cursory + 20 + (starmidgap * starrating)), 
                            slotsToFill[i].StarRating == starrating + 1 ? TextStyleEnum.SERIF_GOLD : TextStyleEnum.SERIF_GRAY_MID, TextAlignment.CENTER);
                    }

                    // Five mini stars above the slot, lit up to the slot's StarRating. Each one's
                    // Y offset comes from a point on a radius-10 circle stepped 45 per star and
                    // shifted by 10, so they curve.
                    for (int cexstarcount = 0; cexstarcount < 5; ++cexstarcount)
                    {
                        int exacty = (int)MonoProtoFramework.VectorMath.GetPositionOnCircle(Vector2.Zero, -cexstarcount * 45, 10).Y + 10;
                        game.DrawSprite(cexstarcount < slotsToFill[i].StarRating ? StarRatingWindow.GetMiniUnlockedStarSprite() : StarRatingWindow.GetMiniLockedStarSprite(), 
                            new Rectangle(slot.Center.X - 38 + (cexstarcount * 14), slot.Y - 20 + exacty,
                                20, 20), Color.White);
                    }
                }
                else if (slotsToFill[i].HasValidItem() && LootManager.FullItemLookup[slotsToFill[i].GetItemID()].typeOfPickup == PickupType.LIQUID)
                {
                    game.DrawStyledString(GameStatePlayGame.player.Inventory.GetItemIDCount(slotsToFill[i].GetItemID()).ToString(),
                        new Vector2(slot.Right + 30, slot.Center.Y), 
                        TextStyleEnum.SERIF_GOLD, TextAlignment.CENTER);
                }
            }

            if (state == CookingState.PREP)
            {
                if (HasAtLeastOneIngredient())
                {
                    mouseOverStartCookin = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A"
                        : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Start Cooking!", new Point(BaseGame.GameWindowWidth / 2 - 60, 20), 0);
                }
                if(BaseGame.LastUsedController == true)
                {
                    UI_Helpers.DrawCenteredMiniBox(game, "Up/Down to select ingredient, Left/Right to switch slot", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60), false);
                }
                else
                {
                    UI_Helpers.DrawCenteredMiniBox(game, "Mousewheel to change ingredient, Left/Right to switch slot", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60), false);
                }
                mouseOverExit = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Book_Close, MappingLookup.UI_CANCEL);
                mouseOverBook = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "X" :
                    GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_DISCARD_NOT_USED].mappedkey.ToString(), state == CookingState.PREP ? "Recipe book" : "Close Book", 
                        new Point(100, 20), 0);
            }
        }

        /// <summary>
        /// Shows the finished dish: an animated scroll banner with its name, its description, its
        /// icon over a header sprite, and a white flash that fades over two seconds. After the
        /// flash, store, eat and discard hints appear; with mouse input these also set the
        /// mouseOver flags. Requires Dinner to be set by CreateDinner.
        /// </summary>
        protected void DrawDinner(BaseGame game)
        {
            // Advances the banner animation one frame every 10 calls, cycling frames 0 to 6.
            animcount ++;
            if(animcount >= 10)
            {
                animcount = 0;
                animframe ++;
                if(animframe > 6)
                {
                    animframe = 0;
                }
            }
            //BANNER
            int bannerwidth = Math.Max(200, (int)GlobalFonts.HeadingsFont.MeasureString(Dinner.Name).X);
            // The banner is at least 200 wide and otherwise as wide as the dish name. The left end
            // piece is placed one double-scale piece width left of the centred span.
            int left = BaseGame.GameWindowRect.Center.X - bannerwidth / 2 - BaseGame.allSprites.sprites[6620].sourceSize.X * 2;
            UI_TileBox _whiteBox = new UI_TileBox(UIPositionManager.NewItemDescriptionBox.OnScreenRect,GameStatePlayGame.NewItemTileBoxSource);
            _whiteBox.Draw(game);
            UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 18063, 
                new Point(UIPositionManager.NewItemDescriptionBox.OnScreenRect.Right, UIPositionManager.NewItemDescriptionBox.OnScreenRect.Bottom - 32));
            UI_Helpers.DrawSprite(game, 6620 + animframe, new Point(left, UIPositionManager.NewItemPopup.OnScreenPosition.Y - 3), Color.White);
            left += BaseGame.allSprites.sprites[6620].sourceSize.X * 2;
            int scrolltopright = 6619;
            Point size = BaseGame.allSprites.sprites[scrolltopright].sourceSize * new Point(2);
            int y = UIPositionManager.NewItemPopup.OnScreenPosition.Y - 5;
            // Tiles the scroll middle across bannerwidth. A last piece narrower than a tile is
            // clipped, using half its on-screen width as the source width because sprites draw at
            // 2x. With 64-wide tiles, 250 gives three full tiles and then a 58-pixel piece from 29
            // source pixels.
            while (bannerwidth > 0)
            {
                if (bannerwidth < size.X)
                {
                    Rectangle sheetsrc = SpriteSheets.GetSource(scrolltopright, SpriteTypes.Standard);
                    SpriteSheets.DrawFrame(scrolltopright, SpriteTypes.Standard, new Rectangle(new Point(left, y), new Point(bannerwidth, size.Y)), Color.White, 0, null, SpriteEffects.None, SeasonEnum.SPRING, true,
                        new Rectangle(0, 0, bannerwidth / 2, sheetsrc.Height));
                    left += bannerwidth;
                }
                else
                {
                    left += UI_Helpers.DrawSpriteAndGetDrawnSize(game, scrolltopright, new Point(left, y)).X;
                }
                bannerwidth -= size.X;
            }
            
            bannerwidth = (int)GlobalFonts.HeadingsFont.MeasureString(Dinner.Name).X;
            UI_Helpers.DrawCenteredSprite(game, 6618, new Point(BaseGame.GameWindowRect.Center.X, UIPositionManager.NewItemPopup.OnScreenPosition.Y), Color.White);
            UI_Helpers.DrawSprite(game, 6627 + animframe, new Point(BaseGame.GameWindowRect.Center.X + Math.Max(100, bannerwidth / 2), UIPositionManager.NewItemPopup.OnScreenPosition.Y - 3), Color.White);
            game.DrawStyledString(Dinner.Name, new Vector2(BaseGame.GameWindowRect.Center.X, UIPositionManager.NewItemTitle.OnScreenPosition.Y), TextStyleEnum.SERIF_GRAY_MID, TextAlignment.CENTER, GlobalFonts.HeadingsFont);

            game.DrawStyledString(Dinner.Description, new Vector2(BaseGame.GameWindowRect.Center.X, UIPositionManager.NewItemDescription.OnScreenRect.Y), TextStyleEnum.BIG_SERIF_GRAY, TextAlignment.CENTER, null, UIPositionManager.NewItemDescription.OnScreenRect.Width);
            
            Vector2 textsize = GlobalFonts.GUIFont.MeasureString(Dinner.Description);
            // The box used to place the icon is at least a third of the window tall, and taller
            // when the measured description plus 100 exceeds that or the message-box minimum.
            int textboxheight = Math.Max(GameStatePlayGame.messageBoxSource.MINIMUM_HEIGHT, (int)textsize.Y + 100);
            Rectangle popuptextbox = new Rectangle(100, BaseGame.GameWindowHeight / 3, BaseGame.GameWindowWidth - 200, Math.Max(textboxheight, BaseGame.GameWindowHeight / 3));
            
            //CENTER ICON
            
            Point SpriteHeaderSize = BaseGame.allSprites.sprites[3170].sourceSize * new Point(2);
            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 3170, 
                new Point(popuptextbox.Center.X - SpriteHeaderSize.X / 2, popuptextbox.Y - SpriteHeaderSize.Y));
            // The dish icon is centred on the header sprite's vertical midpoint, which sits just
            // above the box top.
            int iconheight = popuptextbox.Y - SpriteHeaderSize.Y / 2;

            SpriteHeaderSize = BaseGame.allSprites.GetExpandedSprite(Dinner.spriteIdx).sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Dinner.spriteIdx),
                new Rectangle(popuptextbox.Center.X - SpriteHeaderSize.X / 2,
                    iconheight - SpriteHeaderSize.Y / 2, SpriteHeaderSize.X, SpriteHeaderSize.Y),
                Color.White);

            double seconds = BaseGame.gametime.TotalGameTime.TotalSeconds - StartDinnerDisplay;
            // During the first two seconds a full-screen white overlay fades out along a cubic
            // ease-out curve, from 1 at the start to 0 at two seconds. The action hints stay
            // hidden until it ends.
            if(seconds < 2)
            {
                game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight),
                    Color.White * (float)(1 - PennerDoubleAnimation.CubicEaseOut(seconds, 0, 1, 2)));
            }
            else
            {
                if (BaseGame.LastUsedController)
                {
                    UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Cooking_Store, MappingLookup.UI_ACCEPT);
                    UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Cooking_Eat, MappingLookup.GAME_ALT_USE);
                    UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Cooking_Discard, MappingLookup.UI_CANCEL);
                }
                else
                {
                    mouseOverStore = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetSecondaryMouseSprite()),
                        "Store", new Point(100, BaseGame.GameWindowHeight - 80), 0);
                    mouseOverEat = UI_Helpers.DrawControlIndicatorIsMouseOver(game, GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ACTION].mappedkey.ToString(),
                        "Eat", new Point(550, BaseGame.GameWindowHeight - 80), 0);
                    mouseOverDiscard = UI_Helpers.DrawControlIndicatorIsMouseOver(game, GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_DISCARD_NOT_USED].mappedkey.ToString(),
                        "Discard", new Point(900, BaseGame.GameWindowHeight - 80), 0);
                }
            }
        }

        internal override void Draw(BaseGame game)
        {
        }

        internal override void ResolutionChange()
        {
        }

        internal override void Update()
        {
        }
        /// <summary>
        /// Number of Update calls between repeated presses while a direction is held in
        /// DirectionKeyCheck.
        /// </summary>
        private static int HOLD_COUNT = 20;
        private static int SLOT_GAP = 110;

        /// <summary>
        /// Screen phases. PressUp/PressDown act only in PREP and RECIPE_SELECT, and COOKING is
        /// entered from PrepUpdate.
        /// </summary>
        protected enum CookingState
        {
            PREP,
            RECIPE_SELECT,
            COOKING,
            RESULT,
        };

        /// <summary>
        /// Looping sound owned by this screen; Cleanup stops and disposes it.
        /// </summary>
        protected SoundEffectInstance sound;
        /// <summary>
        /// Indices into RecipeManager.recipes for the recipes shown in the grid. selectedRecipe
        /// indexes this list, not the recipe table.
        /// </summary>
        protected List<int> knownrecipes = new List<int>();
        protected CookingState state = CookingState.RECIPE_SELECT;
        protected int selectedRecipe;
        protected bool mouseOverBook;

        /// <summary>
        /// Items moved out of the slots for cooking. CreateDinner consumes them and clears the
        /// list.
        /// </summary>
        protected List<PickupableObject> inPot = new List<PickupableObject>();
        /// <summary>
        /// One entry per ingredient slot. Reset and HasAtLeastOneIngredient assume at least three,
        /// and SetRecipe fills one per recipe ingredient.
        /// </summary>
        protected List<SlotToFill> slotsToFill = new List<SlotToFill>();
        protected int selectedSlot;
        protected bool mouseOverStartCookin;
        protected bool mouseOverStore;
        protected bool mouseOverEat;
        protected bool mouseOverDiscard;
        protected FilterForItems currentGiftType = FilterForItems.COOKABLE_FOOD;
        /// <summary>
        /// Result of the last CreateDinner, either a recipe product or the fallback item. Reset
        /// sets it back to null.
        /// </summary>
        protected PickupableObject Dinner;

        /// <summary>
        /// -1 while no dish is being shown; otherwise the total game seconds when the current dish
        /// was made.
        /// </summary>
        protected double StartDinnerDisplay = -1;
        protected bool mouseOverExit;

        /// <summary>
        /// Frames the current direction input has been held; 0 means the next press fires
        /// immediately.
        /// </summary>
        private int HoldCount;

        private int animcount;
        private int animframe;
    }
}
