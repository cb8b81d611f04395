/*
 * Returns point number index of numPoints spaced evenly around a circle at position; index 1 of 4
 * gives angle π/2, so (X, Y + radius).
 */
using System;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
	public static class CircleMath
	{

		public static Vector2 GetPointOnCircle(Vector2 position, float radius, int index, int numPoints)
		{
			float angle = MathHelper.TwoPi / numPoints * index;
			Vector2 point = Vector2.Zero;
			point.X = (float)Math.Cos(angle) * radius + position.X;
			point.Y = (float)Math.Sin(angle) * radius + position.Y;
			return point;
		}
	}
}
