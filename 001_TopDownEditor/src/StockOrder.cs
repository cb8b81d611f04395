/*
 * Plain data for a stock order: item ID, count, star rating and delivery time.
 */
namespace TopDownEditor
{
	public class StockOrder
    {
        public int UID;
        public int Count;
        public int StarRating;
        public IngameTime DeliveryTime;
    }
}
