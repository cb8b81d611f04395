/*
 * Random wander order that only changes the reported activity and name.
 */
namespace TopDownEditor
{
	public class SimOrder_House : SimOrder_RandomWander
	{
		public override SimActivity GetActivity()
		{
			return SimActivity.HOUSE;
		}
		public override string ToString()
		{
			return "House";
		}
	}
}
