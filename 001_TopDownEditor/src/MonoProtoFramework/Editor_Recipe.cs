/*
 * Runs the recipe editor screen, where a grid of pickup items is used to set the ingredients and
 * result of recipes held by TopDownEditor.RecipeManager. Each frame, Update and DrawOverlay each
 * take one of three paths: an open ItemPicker gets all input and drawing, otherwise a pending list
 * of imported recipes is stepped through one at a time, and otherwise the normal editor runs.
 * CurrentRecipeComboIdx is used both as the recipe dropdown's option index and as the index into
 * RecipeManager.filteredRecipes. DrawOverlay also does hit testing: it records the hovered grid
 * cell and the import buttons under the mouse, and the next Update acts on those values.
 * Construction must run Init before InitForUse, because InitForUse fills the grid and recipe
 * dropdown from controls that Init creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework
{
    class Editor_Recipe : TopDownEditor.EditorMode
    {
        /// <summary>
        /// Index into filteredList of the grid cell under the mouse, or -1 for none. DrawOverlay
        /// resets and sets it each frame, and MouseUpdate reads it on the following Update.
        /// </summary>
        int mouseHoverIdx = -1;
        /// <summary>
        /// Index in filteredList of the first cell drawn in the grid. Scrolling moves it by one
        /// whole row, and Update clamps it so the last row stays in view.
        /// </summary>
        int lootOffsetIdx = 0;
        /// <summary>
        /// Whole cells that fit across the window, leaving out the 300 px checklist column when it
        /// is shown. At 1280 px wide this gives (1280 - 300) / 70 = 14 with the checklist and 1280
        /// / 70 = 18 without it.
        /// </summary>
        private int ITEMS_PER_ROW { get { return (BaseGame.GameWindowWidth - (displayChecklist ? 300 : 0)) / WIDTH_PER_ITEM; } }

        GUIControlButton returntoeditorButton = new GUIControlButton(new Rectangle(250, 20, 100, 30), "Exit", TextAlignment.CENTER);
        GUIControlButton createnewButton = new GUIControlButton(new Rectangle(400, 20, 100, 30), "Create New", TextAlignment.CENTER);
        GUIControlButton saveButton = new GUIControlButton(new Rectangle(550, 20, 100, 30), "Save", TextAlignment.CENTER);

        /// <summary>
        /// Index of the recipe being edited, in both the recipe dropdown and
        /// RecipeManager.filteredRecipes. Refresh can leave it at -1 when no recipe is listed.
        /// </summary>
        int CurrentRecipeComboIdx = 0;
        bool displayChecklist = true;

        GUIControlDropdown recipeItemTypeFilter;
        GUIControlDropdown recipeDropdown;

        GUIControlButton itemfilterButton;

        GUIControlChecklist checklist;

        TopDownEditor.ItemPicker pickupPicker;

        /// <summary>
        /// Records which part of the current recipe the open ItemPicker will write its choice back
        /// into.
        /// </summary>
        enum PickingType { Ingredient1, Ingredient2, Ingredient3, Result }
        PickingType currentPicking = PickingType.Result;

        // Config values that change with resolution
        int START_Y = 160; //Only for item grab part, not editing combos.
        /// <summary>
        /// Grid cell pitch: 70 px across and 85 px down. Each cell draws a 60 px square outline
        /// with its sprite inset 10 px on every side.
        /// </summary>
        int WIDTH_PER_ITEM = 70;
        int HEIGHT_PER_ITEM = 85;
        int ITEM_SIZE = 60;
        const int BUTTON_HEIGHT = 30;

        #region Potential new item import tool stuff
        /// <summary>
        /// Imported recipes still waiting for a decision, in order. Only element 0 is shown and
        /// acted on. While this is non-null Update runs the import screen instead of the normal
        /// editor, and it is set back to null once the list is empty.
        /// </summary>
        List<TopDownEditor.CraftableRecipe> potentialNewRecipes;
        GUIControlTextBox nameBox = new GUIControlTextBox(new Rectangle(10, 10, 600, 40), "", false, false, true);
        GUIControlTextBox descriptionBox = new GUIControlTextBox(new Rectangle(10, 80, 600, 40), "", false, false, true);
        /// <summary>
        /// Hover flags for the import screen's buttons. DrawOverlay sets them and the next click
        /// handled in UpdatePotentialNewRecipeSetup uses them.
        /// </summary>
        bool mouseoverReplaceIngredients = false;
        bool mouseoverAddOrReplace = false;
        bool mouseoverSkip = false;
        #endregion

        /// <summary>
        /// Controls that are always updated and drawn on the normal editor path. The checklist is
        /// kept apart because it is only updated and drawn while displayChecklist is true.
        /// </summary>
        List<GUIControlBase> uiControls = new List<GUIControlBase>();
        /// <summary>
        /// Items shown in the grid: every loot entry whose pickup type is ticked in the checklist,
        /// sorted by type and then by name.
        /// </summary>
        List<TopDownEditor.PickupableObject> filteredList = new List<TopDownEditor.PickupableObject>();

        /// <summary>
        /// Opens the normal editor with no pending imports.
        /// </summary>
        public Editor_Recipe()
        {
            Init();
            InitForUse();
        }

        /// <summary>
        /// Builds the controls and wires their events. It does not fill the grid or the recipe
        /// list; InitForUse does that afterwards.
        /// </summary>
        private void Init()
        {
            itemfilterButton = new GUIControlButton(GUIControlBase.SETTINGS, new Rectangle(800, 80, BUTTON_HEIGHT, BUTTON_HEIGHT));
            // The settings button toggles the checklist, which also changes ITEMS_PER_ROW and the
            // grid's start x from 300 to 5.
            itemfilterButton.LeftClicked = () => { displayChecklist = !displayChecklist; };

            checklist = new GUIControlChecklist
                (
                    new Rectangle(10, 150, 250, BaseGame.GameWindowHeight - 150),
                    "Item Filter",
                    TopDownEditor.PickupableObject.GetTypes()
                );
            // Any tick change rebuilds filteredList straight away.
            checklist.ChangedCheckOnList = RefreshFilteredList;
            // These six pickup types start unticked, so their items are hidden from the grid until
            // the user ticks them.
            checklist.SetIDChecked((int)TopDownEditor.PickupType.RECIPE, false);
            checklist.SetIDChecked((int)TopDownEditor.PickupType.INGREDIENT, false);
            checklist.SetIDChecked((int)TopDownEditor.PickupType.CAN_MAKE, false);
            checklist.SetIDChecked((int)TopDownEditor.PickupType.MADE_CREAM, false);
            checklist.SetIDChecked((int)TopDownEditor.PickupType.MADE_POTION, false);
            checklist.SetIDChecked((int)TopDownEditor.PickupType.MADE_POWDER, false);

            // Pickup-type filter for the recipe dropdown, starting on PickupType.MAX. Refresh also
            // falls back to MAX when the chosen type lists no recipes.
            recipeItemTypeFilter = new GUIControlDropdown(new Rectangle(1050, 50, 250, BUTTON_HEIGHT), "Recipe Filter", TopDownEditor.PickupableObject.GetTypesIncludingMax(), (int)TopDownEditor.PickupType.MAX);
            recipeItemTypeFilter.ChangedIndex += (value) =>
            {
                Refresh();
            };
            recipeItemTypeFilter.OverrideHeight = BaseGame.GameWindowHeight - 150;
            recipeItemTypeFilter.SortAlphabetically();

            recipeDropdown = new GUIControlDropdown(new Rectangle(800, 50, 250, BUTTON_HEIGHT), "Recipe", TopDownEditor.RecipeManager.GetRecipes());
            recipeDropdown.OverrideHeight = BaseGame.GameWindowHeight - 150;
            // Choosing a recipe in the dropdown copies its index into CurrentRecipeComboIdx.
            recipeDropdown.ChangedIndex += ChangedRecipe;
            recipeDropdown.SortAlphabetically();

            // Limits the type filter to types that have at least one recipe.
            RefreshRecipeFilterList();

            uiControls.Add(returntoeditorButton);
            uiControls.Add(createnewButton);
            uiControls.Add(saveButton);
            uiControls.Add(itemfilterButton);
            uiControls.Add(recipeItemTypeFilter);
            uiControls.Add(recipeDropdown);

            returntoeditorButton.Clicked += ReturnToEditorButton_Clicked;
            createnewButton.Clicked += CreateNewButton_Clicked;
            saveButton.Clicked += SaveButton_Clicked;
        }

        /// <summary>
        /// Opens the editor in import mode with a queue of candidate recipes. The name and
        /// description boxes are filled from the first candidate before the first Refresh runs.
        /// </summary>
        public Editor_Recipe(List<TopDownEditor.CraftableRecipe> potentialNewRecipes)
        {
            Init();
            this.potentialNewRecipes = potentialNewRecipes;
            if (potentialNewRecipes.Count > 0)
                SetTextForPotentialRecipeResult();
            InitForUse();
        }

        /// <summary>
        /// Keeps the settings button and type filter 10 px from the right edge, places the recipe
        /// dropdown directly to the left of the type filter, and stretches the checklist down to 10
        /// px above the bottom of the window.
        /// </summary>
        internal override void ChangedResolution()
        {
            itemfilterButton.UpdateLocation(BaseGame.GameWindowWidth - itemfilterButton.GetWidth() - 10, itemfilterButton.Location.Y);
            recipeItemTypeFilter.UpdateLocation(BaseGame.GameWindowWidth - recipeItemTypeFilter.GetWidth() - 10, recipeItemTypeFilter.Location.Y);

            recipeDropdown.UpdateLocation(BaseGame.GameWindowWidth - recipeItemTypeFilter.GetWidth() - 10 - recipeDropdown.GetWidth(), recipeDropdown.Location.Y);

            checklist.UpdateLocationSize(checklist.GetWidth(), BaseGame.GameWindowHeight - checklist.Location.Y - 10);
        }

        /// <summary>
        /// The argument is not used; the index is read back from the dropdown itself.
        /// </summary>
        void ChangedRecipe(int newvalue)
        {
            CurrentRecipeComboIdx = recipeDropdown.CurrentIndex;
            RefreshSelectedRecipe();
        }

        /// <summary>
        /// Opens an ItemPicker that starts on the given item and its pickup type. Update polls the
        /// picker until it finishes and then writes the choice into the slot named by typetopick.
        /// </summary>
        void PickItem(int itemid, PickingType typetopick)
        {
            currentPicking = typetopick;
            pickupPicker = new TopDownEditor.ItemPicker(itemid, null, TopDownEditor.LootManager.FullItemLookup[itemid].typeOfPickup);
            // For items that match the APOTH_CURE_RESULTS filter, the picker also offers the made
            // powder, potion and cream categories, so such a slot can be swapped for an item of a
            // different made type.
            if (TopDownEditor.Component_Inventory.MatchesFilter(TopDownEditor.LootManager.FullItemLookup[itemid], TopDownEditor.FilterForItems.APOTH_CURE_RESULTS))
            {
                pickupPicker.IncludeCategory(TopDownEditor.PickupType.MADE_POWDER);
                pickupPicker.IncludeCategory(TopDownEditor.PickupType.MADE_POTION);
                pickupPicker.IncludeCategory(TopDownEditor.PickupType.MADE_CREAM);
            }
        }

        /// <summary>
        /// Rebuilds the grid contents from the full item lookup using the checklist ticks.
        /// </summary>
        void RefreshFilteredList()
        {
            filteredList.Clear();
            foreach (var pickable in TopDownEditor.LootManager.FullItemLookup)
            {
                if (checklist.IsIDChecked((int)pickable.Value.typeOfPickup))
                    filteredList.Add(pickable.Value);
            }
            // Sorts first by pickup type and then by name, so items of one type sit together in
            // the grid. Because OrderBy is stable, items with equal type and name keep their
            // lookup order.
            filteredList = filteredList.OrderBy(i => i.typeOfPickup).ThenBy(i => i.Name).ToList();
        }

        /// <summary>
        /// Reloads the recipe dropdown for the chosen pickup type, clamps the current index to the
        /// new option count and selects that recipe. Most edits call this afterwards so the
        /// dropdown text shows the change.
        /// </summary>
        internal void Refresh()
        {
            recipeDropdown.SetChoices(TopDownEditor.RecipeManager.GetRecipes((TopDownEditor.PickupType)recipeItemTypeFilter.CurrentIndex));

            if (recipeDropdown.OptionCount == 0)
            { // Start up in a new game there are no recipes, so this will set the defaults.
                recipeItemTypeFilter.SetCurrentOption((int)TopDownEditor.PickupType.MAX);
                recipeDropdown.SetChoices(TopDownEditor.RecipeManager.GetRecipes(TopDownEditor.PickupType.MAX));
            }

            // With 5 options and an index of 7 this gives 4. With no options it gives -1, which
            // DrawOverlay checks before drawing the recipe.
            CurrentRecipeComboIdx = Math.Min(recipeDropdown.OptionCount - 1, CurrentRecipeComboIdx);

            RefreshSelectedRecipe();
        }

        internal void RefreshRecipeFilterList()
        {
            // The filter gets a dropdown option as an int and casts it to PickupType, keeping only
            // types for which GetRecipes returns something. It is set again whenever a result
            // changes, because the result decides which type a recipe is listed under.
            recipeItemTypeFilter.SetCustomFilter((p) =>
            {
                return TopDownEditor.RecipeManager.GetRecipes((TopDownEditor.PickupType)p).Length > 0;
            });
        }

        /// <summary>
        /// Saves recipes only. Ctrl+S and the middle-click jump in MouseUpdate both call this too.
        /// </summary>
        private void SaveButton_Clicked(object sender)
        {
            BaseGame.AddBanner("Saved recipe editor");
            TopDownEditor.RecipeManager.SaveRecipeCombos();
        }

        /// <summary>
        /// Adds a recipe and switches the type filter to MAX so that the new recipe is listed. It
        /// selects the last index of the full recipe list, which Refresh then clamps to the
        /// dropdown's option count.
        /// </summary>
        private void CreateNewButton_Clicked(object sender)
        {
            TopDownEditor.RecipeManager.AddNewRecipe();
            recipeItemTypeFilter.SetCurrentOption((int)TopDownEditor.PickupType.MAX);
            recipeDropdown.SetChoices(TopDownEditor.RecipeManager.GetRecipes(TopDownEditor.PickupType.MAX));
            CurrentRecipeComboIdx = TopDownEditor.RecipeManager.recipes.Count - 1;
            Refresh();
        }

        private void ReturnToEditorButton_Clicked(object sender)
        {
            Finished = true;
        }

        /// <summary>
        /// Runs exactly one of: the open picker, the import screen, or the normal editor with its
        /// controls, keys and grid mouse handling.
        /// </summary>
        public override void Update()
        {
            if (pickupPicker != null)
            {
                pickupPicker.Update();
                if (pickupPicker.Finished)
                {
                    // AcceptedLootIdx is -1 when the picker closed without a choice, and then
                    // nothing is changed.
                    if (pickupPicker.AcceptedLootIdx != -1)
                    {
                        if (potentialNewRecipes == null || potentialNewRecipes.Count == 0)
                        {
                            switch (currentPicking)
                            {
                                // An ingredient slot is only overwritten if the recipe already has
                                // that many ingredients; the picker never adds a new ingredient.
                                case PickingType.Ingredient1:
                                    if (TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo.Count > 0)
                                        TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo[0] = pickupPicker.AcceptedLootIdx;
                                    break;
                                case PickingType.Ingredient2:
                                    if (TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo.Count > 1)
                                        TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo[1] = pickupPicker.AcceptedLootIdx;
                                    break;
                                case PickingType.Ingredient3:
                                    if (TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo.Count > 2)
                                        TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo[2] = pickupPicker.AcceptedLootIdx;
                                    break;
                                case PickingType.Result:
                                    TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].result = pickupPicker.AcceptedLootIdx;
                                    // The new result can move the recipe into a different pickup
                                    // type, so the set of filter types that have recipes is
                                    // rebuilt.
                                    RefreshRecipeFilterList();
                                    break;
                            }
                        }
                        else
                        { //importing new items to replace the ? items. Just put the reuslt in
                            potentialNewRecipes[0].result = pickupPicker.AcceptedLootIdx;
                            // In import mode the chosen item becomes the pending recipe's result,
                            // and its name is rebuilt from that result.
                            potentialNewRecipes[0].Name = potentialNewRecipes[0].GetResultName();
                        }

                        Refresh();
                    }

                    // The picker is cleaned up and dropped whether or not a choice was made, which
                    // returns control to the normal editor or the import screen.
                    pickupPicker.Cleanup();
                    pickupPicker = null;
                }
            }
            else if (potentialNewRecipes != null)
            { // importing new items to replace the ? items
                UpdatePotentialNewRecipeSetup();
            }
            else
            {
                for (int i = 0; i < uiControls.Count; i++)
                    uiControls[i].Update();
                if (displayChecklist)
                    checklist.Update();

                // && binds tighter than ||, so the Down key always scrolls but the wheel only
                // scrolls when the checklist is hidden or the mouse is right of its 300 px column.
                // This keeps wheel input over the checklist from moving the grid.
                if (BaseGame.WasKeyPressed_Old(Keys.Down) || (!displayChecklist || BaseGame.mouseInput.MousePosition.X > 300) && BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    lootOffsetIdx += ITEMS_PER_ROW;
                    // Items in the final, possibly partial row. With 25 items and 10 per row it is
                    // 5, so the offset stops at 20 (0, 10, 20, then 30 is clamped to 20). With 30
                    // items it is 0, becomes 10, and the limit is again 20.
                    int rowLeft = filteredList.Count % ITEMS_PER_ROW;
                    if (rowLeft == 0)
                        rowLeft = ITEMS_PER_ROW;
                    if (lootOffsetIdx > filteredList.Count - rowLeft)
                        lootOffsetIdx = filteredList.Count - rowLeft;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.Up) || (!displayChecklist || BaseGame.mouseInput.MousePosition.X > 300) && BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    lootOffsetIdx -= ITEMS_PER_ROW;
                    if (lootOffsetIdx < 0)
                        lootOffsetIdx = 0;
                }

                // The [ key or the left shoulder button steps to the previous recipe, wrapping
                // from the first to the last. With 5 recipes, index 0 becomes -1 and then 4.
                if (BaseGame.WasButtonPressed_Old(Buttons.LeftShoulder) || BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
                {
                    CurrentRecipeComboIdx -= 1;
                    if (CurrentRecipeComboIdx < 0)
                        CurrentRecipeComboIdx = TopDownEditor.RecipeManager.filteredRecipes.Count - 1;
                    RefreshSelectedRecipe();
                }
                // The ] key or the right shoulder button steps forward, wrapping from the last
                // recipe back to 0.
                if (BaseGame.WasButtonPressed_Old(Buttons.RightShoulder) || BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
                {
                    CurrentRecipeComboIdx += 1;
                    if (CurrentRecipeComboIdx > TopDownEditor.RecipeManager.filteredRecipes.Count - 1)
                        CurrentRecipeComboIdx = 0;
                    RefreshSelectedRecipe();
                }
                if (BaseGame.WasKeyPressed_Old(Keys.Escape) || BaseGame.WasButtonPressed_Old(Buttons.Back))
                {
                    Finished = true;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
                {
                    SaveButton_Clicked(null);
                }
                if (BaseGame.WasKeyPressed_Old(Keys.V) && BaseGame.IsCtrlDown())
                { // paste in a recipe.
                    // Ctrl+V replaces every ingredient with the clipboard's tab-separated names.
                    // Each name is looked up by item name, and names that are not found (ID -1)
                    // are skipped, so the recipe can end up with fewer ingredients than the
                    // clipboard had fields.
                    TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo.Clear();
                    var entries = GameStateEnterName.clipboardThing.GetClipboardContents().Split('\t');
                    foreach (var entry in entries)
                    {
                        var searchedID = TopDownEditor.LootManager.GetIDFromName(entry);
                        if (searchedID != -1)
                        {
                            TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].AddComboItem(searchedID);
                        }
                    }
                }

                // Mouse actions depend on mouseHoverIdx, which the previous DrawOverlay set.
                MouseUpdate();
            }
        }

        /// <summary>
        /// Handles the import screen. The text boxes are always updated, but ExitModeCheck and
        /// button clicks only run while no text is being typed, so keys typed into a box do not
        /// also act as commands.
        /// </summary>
        private void UpdatePotentialNewRecipeSetup()
        {
            if (BaseGame.IsInputtingText)
            {
                nameBox.Update();
                descriptionBox.Update();
            }
            else
            {
                nameBox.Update();
                descriptionBox.Update();

                ExitModeCheck();

                // The hover flags come from the last DrawOverlay. A click outside all three
                // buttons does nothing, and each of the three removes the shown recipe and moves
                // to the next one.
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    if (mouseoverAddOrReplace || mouseoverSkip || mouseoverReplaceIngredients)
                    {
                        if (mouseoverAddOrReplace)
                        {
                            // The recipe to overwrite is looked up by result name before any new
                            // item is created, so a recipe with result 0 always ends up appended,
                            // not replacing one.
                            var existingRecipe = (potentialNewRecipes[0].result != 0) ? TopDownEditor.RecipeManager.FindRecipe(potentialNewRecipes[0].GetResultName()) : null;
                            if (potentialNewRecipes[0].result == 0)
                            { // need to create a new item because we don't have one to replace this recipe
                                // With no result item yet, two items are created: a MADE_FOOD
                                // pickup named from the recipe name in title case (for example
                                // "APPLE PIE" becomes "Apple Pie"), and a RECIPE item with the
                                // same name whose description lists the ingredients.
                                var pickupable = TopDownEditor.LootManager.FullItemLookup[TopDownEditor.LootManager.AddNewItem(true)];
                                pickupable.Name = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(potentialNewRecipes[0].Name.ToLower());
                                pickupable.instancePickupType = TopDownEditor.PickupType.MADE_FOOD;
                                var recipeInstance = TopDownEditor.LootManager.FullItemLookup[TopDownEditor.LootManager.AddNewItem(true)];
                                recipeInstance.Name = pickupable.Name;
                                TopDownEditor.TextManager.AllText[recipeInstance.DisplayDescriptionKey()][0].String = potentialNewRecipes[0].GetIngredientDescription();

                                recipeInstance.instancePickupType = TopDownEditor.PickupType.RECIPE;
                                recipeInstance.spriteIdx = TopDownEditor.LootManager.FullItemLookup[40].spriteIdx; // if we don't do this it loads the question mark sprite and everythings sad
                                recipeInstance.inGameSpriteIdx = TopDownEditor.LootManager.FullItemLookup[40].inGameSpriteIdx;
                                recipeInstance.IsCarryable = false;

                                // The new food item becomes the recipe's result, and the item
                                // files and both pickup text tables are saved straight away.
                                potentialNewRecipes[0].result = pickupable.UniqueID;

                                TopDownEditor.LootManager.SaveItemFiles();
                                TopDownEditor.TextManager.SaveText("Text_EN_Pickups");
                                TopDownEditor.TextManager.SaveText("Text_EN_HiddenPickups");
                            }

                            // An existing recipe with the same result name is replaced in place,
                            // keeping its position in RecipeManager.recipes; otherwise the import
                            // is appended.
                            int existingIdx = (existingRecipe != null) ? TopDownEditor.RecipeManager.recipes.IndexOf(existingRecipe) : -1;
                            if (existingIdx != -1)
                                TopDownEditor.RecipeManager.recipes[existingIdx] = potentialNewRecipes[0];
                            else
                                TopDownEditor.RecipeManager.recipes.Add(potentialNewRecipes[0]);
                        }
                        else if (mouseoverReplaceIngredients)
                        {
                            // Only the ingredient list moves to the matching recipe; that recipe's
                            // result and name stay as they were. The list object itself is
                            // assigned, so the two recipes then share one list.
                            var match = TopDownEditor.RecipeManager.FindRecipe(potentialNewRecipes[0].GetResultName());
                            if (match != null)
                                match.itemsToCombo = potentialNewRecipes[0].itemsToCombo;
                        }

                        potentialNewRecipes.RemoveAt(0);
                        // Loads the next pending recipe's name and description into the text
                        // boxes, if any remain.
                        SetTextForPotentialRecipeResult();
                    }
                }

                // Once every import is handled, the recipe list is refreshed and the field is
                // cleared, which sends Update back to the normal editor path.
                if (potentialNewRecipes.Count == 0)
                {
                    Refresh();
                    potentialNewRecipes = null;
                }
            }
        }

        /// <summary>
        /// Copies the first pending recipe's name and description into the text boxes; it does
        /// nothing if the queue is empty.
        /// </summary>
        private void SetTextForPotentialRecipeResult()
        {
            if (potentialNewRecipes.Count > 0)
            {
                nameBox.SetName(potentialNewRecipes[0].Name);
                descriptionBox.SetName(potentialNewRecipes[0].Description);
            }
        }

        /// <summary>
        /// Pushes CurrentRecipeComboIdx into the dropdown so the shown option matches the recipe
        /// being edited.
        /// </summary>
        private void RefreshSelectedRecipe()
        {
            recipeDropdown.SetCurrentOption(CurrentRecipeComboIdx);
        }

        /// <summary>
        /// For a hovered grid item: a left click or the A button adds it as an ingredient, a middle
        /// click saves and jumps to that item's pickup editor, and a right click or the Y button
        /// makes it the recipe's result.
        /// </summary>
        private void MouseUpdate()
        {
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
            {
                if (mouseHoverIdx != -1)
                {
                    TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].AddComboItem(filteredList[mouseHoverIdx].UniqueID);
                }
            }
            if (BaseGame.mouseInput.mouseMiddleClicked)
            {
                if (mouseHoverIdx != -1)
                {
                    // Finished is set before saving and jumping, so this mode closes while the
                    // pickup item editor opens.
                    Finished = true;
                    SaveButton_Clicked(null);
                    TopDownEditor.GameStateGameModeEditor.GoToPickupItemEditor(filteredList[mouseHoverIdx].UniqueID);
                }
            }
            if (BaseGame.mouseInput.mouseRightClickedOnScreen  || BaseGame.WasButtonPressed_Old(Buttons.Y))
            {
                if (mouseHoverIdx != -1)
                {
                    TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].result = filteredList[mouseHoverIdx].UniqueID;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Draws whichever of the three paths Update is on. It also computes hover state (the grid
        /// cell, the import buttons and the ingredient slots), and ingredient slot clicks are
        /// handled here rather than in Update.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            if (pickupPicker != null)
            {
                pickupPicker.DrawOverlay(game);
            }
            else if (potentialNewRecipes != null && potentialNewRecipes.Count > 0)
            { // We have new recipe setup to deal with presently.
                // A non-zero result means the import may overwrite a recipe. It is reset to false
                // below if no recipe with that result name exists.
                bool resultOverwrites = (potentialNewRecipes[0].result != 0);
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);
                game.DrawString(potentialNewRecipes.Count + " potential recipes to add", new Vector2(900, 10), Color.Black);
                nameBox.Draw(game);
                descriptionBox.Draw(game);

                game.DrawString(potentialNewRecipes[0].Name, new Vector2(100, 150), Color.Black);
                if (resultOverwrites)
                    game.DrawString(potentialNewRecipes[0].GetResultDescription(), new Vector2(400, 150), Color.Black);
                int height = 200;

                // The incoming ingredients are listed at x = 100, one per 30 px row from y = 200.
                // Any existing recipe's ingredients are listed at x = 800 for comparison.
                for (int i = 0; i < potentialNewRecipes[0].itemsToCombo.Count; i++)
                {
                    TopDownEditor.PickupableObject comboitem = potentialNewRecipes[0].LookupComboItem(i);
                    game.DrawString(comboitem.Name, new Vector2(100, height + (i * BUTTON_HEIGHT)), Color.Black);
                }

                if (resultOverwrites)
                {
                    var foundRecipe = TopDownEditor.RecipeManager.FindRecipe(potentialNewRecipes[0].GetResultName());
                    if (foundRecipe != null)
                    {
                        for (int i = 0; i < foundRecipe.itemsToCombo.Count; i++)
                        {
                            TopDownEditor.PickupableObject comboitem = foundRecipe.LookupComboItem(i);
                            game.DrawString(comboitem.Name, new Vector2(800, height + (i * BUTTON_HEIGHT)), Color.Black);
                        }
                    }
                    else
                        resultOverwrites = false;
                }

                // The flags are cleared every frame, so a button that is not drawn cannot be
                // clicked.
                mouseoverReplaceIngredients = false;
                mouseoverAddOrReplace = false;
                // Add and Replace are only offered when the import has exactly three ingredients.
                // Skip is always offered.
                if (potentialNewRecipes[0].ItemsForComboCount == 3)
                {
                    if (resultOverwrites)
                        mouseoverReplaceIngredients = game.DrawStringInBox("Replace Ingredients Only", new Vector2(200, 750));
                    mouseoverAddOrReplace = game.DrawStringInBox(resultOverwrites ? "Replace" : "Add", new Vector2(200, 700));
                }
                mouseoverSkip = game.DrawStringInBox("Skip", new Vector2(300, 700));
            }
            else
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

                if (displayChecklist)
                    checklist.Draw(game);

                // Cleared before the loop so that it stays -1 when the mouse is over no cell.
                mouseHoverIdx = -1;

                // The grid starts right of the 300 px checklist column, or 5 px from the edge when
                // the checklist is hidden.
                int startx = displayChecklist ? 300 : 5;
                Point pos = new Point(startx, START_Y);

                for (int index = 0; index < filteredList.Count; index++)
                {
                    // index counts the cells drawn on screen and actualidx is the position in
                    // filteredList, offset by the scroll.
                    int actualidx = lootOffsetIdx + index;
                    int rowIdx = index / ITEMS_PER_ROW;
                    int columnIdx = index % ITEMS_PER_ROW;

                    if (actualidx >= filteredList.Count)
                        break;

                    if (actualidx >= 0)
                    {
                        TopDownEditor.PickupableObject item = filteredList[actualidx];
                        Rectangle itemrect = new Rectangle(pos.X, pos.Y, ITEM_SIZE, ITEM_SIZE);

                        // An item is highlighted when the current recipe uses it, with bounds
                        // checks for an index of -1 or one past the end. Its outline is green if
                        // used, otherwise orange if it is in LootManager.EAItems, otherwise red,
                        // and its sprite is drawn dimmed to 30% unless used.
                        bool isSelected = (CurrentRecipeComboIdx >= 0) && (TopDownEditor.RecipeManager.filteredRecipes.Count > CurrentRecipeComboIdx) && (TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].ContainsItemID(filteredList[actualidx].UniqueID));
                        game.DrawRectOutline(isSelected ? Color.Green : (TopDownEditor.LootManager.EAItems.Contains(TopDownEditor.LootManager.FullItemLookup[filteredList[actualidx].UniqueID])) ? Color.Orange : Color.Red, itemrect, 5);

                        if (itemrect.Intersects(BaseGame.mouseInput.MousePosition))
                        {
                            mouseHoverIdx = actualidx;
                        }
                        if (mouseHoverIdx == actualidx)
                        {
                            game.DrawRectOutline(Color.Gold, itemrect, 3);
                            // When the cell is within 100 px of the right edge, the name label is
                            // right-aligned to the cell's right side so it stays on screen.
                            game.DrawStyledString
                                (
                                    item.Name,
                                    new Vector2((itemrect.Right > BaseGame.GameWindowWidth - 100) ? itemrect.Right : itemrect.X, itemrect.Bottom),
                                    TextStyleEnum.RectangleBox,
                                    (itemrect.Right > BaseGame.GameWindowWidth - 100) ? TextAlignment.RIGHT : TextAlignment.LEFT
                                );
                        }

                        itemrect.X += 10;
                        itemrect.Y += 10;
                        itemrect.Width = ITEM_SIZE - 20;
                        itemrect.Height = ITEM_SIZE - 20;
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(item.spriteIdx), itemrect, Color.White * (isSelected ? 1f : .3f));


                        pos.X += WIDTH_PER_ITEM;
                        // Wraps once the next cell would pass the right edge. At 1280 px with
                        // start x 300, cells sit at 300, 370 … 1210 (14 cells), and the next x of
                        // 1280 is past 1210, which starts a new row and matches ITEMS_PER_ROW.
                        if (pos.X > BaseGame.GameWindowWidth - WIDTH_PER_ITEM)
                        {
                            pos.X = startx;
                            pos.Y += HEIGHT_PER_ITEM;
                        }
                    }

                    // Stops once a row would start below the window, so no offscreen cells are
                    // drawn.
                    if (pos.Y > BaseGame.GameWindowHeight)
                        break;
                }

                // Guards against an index outside the list, for example -1 when there are no
                // recipes.
                if (CurrentRecipeComboIdx >= 0 && CurrentRecipeComboIdx < TopDownEditor.RecipeManager.filteredRecipes.Count)
                {
                        // Shows a 1-based position within the filtered list, with the recipe's
                        // index in the full RecipeManager.recipes list in brackets.
                        game.DrawString(String.Format("Recipe #{0} of {1}[{2}]", CurrentRecipeComboIdx + 1, TopDownEditor.RecipeManager.filteredRecipes.Count, TopDownEditor.RecipeManager.recipes.IndexOf(TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx])), new Vector2(200, 80), Color.Black);

                    // Ingredient slots are laid out 50 px apart starting at x = 50. With three
                    // ingredients they sit at 50, 100 and 150, and idx ends at 200, where "=
                    // result" is drawn.
                    int idx = 50;
                    // A right-click removal is only recorded here and applied after the loop, so
                    // the list is not shortened while the loop still indexes into it.
                    int remove = -1;
                    for (int x = 0; x < TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo.Count; x++)
                    {
                        int masterSpriteID = TopDownEditor.LootManager.GetMasterItemEntryFromUID(TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo[x]).spriteIdx;
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(masterSpriteID), new Rectangle(idx, (int)118, 32, 32), Color.White);

                        Rectangle spritepickrect = new Rectangle(idx - 8, (int)118, 50, 32);
                        // Ingredients not found in LootManager.EAItems get a red outline around
                        // their slot.
                        if (TopDownEditor.LootManager.EAItems.Contains(TopDownEditor.LootManager.FullItemLookup[TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo[x]]) == false)
                            game.DrawRectOutline(Color.Red, spritepickrect);
                        if (spritepickrect.Intersects(BaseGame.mouseInput.MousePosition))
                        {
                            game.DrawRectOutline(Color.Gold, spritepickrect, 1);
                            game.DrawStyledString(TopDownEditor.LootManager.GetMasterItemEntryFromUID(TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo[x]).Name, new Vector2(200, 160), TextStyleEnum.Header, TextAlignment.LEFT);
                            if (BaseGame.mouseInput.mouseRightClicked)
                            {
                                remove = x;
                            }
                            // A middle click closes this mode and opens the heat level editor for
                            // that ingredient. Unlike the grid's middle click, it does not save
                            // first.
                            if (BaseGame.mouseInput.mouseMiddleClicked)
                            {
                                Finished = true;
                                TopDownEditor.GameStateGameModeEditor.GoToHeatLevelEditor(TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo[x]);
                            }
                            if (BaseGame.mouseInput.mouseLeftClicked)
                            {
                                // A left click opens a picker to replace this ingredient. Slot 0
                                // maps to Ingredient1, slot 1 to Ingredient2, and any later slot
                                // to Ingredient3.
                                int chosenitemid = TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo[x];
                                PickingType pickType;
                                switch (x)
                                {
                                    case 0:
                                        pickType = PickingType.Ingredient1;
                                        break;
                                    case 1:
                                        pickType = PickingType.Ingredient2;
                                        break;
                                    default:
                                        pickType = PickingType.Ingredient3;
                                        break;
                                }
                                PickItem(chosenitemid, pickType);
                            }
                        }

                        if (x < TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo.Count - 1)
                            game.DrawString("+", new Vector2(idx + 38, 124), Color.Black);
                        idx += 50;
                    }
                    if (remove != -1)
                        TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].itemsToCombo.RemoveAt(remove);
                    // The result sprite is placed 20 px past the end of the result name, at y =
                    // 108 in a 44 px square. It gets a red outline when the result is not in
                    // EAItems, and a left click on it opens a picker for the result.
                    game.DrawString("= " + TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].GetResultName(), new Vector2(idx, 118), Color.Black);
                    if(!TopDownEditor.LootManager.EAItems.Contains(TopDownEditor.LootManager.FullItemLookup[TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].result]))
                        game.DrawRectOutline(Color.Red, new Rectangle(new Point(idx + BaseGame.GetStringWidth(TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].GetResultName()) + 20, 108), new Point(44)));
                    if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].GetResultSprite(), new Point(idx + BaseGame.GetStringWidth(TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].GetResultName()) + 20, 108)))
                    {
                        game.DrawRectOutline(Color.Gold, new Rectangle(new Point(idx + BaseGame.GetStringWidth(TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].GetResultName()) + 20, 108), new Point(44)), 1);
                        if (BaseGame.mouseInput.mouseLeftClicked)
                        {
                            PickItem(TopDownEditor.RecipeManager.filteredRecipes[CurrentRecipeComboIdx].result, PickingType.Result);
                        }
                    }
                }

                // Controls are drawn last so that they, including open dropdown lists, appear over
                // the grid and the recipe row.
                for (int i = 0; i < uiControls.Count; i++)
                    uiControls[i].Draw(game);
            }
        }

        /// <summary>
        /// Fills the grid and then the recipe dropdown; both constructors call it after Init.
        /// </summary>
        internal void InitForUse()
        {
            RefreshFilteredList();
            Refresh();
        }
    }
}
