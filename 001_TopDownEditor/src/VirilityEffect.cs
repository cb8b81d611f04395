/*
 * Buff effect that sets BonusVirility to 5 while enabled and resets it to 0, not to a prior value,
 * when disabled.
 */
namespace TopDownEditor
{
    public class VirilityEffect : BuffEffect
    {

        public override void EnablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.BonusVirility = 5;
        }

        public override void DisablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.BonusVirility = 0;
        }
    }
}
