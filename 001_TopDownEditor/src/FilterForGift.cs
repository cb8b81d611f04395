/*
 * Lists gift filters, from ANY to QUERY, with no MAX value.
 */
namespace TopDownEditor
{
    public enum FilterForGift
    {
        ANY,
        SEEDS,
        FOOD,
        COOK_FOOD,
        QUERY
    };
}
