/*
 * Four customer requirement kinds, numbered 0 to 3 in declared order.
 */
namespace TopDownEditor
{
    public enum CustomerRequirement
    {
        FARMING,
        COLLECTING,
        WEAPON,
        DIGGING,
    }
}
