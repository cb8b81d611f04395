/*
 * Lists event kinds. The first twenty-one values sit one per line, and the rest share one line
 * from ACTIVATED on. With no explicit numbers and no MAX, each value's int follows its place, so
 * inserting a value earlier shifts all later ints.
 */
namespace TopDownEditor
{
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
        COMPLETED_TASK,
        ACTIVATED, AMAZING_WHEEL, BAD_WHEEL, BOUGHT_CHICKEN, BOUGHT_PIG, BOUGHT_SHEEP, CAT_RETURNED, CAUGHT_FISH, CHICKEN_RETURNED, CRAFTED_AT_BS, CUSTOM_TASK_CREATED, CUTSCENE_FINISHED, FarmWatering, FarmWatering_WaterTillMatured, GIFTED_NPC, GOT_MARRIED, HIT_TARGET, INSECT_FOUND, MONSTER_SLAYED, OWNED_PET, POTION_MIXED, SOLD_ITEM, STATUE_SMASHED, WON_RACE, WORSHIP_PT
    }
}
