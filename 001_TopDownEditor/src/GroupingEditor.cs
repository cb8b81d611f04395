/*
 * Edits the objects inside a prefab grouping: it lists them in an overlay, outlines them in the
 * world, and lets the user select, nudge, reorder, edit or remove each one. DrawOverlay runs the
 * hit tests for the list each frame and stores the row and action under the mouse in
 * hoveredOverObject and hoveredAction. The next Update acts on that stored state, so a list click
 * always uses the hover result from the last overlay pass. Dragging a row changes the order of
 * groupedObjects directly. Removing entries can dissolve the grouping and end the mode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    class GroupingEditor : EditorMode
    {
        /// <summary>
        /// The grouping whose groupedObjects list is shown, reordered and changed in place.
        /// </summary>
        GroupingPrefabObject groupingToEdit;

        /// <summary>
        /// Index into groupedObjects, or -1 when nothing is selected; it drives the nudge keys and
        /// the properties panel.
        /// </summary>
        int objectSelected = -1;
        int objectToDrag = -1;

        PanelSelectedGameObject panelSelectedObject = new PanelSelectedGameObject(1670, 50);

        /// <summary>
        /// Set when a drag starts in Update; DrawOverlay clears it once the left button is no
        /// longer held.
        /// </summary>
        bool IsDraggingComponent;

        /// <summary>
        /// Reset to -1 at the start of each DrawOverlay, so it only holds a value while the mouse
        /// is over a list row.
        /// </summary>
        int hoveredOverObject = -1;

        ObjectAction hoveredAction = ObjectAction.Nada;
        enum ObjectAction
        {
            Drag,
            Edit,
            Remove,
            /// <summary>
            /// No action: the mouse is on a row's border area but not on its label or buttons.
            /// </summary>
            Nada
        }
        public GroupingEditor(GroupingPrefabObject groupingPrefabObject)
        {
            this.groupingToEdit = groupingPrefabObject;
            // Tells the shared properties panel that it is showing an object inside a grouping.
            this.panelSelectedObject.InGroupEditing = true;
            DrawInWorld = true;
        }

        public override void Update()
        {
            
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                this.Finished = true;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.F3))
            {
                IsMainViewVisible = !IsMainViewVisible;
            }

            // A world click selects the first grouped object whose bounds contain the mouse; where
            // objects overlap, the one earlier in the list wins.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                for (int i = 0; i < groupingToEdit.groupedObjects.Count; i++)
                {
                    Rectangle rect = new Rectangle(groupingToEdit.groupedObjects[i].Location, groupingToEdit.groupedObjects[i].Size);

                    if (rect.Intersects(BaseGame.MouseRelativePosition))
                    {
                        this.objectSelected = i;
                        panelSelectedObject.SetSelectedPrefab(groupingToEdit.groupedObjects[i]);
                        break;
                    }
                }
            }

            if (this.hoveredOverObject != -1) 
            { 
                // A drag begins on the press, while edit and remove wait for the click below.
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A))
                {
                    if (this.hoveredAction == ObjectAction.Drag)
                    {
                        objectToDrag = this.hoveredOverObject;
                        objectSelected = this.hoveredOverObject;
                        panelSelectedObject.SetSelectedPrefab(groupingToEdit.groupedObjects[objectSelected]);
                        IsDraggingComponent = true;
                    }
                    
                }

                // Edit and remove can end the mode or shrink the list, so they act on the index
                // taken from the last overlay pass.
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
                {
                    switch (this.hoveredAction)
                    {
                        case ObjectAction.Drag:

                            break;
                        case ObjectAction.Edit:
                            EditObject(groupingToEdit.groupedObjects[this.hoveredOverObject]);
                            break;
                        case ObjectAction.Remove:
                            RemovePrefabFromGroup(this.hoveredOverObject);
                            break;
                    }
                }
                
            }

            
            // The count check also covers a selection that has become stale after a removal.
            if (this.objectSelected != -1 && groupingToEdit.groupedObjects.Count > this.objectSelected)
            {
                // Each press moves the object 2 units, and holding Shift repeats the move every
                // frame; the single-press S and A moves are skipped while Ctrl is held.
                if ((BaseGame.WasKeyPressed_Old(Keys.S) && !BaseGame.IsCtrlDown(false)) || (BaseGame.IsKeyDown_Old(Keys.S) && BaseGame.IsShiftDown(false))) 
                { 
                    groupingToEdit.groupedObjects[this.objectSelected].AdjustLocation(new Point(0, 2));
                }

                if (BaseGame.WasKeyPressed_Old(Keys.W) || (BaseGame.IsKeyDown_Old(Keys.W) && BaseGame.IsShiftDown(false)))
                {
                    groupingToEdit.groupedObjects[this.objectSelected].AdjustLocation(new Point(0, -2));
                }

                if ((BaseGame.WasKeyPressed_Old(Keys.A) && !BaseGame.IsCtrlDown(false)) || (BaseGame.IsKeyDown_Old(Keys.A) && BaseGame.IsShiftDown(false)))
                {
                    groupingToEdit.groupedObjects[this.objectSelected].AdjustLocation(new Point(-2, 0));
                }

                if (BaseGame.WasKeyPressed_Old(Keys.D) || (BaseGame.IsKeyDown_Old(Keys.D) && BaseGame.IsShiftDown(false)))
                {
                    groupingToEdit.groupedObjects[this.objectSelected].AdjustLocation(new Point(2, 0));
                }

                panelSelectedObject.Update(50);
            }
        }

        internal override void Draw(BaseGame game)
        { 
            // The grouping's own editor view is drawn only while F3 has hidden the main view.
            if (!IsMainViewVisible)
            {
                groupingToEdit.DrawEditor(game);
            }

            // World outlines are hidden while Alt or Shift is held; an object is outlined gold
            // under the mouse and drawn thicker when it is selected or its list row is hovered.
            if (!BaseGame.IsAltDown() && !BaseGame.IsShiftDown())
            {
                for (int i = 0; i < groupingToEdit.groupedObjects.Count; i++)
                {
                    Rectangle rect = new Rectangle(groupingToEdit.groupedObjects[i].Location, groupingToEdit.groupedObjects[i].Size);
                    Color color = rect.Intersects(BaseGame.MouseRelativePosition) ? Color.Gold : Color.White;

                    game.DrawRectOutline(color, rect, this.objectSelected == i || this.hoveredOverObject == i ? 3 : 1);
                }
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            int topLeftX = 10;
            int topLeftY = 50;

            // Hover state is rebuilt from scratch on every overlay pass, so a row the mouse has
            // left stops counting as hovered.
            this.hoveredOverObject = -1;
            this.hoveredAction = ObjectAction.Nada;

            if (this.objectSelected != -1)
            {
                // Backing panel 260 wide behind the properties panel, 50 units taller than its
                // contents.
                game.DrawColoredRectangle(new Rectangle(panelSelectedObject.startX, 0, 260, panelSelectedObject.GetPanelContentsHeight() + 50), EditorPanel.PANEL_COLOR);
                panelSelectedObject.Draw(game);
            }

            for (int i = 0; i < groupingToEdit.groupedObjects.Count; i++)
            {
                // Rows are 25 apart starting at y 50, so row i has its top at 50 + 25i; rows below
                // the window are not drawn or hit-tested.
                if (topLeftY - 1 + i * 25 < 49 || topLeftY - 1 + i * 25 > BaseGame.GameWindowHeight)
                    continue;

                // The 250-wide outline covers the 200-wide label plus both 16-wide buttons: label
                // spans x 10–210, edit 215–231, remove 236–252.
                Rectangle outline = new Rectangle(topLeftX - 1, topLeftY - 1 + (i * 25), 250, 22);
                Rectangle rect = new Rectangle(topLeftX, topLeftY + (i * 25), 200, 20);
                Rectangle editRect = new Rectangle(rect.Right + 5, rect.Y + 2, 16, 16);
                Rectangle removeRect = new Rectangle(editRect.Right + 5, rect.Y + 2, 16, 16);

                game.DrawColoredRectangle(outline, i == objectSelected ? Color.DarkGoldenrod : Color.Black);
                game.DrawColoredRectangle(rect, Color.White);
                game.DrawStyledString("#" + (i + 1) + ":" + groupingToEdit.groupedObjects[i].GetGameObject().GetObjectInfo(), new Vector2(rect.X + 10, rect.Y + 4), TextStyleEnum.Command, GUI.TextAlignment.LeftCenter, GlobalFonts.GUIFontSmall);

                game.DrawColoredRectangle(editRect, editRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Green : Color.GreenYellow);
                game.DrawColoredRectangle(removeRect, removeRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Red : Color.Firebrick);


                // These checks run in order and each overwrites the last, so remove beats edit,
                // edit beats drag, and the bare outline leaves the action at Nada.
                if (outline.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    this.hoveredOverObject = i;
                }

                if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, rect, 3);

                    this.hoveredOverObject = i;
                    this.hoveredAction = ObjectAction.Drag;
                }

                if (editRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    this.hoveredOverObject = i;
                    this.hoveredAction = ObjectAction.Edit;
                }

                if (removeRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    this.hoveredOverObject = i;
                    this.hoveredAction = ObjectAction.Remove;
                }
            }

            if (IsDraggingComponent)
            {
                int newIndex = -1;

                if (BaseGame.mouseInput.MousePosition.Y > topLeftY)
                {
                    // The target row is the mouse offset divided by row height, clamped to the
                    // last index; for example mouse y 130 gives (130-50)/25 = 3.
                    newIndex = Math.Min(this.groupingToEdit.groupedObjects.Count - 1, (BaseGame.mouseInput.MousePosition.Y - topLeftY) / 25);

                    game.DrawColoredRectangle(new Rectangle(topLeftX + 155, topLeftY + (newIndex * 25), 20, 3), Color.Black);

                    PrefabObject objectToMove = groupingToEdit.groupedObjects[objectToDrag];

                    // The dragged object is moved again on every frame and its tracked index is
                    // updated, so both the drag and the selection follow it to its new slot.
                    groupingToEdit.groupedObjects.RemoveAt(objectToDrag);
                    groupingToEdit.groupedObjects.Insert(newIndex, objectToMove);

                    objectToDrag = newIndex;
                    objectSelected = newIndex;
                }

                if (!BaseGame.mouseInput.mouseLeftPressed)
                    IsDraggingComponent = false;
            }
        }

        private void EditObject(PrefabObject prefab)
        {
            // Only interior script objects can be edited; this switches to the interior editor and
            // closes this mode.
            if (prefab.GetGameObject() is ScriptObject_Interior interior)
            {
                GameStateGameModeEditor.EnterInteriorEditMode(interior);

                this.Finished = true;
            }
        }

        private void RemovePrefabFromGroup(int toRemoveIdx)
        {
            // The removed object is added back to the editor's object state as a standalone prefab
            // before it leaves the group.
            GameStateGameModeEditor.editorgameObjectState.AddNewPrefabObject(groupingToEdit.groupedObjects[toRemoveIdx], false, false);

            groupingToEdit.groupedObjects.RemoveAt(toRemoveIdx);
            // The grouping's bounds are recomputed after removal.
            groupingToEdit.ResetSize();

            // A grouping left with one object is dissolved: that object is added back and selected
            // on its own, the grouping is removed from the map, and the mode ends.
            if (groupingToEdit.groupedObjects.Count == 1)
            {
                GameStateGameModeEditor.editorgameObjectState.AddNewPrefabObject(groupingToEdit.groupedObjects[0], false, false);
                GameStateGameModeEditor.editorgameObjectState.SelectPrefabObjects(new List<IPrefab> { (IPrefab)groupingToEdit.groupedObjects[0] });
                GameStateGameModeEditor.currentMap.RemovePrefabObject((IPrefab)groupingToEdit);

                this.Finished = true;
            }
        }
    }
}
