using System;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    /// <summary>
    /// Slot at an offset from its owner; assignedFollower is null while the slot is free.
    /// </summary>
    public class FollowPoint
    {
        public ScriptSimBase assignedFollower = null;
        public Point RelativeOffset;

        public FollowPoint(Point offset)
        {
            assignedFollower = null;
            RelativeOffset = offset;
        }

        /// <summary>
        /// Degrees from the owner's facing (or from east when it does not turn with the owner).
        /// </summary>
        public int Angle;
        public int Distance;
        private bool turnsWithOwner;

        /// <summary>
        /// A slot Distance pixels from the owner at Angle degrees; when turnsWithOwner, the angle
        /// is measured from the owner's facing, so the slot turns with it.
        /// </summary>
        public FollowPoint(int angle, int distance, bool turnsWithOwner)
        {
            Angle = angle;
            Distance = distance;
            this.turnsWithOwner = turnsWithOwner;
            UpdatePoint(0);
        }

        /// <summary>
        /// Re-aims the slot for the owner facing ownerAngle degrees.
        /// </summary>
        public void UpdatePoint(int ownerAngle)
        {
            double radians = MathHelper.ToRadians(Angle + (turnsWithOwner ? ownerAngle : 0));
            RelativeOffset = new Point((int)Math.Round(Math.Cos(radians) * Distance), (int)Math.Round(Math.Sin(radians) * Distance));
        }

    }
}
