/*
 * Tests whether two sprites overlap pixel by pixel, works out the axis-aligned box a transformed
 * rectangle covers, and tests whether a 3D line segment crosses an axis-aligned box. Both pixel
 * tests expect each Color array to hold its sprite row by row, width entries per row, and count a
 * pixel as solid when its alpha is not zero. CheckLineBox is the entry point of the segment test:
 * it rejects segments wholly outside one face, then uses GetIntersection to find where the segment
 * meets each face plane and InBox to check that point lies on the face.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace MonoProtoFramework
{
    public static class CollisionDetection
    {

        /// <summary>
        /// The rectangles are untransformed screen or world bounds whose size matches each sprite's
        /// array; only the shared region is scanned.
        /// </summary>
        public static bool IntersectPixels(
            Rectangle rectangleA, Color[] dataA,
            Rectangle rectangleB, Color[] dataB)
        {

            // Find the bounds of the rectangle intersection
            int top = Math.Max(rectangleA.Top, rectangleB.Top);
            // If the rectangles do not overlap, bottom <= top or right <= left, so the loops never
            // run and the method returns false.
            int bottom = Math.Min(rectangleA.Bottom, rectangleB.Bottom);
            int left = Math.Max(rectangleA.Left, rectangleB.Left);
            int right = Math.Min(rectangleA.Right, rectangleB.Right);

            // Check every point within the intersection bounds
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    // Get the color of both pixels at this point
                    Color colorA = dataA[(x - rectangleA.Left) +
                                         (y - rectangleA.Top) * rectangleA.Width];
                    // The index is the pixel's offset from its own rectangle's corner, row times
                    // width plus column; e.g. x=12, y=7 in a rectangle at (10,5) of width 4 gives
                    // 2 + 2*4 = 10.
                    Color colorB = dataB[(x - rectangleB.Left) +
                                         (y - rectangleB.Top) * rectangleB.Width];

                    // If both pixels are not completely transparent,
                    if (colorA.A != 0 && colorB.A != 0)
                    {
                        // then an intersection has been found 
                        return true;
                    }
                }
            }

            // No intersection found
            return false;

        }
        /// <summary>
        /// Each transform maps the sprite's local pixel coordinates to world space; rotated or
        /// scaled sprites are handled by walking every pixel of A and finding where it lands in B.
        /// </summary>
        public static bool IntersectPixels(
            Matrix transformA, int widthA, int heightA, Color[] dataA,
            Matrix transformB, int widthB, int heightB, Color[] dataB)
        {
            // Going into world space with A's transform and back out with B's inverse gives B's
            // local coordinates for any pixel of A.
            Matrix transformAToB = transformA * Matrix.Invert(transformB);

            // The change in B's coordinates for one step along A's row or column is constant, so
            // positions are advanced by addition instead of a matrix multiply per pixel.
            Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, transformAToB);
            Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, transformAToB);

            Vector2 yPosInB = Vector2.Transform(Vector2.Zero, transformAToB);

            for (int yA = 0; yA < heightA; yA++)
            {
                Vector2 posInB = yPosInB;

                for (int xA = 0; xA < widthA; xA++)
                {
                    // Rounding picks the nearest pixel of B; pixels of A that land outside B are
                    // skipped rather than read.
                    int xB = (int)Math.Round(posInB.X);
                    int yB = (int)Math.Round(posInB.Y);

                    if (0 <= xB && xB < widthB &&
                        0 <= yB && yB < heightB)
                    {
                        Color colourA = dataA[xA + yA * widthA];
                        Color colourB = dataB[xB + yB * widthB];

                        if (colourA.A != 0 && colourB.A != 0)
                        {
                            return true;
                        }
                    }

                    posInB += stepX;
                }

                yPosInB += stepY;
            }

            return false;
        }

        #region Bounding Rectangles with Transformations

        /// <summary>
        /// Returns the bounding rectangle of this rectangle after it is transformed by the specified matrix.        /// 
        /// </summary>
        public static Rectangle CalculateBoundingRectangle(
            Rectangle rectangle, Matrix transform)
        {
            // Get all four corners in local space
            Vector2 leftTop = new Vector2(rectangle.Left, rectangle.Top);
            // All four corners are needed because a rotation can send any of them to the extreme.
            Vector2 rightTop = new Vector2(rectangle.Right, rectangle.Top);
            Vector2 leftBottom = new Vector2(rectangle.Left, rectangle.Bottom);
            Vector2 rightBottom = new Vector2(rectangle.Right, rectangle.Bottom);

            // Transform all four corners into work space
            Vector2.Transform(ref leftTop, ref transform, out leftTop);
            Vector2.Transform(ref rightTop, ref transform, out rightTop);
            Vector2.Transform(ref leftBottom, ref transform, out leftBottom);
            Vector2.Transform(ref rightBottom, ref transform, out rightBottom);

            // Find the minimum and maximum extents of the rectangle in world space
            Vector2 min = Vector2.Min(Vector2.Min(leftTop, rightTop),
                                      Vector2.Min(leftBottom, rightBottom));
            // The result is the smallest axis-aligned box around the corners; the int casts
            // truncate toward zero. For a 10 by 20 rectangle at the origin rotated a quarter turn,
            // the corners land at about (0,0), (0,10), (-20,0) and (-20,10), giving a box at
            // (-20,0) of size 20 by 10.
            Vector2 max = Vector2.Max(Vector2.Max(leftTop, rightTop),
                                      Vector2.Max(leftBottom, rightBottom));

            // Return that as a rectangle
            return new Rectangle((int)min.X, (int)min.Y,
                                 (int)(max.X - min.X), (int)(max.Y - min.Y));
        }



        /// <summary>
        /// Returns the bounding rectangle of this rectangle after it is transformed by the specified angle and position.        /// 
        /// </summary>
        public static Rectangle CalculateBoundingRectangle(
            Rectangle rectangle, float angle_radians, Vector3 position)
        {
            // Transform all four corners into work space
            Matrix trans = Matrix.CreateRotationZ(angle_radians) *
                Matrix.CreateTranslation(position);

            // Rotation comes first, so the rectangle turns about its local origin, not its centre,
            // and is then moved to position.
            return CalculateBoundingRectangle(rectangle, trans);
        }



        #endregion

        #region Check Line Segment Intersection with Bounding Box

        /// <summary>
        /// fDst1 and fDst2 are the signed distances of P1 and P2 from a plane; Hit is linearly
        /// interpolated at the sign change. With -2 and 6 the fraction is 2/8 = 0.25 of the way
        /// from P1.
        /// </summary>
        public static bool GetIntersection(float fDst1, float fDst2, Vector3 P1, Vector3 P2, out Vector3 Hit)
        {
            Hit = Vector3.Zero;

            // Same signs, or either distance zero, means the segment does not cross the plane
            // strictly, so no hit.
            if ((fDst1 * fDst2) >= 0.0f) return false;
            if (fDst1 == fDst2) return false;

            Hit = P1 + (P2 - P1) * (-fDst1 / (fDst2 - fDst1));

            return true;
        }
        /// <summary>
        /// Axis names the face the hit lies on: 1 for an X face, checking Y and Z; 2 for a Y face,
        /// checking X and Z; 3 for a Z face, checking X and Y. Y bounds are inclusive, the others
        /// strict.
        /// </summary>
        public static bool InBox(Vector3 Hit, Vector3 Box1, Vector3 Box2, int Axis)
        {
            if (Axis == 1 && Hit.Z > Box1.Z && Hit.Z < Box2.Z && Hit.Y >= Box1.Y && Hit.Y <= Box2.Y) return true;
            if (Axis == 2 && Hit.Z > Box1.Z && Hit.Z < Box2.Z && Hit.X > Box1.X && Hit.X < Box2.X) return true;
            if (Axis == 3 && Hit.X > Box1.X && Hit.X < Box2.X && Hit.Y >= Box1.Y && Hit.Y <= Box2.Y) return true;

            return false;
        }

        /// <summary>
        /// Check if a line passes through a bounding box. If it does, the collision point is passed back in the Hit vector        /// 
        /// </summary>
        public static bool CheckLineBox(Vector3 Box1, Vector3 Box2, Vector3 Line1, Vector3 Line2, out Vector3 Hit)
        {
            Hit = Vector3.Zero;

            // Box1 is the minimum corner and Box2 the maximum; a segment with both ends beyond the
            // same face cannot touch the box.
            if ((Line2.X < Box1.X) && (Line1.X < Box1.X)) return false;
            if ((Line2.X > Box2.X) && (Line1.X > Box2.X)) return false;

            if ((Line2.Y < Box1.Y) && (Line1.Y < Box1.Y)) return false;
            if ((Line2.Y > Box2.Y) && (Line1.Y > Box2.Y)) return false;

            if ((Line2.Z < Box1.Z) && (Line1.Z < Box1.Z)) return false;
            if ((Line2.Z > Box2.Z) && (Line1.Z > Box2.Z)) return false;

            // A segment starting inside the box reports its start point as the hit.
            if (Line1.X > Box1.X && Line1.X < Box2.X &&
                Line1.Y >= Box1.Y && Line1.Y <= Box2.Y &&
                Line1.Z > Box1.Z && Line1.Z < Box2.Z)
            {
                Hit = Line1;
                return true;
            }

            // Faces are tried in order min X, min Y, min Z, max X, max Y, max Z, and the first
            // that succeeds supplies Hit, which need not be the crossing nearest Line1.
            if (GetIntersection(Line1.X - Box1.X, Line2.X - Box1.X, Line1, Line2, out Hit) && InBox(Hit, Box1, Box2, 1)
              || (GetIntersection(Line1.Y - Box1.Y, Line2.Y - Box1.Y, Line1, Line2, out Hit) && InBox(Hit, Box1, Box2, 2))
              || (GetIntersection(Line1.Z - Box1.Z, Line2.Z - Box1.Z, Line1, Line2, out Hit) && InBox(Hit, Box1, Box2, 3))
              || (GetIntersection(Line1.X - Box2.X, Line2.X - Box2.X, Line1, Line2, out Hit) && InBox(Hit, Box1, Box2, 1))
              || (GetIntersection(Line1.Y - Box2.Y, Line2.Y - Box2.Y, Line1, Line2, out Hit) && InBox(Hit, Box1, Box2, 2))
              || (GetIntersection(Line1.Z - Box2.Z, Line2.Z - Box2.Z, Line1, Line2, out Hit) && InBox(Hit, Box1, Box2, 3))) return true;

            // On false, Hit may still hold a point computed for a face that failed InBox, so
            // callers should read it only on true.
            return false;
        }


        #endregion

    }

}
