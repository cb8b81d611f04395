/*
 * Follow state aimed at another sim. Spots come from that sim's nearbyController, which the
 * constructor sets up first. Position, facing and speed are read from the target's moveComp.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_FollowSim : SimOrderState_Follow {
		public ScriptSimBase TargetSim;

		public SimOrderState_FollowSim(ScriptSimBase sim, SimOrder order, ScriptSimBase targetSim) : base(sim, order, "FollowSim") {
			TargetSim = targetSim;
			targetSim.SetupNearbyController();
			// Rerolls the offset the base constructor already drew, in the same -25 to 25 range.
			BackupOffset = new Point(BaseGame.randgenerator.Next(-25, 26), BaseGame.randgenerator.Next(-25, 26));
		}

		public override void Begin() {
			FollowPoint = TargetSim.nearbyController.AssignFollowSpot(Sim);
			// With no free spot around the target, the order is cancelled and base.Begin is
			// skipped, so no destination is set.
			if(FollowPoint == null) {
				Cancel();
				return;
			}
			base.Begin();
		}
		public override void End() {
			TargetSim.nearbyController.RemoveFollowerFromSpot(Sim);
			base.End();
		}
		public override NearPointController GetNearPointController() {
			return TargetSim.nearbyController;
		}
		public override FollowPoint GetFollowPoint() {
			return TargetSim.nearbyController.AssignFollowSpot(Sim);
		}
		public override Point GetTargetOrigin() {
			return TargetSim.moveComp.Centre.ToPoint();
		}
		public override Point GetTargetPosition() {
			return TargetSim.moveComp.ActualCollision.Center;
		}
		public override Vector2 GetFacingDirection() {
			return TargetSim.moveComp.FacingDirection;
		}
		public override void GetTargetSpeed(out float actualSpeed, out bool running) {
			actualSpeed = TargetSim.moveComp.GetNPCActualMoveSpeed();
			// The target counts as running whenever its speed boost is above zero.
			running = TargetSim.moveComp.SpeedBoost > 0;
		}
	}
}
