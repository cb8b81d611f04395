/*
 * Two categories for new entries: Item is 0 and Tool is 1.
 */
namespace TopDownEditor.NewUI.Screens
{
    public enum NewItemTypes
    {
        Item,
        Tool
    }
}
