using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using System.Collections.Generic;
using System.IO;

namespace MonoProtoFramework
{
    /// <summary>
    /// Editor for the combo sprites of one ComboSpriteData (Shift+F11). The current combo sprite
    /// is drawn from comboSpriteStartPoint; sprites are dragged in from the picker on the right,
    /// and a component is selected and moved by dragging it with the mouse.
    /// </summary>
    public class ComboSpriteEditor
    {
        /// <summary>
        /// Where the current combo sprite's origin is drawn; ComboSprite.AddComponent measures a
        /// mouse placement from it.
        /// </summary>
        public static Point comboSpriteStartPoint = new Point(250, 150);
        public static bool ShowComponentOutline = true;
        public static bool ShowOverallOutline = true;

        public ComboSpriteUndoManager undoManager = new ComboSpriteUndoManager();

        private ComboSpriteData data;
        private int currentComboSprite;

        /// <summary>
        /// Component under the mouse, topmost first; -1 means none.
        /// </summary>
        private int mouseHighlight = -1;
        private bool draggingComponent;
        private bool dragUndoPushed;
        private bool help;
        private SpritePicker spritePicker;

        private GUIControlButton NewComboButton = new GUIControlButton(new Rectangle(10, 60, 200, 30), "New Combo Sprite", TextLocation.MiddleMiddle);
        private GUIControlButton SaveButton = new GUIControlButton(new Rectangle(10, 95, 200, 30), "Save Changes", TextLocation.MiddleMiddle);

        private ComboSprite CurrentComboSprite
        {
            get
            {
                return data.comboSprites[currentComboSprite];
            }
        }

        public ComboSpriteEditor()
        {
            NewComboButton.Clicked += NewComboButton_Clicked;
            SaveButton.Clicked += SaveButton_Clicked;
        }

        /// <summary>
        /// Edits the game's combo sprites, loading them first if nothing has yet.
        /// </summary>
        public void Setup()
        {
            if (BaseGame.comboSpriteData == null)
            {
                BaseGame.comboSpriteData = ComboSpriteData.Load(Path.Combine(BaseGame.DataPath, "ComboSpriteData"));
            }
            Setup(BaseGame.comboSpriteData);
        }

        /// <summary>
        /// Reopening the same data keeps the current combo sprite and the undo history. An empty
        /// set gets one blank combo sprite so there is always one to edit.
        /// </summary>
        public void Setup(ComboSpriteData comboData)
        {
            if (data != comboData)
            {
                data = comboData;
                currentComboSprite = 0;
                undoManager.Reset();
            }
            if (data.comboSprites.Count == 0)
            {
                data.comboSprites.Add(new ComboSprite());
            }
            // The picker lists BaseGame.allSprites, so it is made once those are loaded.
            if (spritePicker == null && BaseGame.allSprites != null)
            {
                spritePicker = new SpritePicker();
                spritePicker.Setup(new Point(BaseGame.GameWindowWidth - 250, 0));
                spritePicker.LeftClickedSprite += PickerLeftClicked;
                spritePicker.RightClickedSprite += PickerRightClicked;
            }
        }

        /// <summary>
        /// Makes the combo sprite at index (kept within the list) the one being edited.
        /// </summary>
        public void SelectComboSprite(int index)
        {
            currentComboSprite = MathHelper.Clamp(index, 0, data.comboSprites.Count - 1);
        }

        public void Cleanup()
        {
            draggingComponent = false;
            mouseHighlight = -1;
            if (undoManager.UnsavedChanges)
            {
                BaseGame.AddBanner("Combo sprites have unsaved changes", Color.Red);
            }
        }

        private void NewComboButton_Clicked(object sender)
        {
            data.comboSprites.Add(new ComboSprite());
            currentComboSprite = data.comboSprites.Count - 1;
            undoManager.UnsavedChanges = true;
        }

        private void SaveButton_Clicked(object sender)
        {
            data.Save();
            undoManager.UnsavedChanges = false;
            BaseGame.AddBanner("Saving Combo Sprites");
        }

        /// <summary>
        /// A left click on a picker sprite puts it on the current component.
        /// </summary>
        private void PickerLeftClicked(int sprite)
        {
            if (CurrentComboSprite.components.Count > CurrentComboSprite.currentComponent)
            {
                PushUndo();
                CurrentComboSprite.SetCurrentComponentSprite(sprite);
            }
        }

        /// <summary>
        /// A right click on a picker sprite adds it as a new component at the combo's origin.
        /// </summary>
        private void PickerRightClicked(int sprite)
        {
            PushUndo();
            CurrentComboSprite.AddComponent(new ComboSpriteComponent(sprite), false);
        }

