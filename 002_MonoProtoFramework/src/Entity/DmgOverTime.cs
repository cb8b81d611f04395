/*
 * Turns a player action into a damage effect that is applied on every update, with Duration
 * holding an absolute expiry time in game seconds, or -1 for permanent.
 */
namespace MonoProtoFramework.Entity
{
    public class DmgOverTime
    {
        public int damage;
        public double Duration = -1; //duration of -1 is perma

        public DmgOverTime(PlayerAction playerAction)
        {
            if (playerAction.Duration != -1)
            {
                // For example, a 10 second duration at game time 42.5 gives an expiry of 52.5.
                Duration = playerAction.Duration + BaseGame.gametime.TotalGameTime.TotalSeconds;
            }
            damage = playerAction.RawDamage;
        }
    }
}
