/*
 * Tests whether Line segments intersect. LineVsLine solves for the point where two segments meet.
 * LineVsRect first checks whether either endpoint lies inside the rectangle, then reuses
 * LineVsLine against the rectangle's four edges.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    public static class Collisions
    {
        /// <summary>
        /// Checks if two lines cross eachother
        /// </summary>
        public static bool LineVsLine(Line line1, Line line2)
        {
            // Ua and Ub are the fractions along line1 and line2 at which the infinite lines meet,
            // and both lying in 0..1 means the segments touch. Example: (0,0)-(2,2) against
            // (0,2)-(2,0) gives a denominator of -8 and Ua = Ub = 0.5.
            float Ua = ((line2.End.X - line2.Start.X) * (line1.Start.Y - line2.Start.Y) - (line2.End.Y - line2.Start.Y) * (line1.Start.X - line2.Start.X)) / ((line2.End.Y - line2.Start.Y) * (line1.End.X - line1.Start.X) - (line2.End.X - line2.Start.X) * (line1.End.Y - line1.Start.Y));
            float Ub = ((line1.End.X - line1.Start.X) * (line1.Start.Y - line2.Start.Y) - (line1.End.Y - line1.Start.Y) * (line1.Start.X - line2.Start.X)) / ((line2.End.Y - line2.Start.Y) * (line1.End.X - line1.Start.X) - (line2.End.X - line2.Start.X) * (line1.End.Y - line1.Start.Y));
            // Parallel segments make the shared denominator zero, so Ua and Ub become infinite or
            // NaN and this test fails.
            if (Ua >= 0f && Ua <= 1f && Ub >= 0f && Ub <= 1f)
                return true;
            return false;
        }

        /// <summary>
        /// Checks if a line is intersecting a rect
        /// </summary>
        public static bool LineVsRect(Line line, Rectangle rect)
        {
            // A segment wholly inside the rectangle crosses no edge, so this endpoint check is
            // what catches it.
            if (rect.Contains(line.Start) || rect.Contains(line.End))
                return true;
            Line right = new Line(rect.Location, new Point(rect.Right, rect.Top));
            if (LineVsLine(line, right))
                return true;
            Line bottom = new Line(new Point(rect.Left, rect.Bottom), new Point(rect.Right, rect.Bottom));
            if (LineVsLine(line, bottom))
                return true;
            Line left = new Line(rect.Location, new Point(rect.Left, rect.Bottom));
            if (LineVsLine(line, left))
                return true;
            Line top = new Line(new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom));
            if (LineVsLine(line, top))
                return true;

            return false;
        }
    }
}
