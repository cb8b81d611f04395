using System;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
	public static class CircleMath
	{

		/// <summary>
		/// Angle = 2π / numPoints × index. With numPoints 4 and index 1, the result is the point at
		/// π/2, which is position + (0, radius). numPoints must not be zero.
		/// </summary>
		public static Vector2 GetPointOnCircle(Vector2 position, float radius, int index, int numPoints)
		{
			float num = 6.28318548f / (float)numPoints * (float)index;
			Vector2 zero = Vector2.Zero;
			zero.X = (float)Math.Cos((double)num) * radius + position.X;
			zero.Y = (float)Math.Sin((double)num) * radius + position.Y;
			return zero;
		}
	}
}
