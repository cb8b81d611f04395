using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
	public static class UtilityFunctions
	{
		public static string GetFilenamePath(string filename, string datadirectory, string devdirectory)
		{
			//Test Release Directory
			if (File.Exists(Path.Combine(datadirectory, filename)))
			{
				return Path.Combine(datadirectory, filename);
			}
			else //Test Development Directory
			{
				if (File.Exists(Path.Combine(devdirectory, filename)))
				{
					return Path.Combine(devdirectory, filename);
				}
				else throw new Exception("File not found: " + filename + "\nShould probably be in " + Path.Combine(Directory.GetCurrentDirectory(), datadirectory));
			}
		}

		public static Point ParsePoint(string input)
		{
			// Expects "x,y", e.g. "12,-4" gives (12, -4); any other comma count throws, and
			// int.Parse throws on non-numeric parts.
			string[] strsplit = input.Split(new char[] { ',' });
			if (strsplit.Length == 2)
			{
				return new Point(int.Parse(strsplit[0]), int.Parse(strsplit[1]));
			}
			else throw new Exception("Couldn't convert to point, incorrect number of params");
		}

		/// <summary>
		/// Gets the encompassing depth of the intersection.
		/// </summary>
		public static Vector2 GetIntersectionDepth(this Rectangle rectA, Rectangle rectB)
		{
			// Calculate half sizes.
			float halfWidthA = rectA.Width / 2.0f;
			float halfHeightA = rectA.Height / 2.0f;
			float halfWidthB = rectB.Width / 2.0f;
			float halfHeightB = rectB.Height / 2.0f;

			// Calculate centers.
			Vector2 centerA = new Vector2(rectA.Left + halfWidthA, rectA.Top + halfHeightA);
			Vector2 centerB = new Vector2(rectB.Left + halfWidthB, rectB.Top + halfHeightB);

			// Calculate current and minimum-non-intersecting distances between centers.
			float distanceX = centerA.X - centerB.X;
			float distanceY = centerA.Y - centerB.Y;
			float minDistanceX = halfWidthA + halfWidthB;
			float minDistanceY = halfHeightA + halfHeightB;

			// If we are not intersecting at all, return (0, 0).
			if (Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
				return Vector2.Zero;

			// Calculate and return intersection depths.
			float depthX = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
			float depthY = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;
			return new Vector2(depthX, depthY);
		}


		#region Random Generators
		public static Vector2 GetRandomPositionInBox(Rectangle location)
		{
			// Next(n) excludes n, so X stays in [X, X + Width - 1]; a zero or negative size
			// throws.
			return new Vector2(location.X + BaseGame.randgenerator.Next(location.Width), location.Y + BaseGame.randgenerator.Next(location.Height));
		}
		#endregion
	}
}
