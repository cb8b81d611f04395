/*
 * Keeps the sim cycling through random animations from a list and never ends on its own. Each
 * finished animation is replaced by a different random pick whenever the list has more than one
 * entry.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor {
	public class SimOrderState_PlayRandomAnimationLoop : SimpleSimOrderStateBase {
		public List<AnimationState> Animations;
		public AnimationState CurrentAnimation;

		public SimOrderState_PlayRandomAnimationLoop(ScriptSimBase sim, SimOrder order, List<AnimationState> animations) :
			base(sim, order, "PlayRandomAnimationLoop") {
			Animations = animations;
		}

		public override void Begin() {
			CurrentAnimation = Animations.GetRandomItem();
			Sim.AnimComp.TrySettingTempState(CurrentAnimation);
		}

		public override void Update(GameTime gameTime) {
			if(Sim.AnimComp.activeAnim.Finished) {
				AnimationState oldAnim = CurrentAnimation;
				// With a single entry the loop is skipped and the same animation restarts.
				while(oldAnim == CurrentAnimation && Animations.Count > 1) {
					CurrentAnimation = Animations.GetRandomItem();
				}


				Sim.AnimComp.TrySettingTempState(CurrentAnimation);
			}

			var validAnimInfo = Sim.AnimComp.GetAnimInfo(CurrentAnimation);
			// If another animation has replaced the active one, its start frame differs, and the
			// chosen animation is forced back.
			if(Sim.AnimComp.activeAnim.StartFrame != validAnimInfo.StartFrame) {
				Sim.AnimComp.TrySettingTempState(CurrentAnimation);
			}
		}

		public override string ToString() {
			return string.Format("Playing animation {0}", CurrentAnimation);
		}
	}
}
