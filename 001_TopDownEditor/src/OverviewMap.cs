/*
 * Holds the editor's record of one level on the world overview: its name, size, release, region,
 * music, insects, exits to other levels and sim homes. Most of this is saved to XML, while the
 * [XmlIgnore] fields hold state for the current session only. Draw renders the level as a labelled
 * box whose fill and outline colours show whether its map files, boundary drawing and audio exist.
 * It lays the exit squares out five to a row beneath the box, and FindExitAtMousePosition and
 * GetLinkPosition recompute the same grid, so the three must stay in step.
 * GetOrCreateFreeLevelLink, ClearLink and GetInLevelLinkPosition wire exits between levels by
 * destination ID and marker name. LoadMap attaches the TopDownMap lazily, and whether it is
 * attached decides if Draw shows the notes counter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Collections.Generic;
using MonoProtoFramework.GUI;
using MonoProtoFramework;
using System.Xml.Serialization;
using MonoProtoFramework.Audio;
using System.Diagnostics;

namespace TopDownEditor
{
    public class OverviewMap
    {
        public int UniqueID { get; set; }
        public string LevelName { get; set; }
        /// <summary>
        /// Computed on every read by looking up the localized key built from UniqueID, e.g.
        /// UniqueID 12 gives MapName_12; it has no setter, so it is not stored.
        /// </summary>
        public string DisplayName { get { return TextManager.Get(String.Format("MapName_{0}", UniqueID)); } }
        public string Description { get; set; }

        /// <summary>
        /// A public field rather than a property, so Draw and AdjustPosition can change its X, Y
        /// and Width in place; the second constructor makes it 300 by 40, and Draw overwrites the
        /// width every frame from the label text.
        /// </summary>
        public Rectangle OnScreenRect;

        public ReleaseValue ReleaseForMap { get; set; }
        public int MapWidth { get; set; }
        public int MapHeight { get; set; }

        public bool HiddenMap { get; set; }
        /// <summary>
        /// Draw uses this to index OverviewMapSelector.RegionColors modulo its length, so any
        /// non-negative value picks a colour.
        /// </summary>
        public int RegionID;

        public List<ScriptObject_LevelExit> LevelLinks { get; set; }
        public List<SimHome> Homes { get; set; }

        /// <summary>
        /// Index 0 is the track HasValidAudio checks and GetRegionMusic plays on odd days; index 1,
        /// when present, plays on other days.
        /// </summary>
        public List<string> RegionMusic = new List<string>();
        public bool CombatMap = false;
        /// <summary>
        /// allows for the map design to only be partly used in monogame build
        /// </summary>
        public bool ShowOnWorldMap = true;

        /// <summary>
        /// Set only by LoadMap or ForceLoadMap; while it is null, Draw hides the notes counter.
        /// </summary>
        [XmlIgnore]
        public TopDownMap AssociatedMap = null; //only workspace load has the map

        /// <summary>
        /// Outline of the exit square last picked by FindExitAtMousePosition; Draw shows it until
        /// ClearSelectedLink resets it to Rectangle.Empty.
        /// </summary>
        [XmlIgnore]
        public Rectangle selectedLink;

        [XmlIgnore]
        public List<DevelopmentNote> DevNotes = new List<DevelopmentNote>();

        [XmlIgnore]
        public Point LastCameraPosition = Point.Zero;
        public int DaytimeAmbience = 0;
        public bool AllDayAmbience;

        public List<int> DayInsects = new List<int>();
        public List<int> NightInsects = new List<int>();

        /// <summary>
        /// These counters exist for the session only and are rebuilt from scratch by each InitStats
        /// call.
        /// </summary>
        [XmlIgnore]
        public int PondCount;
        [XmlIgnore]
        public int HengeCount;
        [XmlIgnore]
        public int Interactables;
        [XmlIgnore]
        public int SimCount;
        [XmlIgnore]
        public int Pickupables;
        [XmlIgnore]
        public int TreeshakeCount;
        [XmlIgnore]
        public int DigSpotCount;
        [XmlIgnore]
        public int MonumentCount;
        [XmlIgnore]
        public int MapstoneCount;

        /// <summary>
        /// Required by XmlSerializer; unlike the other constructor it leaves LevelLinks and Homes
        /// null, so deserialization must fill them before Draw or any link method runs.
        /// </summary>
        public OverviewMap()
        {
        }

        /// <summary>
        /// Places the label at xpos, ypos in a default 300 by 40 box and starts with no exits or
        /// homes.
        /// </summary>
        public OverviewMap(string name, int width, int height, int xpos, int ypos, ReleaseValue release)
        {
            this.LevelName = name;
            this.MapWidth = width;
            this.MapHeight = height;
            this.ReleaseForMap = release;
            OnScreenRect = new Rectangle(xpos, ypos, 300, 40);
            LevelLinks = new List<ScriptObject_LevelExit>();
            Homes = new List<SimHome>();
            CombatMap = false;
        }

        internal void Draw(BaseGame game)
        {
            // The width follows the label text plus 10 pixels of padding, so renaming the level
            // resizes the box on the next frame.
            OnScreenRect.Width =BaseGame.GetStringWidth(LevelName, GlobalFonts.GUIFont)+10;
            // The fill shows whether map data exists: black for a hidden map and white otherwise,
            // or dark cyan when no map files are found.
            if (TopDownMap.DoesMapExist(LevelName, HiddenMap))
                game.DrawColoredRectangle(OnScreenRect, HiddenMap ? Color.Black : Color.White);
            else
                game.DrawColoredRectangle(OnScreenRect, Color.DarkCyan);

            // Only one outline is drawn, checked in this order: red for combat maps, green for
            // maps left off the world map, purple when no boundary drawing exists, hot pink when
            // the first music track isn't known.
            if (CombatMap)
                game.DrawRectOutline(Color.Red, OnScreenRect, 4);
            else if (!ShowOnWorldMap)
                game.DrawRectOutline(Color.Green, OnScreenRect, 4);
            else if(!HasLocalMapDrawing())
                game.DrawRectOutline(Color.Purple, OnScreenRect, 4);
            else if (!HasValidAudio())
                game.DrawRectOutline(Color.HotPink, OnScreenRect, 4);


            string popupText = "";
            Vector2 popupPosition = Vector2.Zero;
            // Exit squares are 20 pixels wide on a 30-pixel pitch, five per row, starting 10
            // pixels below the box; e.g. i = 7 sits in column 2, row 1, at X + 60 and Bottom + 40.
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                int xpos = OnScreenRect.X + (i % 5) * 30;
                int ypos = OnScreenRect.Bottom + 10 + (i / 5) * 30;
                Rectangle challengerRect = new Rectangle(xpos, ypos, 20, 20);
                // Gray marks an unconnected exit, one whose DestinationID is -1.
                Color backColor = LevelLinks[i].DestinationID == -1 ? Color.Gray : Color.BlueViolet;
                Point levelExitInMapPos = TopDownMap.ToTilePoint(LevelLinks[i].Location.Location);
                // An exit whose tile lies outside MapWidth or MapHeight turns red whether or not
                // it is connected, so the region colour below applies only to connected exits
                // inside the bounds.
                backColor = (levelExitInMapPos.X >= this.MapWidth | levelExitInMapPos.Y >= this.MapHeight) ? Color.Red : backColor;
                if (backColor == Color.BlueViolet)
                    backColor = OverviewMapSelector.RegionColors[(this.RegionID%OverviewMapSelector.RegionColors.Length)];
                game.DrawColoredRectangle(challengerRect, backColor);
                // Only the last hovered square keeps its text, and the popup is drawn after the
                // loop so it sits on top of every square.
                if (BaseGame.MouseRelativePosition.Intersects(challengerRect))
                {
                    popupText = LevelLinks[i].Name + " connects to " + LevelLinks[i].DestinationMarker;
                    popupPosition = new Vector2(challengerRect.X, challengerRect.Bottom + 5);
                }
            }
            if (popupText != "")
                game.DrawStringInBox(popupText, popupPosition, Color.White, Color.Black, 4);

            // The notes count is boxed in red when there are no notes.
            if (AssociatedMap != null)
            {
                game.DrawGUITexture(GUIControlBase.NOTES, new Rectangle(OnScreenRect.Right + 96, OnScreenRect.Y + 2, 32, 32), Color.White);
                game.DrawStringInBox(DevNotes.Count.ToString(), new Vector2(OnScreenRect.Right + 128, OnScreenRect.Y + 5), Color.White, DevNotes.Count > 0 ? Color.Black : Color.Red, 4);
            }
            // The icons sit right of the box at fixed offsets: audio at 0, home at 34, home count
            // at 68, notes at 96 and the notes count at 128.
            if (HasValidAudio())
                game.DrawGUITexture(GUIControlBase.AUDIO, new Rectangle(OnScreenRect.Right , OnScreenRect.Y + 2, 32, 32), Color.White);
            game.DrawGUITexture(GUIControlBase.HOME, new Rectangle(OnScreenRect.Right + 34, OnScreenRect.Y + 2, 32, 32), Color.White);
            game.DrawStringInBox("" + Homes.Count, new Vector2(OnScreenRect.Right + 68, OnScreenRect.Y + 5), Color.White, Homes.Count > 0 ? Color.Black : Color.Red, 4);
            if (selectedLink != Rectangle.Empty)
                game.DrawRectOutline(Color.White, selectedLink, 1);
            // The label text is white on the black hidden-map fill and black otherwise.
            game.DrawString(LevelName, new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + 5), HiddenMap ? Color.White : Color.Black);
        }

        /// <summary>
        /// Only the first track decides; GetMusicID returning -1 means the audio manager doesn't
        /// know that name.
        /// </summary>
        private bool HasValidAudio()
        {
            if (RegionMusic.Count <= 0) return false;
            return NAudioMusicManager.GetMusicID(RegionMusic[0]) != -1;
        }

        /// <summary>
        /// Reads the boundary file line by line. A file that contains the exact literal line below
        /// counts the same as a missing file, and any other existing file counts as drawn.
        /// </summary>
        internal bool HasLocalMapDrawing()
        {
            if (File.Exists(TopDownMap.GetBoundaryFilePath(LevelName, HiddenMap)))
            {
                using (StreamReader sr = new StreamReader(TopDownMap.GetBoundaryFilePath(LevelName, HiddenMap)))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Equals("v2_0,0,32,0.25,3200,0,32,0.25,3200,3200,32,0.25,0,3200,32,0.25|0|0"))
                            return false;
                    }
                }
                return true;
            }
            return false;
        }

        internal void CheckIfMapScreenExists()
        {
            // Warns only while a debugger is attached, and only for visible, non-combat maps shown
            // on the world map, skipping the two named levels.
            if (Debugger.IsAttached && !HiddenMap && !CombatMap && ShowOnWorldMap && !HasLocalMapDrawing() && !(LevelName == "Briar" || LevelName == "Daydream"))
                BaseGame.AddBanner("Couldn't find map boundary setup for "+LevelName, Color.Red);
        }

        internal void InitLevelLinks()
        {
            foreach (ScriptObject_LevelExit e in LevelLinks)
                e.Init(-1);
        }

        private void DrawIcon(BaseGame game, Vector2 circleCentre, string text)
        {
            game.DrawString(text, new Vector2(circleCentre.X - 7, circleCentre.Y - 10), Color.Black);
        }

        /// <summary>
        /// Uses the same five-per-row grid as Draw. A hit also stores the square in selectedLink so
        /// Draw outlines it; a miss returns null without clearing the previous selection.
        /// </summary>
        public ScriptObject_LevelExit FindExitAtMousePosition()
        {
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                int xpos = OnScreenRect.X + (i % 5) * 30;
                int ypos = OnScreenRect.Bottom + 10 + (i / 5) * 30;
                Rectangle challengerRect = new Rectangle(xpos, ypos, 20, 20);
                if (BaseGame.MouseRelativePosition.Intersects(challengerRect))
                {
                    selectedLink = challengerRect;
                    return LevelLinks[i];
                }
            }
            return null;
        }

        public void ClearSelectedLink()
        { 
            this.selectedLink = Rectangle.Empty;
        }

        internal void DrawDetailedInfo(BaseGame game)
        {
            // The panel is drawn directly under the label box, 500 by 100 pixels, with text rows
            // 20 pixels apart.
            game.DrawColoredRectangle(new Rectangle(OnScreenRect.X, OnScreenRect.Y + OnScreenRect.Height, 500, 100), Color.Gray);
            game.DrawString("Map Dimensions: " + MapWidth + " x " + MapHeight, new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + OnScreenRect.Height + 15), Color.Black);
            game.DrawString("Description: " + Description, new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + OnScreenRect.Height + 35), Color.Black);
            game.DrawString("Release: " + ReleaseForMap.ToString(), new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + OnScreenRect.Height + 55), Color.Black);
            game.DrawStyledString("UID: " + UniqueID, new Vector2(OnScreenRect.X + 490, OnScreenRect.Y + OnScreenRect.Height + 15), TextStyleEnum.Lit_drop_shadow_boxed, TextAlignment.Right);
            game.DrawString("Homes: " + Homes.Count, new Vector2(OnScreenRect.X + 400, OnScreenRect.Y + OnScreenRect.Height + 35), Color.Black);
            game.DrawSmallString("To fill in here, details of project tracking on the map taken from the data for that map", new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + OnScreenRect.Height + 75), Color.Black);
        }

        /// <summary>
        /// Loads the map once. Later calls never call TopDownMap.LoadMap again and only refresh nav
        /// data and game objects when reloadGameObjects is true.
        /// </summary>
        internal void LoadMap(bool reloadGameObjects)
        {
            if (AssociatedMap == null)
                AssociatedMap = TopDownMap.LoadMap(LevelName, MapWidth, MapHeight, HiddenMap);
            else
            {
                if (reloadGameObjects)
                {
                    this.AssociatedMap.LoadNav();
                    this.AssociatedMap.ReloadGameObjects();
                }
            }
        }

        /// <summary>
        /// Replaces any attached map with a fresh TopDownMap.LoadMap result, even when one is
        /// already loaded.
        /// </summary>
        internal void ForceLoadMap()
        {
            AssociatedMap = TopDownMap.LoadMap(LevelName, MapWidth, MapHeight, HiddenMap);
        }

        /// <summary>
        /// Offsets are truncated toward zero to whole pixels, e.g. 2.7 moves the box by 2.
        /// </summary>
        internal void AdjustPosition(Vector2 offset)
        {
            OnScreenRect.X += (int)offset.X;
            OnScreenRect.Y += (int)offset.Y;
        }

        internal void RenameLevel(string newName)
        {
            // A name counts as taken if it exists in either the hidden or the visible location.
            if (TopDownMap.DoesMapExist(newName, true) || TopDownMap.DoesMapExist(newName, false))
            {
                BaseGame.AddBanner("Level named " + newName + " already exists", Color.Red);
                return;
            }
            // Files are renamed only when the level already exists on disk; a level with no files
            // just changes LevelName.
            if (TopDownMap.DoesMapExist(LevelName, true) || TopDownMap.DoesMapExist(LevelName, false))
            {
                TopDownMap.RenameMap(LevelName, newName, HiddenMap);
                // The loaded map keeps its own copy of the name, so it is updated as well.
                if (AssociatedMap != null) AssociatedMap.MapName = newName;
            }
            LevelName = newName;
        }

        internal void MoveMapBasedOnHidden()
        {
            // Passes the current HiddenMap value, so the call belongs after that flag has been
            // changed.
            TopDownMap.MoveMapBasedOnNewHiddenSetting(LevelName, HiddenMap);
        }

        internal ScriptObject_LevelExit AddLevelLink()
        {
            LevelLinks.Add(new ScriptObject_LevelExit());
            LevelLinks[LevelLinks.Count - 1].Name = GetUniqueMarkerName();
            // The new exit is placed at the map centre in pixels, 64 per tile with integer
            // halving; e.g. a 25 by 20 map gives 768, 640.
            Point mapCentreOffset = new Point(MapWidth/2*64, MapHeight/2*64);
            // The start point is half an object right of and four objects above the exit's
            // top-left corner.
            LevelLinks[LevelLinks.Count - 1].StartPoint = new Point(mapCentreOffset.X + TopDownEditor.EditorGameObjectState.GAME_OBJECT_SIZE/2, mapCentreOffset.Y - TopDownEditor.EditorGameObjectState.GAME_OBJECT_SIZE * 4);
            LevelLinks[LevelLinks.Count - 1].Location = new Rectangle(mapCentreOffset.X, mapCentreOffset.Y, TopDownEditor.EditorGameObjectState.GAME_OBJECT_SIZE, TopDownEditor.EditorGameObjectState.GAME_OBJECT_SIZE);
            return LevelLinks[LevelLinks.Count - 1];
        }

        private string GetUniqueMarkerName()
        {
            // Tries suffixes from 1 upward. On any clash it raises the suffix and restarts the
            // scan, since i = -1 becomes 0 after the loop increment. E.g. with Lake_2 then Lake_1,
            // suffix 1 hits at index 1 and the scan restarts, suffix 2 hits at index 0 and the
            // scan restarts again, and Lake_3 is returned.
            int suffix = 1;
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                if (LevelLinks[i].Name == LevelName + "_" + suffix)
                {
                    i = -1;
                    suffix++;
                }
            }
            return LevelName + "_" + suffix;
        }

        #region level editor handlers

        /// <summary>
        /// Connects linkTo, an exit in level levelToConnectID, to an exit in this level. It picks,
        /// in order, the exit linkTo already names when it already points here, else an unconnected
        /// exit other than linkTo, else a newly added one. Neither search breaks, so the last match
        /// wins. Both exits then name each other by marker and level ID.
        /// </summary>
        internal void GetOrCreateFreeLevelLink(ScriptObject_LevelExit linkTo, int levelToConnectID)
        {
            ScriptObject_LevelExit newExit = null;
            if (UniqueID == linkTo.DestinationID)
            {
                for (int i = 0; i < LevelLinks.Count; i++)
                {
                    if (!String.IsNullOrEmpty(linkTo.DestinationMarker) && LevelLinks[i].Name == linkTo.DestinationMarker)
                        newExit = LevelLinks[i];
                }
            }

            if (newExit == null)
            {
                for (int i = 0; i < LevelLinks.Count; i++)
                {
                    // The reference check keeps an exit from being linked to itself when a level
                    // connects to itself.
                    if (LevelLinks[i].DestinationID == -1 && (object)linkTo != (object)LevelLinks[i])
                        newExit = LevelLinks[i];
                }
            }
            if (newExit == null)
            {
                AddLevelLink();
                newExit = LevelLinks[LevelLinks.Count - 1];
            }

            linkTo.DestinationID = UniqueID;
            linkTo.DestinationMarker = newExit.Name;
            newExit.DestinationID = levelToConnectID;
            newExit.DestinationMarker = linkTo.Name;
        }

        /// <summary>
        /// Resets every exit in this level with that name to unconnected; exits in other levels are
        /// not touched.
        /// </summary>
        internal void ClearLink(string destinationMarker)
        {
            foreach (ScriptObject_LevelExit e in this.LevelLinks)
                if (e.Name == destinationMarker)
                {
                    e.DestinationID = -1;
                    e.DestinationMarker = "";
                }
        }

        /// <summary>
        /// Returns the centre of the exit's square in the Draw grid, 10 pixels in from its corner;
        /// e.g. index 6 gives X + 40, Bottom + 50. An unknown marker falls back to the centre of
        /// the label box.
        /// </summary>
        internal Vector2 GetLinkPosition(string destinationMarker)
        {
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                if (LevelLinks[i].Name == destinationMarker)
                {
                    int xpos = OnScreenRect.X + (i % 5) * 30 + 10;
                    int ypos = OnScreenRect.Bottom + ((i / 5) * 30 + 20);
                    return new Vector2(xpos, ypos);
                }
            }
            return OnScreenRect.Center.ToVector2();
        }

        /// <summary>
        /// Home IDs come from the shared currentOverview counter. The new home is registered in
        /// HomeLookup under that ID before the counter moves on, and its Name is the same number as
        /// text.
        /// </summary>
        internal void AddHome()
        {
            Homes.Add(new SimHome());
            Homes[Homes.Count - 1].Name = GameStateGameModeEditor.currentOverview.IDForNewHome.ToString();
            Homes[Homes.Count - 1].HomeLevel = this.UniqueID;
            Homes[Homes.Count - 1].UID = GameStateGameModeEditor.currentOverview.IDForNewHome;
            GameStateGameModeEditor.currentOverview.HomeLookup.Add(Homes[Homes.Count - 1].UID, Homes[Homes.Count - 1]);
            GameStateGameModeEditor.currentOverview.IDForNewHome++;
        }

        /// <summary>
        /// Returns where a player arriving through the named exit appears, in map pixels, and sets
        /// facingDirection to the vector from the exit's centre to its start point.
        /// </summary>
        internal Point GetInLevelLinkPosition(string destinationMarker, out Vector2 facingDirection)
        {
            facingDirection = Vector2.Zero;
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                if (LevelLinks[i].Name == destinationMarker)
                {
                    facingDirection = this.LevelLinks[i].StartPoint.ToVector2() - this.LevelLinks[i].Location.Center.ToVector2();
                    // The start point replaces the exit centre only when the exit just used asks
                    // the player to stand still.
                    if (GameStatePlayGame.lastexitUsed != null && GameStatePlayGame.lastexitUsed.PlayerStandStill)
                        return LevelLinks[i].StartPoint;
                    return LevelLinks[i].Location.Center;
                }
            }
            //if it can't find a matching connection, use the first one as a default
            if (LevelLinks.Count > 0)
            {
                // For an unknown marker the first exit is used, always at its start point.
                facingDirection = LevelLinks[0].StartPoint.ToVector2() - LevelLinks[0].Location.Center.ToVector2();
                return LevelLinks[0].StartPoint;
            }
            else
            {
                // With no exits at all, the player appears at the map centre with zero facing;
                // e.g. 25 by 20 tiles gives 768, 640.
                Point mapCentreOffset = new Point(MapWidth / 2 * 64, MapHeight / 2 * 64);
                return mapCentreOffset;//No link, we'll go with the center of the map
            }
        }

        #endregion

        internal void RemoveLink(ScriptObject_LevelExit selectedExit)
        {
            // Removes the exit by reference; linked exits in other levels are not updated.
            LevelLinks.Remove(selectedExit);
        }

        /// <summary>
        /// Only the stored size changes; exits left outside the new bounds then show red in Draw.
        /// </summary>
        internal void SetWidthAndHeight(Point newmapdimensions)
        {
            MapWidth = newmapdimensions.X;
            MapHeight = newmapdimensions.Y;
        }

        /// <summary>
        /// Counts what this level uses from the prefab usage data, where PrefabUseCount maps a
        /// prefab key to per-level counts and key -1 is skipped. Interactables rises by one per
        /// interactable prefab used here, while the typed counters add the number of placements;
        /// e.g. one pond prefab placed 3 times gives Interactables 1 and PondCount 3.
        /// </summary>
        internal void InitStats(PrefabManager prefabMgr)
        {
            Interactables = 0;
            HengeCount = 0;
            PondCount = 0;
            SimCount = SimManager.GetPeopleInLevel(UniqueID);
            Pickupables = 0;
            TreeshakeCount = 0;
            DigSpotCount = 0;
            MonumentCount = 0;
            MapstoneCount = 0;

            foreach(var u in prefabMgr.PrefabUseCount)
                if (u.Value.ContainsKey(UniqueID) && u.Key != -1)
                {
                    InteractableObject obj = prefabMgr.PrefabsForDrawing[u.Key].fabbedObject as InteractableObject;
                    if (obj != null)
                    {
                        Interactables++;
                        if (obj.type == InteractType.Pond)
                            PondCount+=u.Value[UniqueID];
                        else if (obj.type == InteractType.HengeStone)
                            HengeCount += u.Value[UniqueID];
                        else if (obj.type == InteractType.TreeShake)
                            TreeshakeCount += u.Value[UniqueID];
                        else if (obj.type == InteractType.MonumentStone)
                            MonumentCount += u.Value[UniqueID];
                        else if (obj.type == InteractType.MapStone)
                            MapstoneCount += u.Value[UniqueID];
                    }
                    else
                    {
                        // Prefabs that aren't interactables are tested as pickupables, then as
                        // level markers, and only digging markers are counted.
                        SimplePickupableObject simplePickupable = prefabMgr.PrefabsForDrawing[u.Key].fabbedObject as SimplePickupableObject;
                        if (simplePickupable != null)
                            Pickupables += u.Value[UniqueID];
                        else
                        {
                            ScriptObject_LevelMarker levelMarker = prefabMgr.PrefabsForDrawing[u.Key].fabbedObject as ScriptObject_LevelMarker;
                            if (levelMarker != null)
                            {
                                if (levelMarker.typeOfMarker == MarkerType.DIGGING)
                                    DigSpotCount += u.Value[UniqueID];
                            }
                        }
                    }
                } 
        }

        /// <summary>
        /// Uses an exact, case-sensitive match against every track.
        /// </summary>
        internal bool HasThisMusic(string currentMusicName)
        {
            for (int i = 0; i < RegionMusic.Count; i++)
            {
                if (RegionMusic[i] == currentMusicName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when the level has no day insects; otherwise returns an entry chosen
        /// uniformly at random.
        /// </summary>
        internal int GetRandomDayInsect()
        {
            if (DayInsects.Count > 0)
                return DayInsects[BaseGame.randgenerator.Next(DayInsects.Count)];
            return -1;
        }

        /// <summary>
        /// As for day insects, returns -1 when the list is empty.
        /// </summary>
        internal int GetRandomNightInsect()
        {
            if (NightInsects.Count > 0)
                return NightInsects[BaseGame.randgenerator.Next(NightInsects.Count)];
            return -1;
        }

        /// <summary>
        /// Returns the first exit with that name, or null.
        /// </summary>
        internal ScriptObject_LevelExit GetMarker(string destinationMarker)
        {
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                if (LevelLinks[i].Name == destinationMarker) return LevelLinks[i];
            }
            return null;
        }

        /// <summary>
        /// With two or more tracks, even days play the second and odd days the first; e.g. day 4
        /// gives RegionMusic[1] and day 3 gives RegionMusic[0]. A single track plays every day, and
        /// no tracks gives Unknown.
        /// </summary>
        internal string GetRegionMusic()
        {
            if (this.RegionMusic.Count > 1)
                if (GameStatePlayGame.CURRENT_DAY % 2 != 1)
                    return this.RegionMusic[1];
            if (this.RegionMusic.Count > 0)
                return this.RegionMusic[0];

            return "Unknown";
        }

        internal bool HasMusic()
        {
            return RegionMusic.Count > 0;
        }

        /// <summary>
        /// Compares this level's index in the play-game overview, looked up by LevelName, with the
        /// enum's numeric value.
        /// </summary>
        internal bool IsMap(LevelLookup level)
        {
            return GameStatePlayGame.Overview.GetLevelIndexOf(LevelName) == (int)level;
        }
    }
}
