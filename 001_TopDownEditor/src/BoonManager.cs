/*
 * Holds the player's boon state. SetNextBoon queues a rating boost for one loot table, chosen by
 * the offered item's ID, and UpdateForDay moves that queued boon into CurrentBoonEffect.
 * GivePlayerRewardForGoddessStatueOffering grants an immediate reward instead: brass or a random
 * ingredient, depending on the item's ID.
 */
namespace TopDownEditor
{
    using MonoProtoFramework;

    class BoonManager
    {
        /// <summary>
        /// Only UpdateForDay sets this. It is null on any day that follows a day with no queued
        /// boon.
        /// </summary>
        public static BoonEffect CurrentBoonEffect;
        private static BoonEffect NextBoonEffect;

        public static void GivePlayerRewardForGoddessStatueOffering(PickupableObject inObject)
        {
            // ID 400 pays brass equal to the item's star rating, so a 2-star item adds 2. Any ID
            // other than 400 or 53 gives nothing.
            if (inObject.UniqueID == 400)
            {
                GameStatePlayGame.player.ChangeBrass(inObject.StarRating);
            }
            else if (inObject.UniqueID == 53)
            {
                PickupableObject garlic = GetRandomIngredient();
                garlic.StarRating = 3;
                GameStatePlayGame.player.HandlePickupObject(garlic);
            }
        }

        public static void SetNextBoon(PickupableObject inObject)
        {
            if (inObject != null)
            {
                // A null item, or an ID without a case, leaves any previously queued boon in
                // place.
                switch (inObject.UniqueID)
                {
                    case 333: // apple
                        NextBoonEffect = new BoonEffect { typeForBoon = BoonEffect.BoonType.RATING_UP, AffectedLootTable = "Apple Tree" };
                        break;
                    case 332: // blue berry
                        NextBoonEffect = new BoonEffect { typeForBoon = BoonEffect.BoonType.RATING_UP, AffectedLootTable = "Blueberry Bush" };
                        break;
                    case 398: // strawberry
                        NextBoonEffect = new BoonEffect { typeForBoon = BoonEffect.BoonType.RATING_UP, AffectedLootTable = "Strawberry Bush" };
                        break;
                }
            }
        }

        private static PickupableObject GetRandomIngredient()
        {
            // Next(5) yields 0 to 4, so each of the five items has a one-in-five chance. The
            // return after the switch is not reached for these values.
            switch (BaseGame.randgenerator.Next(5))
            {
                case 0:
                    return LootManager.GetNewPickupableBasedOnID(4);
                case 1:
                    return LootManager.GetNewPickupableBasedOnID(324);
                case 2:
                    return LootManager.GetNewPickupableBasedOnID(340);
                case 3:
                    return LootManager.GetNewPickupableBasedOnID(339);
                case 4:
                    return LootManager.GetNewPickupableBasedOnID(389);
            }
            return LootManager.GetNewPickupableBasedOnID(4);
        }

        internal static void UpdateForDay()
        {
            // Clearing NextBoonEffect makes a boon last one day, unless a new one is queued before
            // the next call.
            CurrentBoonEffect = NextBoonEffect;
            NextBoonEffect = null;
        }
    }

    public class BoonEffect
    {
        public string AffectedLootTable = "";

        public BoonEffect.BoonType typeForBoon;

        public enum BoonType
        {
            BRASS_REWARD,
            RATING_UP,
        }
    }
}
