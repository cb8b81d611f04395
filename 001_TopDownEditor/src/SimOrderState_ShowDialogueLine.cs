/*
 * Waits until the sim has no dialogue showing, adds the localized line for Key for Duration (two
 * by default), then advances.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_ShowDialogueLine : SimpleSimOrderStateBase {
		public string Key;
		public double Duration;

		public SimOrderState_ShowDialogueLine(ScriptSimBase sim, SimOrder order, string key, double duration = 2) :
			base(sim, order, "ShowDialogueLine") {
			this.Key = key;
			this.Duration = duration;
		}

		public override void Update(GameTime gameTime) {
			// Checked every frame, so the new line is only added once the current dialogue has
			// cleared.
			if(this.Sim.talkComponent.HasNoDialogue()) {
				Sim.talkComponent.AddDialogue(TextManager.Get(Key), Duration);
				GoToNextState();
			}
		}

		public override string ToString() {
			return "Show dialogue line: " + TextManager.Get(Key);
		}
	}
}
