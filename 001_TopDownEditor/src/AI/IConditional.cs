namespace TopDownEditor.AI
{
    /// <summary>
    /// Marks a behaviour that tests a condition and answers Success or Failure at once. A tree
    /// whose root is conditional starts its event when the root succeeds, and the tree editor
    /// shows such behaviours as conditions.
    /// </summary>
    public interface IConditional
    {
    }
}
