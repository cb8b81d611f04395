/*
 * Routes a player action to the entity's health component according to the action's type.
 */
namespace MonoProtoFramework.Entity
{
    public class ExileGameEntity : Entity
    {
        /// <summary>
        /// Not assigned in this class; a subclass has to set it before any action arrives, because
        /// no case checks it for null.
        /// </summary>
        protected HealthComponent healthcomponent;

        public void AffectedByAction(PlayerAction playerAction)
        {
            switch (playerAction.TypeOfAction)
            {
                case ActionType.DAMAGE:
                    // Damage and healing take effect at once, while DOT and STATUS pass through
                    // HealthComponent's random acceptance roll. Any other action type does
                    // nothing.
                    healthcomponent.ProcessDamage(new DamageComponent(playerAction.RawDamage));
                    break;
                case ActionType.DOT:
                    healthcomponent.AddDOT(new DmgOverTime(playerAction));
                    break;
                case ActionType.HEAL:
                    healthcomponent.ProcessHealing(new DamageComponent(playerAction.RawDamage));
                    break;
                case ActionType.STATUS:
                    healthcomponent.AddStatusEffect(new StatusEffect(playerAction));
                    break;
            }
        }
    }
}
