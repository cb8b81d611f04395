/*
 * A value type that pairs an item lookup with an integer star rating.
 */
namespace TopDownEditor
{
    public struct CompetitionPrize
    {
        public ItemLookup Item;
        public int StarRating;
    }
}
