namespace TopDownEditor
{
    /// <summary>
    /// Kinds of events the game records.
    /// </summary>
    public enum EventType
    {
        PICKUP,
        SHEARED,
        FED,
        WATER,
        HARVEST,
        MAKE,
        COLLECT_WATER,
        FILL_TROUGH,
        PLANT_N_FERTILISE,
        CUT_GRASS,
        COLLECT,
        GIFT_DOG,
        EATEN,
        PLANT_N_HARVEST,
        DOG_GOT_BONE,
        POP,
        CURED,
        POSITIVE,
        NEGATIVE,
        LATE_NIGHT,
        COMPLETED_TASK
    }
}
