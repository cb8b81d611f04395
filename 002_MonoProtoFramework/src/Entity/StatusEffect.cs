/*
 * Builds a status effect from a player action. Duration becomes an absolute expiry time as in
 * DmgOverTime, or stays -1 for permanent.
 */
namespace MonoProtoFramework.Entity
{
    public class StatusEffect
    {
        public double Duration = -1; //duration of -1 is perma
        public StatusEffectType typeofstatuseffect;
        public double modifier = 1;

        public StatusEffect(PlayerAction playerAction)
        {
            if (playerAction.Duration != -1)
            {
                Duration = playerAction.Duration + BaseGame.gametime.TotalGameTime.TotalSeconds;
            }
            // The action's RawDamage becomes the modifier, and the type is set to DMG_IN for every
            // action.
            modifier = playerAction.RawDamage;
            typeofstatuseffect = StatusEffectType.DMG_IN;
        }
    }
}
