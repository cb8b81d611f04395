/*
 * Lists opinion kinds; unlike most enums here, it has no MAX value.
 */
namespace TopDownEditor
{
    public enum OpinionType
    {
        HAPPY,
        SAD,
        ANGRY,
        FOLLOW,
        ADORING, AMUSED, ANNOYED, DISGUSTED, OK, PLAY_BABY, SCARED, UNHAPPY_BABY
    };
}
