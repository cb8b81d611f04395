/*
 * Lets the user edit the crafting recipes held in RecipeManager by toggling items from the full
 * loot list as ingredients of the current recipe. Update handles the controls, scrolling and
 * recipe switching, then calls MouseUpdate, which maps the cursor onto a 12-column grid of up to
 * 120 item cells. DrawOverlay draws the same grid from the same constants, so the two must agree
 * on the layout. CurrentRecipeComboIdx picks the recipe that clicks, the result counter and the
 * header act on, and Save writes the recipes through RecipeManager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using TopDownEditor;

namespace MonoProtoFramework
{
    public class RecipeEditor
    {
        /// <summary>
        /// Set by the Exit button, Escape or the gamepad Back button.
        /// </summary>
        public bool Finished;
        private RecipeEditor.EditMode editMode;
        /// <summary>
        /// Grid layout shared by MouseUpdate and DrawOverlay: cells are ITEM_SIZE square on a
        /// WIDTH_PER_ITEM by HEIGHT_PER_ITEM pitch, with the first row at START_Y; 120 cells make
        /// ten rows of 12.
        /// </summary>
        private static int START_Y = 160;
        private static int WIDTH_PER_ITEM = 70;
        private static int HEIGHT_PER_ITEM = 85;
        private static int ITEM_SIZE = 60;
        private static int ITEMS_PER_ROW = 12;
        private static int ITEMS_LISTED_ON_SCREEN = 120;
        /// <summary>
        /// Index of the item in the top-left cell; scrolling shifts it by one item, so the whole
        /// grid slides by one cell rather than one row.
        /// </summary>
        private int lootIdx;
        /// <summary>
        /// Index into RecipeManager.recipes of the recipe being edited; it wraps around at both
        /// ends.
        /// </summary>
        private int CurrentRecipeComboIdx;

        /// <summary>
        /// Item index under the cursor, or -1.
        /// </summary>
        private int mouseHoverIdx = -1;

        private MonoProtoFramework.GUI.GUIControlButton returntoeditorButton = new MonoProtoFramework.GUI.GUIControlButton(new Microsoft.Xna.Framework.Rectangle(100, 20, 100, 50), "Exit", TextLocation.MiddleMiddle);
        private MonoProtoFramework.GUI.GUIControlButton createnewButton = new MonoProtoFramework.GUI.GUIControlButton(new Microsoft.Xna.Framework.Rectangle(400, 20, 100, 50), "Create New", TextLocation.MiddleMiddle);
        private MonoProtoFramework.GUI.GUIControlButton saveButton = new MonoProtoFramework.GUI.GUIControlButton(new Microsoft.Xna.Framework.Rectangle(700, 20, 100, 50), "Save", TextLocation.MiddleMiddle);
        private MonoProtoFramework.GUI.GUIControlCounter resultEditCounter;
        private List<MonoProtoFramework.GUI.GUIControlBase> uiControls = new List<MonoProtoFramework.GUI.GUIControlBase>();

        /// <summary>
        /// Item picked with right click or Y; used only to print its name.
        /// </summary>
        private int SelectedItemIdx = -1;

        public RecipeEditor()
        {
            // The counter starts with the recipe count as its upper bound; Refresh replaces that
            // with the item count.
            this.resultEditCounter = new MonoProtoFramework.GUI.GUIControlCounter(new Microsoft.Xna.Framework.Rectangle(450, 115, 150, 25), "", 0, 0, TopDownEditor.RecipeManager.recipes.Count);
            this.uiControls.Add(this.returntoeditorButton);
            this.uiControls.Add(this.resultEditCounter);
            this.uiControls.Add(this.createnewButton);
            this.uiControls.Add(this.saveButton);
            this.returntoeditorButton.Clicked += new MonoProtoFramework.GUI.GUIControlButton.EventHandler(this.ReturnToEditorButton_Clicked);
            this.createnewButton.Clicked += new MonoProtoFramework.GUI.GUIControlButton.EventHandler(this.CreateNewButton_Clicked);
            this.saveButton.Clicked += new MonoProtoFramework.GUI.GUIControlButton.EventHandler(this.SaveButton_Clicked);
            this.resultEditCounter.ChangedIndex += new System.Action(this.ChangedResult);
        }

        /// <summary>
        /// Writes the counter straight into the current recipe's result on every change, with no
        /// separate confirm step.
        /// </summary>
        private void ChangedResult() => TopDownEditor.RecipeManager.recipes[this.CurrentRecipeComboIdx].result = this.resultEditCounter.CounterValue;

        /// <summary>
        /// Resyncs the counter with the current recipe's result and bounds it by the number of
        /// items.
        /// </summary>
        internal void Refresh()
        {
            this.resultEditCounter.SetMax(TopDownEditor.LootManager.FullItemList.Count);
            this.resultEditCounter.SetValue(TopDownEditor.RecipeManager.recipes[this.CurrentRecipeComboIdx].result);
        }

        private void SaveButton_Clicked(object sender)
        {
            BaseGame.AddBanner("Saved recipe editor");
            TopDownEditor.RecipeManager.SaveRecipeCombos();
        }

        private void CreateNewButton_Clicked(object sender) => throw new System.Exception("no code for creating new recipe...");

        private void ReturnToEditorButton_Clicked(object sender) => this.Finished = true;

        internal void Update()
        {
            for (int index = 0; index < this.uiControls.Count; ++index)
                this.uiControls[index].Update();
            // Down or wheel down scrolls one item, clamped so the last item can at most reach the
            // top-left cell.
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Down) || BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                ++this.lootIdx;
                if (this.lootIdx > TopDownEditor.LootManager.FullItemList.Count - 1)
                    this.lootIdx = TopDownEditor.LootManager.FullItemList.Count - 1;
            }
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Up) || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                --this.lootIdx;
                if (this.lootIdx < 0)
                    this.lootIdx = 0;
            }
            // Left bumper or [ steps to the previous recipe, wrapping from the first to the last,
            // and reloads the counter so it shows that recipe's result.
            if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.LeftShoulder) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets))
            {
                --this.CurrentRecipeComboIdx;
                if (this.CurrentRecipeComboIdx < 0)
                    this.CurrentRecipeComboIdx = TopDownEditor.RecipeManager.recipes.Count - 1;
                this.resultEditCounter.SetValue(TopDownEditor.RecipeManager.recipes[this.CurrentRecipeComboIdx].result);
            }
            // Mirror of the block above, wrapping from the last recipe to the first.
            if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.RightShoulder) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets))
            {
                ++this.CurrentRecipeComboIdx;
                if (this.CurrentRecipeComboIdx > TopDownEditor.RecipeManager.recipes.Count - 1)
                    this.CurrentRecipeComboIdx = 0;
                this.resultEditCounter.SetValue(TopDownEditor.RecipeManager.recipes[this.CurrentRecipeComboIdx].result);
            }
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.Back))
                this.Finished = true;
            this.MouseUpdate();
        }

        /// <summary>
        /// Hit-tests every grid cell. Cell i sits at row i / 12 and column i % 12 and holds item
        /// lootIdx + i; for example, cell 13 is at x 170, y 245. Cells past the end of the item
        /// list are skipped.
        /// </summary>
        private void MouseUpdate()
        {
            this.mouseHoverIdx = -1;
            for (int cellIndex = 0; cellIndex < ITEMS_LISTED_ON_SCREEN; ++cellIndex)
            {
                int itemIndex = this.lootIdx + cellIndex;
                int row = cellIndex / ITEMS_PER_ROW;
                int column = cellIndex % ITEMS_PER_ROW;
                if (itemIndex < TopDownEditor.LootManager.FullItemList.Count)
                {
                    Rectangle cellRect = new Rectangle(100 + column * WIDTH_PER_ITEM, START_Y + row * HEIGHT_PER_ITEM, ITEM_SIZE, ITEM_SIZE);
                    if (BaseGame.mouseInput.MousePosition.Intersects(cellRect))
                        this.mouseHoverIdx = itemIndex;
                }
            }
            // Left click or A toggles the hovered item as an ingredient of the current recipe.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A))
            {
                if (this.mouseHoverIdx != -1)
                    TopDownEditor.RecipeManager.recipes[this.CurrentRecipeComboIdx].AddOrRemoveComboItem(this.mouseHoverIdx);
            }
            // Right click or Y on a hovered cell records it as SelectedItemIdx; any other input
            // returns here.
            if (!BaseGame.mouseInput.mouseRightClickedOnScreen && !BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.Y) || this.mouseHoverIdx == -1)
                return;
            this.SelectedItemIdx = this.mouseHoverIdx;
        }

        /// <summary>
        /// Fills the screen white, then draws the grid, header and controls; the grid loop stops at
        /// the first index past the item list.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);
            for (int cellIndex = 0; cellIndex < ITEMS_LISTED_ON_SCREEN; ++cellIndex)
            {
                int itemIndex = this.lootIdx + cellIndex;
                int row = cellIndex / ITEMS_PER_ROW;
                int column = cellIndex % ITEMS_PER_ROW;
                if (itemIndex >= TopDownEditor.LootManager.FullItemList.Count)
                    break;
                TopDownEditor.PickupableObject fullItem = TopDownEditor.LootManager.FullItemList[itemIndex];
                Rectangle cellRect = new Rectangle(100 + column * WIDTH_PER_ITEM, START_Y + row * HEIGHT_PER_ITEM, ITEM_SIZE, ITEM_SIZE);
                // Ingredients of the current recipe get a green cell and a full-strength sprite;
                // other items get a red cell and a sprite at 30% alpha.
                bool isIngredient = TopDownEditor.RecipeManager.recipes[this.CurrentRecipeComboIdx].ContainsItemID(itemIndex);
                game.DrawColoredRectangle(cellRect, isIngredient ? Color.Green : Color.Red);
                // The hovered cell gets a gold outline and the item name under it.
                if (this.mouseHoverIdx == itemIndex)
                {
                    game.DrawRectOutline(Color.Gold, cellRect, 3f);
                    game.DrawString(fullItem.Name, new Vector2(cellRect.X, cellRect.Bottom), Color.Black, false);
                }
                // The sprite is inset 10 px on each side, giving 40 px inside the 60 px cell.
                cellRect.X += 10;
                cellRect.Y += 10;
                cellRect.Width = ITEM_SIZE - 20;
                cellRect.Height = ITEM_SIZE - 20;
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(fullItem.spriteIdx), cellRect, Color.White * (isIngredient ? 1f : 0.3f));
            }
            // Shows a 1-based recipe number, so the first recipe reads "1 of n".
            game.DrawString("Recipe #" + (object)(this.CurrentRecipeComboIdx + 1) + " of " + (object)TopDownEditor.RecipeManager.recipes.Count, new Vector2(200f, 80f), Color.Black, false);
            game.DrawString(TopDownEditor.RecipeManager.recipes[this.CurrentRecipeComboIdx].GetResultName(), new Vector2(200f, 118f), Color.Black, false);
            if (this.SelectedItemIdx != -1)
                game.DrawString("Selected item is " + TopDownEditor.LootManager.FullItemList[this.SelectedItemIdx].Name, new Vector2(200f, 400f), Color.Black, false);
            for (int index = 0; index < this.uiControls.Count; ++index)
                this.uiControls[index].Draw(game, (Microsoft.Xna.Framework.Graphics.SpriteFont)null);
        }

        private enum EditMode
        {
            BROWSING,
        }
    }
}
