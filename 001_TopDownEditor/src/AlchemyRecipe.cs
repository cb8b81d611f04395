/*
 * Two enums: the four forms a cure can take, and the curse levels, with None as the zero default.
 */
namespace TopDownEditor
{
    public enum CureType
    {
        Powder,
        Cream,
        Potion,
        Pill
    }

    public enum CurseLevel
    {
        None,
        Rotten,
        Curdle,
        Honey,
        Fish,
        Larder,
        Learn,
    }
}
