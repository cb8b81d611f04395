/*
 * Runs the auctioneer sim as a per-frame state machine over the level's auction event data, which
 * it shares with bidder sims. Before AuctionStartTime it keeps the auction flagged as in progress
 * and repeats a preparation line. After that it pins itself at the auctioneer spot, takes lots
 * from ForAuction through SetupForAuction, and steps through opening, waiting, final call and
 * closed, reacting to DetectedRaisedBid. A player win moves the animal to the player's farm and
 * spawns a replacement sim; otherwise the event's moneySpent callback is invoked with the price.
 * With no lots left it announces the end, walks to the exit and removes itself.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor {
	internal class SimOrder_Auctioneer : SimOrder {
		/// <summary>
		/// Each lot moves OPENING_BIDDING → WAITING_FOR_BID → FINAL_CALL → BIDDING_CLOSED, and a
		/// bid during FINAL_CALL returns it to WAITING_FOR_BID. LEAVING is terminal.
		/// </summary>
		protected enum BiddingState {
			OPENING_BIDDING,
			WAITING_FOR_BID,
			FINAL_CALL,
			BIDDING_CLOSED,
			LEAVING
		}

		// Internal copies of linked up externally controlled Auction and state variables
		protected BiddingState state;
		protected AuctionEventData auctionEventData;
		protected string AuctionType => auctionEventData.AuctionType;

		protected bool startingBid = true;
		/// <summary>
		/// Counts quiet update frames before a final call or sale. It is set to 200 per lot, 100 on
		/// entering the final call, and 50 after a bid during the final call.
		/// </summary>
		protected int waitcount = 200;
		/// <summary>
		/// The lot's position before it was put on display; the sold animal's replacement, or the
		/// unsold animal, is placed back here.
		/// </summary>
		protected Point locationToReturnTo = Point.Zero;
		/// <summary>
		/// Compared with GameStatePlayGame.TimeOfDay; before this value only the preparation branch
		/// runs.
		/// </summary>
		protected int AuctionStartTime = 10;

        bool AuctionUIOpen => MonoProtoFramework.NewUI.UIManagerBase.Instance.CurrentRoot?.Tag == "AUCTION";
        Auction AuctionUI => (MonoProtoFramework.NewUI.UIManagerBase.Instance.CurrentRoot?.Tag == "AUCTION") ? (MonoProtoFramework.NewUI.UIManagerBase.Instance.CurrentRoot.children[0] as TopDownEditor.NewUI.Screens.Auction) : null;
        
        public SimOrder_Auctioneer() { 
			// Looked up at construction rather than in Init; if it is null, Update only sends the
			// auctioneer away.
			auctionEventData = GameStatePlayGame.worldEventSystem.GetAuctionEventInCurrentLevel();
		}
		public override SimActivity GetActivity() {
			return SimActivity.NONE;
		}
		public override void Init(ScriptSimBase sim, object inObject) {
			base.Init(sim, inObject);
			
			sim.CanConverse = false;
			var npc = sim as ScriptSim_NPC;
			if(npc != null) { npc.DisableRandomDialogue(); }
		}

		public override void Update() {
            if(AuctionUIOpen && AuctionUI.Typewriting) {
                return;
            }

			// look if we've lost track of the external controller
			if(auctionEventData == null) {
				// The first frame without event data sets the exit as destination and enters
				// LEAVING. Later frames remove the sim once the exit is reached.
				if(state != BiddingState.LEAVING) {
					sim.Destination = GameStatePlayGame.FindLevelExit();
					state = BiddingState.LEAVING;
				} else if(state == BiddingState.LEAVING && sim.HasReachedDestination()) {
					SimManager.RemoveTemporarySim(sim);
				}
				return;
			}

			// wait for start of auctions
			if(GameStatePlayGame.TimeOfDay < AuctionStartTime) {
				// Keeping the flag set stops bidder sims from treating the auction as finished
				// while they wait.
				auctionEventData.auctioninProgress = true;
				// Repeats the preparation line once every 600 frames.
				if(BaseGame.UpdateFrames % 600 == 0) {
					sim.talkComponent.AddDialogue(TextManager.GiveMeTextFromSingleLineGroup(AuctionType + "_Prepare", sim, true, ""), 2.0);
                }
			} else if(auctionEventData.ForAuction.Count > 0 || auctionEventData.currentAuction != null) {

				// detain user into standing here for the duration of this auctioning - area is too small to make the simplest nav points
				sim.SetAndUseStartLocation(auctionEventData.AuctioneerLocation);
				sim.moveComp.FacingDirection = new Vector2(0, 1);

				// we need something to bid on
				if(auctionEventData.currentAuction == null) {
					// Returning here lets the lot's introduction lines queue before any bidding
					// state runs on a later frame.
					SetupForAuction();
					return;
				} 
				else if((!AuctionUIOpen && sim.talkComponent.HasNoDialogue()) || (AuctionUIOpen && AuctionUI.NothingQueued)) {

                    if(state == BiddingState.OPENING_BIDDING) {
						// Start bidding
						auctionEventData.CanBid = true;
                        Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_BeginBidding", GetAuctionPriceString(), sim), false);
                        state = BiddingState.WAITING_FOR_BID;
					} else if(state == BiddingState.WAITING_FOR_BID) {
						// Counts down only on frames when nothing is being said. For example, 200
						// such frames without a bid lead to the final call.
						waitcount--;

						if(auctionEventData.DetectedRaisedBid) {
							RaisedPrice();
						} else if(waitcount <= 0) { // FInal call
							waitcount = 100;
							// A price of zero gets the desperate line instead of naming the price.
							if(GetAuctionPrice() > 0) {
                                Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_FinalCall", GetAuctionPriceString(), sim), true, 1.5);
                                Say(TextManager.GiveMeTextFromSingleLineGroup(AuctionType + "_FinalCallGoing", sim, true, ""), true, 0.4);
                            } else {
                                Say(TextManager.GiveMeTextFromSingleLineGroup(AuctionType + "_FinalCallDesperate", sim, true, ""), true);
							}
							state = BiddingState.FINAL_CALL;
						}
					} else if(state == BiddingState.FINAL_CALL) {
						waitcount--;
						if(auctionEventData.DetectedRaisedBid) {
							RaisedPrice();
							waitcount = 50;
							state = BiddingState.WAITING_FOR_BID;
						} else if(waitcount <= 0) {
							// The hammer sound plays only when the auctioneer is visible; the sale
							// line and state change happen either way.
							if(sim.IsOnScreen()) {
								SoundManager.Play("AuctionHammer", 1, 0, 0, SoundManager.Types.MENU);
                            }
                            Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_Sold", GetAuctionPriceString(), sim), true);
							state = BiddingState.BIDDING_CLOSED;
							auctionEventData.CanBid = false;
							// The winner is identified by comparing HighBidder's name with the
							// player's name.
							if(auctionEventData.HighBidder == GameStatePlayGame.player.Name) { 				// The local player.....bought it!
                                GameStatePlayGame.player.ChangeBrass(-GetAuctionPrice());

								if(auctionEventData.currentAuction.animalType == AnimalType.Pig || auctionEventData.currentAuction.animalType == AnimalType.Sheep) {
                                    auctionEventData.currentAuction.IsRideable = true;
								}
								auctionEventData.currentAuction.AnimComp.ClearTempAnimState();
								auctionEventData.currentAuction.BrainOrders.PushToTop<SimOrder_Idle>(null);
								// The animal gets a reserved unique ID and the farm start
								// location. It is then assigned to level 0 and moved from the
								// temporary to the permanent sim list.
								auctionEventData.currentAuction.UniqueID = SimManager.GetReservedUniqueIDForSim();
								auctionEventData.currentAuction.SetupAndUsePlayerFarmStartLocation();
								SimManager.SetSimToLevel(auctionEventData.currentAuction, 0);
								SimManager.AddPermanentSim(auctionEventData.currentAuction);
								SimManager.RemoveTemporarySim(auctionEventData.currentAuction);

								// A new sim built from the sold animal's ToString takes the
								// animal's original spot.
								ScriptSimBase replacement = SimManager.CreateSim(auctionEventData.currentAuction.ToString());
								replacement.SetAndUseStartLocation(locationToReturnTo.X, locationToReturnTo.Y);
								replacement.Personality.ForceSleep(24); // safeskip this sim for rest of day
								SimManager.AddTemporarySim(replacement);
                                // The sale event is keyed by the animal's new unique ID, and the
                                // animal is recorded as owned in save data.
                                GameStatePlayGame.player.eventsController.Add(auctionEventData.onSaleEvent, auctionEventData.currentAuction.UniqueID);
                                GameStatePlayGame.saveData.PlayerData.SetOwnedAnimal(auctionEventData.currentAuction);
                                AchievementManager.CompleteAchievement(AchievementType.YayBigSpender);
                            } else {

								// Skipped when no callback is stored on the event.
								if(auctionEventData.moneySpent != null) {
									auctionEventData.moneySpent(GetAuctionPrice());
								}

								auctionEventData.currentAuction.SetAndUseStartLocation(locationToReturnTo.X, locationToReturnTo.Y);
								auctionEventData.currentAuction.Personality.ForceSleep(24); // safeskip this sim for rest of day
							}
						}
					} else if(state == BiddingState.BIDDING_CLOSED) {
						// Clearing the lot makes the next frame call SetupForAuction if lots
						// remain; otherwise the auction closes here.
						auctionEventData.currentAuction = null;
						if(auctionEventData.ForAuction.Count == 0) { // thats the last auction, so end it
							CloseAuction();
						}
					}
				} else if(auctionEventData.DetectedRaisedBid && (state == BiddingState.WAITING_FOR_BID || state == BiddingState.FINAL_CALL)) {
					RaisedPrice();
				}
			} else {
				// Reached once no lots and no current lot remain. CloseAuction runs once, and the
				// sim is removed after it reaches the exit.
				if(auctionEventData.currentAuction == null && state != BiddingState.LEAVING) {
					CloseAuction();
				} else if(state == BiddingState.LEAVING && sim.HasReachedDestination()) {
					SimManager.RemoveTemporarySim(sim);
				}
			}
		}

        /// <summary>
        /// The instantly flag only affects the auction screen; the talk bubble path ignores it.
        /// </summary>
        void Say(string text, bool instantly, double duration = 2)
        {
            if (AuctionUIOpen)
            {
                AuctionUI.Say(text, duration, sim, instantly);
            }
            else
            {
                sim.talkComponent.AddDialogue(text, duration);
            }
        }

		void CloseAuction() {
			// Clearing this flag, with ForAuction empty, is what lets bidder sims leave.
			auctionEventData.auctioninProgress = false;
			Say(TextManager.GiveMeTextFromSingleLineGroup(AuctionType + "_End", sim, true, ""), false);
			sim.Destination = GameStatePlayGame.FindLevelExit();
			state = BiddingState.LEAVING;
		}

		/// <summary>
		/// Takes ForAuction[0] as the current lot, wakes it, and remembers where it stood. It then
		/// resets the countdown, state and high bidder and sets a random starting price. Finally it
		/// moves the lot to the display spot and queues introduction lines covering new or last
		/// lot, name, speed, quality and mood.
		/// </summary>
		void SetupForAuction() {
			auctionEventData.auctioninProgress = true;
			auctionEventData.CanBid = false;
			sim.moveComp.FacingDirection = new Vector2(0, 1);
			auctionEventData.currentAuction = auctionEventData.ForAuction[0];
			auctionEventData.currentAuction.Personality.ForceSleep(0);
			locationToReturnTo = auctionEventData.currentAuction.moveComp.Location.Location;

			waitcount = 200;
			state = BiddingState.OPENING_BIDDING;
			auctionEventData.HighBidder = "";
            auctionEventData.ClearHighBidder();
			startingBid = true;
			// Next(1, 5) gives a starting price of 1 to 4.
			SetAuctionPrice(BaseGame.randgenerator.Next(1, 5));

			// Removed only after it was read at index 0, so the Count check below counts the lots
			// still to come.
			auctionEventData.ForAuction.RemoveAt(0);

			auctionEventData.currentAuction.SetAndUseStartLocation(auctionEventData.OnDisplayLocation);

			if(auctionEventData.ForAuction.Count > 0) {// more sales to come - no super warning
				Say(TextManager.GiveMeTextFromSingleLineGroup(AuctionType + "_NewAnimal", sim, true, ""), false, 1);
			} else { // last sale of the auction
				Say(TextManager.GiveMeTextFromSingleLineGroup(AuctionType + "_LastAnimal", sim, true, ""), false, 1);
			}

            Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_Name", auctionEventData.currentAuction.Name, sim), false, 1);
			Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_Speed", GetSpeedRatingVerb(auctionEventData.currentAuction.SpeedRating), sim), false, 1);
			Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_Quality", GetQualityRatingVerb(auctionEventData.currentAuction.QualityRating), sim), false, 1);
			Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_Mood", GetMoodVerb(auctionEventData.currentAuction.Opinion.CurrentRating), sim), false, 1);
		}

		/// <summary>
		/// Dislike and Hatred map to Angry, and Friendly, Like and Love map to Friendly. Unlisted
		/// ratings fall back to Average.
		/// </summary>
		protected string GetMoodVerb(FriendshipRating currentRating) {
			switch(currentRating) {
				case FriendshipRating.Dislike:
				case FriendshipRating.Hatred:
					return "Angry";
				case FriendshipRating.Unfriendly:
					return "Unhappy";
				case FriendshipRating.Neutral:
					return "Average";
				case FriendshipRating.Friendly:
				case FriendshipRating.Like:
				case FriendshipRating.Love:
					return "Friendly";
				default:
					return "Average";
			}
		}

		/// <summary>
		/// Ratings 1 to 5 map to Bad through Amazing; any other value reads as Average.
		/// </summary>
		protected string GetQualityRatingVerb(int qualityRating) {
			switch(qualityRating) {
				case 1:
					return "Bad";
				case 2:
					return "Poor";
				case 3:
					return "Average";
				case 4:
					return "Good";
				case 5:
					return "Amazing";
				default:
					return "Average";
			}
		}

		/// <summary>
		/// Uses the same 1 to 5 mapping as the quality rating.
		/// </summary>
		protected string GetSpeedRatingVerb(int rating) {
			switch(rating) {
				case 1:
					return "Bad";
				case 2:
					return "Poor";
				case 3:
					return "Average";
				case 4:
					return "Good";
				case 5:
					return "Amazing";
				default:
					return "Average";
			}
		}

		/// <summary>
		/// The first bid after SetupForAuction only clears startingBid, accepting the opening
		/// price; later bids add 1. For example, a start of 3 stays 3 on the first bid and becomes
		/// 4 on the second.
		/// </summary>
		private void RaisedPrice() {
			if(!startingBid) {
				RaiseAuctionPrice(1);
			} else {
				startingBid = false;
            }

            Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_CurrentBid", GetAuctionPriceString(), sim), true);
            Say(TextManager.GiveMeRandomTextFromGroupWithSubstitution(AuctionType + "_Advance", GetAuctionPriceString(), sim), false);
			// Clearing the flag keeps one detected bid from being counted again on the next frame.
			auctionEventData.DetectedRaisedBid = false;
		}


		protected int GetAuctionPrice() {
			return auctionEventData.AUCTION_PRICE;
		}
		private string GetAuctionPriceString() {
			return StringCache.GetCost(auctionEventData.AUCTION_PRICE);
		}

		protected void RaiseAuctionPrice(int amount) {
			auctionEventData.AUCTION_PRICE += amount;
			// Clamps at zero so a negative amount cannot produce a negative price.
			if(auctionEventData.AUCTION_PRICE < 0) { auctionEventData.AUCTION_PRICE = 0; }
		}
		protected void SetAuctionPrice(int amount) {
			auctionEventData.AUCTION_PRICE = amount;
		}
	}
}
