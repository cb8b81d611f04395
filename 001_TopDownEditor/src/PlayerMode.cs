/*
 * Lists player modes. NONE comes first, so it is the zero value and thus what an unset PlayerMode
 * field holds. Twenty-five values sit one per line and seven more share the last line, with no
 * MAX.
 */
namespace TopDownEditor
{
    public enum PlayerMode
    {
        NONE,
        FreeMove,
        AInteractMenu,
        InDodge,
        StuckOnSpot,
        ChoosingSlotX,
        ChoosingSlotY,
        ChoosingSlotB,
        InCalendar,
        InInventory,
        InMap,
        InGiftGiving,
        InControls,
        AlchemyPoint,
        Talking,
        Reading,
        Sleeping,
        Intro,
        StoreOrReadChoice,
        AnyKeyDismissRead,
        HidingInObject,
        ThrowingMiniGame,
        MiniGameReplayChoice,
        MiniGameRules,
        Teleport,
        Bidding, BubbleHelpToContinue, ChoicePrompt, InScreen, NoPlayerControl, PigRacingWatch, SellingAtStall
    }
}
