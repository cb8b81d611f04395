/*
 * Hides and shows the rabbit by player distance with two flags: when not visible and the player is
 * outside approximate range 140, one sleep animation state is set and it becomes visible; when
 * visible and the player comes within range, another sleep state starts once and, on its last
 * frame, the rabbit is marked not visible again.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class RabbitPersonality : SimPersonality
    {
		private bool visible;
        private bool startHiding;

        internal override void Update()
        {
            if (!visible)
            {
                if (!sim.IsPlayerApproxRange(140))
                {
                    sim.AnimComp.SetTempState(AnimationState.SLEEP, false, false, true);
                    visible = true;
                }
            }
            else
            {
                if (sim.IsPlayerApproxRange(140))
                {
                    if (!startHiding)
                    {
                        startHiding = true;
                        sim.AnimComp.SetTempState(AnimationState.SLEEP, false, true, false);
                    }
                    if (sim.AnimComp.IsOnLastAnimFrame())
                    {
                        visible = false;
                        startHiding = false;
                    }
                }
            }
        }
    }
}
