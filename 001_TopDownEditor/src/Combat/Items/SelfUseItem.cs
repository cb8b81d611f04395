/*
 * Implements items the player uses on themselves. The item is forced to the player's location, and
 * each Update branches on the pickupable object's UniqueID. Healing cream heals 1 HP per update up
 * to a quarter of maximum health. Cleansing water plays potion sounds and then applies. Every
 * other id is applied immediately through CombatStatsManager and deactivated.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor.Combat.Items
{
    class SelfUseItem : Item
    {
        public SelfUseItem(CombatItems item, PickupableObject pickupableObject) : base(item, 0, 0, false, GroundTypes.None, ThrowTypes.Manual, CombatWeaponTypes.None)
        {
            this.PickupableObject = pickupableObject;
            base.ForcedLocation = Locations.Player;
        }

        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void ResetForPool()
        {
        }

        protected override void Init()
        {
        }

        protected override void Update()
        {
            switch ((ItemLookup)this.PickupableObject.UniqueID)
            {
                case ItemLookup.Healing_Cream:
                    {
                        // Truncated to an int. For example, 100 maximum health gives 25, healed
                        // one point per update on Frames 0–24.
                        int healAmount = (int)(this.Owner.Stats.Health * 0.25f);
                        if (this.Frames == 0)
                        {
                            // The full amount is shown once on the first frame, even if healing
                            // stops early at maximum HP.
                            this.Owner.DamageNumbers.Set(false, healAmount, this.Position + new Vector2(0, 10), false, true);
                        }

                        // Healing ends when either the amount has been given or HP reaches
                        // maximum, whichever comes first.
                        if (this.Frames < healAmount && this.Owner.HP < this.Owner.Stats.Health)
                        {
                            this.Owner.Heal(1);
                        }
                        else
                        {
                            this.Deactivate();
                        }
                    }
                    return;
                case ItemLookup.Cleansing_Water:
                    SoundManager.PlaySound("Combat_Potion_CorkPop");
                    SoundManager.PlaySound("Combat_Potion_Glug");
                    this.ApplyItem();
                    return;
                default:
                    this.ApplyItem();
                    return;
            }
        }

        /// <summary>
        /// Every caller in this class uses the default, so applying always deactivates.
        /// </summary>
        private void ApplyItem(bool andDeactivate = true)
        {
            CombatStatsManager.ApplyPlayerItem(this.Owner.Node, this.PickupableObject);
            if (andDeactivate)
            {
                this.Deactivate();
            }
        }
    }
}
