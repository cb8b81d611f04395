/*
 * Names three kinds of trend, labelled harmful, normal and beneficial, with values 0 to 2 in that
 * order.
 */
namespace TopDownEditor
{

    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    public enum TrendType
    {
        Epidemic,       // harmful
        Fad,            // normal
        Craving,        // beneficial
    }

}
