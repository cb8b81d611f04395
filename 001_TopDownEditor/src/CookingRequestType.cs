/*
 * Lists the kinds of cooking request; MAX comes last, and its value 8 equals the number of kinds
 * before it.
 */
namespace TopDownEditor
{
    public enum CookingRequestType
    {
        ANY,
        CONTAINS_FRUIT_VEG,
        CONTAINS_FISH,
        CONTAINS_TURNIP,
        PIE,

        SPECIFIC_ITEM,
        FISH,
        HAS_TRAIT,

        MAX,
    }
}
