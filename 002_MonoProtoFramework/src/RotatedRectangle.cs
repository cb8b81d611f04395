/*
 * A rectangle turned about a pivot that is its top-left plus Origin. Each corner is found on every
 * call by rotating the unrotated corner around that pivot. Intersects gathers the four rotated
 * corners of both rectangles and runs a separating-axis test on them. The fields are public and
 * mutable, and Origin is set only in the constructor, so the Width and Height setters leave it
 * unchanged.
 */
using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// A rectangle turned by Rotation (radians) around Origin, a point given in pixels from the
    /// rectangle's upper left corner (the centre unless set).
    /// </summary>
    public class RotatedRectangle
    {
        public Rectangle CollisionRectangle;
        public float Rotation;
        public Vector2 Origin;

        public RotatedRectangle(Rectangle rectangle, float initialRotation)
        {
            CollisionRectangle = rectangle;
            Rotation = initialRotation;
            // Integer division: a width of 5 puts the origin at 2, not 2.5.
            Origin = new Vector2(rectangle.Width / 2, rectangle.Height / 2);
        }

        public int X { get { return CollisionRectangle.X; } set { CollisionRectangle.X = value; } }
        public int Y { get { return CollisionRectangle.Y; } set { CollisionRectangle.Y = value; } }
        public int Width { get { return CollisionRectangle.Width; } set { CollisionRectangle.Width = value; } }
        public int Height { get { return CollisionRectangle.Height; } set { CollisionRectangle.Height = value; } }

        public Vector2 UpperLeftCorner() { return RotatePoint(new Vector2(X, Y)); }
        public Vector2 UpperRightCorner() { return RotatePoint(new Vector2(X + Width, Y)); }
        public Vector2 LowerLeftCorner() { return RotatePoint(new Vector2(X, Y + Height)); }
        public Vector2 LowerRightCorner() { return RotatePoint(new Vector2(X + Width, Y + Height)); }

        private Vector2 RotatePoint(Vector2 point)
        {
            Vector2 pivot = new Vector2(X, Y) + Origin;
            // CreateRotationZ maps (x, y) to (x cos - y sin, x sin + y cos); with y pointing down,
            // a positive Rotation turns clockwise on screen.
            return pivot + Vector2.Transform(point - pivot, Matrix.CreateRotationZ(Rotation));
        }

        private Vector2[] Corners()
        {
            // The corners go round the perimeter, so [1]-[0] and [3]-[0] are the two edge
            // directions.
            return new Vector2[] { UpperLeftCorner(), UpperRightCorner(), LowerRightCorner(), LowerLeftCorner() };
        }

        public bool Intersects(Rectangle rectangle)
        {
            // An axis-aligned rectangle is tested as a rotated one with no rotation.
            return Intersects(new RotatedRectangle(rectangle, 0f));
        }

        /// <summary>
        /// Separating axis test: the two overlap unless their corners fall apart along one of
        /// the four edge directions.
        /// </summary>
        public bool Intersects(RotatedRectangle other)
        {
            Vector2[] mine = Corners();
            Vector2[] theirs = other.Corners();
            // Two axes per rectangle suffice because opposite edges are parallel.
            Vector2[] axes = { mine[1] - mine[0], mine[3] - mine[0], theirs[1] - theirs[0], theirs[3] - theirs[0] };
            foreach (Vector2 axis in axes)
            {
                // A zero-width or zero-height rectangle gives a zero axis; every projection on it
                // would be 0, so the axis is skipped.
                if (axis == Vector2.Zero)
                    continue;
                float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
                foreach (Vector2 corner in mine)
                {
                    // The axes are not normalised; both rectangles' projections scale by the same
                    // length, so the comparison still holds.
                    float d = Vector2.Dot(corner, axis);
                    minA = Math.Min(minA, d);
                    maxA = Math.Max(maxA, d);
                }
                foreach (Vector2 corner in theirs)
                {
                    float d = Vector2.Dot(corner, axis);
                    minB = Math.Min(minB, d);
                    maxB = Math.Max(maxB, d);
                }
                // The comparison is strict, so rectangles that only touch along an edge count as
                // overlapping.
                if (maxA < minB || maxB < minA)
                    return false;
            }
            return true;
        }
    }
}
