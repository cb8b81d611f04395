/*
 * Each update walks the sim to the position its home gives for the sim's unique ID; with no home
 * it does nothing.
 */
namespace TopDownEditor
{
	public class SimOrder_GetUp : SimOrder
	{
		public override void Update()
		{
			if (this.sim.GetHome(GameStatePlayGame.Overview) != null)
			{
				this.sim.Move(this.sim.GetHome(GameStatePlayGame.Overview).GetSimPosition(this.sim.UniqueID));
			}
		}
		public override SimActivity GetActivity()
		{
			return SimActivity.GETUP;
		}
		public override string ToString()
		{
			return "Get up";
		}
	}
}
