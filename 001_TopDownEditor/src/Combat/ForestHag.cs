/*
 * Drives the forest hag enemy and its elite variant, which differs only in a palette swap on its
 * sprites. DoMove puts each of its four moves into the Custom state. Update then calls one routine
 * per frame by move type until that routine sets the state back to Idle. Creeping vines throws a
 * vine item, turret plant may add a turret opponent, and vine node drops a bramble. Thorny smash
 * runs a timed prep, tell and attack effect that can chain onto the player. The smash effect and
 * its repeat count are state shared between Idle, the smash routine and death.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    internal class ForestHag : Character
    {
        /// <summary>
        /// Effect currently shown for the thorny smash (prep, then tell, then attack). It is killed
        /// and cleared when the smash ends or the hag is in Idle.
        /// </summary>
        Effect thornySmash;
        CreepingVines creepingVine;
        /// <summary>
        /// Extra smashes already done in the current thorny smash chain; reset to 0 when the chain
        /// ends.
        /// </summary>
        int thornySmashCount;
        /// <summary>
        /// Counts forced moves made from Idle at OpponentLeft; capped at 2 and never reset in this
        /// class.
        /// </summary>
        int frontTurrets;

        public ForestHag(Combat combat, CharacterNode.Locations location, bool elite = false) : base(Categories.Character, elite ? CombatEntityType.EliteForestHag : CombatEntityType.ForestHag, combat, location, 57, "shadow_hag_0")
        {
            this.config.DeathType = Character.DeathTypes.BounceBack;
            this.config.Weight = Character.Weights.Light;
            this.config.DeathSoundFrequency = -0.6f;
            this.HitVocal = "Combat_HitTest";
            this.HitVocalDead = "Combat_HitTest2";
            this.SpriteGroup = "Combat/Characters/ForestHag";
            this.Sprite = new NewSprite(2f).SetOrigin(new Vector2(54, 86));
            // The hit sprite copies the main sprite's origin, so swapping between the two doesn't
            // shift the hag on screen.
            this.Sprite_Hit = new NewSprite(this.SpriteGroup, "foresthag_hit_0", 2f).SetOrigin(this.Sprite.Origin);
            // Elite hags share one palette swap between the normal and hit sprites, so the hit
            // flash keeps the elite colours.
            if (elite)
            {
                Sprite.PaletteSwap = new PaletteSwapInstance("EliteForestHag");
                Sprite.PaletteSwap.Set(0, 1);
                Sprite_Hit.PaletteSwap = Sprite.PaletteSwap;
            }

			this.HealthBar = new HealthBar(this, false, null, elite);
		}

        /// <summary>
        /// Every listed move starts in Custom/Pre, where Update dispatches by move type. Stamina is
        /// zeroed for any move, even an unlisted one, which leaves the state unchanged.
        /// </summary>
        public override void DoMove()
        {
            switch (this.Move.MoveType) {
                case CombatMoveType.ForestHagCreepingVines:
                    this.SetState(States.Custom, SubStates.Pre);
                    break;
                case CombatMoveType.ForestHagTurretPlant:
                    this.SetState(States.Custom, SubStates.Pre);
                    break;
                case CombatMoveType.ForestHagVineNode:
                    this.SetState(States.Custom, SubStates.Pre);
                    break;
                case CombatMoveType.ForestHagThornySmash:
                    this.SetState(States.Custom, SubStates.Pre);
                    break;
            }
            this.Stamina = 0f;
        }
        
        /// <summary>
        /// Stops a smash effect that is still running at death; the null check covers deaths
        /// outside a smash.
        /// </summary>
        public override void FinalDeadFunction()
        {
            this.thornySmash?.Stop();
        }

        /// <summary>
        /// The dead animation reuses the hit frames, and any other request falls back to idle.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.Hit:
                    return "foresthag_hit";
                case Animations.Dead:
                    return "foresthag_hit";
                default:
                    return "foresthag_idle";
            }
        }

        protected override void Update()
        {
            switch (this.State) {
                case States.Idle:
                    // Clearing the smash effect on every Idle frame keeps it from outliving the
                    // move that started it.
                    this.thornySmash?.Kill();
                    this.thornySmash = null;
                    this.SetAnimation(Animations.Idle, true, false);
                    // Outside cutscenes, a hag that has reached OpponentLeft sets OverrideNextMove
                    // to 3 and moves at once, at most twice per hag. Returning skips the rest of
                    // this frame.
                    if (!this.Combat.CutsceneMode && this.frontTurrets < 2)
                    {
                        if (this.Node.Location == CharacterNode.Locations.OpponentLeft && this.ReachedTarget)
                        {
                            this.OverrideNextMove = 3;
                            this.MakeAMove();
                            this.frontTurrets++;
                            return;
                        }
                    }
                    break;
                case States.Custom:
                    // ThornySmash, VineNode and Turret return while CreepingVines breaks. Nothing
                    // follows the switch, so both end the frame the same way.
                    switch (this.Move.MoveType) {
                        default:
                            break;
                        case CombatMoveType.ForestHagThornySmash:
                            UpdateThornySmash();
                            return;
                        case CombatMoveType.ForestHagVineNode:
                            UpdateVineNode();
                            return;
                        case CombatMoveType.ForestHagTurretPlant:
                            UpdateTurret();
                            return;
                        case CombatMoveType.ForestHagCreepingVines:
                            UpdateCreepingVines();
                            break;
                    }
                    break;
            }
        }

        private void UpdateCreepingVines()
        {
            // The vine is created on StateCounter 1, so it is still null on frame 0 and the
            // FullLength test below reads false until it exists.
            if (this.StateCounter == 1)
            {
                this.Sprite.SetAnimation(this.SpriteGroup, "creepingvines");
                this.creepingVine = Item.Get(this, this.Move, this.TargetNode, Item.CombatItems.CreepingVines) as CreepingVines;
                this.creepingVine.BaseThrow(null);
            }
            // Once the vine reaches full length, the hag holds the hand grab pose until the vine
            // leaves the game. It then returns to Idle and drops the reference.
            if (this.creepingVine?.FullLength ?? false)
            {
                this.Sprite.SetAnimation(this.SpriteGroup, "foresthag_handgrab", true);
                if (!this.creepingVine.ActiveInGame)
                {
                    this.SetState(States.Idle);
                    this.creepingVine = null;
                }
            }
        }

        private void UpdateTurret()
        {
            // These checks run on the first frame only. An empty opponent slot gets a new turret,
            // and a slot holding a non-turret sends the hag to Idle. A slot already holding a
            // turret, or a target outside the four opponent slots, spawns nothing.
            if (this.StateCounter == 0)
            {
                if (this.TargetNode.Location == CharacterNode.Locations.OpponentLeft || this.TargetNode.Location == CharacterNode.Locations.OpponentTop || this.TargetNode.Location == CharacterNode.Locations.OpponentBottom || this.TargetNode.Location == CharacterNode.Locations.OpponentRight)
                {
                    //Target plant?
                    if (this.TargetNode.GetCharacterAtNode(true) == null)
                    {
                        this.Combat.AddOpponent(new ForestHagTurret(this.Combat, this.TargetNode.Location));
                    }
                    else if (this.TargetNode.GetCharacterAtNode(true).EntityType != CombatEntityType.ForestHagTurret)
                    {
                        this.SetState(States.Idle);
                    }
                }
            }
            // The seed animation still plays this frame whatever happened above. The blow sound
            // plays at frame 4, and the hag returns to Idle when the animation ends.
            this.Sprite.SetAnimation(this.SpriteGroup, "foresthag_seed");
            if (this.Sprite.AnimationHitFrame(4))
            {
                SoundManager.PlaySound("Combat_ForestHag_Blow", 1f, 0, false);
            }
            if (this.Sprite.AnimationEnded())
            {
                this.SetState(States.Idle);
            }
        }

        private void UpdateVineNode()
        {
            this.Sprite.SetAnimation(this.SpriteGroup, "foresthag_vinenode");
            if (this.Sprite.AnimationEnded())
            {
                // The bramble lands on the target's obstacle node, not on the target node itself.
                Item i = Item.Get(this, this.Move, this.TargetNode.GetObstacleNode(), Item.CombatItems.Bramble);
                i.LandOnNode();
                this.SetState(States.Idle);
            }
        }

        private void UpdateThornySmash()
        {
            switch (this.SubState) {
                case SubStates.Pre:
                    this.Sprite.SetAnimation(this.SpriteGroup, "foresthag_thornysmash_prep");
                    // Stays in Pre until the prep animation has ended and no other character is
                    // active.
                    if (this.Sprite.AnimationEnded() && !this.AnyoneElseActive())
                    {
                        this.SetSubState(SubStates.Action);
                    }
                    break;
                case SubStates.Action:
                    this.Sprite.SetAnimation(this.SpriteGroup, "foresthag_thornysmash", false, this.StateCounter == 0);
                    if (this.Sprite.AnimationHitFrame(2))
                    {
                        SoundManager.PlaySound("Combat_ForestHag_Staff", 1f, 0, false);
                        BaseGame.camera.Shake(4f);
                    }
                    // Frame 4 spawns the prep effect 32 pixels above the target. Post is entered
                    // only once that effect exists and the smash animation has ended.
                    if (this.Sprite.AnimationHitFrame(4))
                    {
                        SoundManager.PlaySound("Combat_ForestHag_ThornyPrep", 1f, 0, false);
                        this.thornySmash = Effect.StartEffect("foresthag_thornysmash_plant_prep", this.TargetNode.Position(this) + new Vector2(0, -32f), NewSprite.Origins.MiddleCenter);
                    }
                    if (this.thornySmash != null && this.Sprite.AnimationEnded())
                    {
                        this.SetSubState(SubStates.Post);
                    }
                    break;
                case SubStates.Post:
                    // Tell and attack timings shrink as the level rises. At level 5,
                    // tellAttackDuration is 30 - 10 = 20, so the tell effect replaces the prep at
                    // StateCounter 20 and the attack effect starts at 30.
                    int tellAttackDuration = 30 - this.Combat.CurrentLevel * 2;
                    //Start tell
                    if (this.StateCounter == tellAttackDuration)
                    {
                        this.thornySmash.Kill();
                        this.thornySmash = Effect.StartEffect("foresthag_thornysmash_plant_tell", this.TargetNode.Position(this) + new Vector2(0, -32f), NewSprite.Origins.MiddleCenter);
                    }
                    //Start attack
                    if (this.StateCounter == tellAttackDuration + 10)
                    {
                        SoundManager.PlaySound("Combat_ForestHag_ThornyAttack", 1f, 0, false);
                        this.thornySmash.Kill();
                        this.thornySmash = Effect.StartEffect("foresthag_thornysmash_plant_attack", this.TargetNode.Position(this) + new Vector2(0, -32f), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, TopDownEditor.DrawLayer.FLYING, true);
                    }
                    //Update attack
                    if (this.StateCounter > tellAttackDuration + 10)
                    {
                        // Damage lands on attack frame 2, against whoever stands at the target
                        // node; an empty node takes no hit.
                        if (this.thornySmash.Sprite.AnimationHitFrame(2))
                        {
                            //Deal damage
                            this.TargetNode.GetCharacterAtNode(true)?.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.Blunt);
                        }
                        if (this.thornySmash.Sprite.AnimationEnded())
                        {
                            //Stop
                            this.thornySmash.Kill();
                            this.thornySmash = null;
                            // Integer division sets the chain length. At level 5, 5 / 2 - 1 = 1,
                            // so count 0 repeats once against the player's node and count 1 ends
                            // the chain, giving two smashes. At level 3 or below the limit is 0 or
                            // less, so there is only one smash.
                            if (this.thornySmashCount < this.Combat.CurrentLevel / 2 - 1)
                            {
                                //Start attack on new target
                                this.SetSubState(SubStates.Action);
                                this.TargetNode = this.Combat.Player.Node;
                                this.thornySmashCount++;
                            } else
                            {
                                this.SetState(States.Idle);
                                this.thornySmashCount = 0;
                            }
                        }
                    }
                    break;
            }
        }
    }
}
