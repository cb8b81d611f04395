/*
 * Lists the kinds of interaction. MAX follows twenty-six values, Signpost through OfferingPlinth,
 * so its int is 26. The long line after it adds many more kinds whose ints all lie above MAX, so
 * any loop bounded by MAX skips them.
 */
namespace TopDownEditor
{
    public enum InteractType
    {
        Signpost,
        Book,
        Bed,
        Door,
        Postbox,
        WantedPoster,
        TreeShake,
        Brazier,
        ShopPlinth,
        FarmableArea,
        AlchemyPoint,
        Stove,
        JamMachine,
        BeeHive,
        Pond,
        Well,
        CompostHeap,
        Outhouse,
        Trough,
        Pantry,
        TasksNote,
        AutoGrower,
        ThrowingMinigame,
        Teleporter,
        Scoreboard,
        OfferingPlinth,
        MAX,
        ApothCabinet, ApothecaryDistill, ApothecaryGrind, ApothecaryInfusion, ApothecaryLedger, ApothMatStorage, BiddingPlatform, BlacksmithCrafting, BlacksmithLedger, BlacksmithStock, FamilySecretBox, Gate, GluttonTrough, GoodStoreLedger, HengeStone, InnKeg, InspectingGadget, LemonadeStand, LuckyStarFragment, MailBox, MapStone, Mealbreak, MiningPoint, MonumentStone, OwlPost, PetPlinth, PLANT, Rootway, Scheduler, SellingBox, ShopInteract, ShopLode, Sign, Stall
    }
}
