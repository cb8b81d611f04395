/*
 * Lists crafting states in declared order, from SELECT_ORE at 0 to RECYCLE at 8.
 */
namespace TopDownEditor
{
    public enum CraftingState
    {
        SELECT_ORE,
        SELECT_MOULD,
        FURNACE,
        COOL,
        HEAT,
        ANVIL,
        GRIND,
        STORE,
        RECYCLE,
    }
}
