/*
 * Spaces every sim running this order evenly around the Worshipshire WORSHIPCIRCLE region, and
 * turns each one to face the centre once it arrives. All instances share the static Participants
 * list. Init adds the sim and InternalCleanup removes it, and both then recompute every
 * participant's slot.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    class SimOrder_DruidaCelebrator : SimOrder
    {
        /// <summary>
        /// Static, so it holds sims from every celebrator order at once.
        /// </summary>
        public static List<ScriptSimBase> Participants = new List<ScriptSimBase>();
        public LevelRegion CircleRegion;
        public int Distance = 15;
        Point startWander;
        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            CircleRegion = LevelRegionManager.GetRegion((int)LevelLookup.Worshipshire, "WORSHIPCIRCLE");
            Participants.Add(sim);
            UpdateParticipants();
        }
        
        protected override void InternalCleanup()
        {
            Participants.Remove(sim);
            UpdateParticipants();
        }

        public void UpdateParticipants()
        {
            int count = 0;
            foreach (var partic in Participants)
            {
                SimOrder_DruidaCelebrator celeb;
                // Only sims whose top order is a celebrator get a slot and advance count, but the
                // total passed is the full list count.
                if (partic.BrainOrders.TryGetTop< SimOrder_DruidaCelebrator>(out celeb))
                {
                    celeb.UpdatePosition(count, Participants.Count);
                    count++;
                }
            }
        }

        public void UpdatePosition(int index, int total)
        {
            // The radius is half the smaller side of the region bounds: a 400 by 300 region gives
            // 150.
            int radius = System.Math.Min(CircleRegion.Bounds.Width, CircleRegion.Bounds.Height) / 2;
            var pt = CircleMath.GetPointOnCircle(CircleRegion.Bounds.Center.ToVector2(), radius, index, total);
            sim.Move(pt.ToPoint());
        }

        public override void Update()
        {
           

            if (sim.HasReachedDestination())
            {
                sim.moveComp.TurnToFaceObject(CircleRegion.Bounds.Center.ToVector2());
            }            
        }
    }
}
