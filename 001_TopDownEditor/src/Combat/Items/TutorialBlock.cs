/*
 * Implements a stationary training block that can't be broken. It stays 8 pixels below its node's
 * base, every hit reports Hit without changing it, and every character that steps into it is
 * forced into melee.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class TutorialBlock : Item, IHittable
    {
        public TutorialBlock()
            : base(CombatItems.TutorialBlock, 0, 0, false, GroundTypes.Ground, ThrowTypes.Manual, CombatWeaponTypes.LightSlash, CollisionZones.Side)
        {
            Sprite = new NewSprite(SpriteGroup, "tutorialblock", 2);
            Sprite.SetOrigin(NewSprite.Origins.BottomCenter);
        }

        protected override void ResetForPool()
        {
        }

        protected override void Init()
        {
        }

        protected override void Update()
        {
            this.Position = this.Node.BasePosition + new Vector2(0, 8);
        }

        /// <summary>
        /// Ignores all arguments; the block keeps no hit count and never deactivates here.
        /// </summary>
        public override CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0, float knockbackMultiplier = 1, bool ignoreDistance = false, bool hitStop = true)
        {
            return CombatHitTypes.Hit;
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            // Applies to every character, enemies included.
            return StepOnResults.ForceMelee;
        }


        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }
    }
}
