/*
 * Lists the options that can be chosen, ending with NONE rather than MAX.
 */
namespace TopDownEditor
{
    public enum ChosenOption
    {
        TALK,
        GIFT,
        DISMISS,
        COMMAND,
        NONE
    };
}
