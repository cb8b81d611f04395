/*
 * Shows an editor screen for loot tables held by TopDownEditor.LootManager. A scrolling grid of
 * every known item lets the user toggle items in or out of the current table and pick one item to
 * set its own chance. Five sliders set how likely a drop of one to five items is. Every control
 * writes straight into the current LootTables entry, and SetTable copies that entry's values back
 * into the slider variables. Update sends input either to the name entry or to the browsing
 * controls, and Init must run first so the callback and table index are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework.Debug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    internal class LootTableEditor : TopDownEditor.EditorMode
    {
        /// <summary>
        /// The item grid is 12 columns by 10 rows, so 120 cells show at once. Each cell is 70 wide
        /// and 85 tall with a 60 pixel square drawn in it.
        /// </summary>
        private static int START_Y = 160;
        private static int WIDTH_PER_ITEM = 70;
        private static int HEIGHT_PER_ITEM = 85;
        private static int ITEM_SIZE = 60;
        private static int ITEMS_PER_ROW = 12;
        private static int ITEMS_LISTED_ON_SCREEN = 10 * ITEMS_PER_ROW;

        private enum EditMode : int { BROWSING, EDIT_NAME };

        private EditMode editMode;

        private GUIControlButton returntoeditorButton = new GUIControlButton(new Rectangle(100, 20, 100, 50), "Exit", TextLocation.MiddleMiddle);
        private GUIControlButton createnewButton = new GUIControlButton(new Rectangle(400, 20, 100, 50), "Create New", TextLocation.MiddleMiddle);
        private GUIControlButton saveButton = new GUIControlButton(new Rectangle(700, 20, 100, 50), "Save", TextLocation.MiddleMiddle);
        private GUIControlButton nameeditButton = new GUIControlButton(new Rectangle(350, 115, 40, 25), "Edit", TextLocation.MiddleMiddle);

        private GameStateEnterName enterName = new GameStateEnterName();

        /// <summary>
        /// Told the table shown when the editor is left with Exit.
        /// </summary>
        private Action<int> onAcceptedTable;

        private IntVariable loot1Variable = new IntVariable(1, 1, 100, 1, "1 Item is {0}");
        private IntVariable loot2Variable = new IntVariable(0, 0, 100, 1, "2 Item is {0}");
        private IntVariable loot3Variable = new IntVariable(0, 0, 100, 1, "3 Item is {0}");
        private IntVariable loot4Variable = new IntVariable(0, 0, 100, 1, "4 Item is {0}");
        private IntVariable loot5Variable = new IntVariable(0, 0, 100, 1, "5 Item is {0}");

        /// <summary>
        /// Holds the chance of the one item picked with a right click, not a table-wide value.
        /// </summary>
        private IntVariable selectedVariable = new IntVariable(0, 0, 100, 1, "Chance of item is {0}");

        private List<GUIControlBase> uiControls = new List<GUIControlBase>();

        private GUIControlSlider loot1ItemSlider;
        private GUIControlSlider loot2ItemSlider;
        private GUIControlSlider loot3ItemSlider;
        private GUIControlSlider loot4ItemSlider;
        private GUIControlSlider loot5ItemSlider;
        /// <summary>
        /// This slider stays out of uiControls, so Update and DrawOverlay only drive it while an
        /// item is selected.
        /// </summary>
        private GUIControlSlider selectedItemSlider;

        public LootTableEditor()
        {
            loot1ItemSlider = new GUIControlSlider(new Rectangle(100, 500, 500, 20), 20, "1 item to drop {0}", loot1Variable, false);
            loot2ItemSlider = new GUIControlSlider(new Rectangle(100, 530, 500, 20), 20, "2 items to drop {0}", loot2Variable, false);
            loot3ItemSlider = new GUIControlSlider(new Rectangle(100, 560, 500, 20), 20, "3 items to drop {0}", loot3Variable, false);
            loot4ItemSlider = new GUIControlSlider(new Rectangle(100, 590, 500, 20), 20, "4 items to drop {0}", loot4Variable, false);
            loot5ItemSlider = new GUIControlSlider(new Rectangle(100, 620, 500, 20), 20, "5 items to drop {0}", loot5Variable, false);

            loot1ItemSlider.ValueChanged += LootChanceChanged;
            loot2ItemSlider.ValueChanged += LootChanceChanged;
            loot3ItemSlider.ValueChanged += LootChanceChanged;
            loot4ItemSlider.ValueChanged += LootChanceChanged;
            loot5ItemSlider.ValueChanged += LootChanceChanged;

            selectedItemSlider = new GUIControlSlider(new Rectangle(100, 420, 500, 20), 20, "Selected", selectedVariable, false);

            selectedItemSlider.ValueChanged += SelectedChanceChanged;

            uiControls.Add(returntoeditorButton);
            uiControls.Add(nameeditButton);

            uiControls.Add(createnewButton);
            uiControls.Add(saveButton);

            uiControls.Add(loot1ItemSlider);
            uiControls.Add(loot2ItemSlider);
            uiControls.Add(loot3ItemSlider);
            uiControls.Add(loot4ItemSlider);
            uiControls.Add(loot5ItemSlider);

            returntoeditorButton.Clicked += ReturnToEditorButton_Clicked;
            createnewButton.Clicked += CreateNewButton_Clicked;
            saveButton.Clicked += SaveButton_Clicked;
            nameeditButton.Clicked += NameeditButton_Clicked;

        }

        /// <summary>
        /// Writes the selected slider back as the per-item chance, and only once a right click has
        /// set SelectedItemIdx.
        /// </summary>
        void SelectedChanceChanged()
        {
            if(SelectedItemIdx != -1)
            {
                TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].SetLootChanceForItem(SelectedItemIdx, selectedVariable.Value);
            }
        }

        /// <summary>
        /// Any of the five drop-count sliders rewrites all five counts on the current table at
        /// once, so the table always matches the slider variables.
        /// </summary>
        void LootChanceChanged()
        {


            TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].SetLootChance(
                loot1Variable.Value,
                loot2Variable.Value,
                loot3Variable.Value,
                loot4Variable.Value,
                loot5Variable.Value);
        }

        /// <summary>
        /// The bounds check keeps name editing from starting on a table index past the end of the
        /// list.
        /// </summary>
        void NameeditButton_Clicked(object sender)
        {
            if (CurrentLootTableIdx < TopDownEditor.LootManager.LootTables.Count)
            {
                editMode = EditMode.EDIT_NAME;
                enterName.EnterMode(TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].Name);
            }
        }

        /// <summary>
        /// Ctrl+S also reaches this handler from Update, passing a null sender.
        /// </summary>
        void SaveButton_Clicked(object sender)
        {
            BaseGame.AddBanner("Saved loot tables");
            TopDownEditor.LootManager.SaveLootTables();
        }

        /// <summary>
        /// The new table is taken to be the last in the list, and SetTable moves the editor and its
        /// sliders onto it.
        /// </summary>
        void CreateNewButton_Clicked(object sender)
        {
            TopDownEditor.LootManager.AddNewLootTable();

            SetTable(TopDownEditor.LootManager.LootTables.Count - 1);
        }

        /// <summary>
        /// Only Exit reports the chosen table. Escape in Update sets Finished without calling
        /// onAcceptedTable.
        /// </summary>
        void ReturnToEditorButton_Clicked(object sender)
        {
            Finished = true;
            if (onAcceptedTable != null)
                onAcceptedTable(CurrentLootTableIdx);
        }

        /// <summary>
        /// Opens the editor on a table; onAccepted (may be null) is told the table chosen on exit.
        /// </summary>
        internal void Init(int lootTableIdx, Action<int> onAccepted)
        {
            // SetTable runs last so the sliders load from the table being opened.
            Finished = false;
            editMode = EditMode.BROWSING;
            onAcceptedTable = onAccepted;
            SetTable(lootTableIdx);
        }

        public override void Update()
        {
            // While the name is being typed, only enterName gets input. The early return keeps
            // buttons, scrolling and clicks from reacting to the same keys.
            if (editMode == EditMode.EDIT_NAME)
            {
                enterName.Update(50);
                if (enterName.ReadyToGo)
                {
                    if (editMode == EditMode.EDIT_NAME)
                    {
                        // The edited name goes into the table at CurrentLootTableIdx once the name
                        // entry reports it is ready.
                        TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].Name = enterName.currentName;
                    }
                    editMode = EditMode.BROWSING;
                }
                return;
            }
            for (int i = 0; i < uiControls.Count; i++)
            {
                uiControls[i].Update();
            }
            if(SelectedItemIdx != -1)
            {
                selectedItemSlider.Update();
            }

            // Down or a scroll-down moves the grid start by one item, not one row. lootIdx stops
            // at the last item index so at least one cell stays on screen.
            if (BaseGame.WasKeyPressed(Keys.Down) || BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                lootIdx++;
                if (lootIdx > (TopDownEditor.LootManager.FullItemList.Count - 1))
                {
                    lootIdx = (TopDownEditor.LootManager.FullItemList.Count - 1);
                }
            }
            if (BaseGame.WasKeyPressed(Keys.Up) || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                lootIdx--;
                if (lootIdx <0)
                {
                    lootIdx = 0;
                }
            }

            // The shoulder buttons or bracket keys cycle through tables and wrap at both ends. For
            // example, with 3 tables, stepping back from index 0 gives index 2. SetTable then
            // reloads the sliders.
            if (BaseGame.WasButtonPressed(Buttons.LeftShoulder) || BaseGame.WasKeyPressed(Keys.OemOpenBrackets))
            {
                CurrentLootTableIdx--;
                if(CurrentLootTableIdx < 0)
                {
                    CurrentLootTableIdx = TopDownEditor.LootManager.LootTables.Count - 1;
                }
                SetTable(CurrentLootTableIdx);
            }
            if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || BaseGame.WasKeyPressed(Keys.OemCloseBrackets))
            {
                CurrentLootTableIdx++;
                if(CurrentLootTableIdx > TopDownEditor.LootManager.LootTables.Count - 1)
                {
                    CurrentLootTableIdx = 0;
                }
                SetTable(CurrentLootTableIdx);

            }

            if(BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsCtrlDown())
            {
                SaveButton_Clicked(null);
            }

            if(BaseGame.WasKeyPressed(Keys.Escape) || BaseGame.WasButtonPressed(Buttons.Back))
            {
                Finished = true;
            }

            MouseUpdate();
        }

        /// <summary>
        /// Finds the item under the mouse with the same cell math as DrawOverlay, then applies
        /// clicks to it. mouseHoverIdx holds an index into FullItemList, not a grid position.
        /// </summary>
        private void MouseUpdate()
        {
            mouseHoverIdx = -1;
            for (int i = 0; i < ITEMS_LISTED_ON_SCREEN; i++)
            {
                // Example: with lootIdx 3 and i 13, row is 1 and column is 1. That gives item 16
                // in a rectangle at x 170, y 245, size 60 by 60.
                int idx = lootIdx + i;
                int row = (i / ITEMS_PER_ROW);
                int column = (i % ITEMS_PER_ROW);

                // Cells past the end of the item list are skipped so they can never be hovered.
                if (idx < TopDownEditor.LootManager.FullItemList.Count)
                {
                    Rectangle boundingRect = new Rectangle(100 + column * WIDTH_PER_ITEM, START_Y + row * HEIGHT_PER_ITEM, ITEM_SIZE, ITEM_SIZE);

                    if (BaseGame.mouseInput.MousePosition.Intersects(boundingRect))
                    {
                        mouseHoverIdx = idx;
                    }
                }
            }

            // A left click or the A button toggles the hovered item in or out of the current
            // table.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
            {
                if(mouseHoverIdx != -1)
                TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].AddOrRemoveLootDrop(mouseHoverIdx);
            }
            // A right click selects the hovered item and loads its chance into the selected
            // slider. SetTable leaves SelectedItemIdx as it is, so the selection stays on the same
            // item index when the table changes.
            if (BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                if(mouseHoverIdx != -1)
                {
                    SelectedItemIdx = mouseHoverIdx;
                    selectedVariable.Value = TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].GetLootChanceForItem(SelectedItemIdx);
                }
            }
        }

        /// <summary>
        /// lootIdx is the FullItemList index shown in the top-left grid cell.
        /// </summary>
        private int lootIdx = 0;
        public int CurrentLootTableIdx = 0;
        private int mouseHoverIdx = -1;

        /// <summary>
        /// -1 means no item is selected, and the selected slider and its label stay hidden.
        /// </summary>
        private int SelectedItemIdx = -1;

        /// <summary>
        /// Draws, in this order, a white backdrop, the item grid, the table header, the selected
        /// item panel, the drop-count labels and controls, and the name entry on top.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            for (int i = 0; i < ITEMS_LISTED_ON_SCREEN; i++)
            {
                int idx = lootIdx + i;
                int row = (i / ITEMS_PER_ROW);
                int column = (i % ITEMS_PER_ROW);

                // Drawing stops at the end of the item list. That is the same bound MouseUpdate
                // uses, so drawn cells and clickable cells match.
                if (idx >= TopDownEditor.LootManager.FullItemList.Count)
                    break;

                TopDownEditor.PickupableObject pobj = TopDownEditor.LootManager.FullItemList[idx];

                Rectangle boundingRect = new Rectangle(100 + column * WIDTH_PER_ITEM, START_Y + row * HEIGHT_PER_ITEM, ITEM_SIZE, ITEM_SIZE);

                bool isInList = TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].ContainsLootIdx(idx);

                // A green cell means the item is in the current table and red means it is not.
                // Included items also show their chance just above the cell.
                game.DrawColoredRectangle(boundingRect, (isInList) ? Color.Green : Color.Red);
                if (mouseHoverIdx == idx)
                {
                    game.DrawRectOutline(Color.Gold, boundingRect,3);
                    game.DrawString(pobj.Name, new Vector2(boundingRect.X, boundingRect.Bottom), Color.Black);
                }
                if(isInList)
                {
                    game.DrawString(TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].GetLootChanceForItem(idx).ToString(),
                        new Vector2(boundingRect.X, boundingRect.Top - 10), Color.Black);
                }

                // The sprite is inset 10 pixels on each side, so it is 40 by 40 inside the 60
                // pixel cell. It is drawn at 30% opacity when the item is not in the table.
                boundingRect.X += 10;
                boundingRect.Y += 10;
                boundingRect.Width = ITEM_SIZE-20;
                boundingRect.Height = ITEM_SIZE - 20;
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(pobj.spriteIdx), boundingRect, Color.White * ((isInList) ? 1f : 0.3f));
            }

            // The table number is shown starting from one, so index 0 reads as "Loot Table #1 of
            // n".
            game.DrawString("Loot Table #"+(CurrentLootTableIdx+1)+" of "+TopDownEditor.LootManager.LootTables.Count, new Vector2(200,80),Color.Black);
            game.DrawString(TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].Name, new Vector2(200, 118), Color.Black);

            if (SelectedItemIdx != -1)
            {
                game.DrawString("Selected item is "+TopDownEditor.LootManager.FullItemList[SelectedItemIdx].Name, new Vector2(200, 400), Color.Black);
                selectedItemSlider.Draw(game);
            }

            game.DrawString("Chance of looting...", new Vector2(600, 480), Color.Black);

            // Each of the five rows shows the same sum of all five drop counts. For example,
            // counts 1, 2, 0, 0, 1 print "in 4" on every row.
            game.DrawString("in " + GetTotalLootChance(), new Vector2(740, 500), Color.Black);
            game.DrawString("in " + GetTotalLootChance(), new Vector2(740, 530), Color.Black);
            game.DrawString("in " + GetTotalLootChance(), new Vector2(740, 560), Color.Black);
            game.DrawString("in " + GetTotalLootChance(), new Vector2(740, 590), Color.Black);
            game.DrawString("in " + GetTotalLootChance(), new Vector2(740, 620), Color.Black);

            for (int i = 0; i < uiControls.Count; i++)
            {
                uiControls[i].Draw(game);
            }

            if (editMode == EditMode.EDIT_NAME)
            {
                enterName.Draw(game);
            }

        }

        /// <summary>
        /// Adds up the five slider variables, not values read from the table.
        /// </summary>
        private int GetTotalLootChance()
        {
            return loot1Variable.Value + loot2Variable.Value + loot3Variable.Value + loot4Variable.Value + loot5Variable.Value;
        }

        /// <summary>
        /// Switches the current table and copies its chances for one to five items into the slider
        /// variables. It does not range-check the index, so callers pass a valid index.
        /// </summary>
        internal void SetTable(int lootTableIdx)
        {
            CurrentLootTableIdx = lootTableIdx;
            loot1Variable.Value = TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].GetLootChance(1);
            loot2Variable.Value = TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].GetLootChance(2);
            loot3Variable.Value = TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].GetLootChance(3);
            loot4Variable.Value = TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].GetLootChance(4);
            loot5Variable.Value = TopDownEditor.LootManager.LootTables[CurrentLootTableIdx].GetLootChance(5);

        }

    }
}
