/*
 * Order that sends the sim to the centre of a level region through a state machine, moving there
 * and then waiting for a story task to complete. Player-target stopping is off for the whole order
 * and restored in cleanup, and the order's level is the region's level.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using TopDownEditor.NewUI.Screens;
namespace TopDownEditor
{
	public class SimOrder_GoToRegion : SimOrder
	{
		public LevelRegion Region;
		public SimOrder_GoToRegion(LevelRegion region)
		{
			this.Region = region;
		}
		public override void Init(ScriptSimBase sim, object inObject)
		{
			base.Init(sim, inObject);
			this.StateMachine = new SimpleStateMachine(true);
			this.sim.SetStopByPlayerTarget(false);
			this.StateMachine.QueueState(new SimOrderState_MoveToDestination(this.sim, this, this.Region.Bounds.Center));
			this.StateMachine.QueueState(new SimOrderState_WaitForStoryTaskToComplete(this.sim, this));
			// If the state machine cannot start, the order cancels itself at once.
			if (!this.StateMachine.Start())
			{
				this.Cancel();
			}
		}
		public override SimActivity GetActivity()
		{
			return SimActivity.NONE;
		}
		public override void Update()
		{
		}
		protected override void InternalCleanup()
		{
			this.sim.SetStopByPlayerTarget(true);
		}
		internal override int GetLevelForOrder()
		{
			return this.Region.LevelID;
		}
		public override string ToString()
		{
			return base.StateBasedToString();
		}
	}
}
