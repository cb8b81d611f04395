/*
 * Counts TimeSeconds down in game time, then triggers the target's interaction once and advances.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_ToggleInteractable : SimpleSimOrderStateBase {
		public InteractableObject Target;
		public float TimeSeconds;

		public SimOrderState_ToggleInteractable(ScriptSimBase sim, SimOrder order, InteractableObject target, float timeSeconds) :
			base(sim, order, "ToggleInteractable") {
			this.Target = target;
			this.TimeSeconds = timeSeconds;
		}

		public override void Update(GameTime gameTime) {
			TimeSeconds -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			if(TimeSeconds <= 0) {
				// Fires on the frame the countdown crosses zero; for example, 1.0 s with 0.4 s
				// frames fires on the third update.
				Target.OnInteract();
				GoToNextState();
			}
		}

		public override string ToString() {
			// The text falls back to NULL so a state without a target can still be printed.
			if(Target == null) {
				return "Interacting with NULL [" + Name + "]";
			} else {
				return string.Format("Interacting with {0} [{1}] in {2:0.00}s", Target.Name, Name, TimeSeconds);
			}
		}
	}
}
