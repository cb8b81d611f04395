/*
 * A random-wander order that differs only by reporting the VISITCOW activity and the name Visit
 * Cow.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SimOrder_VisitCow : SimOrder_RandomWander
    {
        public override SimActivity GetActivity()
        {
            return SimActivity.VISITCOW;
        }

        public override string ToString()
        {
            return "Visit Cow";
        }

        public SimOrder_VisitCow()
        {
        }
    }
}
