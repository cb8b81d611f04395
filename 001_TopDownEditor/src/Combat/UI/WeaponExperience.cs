/*
 * Shows one weapon on the loot screen and collects experience for it, applying the total to the
 * weapon once the screen has been up long enough, then setting Finished. AddExperience and
 * AddEnemyDefeated only add to a pending sum, and Update applies it a single time.
 */
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;
using TopDownEditor.Combat;
using Microsoft.Xna.Framework;

namespace TopDownEditor.Combat.UI
{
    internal class WeaponExperience : UIElementBase
    {
        private const string SpriteGroup = "Combat/UI/Loot";
        private PickupableObject weapon;
        private int experienceToAdd = 0;

        public bool Finished { get; private set; } = false;

        /// <summary>
        /// 0 when there is no weapon.
        /// </summary>
        int Level
        {
            get
            {
                if (weapon != null)
                {
                    return weapon.GetItemLevel();
                }

                return 0;                
            }
        }

        public WeaponExperience(UIElementBase parent, Point position, PickupableObject weaponOrNullForGrandmaster) : base(parent, new Rectangle(position, new Point(40, 42)))
        {
            weapon = weaponOrNullForGrandmaster;
            new UISprite(this, SpriteGroup, "weapon");
            new UIPickupableObject(this, weapon, UIPickupableObject.Features.None, null)
            {
                TrackExperience = true,
                DrawQuantity = UIPickupableObject.NumberModes.None,
                DrawStars = false
            }.Align(Aligns.AlignCenter);
        }

        public void AddExperience(int number)
        {
            experienceToAdd += number;
        }

        public void AddEnemyDefeated(Combat combat, Character enemy, PickupableObject weapon)
        {
            if (weapon == null) return;

            // Kills made with item 918 count only toward a panel holding 918, and all other kills
            // only toward a panel that does not; a panel with no weapon counts as not 918.
            if ((weapon.UniqueID == 918 && this.weapon?.UniqueID == 918) || (weapon.UniqueID != 918 && this.weapon?.UniqueID != 918))
            {
                CombatStatsManager.GetEnemyDiedPlayerExpRepGain(combat, enemy, weapon, out int gainedExp, out _);
                experienceToAdd += gainedExp;
            }
        }

        protected override void Update()
        {
            if (!Root.IsCurrentRootOrOverlay) return;

            if (!Finished)
            {
                // Waits 60 root frames, or 90 for item 918. Experience is applied once and only
                // below level 10, otherwise the pending amount is dropped; a null weapon still
                // finishes.
                if (Root.Frames >= 60 + (weapon?.UniqueID == 918 ? 30 : 0))
                {
                    if (experienceToAdd > 0 && Level < 10)
                    {
                        weapon?.GainToolXP(experienceToAdd);
                        experienceToAdd = 0;
                    }

                    Finished = true;
                }
            }
        }
    }
}