        private void PushUndo()
        {
            undoManager.PushToStack(currentComboSprite, CurrentComboSprite);
        }

        public void Update()
        {
            if (BaseGame.WasKeyPressed(Keys.F1))
            {
                help = !help;
            }

            if (spritePicker != null)
            {
                // A sprite dragged out of the picker is dropped as a new component at the mouse.
                // PickedSprite is read before the picker's Update, which forgets the drag once the
                // button is up.
                if (!BaseGame.mouseInput.mouseLeftPressed && spritePicker.PickedSprite != -1)
                {
                    PushUndo();
                    CurrentComboSprite.AddComponent(new ComboSpriteComponent(spritePicker.PickedSprite), true);
                }
                spritePicker.Update();
            }
            NewComboButton.Update();
            SaveButton.Update();

            if (BaseGame.WasKeyPressed(Keys.OemComma))
            {
                // Paging wraps at both ends.
                currentComboSprite = currentComboSprite == 0 ? data.comboSprites.Count - 1 : currentComboSprite - 1;
            }
            if (BaseGame.WasKeyPressed(Keys.OemPeriod))
            {
                currentComboSprite = currentComboSprite == data.comboSprites.Count - 1 ? 0 : currentComboSprite + 1;
            }
            if (BaseGame.WasKeyPressed(Keys.N))
            {
                NewComboButton_Clicked(null);
            }
            if (BaseGame.WasKeyPressed(Keys.Tab))
            {
                CurrentComboSprite.ChangeComponent(BaseGame.IsShiftDown() ? -1 : 1);
            }
            if (BaseGame.WasKeyPressed(Keys.O))
            {
                ShowComponentOutline = !ShowComponentOutline;
            }
            if (BaseGame.WasKeyPressed(Keys.L))
            {
                ShowOverallOutline = !ShowOverallOutline;
            }
            if (BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsCtrlDown())
            {
                SaveButton_Clicked(null);
            }
            if (BaseGame.WasKeyPressed(Keys.Z) && BaseGame.IsCtrlDown() && undoManager.CanUndo())
            {
                currentComboSprite = undoManager.Undo(data.comboSprites);
            }

            UpdateCurrentComponentKeys();
            UpdateMouse();
        }

        /// <summary>
        /// Keys acting on the current component; each edit first keeps an undo copy.
        /// </summary>
        private void UpdateCurrentComponentKeys()
        {
            if (CurrentComboSprite.components.Count <= CurrentComboSprite.currentComponent)
            {
                return;
            }
            // Shift moves 8 pixels a press instead of 1.
            int amt = BaseGame.IsShiftDown() ? 8 : 1;
            Point move = Point.Zero;
            if (BaseGame.WasKeyPressed(Keys.Left)) move.X -= amt;
            if (BaseGame.WasKeyPressed(Keys.Right)) move.X += amt;
            if (BaseGame.WasKeyPressed(Keys.Up)) move.Y -= amt;
            if (BaseGame.WasKeyPressed(Keys.Down)) move.Y += amt;
            if (move != Point.Zero)
            {
                PushUndo();
                CurrentComboSprite.MoveComponent(move);
            }
            if (BaseGame.WasKeyPressed(Keys.PageUp))
            {
                PushUndo();
                CurrentComboSprite.MoveComponentUp();
            }
            if (BaseGame.WasKeyPressed(Keys.PageDown))
            {
                PushUndo();
                CurrentComboSprite.MoveComponentDown();
            }
            if (spritePicker != null && (BaseGame.WasKeyPressed(Keys.OemOpenBrackets) || BaseGame.WasKeyPressed(Keys.OemCloseBrackets)))
            {
                // Steps the current component's sprite through the picker's list.
                PushUndo();
                CurrentComboSprite.ChangeSprite(spritePicker.ChangeSprite(BaseGame.WasKeyPressed(Keys.OemOpenBrackets) ? -1 : 1, CurrentComboSprite.GetCurrentSprite()));
            }
            if (BaseGame.WasKeyPressed(Keys.Delete) || BaseGame.WasKeyPressed(Keys.Back))
            {
                PushUndo();
                CurrentComboSprite.RemoveCurrentComponent();
            }
        }

