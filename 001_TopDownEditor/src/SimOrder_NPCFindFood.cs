/*
 * Drives a sim through a meal as a small state machine stepped by Update. The sim picks its home's
 * pantry (before noon) or stove, walks there, and spends 100 update ticks there. It then claims an
 * eat point, walks to it and eats once standing on it. InternalCleanup releases the eat point,
 * draws an expected toilet hour and resets the state, timer and target so the order can start
 * over.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor {
	public class SimOrder_NPCFindFood : SimOrder {
		enum FoodState {
			CHECK_FOR_FOOD,
			REACH_LARDER,
			REACH_OVEN,
			LARDER_SEARCH,
			OVEN_COOK,
			GO_EAT,
		}
		
		/// <summary>
		/// Counted in Update calls, not seconds, and shared by both the pantry and stove waits.
		/// </summary>
		int activityTime = 100;
		ScriptObject_LevelMarker eatPoint;
		FoodState state;

		InteractableObject objectToHeadTo;
		Point headTo;

		public override string ToString() {
			return "Find food";
		}

		public override SimActivity GetActivity() {
			return SimActivity.EAT;
		}

		public override void Update() {
			switch(state) {
				case FoodState.CHECK_FOR_FOOD:

					// Before noon sims will check the pantry first, otherwise the stove.
					if(GameStatePlayGame.TimeOfDay < 12) {
						// If no pantry is found, objectToHeadTo stays null and the stove check
						// below runs in the same tick.
						objectToHeadTo = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, sim.AssociatedHome);
						
						if(objectToHeadTo != null) {
							headTo = objectToHeadTo.GetNavPoint();
							state = FoodState.REACH_LARDER;
						}
					}

					if(objectToHeadTo == null) {
						objectToHeadTo = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Stove, sim.AssociatedHome);
						if(objectToHeadTo != null) {
							headTo = objectToHeadTo.GetNavPoint();
							state = FoodState.REACH_OVEN;
						}
					}
					
					// With neither object found, the state stays CHECK_FOR_FOOD and the search
					// repeats on the next update.
					break;
				case FoodState.REACH_LARDER:
					// Move is called every tick while walking, always with the same point.
					sim.Move(headTo);
					if(sim.HasReachedDestination()) {
						state = FoodState.LARDER_SEARCH;
					}

					break;
				case FoodState.REACH_OVEN:
					sim.Move(headTo);
					if(sim.HasReachedDestination()) {
						state = FoodState.OVEN_COOK;
					}

					break;
				case FoodState.LARDER_SEARCH:
					activityTime--;
					if(activityTime <= 0)
						state = FoodState.GO_EAT;
					break;
				case FoodState.OVEN_COOK:
					activityTime--;
					if(activityTime <= 0)
						state = FoodState.GO_EAT;
					break;
				case FoodState.GO_EAT:
					if(eatPoint == null) {
						// The found point is claimed at once with Occupy; if none is found, the
						// search repeats on the next update.
						eatPoint = GameStatePlayGame.FindEatPoint(sim, true) as ScriptObject_LevelMarker;
						if(eatPoint != null) {
							eatPoint.Occupy(sim);
						}
					} else {
						if(eatPoint.Location.Intersects(sim.moveComp.Location)) {
							// Facing is set only on frames without movement.
							if(!sim.moveComp.MovedThisFrame) {
								sim.moveComp.SetFacing(eatPoint.GetFacingDirection());
							}
							if(!sim.Eating)
								sim.Eating = true;
						} else {
							sim.Move(eatPoint.Location.Center);
						}
					}
					break;
			}
		}

		protected override void InternalCleanup() {
			if(eatPoint != null) {
				eatPoint.Occupy(null);
				eatPoint = null;
			}
			// Draws a value from 1 to 6 inclusive (Next's upper bound is exclusive) for the
			// expected toilet hour.
			sim.SetExpectedToiletHour(BaseGame.randgenerator.Next(1, 7));
			sim.Eating = false;
			state = FoodState.CHECK_FOR_FOOD;
			activityTime = 100;
			objectToHeadTo = null;
		}
	}
}
