/*
 * Stores a segment's two endpoints as Vector2; the Point constructor converts integer corners such
 * as those of a Rectangle.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public struct Line
    {
        public Vector2 Start;
        public Vector2 End;

        public Line(Point start, Point end)
        {
            Start = start.ToVector2();
            End = end.ToVector2();
        }
        public Line(Vector2 start, Vector2 end)
        {
            Start = start;
            End = end;
        }
    }
}
