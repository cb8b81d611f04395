/*
 * Lists bottle contents; MAX follows eight values, EMPTY among them, and six more come after it.
 */
namespace TopDownEditor
{
    public enum BottleContent
    {
        CREATURE,
        HONEY,
        JAM,
        MILK,
        WATER,
        FERTILISER,
        POOP,
        EMPTY,
        MAX,
        BLESSED_WATER, BUMPA_MILK, CLEANSING_WATER, PIGPOOP, SHEEPPOOP, YUM
    }
}
