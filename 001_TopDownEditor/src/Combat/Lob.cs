/*
 * Runs a light enemy that throws items and can raise its allies' stamina. DoMove maps the move's
 * CharacterMoveType to a held item or to the Custom state, while GetAnimation and Update branch on
 * Move.MoveType. In Update, item throws wait in Pre, then play the throw animation and release the
 * item on frame 3. The stamina move chains three one-shot animations, then visits targetNodes one
 * at a time, paced by the applyStaminaToAllies counter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System.Linq;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class Lob : Character
    {
        /// <summary>
        /// The setup matches the hob's apart from the value 26, the sprite group and the vocal
        /// names, and DeathSoundFrameOffset again adds 30 to the base value.
        /// </summary>
        public Lob(Combat combat, CharacterNode.Locations location) : base(Categories.Character, CombatEntityType.Lob, combat, location, 26, "shadow_hob_0")
        {
            this.config.DeathType = DeathTypes.BounceBack;
            this.config.Weight = Weights.Light;
            this.config.DeathSoundFrequency = 0.5f;
            this.config.DeathSoundFrameOffset += 30;

            this.SpriteGroup = "Combat/Characters/Lob";
            this.Sprite = new NewSprite(2).SetOrigin(new Vector2(32f, 59f));
            this.Sprite_Hit = new NewSprite(this.SpriteGroup, "lob_hit_0", 2).SetOrigin(this.Sprite.Origin);

            this.HitVocal = "Combat_Lob_Hit";
            this.HitVocalDead = "Combat_Lob_Death";

            this.HealthBar = new HealthBar(this, false);
        }
        public override void DoMove()
        {
            switch (this.Move.CharacterMoveType)
            {
                case CombatMoves.A1: this.SelectItem(Item.CombatItems.DrainingPhial); break;
                case CombatMoves.A2: this.SelectItem(Item.CombatItems.LobStone); break;
                case CombatMoves.N: this.SelectItem(Item.CombatItems.LobPoison); break;
                // The S move enters Custom and empties the Lob's Stamina at once, before the
                // stamina effect plays.
                case CombatMoves.S: this.SetState(States.Custom); this.Stamina = 0f; break;
            }
        }

        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.HoldItem: return "lob_idle";
                // The stone throw animation is used only for LobStonesThrow; every other move's
                // throw uses the potion animation.
                case Animations.ThrowItem: return (this.Move.MoveType == CombatMoveType.LobStonesThrow) ? "lob_throw_stone" : "lob_throw_potion";
                case Animations.Dead: return "lob_dead";
                case Animations.Hit: return "lob_hit";
                case Animations.Parried: return "lob_parried";
                default: return "lob_idle";
            }
        }

        protected override void Update()
        {
            switch (this.State)
            {
                case States.Idle: this.SetAnimation(Animations.Idle, true); break;
                case States.Item:
                    this.config.HeldItemOffset = new Vector2(0f, -52f);
                    switch (this.SubState)
                    {
                        case SubStates.Pre:
                            if(this.StateCounter == 1) SoundManager.PlaySound("Combat_Lob_Prep", 1f);
                            this.Sprite.SetAnimation(this.SpriteGroup, "lob_idle_hand");
                            // Each tick, the held item's idle animation is set to the hand
                            // animation's current frame, so the item and the hand move together.
                            this.HeldItem.SetAnimation(Item.Animations.Idle, this.Sprite.Animation.CurrentFrame);
                            // Throwing waits at least 60 ticks, then keeps waiting while
                            // AnyoneElseActive reports another active combatant.
                            if (this.StateCounter >= 60 && !this.AnyoneElseActive()) this.SetState(States.Item, SubStates.Action);
                            break;
                        case SubStates.Action:
                            this.SetAnimation(Animations.ThrowItem, false);
                            if(this.StateCounter == 20) SoundManager.PlaySound("Combat_Lob_Throw", 1f);
                            if (this.StateCounter == 0) this.HeldItem.SetAnimation(Item.Animations.Throw, this.Sprite.Animation.CurrentFrame);
                            if (this.Sprite.AnimationHitFrame(3))
                            {
                                this.HeldItem.SetAnimation(Item.Animations.Thrown, this.Sprite.Animation.CurrentFrame);
                                // The item switches to its Thrown animation on frame 3.
                                // Vector2(32f) gives (32, 32), and only the stone is thrown with
                                // (32, 40).
                                this.Throw(this.HeldItem.CombatItem == Item.CombatItems.LobStone ? new Vector2(32f, 40f) : new Vector2(32f));
                            }
                            if (this.Sprite.AnimationEnded()) this.SetState(States.Idle);
                            break;
                    }
                    break;
                case States.Custom:
                    switch (this.Move.MoveType)
                    {
                        case CombatMoveType.LobStaminaUpAllies:

                            // Set on every tick of the move, not only once.
                            this.activeAndBlockOthers = true;

                            if (this.StateCounter == 0) this.Sprite.SetAnimation(this.SpriteGroup, "lob_stamina_idle", false);

                            // Each AnimationEnded check names the animation it waits for. The
                            // idle, unscrew and action animations therefore play in that order,
                            // each one starting the next along with its sound.
                            if (this.Sprite.AnimationEnded("lob_stamina_idle"))
                            {
                                this.Sprite.SetAnimation(this.SpriteGroup, "lob_stamina_unscrew", false);
                                SoundManager.PlaySound("Combat_Potion_Cork", 1f);
                            }
                            if (this.Sprite.AnimationEnded("lob_stamina_unscrew"))
                            {
                                this.Sprite.SetAnimation(this.SpriteGroup, "lob_stamina_action", false);
                                SoundManager.PlaySound("Combat_Potion_Stamina", 1f);
                            }

                            if (this.Sprite.AnimationEnded("lob_stamina_action"))
                            {

                                // Every eighth tick, the loop tries the target at index (counter -
                                // 1) / 8: at 8 that is target 0, and at 16 it is target 1. A
                                // target that gets a buff shows the effect and sound and ends the
                                // loop. A target that gets none adds 8, moving straight to the
                                // next index in the same tick. With two targets that both take the
                                // buff, target 0 is buffed at counter 8 and target 1 at 16.
                                if (this.applyStaminaToAllies % 8 == 0)
                                {
                                    for (int i = (this.applyStaminaToAllies - 1) / 8; i < this.targetNodes.Count; i = (this.applyStaminaToAllies - 1) / 8)
                                    {
                                        CombatAbilityResults results = this.ApplyAbility(this.targetNodes[i]);
                                        if (results.BuffApplied.HasValue)
                                        {
                                            Effect.StartEffect("lob_stamina", this.targetNodes[i].GetCharacterAtNode(true).PositionAboveHead + new Vector2(0f, -64), NewSprite.Origins.MiddleCenter, SpriteEffects.None);
                                            SoundManager.PlaySound("Combat_Potion_StaminaEffect", 1f);
                                            break;
                                        }
                                        this.applyStaminaToAllies += 8;
                                    }
                                }

                                // Ends the move once counter / 8 reaches the number of targets; in
                                // the two-target example, 16 / 8 = 2. The counter is set to 0 so
                                // that the increment below restores its starting value of 1 for
                                // the next use.
                                if ((this.applyStaminaToAllies / 8) >= this.targetNodes.Count)
                                {
                                    this.applyStaminaToAllies = 0;
                                    this.SetState(States.Idle);
                                }

                                this.applyStaminaToAllies++;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts at 1 and goes up once per tick after the action animation ends. A multiple of 8
        /// means the next target is due, and that target's index is counter / 8 - 1.
        /// </summary>
        int applyStaminaToAllies = 1;
    }
}
