/*
 * Internal contract for a recipe: the result's names, description, sprite and pickup type, an
 * integer result, and the ingredients as a list of integers.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    internal interface IRecipe
    {
        string GetResultName();
        string GetResultDisplayName();
        string GetResultDescription();
        int GetResultSprite();
        PickupType GetResultType();
        int Result();
        List<int> GetIngredients();
    }
}
