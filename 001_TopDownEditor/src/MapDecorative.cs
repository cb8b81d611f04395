/*
 * Holds a list of map decorations and draws each one in list order, passing the same screen offset
 * to every decoration's own Draw.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    public class MapDecorative
    {
        public List<MapDecoration> decorations = new List<MapDecoration>();

        public MapDecorative()
        { }

        public void Draw(BaseGame game, Point offset)
        {
            foreach (MapDecoration decoration in decorations)
            {
                decoration.Draw(game, offset);
            }
        }
    }
}
