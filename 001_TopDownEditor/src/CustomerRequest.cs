/*
 * Lists what a customer may request; NONE is the zero default value.
 */
namespace TopDownEditor
{
    public enum CustomerRequest
    {
        NONE,
        PLACE_ORDER,
        PICKUP_ORDER,
        BS_BROWSER,
        BS_SHARPENER,
        GS_BUYITEM,
        GS_TRADEITEM,
        GS_BUYANIMAL,
        PATIENT,
    }
}
