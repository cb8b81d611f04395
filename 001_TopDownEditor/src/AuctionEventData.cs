/*
 * Holds the shared state of one animal auction and drives it each frame while the player is on the
 * auction's map. AuctionSetup resets the state and records the positions. The event then fills
 * ForAuction and calls SetupAnimals. On each update in the level, HandleActiveEvent finds bidding
 * platforms, spawns buyers, registers the animals and creates the auctioneer once. RaisedBid
 * records the latest high bidder and whose overhead shows the price, and HandleOutOfLevel clears
 * the auctioneer flag so that returning to the map spawns a new one.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Overlays;


namespace TopDownEditor
{
    //public class AuctionEventData is the class that gets the nominated data for Auctions, 
    public class AuctionEventData
    {
        /// <summary>
        /// Target head count for the level: while fewer sims are present, HandleActiveEvent adds
        /// one shopper per call.
        /// </summary>
        public int ENGAGED_PEOPLE = 7;
        public bool CanBid;
        public bool DetectedRaisedBid;
        public bool createdAuctioneer;
        public bool auctioninProgress;

        public string HighBidder = "";
        public string AuctionType = "";
        public int AUCTION_PRICE;
        public LevelLookup LocationID;
        public EventType onSaleEvent;
        public Action<int> moneySpent;
        public ScriptSim_Animal currentAuction;
        public List<ScriptSim_Animal> ForAuction = new List<ScriptSim_Animal>();
        public Point AuctioneerLocation;
        public Point OnDisplayLocation;
        public Point BidderLocation = Point.Zero; // position of the highest bidder relative to the camera
        public List<InteractableObject> PlatformList = new List<InteractableObject>();

        public ScriptSim_NPC Auctioneer { get; private set; }
        /// <summary>
        /// Overhead that HandleActiveEvent refreshes with AUCTION_PRICE on each call; while it is
        /// null, no price is shown.
        /// </summary>
        private UIOverhead highBidderOverhead;
        public void ClearHighBidder()
        {
            highBidderOverhead = null;
        }

        // what happens when an NPC raises a bid?
        internal void RaisedBid(string bidder, Point location, Action<int> moneySpent, ScriptSimBase sim)
        {
            DetectedRaisedBid = true;
            HighBidder = bidder;
            // Stored relative to the camera window: a bid at (500, 300) with the camera at (400,
            // 200) gives (100, 100).
            BidderLocation = location - BaseGame.CameraWindowRect.Location;
            this.moneySpent = moneySpent;
            // A null sim means the player placed the bid, so the player's own overhead shows the
            // price.
            highBidderOverhead = sim == null ? GameStatePlayGame.player.UIOverhead : sim.UIOverhead;

        }

        internal void UpdatePlatformList()
        {
            // Rebuilt from scratch from the current map, so it holds only the platforms of the map
            // loaded at the time of the call.
            PlatformList.Clear();


            foreach (ScriptableGameObject scriptableGameObject in GameStatePlayGame.currentMap.GameObjects)
            {

                if (scriptableGameObject is InteractableObject && (scriptableGameObject as InteractableObject).type == InteractType.BiddingPlatform)
                {
                    PlatformList.Add(scriptableGameObject as InteractableObject);
                }
            }
        }

        internal void AuctionSetup(EventType typeOfEvent, LevelLookup location, Point auctioneerSpot, Point displayLocation)
        {
            CanBid = false;
            DetectedRaisedBid = false;
            createdAuctioneer = false;

            HighBidder = "";
            BidderLocation = Point.Zero;
            moneySpent = null;
            onSaleEvent = typeOfEvent;
            LocationID = location;
            AuctioneerLocation = auctioneerSpot;
            OnDisplayLocation = displayLocation;
            ForAuction.Clear();
            currentAuction = null;

            //find all Platform_Bids in the map;
            if (GameStatePlayGame.IsCurrentMap(LocationID))
            {
                // Platforms are gathered now only if the player is already on the auction map;
                // otherwise HandleActiveEvent gathers them on arrival.
                UpdatePlatformList();
            }
        }

        internal void HandleActiveEvent()
        {
            // Runs only while the list is empty, so once platforms are found the scan is not
            // repeated every frame.
            if (PlatformList.Count == 0 && GameStatePlayGame.IsCurrentMap(LocationID))
            {
                UpdatePlatformList();
                if (PlatformList.Count == 0)
                {
                    BaseGame.AddBanner("No Platforms found in location", Color.Red);
                }
            }

            if (highBidderOverhead != null)
            {
                highBidderOverhead.SetItem(AUCTION_PRICE, UIOverhead.ItemDisplay.Brass);
            }

            // With nothing left to sell, the overhead is dropped and no shoppers or auctioneer are
            // spawned.
            if (ForAuction.Count == 0 && currentAuction == null)
            {
                highBidderOverhead = null;
                return;
            }

            // create the buyer NPCs to help with the bidding
            if (SimManager.GetPeopleInLevel(GameStatePlayGame.GetCurrentMapID()) < ENGAGED_PEOPLE)
            {
                // Spawns at most one shopper per call, placed at the level exit, so the crowd
                // builds up over several frames.
                ScriptSim_NPC buyer = SimManager.CreateScriptedNPC(
                  GameStatePlayGame.FindLevelExit(),
                  ScriptedBehaviours.AuctionShopper,
                  SimManager.RandomGender());
                SimManager.AddTemporarySim(buyer);
            }

            // Only the first animal is checked: if it is not registered, the whole list is added.
            if (ForAuction.Count > 0 && !SimManager.TemporarySims.Contains(ForAuction[0]))
            {
                foreach (ScriptSim_Animal animal in ForAuction)
                    SimManager.AddTemporarySim(animal);
            }

            if (currentAuction != null && !SimManager.TemporarySims.Contains(currentAuction))
            {
                SimManager.AddTemporarySim(currentAuction);
            }

            // Create the actual Auctioneer
            if (!createdAuctioneer)
            {
                // The flag makes this run once per stay in the level; HandleOutOfLevel clears it.
                Auctioneer = SimManager.CreateScriptedNPC(AuctioneerLocation, ScriptedBehaviours.Auctioneer, SimManager.RandomGender());
                SimManager.AddTemporarySim(Auctioneer);
                createdAuctioneer = true;
            }

        }
        internal void SetupAnimals(string animaltype)
        {
            // Collects the names already given in this batch and passes them in, so no two animals
            // share a name.
            HashSet<string> nameList = new HashSet<string>();
            foreach (ScriptSim_Animal animal in ForAuction)
            {
                // Next(1, 6) yields 1 to 5 for both ratings, since the upper bound is exclusive.
                animal.SpeedRating = BaseGame.randgenerator.Next(1, 6);
                animal.QualityRating = BaseGame.randgenerator.Next(1, 6);
                animal.Name = AnimalNameManager.GetRandomNameExcludingExisting(animaltype, nameList);
                animal.saveData.DOB = GetAnimalDOB(animal.animalType);
                animal.HandleCharacterSprite();
                nameList.Add(animal.Name);
                animal.Opinion.SetCurrentRating((FriendshipRating)BaseGame.randgenerator.Next(6));
                animal.Personality.ForceSleep(24);
            }
        }
        #region DOB
        internal static Birthdate GetAnimalDOB(AnimalType animalType)
        {

            // The first value ranges from 1 to 13 and the second from 1 to 3, because the upper
            // bound of Next is exclusive.
            return new Birthdate(BaseGame.randgenerator.Next(1, 14),
                                BaseGame.randgenerator.Next(1, 4),
                                GetAnimalBornYear(animalType));
        }

        private static int GetAnimalBornYear(AnimalType animalType)
        {
            // A roll of 0–59 gives four years back (60%), 60–79 gives three (20%), 80–97 gives two
            // (18%), and 98–99 uses the balance value for the type (2%); for example, 85 gives
            // CURRENT_YEAR - 2.
            int rand = BaseGame.randgenerator.Next(100);
            if (rand < 60)
                return GameStatePlayGame.CURRENT_YEAR - 4;
            if (rand < 80)
                return GameStatePlayGame.CURRENT_YEAR - 3;
            if (rand < 98)
                return GameStatePlayGame.CURRENT_YEAR - 2;

            return GameStatePlayGame.CURRENT_YEAR - GameStatePlayGame.balance.GetElderAnimalChange(animalType);
        }
        #endregion

        internal bool IsInActiveAuctionArea()
        {
            return GameStatePlayGame.IsCurrentMap(LocationID) && auctioninProgress;
        }

        internal void HandleOutOfLevel()
        {
            // Only resets the flag; the next HandleActiveEvent call on the map then creates a new
            // auctioneer.
            createdAuctioneer = false;
        }
    }
}
