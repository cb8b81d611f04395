/*
 * Follow state bound to the player: every hook reads the player's movement component, and follow
 * spots come from the player's followPointController. Begin claims a spot before base.Begin
 * resolves the target, and End releases it before the base clears movement.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_FollowPlayer : SimOrderState_Follow {
		/// <summary>
		/// toldToFollow defaults to true, which makes base.Begin set the personality's ToldToFollow
		/// flag.
		/// </summary>
		public SimOrderState_FollowPlayer(ScriptSimBase sim, SimOrder order, bool toldToFollow = true) : base(sim, order, "FollowPlayer") {
			ToldToFollow = toldToFollow;
		}

		public override void Begin() {
			FollowPoint = GameStatePlayGame.player.followPointController.AssignFollowSpot(Sim);
			base.Begin();
		}
		public override void End() {
			GameStatePlayGame.player.followPointController.RemoveFollowerFromSpot(Sim);
			base.End();
		}
		public override NearPointController GetNearPointController() {
			return GameStatePlayGame.player.followPointController;
		}
		public override FollowPoint GetFollowPoint() {
			return GameStatePlayGame.player.followPointController.AssignFollowSpot(Sim);
		}
		public override Point GetTargetOrigin() {
			return GameStatePlayGame.player.MovementComp.Centre.ToPoint();
		}
		public override Point GetTargetPosition() {
			return GameStatePlayGame.player.MovementComp.ActualCollision.Center;
		}
		public override Vector2 GetFacingDirection() {
			return GameStatePlayGame.player.MovementComp.FacingDirection;
		}
		public override void GetTargetSpeed(out float actualSpeed, out bool running) {
			// When the player did not move this frame, the sim aims at the base
			// PlayerEntity.MovementSpeed and never counts as running.
			if(GameStatePlayGame.player.MovementComp.MovedThisFrame) {
				actualSpeed = GameStatePlayGame.player.GetMoveSpeed();
				running = PlayerEntity.IsUsingSprintAnim();
			}
			else {
				actualSpeed = PlayerEntity.MovementSpeed;
				running = false;
			}
		}
	}
}
