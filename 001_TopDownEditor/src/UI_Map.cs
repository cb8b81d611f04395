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
