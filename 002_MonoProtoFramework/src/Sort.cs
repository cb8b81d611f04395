using System.Collections.Generic;

namespace MonoProtoFramework
{
	/// <summary>
	/// Something that can be put in order: by a number (SortValue) or by text (SortString), each
	/// asked for under a key naming what to sort on (a column, for tables).
	/// </summary>
	public interface ISortable
	{
		float SortValue(string key = null);
		string SortString(string key = null);
	}

	/// <summary>
	/// A stable merge sort for lists of sortables, so equal items keep their order (elements
	/// drawn in order do not flicker when their values tie).
	/// </summary>
	public static class Sort
	{
		public enum OrderBy
		{
			Ascending,
			Descending,
			SortValue = Ascending
		}

		public enum SortType
		{
			Standard,
			String
		}

		public static void MergeSort<T>(this List<T> list, OrderBy orderBy = OrderBy.Ascending, string key = null, SortType type = SortType.Standard) where T : ISortable
		{
			if (list.Count < 2)
			{
				return;
			}
			T[] items = list.ToArray();
			T[] buffer = new T[items.Length];
			for (int width = 1; width < items.Length; width *= 2)
			{
				for (int start = 0; start < items.Length; start += width * 2)
				{
					int middle = System.Math.Min(start + width, items.Length);
					int end = System.Math.Min(start + width * 2, items.Length);
					int left = start, right = middle, target = start;
					while (left < middle && right < end)
					{
						// Taking from the left on ties keeps the sort stable.
						buffer[target++] = Compare(items[right], items[left], key, type, orderBy) < 0 ? items[right++] : items[left++];
					}
					while (left < middle)
					{
						buffer[target++] = items[left++];
					}
					while (right < end)
					{
						buffer[target++] = items[right++];
					}
				}
				T[] swap = items;
				items = buffer;
				buffer = swap;
			}
			list.Clear();
			list.AddRange(items);
		}

		private static int Compare<T>(T a, T b, string key, SortType type, OrderBy orderBy) where T : ISortable
		{
			int result = type == SortType.String ? string.CompareOrdinal(a.SortString(key), b.SortString(key)) : a.SortValue(key).CompareTo(b.SortValue(key));
			return orderBy == OrderBy.Descending ? -result : result;
		}
	}
}
