/*
 * Keeps a project's overview of levels: a list of OverviewMap areas drawn over one background
 * image, read from and written to an XML file in the Maps folder under the data path. Each frame
 * Update moves the camera, then runs one of three branches: link mode, which ties a level exit to
 * another area; name entry; or browse mode, where clicks and keys select, add, drag, resize,
 * rename, delete or open areas. Draw and DrawOverlay show the areas, the gold link lines and the
 * side panel. The branch Update takes depends on editMode, EnterNameMode, editingMap and
 * mouseoverMap. Opening a level goes through SelectMap, which records LastLoadedMap and saves, and
 * then HandleLoadingMap, which loads whatever mouseoverMap holds. MapLookup (by UniqueID) and
 * HomeLookup (by home UID) are built lazily from allMaps and answer queries about exits, routes,
 * homes and feedback notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Xml;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    /// <summary>
    /// The whole object is written by the static XmlSerializer, so its public fields and properties
    /// without XmlIgnore end up in the project file, and adding a public member changes the saved
    /// format.
    /// </summary>
    public class OverviewMapSelector
    {
        /// <summary>
        /// Set to true when a level is picked for loading, and set back to false by
        /// PrepareForNewChoice; it is not saved.
        /// </summary>
        [XmlIgnore]
        public bool SelectedMap = false;

        /// <summary>
        /// Order matters: LoadLevel falls back to the last entry, LevelIndexOf returns positions in
        /// this list, and when areas overlap, the later one becomes mouseoverMap.
        /// </summary>
        public List<OverviewMap> allMaps { get; set; }

        /// <summary>
        /// Saved with the project; it is set from an exit's StartPoint, a prefab's location or an
        /// explicit point whenever a level is opened that way.
        /// </summary>
        public Point CameraPosition; 

        public string ProjectName { get; set; }
        /// <summary>
        /// Recomputed every browse frame as the area under the mouse. SelectMap also overwrites it
        /// with the level chosen to open, and HandleLoadingMap loads whatever it holds.
        /// </summary>
        [XmlIgnore]
        public OverviewMap mouseoverMap;
        /// <summary>
        /// The selected area. Resizing, renaming, deleting and the side panel act on it, and in
        /// link mode it is the area that owns selectedExit.
        /// </summary>
        [XmlIgnore]
        public OverviewMap editingMap;
        // Set while the selected area is dragged, so the right click that ends the drag does not
        // also open its level.
        bool movedEditingMap;
        public static bool StealthMode = false;
        /// <summary>
        /// One serializer instance does both the reading in LoadMapOverview and the writing in
        /// Save.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(OverviewMapSelector));

        //One asset loaded picture covers this thing... 
        public Rectangle BackgroundMapRect { get; set; }
        [XmlIgnore]
        public int BackgroundImageIndex { get; set; }
        /// <summary>
        /// Name of the level last chosen through SelectMap, which LoadLastLevel reopens. When it is
        /// empty, LoadLastLevel opens the last area in allMaps.
        /// </summary>
        public string LastLoadedMap = "";

        [XmlIgnore]
        public GUIControlButton SaveButton;

        /// <summary>
        /// XmlSerializer calls this constructor before it fills in saved values, so loaded
        /// overviews also get the save button and background index. The 1500x1000 rectangle is
        /// replaced whenever the file holds BackgroundMapRect.
        /// </summary>
        public OverviewMapSelector()
        {
            // Placed 170 px in from the right edge of the window; ChangedResolution moves it there
            // again after the width changes.
            SaveButton = new GUIControlButton(new Rectangle(BaseGame.GameWindowWidth - 170, 20, 100, 30), "Save"
                , TextLocation.MiddleMiddle);
            SaveButton.Clicked += new GUIControlButton.EventHandler(SaveButton_Clicked);
            BackgroundImageIndex = BaseGame.GetBackgroundTextureIndex("Chapter1Overview");


            BackgroundMapRect = new Rectangle(0, 0, 1500, 1000);
        }

        private void SaveButton_Clicked(object sender)
        {
            Save();
            BaseGame.AddBanner("Saved Overview!");
        }

        /// <summary>
        /// Reads "&lt;MapPath&gt;/&lt;name&gt;.xml" when it exists. Otherwise it builds eleven
        /// starting areas, numbers them and saves straight away, so the next call finds the file.
        /// </summary>
        static public OverviewMapSelector LoadMapOverview(string name)
        {            
            OverviewMapSelector loadedOverview = null;
            string filepath = Path.Combine(MapPath, name + ".xml");

            XmlReaderSettings settings = new XmlReaderSettings();

            // A missing file is not an error; it means a new project.
            if (File.Exists(filepath))
            {
                using (XmlReader XMLfile = XmlReader.Create(filepath, settings))
                {                    
                    loadedOverview = (OverviewMapSelector)deserializer.Deserialize(XMLfile);                    
                }
            }
            else
            {
                loadedOverview = new OverviewMapSelector();

                loadedOverview.allMaps = new List<OverviewMap>();
                loadedOverview.allMaps.Add(new OverviewMap("Willowdown Farm", 200, 200, 600, 200, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Cowpat Farm", 200, 200, 200, 200, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Village", 800, 800, 500, 600, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Cuckoo Wood", 400, 400, 400, 100, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Mosswhisper Ruin", 150, 150, 800, 100, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Candlewych Cottage", 250, 250, 100, 500, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Crumblechalk Mine", 300, 300, 900, 600, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Flickering Grotto", 300, 300, 600, 800, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Dreamers Nook", 300, 300, 100, 900, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Pet Graveyard", 150, 150, 300, 900, ReleaseValue.First_Release));
                loadedOverview.allMaps.Add(new OverviewMap("Sorrowpoint Cemetary", 200, 200, 100, 100, ReleaseValue.First_Release));


                // The starting UniqueIDs run 0 to 10 and match list positions. Links and MapLookup
                // use these IDs, not positions, so later adds and removes renumber nothing.
                for (int i = 0; i < loadedOverview.allMaps.Count; i++)
                {
                    loadedOverview.allMaps[i].UniqueID = i;
                }
                // Save names the file from ProjectName, so it has to be set before the Save call
                // below. A loaded overview gets its ProjectName from the file instead.
                loadedOverview.ProjectName = name;
                loadedOverview.Save();
            }

            return loadedOverview;
        }

        /// <summary>
        /// Presets mouseoverMap to the last area, so an empty or unknown name still opens
        /// something. For example, LoadLevel("Nowhere") opens the last area and, through SelectMap,
        /// records it as LastLoadedMap. allMaps must not be empty, or indexing Count - 1 throws.
        /// </summary>
        internal void LoadLevel(string mapname)
        {
            SelectedMap = true;
            
            mouseoverMap = allMaps[allMaps.Count - 1];

            if (!String.IsNullOrEmpty(mapname))
            {
                SelectMap(mapname);
            }
            HandleLoadingMap();
        }

        /// <summary>
        /// Same as LoadLevel, but the name comes from LastLoadedMap in the saved file.
        /// </summary>
        internal void LoadLastLevel()
        {
            SelectedMap = true;

            mouseoverMap = allMaps[allMaps.Count - 1];


            if (!String.IsNullOrEmpty(LastLoadedMap))
            {
                SelectMap(LastLoadedMap);
            }
            HandleLoadingMap();
        }

        
        /// <summary>
        /// Overwrites MapPath/ProjectName.xml with the whole object, indented. It is called from
        /// the save button, Ctrl+S, every SelectMap and the creation of a new project.
        /// </summary>
        public void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();

            settings.Indent = true;
            using (XmlWriter XMLfile = XmlWriter.Create(Path.Combine(MapPath, ProjectName + ".xml"), settings))
            {
                deserializer.Serialize(XMLfile, this);
            }
        }

        public static string MapPath { get { return Path.Combine(BaseGame.DataPath, "Maps"); } }

        /// <summary>
        /// Camera input runs every frame. After that, link mode takes the whole frame, then name
        /// entry blocks everything else. Only then come hover, clicks, right-click opening, the
        /// editing keys, saving and deleting, in that order.
        /// </summary>
        internal void Update()
        {
            BaseGame.CheckControllerCameraMove(false);
            BaseGame.CheckKeyCameraMove();
            BaseGame.CheckCameraZoomControls();

            if (editMode == MapEditMode.LINK)
            {
                LinkModeUpdate();
                return;
            }

            
            if (EnterNameMode)
            {
                enterName.Update(32);

                // When entry is finished, the typed name renames the edited area, and entry is
                // reset so the next rename starts blank.
                if (enterName.ReadyToGo)
                {
                    editingMap.RenameLevel(enterName.currentName);
                    enterName.Reset("");
                    EnterNameMode = false;
                }
                return;
            }

            // Edge scrolling is skipped while the left button is held. When an area is being
            // edited, the 200 px side panel drawn in DrawOverlay is excluded from it as well.
            if (BaseGame.mouseInput.isOnscreen && !BaseGame.mouseInput.mouseLeftPressed)
            {
                if (BaseGame.mouseInput.MousePosition.X < (editingMap != null ? BaseGame.GameWindowWidth - 200 : BaseGame.GameWindowWidth))
                {
                    BaseGame.CheckMouseCameraMove(editingMap != null ? BaseGame.GameWindowWidth - 200 : BaseGame.GameWindowWidth); 
                }
            }


            // Cleared first, so the mouse over empty space leaves it null. The loop keeps the last
            // intersecting area.
            mouseoverMap = null;
            for (int i = 0; i < allMaps.Count; i++)
            {
                // selectedExit is only recomputed on a left click; browse mode otherwise sees it
                // as null because LinkModeCleanup clears it. A click on any area's exit switches
                // to link mode with that area as editingMap and ends the frame.
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    selectedExit = allMaps[i].FindExitAtMousePosition();
                if (selectedExit != null)
                {
                    editMode = MapEditMode.LINK;
                    editingMap = allMaps[i];
                    return;
                }

                if (allMaps[i].OnScreenRect.Intersects(BaseGame.MouseRelativePosition))
                {
                    mouseoverMap = allMaps[i];
                }
            }

            // Clicks on the save button leave the selection unchanged.
            if (!BaseGame.mouseInput.MousePosition.Intersects(SaveButton.Location))
            {
                // A Ctrl+click on empty space adds a 10x10 area at the mouse's world position,
                // selects it and starts naming it. Any other click selects the hovered area, and a
                // click on nothing deselects.
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen ||
                    BaseGame.WasButtonPressed(Buttons.A))
                {
                    //Add new map
                    if (BaseGame.IsCtrlDown() && mouseoverMap == null)
                    {
                        allMaps.Add(new OverviewMap("TestMap", 10, 10,
                            BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y, ReleaseValue.First_Release)); 
                        editingMap = allMaps[allMaps.Count - 1];
                        // One more than the highest ID in the list keeps IDs unique after
                        // deletions. For example, with IDs 0 to 10 and area 4 removed, the new
                        // area gets 11.
                        editingMap.UniqueID = allMaps.Max(map => map.UniqueID) + 1;
                        // Dropped so MapLookup is rebuilt with the new area on its next use.
                        mapLookup = null;
                        EnterNameMode = true;
                        enterName.EnterMode(editingMap.LevelName);
                    }
                    else
                    {
                        editingMap = mouseoverMap;
                    }
                }
            }

            // Right click opens the hovered level, unless the click ends a drag. Y does the same
            // except over the edited area, where Y drags instead. Over empty space, an exit under
            // the mouse opens its StartLevel with the camera at its StartPoint.
            if ((BaseGame.mouseInput.mouseRightClicked && !movedEditingMap) ||
                (BaseGame.WasButtonPressed(Buttons.Y) && (mouseoverMap == null || mouseoverMap != editingMap)))
            {
                if (mouseoverMap != null)
                {
                    SelectedMap = true;
                    SelectMap(mouseoverMap.LevelName);
                    HandleLoadingMap();
                }
                else
                {
                    // The loop does not stop at a match, so each exit found under the mouse goes
                    // through SelectMap and HandleLoadingMap in turn.
                    for (int i = 0; i < allMaps.Count; i++)
                    {
                        ScriptObject_LevelExit sole = allMaps[i].FindExitAtMousePosition();
                        if (sole != null)
                        {
                            SelectedMap = true;
                            SelectMap(sole.StartLevel);
                            CameraPosition = sole.StartPoint;
                            HandleLoadingMap();
                        }
                    }
                }
            }
            // Reset only after the check above, so the drag flag swallows exactly the one right
            // click that ends the drag.
            if (BaseGame.mouseInput.mouseRightClicked)
                movedEditingMap = false;

            if (editingMap != null)
            {
                // F2 renames the selected area through the same name entry used for new areas.
                if (BaseGame.WasKeyPressed(Keys.F2, false))
                {
                    EnterNameMode = true;
                    enterName.EnterMode(editingMap.LevelName);
                }
                    

                //mouse right drag to move maps
                if (editingMap == mouseoverMap)
                {
                    if (BaseGame.mouseInput.mouseRightPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.Y))
                    {

                        
                        movedEditingMap |= BaseGame.mouseInput.mouseRightPressed && BaseGame.mouseInput.GetPositionChange() != Vector2.Zero;
                        mouseoverMap.AdjustPosition(BaseGame.mouseInput.GetPositionChange());
                    }
                }

                
                // IsKeyDown repeats every frame, so a held numpad key resizes by one unit per
                // frame. The D-pad uses WasButtonPressed and steps once per press. Width and
                // height are clamped at 1.
                if (BaseGame.IsKeyDown(Keys.NumPad2, false) || BaseGame.WasButtonPressed(Buttons.DPadDown))
                {                    
                    editingMap.MapHeight--;
                    if (editingMap.MapHeight < 1)
                        editingMap.MapHeight = 1;
                }

                if (BaseGame.IsKeyDown(Keys.NumPad8, false) || BaseGame.WasButtonPressed(Buttons.DPadUp))
                {
                    editingMap.MapHeight++;
                }

                
                if (BaseGame.IsKeyDown(Keys.NumPad4, false) || BaseGame.WasButtonPressed(Buttons.DPadLeft))
                {
                    editingMap.MapWidth--;
                    if (editingMap.MapWidth < 1)
                        editingMap.MapWidth = 1;
                }

                if (BaseGame.IsKeyDown(Keys.NumPad6, false) || BaseGame.WasButtonPressed(Buttons.DPadRight))
                {
                    editingMap.MapWidth++;
                }
                
                
                
                // L adds a new link slot to the selected area.
                if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.L, false))
                {
                    editingMap.AddLevelLink();
                }
            }
            SaveButton.Update();
            
            // Ctrl+S goes through the button handler, so it shows the same banner.
            if (BaseGame.WasKeyPressed(Keys.S, false) && BaseGame.IsCtrlDown())           
            {                
                SaveButton_Clicked(null);
            }

            // Backspace removes the selected area. MapLookup rebuilds because its count no longer
            // matches allMaps.
            if (editingMap != null && 
                BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Back, false))
            {                
                allMaps.Remove(editingMap);
                editingMap = null;
            }
        }
        
        /// <summary>
        /// BROWSE is normal editing; LINK is entered by clicking an exit and left through
        /// LinkModeCleanup.
        /// </summary>
        private MapEditMode editMode = MapEditMode.BROWSE;
        private ScriptObject_LevelExit selectedExit = null;

        enum MapEditMode { BROWSE, LINK }
        

        /// <summary>
        /// Right click, Y or Escape leave the mode, Delete removes the selected link, and a click
        /// on an area points selectedExit at that area.
        /// </summary>
        private void LinkModeUpdate()
        {
            if (BaseGame.mouseInput.mouseRightClicked ||
                BaseGame.WasButtonPressed(Buttons.Y) ||
                BaseGame.WasKeyPressed(Keys.Escape, false)
                ) //exit link mode
            {
                LinkModeCleanup();
            }

            if (BaseGame.WasKeyPressed(Keys.Delete, false)) //Delete link
            {
                RemoveLink(selectedExit);                
            }

            if (BaseGame.mouseInput.mouseLeftClickedOnScreen ||
                BaseGame.WasButtonPressed(Buttons.A))
            {
                for (int i = 0; i < allMaps.Count; i++)
                {
                    // If the exit already led to a different area, that area's end of the link is
                    // cleared first. GetOrCreateFreeLevelLink then ties the exit to the clicked
                    // area, given the edited area's UniqueID.
                    if (allMaps[i].OnScreenRect.Intersects(BaseGame.MouseRelativePosition))
                    {
                        //Remove other links
                        if (selectedExit.DestinationID != allMaps[i].UniqueID)
                            ClearExistingLink(selectedExit);

                        allMaps[i].GetOrCreateFreeLevelLink(selectedExit, editingMap.UniqueID); 
                    }
                }
            }
        }

        /// <summary>
        /// ClearExistingLink finds the destination area by ID on its own, so each pass of this loop
        /// acts on the same area. The exit is then removed from the edited area, and link mode
        /// ends.
        /// </summary>
        public void RemoveLink(ScriptObject_LevelExit linkToRemove)
        {
            for (int i = 0; i < allMaps.Count; i++)
            {
                if (linkToRemove.DestinationID != allMaps[i].UniqueID)
                    ClearExistingLink(linkToRemove);
            }
            editingMap.RemoveLink(linkToRemove);
            LinkModeCleanup();
        }

        /// <summary>
        /// Returns to browse mode. selectedExit must be cleared here because browse-mode Update
        /// switches straight back to link mode while it is non-null.
        /// </summary>
        private void LinkModeCleanup()
        {
            editingMap.ClearSelectedLink();
            selectedExit = null;
            editMode = MapEditMode.BROWSE;
        }

        /// <summary>
        /// UniqueIDs are unique, so the search stops at the first match. An exit with DestinationID
        /// -1 matches no area and clears nothing.
        /// </summary>
        private void ClearExistingLink(ScriptObject_LevelExit selectedExit)
        {
            //reset other maps to have no destination link
            for (int i = 0; i < allMaps.Count; i++)
            {
                if (allMaps[i].UniqueID == selectedExit.DestinationID)
                {
                    allMaps[i].ClearLink(selectedExit.DestinationMarker);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns to level choosing and centres the camera on the named area; an unknown name
        /// leaves the camera where it is.
        /// </summary>
        internal void PrepareForNewChoice(string mapName)
        {
            SelectedMap = false;
            for (int i = 0; i < allMaps.Count; i++)
            {
                if (allMaps[i].LevelName.Equals(mapName))
                {
                    BaseGame.camera.SetNewMidPoint(allMaps[i].OnScreenRect.Center.X, allMaps[i].OnScreenRect.Center.Y);
                    return;
                }
            }
        }

        /// <summary>
        /// Does nothing when no area is hovered or selected.
        /// </summary>
        private void HandleLoadingMap()
        {
            if(mouseoverMap != null)
                mouseoverMap.LoadMap(true);
        }
        
        /// <summary>
        /// The background is drawn at 80% opacity with the areas over it. Each linked exit gets a
        /// gold line from a point below its area, 30 px apart per link. For example, the third link
        /// (j = 2) of an area with X 200 and Bottom 400 starts at (270, 420).
        /// </summary>
        internal void Draw(BaseGame game)
        {
            game.DrawBackgroundTexture(BackgroundImageIndex, BackgroundMapRect, Color.White * .8f);

            for (int i = 0; i < allMaps.Count; i++)
            {
                allMaps[i].Draw(game);
                for (int j = 0; j < allMaps[i].LevelLinks.Count; j++)
                {
                    if (allMaps[i].LevelLinks[j].DestinationID != -1)
                    {
                        // A DestinationID that no area has yields Vector2.Zero, so the line is
                        // drawn to the world origin.
                        Vector2 destinationPosition = GetDestinationPosition(
                            allMaps[i].LevelLinks[j].DestinationID, allMaps[i].LevelLinks[j].DestinationMarker);
                        
                        game.DrawLine(Color.Gold,
                            new Vector2(allMaps[i].OnScreenRect.X + (j * 30) + 10, allMaps[i].OnScreenRect.Bottom + 20), destinationPosition, 2);
                        
                    }
                }
            }


            if (editingMap != null)
                game.DrawRectOutline(Color.MediumPurple, editingMap.OnScreenRect, 3);

            if (editMode == MapEditMode.LINK)
            {                
                // While linking, a white line runs from the selected link to the mouse.
                game.DrawLine(Color.White, editingMap.selectedLink.Center.ToVector2(), BaseGame.MouseRelativePosition.Center.ToVector2(), 2);
            }

            // Drawn last so the detail box sits on top of the areas and lines.
            if (mouseoverMap != null)
            {
                mouseoverMap.DrawDetailedInfo(game);
            }

        }

        private Vector2 GetDestinationPosition(int destinationID, string destinationMarker)
        {
            for (int i = 0; i < allMaps.Count; i++)
            {
                if (allMaps[i].UniqueID == destinationID)
                    return allMaps[i].GetLinkPosition(destinationMarker);
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// mouseoverMap is not cleared before the search, so an unknown name keeps the previous
        /// choice, and that choice is recorded as LastLoadedMap. Every call saves the project file.
        /// </summary>
        internal void SelectMap(string destinationLevel)
        {
            for (int i = 0; i < allMaps.Count; i++)
            {
                if (allMaps[i].LevelName.Equals(destinationLevel))
                {
                    mouseoverMap = allMaps[i];
                    break; 
                }
            }
            if (mouseoverMap != null)
                LastLoadedMap = mouseoverMap.LevelName;
            Save();
        }

        public void DrawOverlay(BaseGame game)
        {
            // Link mode shows only its hint, without the panel or the save button.
            if (editMode == MapEditMode.LINK)
            {
                
                game.DrawString("Link mode active - right click to leave mode", new Vector2(50, 50), Color.White);
                return;
            }

            if (editingMap != null)
            {
                // The 200 px panel matches the strip that Update excludes from edge scrolling
                // while an area is being edited.
                int editingOffset = BaseGame.GameWindowWidth - 200;
                game.DrawColoredRectangle(new Rectangle(editingOffset, 0, 200, BaseGame.GameWindowHeight), Color.SandyBrown);

                game.DrawString("Name: " + editingMap.LevelName, new Vector2(editingOffset + 20, 80), Color.White);
                game.DrawString("Width: " + editingMap.MapWidth, new Vector2(editingOffset + 20, 100), Color.White);
                game.DrawString("Height: " + editingMap.MapHeight, new Vector2(editingOffset + 20, 120), Color.White);
                
            }

            SaveButton.Draw(game);

            if (EnterNameMode)
            {
                enterName.Draw(game);
            }
        }

        /// <summary>
        /// Handles typed names; EnterNameMode decides whether Update gives input to it.
        /// </summary>
        [XmlIgnore]
        private GameStateEnterName enterName = new GameStateEnterName();
        private bool EnterNameMode = false;

        /// <summary>
        /// Loads the level through GetMap and lists the names of its level exits. When there are
        /// none it returns a single placeholder entry, so callers never get an empty array.
        /// </summary>
        internal string[] GetMarkersForLevel(string levelName)
        {
            List<string> goodList = new List<string>();
            TopDownMap td = GetMap(levelName);
            if (td != null)
            {
                foreach (ScriptableGameObject tdgo in td.GameObjects)
                {
                    if (tdgo is ScriptObject_LevelExit)
                    {
                        goodList.Add(tdgo.Name);
                    }
                }
            }

            if (goodList.Count == 0)
                goodList.Add("I got nothin...");
            return goodList.ToArray();
        }

        /// <summary>
        /// In allMaps order, so index i matches LevelIndexOf, not UniqueID.
        /// </summary>
        internal string[] GetListOfLevels()
        {
            string[] levels = new string[allMaps.Count];
            for (int i = 0; i < allMaps.Count; i++)
            {
                levels[i] = allMaps[i].LevelName;
            }

            return levels;
        }

        /// <summary>
        /// Looks up by UniqueID; an unknown ID gives null.
        /// </summary>
        internal OverviewMap GetSelectableMap(int levelID)
        {
            return MapLookup.TryGetValue(levelID, out OverviewMap map) ? map : null;
        }

        internal OverviewMap GetSelectableMap(string destinationLevel)
        {
            for (int i = 0; i < allMaps.Count; i++)
            {
                if (allMaps[i].LevelName.Equals(destinationLevel))
                    return allMaps[i];
            }
            return null;
        }

        /// <summary>
        /// Loads the named level with LoadMap(false) before returning its AssociatedMap; null when
        /// no area has that name.
        /// </summary>
        internal TopDownMap GetMap(string destinationLevel)
        {
            for (int i = 0; i < allMaps.Count; i++)
            {
                if (allMaps[i].LevelName.Equals(destinationLevel))
                {
                    allMaps[i].LoadMap(false);
                    return allMaps[i].AssociatedMap;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a position in allMaps. GetLevelIndexOf returns a UniqueID instead.
        /// </summary>
        internal int LevelIndexOf(string mapName)
        {
            for (int i = 0; i < allMaps.Count; i++)
            {
                if (allMaps[i].LevelName.Equals(mapName))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Clears game objects on every area whose map is loaded; areas with a null AssociatedMap
        /// are skipped.
        /// </summary>
        internal void ClearGameObjects(string mapName)
        {
            for (int i = 0; i < allMaps.Count; i++)
            {
                if(allMaps[i].AssociatedMap != null)
                    allMaps[i].AssociatedMap.ClearGameObjects();
            }
        }

        #region Level and home lookups
        /// <summary>
        /// One colour per region, for the links drawn on the overview.
        /// </summary>
        public static Color[] RegionColors = new Color[] { Color.BlueViolet, Color.Gold, Color.LimeGreen, Color.DarkOliveGreen, Color.SlateGray, Color.ForestGreen,
            Color.HotPink, Color.SeaGreen, Color.Firebrick, Color.Indigo, Color.White, Color.Orange };

        /// <summary>
        /// The UID the next new home takes.
        /// </summary>
        public int IDForNewHome;

        /// <summary>
        /// Built by SetupItemview.
        /// </summary>
        [XmlIgnore]
        internal ItemOverview eAItemChecklist;
        /// <summary>
        /// Set by OpenLevel with the prefab to focus when the level opens.
        /// </summary>
        [XmlIgnore]
        public PrefabObject objectToFocusOnLoad;

        /// <summary>
        /// Caches behind MapLookup and HomeLookup.
        /// </summary>
        private Dictionary<int, OverviewMap> mapLookup;
        private Dictionary<int, SimHome> homeLookup;
        /// <summary>
        /// Notes added by LoadDevNotes, remembered with their area so the next call can take them
        /// out again.
        /// </summary>
        private List<KeyValuePair<OverviewMap, DevelopmentNote>> feedbackNotes = new List<KeyValuePair<OverviewMap, DevelopmentNote>>();

        /// <summary>
        /// Every level by its UniqueID, rebuilt when levels are added or removed.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, OverviewMap> MapLookup
        {
            get
            {
                // Rebuilds when the counts differ, which catches adds and removes but not a change
                // that keeps the count. If two areas share an ID, the dictionary stays smaller
                // than the list, so it rebuilds on every access.
                if (mapLookup == null || mapLookup.Count != allMaps.Count)
                {
                    mapLookup = new Dictionary<int, OverviewMap>();
                    foreach (OverviewMap map in allMaps)
                    {
                        mapLookup[map.UniqueID] = map;
                    }
                }
                return mapLookup;
            }
        }

        /// <summary>
        /// Every home of every level by its UID. New homes are added to it as they are made.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, SimHome> HomeLookup
        {
            get
            {
                // Built once and not rebuilt here. While building it raises IDForNewHome past
                // every UID found; homes 3 and 7 leave it at least 8. Areas with null Homes count
                // as having none.
                if (homeLookup == null)
                {
                    homeLookup = new Dictionary<int, SimHome>();
                    foreach (OverviewMap map in allMaps)
                    {
                        foreach (SimHome home in map.Homes ?? new List<SimHome>())
                        {
                            homeLookup[home.UID] = home;
                            IDForNewHome = Math.Max(IDForNewHome, home.UID + 1);
                        }
                    }
                }
                return homeLookup;
            }
        }

        /// <summary>
        /// The UniqueID of the named level, -1 when there is none.
        /// </summary>
        internal int GetLevelIndexOf(string mapName)
        {
            // Despite the name, this returns the UniqueID, not the list position.
            OverviewMap map = allMaps.Find(level => level.LevelName == mapName);
            return map != null ? map.UniqueID : -1;
        }

        internal string GetLastLoadedMapName()
        {
            return LastLoadedMap;
        }

        internal void SelectMap(int levelID, bool loadMap)
        {
            // An unknown ID does nothing. Otherwise the level is selected by name, which saves,
            // and is loaded only when loadMap is true.
            if (MapLookup.ContainsKey(levelID))
            {
                SelectMap(MapLookup[levelID].LevelName);
                if (loadMap)
                {
                    SelectedMap = true;
                    HandleLoadingMap();
                }
            }
        }

        /// <summary>
        /// Sets the camera to where the exit's partner in the destination level starts the player.
        /// </summary>
        internal void SetCameraPositionToDestination(ScriptObject_LevelExit levelExit)
        {
            // Looks up the exit's partner marker in the destination level; an unknown ID or marker
            // leaves CameraPosition unchanged.
            ScriptObject_LevelExit destination = MapLookup.ContainsKey(levelExit.DestinationID) ? MapLookup[levelExit.DestinationID].GetMarker(levelExit.DestinationMarker) : null;
            if (destination != null)
            {
                CameraPosition = destination.StartPoint;
            }
        }

        /// <summary>
        /// Opens a level in the editor, at the point or with the prefab selected.
        /// </summary>
        internal void OpenLevel(string levelName, Point location)
        {
            // The camera is set before LoadLevel, so it is already in place when the level opens.
            CameraPosition = location;
            LoadLevel(levelName);
        }

        internal void OpenLevel(string levelName, PrefabObject focusOn)
        {
            // A null prefab keeps the current CameraPosition and clears any earlier focus object.
            objectToFocusOnLoad = focusOn;
            if (focusOn != null)
            {
                CameraPosition = focusOn.Location;
            }
            LoadLevel(levelName);
        }

        /// <summary>
        /// Keeps the save button 170 px in from the new right edge.
        /// </summary>
        internal void ChangedResolution()
        {
            SaveButton.UpdateLocation(BaseGame.GameWindowWidth - 170, 20);
        }

        internal void PauseMusic()
        {
            GameStatePlayGame.StopMusic();
        }

        internal void SetupItemview()
        {
            eAItemChecklist = new ItemOverview();
            eAItemChecklist.Setup(this);
        }

        internal RegionRep GetRegionForLevel(int levelID)
        {
            // An unknown ID gives RegionRep.NONE, so IsHubLevel is false for it.
            return MapLookup.ContainsKey(levelID) ? (RegionRep)MapLookup[levelID].RegionID : RegionRep.NONE;
        }

        internal bool IsHubLevel(int levelID)
        {
            return GetRegionForLevel(levelID) == RegionRep.HUB;
        }

        /// <summary>
        /// The exit of the first level that leads on towards the second, null when there is no way.
        /// </summary>
        internal ScriptObject_LevelExit GetLinkToLevel(int fromLevelID, int toLevelID)
        {
            if (!MapLookup.ContainsKey(fromLevelID) || !MapLookup.ContainsKey(toLevelID))
            {
                return null;
            }

            // The first step of the route is the next level to head for. An empty route falls back
            // to a direct link to the target.
            List<int> route = NodeConnection.CalculateMapNodeRoute(this, fromLevelID, toLevelID, true, false);
            int nextLevel = route.Count > 0 ? route[0] : toLevelID;
            // Null when the starting level has no exit to that next level.
            return MapLookup[fromLevelID].LevelLinks.Find(link => link.DestinationID == nextLevel);
        }

        internal Point GetNearestExitFromLevelToDestinationLevel(int fromLevelID, int toLevelID)
        {
            ScriptObject_LevelExit exit = GetLinkToLevel(fromLevelID, toLevelID);
            // Point.Zero stands for "no exit found".
            return exit != null ? exit.Location.Center : Point.Zero;
        }

        /// <summary>
        /// Opens or closes every exit with that name.
        /// </summary>
        internal void SetLevelLinkState(string exitName, bool open)
        {
            // Exit names are matched across every area, so the same name in several levels changes
            // all of them.
            foreach (OverviewMap map in allMaps)
            {
                foreach (ScriptObject_LevelExit exit in map.LevelLinks)
                {
                    if (exit.Name == exitName)
                    {
                        exit.SetExitState(open);
                    }
                }
            }
        }

        /// <summary>
        /// Home names indexed by UID, for picking a home from a list.
        /// </summary>
        internal string[] GetAllHomes()
        {
            // Sized to the highest UID + 1 so that index equals UID, with gaps left as empty
            // strings. For example, UIDs 0, 2 and 5 give six entries, with 1, 3 and 4 empty. No
            // homes gives an empty array.
            string[] homes = new string[HomeLookup.Count > 0 ? HomeLookup.Keys.Max() + 1 : 0];
            for (int i = 0; i < homes.Length; i++)
            {
                homes[i] = HomeLookup.ContainsKey(i) ? HomeLookup[i].Name : "";
            }
            return homes;
        }

        /// <summary>
        /// The UID of the home with that name, -1 when there is none.
        /// </summary>
        internal int GetHomeID(string homeName)
        {
            // With duplicate names, the first one the dictionary yields wins.
            SimHome home = HomeLookup.Values.FirstOrDefault(simHome => simHome.Name == homeName);
            return home != null ? home.UID : -1;
        }

        private OverviewMap GetOverviewMapFor(TopDownMap map)
        {
            // Areas are matched to maps by level name.
            return map != null ? allMaps.Find(level => level.LevelName == map.MapName) : null;
        }

        internal string[] GetHouseNamesOnMap(TopDownMap map)
        {
            OverviewMap level = GetOverviewMapFor(map);
            return level != null ? level.Homes.Select(home => home.Name).ToArray() : new string[0];
        }

        /// <summary>
        /// The UID of the option'th home of the map being edited, -1 when there is none.
        /// </summary>
        internal int GetHomeIDOnMap(int option)
        {
            // Uses the map currently open in the editor; an out-of-range option gives -1.
            OverviewMap level = GetOverviewMapFor(GameStateGameModeEditor.currentMap);
            return level != null && option >= 0 && option < level.Homes.Count ? level.Homes[option].UID : -1;
        }

        /// <summary>
        /// Reads the feedback notes written in play (map|x,y|type|text, one file per user) into
        /// their levels' notes, in place of the ones read before.
        /// </summary>
        internal void LoadDevNotes()
        {
            // First takes out the notes added by the previous call, so reloading does not
            // duplicate them.
            foreach (KeyValuePair<OverviewMap, DevelopmentNote> note in feedbackNotes)
            {
                note.Key.DevNotes.Remove(note.Value);
            }
            feedbackNotes.Clear();

            // Reads every DevNotes*.txt in the parent of the current directory.
            foreach (string filename in Directory.GetFiles("..", "DevNotes*.txt"))
            {
                foreach (string line in File.ReadAllLines(filename))
                {
                    // Splitting into at most four parts keeps any '|' inside the note text. Lines
                    // with fewer parts, a non-numeric first part or an unknown level ID are
                    // skipped.
                    string[] chunks = line.Split(new char[] { '|' }, 4);
                    if (chunks.Length < 4 || !int.TryParse(chunks[0], out int levelID) || !MapLookup.ContainsKey(levelID))
                    {
                        continue;
                    }
                    string[] position = chunks[1].Split(',');
                    // For example, "3|120,48|1|Fence gap" becomes a 32x32 note at (120, 48) on
                    // level 3, showing the type-1 name in brackets before the text and dated by
                    // the file's last write time.
                    DevelopmentNote note = new DevelopmentNote()
                    {
                        createdDate = File.GetLastWriteTime(filename),
                        Details = "[" + (DevNoteType)int.Parse(chunks[2]) + "] " + chunks[3],
                        Location = new Rectangle(int.Parse(position[0]), int.Parse(position[1]), 32, 32)
                    };
                    MapLookup[levelID].DevNotes.Add(note);
                    feedbackNotes.Add(new KeyValuePair<OverviewMap, DevelopmentNote>(MapLookup[levelID], note));
                }
            }
        }
        #endregion
    }
}
