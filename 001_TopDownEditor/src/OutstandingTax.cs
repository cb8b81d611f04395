/*
 * Counts the tax years owed for taxed items, deaths and children growing up. GetTaxAmount sums all
 * three, and TakeOneTaxYear pays off one year at a time.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
	public class OutstandingTax
	{
		public List<FWTaxedItem> TaxedItems = new List<FWTaxedItem>();
		public int deaths;
		public int growUp;
		public int simplewoodChances;
		public int midwoodChances;
		public int toughwoodChances;

		public List<FWTaxedItem> TaxedItemsWithYearLeft()
		{
			List<FWTaxedItem> list = new List<FWTaxedItem>();
			foreach(FWTaxedItem item in this.TaxedItems)
			{
				if(item.years>0)
				{
					list.Add(item);
				}
			}
			return list;
		}

		// Returns the total number of years needing to be paid
		internal int GetTaxAmount()
		{
			int sum = 0;
			for (int i = 0; i < this.TaxedItems.Count; i++)
			{
				sum += this.TaxedItems[i].years;
			}
			return this.deaths + this.growUp + sum;
		}

		/// <summary>
		/// Pays in a fixed order: grow-ups first, then the first item with years left, then deaths.
		/// Each call removes one year, or nothing when everything is zero.
		/// </summary>
		internal void TakeOneTaxYear()
		{
			if (this.growUp > 0)
			{
				this.growUp--;
			}else
			{
				foreach(FWTaxedItem item in this.TaxedItems)
				{
					if(item.years>0)
					{
						item.years--;
						return;
					}
				}

				if(this.deaths > 0)
				{
					this.deaths--;
					return ;
				}
			}
		}

		/// <summary>
		/// The three wood-chance counters are left unchanged here.
		/// </summary>
		internal void Reset()
		{
			this.deaths = 0;
			this.growUp = 0;
			this.TaxedItems.Clear();
		}
	}

	public class FWTaxedItem
	{
		public int years;
		public string name;

		public FWTaxedItem(string key, int years)
		{
			this.years = years;
			this.name = key;
		}
		public FWTaxedItem()
		{

		}
	}
}
