/*
 * A random-wander order that differs only by reporting the TENDCATS activity and the name Tend
 * Cats.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SimOrder_TendCats : SimOrder_RandomWander
    {
        public override SimActivity GetActivity()
        {
            return SimActivity.TENDCATS;
        }

        public override string ToString()
        {
            return "Tend Cats";
        }

        public SimOrder_TendCats()
        {
        }
    }
}
