/*
 * Keeps a sim moving to an assigned spot around a target's movement component, which is the player
 * by default or a given sim. Init claims a spot from the target's controller. Update, which also
 * runs while moving, sets a speed boost by distance, reclaims the spot when it is missing or
 * blocked by collision, and paths to it. Cleanup releases the spot and resets the speed.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SimOrder_FollowCharacter : SimOrder
    {
        MovementComponent toFollow;
        NearPointController followPointController;
        FollowPoint followSpot;

        public SimOrder_FollowCharacter()
        {
            toFollow = GameStatePlayGame.player.MovementComp;
            followPointController = GameStatePlayGame.player.followPointController;
        }

        /// <summary>
        /// The target's nearby controller is set up before it is read, so the spot comes from that
        /// sim's controller.
        /// </summary>
        public SimOrder_FollowCharacter(ScriptSimBase tofollow)
        {
            toFollow = tofollow.moveComp;
            tofollow.SetupNearbyController();
            followPointController = tofollow.nearbyController;
        }

        public override void Init(ScriptSimBase sim, object inObject = null)
        {
            base.Init(sim, inObject);
            followSpot = followPointController.AssignFollowSpot(sim);
        }

        internal override int GetLevelForOrder() { return sim.CurrentLevel; }

        public override SimActivity GetActivity() { return SimActivity.NONE; }

        public override void Cleanup()
        {
            followPointController.RemoveFollowerFromSpot(sim);
            sim.ResetNormalSpeed();
            sim.moveComp.SpeedBoost = 0;
        }

        internal override void UpdateWhileMoving()
        {
            Update();
        }

        /// <summary>
        /// The boost tiers by closeness: failing the 500 check gives 3 and failing the 350 check
        /// gives 2. Between 300 and 350 an existing boost of 2 is kept, so the pace does not flip
        /// back and forth at 350. Closer in, the boost matches the player's sprint or drops to 0.
        /// </summary>
        public override void Update()
        {
            // handle speed boost while following player
            if (!sim.IsMoveCompCloseEnough(toFollow, 500f))
            {
                sim.moveComp.SpeedBoost = 3.0f;
            }
            else if (!sim.IsMoveCompCloseEnough(toFollow, 350f))
            {
                sim.moveComp.SpeedBoost = 2.0f;
            } 
            else if (sim.moveComp.SpeedBoost == 2.0f && !sim.IsMoveCompCloseEnough(toFollow, 300f)) {
            }
            else
            {
                // the up the pace if the player is using the sprint move
                if (IsFollowingPlayer()) {
                    sim.moveComp.SpeedBoost = PlayerEntity.IsUsingSprintAnim() ? 2 : 0;
                } else {
                    sim.moveComp.SpeedBoost = 0;
                }
            }
            // When following another sim, this sim copies that sim's normal speed.
            if (!IsFollowingPlayer()) {
                sim.moveComp.NormalSpeed = toFollow.NormalSpeed;
            }


            // if we don't have a follow spot, we need to find one
            if (followSpot == null || GameStatePlayGame.currentMap.DoesPositionHaveCollision(toFollow.Centre.ToPoint() + followSpot.RelativeOffset, 0))
            {
                // The current spot is released before a new one is requested, including when the
                // old spot was only blocked.
                followPointController.RemoveFollowerFromSpot(sim);
                followSpot = followPointController.AssignFollowSpot(sim);        
            }
            // if we have a valid follow spot, move there
            if(followSpot != null) {
                // The target is the target's centre, truncated to int, plus the spot's offset. If
                // no spot could be assigned, no move is issued this tick.
                Point wheretoGo = new Point((int)toFollow.Centre.X + followSpot.RelativeOffset.X, (int)toFollow.Centre.Y + followSpot.RelativeOffset.Y);
                sim.Move(wheretoGo.X, wheretoGo.Y, SimMovementPathingType.Pathfinding);
            }
        }

        bool IsFollowingPlayer() {
            return GameStatePlayGame.player.MovementComp == toFollow;
        }

        public override string ToString()
        {
            return "Follow";
        }
    }  
}
