/*
 * Runs one combatant in a frame-stepped battle: hit points, stamina, a two-level state machine,
 * timed status effects, movement toward a target node, sprites and the handling of incoming hits.
 * Each frame the caller runs BaseUpdate. It handles hit-freeze, slow healing, fear, stun and
 * sticky statuses, stamina regeneration, opponent AI and death, then calls the subclass Update and
 * positions the sprites. UpdateEvenDuringHitStop runs damage numbers, the health bar and flash
 * timing separately. Hit turns an attack into a parry, block or hit, applies knockback and damage
 * through TakeDamage, and ends with CheckDeath. SetState and SetSubState reset the shared
 * StateCounter, which every frame-counted timer reads.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using TopDownEditor.Combat.Items;
using Arrow = TopDownEditor.Combat.Items.Arrow;
using TopDownEditor;
using TopDownEditor.NewUI;
using TopDownEditor.Combat.UI;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace TopDownEditor.Combat
{
    /// <summary>
    /// Base for all combatants. Subclasses supply Update, GetAnimation and DoMove, and can hook in
    /// through the virtual methods (OverrideHit, DefeatedOpponent, CustomSpriteOutline and so on).
    /// All timers count BaseUpdate calls, not time.
    /// </summary>
    internal abstract class Character : IDraw, IHittable
    {
        /// <summary>
        /// Pet characters skip the opponent AI in BaseUpdate, and Hit returns Miss for them. Only
        /// Character-category opponents run the stuck-at-back kill timer.
        /// </summary>
        public enum Categories
        {
            Character,
            Pet,
            Puzzle,
        }

        /// <summary>
        /// Top-level behaviour. Parry and Parried last ParryStunFrames and ParryNoCounter lasts
        /// ParryNoCounterFrames, after which BaseUpdate returns them to Idle. Dead is entered by
        /// BaseUpdate whenever HP is at or below zero on a non-immortal character.
        /// </summary>
        public enum States { Idle, Block, Item, Melee, Ranged, Hit, Parry, Parried, Dead, Campfire, Revive, Custom, LockedByOther, ParryNoCounter }
        /// <summary>
        /// Phases inside a state. UpdateMelee walks Pre or PreBypass, then GoToTarget, Action, Post
        /// and Return. The Item state only reads Pre, to keep the held item at the hand offset.
        /// </summary>
        public enum SubStates { None, Pre, PreBypass, GoToTarget, Action, Post, Return }
        /// <summary>
        /// Logical animation names. The subclass GetAnimation maps each one to a sprite name within
        /// SpriteGroup.
        /// </summary>
        public enum Animations { Idle, HoldItem, ThrowItem, PreMelee, Melee, Block, Parry, Parried, Hit, HitBlocked, Dead, Run, RunVertical, Victory }

        /// <summary>
        /// Length in frames of the Parry and Parried states. The same 60 also sets the intro
        /// fake-sprite removal frame, the delay before the death dissolve starts and the range of
        /// the random starting stamina.
        /// </summary>
        const int ParryStunFrames = 60;
        /// <summary>
        /// Length of ParryNoCounter, and also the default MeleeDelayAtBase in CharacterConfig.
        /// </summary>
        const int ParryNoCounterFrames = 15;
        /// <summary>Frames in one second of combat.</summary>
        public const int SECOND_SPEED = BaseGame.TargetFps;

        public Categories Category { get; private set; }
        /// <summary>
        /// Needs both zero HP and a fully dissolved sprite. Immortal characters never count as dead
        /// at any HP.
        /// </summary>
        public bool DeadAndGone => HP <= 0 && Sprite.Dissolve >= 1 && !Immortal;
        public bool Dead => HP <= 0 && !Immortal;
        /// <summary>
        /// By operator precedence this reads as (HP &lt;= 0 &amp;&amp; !Immortal) || State ==
        /// Revive, so a reviving character counts even with HP above zero.
        /// </summary>
        public bool DeadOrReviving => HP <= 0 && !Immortal || State == States.Revive;
        public States State { get; private set; }
        public SubStates SubState { get; private set; }
        public bool IsBlocking => State == States.Block;
        public CombatEntityType EntityType { get; private set; }
        public CombatEntityCategory EntityCategory => CombatData.GetEntityCategory(EntityType);
        /// <summary>
        /// Recomputed through CombatStatsManager on every access rather than cached, so buffs or
        /// level changes show up immediately.
        /// </summary>
        public CombatStats Stats => CombatStatsManager.GetCharacterStats(this);
        public bool RemainAfterDefeat { get; protected set; }
        public List<CombatLootDrop> Loot { get; set; }
        public int Height { get; protected set; }
        /// <summary>
        /// Arrow hits counted for this character, with a critical counting as two. It is
        /// incremented at the very start of Hit, before any miss checks.
        /// </summary>
        public int ArrowHits { get; private set; }
        public bool BigBoss { get; protected set; } = false;

        /// <summary>
        /// Screen rectangle of the current sprite frame. Sprites are drawn at 2x, so origin, frame
        /// offset and size are all doubled. Example: drawPosition (100,200), origin (10,30), offset
        /// (0,0) and a 20x30 frame give (80,140,40,60). It is empty while no frame is set.
        /// </summary>
        protected Rectangle HitBoxSprite
        {
            get
            {
                if (Sprite.SpriteFrame == null) return Rectangle.Empty;

                var offset = new Vector2(Sprite.SpriteFrame.Offset.X, Sprite.SpriteFrame.Offset.Y);

                return new Rectangle((int)(Sprite.drawPosition.X - Sprite.Origin.X * 2 + offset.X * 2),
                    (int)(Sprite.drawPosition.Y - Sprite.Origin.Y * 2 + offset.Y * 2), Sprite.SpriteFrame.Frame.Width*2, Sprite.SpriteFrame.Frame.Height*2);
            }
        }

        public UI.Damage DamageNumbers { get => damageNumbers; }

        /// <summary>
        /// Sprite group holding the buff and debuff icons that cycle above the head.
        /// </summary>
        private const string SpriteGroupStatusIcons = "Combat/UI/Buffs";

        #region Simple Methods

        /// <summary>
        /// Passed with EmptyMove into OverrideHit by Sleep, Fear and Hold, so a subclass can reject
        /// those statuses by returning Miss.
        /// </summary>
        protected CombatAbilityResults EmptyResult;
        protected static readonly CombatMoveData EmptyMove = new CombatMoveData();
        protected string SpriteGroup;
        protected string HitVocal;
        protected string HitVocalDead;
        protected bool Immortal;

        /// <summary>
        /// Five outline colours indexed by (Frames % 30) / 6, which gives 0 to 4, so each colour
        /// holds for 6 frames of a 30-frame pulse. Index 3 is white in both tables.
        /// </summary>
        static readonly Color[] BuffColors = new Color[] { new Color(25, 149, 254), new Color(25, 149, 254), new Color(25, 244, 254), Color.White, new Color(25, 244, 254) };
        static readonly Color[] DebuffColors = new Color[] { new Color(254, 25, 25), new Color(254, 25, 25), new Color(254, 149, 149), Color.White, new Color(254, 149, 149) };
        /// <summary>
        /// Frames an idle opponent has sat alone at OpponentRight. UpdateOpponent zeroes HP once it
        /// reaches 300 and resets it whenever the condition breaks.
        /// </summary>
        private int stuckAtBackKillTimer;

        /// <summary>
        /// The first entry of targetNodes, or this character's own Node when the list is empty.
        /// Assigning replaces the whole list with the single node.
        /// </summary>
        public CharacterNode TargetNode
        {
            get => targetNodes.Count == 0 ? Node : targetNodes[0];
            set { targetNodes.Clear(); targetNodes.Add(value); }
        }

        public CombatMoveData Move { get; protected set; }
        /// <summary>
        /// Frames spent in the current State/SubState pair. BaseUpdate increments it only if
        /// neither changed during that frame, and SetState and SetSubState zero it.
        /// </summary>
        protected int StateCounter { get; set; }
        /// <summary>
        /// While hitFreezeCounter is above zero, BaseUpdate only refreshes sprites and counts the
        /// freeze down, so the character takes no other action.
        /// </summary>
        public bool HitFrozen => hitFreezeCounter > 0;
        public bool HitFrozenNotBlocking => HitFrozen && !(State == States.Block);
        /// <summary>
        /// Only the player with the Parry skill can parry, and only during the first GetParryFrames
        /// frames of Block. With no buff bonus that is StateCounter 0 to 9.
        /// </summary>
        public bool ReadyToParry => Player && GameStatePlayGame.player.HasSkill(SkillID.Parry) && State == States.Block && StateCounter < GetParryFrames();

        /// <summary>
        /// Base window of 10 frames plus whatever bonus frames CombatBuffManager grants this
        /// character.
        /// </summary>
        public int GetParryFrames()
        {
            var baseFrames = 10;
            return baseFrames + CombatBuffManager.CheckAddParryFrames(this);
        }

        /// <summary>
        /// True during the first half of a full freeze. With the default 25 HitFreezeFrames that
        /// means a counter above 12, because of integer division.
        /// </summary>
        public bool HalfHitFrozen => hitFreezeCounter > (config.HitFreezeFrames / 2);

        public CharacterConfig Config => config;

        /// <summary>
        /// Whole units pay for actions: melee and throws cost 1, and an opponent acts once it
        /// reaches 1. The constructor can make it start slightly negative.
        /// </summary>
        public float Stamina { get; set; }
        /// <summary>
        /// Running total of every amount passed to DepleteStamina, counted even when the stamina
        /// floor of zero cut the actual loss short.
        /// </summary>
        protected float StaminaUsed { get; private set; }

        public Items.Item HeldItem { get; private set; }
        /// <summary>
        /// Reset to 0 on every frame spent in the Item state and incremented every frame otherwise.
        /// </summary>
        public int FramesSinceHeldItem { get; private set; }
        /// <summary>
        /// Incremented each BaseUpdate. Player stamina regenerates only once it passes 30.
        /// </summary>
        public int FramesSinceShift { get; protected set; }
        public int HP { get; protected set; }
        /// <summary>
        /// HP still owed by SlowHeal, paid out one point every fifth update frame.
        /// </summary>
        protected int SlowHealAmount { get; private set; }

        /// <summary>
        /// TakeDamage does not clamp HP, so this ratio can drop below zero.
        /// </summary>
        public float NormalizedHP => (float)HP / Stats.Health;

        public bool Player { get; protected set; }

        public MonoProtoFramework.NewSprites.NewSprite Sprite { get; protected set; }
        public MonoProtoFramework.NewSprites.NewSprite FakeSprite { get; protected set; }

        /// <summary>
        /// Alternate sprite drawn during hit freeze, fear or hold. Its SolidColor flag gives the
        /// white flash.
        /// </summary>
        public MonoProtoFramework.NewSprites.NewSprite Sprite_Hit { get; protected set; }
        public SpriteIDraw Sprite_Shadow { get; protected set; }

        /// <summary>
        /// When set, UpdateSpritesAndPositions creates sprite_overlay on demand and shows the frame
        /// of the same name from this group, so the overlay tracks the body animation.
        /// </summary>
        string spriteOverlayGroup;
        MonoProtoFramework.NewSprites.NewSprite sprite_overlay;
        /// <summary>
        /// Buff icon sprite. It exists only when the character was built with a Combat.
        /// </summary>
        MonoProtoFramework.NewSprites.NewSprite sprite_status;
        public HealthBar HealthBar { get; protected set; }

        /// <summary>
        /// One effect shared by stun and sleep. Stun and Sleep each start it only if none exists,
        /// and UpdateFearAndStun stops it once both counters are zero.
        /// </summary>
        Effect stunnedEffect;
        /// <summary>
        /// Horizontal nudge for the stun/sleep effect, doubled like all sprite-space values.
        /// </summary>
        protected int StunnedStarsXOffset = 0;
        /// <summary>
        /// Count of BaseUpdate calls. It mutes the move sound during the first 10 frames and drives
        /// BansheeWaveTime.
        /// </summary>
        int frames;

        /// <summary>
        /// Covers all four timed statuses. The stepwise movement loop stops as soon as any of them
        /// is active.
        /// </summary>
        public bool StunnedOrFeared => status_fearFrames > 0 || status_stunFrames > 0 || status_heldFrames > 0 || status_sleepFrames > 0;
        public bool Feared => status_fearFrames > 0;
        /// <summary>
        /// Status timers in frames, counted down by UpdateFearAndStun. Each setter keeps the larger
        /// of the current and new value rather than adding them.
        /// </summary>
        int status_fearFrames;
        int status_stunFrames;
        int status_heldFrames;
        int status_sleepFrames;
        /// <summary>
        /// Frames left without regeneration. It only counts down on frames that would otherwise
        /// regenerate: idle, at target, not frozen and not in a cutscene.
        /// </summary>
        public int Status_NoStaminaRegen { get; private set; }
        /// <summary>
        /// Escape inputs left before the sticky blob pops. StickyBlob sets it to 8.
        /// </summary>
        int status_stickyBlob;
        public bool HasCroakerSlime => status_croakerSlime > 0;
        /// <summary>
        /// Shifts left before the slime clears. Shifted subtracts one per call.
        /// </summary>
        int status_croakerSlime;

        public Combat Combat { get; private set; }
        /// <summary>
        /// Added to the draw position only, never to the logical position.
        /// </summary>
        public Vector2 NodeOffset { get; protected set; }
        public Vector2 ShadowOffset { get; protected set; }
        public Vector2 Velocity { get; protected set; }
        Vector2 position;
        /// <summary>
        /// Movement velocity fed by reference into VectorMath.VelocityMove. The BounceBack death
        /// also uses it as a launch velocity.
        /// </summary>
        Vector2 velocity;
        /// <summary>
        /// knockPosition is a purely visual offset from a hit. Each movement frame VelocityMove
        /// pulls it back toward zero with knockVelocity.
        /// </summary>
        Vector2 knockVelocity;
        Vector2 lastAlivePosition; // this is to stop issues with one char sticking around a dead enemy.
        Vector2 previousPos;
        /// <summary>
        /// Displacement during the current frame, since previousPos is stored at the start of
        /// BaseUpdate.
        /// </summary>
        public Vector2 VelocityFromLastPos => position - previousPos;
        /// <summary>
        /// spriteOffset is added to the sprite draw position. The BounceBack death moves its Y to
        /// make the body hop.
        /// </summary>
        protected Vector2 knockPosition, spriteOffset;
        /// <summary>
        /// When both this character and the owner of a hitting item are enemies, Hit returns Miss
        /// at once.
        /// </summary>
        public bool IsEnemy { get; protected set; } = true;

        public Vector2 Position
        {
            get => position;
            set => position = value;
        }
        /// <summary>
        /// Uses Height unscaled, while the status icon and stun stars sit at -Height * 2 - 8 in
        /// doubled sprite space.
        /// </summary>
        public Vector2 PositionAboveHead => position + new Vector2(0, -Height);
        public CharacterNode Node { get; protected set; }
        /// <summary>
        /// When above zero, Draw restarts the sprite batch with the banshee wave parameters around
        /// this sprite and resets it afterwards.
        /// </summary>
        protected float BansheeWave { get; set; }
        protected float BansheeWaveFrequency { get; set; } = 100f;
        /// <summary>
        /// Example: after 120 frames the wave time is 20.
        /// </summary>
        protected float BansheeWaveTime => frames / 6f;

        /// <summary>
        /// Speed is floored at 0.33 by SetGoToNode. Max speed caps VelocityMove, and both are
        /// scaled by goToNodeMultiplier.
        /// </summary>
        float goToNodeSpeed, goToNodeMaxSpeed;
        public CharacterNode GoToNode { get; private set; }
        protected bool GoToMiddleOfNode { get; set; }
        protected GoToModes GoToMode { get; set; }
        /// <summary>
        /// Speed scale lowered by SlowMovement. Every SetState and SetSubState sets it back to 1.
        /// </summary>
        float goToNodeMultiplier;
        /// <summary>
        /// Within half a pixel of GoToNode, or always when the config says so. The lenient form
        /// allows 24 pixels.
        /// </summary>
        public bool ReachedTarget => config.AlwaysReachedTarget || ReachedNode(GoToNode);
        public bool ReachedTargetLenient => config.AlwaysReachedTarget || ReachedNode(GoToNode, 24f);
        /// <summary>
        /// By precedence: (!IsBlocking &amp;&amp; (HitFrozenNotBlocking || feared)) || held. Being
        /// held shows the hit sprite even while blocking.
        /// </summary>
        protected bool DrawSpriteHit => !IsBlocking && (HitFrozenNotBlocking || status_fearFrames > 0) || status_heldFrames > 0;
        /// <summary>
        /// Measures against the node position computed for this character, and applies the current
        /// GoToMiddleOfNode flag even when node is not GoToNode.
        /// </summary>
        public bool ReachedNode(CharacterNode node, float distance = 0.5f)
        {
            return Vector2.Distance(position, node.Position(this, GoToMiddleOfNode)) < distance;
        }

        /// <summary>
        /// Called at the start of every BaseUpdate, before the hit-freeze and status early returns.
        /// </summary>
        protected virtual void UpdateEvenWhenDisabled() { }

        /// <summary>
        /// UpdateMelee treats a true result for the attacker's position as having reached the
        /// target.
        /// </summary>
        public virtual bool OverrideValidHitPosition(Vector2 position) { return false; }

        /// <summary>
        /// DefeatedOpponent runs on the killer from CheckDeath and InstantDestroy.
        /// DepletedSomeStamina runs after each deduction. CanDepleteStamina returning false skips
        /// the whole deduction. CustomSpriteOutline runs each frame after outlines are cleared and
        /// before the buff outline.
        /// </summary>
        public virtual void FinalDeadFunction() { }
        protected virtual void DefeatedOpponent(Character opponent) { }
        protected virtual void DepletedSomeStamina() { }
        protected virtual bool CanDepleteStamina() { return true; }
        protected virtual void CustomSpriteOutline() { }
        public CombatMoveData LastUsedMove;

        protected bool IsNear(Vector2 target, float howNear = 1f)
        {
            return Vector2.Distance(Position, target) < howNear;
        }

        /// <summary>
        /// Tracked sound placed at the character's current position.
        /// </summary>
        protected void Play(string sound, float volume = 1f, float pitch = 0f)
        {
            SoundManager.PlayTracked(sound, Position, volume, pitch);
        }

        /// <summary>
        /// config is built before anything reads Stats or calls SetGoToNode, which uses
        /// config.MoveSpeedMultiplier. Without a Combat there is no Node, damageNumbers or status
        /// sprite, so the members that use them need a Combat-built character.
        /// </summary>
        protected Character(Categories category, CombatEntityType entityType, Combat combat, CharacterNode.Locations location, int height, string shadow = null)
        {
            Category = category;
            EntityType = entityType;
            config = new CharacterConfig(this, 0);
            config.MeleeDelayAtTarget = 0;
            goToNodeMultiplier = 1;
            Height = height;
            Loot = new List<CombatLootDrop>();
            HP = Stats.Health;
            targetNodes = new List<CharacterNode>(4);

            if (combat != null)
            {
                Combat = combat;
                Node = combat.GetNode(location);
                // Starts with GoToNode equal to Node and position placed exactly on it, so
                // ReachedTarget holds from the first frame.
                SetGoToNode(combat.GetNode(location), 0.5f, float.MaxValue, GoToModes.Normal, false);
                position = GoToNode.Position(this);
                damageNumbers = new Damage();
                combat.CombatLog.LogMessage($"{entityType} created with stats {Stats} at difficulty {combat.CurrentLevel}");
                // Random(60) gives 0 to 59, so starting stamina is 0 to -0.59. Characters with
                // equal recovery therefore reach 1 on different frames, and one starting at -0.59
                // needs 1.59 units.
                Stamina = (BaseGame.randgenerator.Next(ParryStunFrames) / -100f);
                sprite_status = new NewSprite(2);
            }

            if (shadow != null)
            {
                // Shadow on the ground layer, centred on its origin. The sprite's alpha fades in
                // BaseUpdate as the body dissolves.
                Sprite_Shadow = new SpriteIDraw("Combat/Characters/Shadows", shadow, 2) { layer = DrawLayer.GROUND };
                Sprite_Shadow.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                Sprite_Shadow.sprite.Address = 0;
            }
        }

        #endregion
        UI.Damage damageNumbers;
        /// <summary>
        /// Cleared at the start of every BaseUpdate. A subclass sets it during the frame so Active
        /// counts this character regardless of its move's target type.
        /// </summary>
        protected bool activeAndBlockOthers;
        protected List<CharacterNode> targetNodes;
        /// <summary>
        /// Frames spent dead. A value of 0 on a dead frame marks the first one, which fires the
        /// slay event once.
        /// </summary>
        int deadCounter;
        protected int hitFreezeCounter;
        /// <summary>
        /// Frames the hit sprite stays solid. UpdateEvenDuringHitStop counts it down and clears
        /// SolidColor at zero.
        /// </summary>
        protected int flashCounter;
        protected CombatEntityData StatsData => CombatData.EntityStatsData[EntityType];
        internal CharacterConfig config;
        /// <summary>
        /// Captured by Melee and charged once GoToTarget reaches the target.
        /// </summary>
        bool nextMeleeCostStamina;
        /// <summary>
        /// Set after the first item check during a movement, so the same obstacle is not triggered
        /// again unless it allows repeat steps. SetState clears it.
        /// </summary>
        protected bool PassedObstacle;
        /// <summary>
        /// Set when the character is hit while Parried. The health bar then follows the actual
        /// position, and the flag clears once idle and back at the node.
        /// </summary>
        bool recentlyParried;
        CombatRoomSpawn spawnData;
        /// <summary>
        /// Frame count for the intro sequence in IntroUpdate. It only advances after the player has
        /// reached its target.
        /// </summary>
        int introCounter;

        /// <summary>
        /// Stores the spawn data read by IntroUpdate and UpdateDead. A non-empty fake sprite name
        /// creates a bottom-centred sprite that Draw shows instead of the real one.
        /// </summary>
        public void SetCutsceneData(CombatRoomSpawn data)
        {
            spawnData = data;

            if (data.fakeSprite?.Length > 0)
            {
                FakeSprite = new NewSprite(2);
                FakeSprite.SetAnimation("Combat/FakeSprites", data.fakeSprite, true, false);
                FakeSprite.SetOrigin(NewSprite.Origins.BottomCenter);
            }
        }

        /// <summary>
        /// Stamina is floored at zero but StaminaUsed grows by the full amount. Example: 0.7
        /// stamina minus 1 leaves 0 while StaminaUsed rises by 1.
        /// </summary>
        protected void DepleteStamina(float amount = 1f)
        {
            if (!CanDepleteStamina()) return;

            Stamina = Math.Max(0, Stamina - amount);
            StaminaUsed += amount;
            DepletedSomeStamina();
        }

        public void SetOverlaySprite(string group)
        {
            spriteOverlayGroup = group;
        }

        /// <summary>
        /// Clears the group so the overlay is neither refreshed nor drawn, and stops its current
        /// animation.
        /// </summary>
        public void ClearOverlaySprite()
        {
            spriteOverlayGroup = null;
            sprite_overlay?.UnsetAnimation();
        }

        public void SetMove(CombatMoveData newMove)
        {
            Move = newMove;
        }

        public virtual void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            
        }

        /// <summary>
        /// Timed buffs on this character. The first entry under 120 frames drives the outline
        /// flash, and every entry contributes icons.
        /// </summary>
        public List<CombatBuffEffect> ActiveBuffs = new List<CombatBuffEffect>();
        /// <summary>
        /// Move index for the next AI choice. -1 means none, and MakeAMove resets it after a single
        /// use.
        /// </summary>
        public int OverrideNextMove = -1;

        /// <summary>
        /// Plays the move sound only when the target node changes after the first 10 frames. Speed
        /// is scaled by the config and floored at 0.33. Example: 0.25 at multiplier 1 becomes 0.33,
        /// and 0.5 at multiplier 2 becomes 1.0. Mode and middle-landing are replaced on every call.
        /// </summary>
        public void SetGoToNode(CharacterNode node, float speed = 0.5f, float maxSpeed = float.MaxValue, GoToModes mode = GoToModes.Normal, bool landOnMiddleOfNode = false)
        {
            if (GoToNode != node && frames > 10)
            {
                SoundManager.PlayTracked("Combat_Move_Grass", Position);
            }
            GoToNode = node;
            goToNodeSpeed = Math.Max(0.33f, speed * config.MoveSpeedMultiplier);
            goToNodeMaxSpeed = maxSpeed;
            GoToMiddleOfNode = landOnMiddleOfNode;
            GoToMode = mode;
        }

        public int SummonAmmo = 1;

        /// <summary>
        /// Without arguments these use the current Move and TargetNode.
        /// </summary>
        protected CombatAbilityResults ApplyAbility() => CombatStatsManager.ApplyAbility(Move, this, TargetNode);
        protected CombatAbilityResults ApplyAbility(CharacterNode node) => CombatStatsManager.ApplyAbility(Move, this, node);
        protected CombatAbilityResults ApplyAbility(CombatMoveData move, CharacterNode node) => CombatStatsManager.ApplyAbility(move, this, node);

        /// <summary>
        /// HP is capped at the Stats maximum.
        /// </summary>
        public void Heal(int amount)
        {
            HP = Math.Min(HP + amount, Stats.Health);
        }

        /// <summary>
        /// Shows the heal number at once but adds HP later in BaseUpdate at one point per five
        /// update frames. Example: 10 points take 50 frames.
        /// </summary>
        public void SlowHeal(int amount)
        {
            damageNumbers.Set(false, amount, Position + new Vector2(0, 10),false,true);
            SlowHealAmount += amount;
        }

        /// <summary>
        /// Silent kill only zeroes HP, and BaseUpdate enters Dead on its next run. Otherwise it
        /// first runs a full Hit with the Hob N move data and 9999 damage for the sound, flash and
        /// death handling, then zeroes HP anyway.
        /// </summary>
        public void Kill(bool silently = true)
        {
            if (!silently)
            {
                var killerMove = CombatData.GetMoveData(CombatEntityType.Hob, CombatMoves.N) as CombatMoveData;
                var killerResult = CombatStatsManager.ApplyAbility(killerMove, this, Node);
                killerResult.Damage = 9999;
                Hit(killerMove, killerResult, CombatWeaponTypes.Slash);
            }

            HP = 0;
            
        }

        /// <summary>
        /// Stops any stun/sleep effect. BounceBack launches the body up and back with velocity
        /// (1.5, -3.5) in the Hit animation, and UpdateDead then applies gravity. All other types
        /// switch straight to the Dead animation.
        /// </summary>
        protected void DeadAction()
        {
            stunnedEffect?.Stop();
            stunnedEffect = null;
            if (config.DeathType == DeathTypes.BounceBack)
            {
                velocity = new Vector2(1.5f, -3.5f);
                SetAnimation(Animations.Hit);
                return;
            }
            SetAnimation(Animations.Dead);
        }

        /// <summary>
        /// Full HP, and for the player full arrows and stamina. It returns to Idle and removes the
        /// dissolve so the sprite is visible again.
        /// </summary>
        public void DebugRevive()
        {
            HP = Stats.Health;
            if (Player)
            {
                ((Player)this).Arrows = ((Player)this).MaxArrows;
                Stamina = config.MaxStamina;
            }
            SetState(States.Idle);
            Sprite.Dissolve = 0;
        }

        /// <summary>
        /// Returns true while any status freezes the character. Sprites are still refreshed, but
        /// the caller skips the rest of BaseUpdate. On a dead character all four timers are zeroed
        /// and it returns false. Example: a 180-frame stun skips normal updates for 180 frames.
        /// </summary>
        private bool UpdateFearAndStun()
        {
            // Checked before the decrement, so the effect stops on the frame after the last stun
            // or sleep frame ends.
            if (status_stunFrames == 0 && status_sleepFrames == 0)
            {
                stunnedEffect?.Stop();
                stunnedEffect = null;
            }

            if (status_fearFrames > 0 || status_stunFrames > 0 || status_heldFrames > 0 || status_sleepFrames > 0)
            {
                if (Dead)
                {
                    status_fearFrames = 0;
                    status_stunFrames = 0;
                    status_heldFrames = 0;
                    status_sleepFrames = 0;
                }
                else
                {
                    status_fearFrames = Math.Max(0, status_fearFrames - 1);
                    status_stunFrames = Math.Max(0, status_stunFrames - 1);
                    status_heldFrames = Math.Max(0, status_heldFrames - 1);
                    status_sleepFrames = Math.Max(0, status_sleepFrames - 1);

                    if (status_stunFrames > 0 || status_sleepFrames > 0)
                    {
                        if (stunnedEffect != null)
                        {
                            // Keeps the stars above the head in doubled sprite space, 8 pixels
                            // higher still.
                            stunnedEffect.Position = position + new Vector2(StunnedStarsXOffset * 2, -Height * 2 - 8);
                        }
                    }

                    UpdateSpritesAndPositions();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// While sticky-blobbed the character idles and each frame makes one escape attempt. A
        /// selected node pushes the sprite right 16, and a fresh Up or Down press pushes it 16 that
        /// way; each uses one of the remaining count. It returns true even on the frame the blob
        /// pops, skipping the rest of that BaseUpdate.
        /// </summary>
        private bool UpdateSpecialStatus()
        {
            if (status_stickyBlob > 0)
            {
                SetAnimation(Animations.Idle, true);
                if (Combat.SelectedNode != null)
                {
                    knockPosition += new Vector2(16, 0);
                    status_stickyBlob--;
                }
                else if (Input.JustDown(StickDirection.UP))
                {
                    knockPosition += new Vector2(0, -16);
                    status_stickyBlob--;
                }
                else if (Input.JustDown(StickDirection.DOWN))
                {
                    knockPosition += new Vector2(0, 16);
                    status_stickyBlob--;
                }

                UpdateSpritesAndPositions();
                // When the last input is used, a pop effect plays at the sprite with the body's
                // origin and the overlay is removed.
                if (status_stickyBlob <= 0)
                {
                    var effect = Effect.StartEffect("blob_pop_idle", Sprite.drawPosition, NewSprite.Origins.MiddleCenter);
                    effect.Sprite.Origin = Sprite.Origin;
                    ClearOverlaySprite();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each shift spends one slime charge. The last one clears the slime with the pop effect.
        /// </summary>
        protected void Shifted()
        {
            if (status_croakerSlime > 0)
            {
                status_croakerSlime--;
                if (status_croakerSlime <= 0)
                {
                    ClearCroakerSlime(true);
                }
            }
        }

        /// <summary>
        /// With forceEffect the pop effect and overlay removal happen even when no slime is
        /// present.
        /// </summary>
        public void ClearCroakerSlime(bool forceEffect)
        {
            if (status_croakerSlime > 0 || forceEffect)
            {
                status_croakerSlime = 0;
                var effect = Effect.StartEffect("blob_pop_idle", Sprite.drawPosition, NewSprite.Origins.MiddleCenter);
                effect.Sprite.Origin = Sprite.Origin;
                ClearOverlaySprite();
            }
        }

        /// <summary>
        /// Returns true while this character's intro holds the combat. Nothing advances until the
        /// player has reached its node. In the fake-sprite path explosions fire at frames 50, 52
        /// and 54, the fake sprite goes at 60 to reveal the real one, and the intro ends at 180
        /// when the name is cleared. In the dialogue path the line is said once after 30 frames and
        /// the key cleared, so the next call returns false.
        /// </summary>
        public bool IntroUpdate()
        {
            if (spawnData.fakeSprite?.Length > 0)
            {
                FakeSprite?.Update(Position);
                if (Combat.Player.ReachedTarget)
                {
                    if (introCounter == 50)
                    {
                        SoundManager.Play("Combat_Hit_Magic", 1f, 0f, 0);
                        Effect.StartEffect("bomb_ground_explosion", position + new Vector2(0,-48), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true, false, null, 10);
                        BaseGame.camera.Shake(6f);
                    }
                    if (introCounter == 52)
                    {
                        Effect.StartEffect("bomb_explosion", position + new Vector2(-24, -72), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true, false, null, 12);
                        Effect.StartEffect("bomb_explosion", position + new Vector2(24, -72), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true, false, null, 12);
                    }
                    if (introCounter == 54)
                    {
                        Effect.StartEffect("bomb_explosion", position + new Vector2(0, -96), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true, false, null, 14);
                    }
                    // FakeSprite is gone from this frame, but spawnData.fakeSprite stays set, so
                    // the intro keeps returning true until frame 180.
                    if (introCounter == Character.ParryStunFrames) FakeSprite = null;
                    if (introCounter >= 60 * 3) spawnData.fakeSprite = null;

                    introCounter++;

                }


                return true;
            }
            else if (spawnData.dialogueKeyIntro?.Length > 0)
            {
                if (Combat.Player.ReachedTarget)
                {
                    if (introCounter >= 30)
                    {
                        Say(spawnData.dialogueCharacter, spawnData.dialogueKeyIntro, false);
                        spawnData.dialogueKeyIntro = null;
                    }
                    else 
                    {
                        introCounter++;
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens a dialogue root without blur, tinted with this sprite's palette swap.
        /// freezeEntireCombat makes the root pause time.
        /// </summary>
        void Say(string character, string key, bool freezeEntireCombat)
        {
            UIRoot r = UIManagerBase.Instance.AddNewRoot(false, true, true);
            r.IsPausingTime = freezeEntireCombat;
            r.BlurGameWorld = Blurer.Modes.None;
            DialogueBox b = new DialogueBox(r, character, null, TextManager.GiveMeTextFromSingleLineGroup(key), 2, Sprite.PaletteSwap);
            b.OverridePitch = 0;
        }

        /// <summary>
        /// Moves the logical position directly, with no velocity or node checks.
        /// </summary>
        public void UpdateCutscenePosition(Vector2 position)
        {
            this.position = position;
        }

        /// <summary>
        /// Order matters. Freeze, status and sticky checks can end the frame early. Regeneration
        /// and AI run before death detection. The subclass Update runs after the base state
        /// handling. StateCounter is compared against the state captured on entry, so any change
        /// during the frame zeroes it. Example: Update switches to Melee, so the counter is 0 this
        /// frame and 1 on the next frame unless the state changes again.
        /// </summary>
        public void BaseUpdate()
        {
            var lastState = State;
            var lastSubstate = SubState;
            activeAndBlockOthers = false;
            previousPos = position;
            frames++;

            UpdateEvenWhenDisabled();
            if (hitFreezeCounter > 0)
            {
                // During a death freeze the solid flag follows deadCounter. The freeze is held at
                // 2 or more until the health bar has visibly drained, so dying waits for the bar.
                if (State == States.Dead) // Provides a nice tempo
                {
                    Sprite_Hit.SolidColor = (deadCounter % 6 < 3);
                    if (HealthBar?.VisuallyDepleted == false)
                    {
                        hitFreezeCounter = Math.Max(hitFreezeCounter, 2);
                    }
                }
                UpdateSpritesAndPositions();
                hitFreezeCounter--;
                return;

            }

            // Pays out one pending slow-heal point every fifth global update frame.
            if (SlowHealAmount > 0 && BaseGame.UpdateFrames % 5 == 0)
            {
                SlowHealAmount--;
                Heal(1);
            }

            if (UpdateFearAndStun()) return;
            if (UpdateSpecialStatus()) return;

            // Regeneration needs idle, at target, not frozen and no cutscene. It also pauses while
            // the player is down or an effigy pauses monsters.
            if (Combat != null && State == States.Idle && ReachedTarget && !HitFrozen && !Combat.CutsceneMode)
            {
                if (Status_NoStaminaRegen > 0)
                {
                    Status_NoStaminaRegen--;
                }
                else if (!Combat.Player.DeadOrReviving && (TopDownEditor.Combat.Combat.Instance.Effigy?.PauseMonsters != true))
                {
                    if (Player)
                    {
                        // The player regenerates only 30 frames after its last shift, at twice the
                        // configured rate. A sound plays each time stamina crosses a whole number,
                        // unless the battle is won.
                        if (FramesSinceShift > 30)
                        {
                            var bef = Stamina;
                            Stamina = Math.Min(config.MaxStamina, Stamina + (config.StaminaRecovery * 2));
                            if (!Combat.BattleWon && (int)Stamina > (int)bef) SoundManager.Play("Combat_StaminaBall");
                        }
                    }
                    else
                    {
                        Stamina = Math.Min(config.MaxStamina, Stamina + config.StaminaRecovery);
                    }
                }
            }

            // Opponent AI runs only for non-player, non-pet characters, and only while the player
            // is not down or reviving.
            if (!Player && Category != Categories.Pet && Combat?.Player.DeadOrReviving != true) UpdateOpponent();
            if (HP <= 0 && !Immortal)
            {
                SetState(States.Dead);
                // The slay event and the optional weapons-store kill count fire only on the first
                // dead frame, when deadCounter is still 0.
                if (deadCounter == 0)
                {
                    GameStatePlayGame.player.eventsController.Add(EventType.MONSTER_SLAYED, (int)EntityType);
                    if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.WeaponsStore) && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Weapons_WeaponsExpert))
                    {
                        GameStatePlayGame.saveData.PlayerData.shopData.EnemyKillCount++;
                    }
                }
                deadCounter++;
            }
            else
            {
                deadCounter = 0;
            }

            FramesSinceHeldItem++;
            FramesSinceShift++;
            switch (State)
            {
                case States.Idle:
                    if (Combat != null)
                    {
                        // A recently parried character is back to normal once idle at its node.
                        if (recentlyParried && ReachedTarget) recentlyParried = false;
                        // While idle on a node holding a thrown item, the item's step-on handler
                        // runs every frame.
                        if (ReachedNode(Node) && Node.Item != null)
                        {
                            // Item was thrown here!
                            Node.Item.CharacterStepOnBase(this);
                        }
                        
                    }
                    break;
                case States.Dead:
                    UpdateDead();
                    break;
                case States.Parry:
                    SetAnimation(Animations.Parry);
                    if (StateCounter >= ParryStunFrames) SetState(States.Idle);
                    break;
                case States.ParryNoCounter:
                    SetAnimation(Animations.Parry);
                    if (StateCounter >= ParryNoCounterFrames) SetState(States.Idle);
                    break;
                case States.Parried:
                    SetAnimation(Animations.Parried);
                    // Non-boss characters are pulled toward TargetNode and jitter vertically. Sin
                    // of the counter rounded and doubled gives -2, 0 or 2.
                    if (!BigBoss)
                    {
                        SetGoToNode(TargetNode);
                        knockPosition.Y = (int)Math.Round(Math.Sin(StateCounter)) * 2;
                    }
                    if (StateCounter >= ParryStunFrames) SetState(States.Idle);
                    break;
                case States.Item:
                    FramesSinceHeldItem = 0;
                    switch (SubState)
                    {
                        case SubStates.Pre:
                            // Keeps the held item at the hand offset until the throw.
                            HeldItem.Position = position + config.HeldItemOffset;
                            break;
                        default:
                            break;
                    }
                    break;
                case States.Block:
                    break;
                case States.Melee:
                    break;
                case States.Ranged:
                    break;
                case States.Hit:
                    break;
                default:
                    break;
            }

            Update();
            UpdateSpritesAndPositions();

            // Remembered only while alive.
            if (State != States.Dead) lastAlivePosition = position;
            if (State == lastState && SubState == lastSubstate)
            {
                StateCounter++;
            }
            else
            {
                StateCounter = 0;
            }

            if (Sprite_Shadow != null)
            {
                // Shadow alpha goes from 0.5 at dissolve 0 to 0 at full dissolve. Example:
                // dissolve 0.4 gives 0.3.
                Sprite_Shadow.sprite.Color = Color.Black * (0.5f - (Sprite.Dissolve / 2));
            }
        }

        protected abstract void Update();

        protected abstract string GetAnimation(Animations name);

        /// <summary>
        /// Eight escape inputs. Only the player gets the blob overlay.
        /// </summary>
        public void StickyBlob()
        {
            status_stickyBlob = 8;
            if (Player) SetOverlaySprite("Combat/Characters/Player/Overlays/Blob");
        }

        /// <summary>
        /// The count is how many shifts it takes to remove the slime. Only the player gets the
        /// overlay.
        /// </summary>
        public void CroakerSlime(int shakesToRemove)
        {
            status_croakerSlime = shakesToRemove;
            if (Player) SetOverlaySprite("Combat/Characters/Player/Overlays/CroakerSlime");
        }

        /// <summary>
        /// Only ever lowers the speed scale, and kills current velocity when it does. The next
        /// SetState or SetSubState restores full speed.
        /// </summary>
        public void SlowMovement(float multiplier = 0.1f)
        {
            if (Dead) return;
            if (multiplier < goToNodeMultiplier)
            {
                goToNodeMultiplier = multiplier;
                velocity = Vector2.Zero;
            }
        }

        /// <summary>
        /// Overwrites the remaining frames instead of keeping the larger value.
        /// </summary>
        public void NoStaminaRegen(int frames = 1)
        {
            if (Dead) return;

            Status_NoStaminaRegen = frames;
        }

        /// <summary>
        /// The effect is created off-screen at (-64,-64) and placed above the head by
        /// UpdateFearAndStun. Any Hit zeroes the sleep timer.
        /// </summary>
        public void Sleep(int frames)
        {
            if (Dead) return;

            if (stunnedEffect == null) stunnedEffect = Effect.StartEffect("sleep", new Vector2(-64), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, false, true);
            if (OverrideHit(EmptyMove, EmptyResult, CombatWeaponTypes.None) == CombatHitTypes.Miss) return;

            status_sleepFrames = Math.Max(status_sleepFrames, frames);
        }

        public void Fear(int frames = 20)
        {
            if (Dead) return;
            if (OverrideHit(EmptyMove, EmptyResult, CombatWeaponTypes.None) == CombatHitTypes.Miss) return;

            status_fearFrames = Math.Max(status_fearFrames, frames);
        }

        public void Hold(int frames = 2)
        {
            if (Dead) return;
            if (OverrideHit(EmptyMove, EmptyResult, CombatWeaponTypes.None) == CombatHitTypes.Miss) return;

            status_heldFrames = Math.Max(status_heldFrames, frames);
        }

        public void RemoveStun()
        {
            status_stunFrames = 0;
        }

        /// <summary>
        /// A player in the Melee state is not stunned. The default 180 frames is longer than an
        /// existing stun only if that stun has less left.
        /// </summary>
        public void Stun(int frames = 180)
        {
            if (Dead) return;
            if (Player && State== States.Melee) return; // I don't think we should stun the player
            if (stunnedEffect == null) stunnedEffect = Effect.StartEffect("stunned_stars", new Vector2(-64), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, false, true);
            status_stunFrames = Math.Max(status_stunFrames, frames);
        }

        public void BreakBlock()
        {
            if (IsBlocking) SetState(States.Idle);
        }

        /// <summary>
        /// Runs even while hits freeze the game. A player keeps bow charge only in the Ranged
        /// state, and the cursor updates during its Pre phase. The health bar sits on the home node
        /// unless the character is idle or was just parried, so it does not follow dashes.
        /// </summary>
        public void UpdateEvenDuringHitStop()
        {
            damageNumbers.Update();

            if (this is Player)
            {
                switch (State)
                {
                    case States.Ranged:
                        if (SubState == SubStates.Pre) ((Player)this).UpdateRangedCursor();
                        break;
                    default:
                        ((Player)this).bowCharge = 0;
                        break;
                }
            }

            if (recentlyParried)
            {
                HealthBar?.Update(Position + new Vector2(0, 20),ReachedTarget);
            }
            else
            {
                Vector2 position = (State == States.Idle ? Position : Node.Position(this));
                HealthBar?.Update(position.ToPoint().ToVector2() + new Vector2(0, 20), ReachedTarget);
            }

            if (flashCounter > 0) flashCounter--;
            if (flashCounter <= 0 && Sprite_Hit != null) Sprite_Hit.SolidColor = false;
        }

        /// <summary>
        /// Ensures at least 4 frames of solid flash and 4 frames of freeze without shortening
        /// longer ones.
        /// </summary>
        protected void Flash()
        {
            flashCounter = Math.Max(flashCounter, 4);
            hitFreezeCounter = Math.Max(hitFreezeCounter, 4);
            Sprite_Hit.SolidColor = true;
        }

        /// <summary>
        /// Only idle opponents act. With stamina between 0.05 and 0.95 they may move forward; at 1
        /// or more they pick a move. A lone Character-category opponent stuck idle at OpponentRight
        /// dies after 300 frames.
        /// </summary>
        private void UpdateOpponent()
        {
            if (State == States.Idle && Combat != null)
            {
                if (Stamina > 0.05f && Stamina < 0.95f) UpdateOpponentLocation();

                if (Stamina >= 1) MakeAMove();

                if (State == States.Idle && Category == Categories.Character && Node.Location == CharacterNode.Locations.OpponentRight)
                {
                    if (Combat.CountOpponents == 1) stuckAtBackKillTimer++;
                    if (stuckAtBackKillTimer >= 60 * 5)
                    {
                        HP = 0;
                    }
                }
                else
                {
                    stuckAtBackKillTimer = 0;
                }
            }
        }

        /// <summary>
        /// The AI picks a move for the current targets, or the forced index. A null pick does
        /// nothing, so the next frame tries again.
        /// </summary>
        protected void MakeAMove()
        {
            // What move?
            if (OverrideNextMove >= 0)
            {
                Move = Combat.CombatAIManager.GetMove(this, targetNodes, OverrideNextMove);
            }
            else
            {
                Move = Combat.CombatAIManager.GetMove(this, targetNodes);
            }
            OverrideNextMove = -1;
            if (Move == null) return;

            DoMove();
        }

        public abstract void DoMove();

        /// <summary>
        /// Moves an opponent one row forward when the way is free. Top or Bottom goes to Left;
        /// Right goes to Top, or else Bottom. Left never moves. A ranged character stays put while
        /// a melee ally holds the other lane, and a support character stays while any other
        /// opponent exists.
        /// </summary>
        private void UpdateOpponentLocation()
        {
            if (!ReachedTarget) return;
            if (!config.CanChangeNodes) return;
            var previous = Node;
            switch (Node.Location)
            {
                case CharacterNode.Locations.OpponentLeft:
                    return;
                case CharacterNode.Locations.OpponentTop:
                case CharacterNode.Locations.OpponentBottom:
                    if (Combat.IsACharacterOnOrTargetingNode(CharacterNode.Locations.OpponentLeft)) return;
                    break;
                case CharacterNode.Locations.OpponentRight:
                    if (Combat.IsACharacterOnOrTargetingNode(CharacterNode.Locations.OpponentTop) &&
                        Combat.IsACharacterOnOrTargetingNode(CharacterNode.Locations.OpponentBottom)) return;
                    break;
            }


            switch (CombatData.EntityStatsData[EntityType].Category)
            {
                case CombatEntityCategory.Ranged:
                    Character blocker = null;
                    if (Node.Location == CharacterNode.Locations.OpponentTop) blocker = Combat.GetCharacter(CharacterNode.Locations.OpponentBottom);
                    if (Node.Location == CharacterNode.Locations.OpponentBottom) blocker = Combat.GetCharacter(CharacterNode.Locations.OpponentTop);

                    if (blocker != null && blocker.EntityCategory == CombatEntityCategory.Melee) return;
                    break;
                case CombatEntityCategory.Support:
                    // Any other non-null opponent keeps a support character in place.
                    foreach (var bloc in Combat.opponents)
                    {
                        if (bloc != this && bloc != null) return;
                    }
                    break;
            }

            switch (Node.Location)
            {
                case CharacterNode.Locations.OpponentTop:
                case CharacterNode.Locations.OpponentBottom:
                    Node = Combat.GetNode(CharacterNode.Locations.OpponentLeft);
                    break;
                case CharacterNode.Locations.OpponentRight:
                    if (!Combat.IsACharacterOnOrTargetingNode(CharacterNode.Locations.OpponentTop))
                    {
                        Node = Combat.GetNode(CharacterNode.Locations.OpponentTop);
                    }
                    else if (!Combat.IsACharacterOnOrTargetingNode(CharacterNode.Locations.OpponentBottom))
                    {
                        Node = Combat.GetNode(CharacterNode.Locations.OpponentBottom);
                    }
                    break;
            }
            
            // Moves to the new node capped at 8 pixels a frame.
            if (Node != previous)
            {
                SetGoToNode(Node, 0.5f, 8f);
            }
        }

        protected void PlayBounceSound()
        {
            switch (config.Weight)
            {
                case Weights.Light:
                    break;
                case Weights.Medium:
                    break;
                case Weights.Heavy:
                    break;
                default:
                    break;
            }
        }

        public enum HitSound { Squelch }

        /// <summary>
        /// Plays a base hit sound per weapon type and adds the squelch layer when the config asks.
        /// Light slashes and arrows use pitch 0.5 + pitch / 2, so pitch 0 gives 0.5, and blunt
        /// squelch uses pitch - 0.5 floored at -1. After that the alive or dead vocal plays.
        /// </summary>
        protected void PlayHitSound(CombatWeaponTypes type, float pitch = 0)
        {
            switch (type)
            {
                case CombatWeaponTypes.Blunt:
                    SoundManager.PlaySound("Combat_Hit", 0.5f, pitch);
                    switch (config.HitSound)
                    {
                        case HitSound.Squelch:
                            SoundManager.PlaySound("Combat_Hit_Squelch", 1, Math.Max(-1, pitch - 0.5f));
                            break;
                    }
                    break;
                case CombatWeaponTypes.LightSlash:
                    SoundManager.PlaySound("Combat_Hit", 0.5f, 0.5f + pitch / 2);
                    switch (config.HitSound)
                    {
                        case HitSound.Squelch:
                            SoundManager.PlaySound("Combat_Hit_Squelch", 1f, 0.5f + pitch / 2);
                            break;
                    }
                    break;
                case CombatWeaponTypes.Slash:
                    SoundManager.PlaySound("Combat_Hit", 0.5f, pitch);
                    switch (config.HitSound)
                    {
                        case HitSound.Squelch:
                            SoundManager.PlaySound("Combat_Hit_Squelch", 1f, pitch);
                            break;
                    }
                    break;
                case CombatWeaponTypes.Arrow:
                    SoundManager.PlaySound("Combat_Hit", 0.25f, 0.5f + pitch / 2);
                    switch (config.HitSound)
                    {
                        case HitSound.Squelch:
                            SoundManager.PlaySound("Combat_Hit_Squelch", 1f, 0.5f + pitch / 2);
                            break;
                    }
                    break;
                case CombatWeaponTypes.Glass:
                    SoundManager.PlaySound("Combat_Hit", 0.5f, pitch);
                    SoundManager.PlaySound("Combat_Potion_Smash");
                    break;
                case CombatWeaponTypes.Magic:
                    SoundManager.PlaySound("Combat_Hit", 0.5f, pitch);
                    SoundManager.PlaySound("Combat_Hit_Magic", 1f, pitch);
                    break;
                default:
                    if (type != CombatWeaponTypes.None) SoundManager.PlaySound("Combat_Hit", 0.5f, pitch);
                    break;
            }

            if (HP > 0 || Immortal)
            {
                if (HitVocal != null)
                {
                    SoundManager.PlayTracked(HitVocal, Position);
                }
            }

            if (HP <= 0 && HitVocalDead != null && !Immortal)
            {
                SoundManager.PlayTracked(HitVocalDead, Position);
            }
        }

        /// <summary>
        /// Moves toward GoToNode, updates the overlay, computes the rounded draw position, sets
        /// outlines and the status icon, and positions every sprite. With onlySprites the movement
        /// and overlay steps are skipped.
        /// </summary>
        private void UpdateSpritesAndPositions(bool onlySprites = false)
        {
            if (!onlySprites)
            {
                if (!HitFrozen && State != States.Dead && State != States.LockedByOther && GoToMode != GoToModes.None)
                {
                    Vector2 nextPos = position;
                    // A NaN velocity would propagate into the position, so it is reset first.
                    if (float.IsNaN(velocity.X)) velocity.X = 0;
                    if (float.IsNaN(velocity.Y)) velocity.Y = 0;
                    switch (GoToMode)
                    {
                        case GoToModes.Normal:
                            if (Combat != null)
                            {
                                nextPos = MonoProtoFramework.VectorMath.VelocityMove(position, GoToNode.Position(this, GoToMiddleOfNode), ref velocity, goToNodeSpeed * goToNodeMultiplier, 1f, goToNodeMaxSpeed * goToNodeMultiplier, 0);
                            }
                            break;
                        case GoToModes.Charge:
                            // Charge passes the current speed as the starting speed and snaps to
                            // the node when the next step would overshoot it.
                            nextPos = MonoProtoFramework.VectorMath.VelocityMove(position, GoToNode.Position(this, GoToMiddleOfNode), ref velocity, goToNodeSpeed * goToNodeMultiplier, 1f, goToNodeMaxSpeed * goToNodeMultiplier, velocity.Length());
                            if (Vector2.Distance(nextPos, GoToNode.Position(this, GoToMiddleOfNode)) < velocity.Length())
                            {
                                nextPos = GoToNode.Position(this);
                                velocity = Vector2.Zero;
                            }
                            break;
                    }

                    if (Combat != null)
                    {
                        // In the same vertical lane the move is applied in one jump. Otherwise it
                        // advances in 2-pixel steps so items along the path are triggered.
                        // Example: a 7-pixel move takes steps to 5, 3 and 1 px away, then snaps
                        // the rest.
                        if (Node.VerticallyMatches(GoToNode))
                        {
                            // If we're not long, do it instantly!
                            position = nextPos;
                        }
                        else
                        {
                            while (Vector2.Distance(position, nextPos) > 2)
                            {
                                position += VectorMath.Move(VectorMath.AngleBetween(position, nextPos), 2);

                                // Check items for weird movement
                                if (Combat.GetItemOnNode(this) != null && Player && ((Player)this).CanTornado)
                                {
                                    TargetNode = Combat.GetItemOnNode(this).Node;
                                }
                                else
                                {
                                    CheckStepOnItem();
                                    // If stepping on an item halted the character, the loop stops
                                    // short. The snap below applies only when under 2 pixels
                                    // remain.
                                    if (StunnedOrFeared || HitFrozen) break; // Items halted the player's movement
                                }
                            }
                        }

                        if (Vector2.Distance(position, nextPos) < 2) position = nextPos;
                    }

                    knockPosition = MonoProtoFramework.VectorMath.VelocityMove(knockPosition, Vector2.Zero, ref knockVelocity, 1f, 1f, float.MaxValue, 0);
                }

                if (spriteOverlayGroup != null)
                {
                    if (sprite_overlay == null) sprite_overlay = new NewSprite(2);
                    sprite_overlay?.SetSprite(spriteOverlayGroup, Sprite.SpriteFrame.Name);
                    sprite_overlay?.SetOrigin(Sprite.Origin);
                    sprite_overlay.SetPosition(Sprite.drawPosition);
                }
            }

            // Fear wriggle
            Vector2 drawOffset = new Vector2(status_fearFrames <= 0 ? 0 : (int)Math.Round(Math.Sin(BaseGame.UpdateFrames)), 0);
            Vector2 drawPos = VectorMath.RoundToPoint(position + knockPosition + NodeOffset).ToVector2() + drawOffset;
            Sprite.SnapTo2xGrid = true;
            if (Sprite_Hit != null) Sprite_Hit.SnapTo2xGrid = true;

            // Set outline based on move type
            bool buff = false;
            bool debuff = false;
            Sprite.ClearOutline();
            Sprite_Hit?.ClearOutline();
            CustomSpriteOutline();
            // The outline comes from the first buff with under 120 frames left, flashing as it
            // runs out. An entry with neither buff nor debuff flags ends the search with no
            // outline.
            foreach (CombatBuffEffect effect in ActiveBuffs)
            {
                if (effect.Frames < 2 * 60)
                {
                    if (effect.Effects.HasBuff()) buff = true;
                    if (effect.Effects.HasDebuff()) debuff = true;
                    if (!buff && !debuff) break;

                    Color outline = Color.White;
                    if (buff && debuff)
                    {
                        // For mixed entries the palettes alternate every 30 frames. Example:
                        // Frames 95 gives 95 % 60 = 35, so the debuff palette, at index (95 % 30)
                        // / 6 = 0.
                        if (effect.Frames % 60 < 30)
                        {
                            outline = BuffColors[(int)((effect.Frames % 30) / 6f)];
                        }
                        else
                        {
                            outline = DebuffColors[(int)((effect.Frames % 30) / 6f)];
                        }
                    }
                    else if (buff)
                    {
                        outline = BuffColors[(int)((effect.Frames % 30) / 6f)];
                    }
                    else
                    {
                        outline = DebuffColors[(int)((effect.Frames % 30) / 6f)];
                    }
                    Sprite.SetOutline(outline, 5, false);
                    Sprite_Hit?.SetOutline(outline, 5, false);
                    break;
                }
            }

            if (Combat != null)
            {
                if (ActiveBuffs.Count == 0)
                {
                    if (sprite_status != null) sprite_status.SpriteFrame = null;
                }
                else
                {
                    foreach (var activeBuff in ActiveBuffs)
                    {
                        // Icon names from all buffs are pooled into the shared list, and one is
                        // shown per 60 update frames. Example: 3 icons at frame 130 show index
                        // (130 / 60) % 3 = 2.
                        activeBuff.Effects.GetBuffTypeSprites(buffEffects_temp);
                    }
                    if (buffEffects_temp.Count > 0)
                    {
                        sprite_status.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroupStatusIcons, buffEffects_temp[(BaseGame.UpdateFrames / 60) % buffEffects_temp.Count]);
                    }
                    else
                    {
                        sprite_status.SpriteFrame = null;
                    }
                    // The list is static and shared by every character, so it must be emptied
                    // after each use.
                    buffEffects_temp.Clear();

                    sprite_status.SetOrigin(NewSprite.Origins.MiddleCenter);
                    sprite_status.SetPosition(drawPos + new Vector2(0, -Height * 2 - 8));
                }
            }

            // During a hit freeze the main sprite is only repositioned, keeping its animation
            // still, while the hit sprite animates. Otherwise the roles swap.
            if (HitFrozenNotBlocking)
            {
                Sprite.SetPosition(drawPos + spriteOffset);
                Sprite_Hit?.Update(drawPos + spriteOffset);
            }
            else
            {
                Sprite.Update(drawPos + spriteOffset);
                Sprite_Hit?.SetPosition(drawPos + spriteOffset);
            }
            Sprite_Shadow?.sprite.SetPosition(drawPos + ShadowOffset);
        }

        private static readonly List<string> buffEffects_temp = new List<string>(8);

        /// <summary>
        /// Ground items affect only ground walkers, and tall items affect everyone except high
        /// flyers. The node's TempCharacter points at this character only for the duration of the
        /// call. PassedObstacle is set even when ground types did not match.
        /// </summary>
        protected void CheckStepOnItem()
        {
            var onNode = Combat.GetItemOnNode(this);
            if (onNode == null) return;

            if (PassedObstacle && !onNode.CanStepOnWhenPassed) return;

            Item.StepOnResults? result = null;
            var oldNode = onNode.Node; oldNode.TempCharacter = this;
            if ((onNode.GroundType == Item.GroundTypes.Ground && config.GroundType == GroundTypes.Ground) ||
                ((onNode.GroundType == Item.GroundTypes.Tall) && (config.GroundType != GroundTypes.HighFlying)))
            {
                result = onNode.CharacterStepOnBase(this);
                if (result != null)
                {
                    switch (result)
                    {
                        // HaltMovement locks the character until something else releases it.
                        // ForceMelee starts an immediate melee on the item's node. Cancel sends it
                        // back home idle.
                        case Item.StepOnResults.HaltMovement:
                            SetState(States.LockedByOther);
                            break;
                        case Item.StepOnResults.ForceMelee:
                            Melee(null, false);
                            TargetNode = onNode.Node;
                            break;
                        case Item.StepOnResults.Cancel:
                            SetState(States.Idle);
                            TargetNode = Node;
                            break;
                    }
                }
            }
            oldNode.TempCharacter = null;

            PassedObstacle = true;
        }

        /// <summary>
        /// The defeat line plays first, once, pausing combat, and may complete a rescue task.
        /// Otherwise the death type sets the dissolve. The player's ending screen opens at 180
        /// frames, and soul particles spawn while dissolve is between 0.1 and 0.6.
        /// </summary>
        private void UpdateDead()
        {
            if (spawnData.dialogueKeyDefeated?.Length > 0)
            {
                Say(spawnData.dialogueCharacter, spawnData.dialogueKeyDefeated, true);
                spawnData.dialogueKeyDefeated = null;

                if (spawnData.rescueTask != null)
                {
                    spawnData.rescueTask.Completed = true;
                    GameStatePlayGame.saveData.PlayerData.StoryProgress.SetNewStoryKey("WitchSlayer", 7);
                }
            }
            else if (!Combat.CutsceneMode)
            {
                switch (config.DeathType)
                {
                    case DeathTypes.Instant:
                        Sprite.Dissolve = 1;
                        break;
                    case DeathTypes.BounceBack:
                        velocity.Y += 0.2f;
                        position.X += velocity.X;
                        spriteOffset.Y += velocity.Y;

                        // On landing, a fall faster than 2 bounces at half speed reversed with
                        // half the sideways speed; slower falls stop.
                        if (spriteOffset.Y > 0)
                        {
                            if (velocity.Y > 0.2f) PlayBounceSound();
                            if (velocity.Y > 2f)
                            {
                                velocity.Y *= -0.5f;
                                velocity.X *= 0.5f;
                            }
                            else
                            {
                                velocity = Vector2.Zero;
                            }

                            spriteOffset.Y = 0;
                            SetAnimation(Animations.Dead);
                        }
                        // The dissolve starts after 60 frames and completes at 200, since 60 +
                        // 140. Example: at 130 frames it is 0.5.
                        if (StateCounter > Character.ParryStunFrames) Sprite.Dissolve = (StateCounter - Character.ParryStunFrames) / 140f ;
                        if (StateCounter == 70) SoundManager.PlaySound("Combat_Monster_Dissolve", 1f, config.DeathSoundFrequency);
                        break;
                    case DeathTypes.FastRedDissolve:
                        // A complete red dissolve in 90 frames.
                        Sprite.Dissolve = StateCounter / 90f;
                        Sprite.DissolveColorSet = NewSprite.DissolveColorSets.Red;
                        if (StateCounter == 1) SoundManager.PlaySound("Combat_Monster_Dissolve", 1f, 1f);
                        break;
                    default:
                        if (StateCounter > Character.ParryStunFrames) Sprite.Dissolve = (StateCounter - Character.ParryStunFrames) / 140f;
                        if (StateCounter == 70) SoundManager.PlaySound("Combat_Monster_Dissolve", 1f, config.DeathSoundFrequency);
                        break;
                }

                if (Player && StateCounter == 180)
                {
                    UIRoot r = UIManagerBase.Instance.AddNewRoot(false, true, true);
                    new UI.Ending(r, UI.Ending.Types.Dead);
                }

                float dissolveSize = (Sprite.SpriteFrame.Frame.Height + Sprite.SpriteFrame.Frame.Width) / 2f;
                // Bigger sprites spawn particles more often. Example: a 32x32 frame gives 6 - 1.6
                // = 4.4, so every 4 frames; frames averaging 100 or more go every frame.
                int rate = (int)Math.Max(1, 6f - dissolveSize * 0.05f);
                if (BaseGame.UpdateFrames % rate == 0 && Sprite.Dissolve > 0.1f && Sprite.Dissolve < 0.6f)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        Vector2 part = position + new Vector2(0, -Sprite.SpriteFrame.Frame.Height);
                        part += VectorMath.Move(MathHelper.ToRadians(BaseGame.randgenerator.Next(360)), BaseGame.randgenerator.Next(1000) / 1000f) * new Vector2(Sprite.SpriteFrame.Frame.Width, Sprite.SpriteFrame.Frame.Height);
                        Particle.Create(part, Vector2.Zero, (Sprite.DissolveColorSet == NewSprite.DissolveColorSets.Normal) ? Particle.Types.HarvesterSouls : Particle.Types.PortalBit);
                    }
                }
            }
        }

        /// <summary>
        /// Zero HP with the Instant death type, so the next dead update removes the sprite at once.
        /// A player also loses second wind and triggers music stop and hit-stop. The killer, or the
        /// item's owner, is credited.
        /// </summary>
        public void InstantDestroy(Character byChar = null, Item byItem = null)
        {
            HP = 0;
            if (this is Player p) p.UsedSecondWind = true;
            config.DeathType = DeathTypes.Instant;

            if (Player)
            {
                GameStatePlayGame.StopMusic();
                BaseGame.HitStop(30);
            }
            if (byChar != null)
            {
                byChar.DefeatedOpponent(this);
            }
            else
            {
                byItem?.Owner?.DefeatedOpponent(this);
            }
        }

        /// <summary>
        /// Searches every live item for a banshee orb protecting this character. Hit sends damage
        /// to it instead.
        /// </summary>
        BansheeOrb BansheeOrb()
        {
            foreach (var item in Item.Items)
            {
                if (item is BansheeOrb bOrb && bOrb.ProtectTarget == this) return bOrb;
            }

            return null;
        }

        /// <summary>
        /// NotOverridden lets Hit continue. Any other result is returned from Hit immediately.
        /// </summary>
        public virtual CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal) { return CombatHitTypes.NotOverridden; }

        /// <summary>
        /// Filters first: arrow count, friendly items, override, pets, range and the downed state.
        /// Then it resolves a parry, a block or a clean hit with knockback, applies damage unless
        /// an orb absorbs it, runs player reflections, visuals, crit or hit-stop and the death
        /// check. Returns Parry, Block, Hit or Miss.
        /// </summary>
        public CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0, float knockBackMultiplier = 1f, bool ignoreDistance = false, bool hitStop = true)
        {
            if (byItem is Arrow)
            {
                ArrowHits += result.WasCriticalHit ? 2 : 1;
            }

            if (IsEnemy && byItem?.Owner?.IsEnemy == true) return CombatHitTypes.Miss;
            var overriddenHitResult = OverrideHit(move, result, type, byChar, byItem, knockbackType);
            if (overriddenHitResult != CombatHitTypes.NotOverridden) return overriddenHitResult;

            if (Category == Categories.Pet) return CombatHitTypes.Miss;
            if (this is Jabberwock) ignoreDistance = true;

            if (byItem != null)
            {
                // Items other than arrows miss beyond 96 pixels. Attacking characters get 96
                // pixels plus the length of their PlayerNodeOffset.
                if (byItem.CombatItem != Item.CombatItems.Arrow && !ignoreDistance && Vector2.Distance(position, byItem.Position) > 96f) return CombatHitTypes.Miss;
            }
            else if (byChar != null)
            {
                if (!ignoreDistance && Vector2.Distance(position, byChar.position) > 96f + byChar.config.PlayerNodeOffset.Length()) return CombatHitTypes.Miss;
            }
            var flashFrames = 4;

            if (DeadOrReviving) return CombatHitTypes.Miss;
            float bumpX;
            if (State == States.Block || result.WasBlocked) // Blocking
            {
                // A parry needs the parry window, a parryable or null move and no tutorial ban. It
                // refunds one stamina up to the maximum.
                if (ReadyToParry && (move == null || move.IsParryable != CombatMoveData.ParryTypes.None) && !(Combat.Instance.Tutorial?.State.banParry ?? false))
                {
                    SoundManager.PlaySound("Combat_Parry");
                    Stamina = Math.Min(Stamina + 1f, config.MaxStamina);

                    if (byItem != null)
                    {
                        Effect.StartEffect("parry", Position + config.ParryEffectPosition);
                    }
                    else
                    { 
                        Effect.StartEffect("parry-2", Position + config.ParryEffectPosition2);
                    }

                    // A parry-and-counter move stuns the attacker as Parried. Other character
                    // parries give the short ParryNoCounter, and item parries change no state.
                    if (byChar != null)
                    {
                        if (move != null && move.IsParryable == CombatMoveData.ParryTypes.ParryAndCounter)
                        {
                            SetState(States.Parry);
                            byChar.SetState(States.Parried);
                        }
                        else
                        {
                            SetState(States.ParryNoCounter);
                        }
                    }

                    if (Combat.Tutorial != null) Combat.Tutorial.State.CountCounters++;
                    if (Player) ((Player)this).JustParried(byChar);
                    return CombatHitTypes.Parry;
                }

                SoundManager.PlaySound("Combat_Block");

                // Blocked hits knock 16 pixels away from the attacker, with the player pushed
                // left, and a quarter of that for light slashes. Example: an enemy hit with
                // Opposite knockback and both multipliers at 1 moves by -16.
                bumpX = Player ? -16 : 16;
                if (type == CombatWeaponTypes.LightSlash) bumpX /= 4;
                if (knockbackType == HitKnockbacks.Opposite)
                {
                    bumpX *= -1;
                }
                else if (knockbackType == HitKnockbacks.None)
                {
                    bumpX = 0;
                }
                bumpX *= knockBackMultiplier;
                knockPosition.X += (bumpX * config.KnockBackMultiplier);
                knockVelocity = Vector2.Zero;

                // Every block costs a quarter of a stamina.
                Stamina = Math.Max(0, Stamina - 0.25f);

                // Damage through a block gives a full freeze and flash; otherwise half the freeze,
                // 12 frames at the default 25.
                if (result.Damage.HasValue && result.Damage.Value > 0)
                {
                    hitFreezeCounter = config.HitFreezeFrames;
                    flashCounter = flashFrames;
                }
                else
                {
                    hitFreezeCounter = (int)(config.HitFreezeFrames / 2f);
                }

                if (result.BreakBlock) BreakBlock();

                if (Combat.Tutorial != null) Combat.Tutorial.State.CountBlocks++;
            }
            else // Hit normally!
            {

                // A clean hit knocks 8 pixels. An arrow also drains half the maximum stamina,
                // cancels any held item and forces Idle, and it and light slashes use a quarter of
                // the knock.
                flashCounter = flashFrames;

                bumpX = Player ? -8 : 8;

                switch (type)
                {
                    case CombatWeaponTypes.LightSlash:
                        bumpX /= 4;
                        break;
                    case CombatWeaponTypes.Arrow:
                        Stamina = Math.Max(0, Stamina - (0.5f * config.MaxStamina));
                        SetState(States.Idle);
                        SetAnimation(Animations.Idle);
                        CancelItem(true);
                        bumpX /= 4;
                        break;
                }

                if (knockbackType == HitKnockbacks.Opposite)
                {
                    bumpX *= -1;
                }
                else if (knockbackType == HitKnockbacks.None)
                {
                    bumpX = 0;
                }
                bumpX *= knockBackMultiplier;
                knockPosition.X += (bumpX * config.KnockBackMultiplier);
                // An unblocked block-break stuns for the default 180 frames. StunDuration is in
                // seconds, so 1.5 gives 90 frames.
                if (result.BreakBlock) Stun();
                if (result.StunDuration != null) Stun((int)(result.StunDuration * 60));
            }

            // No damage lands after victory, and the player takes 0 in the tutorial. An orb takes
            // the hit and Hit returns Block before any freeze or death handling.
            if (result.Damage.HasValue && !Combat.BattleWon)
            {
                var damageValue = Player && Combat.Instance.Tutorial != null ? 0 : result.Damage.Value;
                var bansheeOrb = BansheeOrb();
                if (bansheeOrb != null)
                {
                    bansheeOrb.HitAway(damageValue);
                    return CombatHitTypes.Block;
                }

                TakeDamage(damageValue, result.WasBlocked, result.WasCriticalHit, type, hitPitch);
            }
            

            // Only the player reflects damage to the attacker, checking the attacker's death, and
            // may stun the attacker through buffs.
            if (Player)
            {
                ((Player)this).TakenDamage();

                if (byChar != null)
                {
                    var reflectValue = CombatBuffManager.GetReflectedDamage(this, byChar);
                    if (reflectValue > 0)
                    {
                        byChar.TakeDamage(reflectValue,false,false,CombatWeaponTypes.None, 0);
                        byChar.CheckDeath(this, true, null);
                    }
                    if (CombatBuffManager.CheckStunAttacker(this, byChar)) byChar.Stun();
                }
            }

            Sprite_Hit.SolidColor = true;
            knockVelocity = Vector2.Zero;
            // Sprites are realigned without moving so the hit frame draws in place.
            UpdateSpritesAndPositions(true);

            Sprite_Hit.SetAnimation(SpriteGroup, GetAnimation(result.WasBlocked ? Animations.HitBlocked : Animations.Hit), false, true);
            CheckDeath(byChar, hitStop, byItem);
            // Crits choose a syphon, headshot or slash effect, with headshots rotated to the
            // arrow, and use CritStop. Other hits trigger hit-stop except light slashes and
            // arrows.
            if (result.WasCriticalHit)
            {
                var playerSyphon = byChar?.Player == true && GameStatePlayGame.player.HasSkill(SkillID.Syphon);
                var playerHeadshot = (byItem?.Owner?.Player == true && byItem is Arrow && GameStatePlayGame.player.HasSkill(SkillID.Headshot));
                var critEffect = Effect.StartEffect(playerSyphon ? "crit_syphon" : (playerHeadshot ? "crit_headshot" : "crit_slash"), HitBoxSprite.Center.ToVector2() + new Vector2(0, playerHeadshot ? -8 : 0), NewSprite.Origins.MiddleCenter);

                if (playerHeadshot) critEffect.Sprite.Rotation = byItem.Sprite.Rotation;

                SoundManager.Play("Combat_Critical");
                Combat.CritStop(this, byChar, critEffect);
            }
            else
            { 
                switch (type)
                {
                    case CombatWeaponTypes.LightSlash:
                    case CombatWeaponTypes.Arrow:
                        break;
                    default:
                        if (hitStop) BaseGame.HitStop();
                        break;
                }
            }

            // Hitting a parried character ends its stun and freezes it for 1.5x the normal time,
            // 37 frames at the default 25.
            if (State == States.Parried)
            {
                SetState(States.Idle);
                recentlyParried = true;
                hitFreezeCounter = (int)(config.HitFreezeFrames * 1.5f);
            }
            else 
            {
                hitFreezeCounter = config.HitFreezeFrames;
            }

            if (HP <= 0 && !Immortal) DeadAction();

            // Any hit that reaches here wakes a sleeping character.
            status_sleepFrames = 0;

            if (result.WasBlocked) return CombatHitTypes.Block;
            return CombatHitTypes.Hit;
        }

        /// <summary>
        /// HP is not clamped, so it can go negative. Damage counts toward player progress only when
        /// this character is not the player.
        /// </summary>
        public void TakeDamage(int damage, bool wasBlocked, bool wasCrit, CombatWeaponTypes type, float hitPitch)
        {
            HP -= damage;

            damageNumbers.Set(wasBlocked, damage, Position + new Vector2(0, 10), wasCrit, false);

            if (damage > 0 && !wasCrit) PlayHitSound(type, hitPitch);
            if (!Player) GameStatePlayGame.saveData.PlayerProgress.DamageDealt += damage;
        }

        /// <summary>
        /// Applies the kill consequences: a player death stops music and may hit-stop, and the
        /// killer or the item's owner gets DefeatedOpponent.
        /// </summary>
        public void CheckDeath(Character byChar, bool hitStop, Item byItem)
        {
            if (HP <= 0 && !Immortal)
            {
                if (Player)
                {
                    Combat.CritStop(this, byChar, null);
                    GameStatePlayGame.StopMusic();
                    if (hitStop) BaseGame.HitStop(30);
                }
                if (byChar != null)
                {
                    byChar.DefeatedOpponent(this);
                }
                else
                {
                    byItem?.Owner?.DefeatedOpponent(this);
                }
            }
        }

        /// <summary>
        /// Freeze, flash and sound with no damage or knockback. The freeze length comes from the
        /// override or the config.
        /// </summary>
        public void HitForNothing(CombatWeaponTypes type, bool sound = true, bool flash = true, int? overrideHitFreezeFrames = null)
        {
            hitFreezeCounter = overrideHitFreezeFrames.HasValue ? overrideHitFreezeFrames.Value : config.HitFreezeFrames;

            if (flash)
            {
                flashCounter = 4;
                Sprite_Hit.SolidColor = true;
            }

            if (sound)
            {
                PlayHitSound(type, 0);
            }
        }

        /// <summary>
        /// Any earlier unthrown item is deactivated before the new one is created at the
        /// character's position for the current Move and TargetNode.
        /// </summary>
        public void SelectItem(Item.CombatItems item = Item.CombatItems.None,PickupableObject pickupableObject = null, bool andSetState=true)
        {
            if (andSetState)
            {
                SetState(States.Item, SubStates.Pre);
                SetAnimation(Animations.HoldItem);
            }

            CancelItem(false);
            HeldItem = Item.Get(this, Move, TargetNode, item,pickupableObject);
            HeldItem.Position = position;
        }

        public Item SpawnAndThrow(Item.CombatItems item, CharacterNode.Locations target, Vector2? offset)
        {
            return SpawnAndThrow(item, Combat.GetNode(target), offset);
        }

        /// <summary>
        /// Creates and throws an item immediately, without holding it or spending stamina. The
        /// offset is added to both the start position and the throw.
        /// </summary>
        public Item SpawnAndThrow(Item.CombatItems item, CharacterNode target, Vector2? offset)
        {
            var temp = Item.Get(this, Move, target, item);
            temp.Position = position;
            if (offset != null) temp.Position += offset.Value;
            temp.BaseThrow(offset);
            return temp;
        }

        /// <summary>
        /// Only an item not yet thrown is deactivated. A thrown one keeps flying but is no longer
        /// held.
        /// </summary>
        public void CancelItem(bool andSetIdle)
        {
            if (HeldItem?.Thrown == false) HeldItem?.Deactivate();
            HeldItem = null;
            if (andSetIdle && State == States.Item)
            {
                SetState(States.Idle);
            }
        }

        /// <summary>
        /// Unless forced, melee needs 1 stamina (when it costs any), Idle or Parry (unless
        /// instant), and no diagonal attack across lanes. parry starts in Action, instantHit in
        /// PreBypass, and anything else in Pre.
        /// </summary>
        public void Melee(string sound = null, bool costStamina = true, bool parry = false, bool instantHit = false, bool force = false)
        {
            if (Player)
            {
                if ((Combat.Tutorial?.State.banMelee ?? false)) return;
            }

            if (!force)
            {
                if (costStamina && Stamina < 1) return;
                if (!instantHit && State != States.Parry && State != States.Idle) return;
                if (Node.Location == CharacterNode.Locations.PlayerTop && TargetNode.Location == CharacterNode.Locations.OpponentBottom) return;
                if (Node.Location == CharacterNode.Locations.PlayerBottom && TargetNode.Location == CharacterNode.Locations.OpponentTop) return;
            }

            if (sound != null) SoundManager.PlaySound(sound);
            if (parry)
            {
                SetState(States.Melee, SubStates.Action);
            }
            else if (instantHit)
            {
                SetState(States.Melee, SubStates.PreBypass);
            }
            else
            {
                SetState(States.Melee, SubStates.Pre);
            }

            nextMeleeCostStamina = costStamina;
        }

        /// <summary>
        /// Pre waits MeleeDelayAtBase frames and until nobody else is active. PreBypass moves at
        /// once and proceeds after a quarter of that delay, 3 frames at the default 15. Stamina is
        /// charged on arrival, only half when the player hits an empty node. Only non-players leave
        /// Action here, once the animation ends; then the cooldown and the return home follow.
        /// </summary>
        protected void UpdateMelee(bool goToMiddleOfNode = false) // Always attacks the targetNode. If you want something else, set TargetNode if or before state Melee is set. 
        {
            switch (SubState)
            {
                case SubStates.Pre:
                case SubStates.PreBypass:
                    if (SubState == SubStates.PreBypass)
                    {
                        SetGoToNode(TargetNode, 0.5f, 16 * config.MoveSpeedMultiplier, GoToModes.Normal, goToMiddleOfNode);
                    }
                    else
                    {
                        SetAnimation(Animations.PreMelee);
                    }

                    if (StateCounter >= (config.MeleeDelayAtBase / 4) && SubState == SubStates.PreBypass)
                    {
                        SetSubState(SubStates.GoToTarget);
                    }

                    if (StateCounter >= config.MeleeDelayAtBase && !AnyoneElseActive())
                    {
                        SetSubState(SubStates.GoToTarget);
                    }
                    
                    break;
                case SubStates.GoToTarget:
                    if (StateCounter == 0) SoundManager.PlaySound("Combat_Move_Stone", 1, 0, true);
                    SetGoToNode(TargetNode, 0.5f, 16 * config.MoveSpeedMultiplier, GoToModes.Normal, goToMiddleOfNode);
                    if (ReachedTarget || (TargetNode.GetCharacterAtNode()?.OverrideValidHitPosition(Position) ?? false)) // If we didn't get the right node, we actually reached the enemy
                    {
                        if (nextMeleeCostStamina)
                        {
                            if (Player && TargetNode.GetCharacterAtNode() == null)
                            {
                                DepleteStamina(0.5f);
                            }
                            else
                            {
                                DepleteStamina(1);
                            }
                        }
                        SetSubState(SubStates.Action);
                    }
                    break;
                case SubStates.Action:
                    SetGoToNode(TargetNode, 1, float.MaxValue, GoToModes.Normal, goToMiddleOfNode);
                    if (StateCounter == config.MeleeDelayAtTarget) SetAnimation(Animations.Melee, false, true);
                    if (!Player && StateCounter >= config.MeleeDelayAtTarget && Sprite.AnimationEnded())
                    {
                        SetSubState(SubStates.Post);
                    }
                    break;
                case SubStates.Post:
                    if (StateCounter >= config.MeleeCooldown) SetSubState(SubStates.Return);
                    break;
                case SubStates.Return:
                    SetAnimation(Animations.Idle);
                    SetGoToNode(Node, 0.5f, float.MaxValue, GoToModes.Normal, false);
                    if (ReachedTarget) SetState(States.Idle);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Animation name resolved by the subclass within SpriteGroup.
        /// </summary>
        public void SetAnimation(Animations animation, bool loop = false, bool forceRestart = false)
        {
            Sprite.SetAnimation(SpriteGroup, GetAnimation(animation), loop, forceRestart);
        }

        /// <summary>
        /// Does nothing for the same pair, so timers are not reset. Otherwise it resets the
        /// counter, the obstacle flag and the speed scale. Idle heads home at the 0.33 floor speed,
        /// and any state other than Item cancels the held item.
        /// </summary>
        public void SetState(States state, SubStates subState = SubStates.None)
        {
            if (State == state && SubState == subState) return;

            State = state;
            SubState = subState;
            StateCounter = 0;
            PassedObstacle = false;
            goToNodeMultiplier = 1;
            if (state == States.Idle) SetGoToNode(Node, 0.25f, float.MaxValue);
            if (state != States.Item) CancelItem(false);
        }

        /// <summary>
        /// Needs an active held item and at least one full stamina, which it spends.
        /// </summary>
        protected void Throw(Vector2? fromOffset = null)
        {
            if (HeldItem == null || !HeldItem.ActiveInGame) return;
            if (Stamina < 1) return;
            HeldItem.BaseThrow(fromOffset);
            DepleteStamina(1);
        }

        /// <summary>
        /// Same-substate calls are ignored unless a reset is asked for. It resets the counter and
        /// the speed scale.
        /// </summary>
        protected void SetSubState(SubStates subState,bool resetIfAlreadyThisState = false)
        {
            if (subState == SubState && !resetIfAlreadyThisState) return;

            goToNodeMultiplier = 1;
            SubState = subState;
            StateCounter = 0;
        }

        protected virtual void DrawWorldUI()
        {

        }

        /// <summary>
        /// Health bar, damage numbers, status icon and subclass UI are drawn only when the combat
        /// allows this character's UI.
        /// </summary>
        public void BaseDrawWorldUI(BaseGame game)
        {
            if (Combat.CanDrawCharacterUI(this))
            {
                HealthBar?.Draw();
                damageNumbers.Draw();
                sprite_status?.Draw();
                DrawWorldUI();
            }
        }

        /// <summary>
        /// The player never waits. An opponent waits while the player or another opponent is
        /// active.
        /// </summary>
        protected bool AnyoneElseActive()
        {
            if (Player) return false;
            if (Combat.Player.Active()) return true;
            foreach (var bloc in Combat.opponents)
            {
                if (bloc != null && bloc != this && bloc.Active()) return true;
            }
            return false;
        }

        /// <summary>
        /// The player counts as active in Custom, Melee, Revive, Parry and ParryNoCounter. Others
        /// need a move, a non-passive state, a phase past Pre, and either the block flag or a move
        /// aimed at enemies.
        /// </summary>
        protected bool Active()
        {
            if (Player)
            {
                if (State == States.Custom || State == States.Melee || State == States.Revive || State == States.Parry || State == States.ParryNoCounter) return true;
            }
            return (Move != null && State != States.Idle && State != States.Block && State != States.Dead && State != States.Parried && SubState != SubStates.Pre && (activeAndBlockOthers || Move.TargetType == CombatTargetType.Enemy));
        }

        /// <summary>
        /// Pixel-accurate hit test: first the doubled hitbox, then the alpha of the texel under the
        /// point. Example: a point 10,20 pixels into the box reads texel (5,10), and alpha above
        /// 128 counts as a hit.
        /// </summary>
        public bool Collision(Vector2 position)
        {
            if (!HitBoxSprite.Contains(position)) return false;

            var data = new Color[Sprite.SpriteFrame.Frame.Width * Sprite.SpriteFrame.Frame.Height];
            Sprite.SpriteFrame.Texture.GetData(0, Sprite.SpriteFrame.Frame, data, 0, data.Length);
            var correctedPosition = (position.ToPoint() - HitBoxSprite.Location) / new Point(2);
            int addressForPosInData = correctedPosition.Y * Sprite.SpriteFrame.Frame.Width + correctedPosition.X;
            if (addressForPosInData >= data.Length) return false;

            return data[addressForPosInData].A > 128;
        }

        PaletteSwapInstance IDraw.PaletteSwapInstance() => null;
        public int GetAddress() => 0;
        public virtual int GetMaxHeight() => (int)Position.Y;
        /// <summary>
        /// Sorted by DrawLayer, PLAYER unless a subclass changes it.
        /// </summary>
        public int GetLayer() => (int)DrawLayer;
        protected virtual void DrawChild() { }
        protected DrawLayer DrawLayer = DrawLayer.PLAYER;

        /// <summary>
        /// The player's sprites take the shared palette swap with its weapon colours. Others may
        /// switch the batch to the banshee wave shader, reset after drawing. Only one of the fake,
        /// hit or normal sprite is drawn, in that order of priority.
        /// </summary>
        public virtual void Draw(BaseGame game)
        {
            if (Player && GameStatePlayGame.player.animComponent.PaletteSwap != null)
            {
                GameStatePlayGame.player.animComponent.PaletteSwap.Set("Sword", ((Player)this).WeaponPaletteSwap);
                Sprite_Hit.PaletteSwap = GameStatePlayGame.player.animComponent.PaletteSwap;
                Sprite.PaletteSwap = GameStatePlayGame.player.animComponent.PaletteSwap;
            }
            else
            {
                if (BansheeWave > 0)
                {
                    Renderer.RestartSpriteBatch_Banshee(BansheeWaveTime, BansheeWave, BansheeWaveFrequency, Sprite.SpriteFrame.Frame.Width, Sprite.SpriteFrame.Frame.Y, new Point(Sprite.SpriteFrame.Texture.Width, Sprite.SpriteFrame.Texture.Height));
                }
            }

            if (FakeSprite != null)
            {
                FakeSprite.Draw();
            }
            else if (DrawSpriteHit && Sprite_Hit != null) // Hit, Block, or Fear Shake
            {
                Sprite_Hit.Draw();
            }
            else // Normal Draw
            {
                Sprite.Draw();
            }

            if (spriteOverlayGroup != null)
            {
                sprite_overlay?.Draw();
            }

            if (BansheeWave > 0)
            {
                Renderer.RestartSpriteBatch(true, null, null, true);
            }

            DrawChild();
        }

        public bool IsOnScreen()
        {
            return true;
        }

        public void DrawPartial(BaseGame game, int mistHeight)
        {
        }

        public override string ToString()
        {
            return "Unknown";
        }

        /// <summary>
        /// Read by UpdateDead, except Instant, which InstantDestroy sets.
        /// </summary>
        public enum DeathTypes { None, BounceBack, FastRedDissolve, NoDissolve, Instant }
        public enum Weights { Light, Medium, Heavy }
        public enum GroundTypes { Ground, Flying, HighFlying }
        public enum GoToModes { Normal, Charge, None }
        /// <summary>
        /// Per-character tuning held by value in the config field. Members are changed in place
        /// through that field, and the constructor sets the defaults.
        /// </summary>
        public struct CharacterConfig
        {
            public bool PlayerCanMultiTargetCombo;
            public bool AlwaysReachedTarget;
            public bool CanChangeNodes;
            public bool CanBeMeleedAtBack;

            public int MaxStamina;
            public int HitFreezeFrames;
            public int MeleeDelayAtBase;
            public int MeleeDelayAtTarget;
            public int MeleeCooldown;
            public float MoveSpeedMultiplier;
            public float DeathSoundFrequency;
            public float KnockBackMultiplier;
            public int DeathSoundFrameOffset;

            public DeathTypes DeathType;
            public HitSound HitSound;
            public Weights Weight;
            public GroundTypes GroundType;

            public Vector2 ParryEffectPosition;
            public Vector2 ParryEffectPosition2;
            public Vector2 PlayerNodeOffset;
            public Vector2 HeldItemOffset;

            public float? FixedStaminaRecoveryTime;

            public float StaminaMultiplier;

            /// <summary>
            /// Stamina gained per frame. Example: a 2-second recharge time at multiplier 1 gives
            /// 1/120 a frame, so an opponent fills one unit in 120 frames and the doubled player
            /// rate takes 60.
            /// </summary>
            public float StaminaRecovery => (1f / 60f) / ((FixedStaminaRecoveryTime ?? CombatStatsManager.GetCharacterStaminaRechargeTime(Character)) * StaminaMultiplier);

            public Character Character;

            public CharacterConfig(Character character, int maxHPNotUsed)
            {
                Character = character;

                StaminaMultiplier = 1f;
                FixedStaminaRecoveryTime = null;

                MaxStamina = 1;
                HitFreezeFrames = 25;
                MeleeDelayAtBase = ParryNoCounterFrames;
                MeleeDelayAtTarget = 8;
                MeleeCooldown = 5;
                DeathSoundFrequency = 0;
                DeathSoundFrameOffset = 90;
                DeathType = DeathTypes.None;

                ParryEffectPosition = new Vector2(24, -37);
                ParryEffectPosition2 = new Vector2(32, -80);

                HeldItemOffset = Vector2.Zero;
                HitSound = HitSound.Squelch;
                Weight = Weights.Medium;
                GroundType = GroundTypes.Ground;

                MoveSpeedMultiplier = 1;
                KnockBackMultiplier = 1;
                AlwaysReachedTarget = false;
                PlayerCanMultiTargetCombo = false;
                CanChangeNodes = true;
                CanBeMeleedAtBack = false;
                PlayerNodeOffset = Vector2.Zero;
            }
        }
    }
}
