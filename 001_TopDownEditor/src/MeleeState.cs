/*
 * Lists seven melee states: idle, then charge, release and recover, then their reverse forms.
 */
namespace TopDownEditor
{
    public enum MeleeState
    {
        Idle,
        Charge,
        Release,
        Recover,
        ReverseCharge,
        ReverseRelease,
        ReverseRecover
    };
}
