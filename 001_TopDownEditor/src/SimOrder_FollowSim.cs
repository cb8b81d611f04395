/*
 * Has a sim follow another sim by running a one-state machine built in Init; the order cancels
 * itself if the machine cannot start. The machine is ticked both in Update and while moving. The
 * order's level is whichever level the sim is on.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
	public class SimOrder_FollowSim : SimOrder
	{
		public ScriptSimBase TargetSim;

		public SimOrder_FollowSim(ScriptSimBase targetSim)
		{
			TargetSim = targetSim;
		}

		public override void Init(ScriptSimBase sim, object inObject)
		{
			base.Init(sim, inObject);

			StateMachine = new SimpleStateMachine(true);
			StateMachine.QueueState(new SimOrderState_FollowSim(sim, this, TargetSim));
			
			if (!StateMachine.Start())
			{
				Cancel();
			}
		}

		public override SimActivity GetActivity()
		{
			return SimActivity.FOLLOW;
		}

		internal override void UpdateWhileMoving()
		{
			this.Update();
		}

		public override void Update()
		{
			StateMachine.Update(GameStatePlayGame.GameTime);
		}

		protected override void InternalCleanup()
		{
		}

		internal override int GetLevelForOrder()
		{
			return sim.CurrentLevel;
		}
	}
}
