/*
 * Implements a tall wall that stands on a node and breaks on its third hit. It stays 8 pixels
 * below its node's base and shakes the camera while its appear animation plays. For five updates
 * after each hit it is drawn as a solid colour. Characters that are not enemies and step into it
 * are forced into melee instead of passing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class OgyrStonewall : Item, IHittable
    {
        /// <summary>
        /// Hits since Init; it is reset in Init rather than in ResetForPool.
        /// </summary>
        private int hits;
        /// <summary>
        /// Updates of solid-colour flash left; set to 5 by each hit.
        /// </summary>
        private int flash;

        public OgyrStonewall() : base(CombatItems.OgyrStonewall, 0, 0, false, GroundTypes.Tall, ThrowTypes.Manual, CombatWeaponTypes.None, CollisionZones.Side)
        {
            Sprite = new NewSprite(SpriteGroup, "ogyr_stonewall_0", 2);
            Sprite.SetOrigin(new Vector2(124, 180));
        }

        protected override void ResetForPool()
        {
        }

        protected override void Init()
        {
            this.hits = 0;
            this.StepOnCollisionRadius = 12;
            // Marked landed at once because the wall is placed, not thrown.
            this.landed = true;

            Sprite.SetAnimation(SpriteGroup, "ogyr_stonewall", false, true);
        }

        protected override void Update()
        {
            this.Position = this.Node.BasePosition + new Vector2(0, 8);

            if (!Sprite.AnimationEnded())
            {
                // Shakes the camera on every update until the appear animation ends.
                BaseGame.camera.Shake(2);
            }

            if (flash > 0)
            {
                flash--;
                Sprite.SolidColor = true;
            }
            else
            {
                Sprite.SolidColor = false;
            }

        }

        public override CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0, float knockbackMultiplier = 1, bool ignoreDistance = false, bool hitStop = true)
        {
            // The third hit deactivates the wall, but it still flashes and reports Hit.
            hits++;
            if (hits >= 3)
            {
                this.Deactivate();
            }

            flash = 5;
            // Hit stop applies only when the attacker is the combat's player.
            if (byChar == Combat.Instance.Player)
            {
                BaseGame.HitStop(10);
            }

            return CombatHitTypes.Hit;
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            if (character.IsEnemy)
            {
                return StepOnResults.Continue;
            }
            return StepOnResults.ForceMelee;
        }


        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }
    }
}
