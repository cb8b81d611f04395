/*
 * Holds two pairs, each joining an integer Point with a Vector2 map position; the empty
 * constructor leaves all four at zero, the other sets them directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class MapScale
    {
        public Point point1;
        public Vector2 mapPos1;
        public Point point2;
        public Vector2 mapPos2;

        public MapScale()
        {
        }

        public MapScale(Point p1, Vector2 mp1, Point p2, Vector2 mp2)
        {
            point1 = p1;
            mapPos1 = mp1;
            point2 = p2;
            mapPos2 = mp2;
        }
    }
}
