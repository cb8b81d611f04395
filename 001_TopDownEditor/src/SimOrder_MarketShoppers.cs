/*
 * Drives auction shoppers: each one claims a bidding platform, stands at it facing up, and while
 * bids are allowed may randomly raise the bid if its budget is above the price. The three
 * subclasses differ only in which market's shared auction data Init links them to. Once the
 * auction has stopped and nothing is left for sale, the shopper frees its platform, walks to the
 * level exit and is removed as a temporary sim on arrival.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    abstract class SimOrder_MarketShopper : SimOrder
    {
        InteractableObject platformPoint;
        /// <summary>
        /// The budget is drawn in Init from 5 to 24, since Next's upper bound is excluded, and
        /// reduced through Spent.
        /// </summary>
        int spendingAmount;
        protected AuctionEventData linkedData;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            sim.talkComponent.relativePosition = new Point(40, 5);
            
            spendingAmount = BaseGame.randgenerator.Next(5, 25);

            if (sim is ScriptSim_NPC)
                ((ScriptSim_NPC)sim).DisableRandomDialogue();

            // This is called last in Init, so linkedData is set before Update reads it.
            SetupAuctionEventData();

        }

        protected abstract void SetupAuctionEventData();

        public void Spent(int amount)
        {
            spendingAmount -= amount;
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            if (platformPoint == null)
            {
                // The search repeats each update until a platform turns up; the sim then occupies
                // it and its start location is centred on the nav point horizontally, with the
                // collision box's bottom on the nav point's Y.
                platformPoint = GameStatePlayGame.FindInteractableOfType(InteractType.BiddingPlatform, true);
                if (platformPoint != null)
                {
                    platformPoint.OccupyItem(sim);

                    sim.SetAndUseStartLocation(platformPoint.GetNavPoint().X - sim.moveComp.Location.Width / 2, platformPoint.GetNavPoint().Y - sim.moveComp.RelativeCollision.Bottom);
                    sim.moveComp.FacingDirection = new Vector2(0, -1);
                }
            }

            if (platformPoint != null)
            {

                if (!linkedData.auctioninProgress && linkedData.ForAuction.Count == 0)
                {
                    // On the first update after the auction ends, the sim still occupies its
                    // platform, so it is sent to the exit and frees the platform; later updates
                    // wait for arrival and then remove the sim.
                    if (platformPoint.IsSimOccupying(sim))
                    {
                        sim.Destination = GameStatePlayGame.FindLevelExit();
                        platformPoint.LeftItem();
                    }
                    else
                    {
                        if (sim.HasReachedDestination())
                        {
                            SimManager.RemoveTemporarySim(sim);
                        }
                    }

                }
                else
                {
                    if (linkedData.CanBid)
                    {
                        // The budget must be strictly above the price, so a budget equal to it
                        // never bids.
                        if (spendingAmount > linkedData.AUCTION_PRICE)
                        {
                            // Delegate equality matches this instance's own Spent, which RaisedBid
                            // is given below, so a shopper does not raise its own standing bid.
                            if (linkedData.moneySpent != Spent)
                            {
                                // The chance per update is 1 in (100 + price * 300); e.g. a price
                                // of 2 gives 1 in 700, so raises get rarer as the price climbs.
                                if (BaseGame.randgenerator.Next(100 + linkedData.AUCTION_PRICE * 300) == 0)
                                {
                                    sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("Auction_BidRaise", true, ""), 0.8);
                                    linkedData.RaisedBid(sim.Name, sim.moveComp.Location.Center, Spent, sim);
                                }
                            }
                        }
                    }

                }

            }
        }



    }

    /// <summary>
    /// Reads the pig market's static auction data when Init runs, so every pig shopper works on
    /// that same object.
    /// </summary>
    class SimOrder_PigMarketShopper : SimOrder_MarketShopper
    {
        protected override void SetupAuctionEventData()
        {
            linkedData = PigMarketEvent.auctionEventData;
        }
    }

    /// <summary>
    /// Links to the chicken market's static auction data, which is shared by all chicken shoppers.
    /// </summary>
    class SimOrder_ChickenMarketShopper : SimOrder_MarketShopper
    {
        protected override void SetupAuctionEventData()
        {
            linkedData = ChickenMarketEvent.auctionEventData;
        }
    }

    /// <summary>
    /// Links to the sheep market's static auction data, which is shared by all sheep shoppers.
    /// </summary>
    class SimOrder_SheepMarketShopper : SimOrder_MarketShopper
    {
        protected override void SetupAuctionEventData()
        {
            linkedData = SheepMarketEvent.auctionEventData;
        }
    }

}
