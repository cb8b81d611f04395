/*
 * Lists banner kinds; unlike several enums here, it has no MAX value at the end.
 */
namespace TopDownEditor
{
    public enum BannerType
    {
        ConciseError,
        ConciseNeutral,
        Large,
        TaskComplete,
        BarterResult, Monument, SeasonChange, ToolLevelup, Tutorial
    };
}
