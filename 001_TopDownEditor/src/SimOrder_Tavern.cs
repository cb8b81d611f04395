/*
 * Controls a temporary NPC visiting an inn. It finds the inn in its level or region, claims a
 * drink point, walks there, and then alternates between ordering a drink, waiting to be served and
 * drinking. Orders go into the shop's DrinkOrders with this order as orderer, and GivenDrink,
 * called from outside, restarts the drinking timer and may decide to leave. When leaving, the sim
 * walks to the level exit and removes itself and this order. InternalCleanup releases the drink
 * point and any pending order.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor {
	public class SimOrder_Tavern : SimOrder {
		private int tavernID = -1;
		ScriptObject_LevelMarker drinkPoint = null;
		private ScriptSim_NPC nPC;
		private Shop associatedShop;
		/// <summary>
		/// Counts down frames spent on the drink point. It reads 0 when an order or departure is
		/// due and -1 while waiting to be served.
		/// </summary>
		private int requiresNewDrink = 10;
		private bool isDrinking = false;
		private bool leavingTime = false;
		private int drinkCount = 0;

		public override string ToString() {
			if(leavingTime && requiresNewDrink<=0) {
				return drinkCount + " drinks, leaving now";
			} else if(requiresNewDrink >= 0) { 
				return drinkCount + " drinks, " + requiresNewDrink + " new drink time";
			} else {
				return "Awaiting new drink"; 
			}
		}

		internal override int GetLevelForOrder() {
			// Falls back to level 2 when no inn was found.
			if(associatedShop == null) { return 2; }
			return this.associatedShop.LevelID;
		}

		public override SimActivity GetActivity() {
			return SimActivity.TAVERN;
		}

		public override void Init(ScriptSimBase sim, Object inObject) {
			base.Init(sim, inObject);
			nPC = sim as ScriptSim_NPC;
			// The level is checked before the region. If neither has an inn, tavernID stays -1.
			associatedShop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Inn, sim.CurrentLevel); // See if the town has an inn
			if(associatedShop==null) {
				associatedShop = (GameStatePlayGame.saveData.GetShopTypeInRegion(sim.GetAssociatedRegion(), ShopType.Inn));
            }
			if(associatedShop == null) {
				return;
			}
			tavernID = associatedShop.HomeID;
		}

		internal override void UpdateWhileMoving() {
			if(drinkPoint == null) {
				FindDrinkPoint();
			} else {
				// After a failed route that is no longer being computed, the destination is set
				// again so the sim retries the walk.
				if(!sim.moveComp.WaitingOnRoute && sim.moveComp.FailedRoute) { // if stuck walking to it - force skip
					sim.moveComp.SetCenteredDestination(drinkPoint.Location.Center);
                }
			}
        }

		protected void FindDrinkPoint() {
			drinkPoint = GameStatePlayGame.FindEatPoint(this.tavernID);
			if(drinkPoint != null) {
				drinkPoint.Occupy(sim);
			}
		}

		public override void Update() {
			// Without a drink point, a leaving sim only waits to reach the exit. Otherwise the
			// point search is retried, and a failure starts departure at once.
			if(drinkPoint == null) {
				if(leavingTime) {
					if(sim.HasReachedDestination()) {
						SimManager.RemoveTemporarySim(sim);
						sim.BrainOrders.RemoveAndCleanup<SimOrder_Tavern>(this);
					}
					return;
				}
				FindDrinkPoint();
				if(drinkPoint == null) {
					TimeToLeave();
					requiresNewDrink = 0;
					return;
				}
			} else if(drinkPoint != null && drinkPoint.Location.Intersects(sim.moveComp.Location) && drinkPoint.IsSimOccupying(sim)) {
				if(!sim.Working && !sim.moveComp.MovedThisFrame) { // ensure they are always facing a certain way when they stop walking - Facing towards drink spot
					sim.moveComp.FacingDirection = drinkPoint.GetFacingDirection();
					sim.ClearDestination();
                }
				// Only positive values count down, so -1 holds until GivenDrink sets a new timer.
				if(requiresNewDrink > 0) { requiresNewDrink--; }
				if(requiresNewDrink == 0) {
					if(leavingTime) {
						TimeToLeave();
						sim.talkComponent.AddDialogue(TextManager.Get("NPCInnLeaving"));
						// Freeing the point makes the occupancy check fail on later frames, so the
						// last branch removes the sim at the exit.
						if(drinkPoint.IsSimOccupying(sim)) { drinkPoint.Occupy(null); }
					} else {
						if(isDrinking) {
							sim.talkComponent.AddDialogue(TextManager.Get("NPCInnNextDrink"));
							this.associatedShop?.DrinkOrders.Add(new DrinkOrder() { DrinkType = DrinkType.Beginners, orderer=this }); // next drink
							requiresNewDrink = -1;
						} else {
							sim.talkComponent.AddDialogue(TextManager.Get("NPCInnNeedDrink"));
							this.associatedShop?.DrinkOrders.Add(new DrinkOrder() { DrinkType = DrinkType.Beginners, orderer=this }); // next drink
							requiresNewDrink = -1;
						}
					}
				}
				// A closed inn forces departure. With the timer at 0, the next frame takes the
				// leaving path above.
				if(this.associatedShop != null && !this.associatedShop.Open) { // end work day behaviour
					leavingTime = true;
					requiresNewDrink = 0;
				}
			} else {
				// Until leaving, a sim that is off its point keeps being sent back to it.
				if(!leavingTime) {
					sim.moveComp.SetCenteredDestination(drinkPoint.Location.Center);
				} else {
					if(sim.HasReachedDestination()) {
						SimManager.RemoveTemporarySim(sim);
						sim.BrainOrders.RemoveAndCleanup<SimOrder_Tavern>(this);
					}
				}
			}
		}

		/// <summary>
		/// Only sets the exit as destination; removal happens in Update once it is reached.
		/// </summary>
		private void TimeToLeave() {
			leavingTime = true;
			sim.Destination = GameStatePlayGame.FindLevelExit();
		}

		internal override void DrawShopDebug(BaseGame game) {
			if(this.drinkPoint == null) {
				game.DrawStringInBox("Finding drink point", game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f);
				return;
			}

			if(this.leavingTime) {
				game.DrawStringInBox("Leaving", game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f);
				return;
			}

			if(!sim.HasReachedDestination()) {
				game.DrawStringInBox("Reaching inn", game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f);
				return;
			}

			game.DrawStringInBox("Drink status - " + requiresNewDrink, game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f);
		}

		/// <summary>
		/// Frees the point only if this sim still holds it, and drops any unserved order made by
		/// this order.
		/// </summary>
		protected override void InternalCleanup() {
			if(drinkPoint != null) {
				if(drinkPoint.IsSimOccupying(sim)) {
					drinkPoint.Occupy(null);
				}
				this.associatedShop?.RemoveDrinkOrderIfPresent(this);
				drinkPoint = null;
			}
			isDrinking = false;
		}

		/// <summary>
		/// Assumes a drink point is held; StillWantsDrink reports whether one is.
		/// </summary>
		internal Point GetServeDrinkPosition() {
			return drinkPoint.Location.Center;
		}

		public bool IsInPositionToServe(Rectangle location) {
			return drinkPoint.Location.Intersects(location);
        }

        internal void GivenDrink() {
            sim.talkComponent.AddDialogue(TextManager.Get("NPCInnGivenDrink"));
            // Drinking lasts 200 to 399 frames before the next order.
            requiresNewDrink = BaseGame.randgenerator.Next(200, 400);
			this.drinkCount++;
			// For temporary sims the leaving chance is Next(10) < drinks × 3. That is 3 in 10
			// after one drink, 6 in 10 after two, and certain from three onward.
			if(SimManager.TemporarySims.Contains(sim)) {
				this.leavingTime = BaseGame.randgenerator.Next(10) < (drinkCount * 3);
			}
        }

		internal bool StillWantsDrink() {
			return drinkPoint != null;
		}
	}
}
