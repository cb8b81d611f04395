/*
 * Drops that are not ordinary items; Arrow is the only one.
 */
namespace TopDownEditor.Combat
{
    public enum CombatSpecialDropType
    {
        Arrow,
    }
}
