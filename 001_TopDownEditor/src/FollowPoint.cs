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
    }
}