        /// <summary>
        /// A press on a component selects it and dragging moves it. Positions come from the last
        /// draw, which places every component from comboSpriteStartPoint.
        /// </summary>
        private void UpdateMouse()
        {
            mouseHighlight = -1;
            if (spritePicker == null || !spritePicker.MouseInUse)
            {
                // Later components are drawn on top, so the search runs from the end.
                for (int i = CurrentComboSprite.components.Count - 1; i >= 0; i--)
                {
                    if (CurrentComboSprite.components[i].ActualLocation.Intersects(BaseGame.MouseRelativePosition))
                    {
                        mouseHighlight = i;
                        break;
                    }
                }
            }

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed && mouseHighlight != -1)
            {
                CurrentComboSprite.SelectComponent(mouseHighlight);
                draggingComponent = true;
                dragUndoPushed = false;
            }
            else if (draggingComponent)
            {
                if (BaseGame.mouseInput.mouseLeftPressed)
                {
                    Point change = BaseGame.mouseInput.GetPositionChange().ToPoint();
                    if (change != Point.Zero)
                    {
                        // One undo copy per drag, taken when it first moves.
                        if (!dragUndoPushed)
                        {
                            PushUndo();
                            dragUndoPushed = true;
                        }
                        CurrentComboSprite.MoveComponent(change);
                    }
                }
                else
                {
                    draggingComponent = false;
                }
            }
        }

        public void Draw(BaseGame game)
        {
            CurrentComboSprite.EditorDraw(game, comboSpriteStartPoint, mouseHighlight);

            game.DrawString("COMBO SPRITE EDITOR", new Vector2(10, 10), Color.Gold);
            if (undoManager.UnsavedChanges)
            {
                game.DrawString("UNSAVED CHANGES", new Vector2(10, 30), Color.Red);
            }
            NewComboButton.Draw(game);
            SaveButton.Draw(game);
            game.DrawString("Combo " + (currentComboSprite + 1) + " of " + data.comboSprites.Count + ": " + CurrentComboSprite, new Vector2(10, 135), Color.White);
            if (CurrentComboSprite.components.Count > CurrentComboSprite.currentComponent)
            {
                game.DrawString("Component " + (CurrentComboSprite.currentComponent + 1) + ", sprite " + CurrentComboSprite.GetCurrentSprite(), new Vector2(10, 155), Color.White);
            }

            if (spritePicker != null)
            {
                spritePicker.Draw(game);
            }

            if (help)
            {
                int y = 200;
                game.DrawColoredRectangle(new Rectangle(0, y - 10, 450, 300), Color.Black);
                foreach (string line in new string[] {
                    "Help (F1)",
                    "< or > to change combo sprite, N for a new one",
                    "Drag a sprite from the picker to add a component",
                    "Right click a picker sprite to add it at the origin",
                    "Left click a picker sprite to set the current component's",
                    "Click or Tab/Shift+Tab to select a component, drag to move",
                    "Arrow keys to move it (Shift for 8 pixels)",
                    "[ or ] to change its sprite",
                    "Page Up or Page Down to change its draw order",
                    "Delete or Backspace to remove it",
                    "O / L to toggle component / overall outline",
                    "Ctrl+Z to undo, Ctrl+S to save" })
                {
                    game.DrawString(line, new Vector2(10, y), Color.White);
                    y += 22;
                }
            }
            else
            {
                game.DrawString("F1 for help", new Vector2(10, 175), Color.White);
            }
        }
    }

    /// <summary>
    /// The combo-sprite editor's undo: each entry is a copy of one combo sprite taken before an
    /// edit, at most 100 of them.
    /// </summary>
    public class ComboSpriteUndoManager
    {
        private const int MAX_UNDO_COUNT = 100;
        private List<KeyValuePair<int, ComboSprite>> UndoStack = new List<KeyValuePair<int, ComboSprite>>();

        /// <summary>
        /// Set by each push and by other edits, cleared by Reset and by saving.
        /// </summary>
        public bool UnsavedChanges;

        public void PushToStack(int comboSpriteIdx, ComboSprite beforeEdit)
        {
            if (UndoStack.Count >= MAX_UNDO_COUNT)
            {
                UndoStack.RemoveAt(0);
            }
            UndoStack.Add(new KeyValuePair<int, ComboSprite>(comboSpriteIdx, new ComboSprite(beforeEdit)));
            UnsavedChanges = true;
        }

        public bool CanUndo()
        {
            return UndoStack.Count > 0;
        }

        /// <summary>
        /// Puts the last copy back in its place in comboSprites and returns that index.
        /// </summary>
        public int Undo(List<ComboSprite> comboSprites)
        {
            KeyValuePair<int, ComboSprite> last = UndoStack[UndoStack.Count - 1];
            UndoStack.RemoveAt(UndoStack.Count - 1);
            comboSprites[last.Key] = last.Value;
            return last.Key;
        }

        public void Reset()
        {
            UndoStack.Clear();
            UnsavedChanges = false;
        }
    }
}
