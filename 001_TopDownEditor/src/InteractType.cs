namespace TopDownEditor
{
    /// <summary>
    /// Kinds of interactive world object. MAX counts them.
    /// </summary>
    public enum InteractType
    {
        Signpost,
        Book,
        Bed,
        Door,
        Postbox,
        WantedPoster,
        TreeShake,
        Brazier,
        ShopPlinth,
        FarmableArea,
        AlchemyPoint,
        Stove,
        JamMachine,
        BeeHive,
        Pond,
        Well,
        CompostHeap,
        Outhouse,
        Trough,
        Pantry,
        TasksNote,
        AutoGrower,
        ThrowingMinigame,
        Teleporter,
        Scoreboard,
        OfferingPlinth,
        MAX
    }
}
