/*
 * Records one ledger entry. For sales and purchases, item is an item ID; the negative codes stand
 * for salary, missing orders, departures, declined orders, no service and served patients. Patient
 * entries reuse quantity and itemRating as ailment and cure type. The date is stored as a save
 * string and turned into an IngameTime on first request.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace TopDownEditor
{
	public class ShopTransaction
	{
		/// <summary>
		/// Item IDs are positive, so any negative value is one of the codes below.
		/// </summary>
		public int item;
		public int itemRating;
		public int quantity;

		public int price;
		public int afterBarterPrice;
		public int rep;
		public int tip;
		[XmlAttribute]
		public string day;
		[XmlIgnore]
		private IngameTime time;
		public int Sim=-1;

		//"Repurposed" over time. Now use the same variables to record generic transactions so we can show them on the ledger too
		public string Name;

		// is negative because items have positive ids
		public const int SALARY_CODE = -2;
		public const int MISSINGORDER_CODE = -3;
		public const int WORKERLEFT_CODE = -4;
		public const int BROWSERNOSALE_CODE = -5;
		public const int DECLINEDORDER_CODE = -6;
		public const int NOSERVICE_CODE = -7;
		public const int PATIENTSERVED_CODE = -8;
		public const int BSPLACEBO_CODE = -9;
		public const int APOTH_STOCK_CODE = -10;
		public const int ABSENT_CODE = -11;
		
		[XmlIgnore]
		public int Ailment { get { return quantity; } }
		[XmlIgnore] 
		public int CureType { get { return itemRating; } }

		/// <summary>
		/// The Is properties match item against their code; an item ID never matches.
		/// </summary>
		public bool IsSalary { get { return item == SALARY_CODE; } }
		public bool IsMissingOrder { get { return item == MISSINGORDER_CODE; } }
		public bool IsWorkerLeaving { get { return item == WORKERLEFT_CODE; } }
		public bool IsBrowserLeaving { get { return item == BROWSERNOSALE_CODE; } }
		public bool IsDeclinedOrder { get { return item == DECLINEDORDER_CODE; } }
		public bool IsNoService { get { return item == NOSERVICE_CODE; } }
		public bool IsPatientServed { get { return item == PATIENTSERVED_CODE; } }

		public bool IsYearAbsent { get { return item == ABSENT_CODE; } }

		/// <summary>
		/// Stamps the entry with the current game time in save-string form.
		/// </summary>
		public ShopTransaction()
		{
			day = GameStatePlayGame.GetTimeAsSaveString();
		}

		/// <summary>
		/// Patient and placebo codes are checked first; after that, any positive price is shown as
		/// a sale, so code checks below apply only when the price is zero or negative.
		/// </summary>
		public override string ToString()
		{
			if (IsPatientServed)
			{
				if (price>0)
					return string.Format("Served patient for {0} brass [{1} rep]", price, rep  );
				return string.Format("Served patient placebo failed [{0} rep]", rep );
			}
			else if (item == BSPLACEBO_CODE)
			{
				if (price > 0)
					return string.Format("Served shelf browser junk for {0} brass [{1} rep]", price, rep );
				return string.Format("Served shelf browser junk failed [{0} rep]", rep );
			}
			else
			{
				// The catalogue name is used only when Name is null; a set Name, as in generic
				// entries, replaces it.
				if (price > 0)
				{
					if (Name==null)
					{
						if (LootManager.FullItemLookup.ContainsKey(item)==false)
						{
							return string.Format("Unknown item {0}", item);
						}

						if (afterBarterPrice!=0 && price != afterBarterPrice)
						{
							return string.Format("Sold "+LootManager.FullItemLookup[item].Name+" for " + afterBarterPrice + " brass [Shelf price: " + price + "] [" +
							rep + " rep]");
						}
						else
						{
							return string.Format("Sold {0} for {1} brass [{2} rep]", LootManager.FullItemLookup[item].Name, price, rep);
						}
					}
					else
					{
						return string.Format("Sold " + Name + " for " + price + " brass [" +
							rep + " rep]");
					}
					
				}
				// A salary shows its price as stored, so a negative salary price shows up
				// negative.
				if (IsSalary)
				{
					return price + " brass for " + Name ;
				}
				if (IsMissingOrder)
				{
					return "Missing order [" + rep + " rep]";
				}
				if (IsWorkerLeaving)
				{
					return "Worker left [" + rep + " rep]";
				}
				if (IsBrowserLeaving)
				{
					return "Browser left unsatisfied [" + rep + " rep]";
				}
				if (IsDeclinedOrder)
				{
					return "Declined order [" + rep + " rep]";
				}
				if (IsNoService)
				{
					return "No service [" + rep + " rep]";
				}
				if (LootManager.FullItemLookup.ContainsKey(item) == false)
				{
					return string.Format("Unknown item {0}", item);
				}
				return string.Format("Bought " + LootManager.FullItemLookup[item].Name + " x " + quantity + " for " + (-price) + " brass");
			}
		}

		/// <summary>
		/// The time is parsed from day on the first call and the cached value is returned after
		/// that; it is not serialised.
		/// </summary>
		internal IngameTime GetIngameTime()
		{
			if (time == null)
			{
				time = GameStatePlayGame.ConvertTimeStringToTime(day);
			}
			return time;
		}

		/// <summary>
		/// afterBarterPrice 0 means no barter took place, so the shelf price is used.
		/// </summary>
		internal int GetFinalPrice()
		{
			if (afterBarterPrice != 0)
			{
				return afterBarterPrice;
			}
			return price;
		}
	}
}
