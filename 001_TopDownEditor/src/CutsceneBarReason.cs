/*
 * Reasons for showing cutscene bars; NONE is the zero default.
 */
namespace TopDownEditor
{
    public enum CutsceneBarReason
    {
        NONE,
        NEAR_EXIT,
        TALKING,
        SCRIPTED_MOMENT,
    }
}
