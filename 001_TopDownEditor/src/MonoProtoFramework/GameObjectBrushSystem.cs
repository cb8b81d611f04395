/*
 * Paints sprite-based placeable objects onto the current editor map by stamping them at random
 * spots inside a square brush that follows the mouse, or erases placeables under that brush,
 * depending on a three-way mode. Update rebuilds the brush rectangle every frame and regenerates
 * the preview spots when the mouse moves. The repeating left-mouse binding then calls
 * PaintPlaceable, which adds objects at the valid previews or removes objects under the brush.
 * Every object touched while the button is held is collected in one shared list, and Update pushes
 * that list as a single undo operation when a left click is reported. SetupKeys registers the
 * keyboard and mouse actions and Cleanup unregisters them, so the two are meant to be called as a
 * pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TopDownEditor;

namespace MonoProtoFramework
{
    class GameObjectBrushSystem
    {
        /// <summary>
        /// Step for the bracket keys; holding Shift doubles it, so one press changes the radius by
        /// 3 or by 6.
        /// </summary>
        private static int RadiusChangeRate = 3;

        /// <summary>
        /// Middle click toggles this in Update, and it is cleared when the panel reports Finished;
        /// it gates the panel's Update, DrawOverlay and IsUsingMouse.
        /// </summary>
        bool DisplayGameObjectBrushPanel;
        GameObjectBrushPanel brushSettingsPanel = new GameObjectBrushPanel();

        private BrushMode brushMode;
        public BrushMode BrushSystemMode => brushMode;
        public bool ShowTestPlayers => brushSettingsPanel.showTestPlayersCheckbox.Checked;

        /// <summary>
        /// Holds every object added or removed since the last flush; Update wraps it in one undo
        /// operation and clears it.
        /// </summary>
        List<TopDownEditor.PrefabObject> buttonDownCollection = new List<TopDownEditor.PrefabObject>();
        private Point mousePos;
        /// <summary>
        /// A square with side 2 × radius centred on the mouse's map-relative position, rebuilt at
        /// the start of each frame in Update.
        /// </summary>
        private Rectangle brushRect;
        /// <summary>
        /// A pool that only grows; entries beyond the current place count keep Valid false after
        /// GenerateNewPosition, so PaintPlaceable skips them.
        /// </summary>
        private List<PreviewObject> previewrects = new List<PreviewObject>();
        private bool GotValidSpot = true;
        public bool MouseInUse => brushSettingsPanel.MouseInUse;

        /// <summary>
        /// Sprite indices into BaseGame.allSprites.sprites that pass the tag filter;
        /// CurrentFilteredIdx is a position in this list, not a sprite index.
        /// </summary>
        List<int> FilteredSpriteList = new List<int>();
        private int CurrentFilteredIdx;
        /// <summary>
        /// Mouse location at the last successful stamp, used by the place-after-move distance
        /// check.
        /// </summary>
        Vector2 lastLocation;
        
        /// <summary>
        /// Kept as a field so PlacementSpeedChanged can change its repeat interval (0.4 s at start)
        /// after SetupKeys has registered it.
        /// </summary>
        KeyBinding mouseLeftDown = new KeyBinding(MouseButton.LEFT, KeyBindingType.DOWN, 0.4f);
        /// <summary>
        /// Wires the panel's slider, dropdown and picker events, then builds the first filtered
        /// list so a sprite is selected before any painting.
        /// </summary>
        public GameObjectBrushSystem()
        {
            brushSettingsPanel.placementSpeedSlider.ValueChanged += () => PlacementSpeedChanged();
            brushSettingsPanel.tagFilterDropdown.ChangedIndex += i => TagIndexChanged();
            brushSettingsPanel.spritePicker.LeftClickedSprite += (idx) => SetSpriteIdx(idx);
            TagIndexChanged();
        }
        private void TagIndexChanged()
        {
            FilteredSpriteList.Clear();
            for (int i = 0; i < BaseGame.allSprites.sprites.Count; ++i)
            {
                // Dropdown index 0 means no filter; any other index n keeps sprites whose Tags
                // contain n − 1, so index 3 keeps sprites tagged 2.
                if (brushSettingsPanel.tagFilterDropdown.Index == 0 || BaseGame.allSprites.sprites[i].Tags.Contains(brushSettingsPanel.tagFilterDropdown.Index - 1))
                {
                    FilteredSpriteList.Add(i);
                }
            }
            // The banner shows only while the panel is hidden, which is when the tag changed
            // through Shift with comma or period.
            if (DisplayGameObjectBrushPanel == false)
            {
                BaseGame.AddBanner("Switched to tag list " + brushSettingsPanel.tagFilterDropdown.CurrentOption);
            }
            // Selection restarts at the first filtered sprite; if the filter matches nothing, the
            // current sprite stays selected.
            CurrentFilteredIdx = 0;
            if (FilteredSpriteList.Count > 0)
                SetSpriteIdx(FilteredSpriteList[CurrentFilteredIdx]);
        }
        private void PlacementSpeedChanged()
        {
            mouseLeftDown.SetInterval(brushSettingsPanel.placementSpeedVar.Value);
        }

        public void SetupKeys()
        {
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.OemOpenBrackets, KeyBindingType.DOWN, .1f), DecreaseRadius);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.OemCloseBrackets, KeyBindingType.DOWN, .1f), IncreaseRadius);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.OemComma, KeyBindingType.DOWN, 0.2f), SpriteDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.OemPeriod, KeyBindingType.DOWN, 0.2f), SpriteUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.X, KeyBindingType.JUST_DOWN, 0.2f), ToggleMode);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.Space, KeyBindingType.JUST_DOWN, 0.2f), GenerateNewPosition);
            BaseGame.inputManager.AddKeyAction(mouseLeftDown, PaintPlaceable);
        }
        public void Cleanup()
        {
            BaseGame.inputManager.RemoveKeyAction(Keys.OemOpenBrackets, DecreaseRadius);
            BaseGame.inputManager.RemoveKeyAction(Keys.OemCloseBrackets, IncreaseRadius);
            BaseGame.inputManager.RemoveKeyAction(Keys.OemComma, SpriteDown);
            BaseGame.inputManager.RemoveKeyAction(Keys.OemPeriod, SpriteUp);
            BaseGame.inputManager.RemoveKeyAction(Keys.X, ToggleMode);
            BaseGame.inputManager.RemoveKeyAction(Keys.Space, GenerateNewPosition);
            BaseGame.inputManager.RemoveKeyAction(Keys.None, PaintPlaceable);
        }

        /// <summary>
        /// Cycles ADD → REMOVE_ANY → REMOVE_CURRENT → ADD and shows the new mode name as a banner.
        /// </summary>
        private void ToggleMode()
        {
            if (brushMode == BrushMode.ADD)
                brushMode = BrushMode.REMOVE_ANY;
            else if(brushMode == BrushMode.REMOVE_ANY)            
                brushMode = BrushMode.REMOVE_CURRENT;            
            else            
                brushMode = BrushMode.ADD;
            
            BaseGame.AddBanner(brushMode.ToString());
        }

        private void SpriteUp()
        {
            // With Shift held, the key steps the tag dropdown instead of the sprite.
            if (BaseGame.IsShiftDown())
            {
                brushSettingsPanel.tagFilterDropdown.UpList();
                return;
            }
            ++CurrentFilteredIdx;
            // Wraps to the start: with 5 filtered sprites, position 4 goes to 5 and then to 0.
            if (CurrentFilteredIdx >= FilteredSpriteList.Count)
            {
                CurrentFilteredIdx = 0;
            }
            if (FilteredSpriteList.Count > 0)
                SetSpriteIdx(FilteredSpriteList[CurrentFilteredIdx]);
        }

        private void SpriteDown()
        {
            if (BaseGame.IsShiftDown())
            {
                brushSettingsPanel.tagFilterDropdown.DownList();
                return;
            }
            --CurrentFilteredIdx;
            // Wraps to the end: position 0 becomes Count − 1. With an empty list that gives −1,
            // and the guard below skips indexing.
            if (CurrentFilteredIdx < 0)
            {
                CurrentFilteredIdx = FilteredSpriteList.Count - 1;
            }
            if (FilteredSpriteList.Count > 0)
                SetSpriteIdx(FilteredSpriteList[CurrentFilteredIdx]);
        }

        public void DecreaseRadius()
        {
            if (BaseGame.IsShiftDown())
            {
                brushSettingsPanel.brushRadiusVar.Decrement(RadiusChangeRate * 2);
            }
            else
            {
                brushSettingsPanel.brushRadiusVar.Decrement(RadiusChangeRate);
            }
            // Previews are rebuilt at once so they fit the new brush size without waiting for the
            // mouse to move.
            GenerateNewPosition();
        }

        public void IncreaseRadius()
        {
            if (BaseGame.IsShiftDown())
            {
                brushSettingsPanel.brushRadiusVar.Increment(RadiusChangeRate * 2);
            }
            else
            {
                brushSettingsPanel.brushRadiusVar.Increment(RadiusChangeRate);
            }
            GenerateNewPosition();
        }

        /// <summary>
        /// Runs on each repeat of the held left button; it does nothing while either panel has the
        /// mouse or the mouse is off screen.
        /// </summary>
        private void PaintPlaceable()
        {
            if (!GameStateGameModeEditor.editingPanel.MouseInUse && BaseGame.mouseInput.isOnscreen && !brushSettingsPanel.MouseInUse)
            {
                if (BaseGame.IsAltDown())
                    return; // no painting when in 'eyedropper' take sprite mode

                if (brushMode == BrushMode.ADD)
                {
                    if (brushSettingsPanel.placeAfterMoveCheckbox.Checked)
                    {
                        // With place-after-move on, nothing is stamped until the mouse is at least
                        // the set distance from the last stamp; with a distance of 30, moving 20
                        // does nothing.
                        if (Vector2.Distance(lastLocation, BaseGame.MouseRelativePosition.Location.ToVector2()) < brushSettingsPanel.placeMoveDistanceVar.Value)
                        {                            
                            return;
                        }
                    }
                    lastLocation = BaseGame.MouseRelativePosition.Location.ToVector2();
                    // add the preview
                    foreach (PreviewObject p in previewrects)
                    {
                        // Only previews whose spot search succeeded are stamped; the rest are
                        // skipped for this repeat.
                        if (p.Valid) 
                        {
                            TopDownEditor.PlaceableObject pobj = new TopDownEditor.PlaceableObject();
                            pobj.SpriteIdx = brushSettingsPanel.CurrentSpriteIdx;
                            pobj.Name = "PL_Test_" + (GameStateGameModeEditor.currentMap.GameObjects.Count + 1);
                            pobj.Location.Location = p.position.Location;
                            pobj.Location.Size = p.position.Size;
                            // The placeable is turned into a prefab ID through the editor prefab
                            // manager, and the map object references that ID at the preview's
                            // location.
                            TopDownEditor.PrefabObject addedObject = new TopDownEditor.PrefabObject(TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.CreateOrGetPrefabID(pobj), pobj.Location.Location, brushSettingsPanel.horiFlipCheckbox.Checked);
                            addedObject.HorizontalFlip = brushSettingsPanel.horiFlipCheckbox.Checked;
                            // Runs after the flip flag is set, so the object's size is reset with
                            // its final settings.
                            addedObject.ResetSize();
                            buttonDownCollection.Add(addedObject);
                            GameStateGameModeEditor.editorgameObjectState.AddNewPrefabObject(addedObject, false, false);
                        }
                    }
                    // New spots are picked after each stamp so the next repeat does not land on
                    // the objects just placed.
                    GenerateNewPosition();
                }
                else
                {
                    // remove
                    HashSet<TopDownEditor.PrefabObject> totallyNeedsRemoving = new HashSet<TopDownEditor.PrefabObject>();

                    // Matches are gathered in a set first and removed afterwards, so the map's
                    // collection is not changed while it is being enumerated.
                    foreach (TopDownEditor.PrefabObject go in GameStateGameModeEditor.currentMap.PrefabObjects)
                    {
                        // Only objects whose prefab is a PlaceableObject can be erased; other
                        // prefab types are skipped.
                        TopDownEditor.PlaceableObject pobj = TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[go.PrefabID].fabbedObject as TopDownEditor.PlaceableObject;
                        if (pobj != null)
                        {
                            if (go.LocationRect.Intersects(brushRect))
                            {
                                // REMOVE_CURRENT takes only objects with the selected sprite,
                                // while REMOVE_ANY takes every placeable that intersects the
                                // brush.
                                if (pobj.SpriteIdx == brushSettingsPanel.CurrentSpriteIdx && brushMode == BrushMode.REMOVE_CURRENT)
                                {
                                    totallyNeedsRemoving.Add(go);
                                }
                                else if (brushMode == BrushMode.REMOVE_ANY)
                                {
                                    totallyNeedsRemoving.Add(go);
                                }
                            }
                        }
                    }
                    foreach (TopDownEditor.PrefabObject go in totallyNeedsRemoving)
                    {
                        // Recorded for the undo operation before it leaves the map.
                        buttonDownCollection.Add(go);
                        GameStateGameModeEditor.currentMap.RemovePrefabObject(go);
                    }
                }
            }
        }

        /// <summary>
        /// Marks every pooled preview invalid, then refills the first placeCountCounter entries
        /// with fresh random spots and the current sprite's size doubled, so a 16×24 sprite gives a
        /// 32×48 preview.
        /// </summary>
        private void GenerateNewPosition()
        {
            for (int i = 0; i < previewrects.Count; ++i)
            {
                previewrects[i].Valid = false;
            }
            for (int i = 0; i < brushSettingsPanel.placeCountCounter.CounterValue; ++i)
            {
                if (previewrects.Count <= i)
                {
                    previewrects.Add(new PreviewObject());
                }
                Point p = GetRandomValidSpot();
                previewrects[i].position.Location = p;
                previewrects[i].position.Width = BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx].sourcerect.Width * 2;
                previewrects[i].position.Height = BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx].sourcerect.Height * 2;
                // Copies the result of this entry's own search, since GotValidSpot is overwritten
                // on each call.
                previewrects[i].Valid = GotValidSpot;
            }
        }


        internal void Update()
        {
            if (DisplayGameObjectBrushPanel)
            {
                brushSettingsPanel.Update();
                if (brushSettingsPanel.Finished)
                {
                    brushSettingsPanel.Cleanup();
                    DisplayGameObjectBrushPanel = false;
                }
            }
            // The undo operation type follows the brush mode at flush time: ADD records an add,
            // and both remove modes record a remove.
            if (BaseGame.mouseInput.mouseLeftClicked)
            {
                if (buttonDownCollection.Count > 0)
                {

                    TopDownEditor.UndoOperationGameObject undoop = new TopDownEditor.UndoOperationGameObject(brushMode == BrushMode.ADD ? TopDownEditor.GameObjectOperation.ADD : TopDownEditor.GameObjectOperation.REMOVE, buttonDownCollection);
                    GameStateGameModeEditor.undoManager.PushToStack(undoop);
                    buttonDownCollection.Clear();
                }

                // Eyedropper: the first placeable whose rectangle contains the brush centre sets
                // the selected sprite.
                if (BaseGame.IsAltDown()) // pop the sprite into our selected sprite if under our brush when we click with alt
                {
                    foreach (TopDownEditor.PrefabObject go in GameStateGameModeEditor.currentMap.PrefabObjects)
                    {
                        TopDownEditor.PlaceableObject pobj = TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[go.PrefabID].fabbedObject as TopDownEditor.PlaceableObject;
                        if (pobj != null)
                        {
                            if (go.LocationRect.Contains(brushRect.Center))
                            {
                                SetSpriteIdx(pobj.SpriteIdx);
                                break;
                            }
                        }
                    }
                }
            }
            // A mouse at (100, 50) with radius 20 gives a rectangle at (80, 30) that is 40×40.
            brushRect.X = BaseGame.MouseRelativePosition.X - brushSettingsPanel.brushRadiusVar.Value;
            brushRect.Y = BaseGame.MouseRelativePosition.Y - brushSettingsPanel.brushRadiusVar.Value;
            brushRect.Width = brushSettingsPanel.brushRadiusVar.Value * 2;
            brushRect.Height = brushSettingsPanel.brushRadiusVar.Value * 2;

            // Previews are re-rolled only when the mouse moves, so they stay still while the
            // cursor rests.
            if (mousePos != BaseGame.MouseRelativePosition.Location)
            {
                mousePos = BaseGame.MouseRelativePosition.Location;
                GenerateNewPosition();

            }
            // Middle click toggles the settings panel unless the editing panel owns the mouse.
            if (!GameStateGameModeEditor.editingPanel.MouseInUse && BaseGame.mouseInput.mouseMiddleClicked)
            {
                DisplayGameObjectBrushPanel = !DisplayGameObjectBrushPanel;
            }
        }

        /// <summary>
        /// Existing previews are resized to the new sprite but keep their positions and Valid flags
        /// until the next GenerateNewPosition.
        /// </summary>
        private void SetSpriteIdx(int spriteidx)
        {
            brushSettingsPanel.CurrentSpriteIdx = spriteidx;

            //update sprite preview object
            for (int i = 0; i < previewrects.Count; ++i)
            {
                previewrects[i].position.Width = BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx].sourcerect.Width * 2;
                previewrects[i].position.Height = BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx].sourcerect.Height * 2;
            }
        }

        /// <summary>
        /// Makes up to 20 random tries inside the brush and returns the first accepted point; after
        /// 20 failures it returns the last point tried with GotValidSpot false.
        /// </summary>
        private Point GetRandomValidSpot()
        {
            int tries = 20;
            // GotValidSpot keeps the result of the most recent search only. GenerateNewPosition
            // copies it into each preview's Valid flag, which PaintPlaceable reads.
            GotValidSpot = false;
            Point placeAt = Point.Zero;
            for (; tries > 0; --tries)
            {
                // Random.Next excludes its upper bound, so X falls in [brushRect.X, Right − 1]
                // before the sprite width is subtracted; a zero radius gives Next(x, x), which
                // returns x.
                placeAt.X = BaseGame.randgenerator.Next(brushRect.X, brushRect.Right) - BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx].sourcerect.Width;//subtract sprite width so it spawnes there
                placeAt.Y = BaseGame.randgenerator.Next(brushRect.Y, brushRect.Bottom) - BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx].sourcerect.Height;
                // With overlap avoidance off, the first try is always accepted.
                if (IsValidSpot(placeAt) || !brushSettingsPanel.avoidOverlapCheckbox.Checked)
                {
                    GotValidSpot = true;
                    break;
                }
            }
            return placeAt;
        }

        /// <summary>
        /// Tests a rectangle the size of the doubled sprite at the given point against every map
        /// object.
        /// </summary>
        private bool IsValidSpot(Point input)
        {
            bool retval = true;
            Rectangle rect = new Rectangle();
            rect.Location = input;
            rect.Size = new Point(BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx].sourcerect.Height * 2);
            foreach (TopDownEditor.PrefabObject go in GameStateGameModeEditor.currentMap.PrefabObjects)
            {
                if (go.LocationRect.Intersects(rect))
                {
                    // Any overlapping object rejects the spot unless same-objects-only is on; then
                    // only a placeable with the selected sprite rejects it.
                    if (!brushSettingsPanel.avoidSameObjectsOnlyCheckbox.Checked)
                        return false;

                    TopDownEditor.PlaceableObject pobj = TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[go.PrefabID].fabbedObject as TopDownEditor.PlaceableObject;
                    if (pobj != null)
                    {
                        if (pobj.SpriteIdx == brushSettingsPanel.CurrentSpriteIdx)
                            return false;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Draws the pink brush outline, then half-transparent previews in ADD mode, then
        /// mode-specific highlights on map placeables.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            game.DrawRectOutline(Color.Pink, brushRect, 1f);
            if (brushMode == BrushMode.ADD) // draw preview
            {
                foreach (PreviewObject p in previewrects)
                {
                    Color col = Color.White * 0.5f;
                    game.DrawSprite(BaseGame.allSprites.sprites[brushSettingsPanel.CurrentSpriteIdx], p.position, col, brushSettingsPanel.horiFlipCheckbox.Checked);
                }
            }

            foreach (TopDownEditor.PrefabObject go in GameStateGameModeEditor.currentMap.PrefabObjects)
            {
                if (!TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing.ContainsKey(go.PrefabID))
                    return;

                TopDownEditor.PlaceableObject pobj = TopDownEditor.GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[go.PrefabID].fabbedObject as TopDownEditor.PlaceableObject;
                if (pobj != null)
                {
                    if (pobj.SpriteIdx == brushSettingsPanel.CurrentSpriteIdx)
                    {                        
                        // In ADD mode, holding Alt draws the closeness radius around each object
                        // that uses the selected sprite.
                        if (brushMode == BrushMode.ADD) // display avoidance radius
                        {
                            if (BaseGame.IsAltDown()) // if we are in eyedropper mode
                            {
                                game.DrawCircle(go.LocationRect.Center.ToVector2(), brushSettingsPanel.closenessRadiusVar.Value, Color.Pink, 2, 24);
                            }
                        }
                        else if (brushMode == BrushMode.REMOVE_CURRENT)
                        {
                            // REMOVE_CURRENT outlines every object with the selected sprite and
                            // fills the ones under the brush, the same set PaintPlaceable would
                            // erase.
                            game.DrawRectOutline(Color.Red, go.LocationRect, 1f);
                            // do removing
                            if (go.LocationRect.Intersects(brushRect))
                            {
                                game.DrawColoredRectangle(go.LocationRect, Color.Red * 0.4f);
                            }
                        }
                    }
                    if (BaseGame.IsAltDown()) // if we are in eyedropper mode
                    {
                        // Uses the same brush-centre test as the eyedropper pick in Update, so the
                        // filled object is the one a click would sample.
                        if (go.LocationRect.Contains(brushRect.Center))
                            game.DrawColoredRectangle(go.LocationRect, Color.Red * 0.4f);
                    }
                    // REMOVE_ANY outlines every placeable and fills those intersecting the brush,
                    // matching PaintPlaceable's selection.
                    if (brushMode == BrushMode.REMOVE_ANY) // display any placeable game objects that will be affected
                    {
                        game.DrawRectOutline(Color.Red, go.LocationRect, 1f);
                    }
                    if (go.LocationRect.Intersects(brushRect) && brushMode == BrushMode.REMOVE_ANY) // display any placeable game objects that will be affected
                    {
                        game.DrawColoredRectangle(go.LocationRect, Color.Red * 0.4f);
                    }
                }
            }
        }

        internal void ChangedResolution()
        {
            brushSettingsPanel.ChangedResolution();
        }

        internal void DrawOverlay(BaseGame game)
        {
            // The cursor circle is centred on the mouse's screen position rather than the
            // map-relative one used for brushRect, and it is white in ADD mode and red in both
            // remove modes.
            game.DrawCircle(BaseGame.mouseInput.MousePosition.Center.ToVector2(), brushSettingsPanel.brushRadiusVar.Value, brushMode == BrushMode.ADD ? Color.White : Color.Red, 2, 24); // use mouse position center for awesome precision
            if (DisplayGameObjectBrushPanel)
            {
                brushSettingsPanel.DrawOverlay(game);
            }
        }

        internal bool IsUsingMouse()
        {
            // Narrower than MouseInUse: it is true only while the panel is shown and the sprite
            // picker itself has the mouse.
            return DisplayGameObjectBrushPanel && brushSettingsPanel.spritePicker.MouseInUse;
        }
    }
}
