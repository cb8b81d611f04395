/*
 * Lists five spill kinds, each also named in BottleContent.
 */
namespace TopDownEditor
{
    public enum SpillType
    {
        HONEY,
        JAM,
        MILK,
        WATER,
        FERTILISER
    }
}
