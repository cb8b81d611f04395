using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// Vector and angle helpers. Angles in degrees are measured as on screen: 0 points right
    /// and positive angles turn clockwise (y grows downwards).
    /// </summary>
    public static class VectorMath
    {
        public static float ConvertAngleToRadians(float degrees)
        {
            return MathHelper.ToRadians(degrees);
        }

        /// <summary>
        /// The angle of a vector in degrees, in 0..360. Callers pass the flag either way and all
        /// read the same range (the direction sectors compare against 135, 225 and 315).
        /// </summary>
        public static float GetAngleForVectorInDegrees(this Vector2 vector, bool positiveOnly = true)
        {
            float degrees = MathHelper.ToDegrees((float)Math.Atan2(vector.Y, vector.X));
            if (degrees < 0)
                degrees += 360f;
            return degrees;
        }

        public static Vector2 GetVectorForAngleInDegreesAndLength(float length, float degrees)
        {
            return Move(ConvertAngleToRadians(degrees), length);
        }

        public static Vector2 GetPositionOnCircle(Vector2 center, float degrees, float radius)
        {
            return center + GetVectorForAngleInDegreesAndLength(radius, degrees);
        }

        /// <summary>
        /// The angle in radians of the line from one point to another.
        /// </summary>
        public static float AngleBetween(this Vector2 from, Vector2 to)
        {
            return (float)Math.Atan2(to.Y - from.Y, to.X - from.X);
        }

        /// <summary>
        /// The step of the given length in the direction of an angle in radians.
        /// </summary>
        public static Vector2 Move(float radians, float length)
        {
            return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians)) * length;
        }

        /// <summary>
        /// Moves a value towards a target through a velocity: the velocity eases towards
        /// (target - current) * speed by friction (1 takes it at once), is held between minSpeed
        /// and maxSpeed, and is added to the value.
        /// </summary>
        public static Vector2 VelocityMove(this Vector2 current, Vector2 target, ref Vector2 velocity, float speed = 0.1f, float friction = 1f, float maxSpeed = float.MaxValue, float minSpeed = 0)
        {
            velocity = Vector2.Lerp(velocity, (target - current) * speed, friction);
            float length = velocity.Length();
            if (length > maxSpeed)
                velocity *= maxSpeed / length;
            else if (length > 0 && length < minSpeed)
                velocity *= minSpeed / length;
            return current + velocity;
        }

        /// <summary>
        /// The one-value form of VelocityMove.
        /// </summary>
        public static float VelocityMove(float current, float target, ref float velocity, float speed = 0.1f, float maxSpeed = float.MaxValue, float friction = 1f)
        {
            velocity = MathHelper.Lerp(velocity, (target - current) * speed, friction);
            velocity = MathHelper.Clamp(velocity, -maxSpeed, maxSpeed);
            return current + velocity;
        }

        /// <summary>
        /// A point on the cubic Bezier curve p0..p3 at t in 0..1.
        /// </summary>
        public static Vector2 GetPointOnBezierSpline(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            float u = 1 - t;
            return u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
        }

        /// <summary>
        /// Whether segment a1-a2 crosses segment b1-b2; if so, intersection is the crossing point
        /// and distance how far along a1-a2 it lies, from 0 at a1 to 1 at a2.
        /// </summary>
        public static bool DoLinesIntersect(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out double distance, ref Vector2 intersection)
        {
            distance = 0;
            Vector2 r = a2 - a1;
            Vector2 s = b2 - b1;
            float denominator = r.X * s.Y - r.Y * s.X;
            if (denominator == 0)
                return false;
            float t = ((b1.X - a1.X) * s.Y - (b1.Y - a1.Y) * s.X) / denominator;
            float u = ((b1.X - a1.X) * r.Y - (b1.Y - a1.Y) * r.X) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
                return false;
            intersection = a1 + t * r;
            distance = t;
            return true;
        }

        public static Point RoundToPoint(this Vector2 vector)
        {
            return new Point((int)Math.Round(vector.X), (int)Math.Round(vector.Y));
        }

        /// <summary>
        /// The 3D step of the given length along an angle in degrees turning about the up (Y)
        /// axis, 0 pointing along X (the angle of GetVectorForAngleInDegreesAndLength, on the
        /// ground plane X, Z).
        /// </summary>
        public static Vector3 GetVector3ForAngleInDegreesAndLength(float length, float degrees)
        {
            Vector2 flat = GetVectorForAngleInDegreesAndLength(length, degrees);
            return new Vector3(flat.X, 0, flat.Y);
        }
    }
}
