/*
 * Names four combat dungeons; Simplewood is 0 and Jabberwock is 3.
 */
namespace TopDownEditor.Combat
{
    public enum CombatDungeonType
    {
        Simplewood,
        Midwood,
        Toughwood,
        Jabberwock
    }
}
