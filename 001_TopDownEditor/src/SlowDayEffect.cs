/*
 * Buff effect that sets the player's SlowDay flag while enabled and clears it when disabled.
 */
namespace TopDownEditor
{
    public class SlowDayEffect : BuffEffect
    {
        public override void EnablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.SlowDay = true;
        }

        public override void DisablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.SlowDay = false;
        }
    }
}
