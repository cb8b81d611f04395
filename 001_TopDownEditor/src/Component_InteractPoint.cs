/*
 * Manages a set of spots around an owner object, each stored as an offset from the owner's centre,
 * where sims stand to interact with it. A sim claims the first spot that is free and not on a
 * collision position of the current map, and keeps it until RemoveInteractee frees it. Lookups
 * match the sim by reference. Spots are added with SetupInteractPoint, and nothing here removes
 * them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using MonoProtoFramework;


namespace TopDownEditor 
{ 
    public class Component_InteractPoint
    {
        private ScriptableGameObject parent;
        /// <summary>
        /// Each FollowPoint holds an offset from parent's centre and the sim assigned to it, null
        /// when free; list order decides which spot is tried first.
        /// </summary>
        List<FollowPoint> interactPoints = new List<FollowPoint>();
           
        public Component_InteractPoint(ScriptableGameObject inParent)
        {
            parent = inParent;
        }

        public void SetupInteractPoint(Point loc)
        {
            interactPoints.Add(new FollowPoint(loc));
        }

        /// <summary>
        /// Toggles the follow override of every sim holding a spot; the assignments themselves stay
        /// unchanged.
        /// </summary>
        private void StopAllInteracts()
        {
            foreach (FollowPoint fp in interactPoints)
            {
                if (fp.assignedFollower != null)
                {
                    fp.assignedFollower.Personality.ToggleFollowOverride();
                }
            }
        }

        internal void RemoveInteractee(ScriptSimBase sim)
        {
            // Frees only the first spot that matches the sim.
            for (int i = 0; i < interactPoints.Count; i++)
            {
                if (interactPoints[i].assignedFollower == sim)
                {
                    interactPoints[i].assignedFollower = null;
                    return;
                }
            }
        }

        internal Point GetInteractSpotOffset(ScriptSimBase sim)
        {
            for (int i = 0; i < interactPoints.Count; i++)
            {
                if (interactPoints[i].assignedFollower == sim)
                {
                    return interactPoints[i].RelativeOffset;
                }
            }
            // A sim with no spot gets Point.Zero, the same value a spot at the exact centre would
            // return.
            return Point.Zero;
        }

        /// <summary>
        /// Claims the first free spot whose world position has no collision and returns that world
        /// position. Example: owner centre (100,80) and offset (-16,0) give (84,80). If no spot is
        /// usable, nothing is claimed and Point.Zero comes back.
        /// </summary>
        internal Point AssignFixedInteractPoint(ScriptSimBase sim)
        {
            for (int i = 0; i < interactPoints.Count; i++)
            {
                if (interactPoints[i].assignedFollower == null && !GameStatePlayGame.currentMap.DoesPositionHaveCollision(parent.Location.Center + interactPoints[i].RelativeOffset, 0))
                {
                    interactPoints[i].assignedFollower = sim;
                    return interactPoints[i].RelativeOffset + parent.Location.Center;
                }
            }
            return Point.Zero;
        }

        /// <summary>
        /// Same search and claim, but returns the offset instead of the world position.
        /// </summary>
        internal Point AssignRelativeInteractPoint(ScriptSimBase sim)
        {
            for (int i = 0; i < interactPoints.Count; i++)
            {
                if (interactPoints[i].assignedFollower == null && !GameStatePlayGame.currentMap.DoesPositionHaveCollision(parent.Location.Center + interactPoints[i].RelativeOffset, 0))
                {
                    interactPoints[i].assignedFollower = sim;
                    return interactPoints[i].RelativeOffset;
                }
            }
            return Point.Zero;
        }

        

        internal bool IsSimInteracting(ScriptSimBase sim)
        {
            for (int i = 0; i < interactPoints.Count; i++)
            {
                if (interactPoints[i].assignedFollower == sim)
                {
                    return true;
                }
            }
            return false;
        }

        internal void DrawDebug(BaseGame game)
        {
            foreach (FollowPoint fp in interactPoints)
            {
                // Each spot is drawn as an 8x8 square centred on it, gray when free and white when
                // taken.
                game.DrawColoredRectangle(new Rectangle(parent.Location.Center + fp.RelativeOffset - new Point(4), new Point(8)),
                    fp.assignedFollower == null ? Color.Gray: Color.White);
            }
        }
    }
}
