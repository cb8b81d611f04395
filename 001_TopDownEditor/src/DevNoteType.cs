/*
 * Categories for developer notes, numbered in declared order with BUG at 0.
 */
namespace TopDownEditor
{
    public enum DevNoteType
    {
        BUG,
        CODE,
        GAMEPLAY,
        ART,
        COLLISION,
        LAYERING,
        NAVIGATION,
    }
}
