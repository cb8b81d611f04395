/*
 * Keeps the wandering behaviour it inherits and reports itself as the insomnia activity.
 */
namespace TopDownEditor
{
    public class SimOrder_Insomnia : SimOrder_RandomWander
    {
        public override SimActivity GetActivity()
        {
            return SimActivity.INSOMNIA;
        }

        public override string ToString()
        {
            return ("Insomnia");
        }
    }
}
