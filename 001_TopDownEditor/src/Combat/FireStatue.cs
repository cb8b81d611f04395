/*
 * Runs a stationary fire statue puzzle opponent. Once the player has reached its target, it counts
 * down a level-based timer and throws FireStatueBall items at the player node in its row. The
 * constructor rearranges the arena nodes, picks the target row, and starts the UI title and timer.
 * DoMove rerolls stamina and enters the Item state while time remains, and Update plays the throw
 * and spawns the ball on animation frame 4. The static blueCount is shared by every statue, is
 * reset by each constructor, tallies blue shots, and sets the prize jar rarity in
 * FinalDeadFunction.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using TopDownEditor.Combat.Items;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework;

namespace TopDownEditor.Combat
{
    class FireStatue : Character
    {
        /// <summary>
        /// Shared across all statues in the fight; a low count earns a rarer jar.
        /// </summary>
        private static int blueCount;

        CharacterNode.Locations target;
        /// <summary>
        /// Counted in frames at 60 per second, and keeps going below zero after time runs out.
        /// </summary>
        int timer;
        /// <summary>
        /// Floors to whole seconds and clamps at zero, so 119 frames shows 1.
        /// </summary>
        int Seconds => Math.Max(0, (int)(this.timer / 60f));
        
        /// <summary>
        /// Latched true once the player reaches its target, and starts the countdown.
        /// </summary>
        bool playerStarted;
        /// <summary>
        /// Set when a timed-out statue at OpponentLeft kills itself, so FinalDeadFunction drops a
        /// Common jar.
        /// </summary>
        bool destroyingToCreateRunnerUpJar;
        public FireStatue(Combat combat, CharacterNode.Locations location) 
            : base(Categories.Puzzle, CombatEntityType.FireStatue, combat, location, 82)
        {
            blueCount = 0;
            this.SpriteGroup = "Combat/Puzzles/FireStatue";
            this.Sprite = new NewSprite(2).SetOrigin(new Vector2(32, 96));
            this.Sprite_Hit = new NewSprite(2).SetOrigin(new Vector2(32, 96));
            this.Sprite_Hit.SetAnimation(this.SpriteGroup, this.GetAnimation(Animations.Idle));
            this.config.AlwaysReachedTarget = true;
            this.config.CanChangeNodes = false;
            this.config.DeathType = DeathTypes.FastRedDissolve;
            // These changes hit shared combat nodes. ResetBasePosition rebuilds from constants, so
            // repeating it for each statue gives the same result: PetTop moves 32 down and
            // PetBottom 32 up.
            combat.GetNode(CharacterNode.Locations.OpponentRight).Disabled = CharacterNode.DisabledModes.Invisible;
            combat.GetNode(CharacterNode.Locations.PetTop).ResetBasePosition(new Vector2(0, 32));
            combat.GetNode(CharacterNode.Locations.PetBottom).ResetBasePosition(new Vector2(0, -32));
            switch (location)
            {
                case CharacterNode.Locations.OpponentTop:
                    target = CharacterNode.Locations.PlayerTop;
                    break;
                case CharacterNode.Locations.OpponentBottom:
                    target = CharacterNode.Locations.PlayerBottom;
                    break;
                default:
                    target = CharacterNode.Locations.PlayerMiddle;
                    break;
            }
            // At level 1, 32 - 2 = 30 seconds, which is 1800 frames and a stamina multiplier of 30
            // / 30 = 1.
            var timeLimit = 32 - (this.Combat.CurrentLevel * 2);
            this.timer = (int)(timeLimit * 60);
            this.config.StaminaMultiplier = timeLimit / 30f;

            this.Combat.UI.SetTitle(TextManager.Get("UI_Combat_Minigame_Statues"));
            this.Combat.UI.SetTimer(Seconds);

        }

        public override void FinalDeadFunction()
        {
            // The flag stays true only if every non-null opponent is DeadAndGone; null entries are
            // skipped.
            var opponentsLeft = true;
            
            foreach(var op in Combat.opponents)
            {
                if(op?.DeadAndGone == false)
                {
                    opponentsLeft = false;
                }
            }
            if (opponentsLeft || this.destroyingToCreateRunnerUpJar)
            {
                var rarity = CombatDropRarity.Common;
                if (!destroyingToCreateRunnerUpJar)
                {
                    // With three or fewer blue shots the jar is Rare, with four to six it is
                    // Uncommon, and with more it stays Common; the runner-up jar is always Common.
                    if (FireStatue.blueCount <= 3)
                    {
                        rarity = CombatDropRarity.Rare;
                    }
                    else if (FireStatue.blueCount <= 6)
                    {
                        rarity = CombatDropRarity.Uncommon;
                    }
                }
                Combat.AddOpponent(new PrizeJar(Combat, Node.Location, rarity));
            }
        }
        public override void DoMove()
        {
            // Next(30) yields 0 to 29, so stamina lands between -0.1 and 0.19. This runs even
            // after time has expired.
            this.Stamina = -0.1f + (BaseGame.randgenerator.Next(30) / 100f);
            if (this.timer <= 0)
            {
                return;
            }
            this.SetState(States.Item);
            if (this.Move.MoveType == CombatMoveType.FireStatueBlueShot)
            {
                FireStatue.blueCount++;
            }
        }
        /// <summary>
        /// Only the throw has a variant, chosen by the current move; every other animation is idle.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.ThrowItem:
                    if (this.Move.MoveType != CombatMoveType.FireStatueBlueShot)
                    {
                        return "firestatue_attack";

                    }
                    else
                    {
                        return "firestatue_attack_blue";

                    }
                default:
                    return "firestatue_idle";
            }
    }
        /// <summary>
        /// A statue ball kills the statue outright and emits 15 particles in a 3 by 5 grid. Every
        /// hit causes a 10-frame hit stop. Arrows report Hit and everything else reports Block,
        /// including the fatal ball.
        /// </summary>
        public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal)
        {
            if (byItem?.CombatItem == Item.CombatItems.FireStatueBall)
            {
                this.config.DeathType = DeathTypes.Instant;
                SoundManager.PlaySound("Combat_FireStatue_Explode2");
                GameStatePlayGame.player.eventsController.Add(EventType.STATUE_SMASHED);
                this.HP = 0;
                this.Flash();
                for (var y = 0; y < 3; ++y)
                {
                    for (var x = 0; x < 5; x++)
                    {
                        Effect.Particle(this, new Vector2(0, -64), this.SpriteGroup, "particles", 3, 5, y, x);

                    }
                }
            }
            BaseGame.HitStop(10);

            if (byItem?.CombatItem == Item.CombatItems.Arrow)
            {
                return CombatHitTypes.Hit;
            }
            return CombatHitTypes.Block;
        }
        protected override void Update()
        {
            // Pinned 24 below the node base every frame.
            this.Position = this.Node.BasePosition + new Vector2(0, 24);            
            if (playerStarted)
            {
                this.timer--;
            }
            {
                // The latch is checked after the decrement, so counting starts on the frame after
                // the player arrives.
                if(this.Combat.Player.ReachedTarget)
                {
                    this.playerStarted = true;
                }
            }
            // Exact equality fires once, 150 frames after the timer reaches zero, because the
            // timer falls by one each frame.
            if (this.timer == -150)
            {
                if (this.Node.Location == CharacterNode.Locations.OpponentLeft)
                {
                    this.destroyingToCreateRunnerUpJar = true;
                    this.Kill();
                }
                else if (this.Combat.GetCharacter(CharacterNode.Locations.OpponentLeft) == null)
                {
                    // Skips adding a Common jar when a PrizeJar is already queued, so several
                    // statues do not each add one.
                    if (Combat.opponentsToAdd.Count(o => o.GetType() == typeof(PrizeJar)) == 0)
                    {
                        this.Combat.AddOpponent(new PrizeJar(this.Combat, this.Node.Location, CombatDropRarity.Common));
                    }
                }
            }
            if (!this.Dead && this.timer >= 0)
            {
                this.Combat.UI.SetTimer(this.Seconds);
            }
            switch (this.State)
            {
                case States.Idle:
                    this.SetAnimation(Animations.Idle);
                    break;
                case States.Item:
                    // The prep sound plays only when StateCounter is 1.
                    if (this.StateCounter == 1)
                    {
                        SoundManager.PlaySound("Combat_FireStatue_Prep");
                    }
                    this.SetAnimation(Animations.ThrowItem, false, false);
                    if (this.Sprite.AnimationHitFrame(4))
                    {
                        // The blast appears a further (-32, -32) from this offset, and the ball
                        // spawns at (-12, -4) from the statue position.
                        var xOffset = new Vector2(-12, -36);
                        Effect.StartEffect("firestatue_blast", this.Position + xOffset + new Vector2(-32, -32), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true);
                        var tempItem = this.SpawnAndThrow(Item.CombatItems.FireStatueBall, target, xOffset +  new Vector2(0, 32)) as FireStatueBall;
                        tempItem.IsBlue(this.Move.MoveType == CombatMoveType.FireStatueBlueShot);
                        BaseGame.camera.Shake(2);
                        SoundManager.PlaySound("Combat_FireStatue_Attack");
                    }
                    if (this.Sprite.AnimationEnded())
                    {
                        this.SetAnimation(Animations.Idle);
                        this.SetState(States.Idle);
                    }
                    break;
            }
        }

    }
}
