/*
 * Element tags for combat moves, with Fire as 0 and Water as 1.
 */
namespace TopDownEditor.Combat
{
    public enum CombatMoveTagType
    {
        Fire,
        Water
    }
}
