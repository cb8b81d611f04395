using System.Collections.Generic;

namespace TopDownEditor
{
	/// <summary>
	/// Count and StarRating are copied from the source, so later changes to the source don't affect
	/// this stock.
	/// </summary>
	public class Stock
    {
        public int UID;
        public int Count;
        public int StarRating = 1;

		public Stock()
		{

		}

		public Stock(int id, int rating, int count = 1)
		{
			UID = id;
			StarRating = rating;
			Count = count;
		}

		public Stock(ItemLookup id, int rating, int count = 1)
		{
			UID = (int)id;
			StarRating = rating;
			Count = count;
		}

		public Stock(PickupableObject pickup)
		{
			UID = pickup.UniqueID;
			StarRating = pickup.StarRating;
			Count = pickup.Count;
		}

		public Stock(ItemRequest itemreq)
		{
			UID = itemreq.UID;
			StarRating = itemreq.StarRating;
			Count = itemreq.Count;
		}

		/// <summary>
		/// These lookups index FullItemLookup directly, so an unknown UID throws
		/// KeyNotFoundException.
		/// </summary>
		internal int GetItemSprite()
		{
			return LootManager.FullItemLookup[UID].spriteIdx;
		}

		internal int GetIngameSprite()
		{
			return LootManager.FullItemLookup[UID].inGameSpriteIdx;
		}

		internal string GetItemName()
		{
			return LootManager.FullItemLookup[UID].Name;
		}

		internal PickupableObject GetItem()
		{
			return LootManager.GetNewPickupableBasedOnID(UID, StarRating);
		}

		internal int GetSingleCost()
		{
			return LootManager.FullItemLookup[UID].GetOrderCostBasedOnRating(StarRating);
		}

		/// <summary>
		/// StarRating is left unchanged. A UID of 0 together with a Count of 0 marks the slot as
		/// empty.
		/// </summary>
		internal void Clear()
		{
			UID = 0;
			Count = 0;
		}

		/// <summary>
		/// The catalogue entry of the item, not a new one.
		/// </summary>
		internal PickupableObject GetLookupItem()
		{
			return LootManager.FullItemLookup[UID];
		}

		/// <summary>
		/// Gives the player Count items of the stock, and empties it.
		/// </summary>
		internal void AddPickupsToPlayer()
		{
			for (int i = 0; i < Count; i++)
			{
				GameStatePlayGame.player.Inventory.Add(GetItem(), true);
			}
			Clear();
		}

		/// <summary>
		/// Takes Count items of the stock from the player, as many as they have at its rating.
		/// </summary>
		internal void TakePickupsFromPlayer()
		{
			for (int i = 0; i < Count; i++)
			{
				if (!GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(UID, StarRating))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Merges stocks of the same item and rating, drops empty ones, and orders the rest by item
		/// and then best rating first.
		/// </summary>
		internal static void CompactAndOrderListOfStock(List<Stock> stocks)
		{
			List<Stock> compacted = new List<Stock>();
			foreach (Stock stock in stocks)
			{
				if (stock.Count <= 0)
				{
					continue;
				}
				Stock same = compacted.Find(held => held.UID == stock.UID && held.StarRating == stock.StarRating);
				if (same != null)
				{
					same.Count += stock.Count;
				}
				else
				{
					compacted.Add(new Stock(stock.UID, stock.StarRating, stock.Count));
				}
			}
			compacted.Sort((a, b) => a.UID != b.UID ? a.UID.CompareTo(b.UID) : b.StarRating.CompareTo(a.StarRating));
			stocks.Clear();
			stocks.AddRange(compacted);
		}
	}
}
