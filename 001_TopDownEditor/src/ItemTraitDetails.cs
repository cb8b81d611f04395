/*
 * Holds an item's tier and list of traits. Change steps a single trait along the ItemTrait enum
 * and clamps the result, GetInfo joins the traits with spaces, and GetTimeForTier computes a time
 * from the tier and a rating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class ItemTraitDetails
	{
		public int UID;
		public int Tier = 1;
		public List<ItemTrait> itemTraits = new List<ItemTrait>();

		/// <summary>
		/// An index past the list is ignored. With five enum values max is 4, so 3 + 4 = 7 clamps
		/// to 4, and a negative result falls back to Accuracy.
		/// </summary>
		internal void Change(int amount, int index)
		{
			if (itemTraits.Count > index)
			{
				int newvalue = (int)itemTraits[index] + amount;
				int max = UtilityFunctions.GetEnumValues(typeof(ItemTrait)).Length-1;

				if (newvalue >= max + 1)
				{
					itemTraits[index] = (ItemTrait)(max);
				}
				else if (newvalue < 0)
				{
					itemTraits[index] = (ItemTrait)ItemTrait.Accuracy;
				}
				else
				{
					itemTraits[index] = (ItemTrait)(newvalue);
				}
			}
		}

		public string GetInfo()
		{
			string toreturn = "";
			for (int i = 0; i < itemTraits.Count; i++)
			{
				toreturn += itemTraits[i] + " ";
			}
			return toreturn;
		}

		/// <summary>
		/// Tier 2 gives 48, any other tier gives 6, and Digestive adds 6 per rating: tier 1 with
		/// rating 2 gives 6 + 12 = 18.
		/// </summary>
		internal int GetTimeForTier(int rating)
		{
			int effect = 0;
			if (itemTraits.Contains(ItemTrait.Digestive))
			{
				effect = 6 * rating;
			}
			if (Tier == 2)
			{
				return 48 + effect;
			}
			else
			{
				return 6 + effect;
			}
		}
	}
}
