/*
 * Selects which debug view is displayed. None, at 0, is the default. Each other member names one
 * view, numbered 1 to 16 in declared order.
 */
namespace TopDownEditor
{
    public enum DisplayedDebugInfo
    {
        None,
        SimFocusInfo,
        ShopSpawnInfo,
        CombatInfo,
        CombatTimings,
        SimChatQueue,
        ActiveEvents,
        Challenges,
        TaskMoneyTotal,
        TaskOverview,
        GrandmasterProgress,
        BrounieCurse,
        PetInfo,
        Summertide,
        Shop,
        Shopper,
        TreeSeeds,
    }
}
