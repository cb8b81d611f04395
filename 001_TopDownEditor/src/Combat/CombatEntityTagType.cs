namespace TopDownEditor.Combat
{
    //A CombatEntityType can have one of these as a tag to change how they act in the battle
    public enum CombatEntityTagType
    {
        /// <summary>
        /// Hag covers the forest, water and night hag kinds.
        /// </summary>
        Elite,
        Undead,
        Hag, // A forest hag, water hag, or night hag
    }
}
