/*
 * Lists three layer display modes, from all layers down to the current and lower.
 */
namespace TopDownEditor
{
    public enum LayerMode
    {
        SHOW_ALL,
        SHOW_CURRENT,
        SHOW_CURRENT_AND_LOWER
    }
}
