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

		public Stock(int id, int rating, int count)
		{
			UID = id;
			StarRating = rating;
			Count = count;
		}

		public Stock(ItemLookup id, int rating, int count)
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
	}
}
