/*
 * Lists potion result effects, including RANDOM; MAX follows the eight effects as their count.
 */
namespace TopDownEditor
{
    public enum ResultEffect
    {
        GENERIC_CURE,
        CURES_BOILS,
        CURES_SPOTS,
        REANIMATES,
        CAUSES_SPOTS,
        CAUSES_BOILS,
        LAXATIVE,
        RANDOM,
        MAX
    }
}
