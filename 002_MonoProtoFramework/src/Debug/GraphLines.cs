/*
 * Holds the two end points of one graph segment in screen pixels; GraphSeries shifts these fields
 * in place.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    public class GraphLines
    {
        public Vector2 begin;
        public Vector2 end;
        public GraphLines(Vector2 b, Vector2 e)
        {
            begin = b;
            end = e;
        }
    }
}
