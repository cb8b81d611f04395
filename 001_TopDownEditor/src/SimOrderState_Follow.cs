/*
 * Keeps a sim trailing a target. Derived classes supply the target's origin, position, facing and
 * speed, plus a NearPointController that hands out follow spots. Begin resolves a goal from the
 * assigned spot's offset. When no usable spot exists, the goal falls back to a random offset near
 * the target or to the nearest valid nav tile. Update recomputes the goal only after it drifts by
 * CHANGE_TARGET_DISTANCE, then picks a move speed from distance and on-screen visibility. End
 * clears the destination, the speed and the personality follow flag.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public abstract class SimOrderState_Follow : SimpleSimOrderStateBase {
		/// <summary>
		/// 32 world units: the destination is only recomputed once the ideal follow point has moved
		/// this far from the current Target.
		/// </summary>
		public const float CHANGE_TARGET_DISTANCE = 16 * 2;

		public FollowPoint FollowPoint;

		public Point Target;
		public Point BackupOffset;
		public bool ToldToFollow;

		public abstract void GetTargetSpeed(out float actualSpeed, out bool running);
		public abstract Point GetTargetOrigin();
		public abstract FollowPoint GetFollowPoint();
		public abstract NearPointController GetNearPointController();
		public abstract Point GetTargetPosition();
		public abstract Vector2 GetFacingDirection();

		public SimOrderState_Follow(ScriptSimBase sim, SimOrder order, string name) : base(sim, order, name) {
			// Each axis is drawn from -25 to 25 inclusive, because Next's upper bound is
			// exclusive. The offset is used around the target when no follow spot is usable.
			BackupOffset = new Point(BaseGame.randgenerator.Next(-25,26), BaseGame.randgenerator.Next(-25, 26));
		}

		/// <summary>
		/// Tries the current spot first. If that spot lands off the nav grid, it releases the spot
		/// and asks for another. With no spot at all, it uses GetBackupPosition.
		/// </summary>
		public Point GetTarget() {
			if(FollowPoint == null) {
				FindNewFollowPoint();
			}
			
			if(FollowPoint == null) {
				return GetBackupPosition();
			}
			Point pointToReach = GetTargetOrigin() + FollowPoint.RelativeOffset;

			if(TopDownMap.IsValidNavPosition(TopDownMap.ToTilePoint(pointToReach))) {
				return pointToReach;
			}

			FindNewFollowPoint();
			if(FollowPoint == null) {
				return GetBackupPosition();
			}

			return GetTargetOrigin() + FollowPoint.RelativeOffset;
		}

		/// <summary>
		/// Falls back in order: target plus BackupOffset, then the nearest valid tile to the
		/// target, then the raw target position if no valid tile is found.
		/// </summary>
		public Point GetBackupPosition() {
			Point pointToReach = GetTargetPosition() + BackupOffset;

			if(!TopDownMap.IsValidNavPosition(TopDownMap.ToTilePoint(pointToReach))) {
				pointToReach = GetTargetPosition();
				if(!TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(pointToReach), out Point nearestNavTile)) {
					return pointToReach;
				}

				return TopDownMap.ToWorldPoint(nearestNavTile);
			}

			return pointToReach;
		}

		/// <summary>
		/// Frees the current spot with the controller before requesting a new one; GetTarget
		/// handles a null result.
		/// </summary>
		public void FindNewFollowPoint() {
			if(FollowPoint != null) {
				GetNearPointController().RemoveFollowerFromSpot(Sim);
			}
			FollowPoint = GetFollowPoint();
		}

		public override void Begin() {
			Target = GetTarget();
			Sim.Destination = Target;
			if(Sim.Personality != null && ToldToFollow) {
				Sim.Personality.ToldToFollow = true;
			}
		}

		public override void End() {
			Sim.ClearDestination();
			Sim.FullSpeedReset();
			if(Sim.Personality != null) {
				Sim.Personality.ToldToFollow = false;
			}
		}

		public override void Update(GameTime gameTime) {
			// CheckTargetDistance calls GetTarget, which can swap follow spots even when the
			// distance stays under the threshold.
			if(CheckTargetDistance() >= CHANGE_TARGET_DISTANCE) {
				Target = GetTarget();
				Sim.Destination = Target;
			}

			GetTargetSpeed(out float actualSpeed, out bool running);

			float dist = Vector2.Distance(Sim.moveComp.ActualCollision.Location.ToVector2(), Target.ToVector2());
			
			// Pads the camera view by 100 on every side; for example, a 640x360 view at (0,0)
			// becomes 840x560 starting at (-100,-100).
			Rectangle viewArea = BaseGame.camera.GetVisibleArea();
			int threshold = 100;
			viewArea.X -= threshold;
			viewArea.Y -= threshold;
			viewArea.Width += threshold * 2;
			viewArea.Height += threshold * 2;

			// If not visible then speed up to catch their target
			if(!Sim.moveComp.Location.Intersects(viewArea)) {
				Sim.moveComp.FixedMoveSpeed = actualSpeed + 10;
			} else if(dist > 400) {
				// Example: a walking target at speed 3 that is 500 away gives 3 + 2 + 1 = 6; a
				// running target gives 5.
				Sim.moveComp.FixedMoveSpeed = actualSpeed + 2 + (running ? 0 : 1);
			} else if(dist > 250) {
				Sim.moveComp.FixedMoveSpeed = actualSpeed + 1 + (running ? 0 : 1);
			} else if(dist > 150) {
				Sim.moveComp.FixedMoveSpeed = actualSpeed + 0.5f + (running ? 0 : 0.5f);
			} else {
				Sim.moveComp.FixedMoveSpeed = actualSpeed;
			}

			// Being the player's target halts a sim flagged StopByPlayerTarget, overriding every
			// speed tier above.
			if(GameStatePlayGame.player.TargetedSim == Sim && Sim.StopByPlayerTarget) {
				running = false;
				Sim.moveComp.FixedMoveSpeed = 0;
			}

			// Boost turns on when the target runs or the fixed speed is at least one above the
			// target's. A non-running 200-unit gap gives +0.5+0.5 = +1, so it turns on.
			if(running || (Sim.moveComp.FixedMoveSpeed.HasValue && Sim.moveComp.FixedMoveSpeed >= actualSpeed + 1)) {
				Sim.moveComp.SpeedBoost = 1;
			} else {
				Sim.moveComp.SpeedBoost = 0;
			}
			
			if(Sim.HasReachedDestination()) {
				// Once arrived, the sim copies the target's facing.
				Sim.moveComp.SetFacing(GetFacingDirection());
			}
		}

		public float CheckTargetDistance() {
			return Vector2.Distance(Target.ToVector2(), GetTarget().ToVector2());
		}
	}
}
