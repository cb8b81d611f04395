/*
 * Carries one integer amount that HealthComponent uses both as damage and as healing.
 */
namespace MonoProtoFramework.Entity
{
    public class DamageComponent
    {
        public int DamageAmount;

        public DamageComponent(int dmg)
        {
            DamageAmount = dmg;
        }
    }
}
