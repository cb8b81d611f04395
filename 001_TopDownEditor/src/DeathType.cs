/*
 * Two death kinds; a default DeathType is Popped, whose value is 0.
 */
namespace TopDownEditor
{
    public enum DeathType
    {
        Popped,
        Natural,
    }
}
