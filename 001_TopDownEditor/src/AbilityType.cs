/*
 * Lists ability kinds, with COMBATMAX after the first three values and MAX last.
 */
namespace TopDownEditor
{
    public enum AbilityType
    {
        Melee,
        Ranged,
        CombatGameObject,
        COMBATMAX,
        Throwable,
        Tool,
        Container,
        MAX
    };
}
