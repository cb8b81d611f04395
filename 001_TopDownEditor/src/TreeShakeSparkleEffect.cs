/*
 * Buff effect that turns the player's TreeShakeSparkle flag on when enabled and off again when
 * disabled.
 */
namespace TopDownEditor
{
    public class TreeShakeSparkleEffect : BuffEffect
    {
        public override void EnablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.TreeShakeSparkle = true;
        }

        public override void DisablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.TreeShakeSparkle = false;
        }
    }
}
