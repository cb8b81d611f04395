/*
 * Drives a temporary bidder sim at an auction. It claims a bidding platform, stands on it facing
 * up, and places random bids through the level's auction event data while bidding is allowed and
 * its budget exceeds the current price. Its Spent method is the delegate it passes to RaisedBid,
 * and the shown budget reduction goes through it. Once the event has no auction in progress and no
 * lots left, the sim walks to the level exit and is removed. Updates pause while the auction
 * screen is typewriting.
 */
using System;
using MonoProtoFramework;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor {
	internal class SimOrder_AuctionShopper : SimOrder {
		InteractableObject platformPoint;
		int spendingAmount;
		protected AuctionEventData linkedData = null;

        /// <summary>
        /// True only when the current UI root is tagged "AUCTION"; the null-conditional makes a
        /// missing root count as closed.
        /// </summary>
        bool AuctionUIOpen => MonoProtoFramework.NewUI.UIManagerBase.Instance.CurrentRoot?.Tag == "AUCTION";
        /// <summary>
        /// Yields the root's first child cast to Auction, or null when the tag differs or that
        /// child is not an Auction.
        /// </summary>
        Auction AuctionUI => (MonoProtoFramework.NewUI.UIManagerBase.Instance.CurrentRoot?.Tag == "AUCTION") ? (MonoProtoFramework.NewUI.UIManagerBase.Instance.CurrentRoot.children[0] as TopDownEditor.NewUI.Screens.Auction) : null;
        
        public override void Init(ScriptSimBase sim, Object inObject) {
			base.Init(sim, inObject);
			sim.talkComponent.relativePosition = new Microsoft.Xna.Framework.Point(40, 5);
            // Next(5, 25) excludes the upper bound, so the budget is 5 to 24.
            this.spendingAmount = BaseGame.randgenerator.Next(5, 25); // how much money this sim has to spend

            var npc = sim as ScriptSim_NPC;
            if(npc != null) { npc.DisableRandomDialogue(); }

            // May be null; Update then treats the sim as having no auction and sends it away.
            linkedData = GameStatePlayGame.worldEventSystem.GetAuctionEventInCurrentLevel();
        }
		public void Spent(int amount) {
			// There is no lower bound, so the budget can go negative, after which the bid
			// condition in Update never passes.
			this.spendingAmount -= amount;
        }
		public override SimActivity GetActivity() {
			return SimActivity.NONE;
		}

		public override void Update() {
            if(AuctionUIOpen && AuctionUI.Typewriting) {
                return;
            }
			if(platformPoint == null) {
				// The search repeats every frame until a platform is found. The start location
				// puts the sim's collision bottom on the nav point, horizontally centred.
				platformPoint = GameStatePlayGame.FindInteractableOfType(InteractType.BiddingPlatform, true);
				if(platformPoint != null) {
					platformPoint.OccupyItem(sim);
					sim.SetAndUseStartLocation(platformPoint.GetNavPoint().X - sim.moveComp.Location.Width / 2, platformPoint.GetNavPoint().Y - sim.moveComp.RelativeCollision.Bottom);
					sim.moveComp.FacingDirection = new Microsoft.Xna.Framework.Vector2(0, -1);
				}
			}

			if(platformPoint != null) {
                // they are not in an auction or the auction has finished
                if (linkedData == null || (!linkedData.auctioninProgress && linkedData.ForAuction.Count==0)) {
					if(platformPoint.IsSimOccupying(sim)) {
						sim.Destination = GameStatePlayGame.FindLevelExit();
						platformPoint.LeftItem();
					} else if(sim.HasReachedDestination()) {
						SimManager.RemoveTemporarySim(sim);
					}
				} else if(linkedData != null && linkedData.CanBid && spendingAmount > linkedData.AUCTION_PRICE && linkedData.moneySpent!= Spent) {
					// The odds are 1 in (100 + 300 × price) per frame. For example, price 2 gives
					// 1 in 700, so higher prices make bids rarer.
					if(BaseGame.randgenerator.Next(100 + linkedData.AUCTION_PRICE * 300) == 0) { // random chance to bid
                        sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("Auction_BidRaise", sim, true, ""), 0.8);
						linkedData.RaisedBid(sim.Name, sim.moveComp.Location.Center, Spent, sim);
                    }
                }
			}
		}
	}
}
