/*
 * Holds one level on an overview map: its name, size, release target and list of exits, plus an
 * on-screen box where it is drawn and clicked. Draw paints the box, three status icons and a row
 * of small squares for the exits. FindExitAtMousePosition, GetLinkPosition and the Draw loop all
 * build the same square layout, so hits and line endpoints match what is drawn.
 * GetOrCreateFreeLevelLink pairs exits of two levels by pointing each side's destination level and
 * marker at the other. The map itself is loaded lazily into AssociatedMap and, like the selected
 * square, is left out of XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    public class SelectableMap
    {
        public string LevelName { get; set; }
        public string Description { get; set; }
        public ReleaseValue ReleaseForMap { get; set; }
        public int MapWidth { get; set; }
        public int MapHeight { get; set; }

 //3.3.3
        public List<ScriptObject_LevelExit> LevelLinks { get; set; }        
        /// <summary>
        /// A public field, so XmlSerializer saves the box position along with the properties; the
        /// constructor makes it 200 by 40.
        /// </summary>
        public Rectangle OnScreenRect;
        [XmlIgnore]
        public TopDownMap AssociatedMap;
        [XmlIgnore]
        public Rectangle selectedLink;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor.
        /// </summary>
        public SelectableMap() { }
        public SelectableMap(string name, int width, int height, int xpos, int ypos, ReleaseValue release)
        {
            LevelName = name;
            MapWidth = width;
            MapHeight = height;
            ReleaseForMap = release;
            OnScreenRect = new Rectangle(xpos, ypos, 200, 40);
        }

        internal void Draw(MonoProtoFramework.BaseGame game)
        {
            // The box is white when a stored map exists under this name and yellow when none does.
            if (TopDownMap.DoesMapExist(LevelName))
            {
                game.DrawColoredRectangle(OnScreenRect, Color.White);
                
            }
            else
            {
                game.DrawColoredRectangle(OnScreenRect, Color.Yellow);
            }
            //Draw the details of the map (size, wbat's left to do (workshwet colours?) etc.
            game.DrawColoredRectangle(new Rectangle(OnScreenRect.X + OnScreenRect.Width, OnScreenRect.Y, 100, OnScreenRect.Height), Color.Gray);

            // The grey side strip is 100 wide to the right of the box, with icons centred at +20,
            // +50 and +80.
            DrawIcon(game, new Vector2(OnScreenRect.X + OnScreenRect.Width + 20, OnScreenRect.Y + OnScreenRect.Height / 2), GetLevelSize());
            DrawIcon(game, new Vector2(OnScreenRect.X + OnScreenRect.Width + 50, OnScreenRect.Y + OnScreenRect.Height / 2), GetReleaseIcon());
            DrawIcon(game, new Vector2(OnScreenRect.X + OnScreenRect.Width + 80, OnScreenRect.Y + OnScreenRect.Height / 2), GetReadinessIcon());

            //Draw the "links" - the doors - at the bottom of this - 30 px wide
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                // Exit squares are 20 by 20, spaced 30 apart, 10 below the box; for a box at x
                // 100, exit index 2 starts at x 160. Grey means no destination; violet means
                // linked.
                game.DrawColoredRectangle(new Rectangle(OnScreenRect.X + (i * 30), OnScreenRect.Bottom + 10, 20, 20), 
                    (String.IsNullOrEmpty(LevelLinks[i].DestinationLevel)) ? Color.Gray : Color.BlueViolet); 
            }

            // selectedLink is set by FindExitAtMousePosition and reset by ClearSelectedLink.
            if (selectedLink != Rectangle.Empty)
            {
                game.DrawRectOutline(Color.White, selectedLink, 1);
            }

            //Draw the name last so can write on top
            if (!OverviewMapSelector.StealthMode)
            {
                game.DrawString(LevelName, new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + 5), Color.Black);
            }
            else 
            {
                // Stealth mode draws an empty string instead of the level name.
                game.DrawString("", new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + 5), Color.Black);
            }
        }
        private string GetReadinessIcon()
        {
            return "?";
        }

        private string GetReleaseIcon()
        {
            // Any release value not listed here gets "?".
            switch (ReleaseForMap)
            {
                case ReleaseValue.First_Playable: return "I";
                case ReleaseValue.First_Release: return "1";
                case ReleaseValue.Second_Release: return "2";
                case ReleaseValue.Third_Release: return "3";
            }
            return "?";
        }
        private void DrawIcon(MonoProtoFramework.BaseGame game, Vector2 circleCentre, string text)
        {
            game.DrawCircle(circleCentre, 13, Color.Black, 2);
            game.DrawString(text, new Vector2(circleCentre.X - 7, circleCentre.Y - 10), Color.Black);
        }

        private string GetLevelSize()
        {
            // Size comes from width plus height: 200x250 sums to 450 and gives S, 400x400 gives
            // 800 and M, 600x500 gives 1100 and L.
            if (MapHeight + MapWidth < 500) return "S";
            if (MapHeight + MapWidth < 1000) return "M";
            return "L";
        }

        //3.3.3
        public ScriptObject_LevelExit FindExitAtMousePosition()
        {
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                // Builds the same square as Draw; the first hit is remembered in selectedLink for
                // the outline and its exit is returned, and null means no square was under the
                // mouse.
                Rectangle IconRect = new Rectangle(OnScreenRect.X + (i * 30), OnScreenRect.Bottom + 10, 20, 20);
                if (MonoProtoFramework.BaseGame.MouseRelativePosition.Intersects(IconRect))
                {
                    selectedLink = IconRect;
                    return LevelLinks[i];
                }
            }
            return null;
        }

        public void ClearSelectedLink()
        {
            selectedLink = Rectangle.Empty;
        }

        internal void DrawDetailedInfo(MonoProtoFramework.BaseGame game)
        {
            //clear an area below here down to for a table
            game.DrawColoredRectangle(new Rectangle(OnScreenRect.X, OnScreenRect.Y + OnScreenRect.Height, 500, 100), Color.Gray);
            game.DrawString($"Map Dimensions: {MapWidth} x {MapHeight}", new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + OnScreenRect.Height + 15), Color.Black);
            game.DrawString($"Description: {Description}", new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + OnScreenRect.Height + 35), Color.Black);
            game.DrawString($"Release: {ReleaseForMap.ToString()}", new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + OnScreenRect.Height + 55), Color.Black);
            game.DrawSmallString($"To fill in here, details of project tracking on the map taken from the data for that map", new Vector2(OnScreenRect.X + 5, OnScreenRect.Y + OnScreenRect.Height + 75), Color.Black);
        }

        internal void LoadMap(bool reloadGameObjects)
        {
            //Only load once
            if (AssociatedMap == null)
            {
                AssociatedMap = TopDownMap.LoadMap(LevelName, MapWidth, MapHeight);
            } else if (reloadGameObjects)
            {
                AssociatedMap.ReloadGameObjects();
            }            
        }

        internal void ForceLoadMap()
        {
                // Always replaces AssociatedMap with a fresh load, dropping any earlier instance.
                AssociatedMap = TopDownMap.LoadMap(LevelName, MapWidth, MapHeight);
            
        }

        internal void AdjustPosition(Vector2 positionChange)
        {
            // The int casts truncate toward zero, so a change of 0.9 does not move the box.
            OnScreenRect.X += (int)positionChange.X;
            OnScreenRect.Y += (int)positionChange.Y;
        }

        internal void RenameLevel(string newName)
        {
            // A name already used by a stored map is refused with a red banner, and nothing
            // changes.
            if (TopDownMap.DoesMapExist(newName))
            {
                MonoProtoFramework.BaseGame.AddBanner("Level named " + newName + " already exists", Color.Red);
                return;
            }
            // The stored map is renamed only when one exists; either way, every exit's StartLevel
            // follows the new name.
            if (TopDownMap.DoesMapExist(LevelName))
            {
                TopDownMap.RenameMap(LevelName, newName);
                if (AssociatedMap != null) AssociatedMap.MapName = newName;
            }
            LevelName = newName;
            foreach (var link in LevelLinks)
                link.StartLevel = newName;
        }

        internal ScriptObject_LevelExit AddLevelLink()
        {
            // The new exit is named from the count after adding, so the third exit of "Cave" is
            // "Cave_3".
            LevelLinks.Add(new ScriptObject_LevelExit());
            LevelLinks[LevelLinks.Count - 1].StartLevel = LevelName;
            LevelLinks[LevelLinks.Count - 1].Name = LevelName + "_" + LevelLinks.Count;
            // The map centre uses integer division: a 31x20 map gives (15*64, 10*64) = (960, 640).
            // The StartPoint sits half an object right of it and four objects above it.
            Point MapEntryPoint = new Point((MapWidth / 2) * 64, (MapHeight / 2) * 64);
            LevelLinks[LevelLinks.Count - 1].StartPoint = new Point(MapEntryPoint.X + (EditorGameObjectState.GAME_OBJECT_SIZE/2), MapEntryPoint.Y - (EditorGameObjectState.GAME_OBJECT_SIZE*4));
            LevelLinks[LevelLinks.Count - 1].Location = new Rectangle(MapEntryPoint.X, MapEntryPoint.Y, 
                EditorGameObjectState.GAME_OBJECT_SIZE, EditorGameObjectState.GAME_OBJECT_SIZE);
            return LevelLinks[LevelLinks.Count - 1];//reutn as we may wish to edit and strobe the database
        }

        internal void GetOrCreateFreeLevelLink(ScriptObject_LevelExit linkTo)
        {
            //If this level has a link that already points to the same level, and the destination marker is correct, we are good
            ScriptObject_LevelExit possibleLink = null;
            // An existing exit is reused only when linkTo already targets this level and its
            // non-empty marker names one of this level's exits.
            if (LevelName == linkTo.DestinationLevel)
            {
                for (int i = 0; i < LevelLinks.Count; i++)
                {
                    if (!String.IsNullOrEmpty(linkTo.DestinationMarker))
                    {
                        if (LevelLinks[i].Name == linkTo.DestinationMarker)
                        {//Should only be one of these like this
                            possibleLink = LevelLinks[i];
                        }
                    }
                }
            }
            //Still null? Find an empty link slot
            if (possibleLink == null)
            {
                // Otherwise an exit with no destination is taken; the loop does not break, so the
                // last free one wins.
                for (int i = 0; i < LevelLinks.Count; i++)
                {
                    if (String.IsNullOrEmpty(LevelLinks[i].DestinationLevel))
                    {
                        possibleLink = LevelLinks[i];
                    }
                }
            }
            //Still null?  We have to create a link                
            if (possibleLink == null)
            {
                //Create this level link connecting to our one                
                AddLevelLink();
                // AddLevelLink appends, so the new exit is the last element.
                possibleLink = LevelLinks[LevelLinks.Count - 1];
            }
            //Editable but used to be readonly....
            linkTo.DestinationLevel = LevelName;
            linkTo.DestinationMarker = possibleLink.Name;
            possibleLink.DestinationLevel = linkTo.StartLevel;
            possibleLink.DestinationMarker = linkTo.Name;
        }

        internal void ClearLink(string destinationMarker)
        {
            // Every exit with this name loses its destination but stays in the list.
            foreach (var link in LevelLinks)
            {
                if (link.Name == destinationMarker)
                {
                    link.DestinationLevel = "";
                    link.DestinationMarker = "";
                }
            }
        }

        internal Vector2 GetLinkPosition(string destinationMarker)
        {
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                if (LevelLinks[i].Name == destinationMarker)
                {
                    // Returns the centre of that exit's square (x + 10, bottom + 20) for drawing
                    // link lines; an unknown marker falls back to the box centre.
                    return new Vector2(OnScreenRect.X + (i * 30) + 10, OnScreenRect.Bottom + 20);
                }
            }
            return OnScreenRect.Center.ToVector2();
        }

        internal Point GetInLevelLinkPosition(string destinationMarker)
        {
            for (int i = 0; i < LevelLinks.Count; i++)
            {
                if (LevelLinks[i].Name == destinationMarker)
                {
                    return LevelLinks[i].StartPoint;
                }
            }
            // An unknown marker falls back to the map centre, using the same formula as
            // AddLevelLink.
            return new Point((MapWidth / 2) * 64, (MapHeight / 2) * 64);
        }

        internal void RemoveLink(ScriptObject_LevelExit selectedExit)
        {
            // Only this level's list changes; exits on other levels that name the removed exit as
            // their destination marker are left as they are.
            LevelLinks.Remove(selectedExit);
        }
    }
}
