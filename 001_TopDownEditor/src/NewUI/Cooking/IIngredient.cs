namespace TopDownEditor.NewUI.Cooking
{
    /// <summary>
    /// Marks a piece of food on a chopping board, whether a cooking choppable or an apothecary
    /// ingredient.
    /// </summary>
    internal interface IIngredient
    {
    }
}
