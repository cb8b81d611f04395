/*
 * Runs a stationary plant turret that first grows from a seed and then fires seed items at the
 * node opposite it. In Idle, Update waits for the state counter to reach 80 before starting the
 * seed animation, plays the grow sound at 160, and chains the seed, grow and idle animations. The
 * hittable flag turns on when the seed animation ends, and OverrideHit turns every hit into a miss
 * until then. After DoMove selects the attack seed, the Item state hides it, plays the attack
 * animation, throws it on frame 2 and returns to Idle.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class ForestHagTurret : Character
    {
        /// <summary>
        /// Set once the seed animation has finished and never cleared in this class; OverrideHit
        /// reads it to decide whether hits count.
        /// </summary>
        bool hittable;

        public ForestHagTurret(Combat combat, CharacterNode.Locations location)
            : base(Character.Categories.Character, CombatEntityType.ForestHagTurret, combat, location, 0x1B)
        {
            // No death type is used, and the death sound plays at frequency 0.5, 30 frames later
            // than the inherited offset.
            this.config.DeathType = DeathTypes.None;
            this.config.DeathSoundFrequency = 0.5f;
            this.config.DeathSoundFrameOffset += 30;
            // A knockback multiplier of 0 together with CanChangeNodes false keeps the turret
            // fixed on its node.
            this.config.KnockBackMultiplier = 0f;
            this.config.CanChangeNodes = false;
            // The held seed is placed 52 units above the turret's origin.
            this.config.HeldItemOffset = new Vector2(0f, -52f);
            
            base.SpriteGroup = "Combat/Characters/PlantTurret";
            
            base.Sprite = new NewSprite(2f).SetOrigin(new Vector2(38f, 50f));
            // The hit sprite copies the main sprite's origin so both line up when swapped.
            base.Sprite_Hit = new NewSprite(SpriteGroup, "plantturret_hit_0", 2f).SetOrigin(base.Sprite.Origin);
            // The health bar stays hidden until Update starts the seed animation.
            this.HealthBar = new HealthBar(this, false, null, false);
            this.HealthBar.Visible = false;
        }

        public override void DoMove()
        {
            // The turret always aims at the node opposite its own; the actual throw happens later
            // in the Item branch of Update.
            this.TargetNode = this.Combat.GetNodeOpposite(this.Node);
            
            base.SelectItem(Item.CombatItems.ForestHagTurretAttackSeed, null, true);
        }

        /// <summary>
        /// Only ThrowItem and Hit have dedicated animations, and every other request, including
        /// Idle, maps to plantturret_idle.
        /// </summary>
        protected override string GetAnimation(Character.Animations name)
        {
            switch (name)
            {
                case Character.Animations.ThrowItem:
                    return "plantturret_attack";

                case Character.Animations.Hit:
                    return "plantturret_hit";
            }
            return "plantturret_idle";
        }

        protected override void Update()
        {
            switch (base.State)
            {
                case Character.States.Idle:
                    
                    // IDLE
                    if (base.Sprite.Animation == null)
                    {
                        // Before any animation has been set, stamina is held at zero. At state
                        // counter 80, the seed animation starts and the health bar appears.
                        this.Stamina = 0f;
                        if (StateCounter == 80)
                        {
                            base.Sprite.SetAnimation(SpriteGroup, "plantturret_seed", false, false, null);
                            HealthBar.Visible = true;
                        }
                    }
                    else 
                    {
                        if (base.Sprite.Animation.Name == "plantturret_grow" || base.Sprite.Animation.Name == "plantturret_seed")
                        {
                            // The grow sound is tied to counter 160, 80 counts after the seed
                            // animation began.
                            if (base.StateCounter == 160)
                                SoundManager.PlaySound("Combat_PlantTurret_Grow", 1f, 0f, false, 0);
                            
                            // AT END OF SEED ANIMATION
                            if (base.Sprite.AnimationEnded("plantturret_seed"))
                            {
                                // From here on, hits are no longer forced to miss.
                                hittable = true;

                                base.Sprite.SetAnimation(SpriteGroup, "plantturret_grow", false, false, null);
                            }
                            
                            // When growing finishes, the idle animation takes over; any other
                            // animation met in Idle is likewise replaced with idle.
                            if (base.Sprite.AnimationEnded("plantturret_grow"))
                                base.SetAnimation(Character.Animations.Idle, true, false);
                        }
                        else
                            base.SetAnimation(Character.Animations.Idle, true, false);
                    }
                    break;
                case Character.States.Item:

                    // ATTACK WITH ITEM
                    switch (base.SubState)
                    {
                        case Character.SubStates.Pre:
                            // Pre lasts one frame: it moves straight to Action, hides the held
                            // seed until the throw and plays the prep sound.
                            base.SetSubState(Character.SubStates.Action, false);

                            HeldItem.Visible = false;

                            SoundManager.PlaySound("Combat_PlantTurret_Prep", 1f, 0f, false, 0);
                            break;

                        case Character.SubStates.Action:
                            
                            base.SetAnimation(Character.Animations.ThrowItem, false, false);
                            // On frame 2 of the attack animation, the seed becomes visible again,
                            // its thrown animation is synced to the turret's current frame, and
                            // Throw is called with (-10, 0).
                            if (base.Sprite.AnimationHitFrame(2))
                            {
                                HeldItem.Visible = true;
                                HeldItem.SetAnimation(Item.Animations.Thrown, Sprite.Animation.CurrentFrame, false);
                                Throw(new Vector2(-10f, 0f));
                                
                                SoundManager.PlaySound("Combat_PlantTurret_Shoot", 1F, 0.0F, false, 0);
                            }

                            // When the attack animation ends, the turret returns to Idle with no
                            // sub-state.
                            if (base.Sprite.AnimationEnded())
                                base.SetState(Character.States.Idle, Character.SubStates.None);
                            break;
                    }
                    break;
            }
        }

        public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal)
        {
            // Until the seed animation finishes, every hit is reported as a miss and the base hit
            // handling is skipped.
            if (hittable)
                return base.OverrideHit(move, result, type, byChar, byItem, knockbackType);
            else
                return CombatHitTypes.Miss;
        }
    }
}
