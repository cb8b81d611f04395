/*
 * Holds the editor's tools, view toggles and panel wiring. It counts tile usage across all maps
 * and finds placeholder images that no map uses. It converts placeholder tiles on the current map,
 * with undo. Most panel entry points call Setup on a panel and make it
 * CurrentSpecialEditorModeOverride. SetupEditingPanel subscribes the button and navigation
 * handlers. Many static members read shared state such as editingPanel, currentMap and
 * currentOverview. SetupEditingPanel must run before anything that touches editingPanel, and code
 * that runs after OnOverviewReturn has to allow for currentMap being null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    internal partial class GameStateGameModeEditor : GameStateBase, IDrawMap
    {
        /// <summary>
        /// Fills TileAnalysis as tileID -&gt; (map UniqueID -&gt; count). For example, if tile 5
        /// appears three times in map 10 and twice in map 12, the result is TileAnalysis[5] = {10:
        /// 3, 12: 2}. It then lists placeholder images that no map uses and opens the analysis
        /// view.
        /// </summary>
        private void GenerateTileUsageStats()
        {
            // Clearing first stops counts from an earlier run piling up on top of this one.
            TileAnalysis.Clear();
            int totalTilesFound = 0;
            foreach (var map in currentOverview.allMaps)
            {
                if (map.AssociatedMap == null)
                {
                    // Maps not yet in memory are loaded with their stored size and hidden flag.
                    // The loaded map stays attached to the entry, so later runs reuse it instead
                    // of loading again.
                    map.AssociatedMap = TopDownMap.LoadMap(map.LevelName, map.MapWidth, map.MapHeight, map.HiddenMap, true);
                }
                else
                {
                    Command.Print("Map loaded?");
                }

                foreach (GridPosition pos in map.AssociatedMap.GetAllTileIDs())
                {
                    // The nested dictionaries are created on first sight, so only tile IDs and
                    // maps that actually occur get entries.
                    if (!TileAnalysis.ContainsKey(pos.tileID))
                    {
                        TileAnalysis.Add(pos.tileID, new Dictionary<int, int>());
                    }

                    if (!TileAnalysis[pos.tileID].ContainsKey(map.UniqueID))
                    {
                        TileAnalysis[pos.tileID].Add(map.UniqueID, 0);
                    }

                    TileAnalysis[pos.tileID][map.UniqueID]++;
                    totalTilesFound++;
                }
            }

            // Interior prefabs are checked against the placeholder mapping and the counts just
            // built, so this has to run after the tile loop.
            foreach (Prefab prefab in EditorPrefabManager.AllPrefabs)
            {
                if (prefab.fabbedObject is ScriptObject_Interior)
                {
                    ScriptObject_Interior interior = prefab.fabbedObject as ScriptObject_Interior;
                    if (interior.CheckForPlaceholderOrDead(editorTileState.placeholderTileList.PlaceholderToCurrentTiles, TileAnalysis))
                    {
                        Console.WriteLine("Placeholder in interior found");
                    }
                }
            }

            // An image index enters this set when its first sprite is a placeholder. It leaves
            // again as soon as any sprite drawn from that image is used as a tile. Example:
            // sprites 7 and 8 share placeholder image 3, and only 8 appears in TileAnalysis. Image
            // 3 is added at i=7 and removed at i=8.
            UnusedPlaceholderTileImages = new HashSet<int>();
            HashSet<int> allFoundTileImages = new HashSet<int>();
            HashSet<int> foundPlaceholders = new HashSet<int>();
            for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; i++)
            {
                if (!allFoundTileImages.Contains(BaseGame.allSprites.expandedSprites[i].OverallImageIndex))
                {
                    if (BaseGame.allSprites.expandedSprites[i].IsPlaceholder())
                    {
                        if (!foundPlaceholders.Contains(BaseGame.allSprites.expandedSprites[i].OverallImageIndex))
                        {
                            foundPlaceholders.Add(BaseGame.allSprites.expandedSprites[i].OverallImageIndex);
                            UnusedPlaceholderTileImages.Add(BaseGame.allSprites.expandedSprites[i].OverallImageIndex);
                        }

                        // The sprite index i is looked up as a tile ID, so tile IDs are treated
                        // here as indices into expandedSprites.
                        if (TileAnalysis.ContainsKey(i))
                        {
                            UnusedPlaceholderTileImages.Remove(BaseGame.allSprites.expandedSprites[i].OverallImageIndex);
                        }
                    }

                    allFoundTileImages.Add(BaseGame.allSprites.expandedSprites[i].OverallImageIndex);
                }
                else
                {
                    // Later sprites that share an already-seen image can only remove it from the
                    // set. Whether that image counts as a placeholder was settled by its first
                    // sprite.
                    if (foundPlaceholders.Contains(BaseGame.allSprites.expandedSprites[i].OverallImageIndex))
                    {
                        if (TileAnalysis.ContainsKey(i))
                        {
                            UnusedPlaceholderTileImages.Remove(BaseGame.allSprites.expandedSprites[i].OverallImageIndex);
                        }
                    }
                }

            }

            // Logs the file name of each unused placeholder image, then shows the total in a
            // banner.
            foreach (var idx in UnusedPlaceholderTileImages)
            {
                Console.WriteLine("Placeholder image not used for map tiles " + BaseGame.GetTexture(idx).FileName);
            }
            BaseGame.AddBanner($"{UnusedPlaceholderTileImages.Count} unused images found");
            CurrentSpecialEditorModeOverride = new TileAnalysisView();
        }

        /// <summary>
        /// Replaces mapped placeholder tiles on every layer of the current map. A mapping value of
        /// 0 or more becomes the new tile ID, and BLANK_VALUE clears the tile to -1. Any other
        /// negative value leaves the tile as it is. Example: with {40: 12, 41: BLANK_VALUE}, tile
        /// 40 becomes 12 and tile 41 becomes -1.
        /// </summary>
        void PlaceholderToConvertConfirm()
        {
            // Every layer grid is snapshotted before any change and pushed as one combo, so a
            // single undo reverts the whole conversion.
            List<UndoOperationBase> undos = new List<UndoOperationBase>();
            for (int i = 0; i < currentMap.LayerCount; i++)
            {
                undos.Add(CreateUndoGrid(i, true));
            }
            // The list is empty only when the map has no layers, and then nothing is pushed.
            if (undos.Count > 0)
            {
                UndoOperationCombo combo = new UndoOperationCombo(undos);
                undoManager.PushToStack(combo);
            }

            for (int y = 0; y < currentMap.MapHeight; y++)
            {
                for (int x = 0; x < currentMap.MapWidth; x++)
                {
                    for (int layer = 0; layer < currentMap.LayerCount; layer++)
                    {
                        // The grid is indexed [y, x, layer].
                        int tileIDToCheck = currentMap.grid[y, x, layer].tileID;
                        if (editorTileState.placeholderTileList.PlaceholderToCurrentTiles.ContainsKey(tileIDToCheck))
                        {
                            if (editorTileState.placeholderTileList.PlaceholderToCurrentTiles[tileIDToCheck] >= 0)
                            {
                                currentMap.grid[y, x, layer].tileID = editorTileState.placeholderTileList.PlaceholderToCurrentTiles[tileIDToCheck];
                            }
                            else if (editorTileState.placeholderTileList.PlaceholderToCurrentTiles[tileIDToCheck] == PlaceholderTileEditor.BLANK_VALUE)
                            {
                                currentMap.grid[y, x, layer].tileID = -1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same checks as PlaceholderToConvertConfirm but only counts. It prints how many
        /// tiles would change and leaves the map untouched.
        /// </summary>
        void PlaceholderToConvertCheck()
        {
            int tilesCanChange = 0;
            foreach (GridPosition pos in currentMap.GetAllTileIDs())
            {
                if (editorTileState.placeholderTileList.PlaceholderToCurrentTiles.ContainsKey(pos.tileID))
                {
                    if (editorTileState.placeholderTileList.PlaceholderToCurrentTiles[pos.tileID] >= 0 ||
                        editorTileState.placeholderTileList.PlaceholderToCurrentTiles[pos.tileID] == PlaceholderTileEditor.BLANK_VALUE)
                    {
                        tilesCanChange++;
                    }
                }
            }
            Command.Print("Can convert " + tilesCanChange + " tiles");
        }

        void EnterPlaceholderTileList()
        {
            CurrentSpecialEditorModeOverride = new PlaceholderTileEditor(editorTileState.placeholderTileList);
        }

        internal static void EnterGroupingEditMode(GroupingPrefabObject groupingPrefabObject)
        {
            CurrentSpecialEditorModeOverride = new GroupingEditor(groupingPrefabObject);
        }

        void ToggleMine()
        {
            ShowMine = !ShowMine;
        }

        void ToggleAnimatedTilesEditor()
        {
            CurrentSpecialEditorModeOverride = new AnimatedTilesEditor();
        }

        /// <summary>
        /// Goes through the overview's maps in list order. For each one it calls SelectMap, then
        /// LoadMap, then SaveMap on currentMap.
        /// </summary>
        void SaveAllLevels()
        {
            for (int i = 0; i < currentOverview.allMaps.Count; i++)
            {
                currentOverview.SelectMap(currentOverview.allMaps[i].UniqueID, false);
                LoadMap();
                currentMap.SaveMap();
            }
        }

        void ToggleDifferentLayerVisibility()
        {
            ShowDifferentLayeredGameObjects = !ShowDifferentLayeredGameObjects;
        }

        void ToggleWater()
        {
            ShowWater = !ShowWater;
        }

        void ToggleOtherPrefabsSameType()
        {
            HighlightOtherInstancesOfSelectedPrefab = !HighlightOtherInstancesOfSelectedPrefab;
        }

        /// <summary>
        /// Sets every PlaceableObject prefab's size to twice its sprite's source rectangle,
        /// replacing any size set by hand. Example: a 16x24 sprite gives a 32x48 location.
        /// </summary>
        void KeepPlaceablePrefabSizesMatched()
        {
            foreach (Prefab prefab in EditorPrefabManager.AllPrefabs)
            {
                if (prefab.fabbedObject is PlaceableObject)
                {
                    PlaceableObject po = prefab.fabbedObject as PlaceableObject;
                    po.Location.Width = BaseGame.allSprites.sprites[po.SpriteIdx].sourcerect.Width * 2;
                    po.Location.Height = BaseGame.allSprites.sprites[po.SpriteIdx].sourcerect.Height * 2;
                }
            }
        }

        /// <summary>
        /// Leaving the test zone moves the camera back to OldCameraPos and cleans up the zone's
        /// keys. Entering it fits the camera area to the game window and sets the zone up.
        /// </summary>
        public static void ToggleTestZone()
        {
            InTestZone = !InTestZone;
            if (!InTestZone)
            {
                BaseGame.camera.SetNewMidPoint((int)OldCameraPos.X, (int)OldCameraPos.Y);
                theTestZone.CleanupKeys();
            }
            else
            {
                BaseGame.camera.SetCameraPositionArea(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight, true);
                theTestZone.Setup();
            }
        }

        /// <summary>
        /// Builds a placeable prefab for each suitable sprite that has none yet. A sprite qualifies
        /// when its texture path contains "Gameobjects" or "Upcoming" (case-sensitive), it has
        /// exactly one animation frame and it has at least one tag.
        /// </summary>
        void CreateAllMissingPlaceablesBasedOnHandCreatedSprites()
        {
            List<int> foundSprites = new List<int>();
            for (int i = 0; i < BaseGame.allSprites.sprites.Count; i++)
            {
                if (BaseGame.GetTexture(BaseGame.allSprites.sprites[i].OverallImageIndex).FilePath.Contains("Gameobjects") 
                    || BaseGame.GetTexture(BaseGame.allSprites.sprites[i].OverallImageIndex).FilePath.Contains("Upcoming")
                    )
                {
                    if(BaseGame.allSprites.GetAnimatedFrameCount(i) == 1 && BaseGame.allSprites.sprites[i].Tags.Count > 0)
                    {
                        foundSprites.Add(i);
                    }
                }
            }

            // Removes sprites that an existing PlaceableObject prefab already uses. Each index was
            // added once, so a single Remove drops it.
            foreach (Prefab prefab in EditorPrefabManager.AllPrefabs)
            {
                if (prefab.fabbedObject is PlaceableObject)
                {
                    PlaceableObject po = prefab.fabbedObject as PlaceableObject;
                    foundSprites.Remove(po.SpriteIdx);
                }
            }

            for (int i = 0; i < foundSprites.Count; i++)
            {
                PlaceableObject newObject = new PlaceableObject();
                newObject.SpriteIdx = foundSprites[i];
                // New placeables use the same doubled size as KeepPlaceablePrefabSizesMatched.
                newObject.Location.Width = BaseGame.allSprites.sprites[newObject.SpriteIdx].sourcerect.Width * 2;
                newObject.Location.Height = BaseGame.allSprites.sprites[newObject.SpriteIdx].sourcerect.Height * 2;
                EditorPrefabManager.CreateOrGetPrefabID(newObject);
            }
        }
        /// <summary>
        /// Returns true once SetupTempEditValues has assigned inGameEditorMode.
        /// </summary>
        internal static bool IsGameEditorActive()
        {
            return inGameEditorMode != null;
        }

        /// <summary>
        /// These Edit methods share one pattern: configure the panel for the object, then make it
        /// the active override panel.
        /// </summary>
        internal static void EditPrefabAudio(ScriptableGameObject prefabGameObject)
        {
            editPrefabAudioPanel.Setup(prefabGameObject);
            CurrentSpecialEditorModeOverride = editPrefabAudioPanel;
        }

        /// <summary>
        /// Collision editing runs through the EditPrefabCollisionMode flag instead of the override
        /// panel. EditTreeShake reuses the same panel, passing true instead of false.
        /// </summary>
        internal static void EditPrefabCollision(ScriptableGameObject prefabGameObject)
        {
            EditPrefabCollisionMode = true;
            editPrefabCollisionPanel.Setup(prefabGameObject, false);
        }

        internal static void EditPrefabShadow(ScriptableGameObject prefabGameObject)
        {
            editPrefabShadowPanel.Setup(prefabGameObject);
            CurrentSpecialEditorModeOverride = editPrefabShadowPanel;
        }

        internal static void EditPrefabLight(ScriptableGameObject interact)
        {
            editPrefabLightPanel.Setup(interact);
            CurrentSpecialEditorModeOverride = editPrefabLightPanel;
        }

        internal static void EditPrefabDrip(ScriptableGameObject interact)
        {
            editPrefabDripPanel.Setup(interact);
            CurrentSpecialEditorModeOverride = editPrefabDripPanel;
        }

        internal static void EditPrefabWater(ScriptableGameObject interact)
        {
            editPrefabWaterPanel.Setup(interact);
            CurrentSpecialEditorModeOverride = editPrefabWaterPanel;
        }

        internal static void EditShopSpecialise(ScriptableGameObject interact)
        {
            editShopSpecialisePanel.Setup(interact);
            CurrentSpecialEditorModeOverride = editShopSpecialisePanel;
        }

        internal static void EditTreeShake(ScriptableGameObject prefabGameObject)
        {
            EditPrefabCollisionMode = true;
            editPrefabCollisionPanel.Setup(prefabGameObject, true);
        }

        internal static void EditStall(ScriptableGameObject prefabGameObject)
        {
            editPrefabStallPanel.Setup(prefabGameObject);
            CurrentSpecialEditorModeOverride = editPrefabStallPanel;
        }

        internal static void EditGate(ScriptableGameObject prefabGameObject)
        {
            editPrefabGatePanel.Setup(prefabGameObject);
            CurrentSpecialEditorModeOverride = editPrefabGatePanel;
        }


        void TogglePlaceholderVisibility()
        {
            HighlightPlaceholder = !HighlightPlaceholder;
        }

        void ToggleScaledVisibility()
        {
            ShowScaledGameObjects = !ShowScaledGameObjects;
        }

        /// <summary>
        /// Passes the resolution change to each panel. The first five are null-checked because they
        /// may not exist yet. theTestZone and currentOverview are called directly, so they must
        /// already be set.
        /// </summary>
        void ChangedResolution()
        {
            editingPanel?.ChangedResolution();
            previewGame?.ChangedResolution();
            gameObjectBrushSystem?.ChangedResolution();
            prefabPickerPanel?.ChangedResolution();

            CurrentSpecialEditorModeOverride?.ChangedResolution();

            theTestZone.ChangedResolution();
            currentOverview.ChangedResolution();
        }

        internal static void ChangeToPrefabMode(PrefabObject selectedPrefab)
        {
            PrefabPickerMode = true;
            prefabPickerPanel.Setup(selectedPrefab);
        }

        /// <summary>
        /// Copies the toggled flag to Game1.Enable3D. Turning 3D on initialises the 3D camera, and
        /// turning it off clears the debug counters.
        /// </summary>
        void Toggle3D()
        {
            try3D = !try3D;

            Game1.Enable3D = try3D;
            if (try3D)
            {
                BaseGame.camera3d.InitVariables();
            }
            else
            {
                BaseGame.debugmanager.ClearCounters();
            }
        }

        /// <summary>
        /// Each instance's shared prefab template is looked up through PrefabID, so the change
        /// affects every instance of that prefab. Interactables get a trigger area at the local
        /// origin covering their whole location, so a 64x32 object gets (0,0,64,32). Level exits
        /// get their start point reset to zero.
        /// </summary>
        void MatchTriggerToLocation()
        {
            foreach (var iPrefab in currentMap.PrefabObjects)
            {
                InteractableObject intr = EditorPrefabManager.PrefabsForDrawing[iPrefab.PrefabID].fabbedObject as InteractableObject;
                if (intr != null)
                {
                    intr.triggerArea.X = 0;
                    intr.triggerArea.Y = 0;
                    intr.triggerArea.Width = intr.Location.Width;
                    intr.triggerArea.Height = intr.Location.Height;
                }
                ScriptObject_LevelExit exit = EditorPrefabManager.PrefabsForDrawing[iPrefab.PrefabID].fabbedObject as ScriptObject_LevelExit;
                if (exit != null)
                {
                    exit.StartPoint = Point.Zero;
                }
            }
        }

        /// <summary>
        /// Creates the editing panel and subscribes its handlers. Toggle buttons start grey when
        /// their feature is hidden or off and white otherwise, to match the current flags.
        /// </summary>
        void SetupEditingPanel()
        {
            editingPanel = new EditorPanel(editorgameObjectState);
            editingPanel.generalPanel.resetZoomButton.Clicked += ResetZoomButton_Clicked;
            editingPanel.generalPanel.toggleGridButton.Clicked += ToggleGridButton_Clicked;
            editingPanel.generalPanel.saveButton.Clicked += SaveButton_Clicked;
            editingPanel.generalPanel.returnToOverviewButton.Clicked += ReturnToOverviewButton_Clicked;
            editingPanel.generalPanel.sequenceButton.Clicked += SequenceButton_Clicked;
            editingPanel.generalPanel.settingsButton.Clicked += SettingsButton_Clicked;
            editingPanel.generalPanel.toggleNotesButton.Clicked += ToggleNotesButton_Clicked;
            editingPanel.generalPanel.toggleNotesButton.SetColor(HideNotes ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
            editingPanel.generalPanel.toggleGameObjectsButton.Clicked += ToggleGameObjectsButton_Clicked;
            editingPanel.generalPanel.toggleGameObjectsButton.SetColor(HideGameObjects ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
            editingPanel.generalPanel.toggleCollisionButton.Clicked += ToggleCollisionButton_Clicked;
            editingPanel.generalPanel.toggleCollisionButton.SetColor(!ShowCollision ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
            editingPanel.generalPanel.toggleGridButton.SetColor(!ShowGridLines ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
            editingPanel.generalPanel.collisionChoice.Clicked += ChangedCollision_Clicked;
            editingPanel.gameObjectBrowserPanel.GoTo += GameObjectBrowserPanel_GoTo;
            editingPanel.projectTrackingPanel.GoTo += ProjectTrackingPanel_GoTo;
            editingPanel.selectedObjectPanel.GoToLevel += SelectedObject_GoToLevel;
            editingPanel.selectedObjectPanel.SelectedGameObject += SelectedObject_SelectedGameObject;
            editingPanel.tileSelectorPanel.SetSelectedTile(0);
            editingPanel.AIPanel.GoTo += AIPanel_GoTo;
            editingPanel.SelectedAIPanel.SetAILocationButton.Clicked += editorAIState.SetAILocationButton_Clicked;
            // A brush is preselected only when tile rectangles exist.
            if (BaseGame.allSprites.tileRects.Count > 0)
            {
                editingPanel.brushPanel.selectedBrushIdx = 0;
            }
        }

        private void ChangedCollision_Clicked(object sender)
        {
            // Changing the collision choice rebuilds navigation data from the map's collision.
            editorTileState.PopulateNavBasedOnMapCollision();
        }

        void SelectedObject_SelectedGameObject()
        {

        }

        /// <summary>
        /// Divides the sim's location by actualTileSize to get tile units before jumping there (320
        /// with a tile size of 32 gives 10). It then selects the sim in the AI panel.
        /// </summary>
        public static void AIPanel_GoTo(ScriptSimBase sim)
        {
            GoToCoords(sim.moveComp.Location.X / currentMap.actualTileSize, sim.moveComp.Location.Y / currentMap.actualTileSize);
            editingPanel.SelectedAIPanel.SetSelectedSim(sim);
        }

        /// <summary>
        /// Only a selected level exit gives a destination. When no exit is selected, or its
        /// DestinationID is -1, nothing happens.
        /// </summary>
        void SelectedObject_GoToLevel()
        {
            if (editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation != null)
            {
                int exitToGoTo = -1;
                ScriptObject_LevelExit exit = editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation as ScriptObject_LevelExit;
                if (exit != null)
                {
                    exitToGoTo = exit.DestinationID;
                }

                if (exitToGoTo != -1)
                {
                    GameStateGameModeEditor.GoToLevel(exit);
                }
            }
        }

        /// <summary>
        /// This and ClearPreventions have an effect only in GameObjects editing mode.
        /// </summary>
        internal static void PreventSelectionOfCurrent()
        {
            if (editMode == EditingMode.GameObjects)
            {
                editorgameObjectState.PreventSelectionOfCurrent();
            }
        }

        internal static void ClearPreventions()
        {
            if (editMode == EditingMode.GameObjects)
            {
                editorgameObjectState.ClearPreventions();
            }
        }

        /// <summary>
        /// Selects the destination map and places the camera for the exit before LoadMap is called.
        /// A null exit is ignored.
        /// </summary>
        public static void GoToLevel(ScriptObject_LevelExit levelExit)
        {
            if (levelExit != null)
            {
                currentOverview.SelectMap(levelExit.DestinationID, true);
                currentOverview.SetCameraPositionToDestination(levelExit);
                LoadMap();
            }
        }

        /// <summary>
        /// These toggle handlers flip a flag and recolour their button: grey means hidden or off.
        /// </summary>
        void ToggleGameObjectsButton_Clicked(object sender)
        {
            HideGameObjects = !HideGameObjects;
            editingPanel.generalPanel.toggleGameObjectsButton.SetColor(HideGameObjects ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
        }

        void ToggleCollisionButton_Clicked(object sender)
        {
            ShowCollision = !ShowCollision;
            editingPanel.generalPanel.toggleCollisionButton.SetColor(!ShowCollision ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
        }

        void ToggleGridButton_Clicked(object sender)
        {
            ShowGridLines = !ShowGridLines;
            editingPanel.generalPanel.toggleGridButton.SetColor(!ShowGridLines ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
        }

        private void ProjectTrackingPanel_GoTo(DevelopmentNote gameObj)
        {
            GoToLevelCoords(gameObj.Location.Location);
        }

        void ToggleNotesButton_Clicked(object sender)
        {
            HideNotes = !HideNotes;
            editingPanel.generalPanel.toggleNotesButton.SetColor(HideNotes ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
        }

        void ReturnToOverviewButton_Clicked(object sender)
        {
            ReturnToOverview();
        }

        void SequenceButton_Clicked(object sender)
        {
            CurrentSpecialEditorModeOverride = new Editor_AI(AIEditorMode.ScriptedEvents);
        }

        /// <summary>
        /// The settings panel is created once and reused. Its saves list is refreshed on every
        /// open.
        /// </summary>
        void SettingsButton_Clicked(object sender)
        {
            if (pieSettings == null)
            {
                pieSettings = new PlayInEditorSettings();
            }
            pieSettings.UpdateSaves();
            CurrentSpecialEditorModeOverride = pieSettings;
        }

        /// <summary>
        /// Looks up the sprite's overall texture index, registers that texture for seasonal
        /// variants and opens the season editor on it. PlaceableObject and PlaceableAnimatedObject
        /// are both accepted, and anything else gets a red banner.
        /// </summary>
        internal static void SetupPlaceableForSeason()
        {
            PlaceableObject po;
            int texIdx;
            if ((po = editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation as PlaceableObject) != null)
            {
                texIdx = BaseGame.allSprites.sprites[po.SpriteIdx].OverallImageIndex;
                SeasonSpriteManager.AddTextureForSeason(texIdx);
                EnterSeasonEditor(texIdx);
            }
            else if (editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation is PlaceableAnimatedObject)
            {
                var po2 = editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation as PlaceableAnimatedObject;
                int texIdx2 = BaseGame.allSprites.sprites[po2.SpriteIdx].OverallImageIndex;
                SeasonSpriteManager.AddTextureForSeason(texIdx2);
                EnterSeasonEditor(texIdx2);
            }
            else
            {
                BaseGame.AddBanner("No placeable selected for setup", Color.Red);
            }
        }

        /// <summary>
        /// Accepts only PlaceableObject and doesn't register the texture. It just opens the season
        /// editor for that texture.
        /// </summary>
        internal static void ViewSeasonSetupForPlaceable()
        {

            PlaceableObject po;
            if ((po = editingPanel.selectedObjectPanel.SelectedPrefabGameObjectNoLocation as PlaceableObject) != null)
            {
                int texIdx = BaseGame.allSprites.sprites[po.SpriteIdx].OverallImageIndex;
                EnterSeasonEditor(texIdx);
            }
            else
            {
                BaseGame.AddBanner("No placeable selected for setup", Color.Red);
            }
        }

        /// <summary>
        /// Changes count as saved when the undo count equals the count recorded at the last save,
        /// so undoing back to that point also counts as saved. Otherwise it shows a warning and
        /// sets confirmOverviewReturn instead of leaving.
        /// </summary>
        void ReturnToOverview()
        {
            if (undoManager.UndoCount == UndoCountAtSave)
            {
                OnOverviewReturn();
            }
            else
            {
                BaseGame.AddBanner("Unsaved changes found", Color.Red);
                confirmOverviewReturn = true;
            }
        }

        /// <summary>
        /// Restores the cursor and zoom, passes the current map's name to the overview, then clears
        /// currentMap. Later code must allow for currentMap being null.
        /// </summary>
        void OnOverviewReturn()
        {
            BaseGame.ShowMouseCursor = true;
            BaseGame.mouseInput.ResetMouseCursorState();
            ResetZoomButton_Clicked(null);
            currentOverview.PrepareForNewChoice(currentMap.MapName);
            currentMap = null;
        }

        /// <summary>
        /// Jumps to the prefab's location. It also selects the prefab, but only in GameObjects
        /// mode.
        /// </summary>
        public static void GameObjectBrowserPanel_GoTo(IPrefab gameObj)
        {
            if (gameObj != null)
            {
                GoToLevelCoords(gameObj.Location);
                if (editMode == EditingMode.GameObjects)
                {
                    editorgameObjectState.SelectPrefabObject(gameObj);
                }
            }
        }

        public static void GameObjectBrowserPanel_GoTo(ScriptObject_LevelExit exit)
        {
            if (exit != null)
            {
                // Centres on the exit's rectangle.
                GoToLevelCoords(exit.Location.Center);
                if (editMode == EditingMode.GameObjects)
                {
                    editorgameObjectState.SetSelectedExit(exit);
                }
            }
        }

        /// <summary>
        /// Returns false when no map is loaded or no prefab has the given unique ID. The cast picks
        /// the IPrefab overload.
        /// </summary>
        internal static bool GameObjectBrowserPanel_GoTo(int uniqueID)
        {
            if (currentMap != null)
            {
                PrefabObject prefab = currentMap.FindPrefab(uniqueID);
                if (prefab != null)
                {
                    GameObjectBrowserPanel_GoTo((IPrefab)prefab);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saving needs a loaded map and CanEdit() to return true. Recording UndoCountAtSave first
        /// is what lets ReturnToOverview treat the map as saved.
        /// </summary>
        void SaveButton_Clicked(object sender)
        {
            if (currentMap != null && CanEdit())
            {
                UndoCountAtSave = undoManager.UndoCount;
                undoManager.UnsavedChanges = false;
                currentMap.SaveMap();
                currentOverview.Save();
                SimManager.SaveSims();
                // Gates are closed before SavePrefabs, so prefab definitions are written with
                // their gates closed.
                SetAllGatesOpen(false);
                EditorPrefabManager.SavePrefabs();

                BaseGame.AddBanner("Map Saved!");
                editorgameObjectState.RefreshCountStats();
                assetStateMgr.SaveData();
            }
        }

        /// <summary>
        /// Only interactables that have a gate have their Open state set.
        /// </summary>
        void SetAllGatesOpen(bool openState)
        {
            foreach (var prefab in EditorPrefabManager.AllPrefabs)
            {
                InteractableObject i = prefab.fabbedObject as InteractableObject;
                if (i != null && i.gate != null)
                {
                    i.Open = openState;
                }
            }
        }

        void ResetZoomButton_Clicked(object sender)
        {
            BaseGame.camera.Zoom = 1f;
        }

        /// <summary>
        /// Assigning this editor makes IsGameEditorActive return true.
        /// </summary>
        internal static void SetupTempEditValues(object dataToEdit)
        {
            inGameEditorMode = new GenericDataEditor(dataToEdit);
        }


        /// <summary>
        /// Debug updates and inactive updates reach the preview game only while the player's
        /// movement is being previewed.
        /// </summary>
        public override void UpdateDebug(GameTime gameTime)
        {
            if (PreviewingPlayerMovement)
            {
                previewGame.UpdateDebug(gameTime);
            }
        }

        public override void UpdateWhileInactive(GameTime gameTime)
        {
            if (PreviewingPlayerMovement)
            {
                previewGame.UpdateWhileInactive(gameTime);
            }
        }

        /// <summary>
        /// Forwarded every time, so previewGame must already exist.
        /// </summary>
        public override void UpdateEvenDuringHitStop(GameTime gameTime, BaseGame game)
        {
            previewGame.UpdateEvenDuringHitStop(gameTime, game);
        }
    }
}
