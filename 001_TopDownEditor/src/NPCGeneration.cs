/*
 * Dialogue context kinds numbered 0 to 14 in declared order, and relationship kinds where GENERAL
 * is the zero default and SPOUSE is 1.
 */
namespace TopDownEditor
{
    public enum DialogueContextType
    {
        WEALTH,
        WEATHER,
        ACTIVITY,
        GENERAL,
        JUST_MARRIED,
        MARRIED,
        ANIMAL_RIDING,
        PLAYER_FISHING,
        ANIMAL_FOLLOWING,
        SHOP_OWNED,
        TOILET_OCCUPIED_NPC,
        GREETING,
        TURN_LIGHT_ON,
        SPECIAL_TREE_DIALOGUE,
        STORY_PROGRESS
    }

    public enum DialogueRelationshipType
    {
        GENERAL,
        SPOUSE,
    }
}
