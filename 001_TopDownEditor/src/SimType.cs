namespace TopDownEditor
{
    /// <summary>
    /// The kinds of sim the AI editor can add, in the order of its sim dropdown.
    /// </summary>
    public enum SimType
    {
        ANIMAL,
        CREATURE,
        NPC
    }
}
