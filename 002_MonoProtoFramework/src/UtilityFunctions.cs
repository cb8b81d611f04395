using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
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

		public static Point ParsePoint(string input, char separator = ',')
		{
			// Expects "x,y", e.g. "12,-4" gives (12, -4); any other comma count throws, and
			// int.Parse throws on non-numeric parts.
			string[] strsplit = input.Split(new char[] { separator });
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

		/// <summary>
		/// A whole number from min to max inclusive. A bias below 1 favours the low end (0.4 gives
		/// min far more often than max), 1 is even and above 1 favours the high end.
		/// </summary>
		public static int GetBiasedRandomNumber(int min, int max, double bias)
		{
			double roll = Math.Pow(BaseGame.randgenerator.NextDouble(), 1.0 / bias);
			return Math.Min(max, min + (int)(roll * (max - min + 1)));
		}

		/// <summary>One item of the list picked at random (from rng, or BaseGame.randgenerator when none is given); the default value when the list is empty.</summary>
		public static T GetRandomItem<T>(this List<T> list, Random rng = null)
		{
			if (list.Count == 0) return default(T);
			return list[(rng ?? BaseGame.randgenerator).Next(list.Count)];
		}

		/// <summary>
		/// Puts the items in a random order in place (from rng, or BaseGame.randgenerator when none is
		/// given). Taking an IList, it is picked before LINQ's Shuffle, which leaves the list as it is.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list, Random rng = null)
		{
			Random random = rng ?? BaseGame.randgenerator;
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
		}

		/// <summary>
		/// Adds the value to the collection held under the key, making the collection first when
		/// there is none; false when the collection already holds it.
		/// </summary>
		public static bool TryAddToDictionaryCollection<TKey, TCollection, TValue>(this Dictionary<TKey, TCollection> dictionary, TKey key, TValue value)
			where TCollection : ICollection<TValue>, new()
		{
			if (!dictionary.TryGetValue(key, out TCollection collection))
			{
				collection = new TCollection();
				dictionary.Add(key, collection);
			}
			if (collection.Contains(value))
				return false;
			collection.Add(value);
			return true;
		}
		#endregion

		#region Parsing
		// Data files are written with BaseGame.parsingCulture (a '.' decimal point), whatever the
		// machine's own culture.
		public static int ParseInt(this string input)
		{
			return int.Parse(input.Trim(), BaseGame.parsingCulture);
		}

		public static bool TryParseInt(string input, out int result)
		{
			return int.TryParse(input, NumberStyles.Integer, BaseGame.parsingCulture, out result);
		}

		/// <summary>
		/// The value as T: itself, an enum from its name or number, or through Convert (text read with
		/// parsingCulture); null gives default(T). useDefaultOnFail gives default(T) where it would throw.
		/// </summary>
		public static T ConvertTo<T>(this object value, bool useDefaultOnFail = false)
		{
			try
			{
				if (value is T same)
					return same;
				if (value == null)
					return default(T);
				Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
				if (type.IsEnum)
					return (T)Enum.Parse(type, value.ToString(), true);
				return (T)Convert.ChangeType(value, type, BaseGame.parsingCulture);
			}
			catch when (useDefaultOnFail)
			{
				return default(T);
			}
		}

		public static byte ParseByte(this string input)
		{
			return byte.Parse(input.Trim(), BaseGame.parsingCulture);
		}

		public static float ParseFloat(this string input)
		{
			return float.Parse(input.Trim(), BaseGame.parsingCulture);
		}

		public static double ParseDouble(this string input)
		{
			return double.Parse(input.Trim(), BaseGame.parsingCulture);
		}

		/// <summary>
		/// Reads "x,y,width,height", e.g. "10,20,32,16".
		/// </summary>
		public static Rectangle ParseRectangle(string input)
		{
			string[] parts = input.Split(',');
			return new Rectangle(parts[0].ParseInt(), parts[1].ParseInt(), parts[2].ParseInt(), parts[3].ParseInt());
		}

		/// <summary>
		/// Reads "R,G,B" or "R,G,B,A" with values 0-255, as ConvertColorToNiceString writes it.
		/// </summary>
		public static Color ParseColor(string input)
		{
			string[] parts = input.Split(',');
			return new Color(parts[0].ParseInt(), parts[1].ParseInt(), parts[2].ParseInt(), parts.Length > 3 ? parts[3].ParseInt() : 255);
		}

		/// <summary>
		/// Written as "R,G,B,A" with values 0-255, e.g. "255,128,0,255".
		/// </summary>
		public static string ConvertColorToNiceString(this Color color)
		{
			return color.R + "," + color.G + "," + color.B + "," + color.A;
		}

		/// <summary>
		/// Six hex digits RRGGBB, e.g. "FF8000"; alpha is not written.
		/// </summary>
		public static string GetColorHexValue(Color color)
		{
			return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
		}

		/// <summary>
		/// Reads RRGGBB or RRGGBBAA, with or without a leading '#'.
		/// </summary>
		public static Color ParseColorFromHex(string hex)
		{
			hex = hex.Trim().TrimStart('#');
			int value = int.Parse(hex.Substring(0, 6), NumberStyles.HexNumber);
			int alpha = hex.Length >= 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : 255;
			return new Color((value >> 16) & 0xFF, (value >> 8) & 0xFF, value & 0xFF, alpha);
		}
		#endregion

		#region Enums and types
		public static string[] GetEnumValues(Type enumType)
		{
			return Enum.GetNames(enumType);
		}

		public static T[] GetEnumValues<T>() where T : struct, Enum
		{
			return (T[])Enum.GetValues(typeof(T));
		}

		public static List<string> GetEnumValueList(Type enumType)
		{
			return new List<string>(Enum.GetNames(enumType));
		}

		/// <summary>
		/// Steps an enum value by change, wrapping round at either end, e.g. the last value + 1
		/// gives the first. Assumes the values run 0, 1, 2... in order.
		/// </summary>
		public static int AdjustEnum<T>(int value, int change) where T : struct, Enum
		{
			int count = Enum.GetValues(typeof(T)).Length;
			return ((value + change) % count + count) % count;
		}

		public static T TryGetAttribute<T>(this MemberInfo member, bool inherit = false) where T : Attribute
		{
			return (T)Attribute.GetCustomAttribute(member, typeof(T), inherit);
		}

		/// <summary>
		/// The concrete classes deriving from T in T's assembly.
		/// </summary>
		static IEnumerable<Type> GetSubclasses<T>()
		{
			return typeof(T).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t != typeof(T));
		}

		/// <summary>
		/// The names of the concrete classes deriving from T, sorted, e.g. for a type dropdown.
		/// </summary>
		public static List<string> GetEnumerableOfType<T>() where T : class
		{
			return GetSubclasses<T>().Select(t => t.Name).OrderBy(n => n).ToList();
		}

		/// <summary>
		/// Records an error for each concrete subclass of T that T does not name in an
		/// [XmlInclude], since the XmlSerializer cannot save or load those.
		/// </summary>
		public static void CheckXmlIncludesAllTypes<T>()
		{
			HashSet<Type> included = new HashSet<Type>(typeof(T).GetCustomAttributes<XmlIncludeAttribute>(true).Select(a => a.Type));
			foreach (Type t in GetSubclasses<T>())
			{
				if (!included.Contains(t))
					BaseGame.RecordError("XmlInclude missing on " + typeof(T).Name + " for " + t.Name);
			}
		}

		/// <summary>
		/// Records an error for each concrete subclass of T without a parameterless constructor, since
		/// the loaders create them by type before reading their data.
		/// </summary>
		public static void CheckDefaultConstructorIncludesAllTypes<T>()
		{
			foreach (Type t in GetSubclasses<T>())
			{
				if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
					BaseGame.RecordError("No default constructor on " + t.Name + " (a " + typeof(T).Name + ")");
			}
		}
		#endregion
	}
}
