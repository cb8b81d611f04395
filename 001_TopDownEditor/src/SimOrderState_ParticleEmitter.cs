/*
 * On the first update it hands the emitter to the play state's particle engine, then advances at
 * once without waiting for the emitter.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_ParticleEmitter : SimpleSimOrderStateBase {
		public ParticleEmitter Emitter;

		public SimOrderState_ParticleEmitter(ScriptSimBase sim, SimOrder order, ParticleEmitter emitter) : base(sim, order,
			"ParticleEmitter") {
			Emitter = emitter;
		}

		public override void  Update (GameTime gameTime) {
			GameStatePlayGame.pengine.AddEmitter(Emitter);
			GoToNextState();
		}
	}
}
