/*
 * Editor modes from EditTiles at 0 to Preview at 6; MAX is 7, the number of modes before it.
 */
namespace TopDownEditor
{
    public enum EditingMode
    {
        EditTiles,
        RemoveTiles,
        EditNavigation,
        GameObjects,
        AI,
        Notes,
        Preview,
        MAX,
    }
}
