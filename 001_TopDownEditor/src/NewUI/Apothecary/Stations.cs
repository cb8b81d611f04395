/*
 * Apothecary stations, with None as the default 0 value.
 */
namespace TopDownEditor.NewUI.Apothecary
{
    public enum Stations
    {
        None,
        Recipes,
        Storage,
        Powder,
        Cream,
        Potion,
        TestRating
    }
}
