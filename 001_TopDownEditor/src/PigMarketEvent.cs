/*
 * Runs the pig auction on days 6 and 13, while TimeOfDay is strictly between 8 and 18. It uses
 * three pigs of random coat placed in a row and shares its static AuctionEventData with every
 * instance. Init resets the auction and stocks it. Update passes control to HandleActiveEvent only
 * while the player is on LocationID, and to HandleOutOfLevel otherwise.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;


namespace TopDownEditor
{
    public class PigMarketEvent:WorldEvent
    {

        public static AuctionEventData auctionEventData=new AuctionEventData();

        internal override AuctionEventData GetAuctionEventData()
        {
            return auctionEventData;
        }

        internal override void Init()
        {
            base.Init();
            // Uses the event's current LocationID, which this method leaves as it is.
            auctionEventData.AuctionSetup(EventType.BOUGHT_PIG, LocationID, new Point(2002, 2911), new Point(2260, 2800));
            auctionEventData.AuctionType = "PigAuction";
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(2150, 2650, AnimalType.Pig, CharacterManager.GetCharacter(GetRandomPig()), new SimRoutine(), ScriptedBehaviours.None));
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(2320, 2650, AnimalType.Pig, CharacterManager.GetCharacter(GetRandomPig()), new SimRoutine(), ScriptedBehaviours.None));
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(2500, 2650, AnimalType.Pig, CharacterManager.GetCharacter(GetRandomPig()), new SimRoutine(), ScriptedBehaviours.None));
            // Called after the Adds so that every pig in ForAuction gets ratings, a name unique
            // within the batch and a birthdate.
            auctionEventData.SetupAnimals("Pig");
        }

        private static string GetRandomPig()
        {
            // A roll of 0–39 gives PigPink (40%); 40–59 gives PigBrown, 60–79 gives PigNew and
            // 80–99 gives PigWhite (20% each). For example, 65 gives PigNew.
            int rand = BaseGame.randgenerator.Next(100);
            if (rand < 40)
                return "PigPink";
            if (rand < 60)
                return "PigBrown";
            if (rand < 80)
                return "PigNew";
            return "PigWhite";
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
            // Flags the end but still lets this update reach the auction handling.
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
            // The bounds are strict, so a TimeOfDay of 8 or 18 falls outside the window.
            return (GameStatePlayGame.CURRENT_DAY == 6 || GameStatePlayGame.CURRENT_DAY == 13) && GameStatePlayGame.TimeOfDay > 8 && GameStatePlayGame.TimeOfDay < 18;
        }
    }
}
