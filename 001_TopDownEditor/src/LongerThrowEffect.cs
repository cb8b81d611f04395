/*
 * Buff effect that turns the player's LongerThrow flag on when enabled and off when disabled.
 */
namespace TopDownEditor
{
    public class LongerThrowEffect : BuffEffect
    {
        public override void EnablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.LongerThrow = true;
        }

        public override void DisablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.LongerThrow = false;
        }
    }
}
