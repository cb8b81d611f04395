/*
 * Shows a full-screen, scrollable list of prefabs, filtered by object type, so the user can pick
 * one either for a map object being edited or as the next prefab to place. Setup chooses the mode
 * from whether an object is passed, builds the list and registers keyboard shortcuts, which
 * Cleanup removes again. Update reads mouse, keyboard and gamepad input each frame, and
 * DrawOverlay renders rows and previews from the same index state. The fields onscreenIDStart,
 * mouseHoverIdx and mouseSelectedIdx are positions in PrefabsList, and changing the filter
 * rebuilds that list and resets them. Every way out goes through ExitScreen, which only raises
 * Finished.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using TopDownEditor;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    internal class PrefabPicker
    {
        /// <summary>
        /// Raised by ExitScreen when the picker should close; this class only ever sets it to true.
        /// </summary>
        public bool Finished;
        /// <summary>
        /// Lets the editor show game object details while the picker is open.
        /// </summary>
        public bool ShowDebug;
        /// <summary>
        /// Map object whose prefab is being changed, or null when the picker is choosing a prefab
        /// to place; Accept and New rewrite its PrefabID in place.
        /// </summary>
        private TopDownEditor.PrefabObject SelectedPrefab;
        /// <summary>
        /// True when Setup received an object; it decides which branch Accept takes and whether
        /// Apply To All does anything.
        /// </summary>
        private bool EditingSelectedObject;

        /// <summary>
        /// Prefabs passing the current type filter, sorted by PrefabType; every index field below
        /// is a position in this list, not a prefab ID.
        /// </summary>
        private List<TopDownEditor.Prefab> PrefabsList = new List<TopDownEditor.Prefab>();

        /// <summary>
        /// Setup toggles only this button, making it active just in edit mode.
        /// </summary>
        private MonoProtoFramework.GUI.GUIControlButton ApplyToAllInLevelBtn = new MonoProtoFramework.GUI.GUIControlButton(new Microsoft.Xna.Framework.Rectangle(740, 10, 60, 35), "Apply To All", TextLocation.MiddleMiddle);
        private MonoProtoFramework.GUI.GUIControlButton AcceptBtn = new MonoProtoFramework.GUI.GUIControlButton(new Microsoft.Xna.Framework.Rectangle(500, 10, 60, 35), "Accept", TextLocation.MiddleMiddle);
        private MonoProtoFramework.GUI.GUIControlButton CancelBtn = new MonoProtoFramework.GUI.GUIControlButton(new Microsoft.Xna.Framework.Rectangle(580, 10, 60, 35), "Cancel", TextLocation.MiddleMiddle);
        private MonoProtoFramework.GUI.GUIControlButton NewBtn = new MonoProtoFramework.GUI.GUIControlButton(new Microsoft.Xna.Framework.Rectangle(660, 10, 60, 35), "New", TextLocation.MiddleMiddle);
        private MonoProtoFramework.GUI.GUIControlScrollBar ScrollBar = new MonoProtoFramework.GUI.GUIControlScrollBar(new Microsoft.Xna.Framework.Rectangle(1240, 50, 20, 900), 600);
        private MonoProtoFramework.GUI.GUIControlMultiChoiceLarge objectTypeFilter;
        /// <summary>
        /// Index of the prefab drawn in the top row; Update recomputes it each frame from the
        /// scroll bar, and SetOnscreenID writes it back into the bar.
        /// </summary>
        private int onscreenIDStart;
        /// <summary>
        /// Row under the mouse this frame, or -1; recomputed on every Update.
        /// </summary>
        private int mouseHoverIdx = -1;
        /// <summary>
        /// Row chosen by click, the A button or the comma and period keys, or -1 for none; Accept
        /// and Apply To All act on it.
        /// </summary>
        private int mouseSelectedIdx = -1;
        /// <summary>
        /// Row height in pixels, used for scroll sizing and for row spacing when drawing.
        /// </summary>
        private int SPACE_PER_LINE = 20;

        public PrefabPicker()
        {
            this.ApplyToAllInLevelBtn.Clicked += new MonoProtoFramework.GUI.GUIControlButton.EventHandler(this.ApplyToAllInLevel_Clicked);
            this.AcceptBtn.Clicked += new MonoProtoFramework.GUI.GUIControlButton.EventHandler(this.AcceptBtn_Clicked);
            this.CancelBtn.Clicked += new MonoProtoFramework.GUI.GUIControlButton.EventHandler(this.CancelBtn_Clicked);
            this.NewBtn.Clicked += new MonoProtoFramework.GUI.GUIControlButton.EventHandler(this.NewBtn_Clicked);
            // These labels are the exact strings IsItemInFilter compares CurrentOption against,
            // and each label pairs by position with the icon in the list below.
            this.objectTypeFilter = new MonoProtoFramework.GUI.GUIControlMultiChoiceLarge(new Microsoft.Xna.Framework.Rectangle(40, 10, TopDownEditor.EditorPanel.PANEL_WIDTH, 35), "Object Type", new string[9]
            {
                "Marker",
                "PickupableObject",
                "InteractableObject",
                "Interior",
                "Destructible",
                "Placeable",
                "Collision",
                "Combo",
                "Animated"
            }, new List<Microsoft.Xna.Framework.Rectangle>()
            {
                MonoProtoFramework.GUI.GUIControlBase.BLANK_TEXT,
                MonoProtoFramework.GUI.GUIControlBase.HAND_GRAB,
                MonoProtoFramework.GUI.GUIControlBase.INFO_SIGN,
                MonoProtoFramework.GUI.GUIControlBase.WORLD,
                MonoProtoFramework.GUI.GUIControlBase.BIN,
                MonoProtoFramework.GUI.GUIControlBase.BOOKMARK,
                MonoProtoFramework.GUI.GUIControlBase.COLLISION,
                MonoProtoFramework.GUI.GUIControlBase.CIRCLE,
                MonoProtoFramework.GUI.GUIControlBase.LOOP
            }, 6, 20, 20, false, Color.Firebrick);
            // Changing the filter rebuilds the list, so the handler must also reset every index
            // that points into the old one.
            this.objectTypeFilter.ChangedIndex += new Action(this.ChangedObjectTypeFilter);
        }

        /// <summary>
        /// Moves every map object using the edited object's current prefab onto the selected
        /// prefab, then recounts uses so the list and side panel match the map. Does nothing unless
        /// an object is being edited and a row is selected.
        /// </summary>
        private void ApplyToAllInLevel_Clicked(object sender)
        {
            if (this.mouseSelectedIdx == -1 || !this.EditingSelectedObject)
                return;
            GameStateGameModeEditor.currentMap.ChangeAllPrefabs(this.SelectedPrefab.PrefabID, this.PrefabsList[this.mouseSelectedIdx].UniqueID);
            TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.GenerateUseCountFromMap(GameStateGameModeEditor.currentMap.PrefabObjects);
            GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(this.SelectedPrefab);
        }

        /// <summary>
        /// Gives the edited object its own copy of its prefab, then closes the picker even when
        /// CreateNewPrefab declined to act.
        /// </summary>
        private void NewBtn_Clicked(object sender)
        {
            this.CreateNewPrefab();
            this.ExitScreen();
        }

        private void CancelBtn_Clicked(object sender)
        {
            this.ExitScreen();
        }

        /// <summary>
        /// With no selected row this just closes. Otherwise, in edit mode the edited object is
        /// switched to the selected prefab and the use counts and side panel are refreshed; in
        /// place mode the selected prefab becomes the one to place.
        /// </summary>
        private void AcceptBtn_Clicked(object sender)
        {
            if (this.mouseSelectedIdx != -1)
            {
                if (this.EditingSelectedObject)
                {
                    this.SelectedPrefab.PrefabID = this.PrefabsList[this.mouseSelectedIdx].UniqueID;
                    TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.GenerateUseCountFromMap(GameStateGameModeEditor.currentMap.PrefabObjects);
                    GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(this.SelectedPrefab);
                }
                else
                    GameStateGameModeEditor.SetPrefabToPlaceID(this.PrefabsList[this.mouseSelectedIdx].UniqueID);
            }
            // Reached on every path, including the gamepad Y button, which calls this handler
            // directly from Update.
            this.ExitScreen();
        }

        /// <summary>
        /// Indices into the old list would point at unrelated prefabs after the rebuild, so scroll,
        /// selection and hover all return to the start.
        /// </summary>
        private void ChangedObjectTypeFilter()
        {
            this.PopulatePrefabList();
            this.onscreenIDStart = 0;
            this.mouseSelectedIdx = -1;
            this.mouseHoverIdx = -1;
        }

        /// <summary>
        /// Passing null opens the picker for choosing a prefab to place; passing a map object opens
        /// it for changing that object's prefab. It rebuilds the list with the current filter and
        /// registers the shortcut keys that Cleanup later removes.
        /// </summary>
        internal void Setup(TopDownEditor.PrefabObject selectedPrefab)
        {
            this.EditingSelectedObject = selectedPrefab != null;
            this.SelectedPrefab = selectedPrefab;
            this.ApplyToAllInLevelBtn.Active = this.EditingSelectedObject;
            this.PopulatePrefabList();
            // Because the list is sorted by PrefabType, the first match is the top of the block
            // sharing the edited object's type. For example, with types sorted as Barrel, Crate,
            // Crate, Lamp and an edited Crate, onscreenIDStart becomes 1. The edited object's type
            // is looked up through PrefabsForDrawing by its PrefabID.
            for (int index = 0; index < this.PrefabsList.Count; ++index)
            {
                if (this.SelectedPrefab != null && this.PrefabsList[index].PrefabType == TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[this.SelectedPrefab.PrefabID].PrefabType)
                {
                    this.onscreenIDStart = index;
                    break;
                }
            }
            // Passes the visible height over the full list height; for example, a 1000 px window
            // and 90 prefabs give 900 / 1800 = 0.5.
            this.ScrollBar.SetMaxScrollPerWheel((float)(BaseGame.GameWindowHeight - 100) / (this.SPACE_PER_LINE * this.PrefabsList.Count));
            this.SetupKeys();
        }

        /// <summary>
        /// Escape closes the picker, comma moves the selection up and period moves it down; Cleanup
        /// removes each binding.
        /// </summary>
        private void SetupKeys()
        {
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.Escape, KeyBindingType.PRESSED, 0.2), new Action(this.ExitScreen));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.OemComma, KeyBindingType.JUST_DOWN, 0.2), new Action(this.MoveUpList));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.OemPeriod, KeyBindingType.JUST_DOWN, 0.2), new Action(this.MoveDownList));
        }

        private void ExitScreen()
        {
            this.Finished = true;
        }

        /// <summary>
        /// Undoes SetupKeys. New delegates over the same instance and method compare equal in .NET,
        /// so they match the ones registered there.
        /// </summary>
        public void Cleanup()
        {
            BaseGame.inputManager.RemoveKeyAction(Keys.Escape, new Action(this.ExitScreen));
            BaseGame.inputManager.RemoveKeyAction(Keys.OemComma, new Action(this.MoveUpList));
            BaseGame.inputManager.RemoveKeyAction(Keys.OemPeriod, new Action(this.MoveDownList));
        }

        /// <summary>
        /// Rebuilds the list from every prefab the manager holds, keeping those that match the
        /// current filter.
        /// </summary>
        private void PopulatePrefabList()
        {
            this.PrefabsList.Clear();
            foreach (TopDownEditor.Prefab allPrefab in TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.AllPrefabs)
            {
                if (this.IsItemInFilter(allPrefab))
                    this.PrefabsList.Add(allPrefab);
            }
            // List.Sort is not stable, so prefabs with equal PrefabType may come out in any order
            // among themselves.
            this.PrefabsList.Sort((Comparison<TopDownEditor.Prefab>)((itemA, itemB) => itemA.PrefabType.CompareTo(itemB.PrefabType)));
        }

        /// <summary>
        /// Matches the filter label to a runtime type test on the prefab's fabbedObject; the is
        /// test also accepts subclasses of the tested type. Any label without a branch here yields
        /// false.
        /// </summary>
        private bool IsItemInFilter(TopDownEditor.Prefab item)
        {
            if (this.objectTypeFilter.CurrentOption == "LevelExit")
            {
                if (item.fabbedObject is TopDownEditor.ScriptObject_LevelExit)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "Marker")
            {
                if (item.fabbedObject is TopDownEditor.ScriptObject_LevelMarker)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "PickupableObject")
            {
                if (item.fabbedObject is TopDownEditor.SimplePickupableObject)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "InteractableObject")
            {
                if (item.fabbedObject is TopDownEditor.InteractableObject)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "Interior")
            {
                if (item.fabbedObject is TopDownEditor.ScriptObject_Interior)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "Destructible")
            {
                if (item.fabbedObject is TopDownEditor.DestructibleObject)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "Placeable")
            {
                if (item.fabbedObject is TopDownEditor.PlaceableObject)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "Collision")
            {
                if (item.fabbedObject is TopDownEditor.CollisionObject)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "Combo")
            {
                if (item.fabbedObject is TopDownEditor.ComboSpriteGameObject)
                    return true;
            }
            else if (this.objectTypeFilter.CurrentOption == "Animated" && item.fabbedObject is TopDownEditor.PlaceableAnimatedObject)
                return true;
            return false;
        }

        /// <summary>
        /// Keeps the scroll bar at the right edge of the new window size.
        /// </summary>
        internal void ChangedResolution()
        {
            this.ScrollBar.UpdateLocation(BaseGame.GameWindowWidth - 40, 50);
        }

        /// <summary>
        /// Runs once per frame while the picker is open: updates the controls, derives the top row
        /// from the scroll bar, applies scrolling and selection input, then finds the hovered row
        /// and handles clicks.
        /// </summary>
        internal void Update()
        {
            this.ApplyToAllInLevelBtn.Update();
            this.AcceptBtn.Update();
            this.CancelBtn.Update();
            this.ScrollBar.Update(BaseGame.GameWindowHeight - 100, this.PrefabsList.Count * this.SPACE_PER_LINE);
            this.objectTypeFilter.Update();
            // Maps the scroll fraction to a row index, capped at the last row; for example, 0.5
            // with 40 prefabs gives 20. With an empty list this yields -1, which DrawOverlay
            // treats as nothing to draw.
            this.onscreenIDStart = Math.Min(this.PrefabsList.Count - 1, (int)((double)this.ScrollBar.PercentScrolled * this.PrefabsList.Count));
            // Gamepad Y accepts and B cancels, through the same handlers as the buttons.
            if (BaseGame.WasButtonPressed(Buttons.Y))
                this.AcceptBtn_Clicked((object)null);
            else if (BaseGame.WasButtonPressed(Buttons.B))
                this.CancelBtn_Clicked((object)null);
            // The New button responds only when the map reports multiple objects of the edited
            // object's prefab, the same condition under which DrawOverlay shows it.
            if (this.SelectedPrefab != null && GameStateGameModeEditor.currentMap.HasMultipleObjectsOfThisPrefab(this.SelectedPrefab.PrefabID))
                this.NewBtn.Update();
            if (BaseGame.WasKeyPressed(Keys.Home))
                this.SetOnscreenID(0);
            if (BaseGame.WasKeyPressed(Keys.End))
                this.SetOnscreenID(this.PrefabsList.Count - 1);
            // Down, wheel down or right stick down scrolls one row, or ten with Shift;
            // SetOnscreenID clamps the result and moves the scroll bar to match.
            if (BaseGame.WasKeyPressed(Keys.Down) || BaseGame.mouseInput.GetScrollWheelDifference() < 0 || BaseGame.currentGamePadState.ThumbSticks.Right.Y < 0.0)
            {
                int newval = this.onscreenIDStart + (BaseGame.IsShiftDown() ? 10 : 1);
                this.SetOnscreenID(newval);
            }
            if (BaseGame.WasKeyPressed(Keys.Up) || BaseGame.mouseInput.GetScrollWheelDifference() > 0 || BaseGame.currentGamePadState.ThumbSticks.Right.Y > 0.0)
            {
                int newval = this.onscreenIDStart - (BaseGame.IsShiftDown() ? 10 : 1);
                this.SetOnscreenID(newval);
            }
            // Shoulder and d-pad buttons step the selection, like comma and period on the
            // keyboard.
            if (BaseGame.WasButtonPressed(Buttons.LeftShoulder) || BaseGame.WasButtonPressed(Buttons.DPadLeft))
                this.MoveUpList();
            if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || BaseGame.WasButtonPressed(Buttons.DPadRight))
                this.MoveDownList();
            // Rows start at y 50 and are 20 px high, matching DrawOverlay. The test is strict, so
            // a mouse exactly on a row boundary hovers nothing. For example, top row 10 and mouse
            // Y 95 give rows 50-70, 70-90 and 90-110, so index 12 is hovered.
            int y = 50;
            this.mouseHoverIdx = -1;
            for (int index = this.onscreenIDStart; index < this.PrefabsList.Count; ++index)
            {
                if (BaseGame.mouseInput.MousePosition.Y > y && BaseGame.mouseInput.MousePosition.Y < y + 20)
                {
                    this.mouseHoverIdx = index;
                    break;
                }
                y += 20;
            }
            // Edit shortcut that works only when a debugger is attached. The loop breaks before
            // adding 20, so y still holds the hovered row's top and the hit box sits on that row's
            // Edit label at x 550. A prefab without collision first gets a new component, so the
            // collision editor has one to work on.
            if (this.mouseHoverIdx != -1 && System.Diagnostics.Debugger.IsAttached)
            {
                Rectangle editHitBox = new Rectangle(550, y, 50, 20);
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen && BaseGame.mouseInput.MousePosition.Intersects(editHitBox))
                {
                    if (this.PrefabsList[this.mouseHoverIdx].fabbedObject.collisionComp == null)
                        this.PrefabsList[this.mouseHoverIdx].fabbedObject.collisionComp = new Component_Collision();
                    GameStateGameModeEditor.EditPrefabCollision(this.PrefabsList[this.mouseHoverIdx].fabbedObject);
                    this.ExitScreen();
                }
            }
            // A click or A press copies the hover into the selection, so clicking where no row is
            // hovered clears the selection.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                this.mouseSelectedIdx = this.mouseHoverIdx;
        }

        /// <summary>
        /// Clamps to 0..Count-1 and pushes the matching fraction to the scroll bar, so the next
        /// Update reads the same top row back; for example, 11 prefabs and top row 5 give 0.5.
        /// </summary>
        private void SetOnscreenID(int newval)
        {
            this.onscreenIDStart = newval;
            if (this.onscreenIDStart < 0)
                this.onscreenIDStart = 0;
            if (this.onscreenIDStart > this.PrefabsList.Count - 1)
                this.onscreenIDStart = this.PrefabsList.Count - 1;
            this.ScrollBar.SetPercentScrolled((float)this.onscreenIDStart / (this.PrefabsList.Count - 1));
        }

        /// <summary>
        /// Moves the selection one row down, starting at row 0 when nothing is selected. It scrolls
        /// only when the selection falls more than 20 rows below the top; for example, top 0 and
        /// selection 21 move the top to 1.
        /// </summary>
        private void MoveDownList()
        {
            ++this.mouseSelectedIdx;
            if (this.mouseSelectedIdx > this.PrefabsList.Count - 1)
                this.mouseSelectedIdx = this.PrefabsList.Count - 1;
            if (this.onscreenIDStart + 20 >= this.mouseSelectedIdx)
                return;
            this.SetOnscreenID(this.mouseSelectedIdx - 20);
        }

        /// <summary>
        /// Moves the selection one row up, clamped at 0, and scrolls so the selection becomes the
        /// top row once it moves above it.
        /// </summary>
        private void MoveUpList()
        {
            --this.mouseSelectedIdx;
            if (this.mouseSelectedIdx < 0)
                this.mouseSelectedIdx = 0;
            if (this.onscreenIDStart <= this.mouseSelectedIdx)
                return;
            this.SetOnscreenID(this.mouseSelectedIdx);
        }

        /// <summary>
        /// Draws the controls, then the visible rows, then a fixed preview of the selected prefab
        /// and a floating preview of the hovered one.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            this.ApplyToAllInLevelBtn.Draw(game, (Microsoft.Xna.Framework.Graphics.SpriteFont)null);
            this.AcceptBtn.Draw(game, (Microsoft.Xna.Framework.Graphics.SpriteFont)null);
            this.CancelBtn.Draw(game, (Microsoft.Xna.Framework.Graphics.SpriteFont)null);
            this.ScrollBar.Draw(game);
            this.objectTypeFilter.Draw(game, (Microsoft.Xna.Framework.Graphics.SpriteFont)null);
            if (this.SelectedPrefab != null && GameStateGameModeEditor.currentMap.HasMultipleObjectsOfThisPrefab(this.SelectedPrefab.PrefabID))
                this.NewBtn.Draw(game, (Microsoft.Xna.Framework.Graphics.SpriteFont)null);
            // Rows go down from y 50, one SPACE_PER_LINE apart, and stop once past 50 px above the
            // window bottom; the rowIndex >= 0 test covers the -1 start that an empty list gives.
            int rowY = 50;
            int rowIndex = this.onscreenIDStart;
            while (rowIndex >= 0 && rowIndex < this.PrefabsList.Count)
            {
                // The selected row is dark blue; other rows are violet, brighter and outlined in
                // white when hovered.
                if (this.mouseSelectedIdx != rowIndex)
                {
                    game.DrawColoredRectangle(new Rectangle(40, rowY, BaseGame.GameWindowWidth - 100, 20), this.mouseHoverIdx == rowIndex ? Color.BlueViolet : Color.BlueViolet * 0.7f);
                    if (this.mouseHoverIdx == rowIndex)
                        game.DrawRectOutline(Color.White, new Rectangle(40, rowY, BaseGame.GameWindowWidth - 100, 20), 1f);
                }
                else
                    game.DrawColoredRectangle(new Rectangle(40, rowY, BaseGame.GameWindowWidth - 100, 20), Color.DarkBlue * 0.9f);
                game.DrawString(this.PrefabsList[rowIndex].PrefabType, new Vector2(50f, rowY), Color.Black, false);
                // Marks the prefab that the edited object currently uses.
                if (this.SelectedPrefab != null && this.PrefabsList[rowIndex].UniqueID == this.SelectedPrefab.PrefabID)
                    game.DrawString("SELECTED", new Vector2(300f, rowY), Color.Gold, false);
                // A use count appears only for prefabs that have an entry in the manager's count
                // table.
                if (TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.PrefabUseCount.ContainsKey(this.PrefabsList[rowIndex].UniqueID))
                    game.DrawString(TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.GetAllUsesOfPrefab(this.PrefabsList[rowIndex].UniqueID).ToString() + " uses", new Vector2(400f, rowY), Color.White, false);
                // A red square with the collision icon flags prefabs whose fabbedObject has a
                // collision component.
                if (this.PrefabsList[rowIndex].fabbedObject.collisionComp != null)
                {
                    game.DrawColoredRectangle(new Rectangle(20, rowY, 20, 20), Color.Red);
                    game.DrawGUITexture(MonoProtoFramework.GUI.GUIControlBase.COLLISION, new Rectangle(20, rowY, 20, 20), Color.White);
                }
                // Label for the debug-only Edit hit box tested in Update.
                if (System.Diagnostics.Debugger.IsAttached)
                    game.DrawString("Edit", new Vector2(550f, rowY), Color.LawnGreen, false);
                rowY += this.SPACE_PER_LINE;
                if (rowY > BaseGame.GameWindowHeight - 50)
                    break;
                ++rowIndex;
            }
            // Shows the selected prefab in a fixed panel 100 px larger than the prefab. The
            // preview is drawn by moving the prefab's own fabbedObject to 650,150.
            if (this.mouseSelectedIdx != -1)
            {
                game.DrawColoredRectangle(new Rectangle(600, 100, this.PrefabsList[this.mouseSelectedIdx].fabbedObject.Location.Width + 100, this.PrefabsList[this.mouseSelectedIdx].fabbedObject.Location.Height + 100), Color.DeepPink);
                this.PrefabsList[this.mouseSelectedIdx].fabbedObject.UpdateLocation(new Point(650, 150));
                this.PrefabsList[this.mouseSelectedIdx].fabbedObject.Draw(game);
                // Pickup prefabs also show the name of the item they stand for, looked up by
                // StandinForObjectID in the loot list.
                if (this.PrefabsList[this.mouseSelectedIdx].fabbedObject is TopDownEditor.SimplePickupableObject fabbedObject)
                    game.DrawString(TopDownEditor.LootManager.FullItemList[fabbedObject.StandinForObjectID].Name, new Vector2(650f, 210f), Color.White, true);
            }
            // The hover preview is skipped for the selected row, which is already in the panel. It
            // sits 20 px right of and below the cursor and is pulled left to stay on screen; for
            // example, window 1280, object 100 wide and mouse X 1250 give Min(1170, 1270) = 1170.
            if (this.mouseHoverIdx != -1 && this.mouseSelectedIdx != this.mouseHoverIdx)
            {
                Point previewLocation = new Point(Math.Min(BaseGame.GameWindowWidth - this.PrefabsList[this.mouseHoverIdx].fabbedObject.Location.Width - 10, BaseGame.mouseInput.MousePosition.X + 20), BaseGame.mouseInput.MousePosition.Y + 20);
                game.DrawColoredRectangle(new Rectangle(previewLocation.X, previewLocation.Y, this.PrefabsList[this.mouseHoverIdx].fabbedObject.Location.Width + 10, this.PrefabsList[this.mouseHoverIdx].fabbedObject.Location.Height + 10), Color.DeepPink);
                this.PrefabsList[this.mouseHoverIdx].fabbedObject.UpdateLocation(new Point(previewLocation.X + 5, previewLocation.Y + 5));
                this.PrefabsList[this.mouseHoverIdx].fabbedObject.Draw(game);
            }
        }

        /// <summary>
        /// Reached only from New, which Update enables only with an edited object, so
        /// SelectedPrefab is set. It acts only when the map reports multiple objects of that
        /// prefab. It then builds a new object from the edited one, registers it under a new prefab
        /// ID, points the edited object at that ID and recounts uses so the list and side panel
        /// update.
        /// </summary>
        private void CreateNewPrefab()
        {
            if (!GameStateGameModeEditor.currentMap.HasMultipleObjectsOfThisPrefab(this.SelectedPrefab.PrefabID))
                return;
            TopDownEditor.ScriptableGameObject objectBasedOnId = TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.CreateNewObjectBasedOnID(this.SelectedPrefab);
            this.SelectedPrefab.PrefabID = TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.CreateNewPrefabID(objectBasedOnId);
            TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.GenerateUseCountFromMap(GameStateGameModeEditor.currentMap.PrefabObjects);
            GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(this.SelectedPrefab);
        }
    }
}
