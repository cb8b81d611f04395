/*
 * Buff effect that sets the player's BrassDigSpotChance to 3 while enabled and back to 5 when
 * disabled.
 */
namespace TopDownEditor
{
    public class DigSpotEffect : BuffEffect
    {
        public override void EnablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.BrassDigSpotChance = 3;
        }

        public override void DisablePlayerEffect()
        {
            GameStatePlayGame.player.buffVariables.BrassDigSpotChance = 5;
        }
    }
}
