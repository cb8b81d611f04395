/*
 * Lists marker kinds; MAX follows nine values, and six more come after it.
 */
namespace TopDownEditor
{
    public enum MarkerType
    {
        SLEEPING,
        WORK,
        EATING,
        FISHING,
        DIGGING,
        TOILET,
        DEMO_START,
        INTEREST_POINT,
        PRIZE,
        MAX,
        COOKING, GROTTO_TWIG, POTT, STUDY, TRADER, TRADERBOAR
    }
}
