/*
 * Lobbed flask that splashes on the character at its landing node. The ForestHag entity type takes
 * a 20-damage glass hit, any other character takes a no-damage glass hit, and in both cases the
 * character's stamina is set to zero.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor.Combat.Items
{
    class User_BlessedWater : Item
    {
        public User_BlessedWater() :
            base(CombatItems.UserBlesssedWater, 128, 8, false, GroundTypes.Ground, ThrowTypes.Lob, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            DrawPickupableObject = true;
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false) { }

        protected override void ResetForPool() { }

        protected override void ReachDestination()
        {
            Character character = Node.GetCharacterAtNode();
            if (character != null)
            {
                if (character.EntityType == CombatEntityType.ForestHag)
                {
                    character.Hit(null, new CombatAbilityResults { Damage = 20 }, CombatWeaponTypes.Glass, null, this, HitKnockbacks.Normal, 0, 1, false, true);
                }
                else
                {
                    character.HitForNothing(CombatWeaponTypes.Glass);
                }

                character.Stamina = 0;
            }

            // The splash sound and deactivation happen even when the node is empty.
            SoundManager.PlaySound("Combat_BlessedWater_Splash", 1);
            Deactivate();
        }
    }
}
