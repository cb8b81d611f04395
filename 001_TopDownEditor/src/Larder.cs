using Steamworks;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// Older flat stock format; NewLarder.InitFromOldStock converts it.
    /// </summary>
    public class Larder
    {
        public List<Stock> stock = new List<Stock>();

        /// <summary>
        /// Moves one item of the stock at the index into the player's inventory; a stock that runs
        /// out is dropped from the list.
        /// </summary>
        /// <summary>
        /// Puts one of the item in the stock, on the entry of its ID and rating when there is one.
        /// The larder takes anything.
        /// </summary>
        internal bool TryAdd(PickupableObject item)
        {
            Stock entry = stock.Find(s => s.UID == item.UniqueID && s.StarRating == item.StarRating);
            if (entry != null)
            {
                entry.Count++;
            }
            else
            {
                stock.Add(new Stock(item.UniqueID, item.StarRating));
            }
            return true;
        }

        internal void TakeOneItem(int index)
        {
            if (index < 0 || index >= stock.Count)
            {
                return;
            }
            GameStatePlayGame.player.Inventory.Add(stock[index].GetItem(), true);
            stock[index].Count--;
            if (stock[index].Count <= 0)
            {
                stock.RemoveAt(index);
            }
        }
    }
}
