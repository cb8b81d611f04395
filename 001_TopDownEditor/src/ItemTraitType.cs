/*
 * Lists item traits; NONE sits just before MAX, inside the counted range.
 */
namespace TopDownEditor
{
    public enum ItemTraitType
    {
        GASSY,
        LAXATIVE,
        HEALING,
        FATTENING,
        NARCOLEPSY,
        SHRINKING,
        TOURETTES,
        INSOMNIA,
        NONE,
        MAX
    }
}
