/*
 * Manages slots around a leader's movement component, each at an angle and distance from the
 * leader and holding at most one follower sim. The constructor builds either four cardinal combat
 * slots or ten follow slots, and UpdateFollowPositions forwards a heading to every slot. Followers
 * are placed by AssignFollowSpot or AssignFollowSpotForNPC, which pick the nearest free slot whose
 * position (leader centre plus RelativeOffset) has no map collision. GetNavigableFollowSpot keeps
 * a follower in its slot until that slot becomes blocked.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using MonoProtoFramework;

namespace TopDownEditor
{
    public class NearPointController
    {
        /// <summary>
        /// Slot order matters: every search returns the first match, and a tie on distance keeps
        /// the earlier slot.
        /// </summary>
        List<FollowPoint> FollowPoints = new List<FollowPoint>();
        /// <summary>
        /// Leader whose Centre anchors every slot; collision checks, distances and debug drawing
        /// all add slot offsets to it.
        /// </summary>
        MovementComponent associatedMoveComp;
        /// <summary>
        /// Five angles at MinDistance, then the same five at twice that distance, with the inner
        /// ring listed first; with MinDistance 40 the outer slots sit 80 away.
        /// </summary>
        internal void InitFollowWay(int MinDistance)
        {
            FollowPoints.Clear();

            // forward
            FollowPoints.Add(new FollowPoint(180, MinDistance, true));
            FollowPoints.Add(new FollowPoint(140, MinDistance, true));
            FollowPoints.Add(new FollowPoint(220, MinDistance, true));
            FollowPoints.Add(new FollowPoint(100, MinDistance, true));
            FollowPoints.Add(new FollowPoint(260, MinDistance, true));

            // back
            FollowPoints.Add(new FollowPoint(180, MinDistance * 2, true));
            FollowPoints.Add(new FollowPoint(140, MinDistance * 2, true));
            FollowPoints.Add(new FollowPoint(220, MinDistance * 2, true));
            FollowPoints.Add(new FollowPoint(100, MinDistance * 2, true));
            FollowPoints.Add(new FollowPoint(260, MinDistance * 2, true));
        }
        /// <summary>
        /// Four slots a quarter-turn apart, all at MinDistance.
        /// </summary>
        internal void InitCombatWay(int MinDistance)
        {
            FollowPoints.Clear();

            // cardinals
            FollowPoints.Add(new FollowPoint(0, MinDistance, false));
            FollowPoints.Add(new FollowPoint(90, MinDistance, false));
            FollowPoints.Add(new FollowPoint(180, MinDistance, false));
            FollowPoints.Add(new FollowPoint(270, MinDistance, false));
        }

        internal void StopAllFollowing()
        {
            // Only notifies each assigned follower's Personality; the slots themselves keep their
            // followers, and CleanFollowers is what clears them.
            foreach (var point in FollowPoints)
            {
                if (point.assignedFollower != null)
                {
                    point.assignedFollower.Personality.StopFollowing();
                }
            }
        }

        internal void RemoveFollowerFromSpot(ScriptSimBase follower)
        {
            // Frees only the first slot held by this follower, then stops.
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (FollowPoints[i].assignedFollower == follower)
                {
                    FollowPoints[i].assignedFollower = null;
                    return;
                }
            }
        }

        internal Point GetFollowSpotOffset(ScriptSimBase follower)
        {
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (FollowPoints[i].assignedFollower == follower)
                {
                    return FollowPoints[i].RelativeOffset;
                }
            }

            // Point.Zero also stands for not following, so a caller cannot tell it apart from a
            // slot with a zero offset.
            return Point.Zero;
        }

        internal FollowPoint GetFollowSpotForSim(ScriptSimBase follower)
        {
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (FollowPoints[i].assignedFollower == follower)
                {
                    return FollowPoints[i];
                }
            }

            // Null means the sim holds no slot.
            return null;
        }

        internal FollowPoint AssignFollowSpot(ScriptSimBase follower)
        {
            FollowPoint returnPoint = null;
            // Distances are truncated to int before comparing, and the strict less-than keeps the
            // first of equally near slots.
            int lowestDistance = Int32.MaxValue;
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (CanPointBeUsed(i))
                {
                    var dist = (int)Vector2.Distance(follower.moveComp.Centre, associatedMoveComp.Centre + FollowPoints[i].RelativeOffset.ToVector2());
                    if (dist < lowestDistance)
                    {
                        lowestDistance = dist;
                        returnPoint = FollowPoints[i];
                    }
                }
            }

            // When every slot is taken or blocked the result is null and nothing is assigned.
            if (returnPoint != null)
            {
                returnPoint.assignedFollower = follower;
            }

            return returnPoint;
        }

        /// <summary>
        /// Keeps the follower's current slot while it is usable. Otherwise it frees that slot
        /// before looking for a new one. A follower's own slot is checked for collision only, so a
        /// follower keeps the slot it holds until that slot becomes blocked.
        /// </summary>
        internal FollowPoint GetNavigableFollowSpot(ScriptSimBase follower)
        {
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (FollowPoints[i].assignedFollower == follower)
                {
                    // Only collision is checked here, because the occupancy test in CanPointBeUsed
                    // would reject a slot this follower already holds.
                    if (!GameStatePlayGame.currentMap.DoesPositionHaveCollision(associatedMoveComp.Centre.ToPoint() + FollowPoints[i].RelativeOffset))
                    {
                        return FollowPoints[i];
                    }
                    else
                    {
                        // Releasing the slot before searching means the follower cannot end up
                        // with two slots. The freed slot is still blocked, so CanPointBeUsed skips
                        // it and the search may return null.
                        FollowPoints[i].assignedFollower = null;
                        break;
                    }
                }
            }

            return AssignFollowSpot(follower);
        }

        /// <summary>
        /// A slot is usable when it is unoccupied and its point (leader centre truncated to a
        /// Point, plus the offset) has no map collision.
        /// </summary>
        private bool CanPointBeUsed(int i)
        {
            return FollowPoints[i].assignedFollower == null && !GameStatePlayGame.currentMap.DoesPositionHaveCollision(associatedMoveComp.Centre.ToPoint() + FollowPoints[i].RelativeOffset);
        }

        internal FollowPoint AssignFollowSpotForNPC(ScriptSimBase follower)
        {
            FollowPoint returnPoint = null;
            int lowestDistance = Int32.MaxValue;

            // preferential spots (100 and 260 angles)

            for (int i = 0; i < FollowPoints.Count; i++)
            {
                // The first pass considers only the 100 and 260 degree slots at exactly
                // PlayerEntity.FOLLOW_MIN_DISTANCE. In a follow layout built with that distance
                // these are the two inner side slots, and the outer ring is excluded.
                if (FollowPoints[i].Angle == 100 || FollowPoints[i].Angle == 260)
                {
                    if (FollowPoints[i].Distance == PlayerEntity.FOLLOW_MIN_DISTANCE)
                    {
                        if (CanPointBeUsed(i))
                        {
                            var dist = (int)Vector2.Distance(follower.moveComp.Centre, associatedMoveComp.Centre + FollowPoints[i].RelativeOffset.ToVector2());
                            if (dist < lowestDistance)
                            {
                                lowestDistance = dist;
                                returnPoint = FollowPoints[i];
                            }
                        }
                    }
                }
            }

            if (returnPoint != null)
            {
                returnPoint.assignedFollower = follower;
                return returnPoint;
            }
            else
            {
                // If neither side slot is usable, every slot competes on distance as usual.
                return AssignFollowSpot(follower);
            }
        }
        
        internal bool IsSimFollowing(ScriptSimBase follower)
        {
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (FollowPoints[i].assignedFollower == follower)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first follower in slot order whose current scripted behaviour matches, or
        /// null.
        /// </summary>
        internal ScriptSimBase GetFollowerWithScript(ScriptedBehaviours scriptedBehaviour)
        {
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (FollowPoints[i].assignedFollower != null)
                {
                    if (FollowPoints[i].assignedFollower.CurrentScriptedBehaviour == scriptedBehaviour)
                    {
                        return FollowPoints[i].assignedFollower;
                    }
                }
            }
            return null;
        }

        internal void DrawDebug(BaseGame game)
        {
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                // Each 10×10 marker has its top-left corner at the slot point. Gold marks an
                // assigned slot, red a free but blocked slot, and white a usable one.
                game.DrawColoredRectangle(new Rectangle((int)associatedMoveComp.Centre.X + FollowPoints[i].RelativeOffset.X, (int)associatedMoveComp.Centre.Y + FollowPoints[i].RelativeOffset.Y, 10, 10),
                    FollowPoints[i].assignedFollower != null ? Color.Gold : !CanPointBeUsed(i) ? Color.Red : Color.White);

                if (FollowPoints[i].assignedFollower != null)
                {
                    // Connects the slot to where its follower actually stands.
                    game.DrawLine(Color.White, associatedMoveComp.Centre + FollowPoints[i].RelativeOffset.ToVector2(), FollowPoints[i].assignedFollower.moveComp.Centre, 2);
                }
            }
        }

        internal void CleanFollowers()
        {
            // Drops every assignment without telling the followers.
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (FollowPoints[i].assignedFollower != null)
                {
                    FollowPoints[i].assignedFollower = null;
                }
            }
        }

        internal void UpdateFollowPositions(int angle)
        {
            // Every slot receives the same angle through UpdatePoint.
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                FollowPoints[i].UpdatePoint(angle);
            }
        }

        /// <summary>
        /// Lazy: slots are read as the caller enumerates them, not copied up front.
        /// </summary>
        internal IEnumerable<ScriptSimBase> GetFollowers()
        {
            for (int i = 0; i < FollowPoints.Count; i++)
            {
                if (FollowPoints[i].assignedFollower != null)
                {
                    yield return FollowPoints[i].assignedFollower;
                }
            }
        }

        public NearPointController(MovementComponent moveComp, FollowPointSetup followPointSetup, int mindist)
        {
            associatedMoveComp = moveComp;
            // Petting reuses the follow layout. Any other value leaves the list empty, so every
            // assignment returns null and every lookup finds nothing.
            switch (followPointSetup)
            {
                case FollowPointSetup.Combat:
                    InitCombatWay(mindist);
                    break;
                case FollowPointSetup.Follow:
                case FollowPointSetup.Petting:
                    InitFollowWay(mindist);
                    break;
                default:
                    break;
            }
        }

        public enum FollowPointSetup
        {
            Combat,
            Follow,
            Petting
        }
    }
}
