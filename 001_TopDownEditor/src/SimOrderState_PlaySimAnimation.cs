/*
 * Starts one animation as a temporary state at Begin, and advances when the active animation
 * reports finished.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_PlaySimAnimation : SimpleSimOrderStateBase {
		public AnimationState Animation;
		/// <summary>
		/// Passed to TrySettingTempState; whether a looping animation ever reports Finished is
		/// decided there.
		/// </summary>
		public bool Loop;

		public SimOrderState_PlaySimAnimation(ScriptSimBase sim, SimOrder order, AnimationState animation, bool loop = false) :
			base(sim, order, "PlaySimAnimation") {
			Animation = animation;
			Loop = loop;
		}

		public override void Begin() {
			Sim.AnimComp.TrySettingTempState(Animation, Loop);
		}

		public override void Update(GameTime gameTime) {
			if(Sim.AnimComp.activeAnim.Finished) {
				GoToNextState();
			}
		}
		public override string ToString() {
			return string.Format("Playing animation {0}", Animation);
		}
	}
}
