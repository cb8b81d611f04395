/*
 * Handles the editor's interaction with placed prefab objects and level exits: hover detection,
 * click and Shift selection, dragging, keyboard and D-pad nudging, resizing, layer changes, cut,
 * copy, paste, delete, and the outlines and previews drawn over the map. Update processes keyboard
 * shortcuts and GameObjectsMouseUpdate processes mouse and gamepad input. Each frame
 * GameObjectsMouseUpdate runs its steps in a fixed order: hover, cursor, ResizeUpdate, drag,
 * click, then release. The selection is either the selectedobjects list or a single selectedExit.
 * Press and drag progress is carried between frames in movingObjectStart, mouseStart, gridchange
 * and the static moveSecondThing flag. Edits to prefabs are recorded on
 * GameStateGameModeEditor.undoManager, and UndoMove and UndoAdd are the entry points that replay
 * those entries.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TopDownEditor
{
   public class EditorGameObjectState
   {
      /// <summary>
      /// Sentinel for mouseSelectArea.X meaning no rubber-band area. ClearSelection writes it, and
      /// the release step, UndoMove and DrawMouseSelectArea all test for it.
      /// </summary>
      public static int INVALID_MOUSE_SELECT_AREA = -9999;
      /// <summary>
      /// Default side length in pixels for objects placed by Ctrl+click. It also sets the offset of
      /// a new level exit's StartPoint.
      /// </summary>
      public static int GAME_OBJECT_SIZE = 40;

      /// <summary>
      /// Shift-drag selection rectangle in mouse-relative map coordinates. While dragging
      /// right-to-left or bottom-to-top its Size is negative, so readers that need a proper
      /// rectangle must normalise it. It is shifted along with dragged objects and feeds
      /// GetTileSelection.
      /// </summary>
      public Rectangle mouseSelectArea;
      /// <summary>
      /// The current multi-object selection. PasteSelectedObjects replaces this reference with the
      /// list returned by the paste buffer, so other code should not keep a reference to the old
      /// list.
      /// </summary>
      public List<IPrefab> selectedobjects = new List<IPrefab>();

      /// <summary>
      /// Static, so every instance shares it. When on, moves and resizes act on the game object's
      /// second thing instead of its main location or size.
      /// </summary>
      private static bool moveSecondThing = false;
      public static bool MoveSecondThing { get { return moveSecondThing; } }

      /// <summary>
      /// True only between the first frame the mouse leaves the press point, as decided in
      /// SetMovingObjectStart, and the release handled in GameObjectsMouseUpdate.
      /// </summary>
      private bool movingObjects;
      private ScriptObject_LevelExit selectedExit;
      /// <summary>
      /// Latched on the first frame Y or OemPipe is held, so ResizeUpdate captures the starting
      /// size once and pushes a single undo entry on release.
      /// </summary>
      private bool resizingSelectedObject;
      /// <summary>
      /// Size of the selected game object when the resize began. The SCALE undo delta is this value
      /// minus the final size.
      /// </summary>
      private Point sizeBeforeChange = Point.Zero;
      /// <summary>
      /// Mouse position when the current press began. An X of -1 means no press is anchored, and
      /// GameObjectsMouseUpdate resets it to -1 on every frame the button is up.
      /// </summary>
      private Point movingObjectStart = new Point(-1, -1);
      /// <summary>
      /// Location of selectedobjects[0] at the press. The release step subtracts the final location
      /// from it to build the move undo delta.
      /// </summary>
      private Point firstobjectMoveLocation = new Point(-1, -1);
      /// <summary>
      /// Mouse position on the previous frame of a drag or resize, used to compute per-frame
      /// deltas. An X of -1 means unset, and both the drag and resize code reset it that way.
      /// </summary>
      private Rectangle mouseStart = new Rectangle(-1, -1, -1, -1);
      /// <summary>
      /// Nudge step in pixels. It keeps even coordinates even, matching the even-snap in
      /// AddNewPrefabObject.
      /// </summary>
      private int minimumMoveDistance = 2;

      /// <summary>
      /// Set once the mouse actually moves during a held resize and cleared when the resize ends.
      /// </summary>
      public bool movedForResize = false;

      /// <summary>
      /// Prefab IDs that IsFilteredObjectType rejects, so every instance of such an ID is ignored
      /// by hover and rubber-band selection.
      /// </summary>
      private HashSet<int> UnselectablePrefabs = new HashSet<int>();

      /// <summary>
      /// Recomputed at the start of each GameObjectsMouseUpdate. The click handling and
      /// DrawGameObjectOutlines read it later in the same frame.
      /// </summary>
      private IPrefab prefabAtMousePosition;

      /// <summary>
      /// Holds copied prefabs for Ctrl+V. Each editor state owns its own buffer.
      /// </summary>
      private GameObjectStatePasteBuffer pasteBuffer;

      /// <summary>
      /// Outline of whatever is under the mouse. An X of -1 means nothing is hovered.
      /// </summary>
      public Rectangle previewMouseHoverGameObject;

      // UNDO
      private Point gridchange = Point.Zero;

      /// <summary>
      /// Only the paste buffer needs construction; every other field starts from its initialiser.
      /// </summary>
      public EditorGameObjectState()
      {
         pasteBuffer = new GameObjectStatePasteBuffer();
      }

      /// <summary>
      /// Keyboard shortcuts for the object selection. Clipboard actions, deletion and move-to-mouse
      /// require CanEdit, Escape does not, and the per-key nudges and toggles run last through
      /// GameObjectKeyButtonCheck.
      /// </summary>
      public void Update()
      {
         if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.X) && GameStateGameModeEditor.CanEdit())
         {
            CutSelectedObjects();
         }
         if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.C) && GameStateGameModeEditor.CanEdit())
         {
            CopySelectedObjects();
         }
         if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.V) && GameStateGameModeEditor.CanEdit())
         {
            PasteSelectedObjects();
         }
         // Escape clears the object selection but leaves selectedExit untouched, since
         // ClearSelection does not touch the exit.
         if (BaseGame.WasKeyPressed_Old(Keys.Escape))
         {
            ClearSelection();
         }
         if (BaseGame.WasKeyPressed_Old(Keys.Back) || BaseGame.WasKeyPressed_Old(Keys.Delete))
         {
            if (GameStateGameModeEditor.CanEdit())
            {
               // Selected objects take priority. A level exit is deleted only when no prefab is
               // selected.
               if (selectedobjects.Count > 0)
               {
                  DeleteSelectedObjects(true);
               }
               else if (selectedExit != null)
               {
                  // The exit is removed through the overview's link list and no undo entry is
                  // pushed, so this deletion cannot be undone from here.
                  GameStateGameModeEditor.currentOverview.RemoveLink(selectedExit);
                  selectedobjects.Clear();
                  ClearSelection();
                  selectedExit = null;
               }
            }
         }
         // Snaps the selection so its first object's location lands on the mouse. The drag code
         // further down skips this frame's press so the two do not stack.
         if (BaseGame.WasKeyPressed_Old(Keys.OemQuotes) && !movingObjects && GameStateGameModeEditor.CanEdit()) //move objects to the mouse position
         {
            if (selectedobjects.Count > 0)
            {
               // One offset is computed from the first object and applied to all of them, so the
               // group keeps its shape. With the first object at (100,40) and the mouse at
               // (160,100), every object moves by (60,60).
               Point moveToMouse = BaseGame.MouseRelativePosition.Location - selectedobjects[0].Location; 
               foreach (IPrefab prefab in selectedobjects)
               {
                  // Sorting is deferred with sort false, then done once after the loop instead of
                  // once per object.
                  AdjustSelectedLocation(prefab, moveToMouse.X, moveToMouse.Y, false, true);
               }
               GameStateGameModeEditor.currentMap.SortPrefabObjects();
               GameStateGameModeEditor.GetOnscreenPrefabs();
               // Undo stores the negated offset because UndoMove adds deltaMoveChange to each
               // object's location.
               UndoOperationGameObject undo = new UndoOperationGameObject(GameObjectOperation.MOVE, selectedobjects, moveToMouse * new Point(-1), moveSecondThing);
               GameStateGameModeEditor.undoManager.PushToStack(undo);
            }
            else if(selectedExit != null) //move an exit to the mouse position
            {
               // With Move Second Thing on, the exit's second thing is moved so its StartPoint
               // lands on the mouse. Otherwise the exit's top-left corner is moved there. Neither
               // case pushes an undo entry.
               if(moveSecondThing == true)
               {
                  Point sizediff = BaseGame.MouseRelativePosition.Location - selectedExit.StartPoint;
                  selectedExit.MoveSecondThing(sizediff.X, sizediff.Y);
               }
               else
               {
                  Point sizediff = BaseGame.MouseRelativePosition.Location - selectedExit.Location.Location;
                  selectedExit.AdjustLocation(sizediff.X, sizediff.Y);
               }              
               GameStateGameModeEditor.GetOnscreenPrefabs();
            }
         }
         // Runs every frame, including when none of the shortcuts above fired.
         GameObjectKeyButtonCheck();
      }

      /// <summary>
      /// Two-phase drag for selected objects. Until movingObjects is set, SetMovingObjectStart
      /// anchors the press and then detects the first movement. After that, every frame shifts each
      /// object by the mouse delta since the previous frame.
      /// </summary>
      private void MoveSelectionUpdate()
      {
         if (movingObjects == false) //make sure the mouse is over one of the objects
         {
            if (GameStateGameModeEditor.CanEdit())
            {
               SetMovingObjectStart();
            }
         }
         else if (movingObjects == true) //while moving the objects update positions
         {
            // Here MovingSelectedObjectUpdate is reached only while movingObjects is true, so it
            // always takes its moving branch.
            foreach (IPrefab prefab in selectedobjects)
            {
               MovingSelectedObjectUpdate(prefab, false);
            }

            // Shifts the rubber-band rectangle with the objects so that the tile outline and
            // CanMoveSelectedObjects' hit test follow the drag.
            mouseSelectArea.Location += BaseGame.MouseRelativePosition.Location - mouseStart.Location;

            // mouseStart must be updated only after every object has used it. Moving this earlier
            // would give all but the first object a zero delta.
            mouseStart.X = BaseGame.MouseRelativePosition.X;
            mouseStart.Y = BaseGame.MouseRelativePosition.Y;

            // One sort and one onscreen refresh for the whole batch, since each object was moved
            // with sort false.
            GameStateGameModeEditor.currentMap.SortPrefabObjects();
            GameStateGameModeEditor.GetOnscreenPrefabs();
         }
      }

      /// <summary>
      /// Per-frame mouse and gamepad handling. The steps run in this order: hover lookup, cursor
      /// choice, resize, drag or rubber band, click selection or placement, then drag release.
      /// </summary>
      public void GameObjectsMouseUpdate(BaseGame game)
      {
         // A prefab under the mouse takes priority over a level exit for the hover outline.
         prefabAtMousePosition = IsMouseInExistingObject();

         ScriptObject_LevelExit overLevelLink = FindLevelExitAtMousePosition();

         if (prefabAtMousePosition != null)
         {
            previewMouseHoverGameObject = prefabAtMousePosition.LocationRect;
            PanelMisc.MouseOverToSelectPrefab = prefabAtMousePosition.PrefabID;
         }
         else if (overLevelLink != null)
         {
            previewMouseHoverGameObject = overLevelLink.Location;
         }
         else
         {
            // Writes the -1 sentinel that the draw code checks, and only when it is not already
            // set.
            if (previewMouseHoverGameObject.X != -1)
            {
               previewMouseHoverGameObject.X = -1;
            }
         }

         // Cursor shows Clone while resizing with Y or OemPipe held. It shows FindObject when over
         // the selected prefab, its second thing, the selected exit, or any selected object
         // without Shift. Otherwise it shows Point.
         if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab != null && (BaseGame.currentGamePadState.IsButtonDown(Buttons.Y) || BaseGame.IsKeyDown_Old(Keys.OemPipe)))
         {
            BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Clone);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab != null && previewMouseHoverGameObject == GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.LocationRect
                  || (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation != null && GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation.IntersectsSecondThing(BaseGame.MouseRelativePosition))
                  || (selectedExit != null && previewMouseHoverGameObject == selectedExit.Location)
                  || (!BaseGame.IsShiftDown() && CanMoveSelectedObjects()))
         {
            BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.FindObject);
         }
         else
         {
            BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
         }

         // Runs before the drag code so that holding the resize key can block dragging in the same
         // frame.
         ResizeUpdate();

         // Skips drag handling on the frame OemQuotes moved the selection to the mouse, unless a
         // drag is already in progress.
         if (!BaseGame.WasKeyPressed_Old(Keys.OemQuotes) || movingObjects == true)
         {
            // While the resize key or button is held, left press and A do not start or continue
            // drags or rubber bands.
            if (!BaseGame.currentGamePadState.IsButtonDown(Buttons.Y) && !BaseGame.IsKeyDown_Old(Keys.OemPipe))
            {
               if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
               {
                  if (BaseGame.IsShiftDown())
                  {
                     // On the first frame of a Shift press only the rectangle origin is set. Later
                     // frames set Size to mouse minus origin, which may be negative, and rebuild
                     // the selection.
                     if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A))
                     {
                        //start mouse select
                        GameStateGameModeEditor.editingPanel.DisplayMultiSelect(true);
                        mouseSelectArea.Location = BaseGame.MouseRelativePosition.Location;
                     }
                     else
                     {
                        //update mouse select
                        mouseSelectArea.Size = BaseGame.MouseRelativePosition.Location - mouseSelectArea.Location;
                        SelectAreaBasedOnSelectionType();
                     }
                  }
                  else if (selectedobjects.Count > 0)
                  {
                     //moving selected game objects
                     MoveSelectionUpdate();
                  }
                  else if (selectedExit != null)
                  {
                     MovingSelectedExitUpdate(selectedExit);
                  }
               }
            }
         }

         // Click handling runs only when no drag is in progress, so releasing after a drag does
         // not also reselect.
         if (!movingObjects && (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A)))
         {
            if (GameStateGameModeEditor.currentMap != null)
            {
               // Ctrl+click places a new object. Holding V is excluded so that Ctrl+V pasting does
               // not also place one.
               if (BaseGame.IsCtrlDown())
               {
                  if (!BaseGame.IsKeyDown_Old(Keys.V) && GameStateGameModeEditor.CanEdit())
                  {
                     if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "LevelExit")
                     {
                        ScriptObject_LevelExit newLink = GameStateGameModeEditor.currentOverview.mouseoverMap.AddLevelLink();
                        // The new exit's StartPoint sits half an object right of and four objects
                        // above the click. A click at (200,300) gives StartPoint (220,140) and
                        // Location (200,300,40,40).
                        newLink.StartPoint = new Point(BaseGame.MouseRelativePosition.X + GAME_OBJECT_SIZE / 2, BaseGame.MouseRelativePosition.Y - GAME_OBJECT_SIZE * 4);
                        newLink.Location = new Rectangle(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y, GAME_OBJECT_SIZE, GAME_OBJECT_SIZE);
                        SetSelectedExit(newLink);
                     }
                     else
                     {
                        // CreatePrefab may return null. AddNewPrefabObject ignores null, so
                        // nothing is added in that case.
                        PrefabObject newPrefab = CreatePrefab();
                        // With Shift also held and a debugger attached, the placed prefab is
                        // turned into a brand new prefab definition with its own ID before it is
                        // added.
                        if (BaseGame.IsShiftDown() && Debugger.IsAttached)
                        {
                           ScriptableGameObject newObject = GameStateGameModeEditor.EditorPrefabManager.CreateNewObjectBasedOnID(newPrefab);
                           newPrefab.PrefabID = GameStateGameModeEditor.EditorPrefabManager.CreateNewPrefabID(newObject);
                           GameStateGameModeEditor.editorgameObjectState.RefreshCountStats();
                        }
                        // Selects the new object and records an ADD undo entry.
                        AddNewPrefabObject(newPrefab, true, true);
                     }
                  }                  
               }
               else if (BaseGame.IsShiftDown() && prefabAtMousePosition != null)
               {
                  // Shift+click toggles the hovered prefab's membership. The panel shows a single
                  // prefab only when exactly one remains selected.
                  if (selectedobjects.Contains(prefabAtMousePosition))
                  {                     
                     selectedobjects.Remove(prefabAtMousePosition);
                     if (selectedobjects.Count == 0)
                     {
                        GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(null);
                     }
                  }
                  else
                  {
                     selectedobjects.Add(prefabAtMousePosition);
                     GameStateGameModeEditor.CanEdit();
                     if (selectedobjects.Count == 1)
                     {
                        GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(prefabAtMousePosition);
                     }
                     else
                     {
                        GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(null);
                     }
                  }
               }
               else if (prefabAtMousePosition != null)
               {
                  // A plain click replaces the whole selection with the hovered prefab.
                  SelectPrefabObject(prefabAtMousePosition);
                  GameStateGameModeEditor.CanEdit();
               }
               else if (overLevelLink != null)
               {
                  // A level exit is selected only when no prefab is under the mouse.
                  SetSelectedExit(overLevelLink);
               }
            }
         }

         // Drag release, detected as the first frame with neither the left button nor A down while
         // movingObjects is set.
         if (movingObjects && BaseGame.mouseInput.mouseLeftPressed == false && !BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
         {
            movingObjects = false;
            // When the rubber band holds the sentinel, alignment and the undo entry are skipped.
            if(mouseSelectArea.X != INVALID_MOUSE_SELECT_AREA)
            {
               if (selectedobjects.Count == 0)
               {
                  ClearSelection();
               }
               //align the moved objects to the nearest spot on the grid.
               else if (movingObjectStart.X != -1)
               {
                  // record delta stuff
                  Point deltamove = Point.Zero;

                  // Each moved object is snapped to the map's tile size before the undo delta is
                  // measured.
                  for (int i = 0; i < selectedobjects.Count; i++)
                  {
                     // record delta stuff
                     if (selectedobjects[i].GetGameObject().IsGridAligned)
                     {
                        deltamove = selectedobjects[i].Location;
                     }

                     selectedobjects[i].AlignObject(GameStateGameModeEditor.currentMap.actualTileSize);
                     Command.Print(selectedobjects[i].Location + " new pos");
                  }

                  // Press location of the first object minus its final location is the negated net
                  // move. Going from (80,40) to (120,40) gives (-40,0), which UndoMove adds back.
                  Point lastmove = firstobjectMoveLocation - selectedobjects[0].Location;

                  // UNDO STUFF
                  UndoOperationGameObject undo = new UndoOperationGameObject(GameObjectOperation.MOVE, selectedobjects, lastmove, moveSecondThing);
                  Command.Print(string.Format("{0} to {1} move to undo", movingObjectStart, lastmove));
                  GameStateGameModeEditor.undoManager.PushToStack(undo);
               }
            }

            // The release sort runs even when alignment was skipped. The line after it clears
            // mouseStart so the next drag reseeds it.
            GameStateGameModeEditor.currentMap.SortPrefabObjects();
            GameStateGameModeEditor.GetOnscreenPrefabs();

            //clear grid movement 
            mouseStart.X = -1;
         }

         // Whenever no press is held, the anchor is cleared so the next press records a fresh
         // start in SetMovingObjectStart.
         if(!BaseGame.mouseInput.mouseLeftPressed && !BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
         {
            movingObjectStart.X = -1;
         }
      }     

      /// <summary>
      /// Replaces the selection with the given prefabs and shows the multi-select panel. The level
      /// exit selection is dropped both before and after.
      /// </summary>
      public void SelectPrefabObjects(List<IPrefab> objects)
      {
         ClearSelectedExit();
         ClearSelection();
         selectedobjects.AddRange(objects);
         GameStateGameModeEditor.editingPanel.DisplayMultiSelect(true);
         selectedExit = null;
      }

      /// <summary>
      /// Makes selectThis the only selection and shows it in the panel. If Move Second Thing was
      /// on, it is switched off with a banner.
      /// </summary>
      public void SelectPrefabObject(IPrefab selectThis)
      {
         ClearSelectedExit();
         ClearSelection();
         selectedobjects.Add(selectThis);
         GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(selectThis);
         selectedExit = null;

         //this is a weird place for this but just make sure move second thing gets turned off when you manually selected a new prefab
         if(moveSecondThing == true)
         {
            ToggleMoveSecondThing();
         }
      }

      /// <summary>
      /// Hit test used only for the cursor. It is true when the mouse is inside the rubber-band
      /// rectangle with something selected, or inside any selected object.
      /// </summary>
      private bool CanMoveSelectedObjects()
      {
         if (mouseSelectArea.Intersects(BaseGame.MouseRelativePosition) && selectedobjects.Count > 0)
         {
            return true;
         }

         foreach (IPrefab prefab in selectedobjects)
         {
            if (prefab.LocationRect.Intersects(BaseGame.MouseRelativePosition))
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Keyboard and D-pad nudge. The undo entries are pushed before the move, and the delta of
      /// the grid-aligned objects' entry is overwritten below because they move a whole tile rather
      /// than the requested step.
      /// </summary>
      private void AdjustSelectedObjectsPosition(Point change)
      {
         // Returns before pushing any undo entry when editing is not allowed.
         if (!GameStateGameModeEditor.CanEdit())
         {
            return;
         }

         // Splits the selection into non-grid and grid-aligned lists, both initially undoing the
         // requested step. They are pushed together as one combo entry, so a single undo reverses
         // both.
         UndoOperationGameObject undo = new UndoOperationGameObject(GameObjectOperation.MOVE, selectedobjects.FindAll(p => !p.IsGridAligned), change * new Point(-1), moveSecondThing);
         UndoOperationGameObject gridUndo = new UndoOperationGameObject(GameObjectOperation.MOVE, selectedobjects.FindAll(p => p.IsGridAligned), change * new Point(-1), moveSecondThing);
         GameStateGameModeEditor.undoManager.PushToStack(new UndoOperationCombo(new List<UndoOperationBase>() { undo, gridUndo }));

         // Clears the shared grid accumulator that AdjustSelectedLocation uses.
         gridchange = Point.Zero;

         foreach (IPrefab prefab in selectedobjects)
         {         
            if (prefab.IsGridAligned)
            {
               // Grid-aligned objects move one whole tile in the sign direction of each axis. With
               // a tile size of 32, a step of (0,2) becomes (0,32), and (-2,0) becomes (-32,0).
               AdjustSelectedLocation(prefab, change.X > 0 ? GameStateGameModeEditor.currentMap.actualTileSize : change.X < 0 ? -GameStateGameModeEditor.currentMap.actualTileSize : 0, change.Y > 0 ? GameStateGameModeEditor.currentMap.actualTileSize : change.Y < 0 ? -GameStateGameModeEditor.currentMap.actualTileSize : 0, true, false);
               // Every grid-aligned object writes the same value here, so the combo's grid entry
               // ends up holding the negated tile step. If no object is grid-aligned it keeps the
               // negated requested step.
               gridUndo.deltaMoveChange.X = change.X > 0 ? GameStateGameModeEditor.currentMap.actualTileSize : change.X < 0 ? -GameStateGameModeEditor.currentMap.actualTileSize : 0;
               gridUndo.deltaMoveChange.Y = change.Y > 0 ? GameStateGameModeEditor.currentMap.actualTileSize : change.Y < 0 ? -GameStateGameModeEditor.currentMap.actualTileSize : 0;

               gridUndo.deltaMoveChange *= new Point(-1);
            }
            else
            {
               // Non-grid objects move by the requested pixel step unchanged.
               AdjustSelectedLocation(prefab, change.X, change.Y, true, false);
            }

            // AlignObject is applied to every nudged prefab after its step, whether or not it is
            // grid-aligned.
            prefab.AlignObject(GameStateGameModeEditor.currentMap.actualTileSize);
         }
      }

      /// <summary>
      /// Per-frame toggles and nudges. B, or X without Ctrl, toggles Move Second Thing, since
      /// Ctrl+X is cut in Update.
      /// </summary>
      public void GameObjectKeyButtonCheck()
      {
         if(BaseGame.WasButtonPressed_Old(Buttons.B) || (BaseGame.WasKeyPressed_Old(Keys.X) && !BaseGame.IsCtrlDown()))
         {
            ToggleMoveSecondThing();
         }

         // RTDown is true when the left trigger is past 0.2. It gates the D-pad nudges below.
         bool RTDown = BaseGame.currentGamePadState.Triggers.Left > 0.2;
         bool LTDown = BaseGame.currentGamePadState.Triggers.Right > 0.2;
         // D-pad left and right, or the bracket keys, step through the browser list. With the
         // trigger held the same D-pad press also nudges the selection.
         if (BaseGame.WasButtonPressed_Old(Buttons.DPadLeft) || BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
         {
            GameStateGameModeEditor.GameObjectBrowserPanel_GoTo(GameStateGameModeEditor.editingPanel.gameObjectBrowserPanel.GoUpFilteredList());
         }
         if (BaseGame.WasButtonPressed_Old(Buttons.DPadRight) || BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
         {
            GameStateGameModeEditor.GameObjectBrowserPanel_GoTo(GameStateGameModeEditor.editingPanel.gameObjectBrowserPanel.GoDownFilteredList());
         }

         if (selectedobjects.Count > 0)
         {

            // NumPad1 to NumPad4 set layers 0 to 3. The else-if chain applies at most one per
            // frame.
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad1))
            {
               SetSelectedObjectsLayer(0);
            }
            else if (BaseGame.WasKeyPressed_Old(Keys.NumPad2))
            {
               SetSelectedObjectsLayer(1);
            }
            else if (BaseGame.WasKeyPressed_Old(Keys.NumPad3))
            {
               SetSelectedObjectsLayer(2);
            }
            else if (BaseGame.WasKeyPressed_Old(Keys.NumPad4))
            {
               SetSelectedObjectsLayer(3);
            }

            // S or A pressed without Ctrl nudges once, while S or A held with Shift nudges every
            // frame. A and S exclude Ctrl because Ctrl+A is select-all below. W and D have no Ctrl
            // exclusion.
            if ((BaseGame.WasButtonPressed_Old(Buttons.DPadDown) && RTDown) || (BaseGame.WasKeyPressed_Old(Keys.S) && !BaseGame.IsCtrlDown()) || BaseGame.IsKeyDown_Old(Keys.S) && BaseGame.IsShiftDown())
            {
               AdjustSelectedObjectsPosition(new Point(0, minimumMoveDistance));
            }
            if ((BaseGame.WasButtonPressed_Old(Buttons.DPadUp) && RTDown )|| BaseGame.WasKeyPressed_Old(Keys.W) || BaseGame.IsKeyDown_Old(Keys.W) && BaseGame.IsShiftDown())
            {
               AdjustSelectedObjectsPosition(new Point(0, -minimumMoveDistance));
            }
            if ((BaseGame.WasButtonPressed_Old(Buttons.DPadLeft) && RTDown )|| (BaseGame.WasKeyPressed_Old(Keys.A) && !BaseGame.IsCtrlDown()) || BaseGame.IsKeyDown_Old(Keys.A) && BaseGame.IsShiftDown())
            {
               AdjustSelectedObjectsPosition(new Point(-minimumMoveDistance, 0));
            }
            if ((BaseGame.WasButtonPressed_Old(Buttons.DPadRight) && RTDown )|| BaseGame.WasKeyPressed_Old(Keys.D) || BaseGame.IsKeyDown_Old(Keys.D) && BaseGame.IsShiftDown())
            {
               AdjustSelectedObjectsPosition(new Point(minimumMoveDistance, 0));
            }

            // @hack - quick way to get moving more objects selected.
            if(BaseGame.WasKeyPressed_Old(Keys.A) && BaseGame.IsCtrlDown() && selectedobjects.Count == 1)
            {
               SelectAllObjectsOfSelectedTypeInLevel();
            }

            // Flipping applies only to a single selected object.
            if (selectedobjects.Count == 1 && BaseGame.WasKeyPressed_Old(Keys.H))
            {
               selectedobjects[0].AdjustFlip();
            }
         }
         else if(selectedExit != null)
         {
            // Exit nudges call AdjustLocation directly. They have no Shift repeat and push no undo
            // entry.
            if ((BaseGame.WasButtonPressed_Old(Buttons.DPadDown) && RTDown) || (BaseGame.WasKeyPressed_Old(Keys.S) && !BaseGame.IsCtrlDown()))
            {
               selectedExit.AdjustLocation(0, minimumMoveDistance);
            }
            if ((BaseGame.WasButtonPressed_Old(Buttons.DPadUp) && RTDown) || BaseGame.WasKeyPressed_Old(Keys.W))
            {
               selectedExit.AdjustLocation(0, -minimumMoveDistance);
            }
            if ((BaseGame.WasButtonPressed_Old(Buttons.DPadLeft) && RTDown) || (BaseGame.WasKeyPressed_Old(Keys.A) && !BaseGame.IsCtrlDown()))
            {
               selectedExit.AdjustLocation(-minimumMoveDistance, 0);
            }
            if ((BaseGame.WasButtonPressed_Old(Buttons.DPadRight) && RTDown) || BaseGame.WasKeyPressed_Old(Keys.D))
            {
               selectedExit.AdjustLocation(minimumMoveDistance, 0);
            }
         }
      }

      //NOTE: does not tell Panel to refresh text info
      private void SelectAllObjectsOfSelectedTypeInLevel()
      {
         // Only a single non-grouping selection can be expanded. Grouping prefabs share one ID, so
         // matching by ID would be meaningless for them.
         if(selectedobjects.Count != 1 || selectedobjects[0].PrefabID == GroupingPrefabObject.GROUPING_PREFAB_ID)
         {
            return;
         }

         bool newSelection = false;

         foreach(IPrefab prefab in GameStateGameModeEditor.currentMap.PrefabObjects)
         {
            // Matches by PrefabID across the whole map, not only the onscreen prefabs, and skips
            // the instance already selected.
            if(prefab.PrefabID == selectedobjects[0].PrefabID && prefab != selectedobjects[0])
            {
               selectedobjects.Add(prefab as PrefabObject);
               newSelection = true;
            }
         }

         //this is a horrible way to do this, not how the logic is designed to work
         if(newSelection)
         {
            // The multi-select panel is shown only if at least one instance was added.
            GameStateGameModeEditor.editingPanel.DisplayMultiSelect(true);
         }
      }

      private void SetSelectedObjectsLayer(int newlayer)
      {
         if (!GameStateGameModeEditor.CanEdit())
         {
            return;
         }

         // The undo entry is pushed before any layer is changed.
         UndoOperationLayerChange undo = new UndoOperationLayerChange(selectedobjects);
         GameStateGameModeEditor.undoManager.PushToStack(undo);

         for (int i = 0; i < selectedobjects.Count; i++)
         {
            selectedobjects[i].Layer = newlayer;
         }
         // Refreshes the panel so it shows the new layer.
         GameStateGameModeEditor.editingPanel.RefreshSelectedPanel();
      }

      /// <summary>
      /// Flips the shared flag and announces the new state with a banner. It is used by the B/X
      /// toggle and by SelectPrefabObject.
      /// </summary>
      internal static void ToggleMoveSecondThing()
      {
         moveSecondThing = !moveSecondThing;
         BaseGame.AddBanner("Move Second Thing is " + (moveSecondThing ? "ON" : "OFF"));
      }

      /// <summary>
      /// While Y or OemPipe is held, applies the mouse delta since the last frame to the selected
      /// object's size. Collision objects resize through the prefab's AdjustSize, level exits
      /// through UpdateSize with width and height plus the delta, and other types are not resized.
      /// When Move Second Thing is on and the object has a second thing, that second thing is
      /// resized instead.
      /// </summary>
      private void ResizeUpdate()
      {
         if (BaseGame.currentGamePadState.IsButtonDown(Buttons.Y) || BaseGame.IsKeyDown_Old(Keys.OemPipe))
         {
            if (resizingSelectedObject == false)
            {
               resizingSelectedObject = true;
               if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation != null)
               {
                  // Captured once at resize start for the undo delta. mouseStart is seeded here so
                  // the first frame's delta is zero.
                  sizeBeforeChange = GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation.Location.Size;
                  mouseStart = BaseGame.MouseRelativePosition;
               }
            }

            if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation != null)
            {
               if(moveSecondThing == false || GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation.HasSecondThing() == false)
               {                 
                  if(GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is CollisionObject)
                  {
                     GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.AdjustSize(BaseGame.MouseRelativePosition.X - mouseStart.X, BaseGame.MouseRelativePosition.Y - mouseStart.Y);
                  }
                  else if(GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is ScriptObject_LevelExit)
                  {
                     GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation.UpdateSize(GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation.Location.Width + (BaseGame.MouseRelativePosition.X - mouseStart.X), GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation.Location.Height + (BaseGame.MouseRelativePosition.Y - mouseStart.Y));
                  }
               }
               else
               {
                  GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation.UpdateSecondThingSize(BaseGame.MouseRelativePosition.X - mouseStart.X, BaseGame.MouseRelativePosition.Y - mouseStart.Y);
               }
               


               if (mouseStart != BaseGame.MouseRelativePosition)
               {
                  movedForResize = true;
               }

               // Advancing mouseStart each frame turns the absolute mouse position into per-frame
               // deltas.
               mouseStart.X = BaseGame.MouseRelativePosition.X;
               mouseStart.Y = BaseGame.MouseRelativePosition.Y;
            }
         }

         // Resize end, detected as the first frame with neither Y nor OemPipe held.
         if (resizingSelectedObject && !BaseGame.currentGamePadState.IsButtonDown(Buttons.Y) && !BaseGame.IsKeyDown_Old(Keys.OemPipe))
         {
            resizingSelectedObject = false;
            movedForResize = false;
            mouseStart.X = -1;
            if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation != null)
            {
               // The SCALE undo stores original size minus final size. Resizing 64x64 to 96x80
               // stores (-32,-16).
               var undo = new UndoOperationGameObject(GameObjectOperation.SCALE, new List<IPrefab>() { GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab }, sizeBeforeChange - GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation.Location.Size, moveSecondThing);
               GameStateGameModeEditor.undoManager.PushToStack(undo);
            }
         }
      }

      /// <summary>
      /// Same two-phase drag as MoveSelectionUpdate, but for one level exit. A press must land on
      /// the exit's rectangle, or on its second thing when Move Second Thing is on, and later
      /// frames move it by the per-frame delta. No grid snapping and no undo entry are applied.
      /// </summary>
      private void MovingSelectedExitUpdate(ScriptObject_LevelExit exit)
      {
         if (movingObjects == false)
         {
            if (BaseGame.MouseRelativePosition.Intersects(exit.Location) || (moveSecondThing && exit.HasSecondThing() && exit.IntersectsSecondThing(BaseGame.MouseRelativePosition)))
            {
               SetMovingObjectStart();
            }
         }
         else if (movingObjects == true)
         {
            if (!moveSecondThing || !exit.HasSecondThing())
            {
               exit.AdjustLocation(BaseGame.MouseRelativePosition.X - mouseStart.X, BaseGame.MouseRelativePosition.Y - mouseStart.Y);
            }
            else
            {
               exit.MoveSecondThing(BaseGame.MouseRelativePosition.X - mouseStart.X, BaseGame.MouseRelativePosition.Y - mouseStart.Y);
            }

            mouseStart.X = BaseGame.MouseRelativePosition.X;
            mouseStart.Y = BaseGame.MouseRelativePosition.Y;
         }
      }

      /// <summary>
      /// Before a drag starts, only a press over this prefab, or over its second thing when Move
      /// Second Thing is on, anchors the move. Once moving, the prefab is offset by the mouse delta
      /// since the previous frame.
      /// </summary>
      private void MovingSelectedObjectUpdate(IPrefab prefab, bool sort)
      {
         if (movingObjects == false)
         {
            if (BaseGame.MouseRelativePosition.Intersects(prefab.LocationRect) || (moveSecondThing && prefab.GetGameObject().HasSecondThing() && prefab.IntersectsSecondThing(BaseGame.MouseRelativePosition)))
            {
               SetMovingObjectStart();
            }
         }
         else if (movingObjects == true)
         {
            AdjustSelectedLocation(prefab, BaseGame.MouseRelativePosition.X - mouseStart.X, BaseGame.MouseRelativePosition.Y - mouseStart.Y, sort, false);
         }
      }

      /// <summary>
      /// Calls UpdateSize on every map instance that shares the selected panel prefab's ID. It does
      /// nothing when no prefab is selected in the panel.
      /// </summary>
      public void UpdateSelectedPrefabObjectSizes()
      {
         if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab == null)
         {
            return;
         }

         for (int i = 0; i < GameStateGameModeEditor.currentMap.PrefabObjects.Count; i++)
         {
            if (GameStateGameModeEditor.currentMap.PrefabObjects[i].PrefabID == GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID)
            {
               GameStateGameModeEditor.currentMap.PrefabObjects[i].UpdateSize();
            }
         }
      }

      /// <summary>
      /// Resets the rubber band to the sentinel with zero size, empties the selection, and clears
      /// both panels. selectedExit is not cleared here.
      /// </summary>
      internal void ClearSelection()
      {
         mouseSelectArea.X = INVALID_MOUSE_SELECT_AREA;
         mouseSelectArea.Y = INVALID_MOUSE_SELECT_AREA;
         mouseSelectArea.Size = Point.Zero;
         selectedobjects.Clear();
         GameStateGameModeEditor.editingPanel.DisplayMultiSelect(false);
         GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(null);
      }

      /// <summary>
      /// Rebuilds the selection from scratch every frame the Shift-drag rectangle changes. Any
      /// overlap counts, not just full containment. A zero-size rectangle leaves the previous
      /// selection untouched.
      /// </summary>
      private void SelectAreaBasedOnSelectionType()
      {
         if(mouseSelectArea.Size == Point.Zero)
         {
            return;
         }

         selectedobjects.Clear();
         Rectangle normalized = new Rectangle(mouseSelectArea.Location, mouseSelectArea.Size);
         // Flips a negative size into a positive one with a moved origin. Location (300,200) with
         // size (-100,50) becomes X 200, Width 100.
         if (normalized.Width < 0)
         {
            normalized.Width = -normalized.Width;
            normalized.X -= normalized.Width;
         }
         if (normalized.Height < 0)
         {
            normalized.Height = -normalized.Height;
            normalized.Y -= normalized.Height;
         }

         foreach (IPrefab prefab in GameStateGameModeEditor.currentMap.PrefabObjects)
         {
            if (prefab.LocationRect.Intersects(normalized) && IsFilteredObjectType(prefab))
            {
               selectedobjects.Add(prefab);
            }
         }

         GameStateGameModeEditor.editingPanel.DisplayMultiSelect(true);
      }

      internal void PreventSelectionOfCurrent()
      {
         // Blocks the whole prefab ID, not just this instance, and only when exactly one object is
         // selected. Grouping prefabs are unaffected because IsFilteredObjectType returns before
         // checking this set for them.
         if (selectedobjects.Count == 1)
         {
            UnselectablePrefabs.Add(selectedobjects[0].PrefabID);
         }
      }

      /// <summary>
      /// Makes every previously blocked prefab ID selectable again.
      /// </summary>
      internal void ClearPreventions()
      {
         UnselectablePrefabs.Clear();
      }

      /// <summary>
      /// Adds a prefab to the current map, optionally with an ADD undo entry and selection. Null
      /// input does nothing.
      /// </summary>
      public void AddNewPrefabObject(IPrefab newGameObject, bool select, bool recordUndo)
      {
         if (newGameObject != null)
         {
            // Forces even coordinates by subtracting the remainder, which moves odd values toward
            // zero because C# remainder takes the dividend's sign. 13 becomes 12 and -13 becomes
            // -12.
            if (newGameObject.Location.X % 2 != 0 || newGameObject.Location.Y % 2 != 0)
            {
               newGameObject.AdjustLocation(-newGameObject.Location.X % 2, -newGameObject.Location.Y % 2, true);
            }

            GameStateGameModeEditor.currentMap.AddPrefabObject(newGameObject);

            if (recordUndo)
            {
               UndoOperationGameObject undo = new UndoOperationGameObject(GameObjectOperation.ADD, new List<IPrefab>() { newGameObject });
               GameStateGameModeEditor.undoManager.PushToStack(undo);
            }

            // Use counts are refreshed before selecting, so the browser header already reflects
            // the new instance.
            RefreshCountStats();

            if (select)
            {
               SelectPrefabObject(newGameObject);
            }
         }
      }

      public void RefreshCountStats()
      {
         // Recomputes prefab use counts from the prefabs that TopDownMap.PreviewLoadPrefabs
         // returns for the current map name, tagged with the map's level index in the overview.
         GameStateGameModeEditor.EditorPrefabManager.GenerateUseCountFromMap(
            TopDownMap.PreviewLoadPrefabs(GameStateGameModeEditor.currentMap.MapName),
            GameStateGameModeEditor.currentOverview.GetLevelIndexOf(GameStateGameModeEditor.currentMap.MapName));

         GameStateGameModeEditor.editingPanel.gameObjectBrowserPanel.RefreshHeaderText();
      }

      /// <summary>
      /// Wraps a game object in a new prefab at layer 1 with no flip and grid alignment applied. It
      /// then adds the prefab and returns it so the caller can keep configuring it.
      /// </summary>
      public PrefabObject AddAndGetNewGameObject(ScriptableGameObject newGameObject, Rectangle loc, bool select, bool recordUndo)
      {
         PrefabObject newPrefab = CreatePrefabFromGameObject(loc, newGameObject, 1);

         AddNewPrefabObject(newPrefab, select, recordUndo);

         return newPrefab;         
      }

      /// <summary>
      /// Builds the prefab for a Ctrl+click, trying each source in turn. First the pipette clones
      /// the selected prefab; a grouping prefab there gives null. Next comes the browser's
      /// PrefabToPlaceID. Last, with a debugger attached, a fresh game object is built from the
      /// object mode. Otherwise it returns null.
      /// </summary>
      private PrefabObject CreatePrefab()
      {
         Rectangle loc = new Rectangle(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y, GAME_OBJECT_SIZE, GAME_OBJECT_SIZE);

         if (GameStateGameModeEditor.IsUsingPipette() && GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab != null)
         {
            // Grouping objects? who knows
            if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID == GroupingPrefabObject.GROUPING_PREFAB_ID)
            {
               return null;
            }

            // Switches the object mode dropdown to the cloned object's type.
            SetModeChoiceBasedOnSelectedPrefab();
            PrefabObject newobj = new PrefabObject(GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID, loc.Location, GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.GetFlip(), GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.Layer);
            SetupNewPrefabObject(newobj);
            newobj.CustomData = GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.GetCustomData();
            newobj.HomeID = GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.GetHomeID();
            return newobj;
         }
         else if (GameStateGameModeEditor.PrefabToPlaceID != -1)
         {
            // Placement from the browser uses no flip and the layer of the prefab's drawing
            // template.
            PrefabObject newobj = new PrefabObject(
               GameStateGameModeEditor.PrefabToPlaceID, 
               loc.Location, 
               0, 
               GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[GameStateGameModeEditor.PrefabToPlaceID].fabbedObject.GetLayer());

            SetupNewPrefabObject(newobj);
            return newobj;
         }
         else if (Debugger.IsAttached)
         {
            // loc is passed by reference because some modes change its size.
            ScriptableGameObject result = CreateGameObjectBasedOnObjectMode(ref loc);

            int layer = 1;

            if (result != null)
            {
               result.Location = loc;
               PrefabObject newobj = CreatePrefabFromGameObject(loc, result, layer);

               return newobj;
            }
         }

         return null;
      }

      /// <summary>
      /// Snaps to the tile grid. Pickups also store their StandinForObjectID as the prefab's
      /// CustomData.
      /// </summary>
      private static void SetupNewPrefabObject(PrefabObject newobj)
      {
         newobj.AlignObject(GameStateGameModeEditor.currentMap.actualTileSize);

         if(newobj.GetGameObject() is SimplePickupableObject pickup)
         {
            newobj.CustomData = pickup.StandinForObjectID;
         }
      }

      /// <summary>
      /// Creates a bare game object for the dropdown's current mode. Names combine a mode prefix
      /// with the map's prefab count plus one, so with 7 prefabs a marker is M_Test_8. LevelExit
      /// and any unmatched mode return null, since exits are created by the click code.
      /// </summary>
      private static ScriptableGameObject CreateGameObjectBasedOnObjectMode(ref Rectangle loc)
      {
         ScriptableGameObject result = null;

         //Create GameObject
         if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "LevelExit")
         {
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "Marker")
         {
            ScriptObject_LevelMarker marker = new ScriptObject_LevelMarker();
            marker.Name = "M_Test_" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            result = marker;
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "PickupableObject")
         {
            SimplePickupableObject pickup = new SimplePickupableObject();
            pickup.Name = "PO_Test_" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            result = pickup;
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "InteractableObject")
         {
            InteractableObject interact = new InteractableObject();
            interact.Name = "IO_Test_" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            // The trigger area starts at the object's origin with the click rectangle's size,
            // which is GAME_OBJECT_SIZE square at this point.
            interact.triggerArea = new Rectangle(Point.Zero, loc.Size);
            result = interact;
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "Destructible")
         {
            DestructibleObject destroy = new DestructibleObject();
            destroy.Name = "D_Test_" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            result = destroy;
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "Interior")
         {
            ScriptObject_Interior exit = new ScriptObject_Interior();
            exit.Name = "IN_Test_" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            result = exit;
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "Placeable")
         {
            PlaceableObject place = new PlaceableObject();
            place.Name = "PL_Test_" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            result = place;
            // Size is double the sprite's source rectangle, so a 16x24 sprite gives 32x48.
            loc.Size = new Point(BaseGame.allSprites.sprites[place.SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[place.SpriteIdx].sourcerect.Height * 2);
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "Collision")
         {
            CollisionObject place = new CollisionObject();
            place.Name = "ColObj" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            result = place;
            // Collision objects start at 64x64 and animated objects at 128x128, replacing the
            // default size.
            loc.Size = new Point(64, 64);
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "Combo")
         {
            ComboSpriteGameObject place = new ComboSpriteGameObject();
            place.Name = "ComboObj" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            result = place;
            place.Init(-1);
         }
         else if (GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.CurrentOption == "Animated")
         {
            PlaceableAnimatedObject place = new PlaceableAnimatedObject();
            place.Name = "AnimObj" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
            result = place;
            loc.Size = new Point(128);
         }

         return result;
      }

      /// <summary>
      /// Syncs the object mode dropdown to the selected game object's type. Checks run in order and
      /// the first matching type wins. Each type maps to a fixed choice index, so these indices
      /// must stay in step with the dropdown's option order.
      /// </summary>
      private static void SetModeChoiceBasedOnSelectedPrefab()
      {
         if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is ScriptObject_LevelExit)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(0);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is ScriptObject_LevelMarker)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(1);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is SimplePickupableObject)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(2);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is InteractableObject)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(3);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is ScriptObject_Interior)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(4);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is DestructibleObject)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(5);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is PlaceableObject)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(6);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is CollisionObject)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(7);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is ComboSpriteGameObject)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(8);
         }
         else if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is PlaceableAnimatedObject)
         {
            GameStateGameModeEditor.editingPanel.generalPanel.objectModeChoice.SetChoice(9);
         }
      }

      private static PrefabObject CreatePrefabFromGameObject(Rectangle loc, ScriptableGameObject result, int layer)
      {
         // The prefab ID comes from CreateOrGetPrefabID, and the prefab is created with no flip
         // and snapped to the tile size.
         PrefabObject newPrefab = new PrefabObject(GameStateGameModeEditor.EditorPrefabManager.CreateOrGetPrefabID(result), loc.Location, 0, layer);
         newPrefab.AlignObject(GameStateGameModeEditor.currentMap.actualTileSize);
         return newPrefab;
      }

      /// <summary>
      /// ClearSelection runs first so object and exit selections never coexist. The panel then
      /// shows the exit as its game object with no prefab.
      /// </summary>
      public void SetSelectedExit(ScriptObject_LevelExit exit)
      {
         ClearSelection();
         selectedExit = exit;
         GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(null);
         GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedGameObject(exit);
      }

      /// <summary>
      /// Clears only the field. The panel and the object selection are left unchanged.
      /// </summary>
      internal void ClearSelectedExit()
      {
         this.selectedExit = null;
      }

      /// <summary>
      /// Called on each frame of a press until dragging begins. The first call anchors the press
      /// point, the first object's location, and a zero grid accumulator. A later call with the
      /// mouse moved even one pixel from the anchor sets movingObjects and seeds mouseStart if it
      /// is unset.
      /// </summary>
      private void SetMovingObjectStart()
      {
         if (movingObjectStart.X == -1)
         {
            gridchange = Point.Zero;
            movingObjectStart = BaseGame.MouseRelativePosition.Location;
            if (selectedobjects.Count > 0)
            {
               Command.Print(selectedobjects[0].Location + " start pos");
               firstobjectMoveLocation = selectedobjects[0].Location;
            }
         }
         else if (movingObjectStart != BaseGame.MouseRelativePosition.Location)
         {
            movingObjects = true;
            if (mouseStart.X == -1)
            {
               mouseStart = BaseGame.MouseRelativePosition;
            }
         }
      }

      private bool IsFilteredObjectType(IPrefab prefab)
      {
         // Grouping prefabs depend only on the browser's grouping toggle. All others must pass the
         // browser type filter and must not be blocked by PreventSelectionOfCurrent.
         if (prefab is GroupingPrefabObject)
         {
            return GameStateGameModeEditor.editingPanel.gameObjectBrowserPanel.IsGroupingIncludedType();
         }

         return GameStateGameModeEditor.editingPanel.gameObjectBrowserPanel.IsIncludedType(prefab.GetGameObject()) && !UnselectablePrefabs.Contains(prefab.PrefabID);
      }

      //algorithm for gridaligned movement 
      // First adjust the absolute select position then adjust the object map postion by the difference between prev select and cur select
      // will give object a grid aligned position
      private void AdjustSelectedLocation(IPrefab prefab, int xDelta, int yDelta, bool sort, bool align)
      {
         // With Move Second Thing on, only the second thing moves, by the raw delta, with no grid
         // snap or sort.
         if (!moveSecondThing)
         {
            // The grid path is taken only during an anchored press. It uses the total mouse
            // displacement since the press, minus the tile multiples already applied through
            // gridchange, and then snaps the prefab.
            if (prefab.IsGridAligned && movingObjectStart.X != -1)
            {
               Point moveAmount = BaseGame.MouseRelativePosition.Location - movingObjectStart;

               Point deltamove = moveAmount - gridchange;
               
               prefab.AdjustLocation(deltamove.X, deltamove.Y, align);
               prefab.AlignObject(GameStateGameModeEditor.currentMap.actualTileSize);

               // Sets gridchange to the displacement floored to a tile multiple. The loop makes
               // negative values floor rather than truncate: with tile 32, -40 becomes 24 with
               // extra 64, giving 0 - 64 = -64. A positive 70 gives 64.
               if (moveAmount.X < 0)
               {
                  int extra = 0;
                  while (moveAmount.X < 0)
                  {
                     moveAmount.X += GameStateGameModeEditor.currentMap.actualTileSize;
                     extra += GameStateGameModeEditor.currentMap.actualTileSize;
                  }
                  gridchange.X = moveAmount.X / GameStateGameModeEditor.currentMap.actualTileSize * GameStateGameModeEditor.currentMap.actualTileSize;
                  gridchange.X -= extra;
               }
               else
               {
                  gridchange.X = moveAmount.X / GameStateGameModeEditor.currentMap.actualTileSize * GameStateGameModeEditor.currentMap.actualTileSize;
               }

               if (moveAmount.Y < 0)
               {
                  int extra = 0;
                  while (moveAmount.Y < 0)
                  {
                     moveAmount.Y += GameStateGameModeEditor.currentMap.actualTileSize;
                     extra += GameStateGameModeEditor.currentMap.actualTileSize;
                  }
                  gridchange.Y = moveAmount.Y / GameStateGameModeEditor.currentMap.actualTileSize * GameStateGameModeEditor.currentMap.actualTileSize;
                  gridchange.Y -= extra;
               }
               else
               {
                  gridchange.Y = moveAmount.Y / GameStateGameModeEditor.currentMap.actualTileSize * GameStateGameModeEditor.currentMap.actualTileSize;
               }
            }
            else
            {
               // Non-grid prefabs, and grid prefabs outside a press such as keyboard nudges, move
               // by the given delta directly.
               prefab.AdjustLocation(xDelta, yDelta, align);
            }

            // Batch callers pass false and sort once after the loop.
            if (sort)
            {
               GameStateGameModeEditor.currentMap.SortPrefabObjects();
               GameStateGameModeEditor.GetOnscreenPrefabs();
            }
         }
         else
         {
            prefab.GetGameObject().MoveSecondThing(xDelta, yDelta);
         }
      }

      private IPrefab IsMouseInExistingObject()
      {
         // Only onscreen prefabs that pass the selection filter are candidates, kept in onscreen
         // list order.
         List<IPrefab> overlappingObjects = new List<IPrefab>();

         for (int i = 0; i < GameStateGameModeEditor.onscreenPrefabs.Count; i++)
         {
            if (GameStateGameModeEditor.onscreenPrefabs[i].LocationRect.Intersects(BaseGame.MouseRelativePosition) && IsFilteredObjectType(GameStateGameModeEditor.onscreenPrefabs[i]))
            {
               overlappingObjects.Add(GameStateGameModeEditor.onscreenPrefabs[i]);
            }
         }

         // A single candidate, or any candidates with nothing selected in the panel, returns the
         // first one.
         if(overlappingObjects.Count == 1 || (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab == null && overlappingObjects.Count > 0 ))
         {
            return overlappingObjects[0];
         }

         //cycling through exact same spot prefabs that are stacked on top of eachother
         for(int i = 0; i < overlappingObjects.Count; i++)
         {
            if(overlappingObjects[i] == GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab)
            {
               if(overlappingObjects.Count > i + 1)
               {
                  return overlappingObjects[i + 1];
               }
               else if(i > 0)
               {
                  return overlappingObjects[0];
               }
            }
         }

         // When the selected prefab is not among the candidates, the first one is returned. With
         // no candidates the result is null.
         if(overlappingObjects.Count > 0)
         {
            return overlappingObjects[0];
         }

         return null;
      }

      public void DrawScaledOutlines(BaseGame game)
      {
         // Thick hot-pink outline around every onscreen prefab that reports being scaled.
         for (int i = 0; i < GameStateGameModeEditor.onscreenPrefabs.Count; i++)
         {
            if (GameStateGameModeEditor.onscreenPrefabs[i].IsScaled())
            {
               game.DrawRectOutline(Color.HotPink, GameStateGameModeEditor.onscreenPrefabs[i].LocationRect, 5);
            }
         }
      }

      public void DrawGameObjectOutlines(BaseGame game)
      {
         // Parsed as (dragging without Shift) or Alt held. Either condition hides all outlines, so
         // they do not clutter a drag or an Alt view.
         if(movingObjects == true && !BaseGame.IsShiftDown() || BaseGame.IsAltDown())
         {
            return;
         }

         if (selectedobjects.Count != 0)
         {
            foreach (IPrefab prefab in selectedobjects)
            {
               game.DrawRectOutline(Color.DarkSlateBlue, prefab.LocationRect, 5);
            }
         }

            // A 20x20 box centred on the mouse gives a looser gray hover highlight than the exact
            // point test used for selection.
            Rectangle generalMouseInteractArea = new Rectangle(BaseGame.MouseRelativePosition.X - 10, BaseGame.MouseRelativePosition.Y - 10, 20, 20);
            for (int i = 0; i < GameStateGameModeEditor.onscreenPrefabs.Count; i++)
            {
               // With debug info on, deprecated prefab IDs get a translucent crimson fill. Entries
               // with PrefabID -1 have their contained prefabs checked individually.
               if (GameStateGameModeEditor.ShowDebugGameInfoStuff)
               {
                  if (GameStateGameModeEditor.DeprecatedPrefabs.Contains(GameStateGameModeEditor.onscreenPrefabs[i].PrefabID))
                  {
                     game.DrawColoredRectangle(GameStateGameModeEditor.onscreenPrefabs[i].LocationRect, Color.Crimson * 0.4f);
                     game.DrawRectOutline(Color.Crimson, GameStateGameModeEditor.onscreenPrefabs[i].LocationRect, 2);
                  }

                  if (GameStateGameModeEditor.onscreenPrefabs[i].PrefabID == -1)
                  {
                     foreach (PrefabObject prefabInGroup in GameStateGameModeEditor.onscreenPrefabs[i].GetPrefabs())
                     {
                        if (GameStateGameModeEditor.DeprecatedPrefabs.Contains(prefabInGroup.PrefabID))
                        {
                           game.DrawColoredRectangle(prefabInGroup.LocationRect, Color.Crimson * 0.4f);
                           game.DrawRectOutline(Color.Crimson, prefabInGroup.LocationRect, 2);
                        }
                     }
                  }
               }

               if (!GameStateGameModeEditor.editingPanel.MouseInUse)
               {
                  if (GameStateGameModeEditor.onscreenPrefabs[i].LocationRect.Intersects(generalMouseInteractArea) == true && IsFilteredObjectType(GameStateGameModeEditor.onscreenPrefabs[i]))
                  {
                     game.DrawRectOutline(Color.DarkGray, GameStateGameModeEditor.onscreenPrefabs[i].LocationRect, 3);
                  }
               }

               // When at most one object is selected, every instance of the panel's prefab gets a
               // purple outline, with a red tint if it sits on a different layer from the selected
               // one.
               if (GameStateGameModeEditor.HighlightOtherInstancesOfSelectedPrefab && selectedobjects.Count <= 1 &&
                   GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab != null && 
                   GameStateGameModeEditor.onscreenPrefabs[i].PrefabID == GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID)
               {
                  game.DrawRectOutline(Color.Purple, GameStateGameModeEditor.onscreenPrefabs[i].LocationRect, 2);
                  if (GameStateGameModeEditor.onscreenPrefabs[i].Layer != GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.Layer)
                  {
                     game.DrawColoredRectangle(GameStateGameModeEditor.onscreenPrefabs[i].LocationRect, Color.Red * 0.2f);
                  }
               }

               if (GameStateGameModeEditor.ShowScaledGameObjects && GameStateGameModeEditor.onscreenPrefabs[i].IsScaled())
               {
                  game.DrawRectOutline(Color.HotPink, GameStateGameModeEditor.onscreenPrefabs[i].LocationRect, 5);
               }
               if (GameStateGameModeEditor.ShowDifferentLayeredGameObjects && GameStateGameModeEditor.onscreenPrefabs[i].IsDifferentLayerToDefault())
               {
                  game.DrawColoredRectangle(GameStateGameModeEditor.onscreenPrefabs[i].LocationRect, Color.Pink * 0.4f);
               }
            }
         
            // Hover outlines are suppressed while the editing panel is using the mouse.
            if (!GameStateGameModeEditor.editingPanel.MouseInUse)
            {
                  if (previewMouseHoverGameObject.X != -1)
                  {
                     game.DrawRectOutline(Color.White, previewMouseHoverGameObject, 3);
                  }

                  // With Shift held, red marks a hovered object that a Shift+click would remove,
                  // and green one it would add, matching the toggle in GameObjectsMouseUpdate.
                  if(prefabAtMousePosition != null && BaseGame.IsShiftDown())
                  {
                     game.DrawRectOutline(selectedobjects.Contains(prefabAtMousePosition) ? Color.Red : Color.Green, previewMouseHoverGameObject, 3);
                  }
            }

         // Single-selection extras: a yellow outline for the exit or the panel's prefab.
         // Interactable objects also show their home connections and resident names.
         if(selectedobjects.Count <= 1)
         {
            if (selectedExit != null)
            {
               game.DrawRectOutline(Color.Yellow, selectedExit.Location, 3);
            }

            if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab != null)
            {
               game.DrawRectOutline(Color.Yellow, GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.LocationRect, 3);
               if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is InteractableObject io)
               {
                  if (io.HasHomeConnections())
                  {
                     DrawLinesConnectingHomeWithObject(game, GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.LocationRect.Center, GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.GetHomeID(), GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.GetCustomData());
                  }
                  if (io.UseHomeDropdown())
                  {
                     // For each home on the current map's level, the home name is drawn under its
                     // first resident only, because of the break.
                     foreach (System.Collections.Generic.KeyValuePair<int, SimHome> pair in GameStateGameModeEditor.currentOverview.HomeLookup)
                     {
                        if (pair.Value.HomeLevel == GameStateGameModeEditor.GetCurrentMapID())
                        {
                           foreach (ScriptSimBase person in SimManager.GetPeopleForHome(pair.Key))
                           {
                              game.DrawStyledString(pair.Value.Name, person.moveComp.Location.Location.ToVector2(), TextStyleEnum.NotificationPrioritySmall, TextAlignment.CenterUnder);
                              break;
                           }
                        }
                     }
                  }
               }

            }
         }
      }

      /// <summary>
      /// Gold line from the object centre to each permanent sim of the home. A simID of -1 or 0
      /// means all of its residents; otherwise only the sim with that unique ID gets a line.
      /// </summary>
      private void DrawLinesConnectingHomeWithObject(BaseGame game, Point objectCenter, int homeID, int simID)
      {
         for (int i = 0; i < SimManager.PermanentSims.Count; i++)
         {
            if (SimManager.PermanentSims[i].AssociatedHome == homeID)
            {
               if (simID == -1 || simID == 0 || simID == SimManager.PermanentSims[i].UniqueID)
               {
                  game.DrawLine(Color.Gold, objectCenter.ToVector2(), SimManager.PermanentSims[i].moveComp.Location.Center.ToVector2(), 2);
               }
            }
         }
      }

      private ScriptObject_LevelExit FindLevelExitAtMousePosition()
      {
         // Returns the first level link in list order that is under the mouse and passes the
         // browser type filter, or null.
         for (int i = 0; i < GameStateGameModeEditor.currentOverview.mouseoverMap.LevelLinks.Count; i++)
         {
            if (GameStateGameModeEditor.currentOverview.mouseoverMap.LevelLinks[i].Location.Intersects(BaseGame.MouseRelativePosition) && GameStateGameModeEditor.editingPanel.gameObjectBrowserPanel.IsIncludedType(GameStateGameModeEditor.currentOverview.mouseoverMap.LevelLinks[i]))
            {
               return GameStateGameModeEditor.currentOverview.mouseoverMap.LevelLinks[i];
            }
         }

         return null;
      }

      private void PasteSelectedObjects()
      {
         // The buffer places its prefabs relative to the mouse position. An ADD undo entry is
         // pushed only when something was pasted.
         List<IPrefab> pastedPrefabs = pasteBuffer.PasteToPosition(this, BaseGame.MouseRelativePosition.Location);
         if (pastedPrefabs.Count > 0)
         {
            UndoOperationGameObject undo = new UndoOperationGameObject(GameObjectOperation.ADD, pastedPrefabs);
            GameStateGameModeEditor.undoManager.PushToStack(undo);
         }
         // Replaces the selection list reference with the pasted prefabs. The multi-select panel
         // is shown only for more than one.
         selectedobjects = pastedPrefabs;
         //NOTE: messy, allow panel to test this instead
         if (selectedobjects.Count > 1)
         {
            GameStateGameModeEditor.editingPanel.DisplayMultiSelect(true);
         }
         BaseGame.AddBanner("Pasted " + pastedPrefabs.Count + " objects");
         // Moves the rubber-band origin to the paste point but keeps its size.
         mouseSelectArea.Location = BaseGame.MouseRelativePosition.Location;
      }

      private void CopySelectedObjects()
      {         
         // The banner reports the buffer's count after copying.
         pasteBuffer.CopySelected(this, selectedobjects);
         BaseGame.AddBanner("Copied " + pasteBuffer.PrefabCount + " objects");
      }

      private void CutSelectedObjects()
      {
         // The banner count is taken before copying and deleting. What is deleted depends on the
         // PanelMisc selection modes, and tiles are cleared only when the tile selection's origin
         // is a valid tile.
         BaseGame.AddBanner("Cut " + selectedobjects.Count + " objects");
         pasteBuffer.CopySelected(this, selectedobjects);
         if(PanelMisc.SelectsGameObjects())
         {
            DeleteSelectedObjects(true);
         }
         if (PanelMisc.SelectsTiles())
         {
            if (GameStateGameModeEditor.currentMap.IsTileValid(GetTilesSelected().Location))
            {
               DeleteSelectedTiles();
            }
         }
      }
      private void DeleteSelectedTiles()
      {
         // Clears every layer of the selected tile rectangle to -1, capturing an undo grid for
         // each layer before it changes.
         Rectangle getselected = GetTilesSelected();

         List<UndoOperationBase> undos = new List<UndoOperationBase>();

         for (int layer = 0; layer < GameStateGameModeEditor.currentMap.LayerCount; layer++)
         {
            undos.Add(GameStateGameModeEditor.CreateUndoGrid(layer, true));
            for (int i = getselected.X; i < getselected.Right; i++)
            {
               for (int j = getselected.Y; j < getselected.Bottom; j++)
               {
                  GameStateGameModeEditor.currentMap.SetTileID(i, j, layer, -1);
                  // Tile change reactions fire only on the last layer pass, once all layers of
                  // that tile are cleared, so each tile reacts once.
                  if (layer == GameStateGameModeEditor.currentMap.LayerCount - 1)
                  {
                     EditorTileState.ReactToTileChange(new Point(i,j));
                  }
               }
            }
         }

         if(undos.Count > 0)
         {
            // All per-layer grids are pushed as one combo so a single undo restores every layer.
            UndoOperationCombo undo = new UndoOperationCombo(undos);
            GameStateGameModeEditor.undoManager.PushToStack(undo);
         }
      }
      /// <summary>
      /// The REMOVE undo entry is built before the objects leave the map. Use counts are refreshed
      /// and the selection cleared afterwards.
      /// </summary>
      public void DeleteSelectedObjects(bool undo)
      {
         if (undo)
         {
            UndoOperationGameObject undoOperationDeleteGameObject = new UndoOperationGameObject(GameObjectOperation.REMOVE, selectedobjects);
            GameStateGameModeEditor.undoManager.PushToStack(undoOperationDeleteGameObject);
         }
         selectedobjects.ForEach(GameStateGameModeEditor.currentMap.RemovePrefabObject);
         RefreshCountStats();
         selectedobjects.Clear();
         ClearSelection();
      }

      internal string GetSelectionString()
      {
         return string.Concat(selectedobjects.Count, " objects");
      }
      internal string GetTilesSelectionString()
      {
         // The tile-aligned selection in pixels divided by tile size. For example, 64x32 pixels
         // with 32-pixel tiles reads 2 by 1 tiles.
         Rectangle selected = GetTileSelection();
         selected.Size /= new Point(GameStateGameModeEditor.currentMap.actualTileSize);
         return string.Concat(selected.Width, " by ", selected.Height, " tiles");
      }

      internal void LoadingNewMap()
      {
         // Resets the hover rectangle and the exit for a new map. selectedobjects is not cleared
         // here.
         previewMouseHoverGameObject = Rectangle.Empty;
         selectedExit = null;
      }

      public Rectangle GetTileSelection()
      {
         // Origin snapped down to the tile grid by integer division. Because division truncates
         // toward zero, negative coordinates snap toward zero.
         Rectangle selected = new Rectangle(mouseSelectArea.Location / new Point(GameStateGameModeEditor.currentMap.actualTileSize) * new Point(GameStateGameModeEditor.currentMap.actualTileSize), Point.Zero);

         // Width and height are extended by the snap offset, then rounded up past the next tile
         // boundary. With tile 32, area (40,70) size (50,20) gives origin (32,64) and size 64x32.
         // An exact multiple still gains a full tile, so a zero size gives one tile.
         selected.Width = mouseSelectArea.Width + (mouseSelectArea.X - selected.X);
         selected.Width += GameStateGameModeEditor.currentMap.actualTileSize - (selected.Width) % GameStateGameModeEditor.currentMap.actualTileSize;

         selected.Height = mouseSelectArea.Height + (mouseSelectArea.Y - selected.Y);
         selected.Height += GameStateGameModeEditor.currentMap.actualTileSize - (selected.Height) % GameStateGameModeEditor.currentMap.actualTileSize;
         return selected;
      }
      public Rectangle GetTilesSelected()
      {
         Rectangle selected = GetTileSelection();

         // Converts the pixel selection into tile indices and tile counts.
         selected.X /= GameStateGameModeEditor.currentMap.actualTileSize;
         selected.Y /= GameStateGameModeEditor.currentMap.actualTileSize;
         selected.Width /= GameStateGameModeEditor.currentMap.actualTileSize;
         selected.Height /= GameStateGameModeEditor.currentMap.actualTileSize;
         return selected;
      }

      internal void DrawMouseSelectArea(BaseGame game)
      {
         // Drawn only while Shift is held and a rubber band exists: the raw rectangle plus its
         // tile-snapped outline.
         if (mouseSelectArea.X != INVALID_MOUSE_SELECT_AREA && BaseGame.IsShiftDown())
         {
            game.DrawRectOutline(Color.White, mouseSelectArea, 1);
            DrawSelectedTiles(game);
         }
      }

      private void DrawSelectedTiles(BaseGame game)
      {
         Rectangle selected = GetTileSelection();
         game.DrawRectOutline(Color.DarkGoldenrod, selected, 5);
      }

      internal void DrawPreviewOfGameObject(BaseGame game)
      {
         // Preview priority: the paste buffer while Ctrl+V is held and it has content, then the
         // browser prefab, then the pipette clone while Ctrl is held.
         if (BaseGame.IsCtrlDown() && BaseGame.IsKeyDown_Old(Keys.V) && pasteBuffer.CanPaste)
         {
            pasteBuffer.DrawPreview(game, BaseGame.MouseRelativePosition.Location);
         }
         //Preview object
         else if (GameStateGameModeEditor.PrefabToPlaceID != -1)
         {
            // The browser prefab preview shows when nothing is hovered or Ctrl is held. It moves
            // the shared drawing template's object to the mouse before drawing.
            if (previewMouseHoverGameObject.Location.X == -1 || BaseGame.IsCtrlDown())
            {
               GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[GameStateGameModeEditor.PrefabToPlaceID].fabbedObject.UpdateLocation(new Point(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y));
               GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[GameStateGameModeEditor.PrefabToPlaceID].fabbedObject.Draw(game);
            }
         }
         //preview tab picked object
         else if (BaseGame.IsCtrlDown() && GameStateGameModeEditor.IsUsingPipette() && GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab != null)
         {
            if (GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing.ContainsKey(GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID))
            {
               GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID].fabbedObject.UpdateLocation(new Point(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y));
               GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID].fabbedObject.Draw(game);

               // The plus sign marks Shift+Ctrl placement, which the click code turns into a new
               // prefab definition when a debugger is attached.
               if (BaseGame.IsShiftDown())
               {
                  game.DrawString("+", BaseGame.MouseRelativePosition.Location.ToVector2() + new Vector2(0, -30), Color.Gold);
               }
            }
         }
      }

      internal void UndoMove(UndoOperationGameObject undoOperationGameObject)
      {
         // Objects no longer on the map are skipped. Survivors are shifted by the stored delta,
         // which is already negated.
         foreach (IPrefab prefab in undoOperationGameObject.objects)
         {
            if (GameStateGameModeEditor.currentMap.PrefabObjects.Contains(prefab as PrefabObject))
            {
               prefab.AdjustLocation(undoOperationGameObject.deltaMoveChange);
            }
         }

         Command.Print(undoOperationGameObject.deltaMoveChange + " undid move");

         // The rubber band follows only when the undo covers as many objects as are selected and a
         // band exists.
         if (undoOperationGameObject.objects.Count == selectedobjects.Count && mouseSelectArea.X != INVALID_MOUSE_SELECT_AREA)
         {
            mouseSelectArea.Location += undoOperationGameObject.deltaMoveChange;
         }

         GameStateGameModeEditor.currentMap.SortPrefabObjects();
         GameStateGameModeEditor.GetOnscreenPrefabs();
      }

      internal void UndoAdd(UndoOperationGameObject undoOperationGameObject)
      {
         // If the panel's prefab is among the removed ones, the panel and the exit selection are
         // cleared first.
         if (undoOperationGameObject.objects.Contains(GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab))
         {
            GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedPrefab(null);
            ClearSelectedExit();
         }
         foreach (IPrefab prefab in undoOperationGameObject.objects)
         {
            GameStateGameModeEditor.currentMap.RemovePrefabObject(prefab);
         }
         RefreshCountStats();
         // Compares counts rather than identities before clearing the selection.
         if (undoOperationGameObject.objects.Count == selectedobjects.Count)
         {
            ClearSelection();
         }
      }

      /// <summary>
      /// Bounding box of all the objects. X and Y start at Int32.MaxValue as an unset marker, so an
      /// empty list returns (MaxValue, MaxValue, 0, 0). Objects at (10,20) 30x30 and (0,40) 20x10
      /// give (0,20,40,30).
      /// </summary>
      public static Rectangle GetSelectionExtent(List<IPrefab> Objects)
      {
         Rectangle selectableExtent = new Rectangle(Int32.MaxValue, Int32.MaxValue, 0, 0);

         foreach (IPrefab go in Objects)
         {
            if (selectableExtent.X > go.Location.X)
            {
               // When the left edge moves left, the width grows by the distance moved. The first
               // object instead sets the width to its own width.
               if (selectableExtent.X != Int32.MaxValue)
               {
                  selectableExtent.Width += selectableExtent.X - go.Location.X;
               }
               else
               {
                  selectableExtent.Width = go.Size.X;
               }
               selectableExtent.X = go.Location.X;
            }
            if (selectableExtent.Y > go.Location.Y)
            {
               if (selectableExtent.Y != Int32.MaxValue)
               {
                  selectableExtent.Height += selectableExtent.Y - go.Location.Y;
               }
               else
               {
                  selectableExtent.Height = go.Size.Y;
               }
               selectableExtent.Y = go.Location.Y;
            }
            if (selectableExtent.Right < go.Location.X + go.Size.X)
            {
               selectableExtent.Width += (go.Location.X + go.Size.X) - selectableExtent.Right;
            }
            if (selectableExtent.Bottom < go.Location.Y + go.Size.Y)
            {
               selectableExtent.Height += (go.Location.Y + go.Size.Y) - selectableExtent.Bottom;
            }
         }

         return selectableExtent;
      }
   }
}
