/*
 * On the first update it asks the context dialogue manager for a line of the given type for this
 * sim, then advances without waiting for the line to show.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_ShowContextDialogueLine : SimpleSimOrderStateBase {
		public DialogueContextType Type;

		public SimOrderState_ShowContextDialogueLine(ScriptSimBase sim, SimOrder order, DialogueContextType type) :
			base(sim, order, "ShowDialogueLine") {
			this.Type = type;
		}

		public override void Update(GameTime gameTime) {
			GameStatePlayGame.ContextDialogueManager.TriggerDialogue(Sim, Type);
			GoToNextState();
		}

		public override string ToString() {
			return string.Format("Show dialogue line: {0}", Type);
		}
	}
}
