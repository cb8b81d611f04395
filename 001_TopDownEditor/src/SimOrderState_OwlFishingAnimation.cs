/*
 * Plays a two-leg dive. After a short pause, the sim's draw offset slides down by TotalMovement
 * over MovementTime. At the bottom the fish is removed from the map, then the offset slides back
 * to zero and the state advances. Only the drawn offset changes, not the sim's moveComp location.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_OwlFishingAnimation : SimpleSimOrderStateBase {
		public enum OwlFishingDirection {
			Up, 
			Down
		}
		public AnimationState Animation;
		public GameObject_Fish TargetFish;

		public OwlFishingDirection FishingDirection = OwlFishingDirection.Down;
		public Vector2 MovementSpeed;
		public float MovementTime = 0.35f;

		public float PauseTimeBeforeDive = 0.5f;

		public Vector2 TotalMovement = new Vector2(0, 63);
		public Vector2 CurrentOffset = Vector2.Zero;
		
		public SimOrderState_OwlFishingAnimation(ScriptSimBase sim, SimOrder order, GameObject_Fish targetFish) : base(sim, order, "OwlFishingAnimation") {
			TargetFish = targetFish;
			Animation = AnimationState.FISH_DOWN;
			// Speed is distance over time: (0,63) / 0.35 s gives (0,180) units per second.
			MovementSpeed = TotalMovement / MovementTime;
		}

		public override void Begin() {
			Sim.AnimComp.DrawOffset = Point.Zero;
		}

		public override void Update(GameTime gameTime) {
			// Facing toward the fish is refreshed every frame, including during the pause.
			Sim.moveComp.TurnToFaceObject(TargetFish.Location.Center.ToVector2());

			if(PauseTimeBeforeDive > 0) {
				PauseTimeBeforeDive -= (float)gameTime.ElapsedGameTime.TotalSeconds;
				if(PauseTimeBeforeDive <= 0) {
					// The dive animation starts only on the frame the pause runs out.
					Sim.AnimComp.TrySettingTempState(Animation);
				}
				return;
			}

			float multiplier = FishingDirection == OwlFishingDirection.Down ? 1 : -1;
			Vector2 moveBy = MovementSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * multiplier;
			CurrentOffset += moveBy;

			Sim.AnimComp.DrawOffset = CurrentOffset.ToPoint();
			
			if(FishingDirection == OwlFishingDirection.Down) {
				if(CurrentOffset.Y >= TotalMovement.Y) {
					FishingDirection = OwlFishingDirection.Up;
					// Clamps any overshoot so the climb starts exactly at the bottom; for example,
					// 65 is set back to 63.
					CurrentOffset.Y = TotalMovement.Y;
					
					Animation = AnimationState.FISH_UP;
					Sim.AnimComp.TrySettingTempState(Animation);
					
					// The fish leaves the map at the lowest point of the dive.
					GameStatePlayGame.currentMap.RemoveDynamicGameObject(TargetFish);
				}
			} else {
				if(CurrentOffset.Y <= 0) {
					CurrentOffset.Y = 0;
					// Resetting the offset puts the sprite back on the sim before the next state.
					Sim.AnimComp.DrawOffset = Point.Zero;
					GoToNextState();
				}
			}
		}

		public override string ToString() {
			return string.Format("Playing animation {0}", Animation);
		}
	}
}
