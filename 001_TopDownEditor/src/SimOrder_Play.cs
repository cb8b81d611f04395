/*
 * Keeps the wandering behaviour it inherits and reports itself as the play activity.
 */
namespace TopDownEditor
{
    public class SimOrder_Play : SimOrder_RandomWander
    {
        public override SimActivity GetActivity()
        {
            return SimActivity.PLAY;
        }

        public override string ToString()
        {
            return ("Play");
        }
    }
}
