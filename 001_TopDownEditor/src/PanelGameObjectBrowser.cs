/*
 * Shows a scrollable, filterable list of the editor's placed prefab objects, with one row button
 * and one remove button for each object that passes the filters. A strip of nine category toggles
 * and a name filter decide which objects appear. RefreshFilteredList rebuilds the filtered list
 * and every row control, then ChangeYStart lays them out. The layout uses the scroll bar offset
 * and clips drawing to a scissor rectangle. UIControls is always ordered header, toggles, row
 * buttons, remove buttons, and the layout, click and draw code all depend on that order. Row
 * clicks raise GoTo. Remove clicks push an undo operation and delete the object from the shared
 * list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor {
  public class PanelGameObjectBrowser : PanelBase {
    /// <summary>
    /// Holds the list passed to SetGameObjects itself, so removals here change the caller's list,
    /// and Update watches its count to catch changes made elsewhere.
    /// </summary>
    List<PrefabObject> GameObjects;
    /// <summary>
    /// Subset of GameObjects that passes the type and name filters, sorted by PrefabID. Entry i
    /// matches the row button at UIControls[FilteredObjectOffsetIdx + i].
    /// </summary>
    List<PrefabObject> FilteredGameObjects;
    /// <summary>
    /// Pixel limits: MAX_PANEL_HEIGHT caps the height reported for layout, and SCROLL_PANEL_HEIGHT
    /// caps the visible scroll area and scroll bar range.
    /// </summary>
    static int MAX_PANEL_HEIGHT = 200;
    static int SCROLL_PANEL_HEIGHT = 150;
    static int BUTTON_SIZE = 24;
    /// <summary>
    /// X offset of each remove button from the header's left edge, just past the 190-pixel-wide row
    /// button that starts at 10.
    /// </summary>
    static int REMOVE_OFFSET = 200;
    static int CONTROL_OBJECT_HEIGHT = 20;
    GUIControlButton BTN_LevelExitToggle, BTN_MarkerToggle, BTN_PickupToggle;
    GUIControlButton BTN_InteractToggle, BTN_InteriorToggle, BTN_DestructToggle;
    GUIControlButton BTN_PlaceableToggle, BTN_CollisionToggle, BTN_ComboToggle;
    /// <summary>
    /// Type filters read by IsIncludedType; true means objects of that type are listed. Each one is
    /// paired with the toggle button of the same category.
    /// </summary>
    bool IncludeLevelExits = true, IncludeMarkers = true, IncludePickups = true;
    bool IncludeInteracts = true, IncludeInteriors = true, IncludeDestructibles = true;
    bool IncludePlaceables = true, IncludeCollision = true, IncludeCombo = true;
    /// <summary>
    /// The filter groupings follow; it has no toggle of its own.
    /// </summary>
    bool IncludeGroupings = true;
    /// <summary>
    /// Index in UIControls of the first row button. With the header and nine toggles it is 10, so
    /// three filtered objects give rows at 10–12 and remove buttons at 13–15.
    /// </summary>
    int FilteredObjectOffsetIdx;
    /// <summary>
    /// Substring that object names must contain. Blank or whitespace disables name filtering.
    /// </summary>
    string NameFilter = "";
    /// <summary>
    /// Count of GameObjects when the list was last refreshed, compared in Update.
    /// </summary>
    int gameObjectCount;
    GUIControlScrollBar scrollBar;
    /// <summary>
    /// Clip area for the scrolling rows. It starts just below the toggle strip and is recomputed in
    /// ChangeYStart.
    /// </summary>
    Rectangle scissorRect;
    public event GoToHandler GoTo;
    public delegate void GoToHandler(PrefabObject gameObj);

    public PanelGameObjectBrowser(int x, int y) : base(x, y, "Game Object Browser") {
      GameObjects = new List<PrefabObject>();
      FilteredGameObjects = new List<PrefabObject>();
      // The scroll bar sits 15 pixels in from the panel's right edge, and ChangeYStart moves it
      // again once the header's position is known.
      this.scrollBar = new GUIControlScrollBar(new Rectangle(x + EditorPanel.PANEL_WIDTH - 15, y, 15, MAX_PANEL_HEIGHT), 15);
      this.scrollBar.ChangedScrollPosition += ChangedScrollPosition;
      // Each toggle gets two handlers: a left click flips only its own category, and a right click
      // shows that category alone.
      BTN_LevelExitToggle = new GUIControlButton(GUIControlButton.REFRESH, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Level Exits");
      BTN_LevelExitToggle.Clicked += BTN_LevelExitToggle_Clicked;
      BTN_LevelExitToggle.RightClicked += BTN_LevelExitToggle_RightClicked;
      BTN_MarkerToggle = new GUIControlButton(GUIControlButton.BLANK_TEXT, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Markers");
      BTN_MarkerToggle.Clicked += BTN_MarkerToggle_Clicked;
      BTN_MarkerToggle.RightClicked += BTN_MarkerToggle_RightClicked;
      BTN_PickupToggle = new GUIControlButton(GUIControlButton.HAND_GRAB, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Pickups");
      BTN_PickupToggle.Clicked += BTN_PickupToggle_Clicked;
      BTN_PickupToggle.RightClicked += BTN_PickupToggle_RightClicked;
      BTN_InteractToggle = new GUIControlButton(GUIControlButton.INFO_SIGN, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Interactables");
      BTN_InteractToggle.Clicked += BTN_InteractToggle_Clicked;
      BTN_InteractToggle.RightClicked += BTN_InteractToggle_RightClicked;
      BTN_InteriorToggle = new GUIControlButton(GUIControlButton.WORLD, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Interior");
      BTN_InteriorToggle.Clicked += BTN_InteriorToggle_Clicked;
      BTN_InteriorToggle.RightClicked += BTN_InteriorToggle_RightClicked;
      BTN_DestructToggle = new GUIControlButton(GUIControlButton.BIN, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Destructables");
      BTN_DestructToggle.Clicked += BTN_DestructToggle_Clicked;
      BTN_DestructToggle.RightClicked += BTN_DestructToggle_RightClicked;
      BTN_PlaceableToggle = new GUIControlButton(GUIControlButton.BOOKMARK, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Placeables");
      BTN_PlaceableToggle.Clicked += BTN_PlaceableToggle_Clicked;
      BTN_PlaceableToggle.RightClicked += BTN_PlaceableToggle_RightClicked;
      BTN_CollisionToggle = new GUIControlButton(GUIControlButton.COLLISION, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Collision");
      BTN_CollisionToggle.Clicked += BTN_CollisionToggle_Clicked;
      BTN_CollisionToggle.RightClicked += BTN_CollisionToggle_RightClicked;
      BTN_ComboToggle = new GUIControlButton(GUIControlButton.CIRCLE, new Rectangle(0, 0, BUTTON_SIZE, BUTTON_SIZE), "Combo");
      BTN_ComboToggle.Clicked += BTN_ComboToggle_Clicked;
      BTN_ComboToggle.RightClicked += BTN_ComboToggle_RightClicked;
      // Colours the toggles and builds the filtered list. AddStandardControls then resets
      // UIControls to the header and toggles only.
      RefreshButtonColor();
      AddStandardControls();
    }

    /// <summary>
    /// Right-click handler: clears every category filter, then turns on only this one. The list is
    /// left showing just this type of object, and RefreshButtonColor recolours all toggles and
    /// rebuilds it.
    /// </summary>
    private void BTN_ComboToggle_RightClicked() {
      DeselectAll();
      IncludeCombo = true;
      RefreshButtonColor();
    }
    private void BTN_CollisionToggle_RightClicked() {
      DeselectAll();
      IncludeCollision = true;
      RefreshButtonColor();
    }
    private void BTN_PlaceableToggle_RightClicked() {
      DeselectAll();
      IncludePlaceables = true;
      RefreshButtonColor();
    }
    private void BTN_DestructToggle_RightClicked() {
      DeselectAll();
      IncludeDestructibles = true;
      RefreshButtonColor();
    }
    private void BTN_InteriorToggle_RightClicked() {
      DeselectAll();
      IncludeInteriors = true;
      RefreshButtonColor();
    }
    private void BTN_InteractToggle_RightClicked() {
      DeselectAll();
      IncludeInteracts = true;
      RefreshButtonColor();
    }
    private void BTN_PickupToggle_RightClicked() {
      DeselectAll();
      IncludePickups = true;
      RefreshButtonColor();
    }
    private void BTN_MarkerToggle_RightClicked() {
      DeselectAll();
      IncludeMarkers = true;
      RefreshButtonColor();
    }
    private void BTN_LevelExitToggle_RightClicked() {
      DeselectAll();
      IncludeLevelExits = true;
      RefreshButtonColor();
    }
    /// <summary>
    /// White marks an included category and gray an excluded one. Ends by rebuilding the list, so
    /// every right-click handler refreshes through this call.
    /// </summary>
    void RefreshButtonColor() {
      this.BTN_LevelExitToggle.SetColor(IncludeLevelExits ? Color.White : Color.Gray);
      this.BTN_MarkerToggle.SetColor(IncludeMarkers ? Color.White : Color.Gray);
      this.BTN_PickupToggle.SetColor(IncludePickups ? Color.White : Color.Gray);
      this.BTN_InteractToggle.SetColor(IncludeInteracts ? Color.White : Color.Gray);
      this.BTN_InteriorToggle.SetColor(IncludeInteriors ? Color.White : Color.Gray);
      this.BTN_DestructToggle.SetColor(IncludeDestructibles ? Color.White : Color.Gray);
      this.BTN_PlaceableToggle.SetColor(IncludePlaceables ? Color.White : Color.Gray);
      this.BTN_CollisionToggle.SetColor(IncludeCollision ? Color.White : Color.Gray);
      this.BTN_ComboToggle.SetColor(IncludeCombo ? Color.White : Color.Gray);
      RefreshFilteredList();
    }
    /// <summary>
    /// Only clears the flags. Callers must set the chosen flag and call RefreshButtonColor, or the
    /// buttons and list stay out of date.
    /// </summary>
    void DeselectAll() {
      IncludeLevelExits = false;
      IncludeMarkers = false;
      IncludePickups = false;
      IncludeInteracts = false;
      IncludeInteriors = false;
      IncludeDestructibles = false;
      IncludePlaceables = false;
      IncludeCollision = false;
      IncludeCombo = false;
    }
    /// <summary>
    /// Recolours the button for the flipped value and returns it. The caller stores the result and
    /// refreshes the list.
    /// </summary>
    bool ToggleButton(bool oldValue, GUIControlButton button) {
      button.SetColor(!oldValue ? Color.White : Color.Gray);
      return !oldValue;
    }
    private void BTN_ComboToggle_Clicked(object sender) {
      IncludeCombo = ToggleButton(IncludeCombo, this.BTN_ComboToggle);
      RefreshFilteredList();
    }

    private void BTN_CollisionToggle_Clicked(object sender) {
      IncludeCollision = ToggleButton(IncludeCollision, this.BTN_CollisionToggle);
      RefreshFilteredList();
    }
    private void BTN_PlaceableToggle_Clicked(object sender) {
      IncludePlaceables = ToggleButton(IncludePlaceables, this.BTN_PlaceableToggle);
      RefreshFilteredList();
    }
    private void BTN_DestructToggle_Clicked(object sender) {
      IncludeDestructibles = ToggleButton(IncludeDestructibles, this.BTN_DestructToggle);
      RefreshFilteredList();
    }
    private void BTN_InteriorToggle_Clicked(object sender) {
      IncludeInteriors = ToggleButton(IncludeInteriors, this.BTN_InteriorToggle);
      RefreshFilteredList();
    }
    private void BTN_InteractToggle_Clicked(object sender) {
      IncludeInteracts = ToggleButton(IncludeInteracts, this.BTN_InteractToggle);
      RefreshFilteredList();
    }
    private void BTN_PickupToggle_Clicked(object sender) {
      IncludePickups = ToggleButton(IncludePickups, this.BTN_PickupToggle);
      RefreshFilteredList();
    }
    private void BTN_MarkerToggle_Clicked(object sender) {
      IncludeMarkers = ToggleButton(IncludeMarkers, this.BTN_MarkerToggle);
      RefreshFilteredList();
    }
    private void BTN_LevelExitToggle_Clicked(object sender) {
      IncludeLevelExits = ToggleButton(IncludeLevelExits, this.BTN_LevelExitToggle);
      RefreshFilteredList();
    }

    void ChangeHeaderText(string name) {
      HeaderButton.SetName(name);
    }

    /// <summary>
    /// Scroll bar event handler. It relays the rows and drops the resulting bottom offset.
    /// </summary>
    void ChangedScrollPosition() {
      ChangedScrollPositionInternal();
    }
    /// <summary>
    /// Lays out the rows for the current scroll position and returns the y offset, relative to the
    /// header's top, just past the last row. Rows start below the header and the toggle strip,
    /// shifted by the scroll bar's pixel offset.
    /// </summary>
    int ChangedScrollPositionInternal() {
      int yoffset = HeaderButton.GetHeight() + BUTTON_SIZE;
      yoffset += scrollBar.OffsetPixels;
      int panelHeight = GetActualPanelContentsHeight();
      // When the content is taller than the limit, the offset is clamped so the last row's bottom
      // never rises above header height plus MAX_PANEL_HEIGHT. With a 20-pixel header and 280
      // pixels of rows, panelHeight is 324, so any offset below -148 is pinned to a yoffset of 220
      // - 324 = -104.
      if (panelHeight > MAX_PANEL_HEIGHT) {
        if (yoffset + panelHeight < HeaderButton.GetHeight() + MAX_PANEL_HEIGHT) {
          yoffset = HeaderButton.GetHeight() + MAX_PANEL_HEIGHT - panelHeight;
        }
        return UpdateControls(yoffset);
      }
      return UpdateControls(yoffset);
    }

    /// <summary>
    /// Full unclipped height: header plus toggle strip plus each row button's height. Remove
    /// buttons share the rows' y positions, so they are not counted. It assumes UIControls already
    /// holds one row button per filtered object.
    /// </summary>
    int GetActualPanelContentsHeight() {
      if (!IsExpanded) {
        return HeaderButton.GetHeight();
      }
      int count = 0;
      count += (BUTTON_SIZE + HeaderButton.GetHeight());
      for (int index = 0; index < FilteredGameObjects.Count; index++) {
        count += this.UIControls[FilteredObjectOffsetIdx + index].GetHeight();
      }
      return count;
    }
    /// <summary>
    /// Height reported for the panel's own layout, capped at MAX_PANEL_HEIGHT even when the rows
    /// scroll beyond it.
    /// </summary>
    public override int GetPanelContentsHeight() {
      if (!IsExpanded) {
        return HeaderButton.GetHeight();
      }

      return Math.Min(GetActualPanelContentsHeight(), MAX_PANEL_HEIGHT);
    }

    /// <summary>
    /// Re-lays out the panel after the header moves: rows first, then the clip rectangle, the
    /// scroll bar and the toggle strip.
    /// </summary>
    internal override void ChangeYStart() {
      int yoffset = ChangedScrollPositionInternal();
      scissorRect.X = HeaderButton.Location.X;
      scissorRect.Y = HeaderButton.Location.Y + HeaderButton.GetHeight() + BUTTON_SIZE;
      scissorRect.Width = HeaderButton.Location.Width;
      // The clip height is the bottom offset of the rows, capped at SCROLL_PANEL_HEIGHT.
      scissorRect.Height = Math.Min(yoffset, SCROLL_PANEL_HEIGHT);
      scrollBar.UpdateLocation(HeaderButton.Location.X + EditorPanel.PANEL_WIDTH - 15, HeaderButton.Location.Bottom + BUTTON_SIZE);
      scrollBar.Update(GetActualPanelContentsHeight(), SCROLL_PANEL_HEIGHT);
      // Starts at 1 to skip the header. Toggle i is placed i × BUTTON_SIZE pixels right of the
      // header's left edge, directly under the header.
      for (int i = 1; i < FilteredObjectOffsetIdx; i++)
        this.UIControls[i].UpdateLocation(HeaderButton.Location.X + (i * BUTTON_SIZE), HeaderButton.Location.Bottom);
    }
    /// <summary>
    /// Positions each row button and its remove button on the same line, stacking rows by each row
    /// button's height. Returns the y offset after the last row.
    /// </summary>
    int UpdateControls(int yoffset) {
      // Skips layout while UIControls does not hold exactly two controls per filtered object after
      // the standard controls, so indices computed from FilteredGameObjects stay in range. The
      // unchanged offset is returned.
      if (this.UIControls.Count != FilteredObjectOffsetIdx + FilteredGameObjects.Count * 2)
        return yoffset;
      int newYOffset = yoffset;
      for (int index = 0; index < FilteredGameObjects.Count; index++) {
        UIControls[FilteredObjectOffsetIdx + index].UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Y + newYOffset);
        UIControls[FilteredObjectOffsetIdx + index + FilteredGameObjects.Count].UpdateLocation(HeaderButton.Location.X + REMOVE_OFFSET, HeaderButton.Location.Y + newYOffset);
        newYOffset += UIControls[FilteredObjectOffsetIdx + index].GetHeight();
      }
      return newYOffset;
    }
    public override void Update(int startY) {
      base.Update(startY);
      // Rebuilds when the shared list's size has changed since the last check. Edits that keep the
      // count the same do not trigger this.
      if (GameObjects.Count != gameObjectCount) {
        RefreshFilteredList();
        gameObjectCount = GameObjects.Count;
      }
      if (IsExpanded) {
        // Scroll input is read only while the mouse is over the clipped row area.
        if (this.scissorRect.Intersects(BaseGame.mouseInput.MousePosition)) {
          this.scrollBar.Update(GetActualPanelContentsHeight(), SCROLL_PANEL_HEIGHT);
        }
      }
    }
    /// <summary>
    /// Draws the header, then the clipped controls and scroll bar, then the toggles again without
    /// clipping so the toggle strip stays visible.
    /// </summary>
    public override void Draw(BaseGame game) {
      HeaderButton.Draw(game, null);
      game.SetupScissorRect(this.scissorRect);
      if (IsExpanded) {
        for (int index = 0; index < UIControls.Count; index++) {
          // Draws only controls whose top edge lies between one row height above the clip area and
          // its bottom, so partly visible rows at the top are still drawn.
          if (UIControls[index].Location.Y > (scissorRect.Y - CONTROL_OBJECT_HEIGHT) && UIControls[index].Location.Y < scissorRect.Bottom) 
            UIControls[index].Draw(game, null);
        }
      } 
      else
        HeaderButton.Draw(game, null);

      if (IsExpanded && scrollBar.panelHeight > 0) {
        scrollBar.Draw(game);
      }
      game.EndScissorRectAndReturnToNormal();
      // Toggles sit above the scissor rectangle, so they are drawn here after clipping has ended.
      if (IsExpanded) {
        for (int index = 1; index < FilteredObjectOffsetIdx; index++) {
          UIControls[index].Draw(game, null);
        }
      }

    }
    /// <summary>
    /// Keeps a reference to the given list rather than a copy, then rebuilds the rows from it.
    /// </summary>
    public void SetGameObjects(List<PrefabObject> GameObjects) {
      this.GameObjects = GameObjects;
      RefreshFilteredList();
    }

    /// <summary>
    /// Rebuilds FilteredGameObjects and every row and remove control, then updates the header text
    /// and layout. Objects whose PrefabID has no entry in PrefabsForDrawing are left out of the
    /// filtered list, but they are still counted in the header total.
    /// </summary>
    void RefreshFilteredList() {
      this.FilteredGameObjects.Clear();
      for (int index = 0; index < GameObjects.Count; index++) {
        if (GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing.ContainsKey(GameObjects[index].PrefabID)) {
          ScriptableGameObject gameObject = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[GameObjects[index].PrefabID].fabbedObject;
          if (IsIncludedType(gameObject)) {
            // String.Contains is an ordinal, case-sensitive match, so a name filter of "door" does
            // not match "Door".
            if (string.IsNullOrWhiteSpace(NameFilter) || gameObject.Name.Contains(NameFilter)) {
              FilteredGameObjects.Add(GameObjects[index]);
            }
          }
        }
      }

      // Sorts by PrefabID so objects of the same prefab appear next to each other.
      FilteredGameObjects.Sort(delegate (PrefabObject itemA, PrefabObject itemB) 
        { 
          return itemA.PrefabID.CompareTo(itemB.PrefabID); 
        });
      // Resets UIControls to the header and toggles before the new rows are appended, which keeps
      // FilteredObjectOffsetIdx valid.
      AddStandardControls();

      for (int index = 0; index < FilteredGameObjects.Count; index++) {
        ScriptableGameObject gameObject = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[FilteredGameObjects[index].PrefabID].fabbedObject;
        // Row buttons are all added before any remove button, so remove button i sits at
        // FilteredObjectOffsetIdx + Count + i. These initial y positions are replaced by the
        // layout in ChangeYStart.
        GUIControlButton button = new GUIControlButton(new Rectangle(HeaderButton.Location.X + 10, HeaderButton.Location.Y + HeaderButton.Location.Height + index * CONTROL_OBJECT_HEIGHT, 190, CONTROL_OBJECT_HEIGHT), gameObject.GetObjectInfo(), TextLocation.MiddleLeftJ);
        button.Clicked += Button_Clicked;
        UIControls.Add(button);
      }
      for (int index = 0; index < FilteredGameObjects.Count; index++) {
        ScriptableGameObject gameObject = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[FilteredGameObjects[index].PrefabID].fabbedObject;
        GUIControlButton button = new GUIControlButton(GUIControlButton.REMOVE,
            new Rectangle(HeaderButton.Location.X + REMOVE_OFFSET, HeaderButton.Location.Y + HeaderButton.Location.Height + index * CONTROL_OBJECT_HEIGHT,
            CONTROL_OBJECT_HEIGHT, CONTROL_OBJECT_HEIGHT), gameObject.Name);
        // Button_RemoveClicked finds the object to delete through this reference, not through the
        // button's index.
        button.AssociatedObject = FilteredGameObjects[index];
        button.Clicked += Button_RemoveClicked;
        UIControls.Add(button);
      }
      // Lays out the new controls at once; until then they keep the unscrolled positions set
      // above.
      RefreshHeaderText();
      ChangeYStart();
    }
    /// <summary>
    /// Returns IncludeGroupings.
    /// </summary>
    public bool IsGroupingIncludedType() {
      return IncludeGroupings;
    }
    /// <summary>
    /// Rejects an object only when it matches a disabled category. Any other object, including
    /// types that match no category, is included.
    /// </summary>
    public bool IsIncludedType(ScriptableGameObject tocheck) {
      if (!IncludeLevelExits)
        if (tocheck is ScriptObject_LevelExit)
          return false;
      if (!IncludeMarkers)
        if (tocheck is ScriptObject_LevelMarker)
          return false;
      if (!IncludePickups)
        if (tocheck is SimplePickupableObject)
          return false;
      if (!IncludeInteracts)
        if (tocheck is InteractableObject)
          return false;
      if (!IncludeInteriors)
       if (tocheck is ScriptObject_Interior)
          return false;
      if (!IncludeDestructibles)
        if (tocheck is DestructibleObject)
          return false;
      if (!IncludePlaceables)
        if (tocheck is PlaceableObject)
          return false;
      if (!IncludeCollision)
        if (tocheck is CollisionObject)
          return false;
      if (!IncludeCombo)
        if (tocheck is ComboSpriteGameObject)
          return false;
      return true;
    }
    /// <summary>
    /// Fixes the order the rest of the panel relies on: header at index 0, then the nine toggles,
    /// then the row controls added by RefreshFilteredList.
    /// </summary>
    void AddStandardControls() {
      UIControls.Clear();
      UIControls.Add(HeaderButton);
      UIControls.Add(BTN_LevelExitToggle);
      UIControls.Add(BTN_MarkerToggle);
      UIControls.Add(BTN_PickupToggle);
      UIControls.Add(BTN_InteractToggle);
      UIControls.Add(BTN_InteriorToggle);
      UIControls.Add(BTN_DestructToggle);
      UIControls.Add(BTN_PlaceableToggle);
      UIControls.Add(BTN_CollisionToggle);
      UIControls.Add(BTN_ComboToggle);
      FilteredObjectOffsetIdx = UIControls.Count;
    }
    /// <summary>
    /// Ignores clicks outside the visible row band, so remove buttons scrolled out of view can't
    /// fire.
    /// </summary>
    private void Button_RemoveClicked(object sender) {
      GUIControlButton button = sender as GUIControlButton;
      if (button != null && IsClickInPanel()) {
        PrefabObject associatedObject = button.AssociatedObject as PrefabObject;
        if (associatedObject != null) {
          // The undo operation is pushed before the object is removed from the list.
          UndoOperationGameObject removeOp = new UndoOperationGameObject(GameObjectOperation.REMOVE, new List<PrefabObject> { associatedObject });
          GameStateGameModeEditor.undoManager.PushToStack(removeOp);
          GameObjects.Remove(associatedObject);
          RefreshFilteredList();
          // Clears the selection panel if the removed object was the selected one.
          if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab == associatedObject) {
            GameStateGameModeEditor.editingPanel.selectedObjectPanel.SetSelectedGameObject(null);
          }
        }
      }
    }

    /// <summary>
    /// Gets the object for a row from the sender's position in UIControls. It raises GoTo only when
    /// a handler is attached and the click lies in the visible row band.
    /// </summary>
    private void Button_Clicked(object sender) {
      int indexOf = UIControls.IndexOf(sender as GUIControlButton);
      // Subtracting the standard control count gives the filtered-list index: the row button at
      // index 12 maps to FilteredGameObjects[2].
      int selectionOffset = indexOf - FilteredObjectOffsetIdx;
      if (GoTo != null) {
        if (FilteredGameObjects.Count > selectionOffset && IsClickInPanel()) {
          GoTo(FilteredGameObjects[selectionOffset]);
        }
      }
    }

    /// <summary>
    /// True only when the mouse is below the toggle strip and less than MAX_PANEL_HEIGHT below the
    /// header's bottom edge.
    /// </summary>
    bool IsClickInPanel() {
      if (BaseGame.mouseInput.MousePosition.Y > HeaderButton.Location.Bottom + BUTTON_SIZE) {
        if (BaseGame.mouseInput.MousePosition.Y < HeaderButton.Location.Bottom + MAX_PANEL_HEIGHT) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the filtered object after the current selection, wrapping from the last entry to the
    /// first. With no selection, or a selection not in the list (IndexOf gives -1), it returns the
    /// first entry. It returns null when the list is empty.
    /// </summary>
    internal PrefabObject GoDownFilteredList() {
      int index = 0;
      if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab != null)
        index = FilteredGameObjects.IndexOf(GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab);
      index += 1;
      if(index > FilteredGameObjects.Count - 1) {
        index = 0;
      }
      if(index >= 0 && index < FilteredGameObjects.Count) {
        return FilteredGameObjects[index];
      }
      return null;
    }
    /// <summary>
    /// Returns the filtered object before the current selection, wrapping from the first to the
    /// last. With no selection the index becomes -1 and wraps to the last entry. A selection not in
    /// the list gives -2, which also wraps to the last. It returns null when the list is empty.
    /// </summary>
    internal PrefabObject GoUpFilteredList() {
      int index = 0;
      if (GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab != null)
        index = FilteredGameObjects.IndexOf(GameStateGameModeEditor.editingPanel.selectedObjectPanel.SelectedPrefab);
      index -= 1;
      if (index < 0) {
        index = FilteredGameObjects.Count - 1;
      }
      if (index >= 0 && index < FilteredGameObjects.Count) {
        return FilteredGameObjects[index];
      }
      return null;
    }
    /// <summary>
    /// Shows the total and filtered counts, for example "12 objects. [Filtered:5]".
    /// </summary>
    internal void RefreshHeaderText() {
      ChangeHeaderText(GameObjects.Count + " objects. [Filtered:" + FilteredGameObjects.Count + "]");
    }
  }
}
