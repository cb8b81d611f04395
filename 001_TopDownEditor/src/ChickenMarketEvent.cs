/*
 * Runs the chicken auction on the FestField map on days 1 and 8, while TimeOfDay is strictly
 * between 8 and 18. It sets up a shared AuctionEventData with three chickens and hands each update
 * in that level to it. The world event system calls Init when ShouldActivate first turns true,
 * then calls Update every frame until HasEnded is set.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;


namespace TopDownEditor
{
    public class ChickenMarketEvent : WorldEvent
    {
        /// <summary>
        /// Static, so every instance shares one auction state, and Init resets that state through
        /// AuctionSetup.
        /// </summary>
        public static AuctionEventData auctionEventData = new AuctionEventData();

        internal override AuctionEventData GetAuctionEventData()
        {
            return auctionEventData;
        }

        internal override void Init()
        {
            base.Init();
            LocationID = LevelLookup.FestField;
            auctionEventData.AuctionSetup(EventType.BOUGHT_CHICKEN, LocationID, new Point(4592, 3823), new Point(4780, 3614));
            auctionEventData.AuctionType = "ChickenAuction";
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(4621, 3403, AnimalType.Chicken, CharacterManager.GetCharacter("Chicken"), new SimRoutine(), ScriptedBehaviours.None));
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(4793, 3401, AnimalType.Chicken, CharacterManager.GetCharacter("Chicken"), new SimRoutine(), ScriptedBehaviours.None));
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(4990, 3404, AnimalType.Chicken, CharacterManager.GetCharacter("Chicken"), new SimRoutine(), ScriptedBehaviours.None));
            // Must come after the Adds, since SetupAnimals only rates and names animals already in
            // ForAuction.
            auctionEventData.SetupAnimals("Chicken");
        }

        public override bool ShouldDrawOnMap()
        {
            return true;
        }

        internal override Point GetLocation()
        {
            return auctionEventData.AuctioneerLocation;
        }

        internal override int GetMapSprite()
        {
            return (int)SpriteName.MapIconSale;
        }

        internal override void Update()
        {
            // Ending is only flagged here; the rest of this update still runs.
            if (!ShouldActivate())
                HasEnded = true;

            if (!GameStatePlayGame.IsCurrentMap(LocationID))
            {
                auctionEventData.HandleOutOfLevel();
                return;
            }

            auctionEventData.HandleActiveEvent();

        }


        /// <returns>True if the event should activate</returns>
        internal override bool ShouldActivate()
        {

            // Both bounds are strict, so a TimeOfDay of exactly 8 or 18 does not activate the
            // event.
            return (GameStatePlayGame.CURRENT_DAY == 1 || GameStatePlayGame.CURRENT_DAY == 8) && GameStatePlayGame.TimeOfDay > 8 && GameStatePlayGame.TimeOfDay < 18;
        }
    }
}
