/*
 * On the first update it applies whichever of the three optional speed values were given, then
 * advances.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_SetSpeed : SimpleSimOrderStateBase {
		public float? NormalSpeed;
		public float? SpeedBoost;
		public float? FixedMoveSpeed;

		/// <summary>
		/// A null argument leaves that setting unchanged; for example, passing only speedBoost: 1
		/// changes the boost and nothing else.
		/// </summary>
		public SimOrderState_SetSpeed(ScriptSimBase sim, SimOrder order, float? normalSpeed = null, float? speedBoost = null, float? fixedMoveSpeed = null) :
			base(sim, order, "SetSpeed") {
			NormalSpeed = normalSpeed;
			SpeedBoost = speedBoost;
			FixedMoveSpeed = fixedMoveSpeed;
		}

		public override void Update(GameTime gameTime) {
			if(NormalSpeed.HasValue) {
				Sim.NormalSpeed = NormalSpeed.Value;
			}
			if(SpeedBoost.HasValue) {
				Sim.moveComp.SpeedBoost = SpeedBoost.Value;
			}
			if(FixedMoveSpeed.HasValue) {
				Sim.moveComp.FixedMoveSpeed = FixedMoveSpeed.Value;
			}
			
			GoToNextState();
		}
	}
}
