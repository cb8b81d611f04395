using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    /// <summary>
    /// World map screen that draws area nodes and the player's notes.
    /// </summary>
    public class UI_Map : UI_ScreenBase
    {
        internal List<MapNode> mapNodes = new List<MapNode>();
        /// <summary>
        /// The overview whose places the map shows, and the screen point the world map's nodes
        /// are drawn from (each at half its position), level with the local map's grid.
        /// </summary>
        internal OverviewMapSelector associatedOverview;
        internal Point worldMapOffset = new Point(180, 80);
        /// <summary>The world map is shown; LocalMapOptionAvailable lets the player switch to the local map.</summary>
        internal bool ShowWorldMap;
        internal bool LocalMapOptionAvailable = true;

        public UI_Map(PlayerEntity parent) : base(parent)
        {
            // Index matters: links below use list positions 0 to 2.
            mapNodes.Add(new MapNode(new Point(20, 400), "???"));
            mapNodes.Add(new MapNode(new Point(20, 300), "Willowdown Farm"));
            mapNodes.Add(new MapNode(new Point(20, 200), "Dreamers Nook"));

            // The farm links both ways to the nook but only one way to the "???" node.
            mapNodes[1].Links.Add(mapNodes[2]);
            mapNodes[1].Links.Add(mapNodes[0]);
            mapNodes[2].Links.Add(mapNodes[1]);
        }

        public UI_Map(PlayerEntity parent, OverviewMapSelector overview) : this(parent)
        {
            associatedOverview = overview;
        }

        internal override void Update()
        {
            BaseGame.EnableBlur = true;

            foreach (MapNode mn in mapNodes)
            {
                // The collision border is set up once, only for the node for the current map.
                if (mn.IsCurrentMap() && !mn.UpdatedCollision)
                {
                    mn.SetupCollisionBorder();
                }
            }
        }

        internal override void Draw(BaseGame game)
        {
            foreach (MapNode m in mapNodes)
            {
                m.Draw(game);
            }

            foreach (MapNote note in _parent.Notes)
            {
                // Notes are drawn as gold rectangles over their areas.
                game.DrawColoredRectangle(note.Area, Color.Gold); 
            }
        }

        internal override void ResolutionChange()
        {
        }

        /// <summary>The name of the place with the map ID, in a box by the mouse.</summary>
        internal void DrawLocationInfoBox(BaseGame game, int mapID)
        {
            MapNode node = mapNodes.Find(m => m.MapID == mapID);
            if (node != null)
            {
                game.DrawStringInBox(node.Name, BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(24, 0));
            }
        }

        /// <summary>How to close the map, at the bottom of the screen.</summary>
        internal void DrawControls(BaseGame game)
        {
            UI_Helpers.DrawControlIndicator(game, BaseGame.LastUsedController ? "B" : "RMB", "Close", new Point(BaseGame.CameraWindowRect.Width - 200, BaseGame.CameraWindowRect.Height - 60));
        }

        /// <summary>The map's title at the top of the screen.</summary>
        internal void DrawHeader(BaseGame game)
        {
            game.DrawOutlinedString(ShowWorldMap ? "World Map" : "Local Map", new Vector2(worldMapOffset.X, 10), Color.Gold, Color.Black, GlobalFonts.HeadingsFont);
        }

        /// <summary>
        /// Passes a position to the current map's node so it can uncover the sectors around it.
        /// </summary>
        internal void UpdateMapSectors(Point center)
        {
            foreach (MapNode m in mapNodes)
            {
                if (m.IsCurrentMap())
                {
                    m.CheckForUncover(center);
                }
            }
        }
    }
}
