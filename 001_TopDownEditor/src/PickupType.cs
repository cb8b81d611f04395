namespace TopDownEditor
{
    /// <summary>
    /// MAX counts the pickup categories.
    /// </summary>
    public enum PickupType
    {
        WEAPON,
        CLOTHING,
        MATERIALS,
        TOOLS,
        MEAT,
        FRUIT_VEG,
        SEED,
        OTHER,
        RECIPE,
        PROVERB,
        MADE_FOOD,
        MAX
    }
}
