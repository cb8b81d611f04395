/*
 * Editor mode that checks whether each filtered AI sim has the map markers it needs and creates
 * missing ones. DrawOverlay lists the sims, coloured by HasRequirements, and lets the user select
 * one. It then recomputes marker assignment in list order, so exclusive markers taken by earlier
 * sims are withheld from later ones, and it shows the selected sim's markers. Draw connects the
 * selected sim's start position to the markers found in the latest overlay pass. The quote key
 * moves the selected marker to the mouse.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    class AIRequirementMode : EditorMode
    {
        private ScriptSimBase selected;
        private EditorGameObjectState gameobjectState;

        private PrefabObject selectedMarker;
        /// <summary>
        /// Written by DrawOverlay whenever a sim is selected and read by Draw, and it stays null
        /// until then. A null value means no marker of that type was found.
        /// </summary>
        private Dictionary<MarkerType, PrefabObject> markersForSelected=null;

        public AIRequirementMode(ScriptSimBase sim, EditorGameObjectState inGameobjectState)
        {
            selected = sim;
            gameobjectState = inGameobjectState;
            DrawInWorld = true;
        }

        public override void Update()
        {
            BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
                Finished = true;

            // The shift is the mouse position minus the marker location. For a marker at (100,100)
            // and the mouse at (130,90), it moves by (30,-10). The prefabs are then re-sorted and
            // the onscreen set refreshed so the move shows.
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemQuotes) && selectedMarker!=null)
            {
                selectedMarker.AdjustLocation(BaseGame.MouseRelativePosition.Location- selectedMarker.Location);
                GameStateGameModeEditor.currentMap.SortPrefabObjects();
                GameStateGameModeEditor.GetOnscreenPrefabs();
            }
        }

        internal override void Draw(BaseGame game)
        {
            // Lines are drawn only to markers that were found. Missing ones have no location.
            if (selected != null && markersForSelected != null)
                foreach (KeyValuePair<MarkerType,PrefabObject> item in markersForSelected)
                    if (item.Value != null)
                        game.DrawLine(Color.White, selected.StartPosition.ToVector2(), item.Value.LocationRect.Center.ToVector2(), 2);

            if (selectedMarker != null)
                game.DrawRectOutline(Color.Gold, selectedMarker.LocationRect);
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawStyledString("AI Requirement Mode", new Vector2(10, 10), TextStyleEnum.HEADING3);

            Rectangle rect = new Rectangle(40, 40, 300, 30);
            bool needsMissingButtonToShow = false;
            // Each sim gets a 30px row: green if its requirements are met, red if not, and gold
            // when selected. Clicking a row selects the sim and moves the view to its start
            // position.
            foreach (ScriptSimBase sim in GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims)
            {
                game.DrawColoredRectangle(rect, sim.HasRequirements ? Color.Green : Color.Red);
                
                if (selected == sim)
                    game.DrawColoredRectangle(rect, Color.Gold);

                // The "Add missing" button appears if any listed sim lacks requirements.
                if (!sim.HasRequirements)
                    needsMissingButtonToShow = true;

                game.DrawStyledString(sim.Name, rect.Location.ToVector2() + new Vector2(5), TextStyleEnum.HEADING3);

                if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.White, rect);
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        selected = sim;
                        GameStateGameModeEditor.GoToLevelCoords(selected.StartPosition);
                    }
                }

                rect.Y += 30;
            }


            // Draw requirements of selected dude
            if (selected!=null)
            {
                // This is the pool of candidate marker prefabs. The loop below removes entries
                // from it as exclusive markers are claimed.
                Dictionary<PrefabObject, ScriptableGameObject> potentialRequirements = GameStateGameModeEditor.currentMap.GetPotentialRequirementsAndPrefabs();

                // First go through all sims, in case some of the markers are exclusive and 
                //  other sims need them we will have requirement markers that fail
                foreach (ScriptSimBase sim in GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims)
                {
                    // Markers are matched against the pool as it stands after earlier sims. A null
                    // value means no candidate was left.
                    Dictionary<MarkerType, PrefabObject> MarkersForSim = sim.GetRequiredMarkers(potentialRequirements);
                    if (sim == selected)
                    {
                        // The loop stops at the selected sim, so sims after it in the list cannot
                        // change its result.
                        markersForSelected = MarkersForSim;
                        // Draw all markers
                        Rectangle markerRect = new Rectangle(350, 40, 300, 30);
                        foreach (KeyValuePair<MarkerType, PrefabObject> marker in MarkersForSim)
                        {
                            // A red background marks a marker type with no match.
                            if (marker.Value == null)
                                game.DrawColoredRectangle(markerRect, Color.Red);

                            game.DrawStyledString(marker.Key.ToString(), new Vector2(markerRect.X + 5, markerRect.Y + 5), TextStyleEnum.HEADING3);
                            if (marker.Value != null)
                                game.DrawStyledString(marker.Value.Location.ToString(), new Vector2(markerRect.X + 200, markerRect.Y + 5), TextStyleEnum.HEADING3);

                            if (markerRect.Intersects(BaseGame.mouseInput.MousePosition))
                            {
                                game.DrawRectOutline(Color.White, markerRect);
                                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                                {
                                    // Clicking a found marker selects it and moves the view to it.
                                    // Clicking a missing one creates it at the sim's start
                                    // position, rechecks all sims' requirements, and selects the
                                    // new prefab.
                                    if (marker.Value != null)
                                    {
                                        selectedMarker = marker.Value;
                                        GameStateGameModeEditor.GoToLevelCoords(marker.Value.Location);
                                    }
                                    else
                                    {
                                        CreateMissingMarkerForSim(sim, marker.Key, out ScriptableGameObject gameobj, out PrefabObject obj);

                                        GameStateGameModeEditor.editingPanel.AIPanel.CheckSimRequirements();

                                        selectedMarker = obj;
                                    }
                                }
                            }
                            markerRect.Y += 30;
                        }
                        break;
                    }
                    // Remove used markers if we have no markers left (so we get a clean result)
                    else
                    {
                        foreach (KeyValuePair<MarkerType, PrefabObject> marker in MarkersForSim)
                        {
                            // Only exclusive types leave the pool. Shared markers stay available
                            // to later sims.
                            if (marker.Value != null && ScriptSim_NPC.RequiresExclusiveMarkerOfType(marker.Key))
                                potentialRequirements.Remove(marker.Value);
                        }
                    }
                }
            }

            // Add a button to "fix" any Sim with missing requirements
            if (needsMissingButtonToShow && 
                game.DrawStringInBox("Add missing", new Vector2(BaseGame.GameWindowWidth / 2, 10), Color.White, Color.Black, 4) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                // Requirements are rechecked afterwards so the red and green row colours update.
                AddMissingSimRequirements();
                GameStateGameModeEditor.editingPanel.AIPanel.CheckSimRequirements();
            }
        }

        /// <summary>
        /// Walks every filtered sim in list order with one shared pool. A newly created marker of a
        /// non-exclusive type goes into the pool so later sims can be matched to it. A new
        /// exclusive marker is not pooled, so each sim that lacks one gets its own.
        /// </summary>
        private void AddMissingSimRequirements()
        {
            Dictionary<PrefabObject, ScriptableGameObject> potentialRequirements = GameStateGameModeEditor.currentMap.GetPotentialRequirementsAndPrefabs();

            // First go through all sims, in case some of the markers are exclusive and 
            //  other sims need them we will have requirement markers that fail
            foreach (ScriptSimBase sim in GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims)
            {
                Dictionary<MarkerType, PrefabObject> MarkersForSim = sim.GetRequiredMarkers(potentialRequirements);
                foreach (KeyValuePair<MarkerType, PrefabObject> marker in MarkersForSim)
                {
                    if (marker.Value == null)
                    {
                        CreateMissingMarkerForSim(sim, marker.Key, out ScriptableGameObject gameobj, out PrefabObject obj);
                        if (!ScriptSim_NPC.RequiresExclusiveMarkerOfType(marker.Key))
                            potentialRequirements.Add(obj, gameobj);
                    }
                    // Remove used markers if we have no markers left (so we get a clean result)
                    else if (ScriptSim_NPC.RequiresExclusiveMarkerOfType(marker.Key))
                        potentialRequirements.Remove(marker.Value);
                }
            }
        }

        /// <summary>
        /// Toilet and sleeping types become interactable objects built from the prefab manager's
        /// toilet or bed. Any other type becomes a level marker named "M_Test_" plus the prefab
        /// count plus one, so 12 prefabs give M_Test_13. Every new object is placed as a
        /// GAME_OBJECT_SIZE square at the sim's start position.
        /// </summary>
        private void CreateMissingMarkerForSim(ScriptSimBase sim, MarkerType markerType, out ScriptableGameObject gameobj, out PrefabObject obj)
        {
            Rectangle size = new Rectangle(sim.StartPosition, new Point(EditorGameObjectState.GAME_OBJECT_SIZE));
            gameobj = null;
            if (markerType == MarkerType.TOILET)
                gameobj = new InteractableObject(GameStateGameModeEditor.EditorPrefabManager.GetToilet(), size.Location);
            else if (markerType == MarkerType.SLEEPING)
                gameobj = new InteractableObject(GameStateGameModeEditor.EditorPrefabManager.GetBed(), size.Location);
            else
            {
                ScriptObject_LevelMarker marker = new ScriptObject_LevelMarker();
                marker.Name = "M_Test_" + (GameStateGameModeEditor.currentMap.PrefabObjects.Count + 1);
                marker.typeOfMarker = markerType;
                marker.Location = size;
                gameobj = marker;
            }
            obj = gameobjectState.AddAndGetNewGameObject(gameobj, size, false, true);
            obj.HomeID = sim.AssociatedHome;// pass through association for center sim to new prefabs
        }
    }
}
