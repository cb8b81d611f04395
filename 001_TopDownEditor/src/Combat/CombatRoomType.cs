/*
 * Kinds of room in a combat dungeon; Combat is 0, so it is the enum's default value.
 */
namespace TopDownEditor.Combat
{
    public enum CombatRoomType
    {
        Combat,
        Campfire,
        Objective,
        Trap,
        Puzzle,
        Challenge,
        Interactive,
        MeleeTutorial,
        RescueRoom,
        EliteCombat
    }
}
