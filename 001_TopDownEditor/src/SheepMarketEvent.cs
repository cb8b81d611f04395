/*
 * Runs the sheep auction on the FineFayre map on days 5 and 12, while TimeOfDay is strictly
 * between 8 and 18. Init sets the map, resets the shared static AuctionEventData, adds three sheep
 * with fixed sprites and then rates and names them. Update forwards to HandleActiveEvent while the
 * player is on that map and to HandleOutOfLevel otherwise.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;


namespace TopDownEditor
{
    public class SheepMarketEvent : WorldEvent
    {

        public static AuctionEventData auctionEventData = new AuctionEventData();

        internal override AuctionEventData GetAuctionEventData()
        {
            return auctionEventData;
        }

        internal override void Init()
        {
            base.Init();
            // Set before AuctionSetup, which copies the value and checks it to decide whether to
            // gather platforms now.
            LocationID = LevelLookup.FineFayre;
            auctionEventData.AuctionSetup(EventType.BOUGHT_SHEEP, LocationID, new Point(2006, 3210), new Point(2294, 3114));
            auctionEventData.AuctionType = "SheepAuction";
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(2116, 2955, AnimalType.Sheep, CharacterManager.GetCharacter("Sheep1"), new SimRoutine(), ScriptedBehaviours.None));
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(2288, 2950, AnimalType.Sheep, CharacterManager.GetCharacter("Sheep2"), new SimRoutine(), ScriptedBehaviours.None));
            auctionEventData.ForAuction.Add(new ScriptSim_Animal(2496, 2955, AnimalType.Sheep, CharacterManager.GetCharacter("Sheep3"), new SimRoutine(), ScriptedBehaviours.None));
            auctionEventData.SetupAnimals("Sheep");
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
            // The end is only flagged here; the world event system removes the event after this
            // update returns.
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

            // Day 5 at TimeOfDay 12 activates the event; day 5 at 18 does not.
            return (GameStatePlayGame.CURRENT_DAY == 5 || GameStatePlayGame.CURRENT_DAY == 12) && GameStatePlayGame.TimeOfDay > 8 && GameStatePlayGame.TimeOfDay < 18;
        }
    }
}
