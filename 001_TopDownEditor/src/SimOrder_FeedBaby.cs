/*
 * Random wander order whose only difference is reporting the feed-baby activity and name.
 */
namespace TopDownEditor
{
	public class SimOrder_FeedBaby : SimOrder_RandomWander
	{
		public override SimActivity GetActivity()
		{
			return SimActivity.FEEDBABY;
		}
		public override string ToString()
		{
			return "Feed baby";
		}
	}
}
