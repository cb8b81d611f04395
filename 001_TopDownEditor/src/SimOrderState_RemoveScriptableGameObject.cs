/*
 * On its first update it removes the stored scriptable object from whichever map is current, then
 * advances; Begin does nothing.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_RemoveScriptableGameObject : SimpleSimOrderStateBase {
		public ScriptableGameObject GameObject;

		public SimOrderState_RemoveScriptableGameObject(ScriptSimBase sim, SimOrder order, ScriptableGameObject gameObject) 
			: base(sim, order, "RemoveScriptableGameObject") {
			GameObject = gameObject;
		}

		public override void Begin() { }

		public override void Update(GameTime gameTime) {
			GameStatePlayGame.currentMap.RemoveDynamicGameObject(GameObject);
			GoToNextState();
		}

		public override string ToString() {
			// Reads GameObject.Name, so GameObject must be non-null for this text.
			return "Removing object " + GameObject.Name;
		}
	}
}
