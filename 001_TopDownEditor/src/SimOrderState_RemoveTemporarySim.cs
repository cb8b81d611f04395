/*
 * Order state that waits a given number of seconds, then removes the temporary sim from SimManager
 * and advances the order.
 */
namespace TopDownEditor
{
public class SimOrderState_RemoveTemporarySim : SimpleSimOrderStateBase
{
		public float DelaySeconds;

        public SimOrderState_RemoveTemporarySim(ScriptSimBase sim, SimOrder order, float delaySeconds)
            : base(sim, order, "RemoveTemporarySim")
        {
            DelaySeconds = delaySeconds;
        }

        public override void Begin()
        {
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Counts down by the frame's elapsed game time, so a delay of zero or less removes the
            // sim on the first Update.
            DelaySeconds -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (DelaySeconds <= 0)
            {
                SimManager.RemoveTemporarySim(Sim);
                GoToNextState();
            }
        }

        public override string ToString()
        {
            return string.Format("Removing temporary sim {0} in {1:0.00}s", Sim.Name, DelaySeconds);
        }

}
}
