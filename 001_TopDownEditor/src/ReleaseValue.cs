/*
 * Lists four release stages in order, from First_Playable to Third_Release.
 */
namespace TopDownEditor
{
    public enum ReleaseValue
    {
        First_Playable,
        First_Release,
        Second_Release,
        Third_Release
    }
}
