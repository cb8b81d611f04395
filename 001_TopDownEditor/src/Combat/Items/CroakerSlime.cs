/*
 * Implements a lobbed slime puddle. Once it lands it sits on the ground layer. Any character that
 * is not an enemy, not resisting the CroakerToadInTheHole effect and not the thrower takes a hit
 * when stepping on it. A player who steps on it also gets the CroakerSlime effect, with a cooldown
 * chosen from the owner's combat level, and the puddle is used up. A puddle nobody steps on starts
 * fading after 600 updates and deactivates once fully transparent. ResetForPool zeroes both timers
 * so a pooled instance starts over.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class CroakerSlime : Item
    {
        /// <summary>
        /// Counts Update calls since the last pool reset; it drives the start of the fade.
        /// </summary>
        private int life;
        private float fade;

        public CroakerSlime()
            : base(CombatItems.CroakerSlime, 32, 8, false, GroundTypes.Ground, ThrowTypes.Lob, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            Sprite.SetOrigin(new Vector2(16, 16));
        }

        protected override void ResetForPool()
        {
            life = 0;
            fade = 0.0f;
        }

        protected override void Update()
        {
            this.DrawLayer = DrawLayer.GROUND;

            life++;
            // From update 600 on, fade rises 0.05 per update, so the puddle needs about 20 more
            // updates to vanish. For example, at update 610 fade is 0.55 and the colour is White *
            // 0.45.
            if (life >= 600)
            {
                fade += 0.05f;
            }

            Sprite.Color = Color.White * (1f - fade);
            if (fade >= 1.0f)
            {
                Deactivate();
            }
        }

        /// <summary>
        /// Left empty; this item drives its animations directly through Sprite.
        /// </summary>
        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void Init()
        {
            Sprite.SetAnimation(SpriteGroup, "croaker_slime", false, true);
            Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
        }

        protected override void ReachDestination()
        {
            this.LandOnNode();
            Sprite.SetAnimation(SpriteGroup, "croaker_slime_land", true);
            // The landing animation uses its own origin, replacing the MiddleCenter origin set in
            // Init.
            Sprite.SetOrigin(new Vector2(66.0f, 111.0f));
            SoundManager.PlayTracked("Combat_Croaker_SlimeLand", this.Position);
            // Zero height puts the puddle flat on the ground once it has landed.
            this.height = 0.0f;
        }

        protected override Item.StepOnResults CharacterStepOn(Character character)
        {
            // Enemies, characters whose move-effect check fails, and the owner all pass through
            // unaffected.
            if (character.IsEnemy)
            {
                return StepOnResults.Continue;
            }
            if (CombatBuffManager.CheckMoveEffectFailed(character, CombatMoveType.CroakerToadInTheHole))
            {
                return StepOnResults.Continue;
            }
            if (character == this.Owner)
            {
                return StepOnResults.Continue;
            }

            // Every other character is hit. Only players consume the puddle; a non-player gets
            // Cancel and the puddle stays.
            character.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.None);
            if (character.Player)
            {
                int effectCooldown;
                // Levels 3–4 map to 4, 5–6 to 5, 7–8 to 6, 9 to 7 and 10 to 8. Any other level,
                // such as 1, 2 or 11, falls to the default of 3.
                switch (this.Owner.Combat.CurrentLevel)
                {
                    case 3:
                    case 4:
                        effectCooldown = 4;
                        break;
                    case 5:
                    case 6:
                        effectCooldown = 5;
                        break;
                    case 7:
                    case 8:
                        effectCooldown = 6;
                        break;
                    case 9:
                        effectCooldown = 7;
                        break;
                    case 10:
                        effectCooldown = 8;
                        break;
                    default:
                        effectCooldown = 3;
                        break;
                }
                character.CroakerSlime(effectCooldown);
                this.Deactivate();
            }
            return StepOnResults.Cancel;
        }

        /// <summary>
        /// Hits on the puddle report Hit and change nothing, so the puddle can't be destroyed by
        /// attacks.
        /// </summary>
        public override CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0.0f, float knockbackMultiplier = 0.0f, bool ignoreDistance = false, bool hitStop = true)
        {
            return CombatHitTypes.Hit;
        }
    }
}
