/*
 * Runs the player's side of a combat encounter: a per-frame state machine for input, melee combos,
 * bow shots, blocking, reviving, campfires and walking between rooms, plus drawing of the head
 * layer, afterimage trail and backpack. Update lays the trail first, then lets UpdateLeave take
 * the whole frame while a leave or entry walk is active. It then handles victory and cutscenes,
 * and finally dispatches on State to the idle, ranged, melee, block, campfire and revive handlers.
 * Counters such as boundlessActivatedFrames, effigyCharge, hammerfallCharge, meleeAttacks and
 * meleeComboTimer tie skill effects to events reported by the base class and by callers
 * (DepletedSomeStamina, JustParried, TakenDamage). DrawChild copies the body sprite's animation,
 * frame and effects onto the separate head sprite on every draw, so the two layers stay matched.
 */
namespace TopDownEditor.Combat {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using MonoProtoFramework;
    using MonoProtoFramework.NewSprites;
    using MonoProtoFramework.NewUI;
    using TopDownEditor.Combat.Items;
    using Arrow = TopDownEditor.Combat.Items.Arrow;
    using TopDownEditor.Combat.UI;
    using TopDownEditor.NewUI;
    /// <summary>
    /// Player-side Character; the base class supplies State, SubState, StateCounter, stamina and
    /// node movement, and the overrides here plug into them.
    /// </summary>
    internal class Player : Character {
        /// <summary>
        /// Stamina that must be spent to earn one Boundless activation; it is also the divisor in
        /// BoundlessChargeNormalized and sets the 50-frame bow sway fade in UpdateRangedCursor.
        /// </summary>
        private const int BOUNDLESS_CHARGE_MAX = 50;
        /// <summary>
        /// Length of one Boundless activation, counted down by one per Update.
        /// </summary>
        private const int BOUNDLESS_INITIAL_FRAMES = 600;
        /// <summary>
        /// Parries needed, with the Hammerfall skill, before Combat.Jogon is activated.
        /// </summary>
        private const int HAMMERFALL_CHARGE_MAX = 10;
        /// <summary>
        /// Sprite group for the head layer, built in the constructor from the gendered group and
        /// the saved head index.
        /// </summary>
        private string headGroup;
        /// <summary>
        /// Split-arrow charge from 0 to 1, raised by UpdateRangedCursor; at 1 the next shot also
        /// fires an arrow at every other opponent node.
        /// </summary>
        public float bowCharge;
        /// <summary>
        /// Group shared by both genders for the backpack animation.
        /// </summary>
        private static string SpriteGroupBag {
            get {
                return "Combat/Characters/Player";
            }
        }
        /// <summary>
        /// Palette index per sword; default(ItemLookup) maps to 1 and is the fallback key
        /// WeaponPaletteSwap uses for any weapon not listed.
        /// </summary>
        private Dictionary<ItemLookup, int>
            WeaponPaletteSwaps = new Dictionary<ItemLookup, int>() {
                {default(ItemLookup), 1 },
                {ItemLookup.Copper_Sword, 1 },
                {ItemLookup.Luminium_Sword, 2 },
                {ItemLookup.Shadderwryth_Sword, 3 },
                {ItemLookup.Tin_Sword, 4 },
                {ItemLookup.Zinc_Sword, 5 },
                {ItemLookup.Legendary_Sword_1, 6 },
                {ItemLookup.Legendary_Sword_2, 7 },
                {ItemLookup.Legendary_Sword_3, 8 },
                {ItemLookup.Legendary_Sword_4, 9 },
                {ItemLookup.Legendary_Sword_5, 10 },
                {ItemLookup.Vorpal_Sword, 11 }};
        /// <summary>
        /// True only when the equipped weapon's UniqueID is 1178; melee swings at obstacle nodes
        /// then spawn a PlayerTornado item instead of dealing sword damage.
        /// </summary>
        public bool CanTornado {
            get {
                return Combat.UI.WeaponToggle.EquippedWeapon.UniqueID == 1178;
            }
        }
        /// <summary>
        /// Ward and Charm are checked in DrawChild; UniqueID 23 in either slot adds light around
        /// the player.
        /// </summary>
        public PickupableObject Ward {
            get;
            set;
        }
        public PickupableObject Charm {
            get;
            set;
        }
        /// <summary>
        /// Eaten by SetCampfire when set; null means the campfire gives no heal.
        /// </summary>
        public PickupableObject PackLunch {
            get;
            set;
        }
        public bool HasBow {
            get;
            set;
        }
        /// <summary>
        /// Reads through to the weapon toggle, so it changes as soon as the UI swaps weapons;
        /// nothing is stored here.
        /// </summary>
        public PickupableObject Weapon {
            get {
                return Combat.UI.WeaponToggle.EquippedWeapon;
            }
        }
        /// <summary>
        /// Looks up the equipped weapon's id and falls back to the default key; e.g. Tin_Sword
        /// gives 4, and an unlisted id gives 1.
        /// </summary>
        public int WeaponPaletteSwap {
            get {
                return WeaponPaletteSwaps[WeaponPaletteSwaps.ContainsKey((ItemLookup)Weapon.UniqueID) ? (ItemLookup)Weapon.UniqueID : default(ItemLookup)];
            }
        }
        /// <summary>
        /// Combat-time bag contents, filled by SetItems and shrunk by ThrowItem, kept apart from
        /// the overworld inventory.
        /// </summary>
        public List<PickupableObject> Items {
            get;
            private set;
        }
        public void ResetEffigyCharge() {
            effigyCharge = 0;
        }
        /// <summary>
        /// Fraction of the effigy meter filled; e.g. 250 charge against the base max of 500 gives
        /// 0.5.
        /// </summary>
        public float EffigyChargeNormalized {
            get {
                return effigyCharge / (float)GetMaxEffigyCharge();
            }
        }
        /// <summary>
        /// Total stamina used over the next activation threshold; e.g. with boundlessStaminaCount
        /// at 50 and 75 used it gives 75/100 = 0.75, so after the first activation it does not
        /// restart from 0. boundlessStaminaCount is a float, so this is not integer division.
        /// </summary>
        public float BoundlessChargeNormalized {
            get {
                return StaminaUsed / (boundlessStaminaCount + BOUNDLESS_CHARGE_MAX);
            }
        }
        /// <summary>
        /// Parry progress toward Hammerfall; e.g. 4 parries gives 0.4.
        /// </summary>
        public float HammerfallChargeNormalized {
            get {
                return hammerfallCharge / (float)HAMMERFALL_CHARGE_MAX;
            }
        }
        /// <summary>
        /// Base 500 plus whatever CombatBuffManager adds for this player; the melee charge gain and
        /// the effigy input check both compare against this.
        /// </summary>
        public int GetMaxEffigyCharge() {
            int chargeMax = 500;
            return chargeMax + CombatBuffManager.CheckModifyEffigyChargeMax(this);
        }
        /// <summary>
        /// Blend from 0 to 1 for the revive rise: 0 leaves the sprite 80 pixels down, 1 settles it
        /// on a small sine bob.
        /// </summary>
        private float secondWindOffset;
        /// <summary>
        /// Set once Moonrise fires; nothing in this class clears it, so Moonrise triggers at most
        /// once per Player instance.
        /// </summary>
        private bool usedMoonrise;
        /// <summary>
        /// Body afterimages drawn while Boundless, oldest at index 0; the Cache lists hold retired
        /// entries for reuse so sprites are not reallocated every frame.
        /// </summary>
        private List<SpriteIDraw> trailSprites;
        private List<SpriteIDraw> trailSpritesCache;
        /// <summary>
        /// The same trail for the head layer, kept in step with trailSprites.
        /// </summary>
        private List<SpriteIDraw> trailHeadSprites;
        private List<SpriteIDraw> trailHeadSpritesCache;
        /// <summary>
        /// Point the trail has been laid up to; UpdateTrailSprites walks it toward Position in
        /// 2-pixel steps.
        /// </summary>
        private Vector2 trailLastPosition;
        private NewSprite syphonEffect;
        private NewSprite reclaimArrowIcon;
        /// <summary>
        /// Frames left to show the reclaimed-arrow icon; ReclaimArrow sets it to 60.
        /// </summary>
        private int reclaimArrow;
        /// <summary>
        /// Time for the icon's ease, rising 0.05 per frame and clamped to 1 when used, so the ease
        /// takes 20 frames.
        /// </summary>
        private float reclaimArrowAnimate;
        /// <summary>
        /// Revive effect handle, started once per revive and stopped once health is back to a
        /// quarter.
        /// </summary>
        private Effect revive;
        public bool UsedSecondWind;
        /// <summary>
        /// Goddess Power meter, filled by melee damage and capped at GetMaxEffigyCharge.
        /// </summary>
        private int effigyCharge;
        private int hammerfallCharge;
        /// <summary>
        /// Base of the stamina-used threshold for Boundless; it grows by 50 with each activation.
        /// </summary>
        private float boundlessStaminaCount;
        /// <summary>
        /// Remaining Boundless frames; any value above zero means Boundless is on.
        /// </summary>
        private int boundlessActivatedFrames;
        /// <summary>
        /// Index of the current swing in the combo (0, 1, or 2 and up); it picks the animation, the
        /// hit frame and the sounds.
        /// </summary>
        private int meleeAttacks;
        /// <summary>
        /// Frames counted after the swing animation has ended, reset on the hit frame; it bounds
        /// the window for chaining the next swing.
        /// </summary>
        private int meleeComboTimer;
        /// <summary>
        /// Element chosen for the arrow on the first frame of each draw.
        /// </summary>
        private Arrow.ArrowType arrowType;
        /// <summary>
        /// Aim point before sway, taken from the mouse or the right stick.
        /// </summary>
        private Vector2 rangedTarget;
        protected Cursor bowCursor;
        private NewSprite head;
        /// <summary>
        /// Progress from 0 to 1 of the backpack's drop while entering, or of its arc back to the
        /// player while leaving; it drives both position and animation frame.
        /// </summary>
        private float backpackLerp;
        public bool Boundless {
            get {
                return boundlessActivatedFrames > 0;
            }
        }
        public LeaveDirections LeaveDirection {
            get;
            private set;
        }
        public int Arrows {
            get;
            set;
        }
        public int MaxArrows {
            get;
            internal set;
        }
        public bool Victory {
            get;
            private set;
        }
        public bool BypassLoot {
            get;
            private set;
        }
        public NewSprite backpack {
            get;
            private set;
        }
        public Player(Combat combat)
            : base(Categories.Character, CombatEntityType.Player, combat, CharacterNode.Locations.PlayerMiddle, 39, "shadow_player_0") {
            Player = true;
            // Gendered sprite group; Sprite_Hit and headGroup below derive from it, so it must be
            // set first.
            SpriteGroup = GameStatePlayGame.player.PlayerGender == Gender.Male ? "Combat/Characters/Player/Male" : "Combat/Characters/Player/Female";
            // This origin is copied to the hit and head sprites, so all three layers line up.
            Sprite = new NewSprite(2f).SetOrigin(new Vector2(80f, 133f));
            Sprite_Hit = new NewSprite(SpriteGroup, "player_hit_0", 2f).SetOrigin(Sprite.Origin);
            this.head = new NewSprite(2f).SetOrigin(Sprite.Origin);
            // Head sprites sit in a subgroup numbered from the saved head index plus one, e.g.
            // index 0 uses Head1.
            this.headGroup = string.Format("{0}/Head{1}", SpriteGroup, GameStatePlayGame.saveData.PlayerData.Head + 1);
            config.MeleeCooldown = 5;
            // Three orbs plus each extra orb from the save; Stamina is filled to this just below,
            // so the order of these two lines matters.
            config.MaxStamina = 3 + GameStatePlayGame.saveData.PlayerData.ExtraStaminaOrbCount;
            config.HeldItemOffset = new Vector2(-32, -64);
            config.MoveSpeedMultiplier = 3;
            Stamina = config.MaxStamina;
            MaxArrows = 6;
            Arrows = MaxArrows;
            this.backpack = new NewSprite(SpriteGroupBag, "bag_bounce_0", 2);
            this.backpack.SetOrigin(NewSprite.Origins.BottomCenter);
            this.HealthBar = new HealthBar(this, false);
            this.bowCursor = new Cursor();
            Items = new List<PickupableObject>();
            trailSprites = new List<SpriteIDraw>();
            trailSpritesCache = new List<SpriteIDraw>();
            trailHeadSprites = new List<SpriteIDraw>();
            trailHeadSpritesCache = new List<SpriteIDraw>();
            reclaimArrowIcon = new NewSprite("Combat/UI", "arrow_icon", 2).SetOrigin(NewSprite.Origins.MiddleCenter);
            syphonEffect = new NewSprite("Combat/Effects", "effect_syphon_0", 2);
            syphonEffect.SetOrigin(NewSprite.Origins.MiddleCenter);
            IsEnemy = false;
        }
        /// <summary>
        /// Bow use follows whether the overworld inventory holds a Bow; call this again after the
        /// inventory changes.
        /// </summary>
        public void SetBow() {
            HasBow = GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Bow);
        }
        /// <summary>
        /// Copies the sequence, so later changes to the source collection do not reach Items.
        /// </summary>
        public void SetItems(IEnumerable<PickupableObject> objects) {
            Items.Clear();
            foreach (PickupableObject item in objects)
                Items.Add(item);
        }
        /// <summary>
        /// Maps generic animation slots to player animation names; several slots share one, e.g.
        /// PreMelee, HoldItem and Parry all use the attack prep.
        /// </summary>
        protected override string GetAnimation(Character.Animations name) {
            switch (name) {
                case Animations.PreMelee:
                    return "player_attack_prep";
                case Animations.Melee:
                    // Weapon UniqueID 1000 switches all three swing animations to _vorpal
                    // variants; DrawChild maps them back to plain names for the head.
                    if (Combat.UI.WeaponToggle.EquippedWeapon.UniqueID != 1000) {
                        // meleeAttacks 0 and 1 get the first two swings; 2 and above all use the
                        // third.
                        switch (meleeAttacks) {
                            case 0:
                                return "player_attack1";
                            case 1:
                                return "player_attack2";
                            default:
                                return "player_attack3";
                        }
                    } else {
                        switch (meleeAttacks) {
                            case 0:
                                return "player_attack1_vorpal";
                            case 1:
                                return "player_attack2_vorpal";
                            default:
                                return "player_attack3_vorpal";
                        }
                    }
                case Animations.Block:
                    return "player_block";
                case Animations.HoldItem:
                    return "player_attack_prep";
                case Animations.ThrowItem:
                    return "player_attack1";
                case Animations.Parry:
                    return "player_attack_prep";
                case Animations.Hit:
                    return "player_hit";
                case Animations.HitBlocked:
                    return "player_block";
                case Animations.Victory:
                    return "player_victory";
                case Animations.Run:
                    return "player_run_side";
                case Animations.RunVertical:
                    return "player_run_up";
                case Animations.Dead:
                    return "player_hit";
                default:
                    return "player_idle";
            }
        }
        protected override void DefeatedOpponent(Character opponent) {
        }
        /// <summary>
        /// Called by the base class after stamina is spent. With the Boundless skill, once total
        /// stamina used reaches the threshold, the threshold rises by 50 and 600 frames are
        /// granted; e.g. activations at 50, 100, 150 used. Only one step is taken per call, even if
        /// usage jumped further.
        /// </summary>
        protected override void DepletedSomeStamina() {
            if (StaminaUsed >= boundlessStaminaCount + BOUNDLESS_CHARGE_MAX && GameStatePlayGame.player.HasSkill(SkillID.Boundless)) {
                boundlessStaminaCount += BOUNDLESS_CHARGE_MAX;
                boundlessActivatedFrames = BOUNDLESS_INITIAL_FRAMES;
            }
        }
        /// <summary>
        /// Starts a full Boundless period without moving the threshold.
        /// </summary>
        public void ForceBoundless() {
            boundlessActivatedFrames = BOUNDLESS_INITIAL_FRAMES;
        }
        protected override void CustomSpriteOutline() {
        }
        /// <summary>
        /// While Boundless is on, the base class is told not to spend stamina.
        /// </summary>
        protected override bool CanDepleteStamina() {
            return boundlessActivatedFrames <= 0;
        }
        public override void DoMove() {
        }
        /// <summary>
        /// Eats the pack lunch if one is set: one copy leaves the inventory and a slow heal of
        /// Health × stars / 5 is queued, e.g. 100 health and 3 stars heals 60. The Campfire state
        /// is entered either way.
        /// </summary>
        public void SetCampfire() {
            if (PackLunch != null) {
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(PackLunch.UniqueID, PackLunch.StarRating);
                GameStatePlayGame.player.ReactToUse(PackLunch, true);
                SlowHeal((int)(Stats.Health * PackLunch.StarRating / 5f));
            }
            SetState(States.Campfire, SubStates.None);
        }
        /// <summary>
        /// Slime is cleared on every call; the rest runs only on the first call and not while dead.
        /// UpdateLeave later calls WinBattle when the animation ends.
        /// </summary>
        public void SetVictory(bool bypassLoot = false) {
            ClearCroakerSlime(false);
            if (!Victory && !Dead) {
                Combat.UI.CloseTitle();
                BypassLoot = bypassLoot;
                Victory = true;
                SetState(States.Idle, SubStates.None);
            }
        }
        /// <summary>
        /// Adds one arrow even at the cap; Update trims Arrows to MaxArrows on each normal frame.
        /// The icon shows for 60 frames.
        /// </summary>
        public void ReclaimArrow() {
            Arrows++;
            reclaimArrow = 60;
            reclaimArrowAnimate = 0;
            SoundManager.Play("PickUp");
        }
        /// <summary>
        /// Starts the exit run; UpdateLeave then moves the player each frame until the fade
        /// completes.
        /// </summary>
        public void Leave(LeaveDirections direction) {
            LeaveDirection = direction;
            GoToMode = GoToModes.None;
            Combat.UI.CloseTitle();
        }
        /// <summary>
        /// Called when a fade-out finishes. It loads the next room in the direction last left and
        /// places the player for the walk in: x 0 at the middle lane's height in Normal mode,
        /// otherwise the overworld location. It then refills stamina and ends the fade; the new
        /// LeaveDirection makes UpdateLeave walk the player in.
        /// </summary>
        public void Enter(Combat.Modes mode) {
            Victory = false;
            Combat.LoadNextRoom(LeaveDirection, true);
            if (mode == Combat.Modes.Normal) {
                Position = new Vector2(Combat.CurrentRoom.RoomType == CombatRoomType.RescueRoom ? 0 : 0, Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false).Y);
                LeaveDirection = LeaveDirections.Enter;
            } else {
                Position = GameStatePlayGame.player.MovementComp.Location.Location.ToVector2();
                LeaveDirection = LeaveDirections.FromWorldPosition;
            }
            Node = Combat.GetNode(CharacterNode.Locations.PlayerMiddle);
            GoToMode = Character.GoToModes.None;
            Stamina = config.MaxStamina;
            Renderer.Instance.FinishTransition();
        }
        /// <summary>
        /// Removes the held item from the bag list, and from the inventory only outside the
        /// tutorial, then throws it at target; HeldItem must already be set.
        /// </summary>
        public void ThrowItem(CharacterNode target) {
            Items.Remove(HeldItem.PickupableObject);
            if (Combat.Tutorial == null)
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(HeldItem.PickupableObject.UniqueID, HeldItem.PickupableObject.StarRating);
            SetState(Character.States.Item, Character.SubStates.Action);
            TargetNode = target;
            HeldItem.SetNode(TargetNode, false);
            HeldItem.BaseThrow(null);
        }
        protected override void UpdateEvenWhenDisabled() {
        }
        protected override void Update() {
            // The trail updates every frame, even while leaving or in victory, so afterimages keep
            // fading out.
            UpdateTrailSprites();
            if (reclaimArrow > 0) {
                reclaimArrow--;
                reclaimArrowAnimate += 0.05f;
            }
            // While a leave direction is active, UpdateLeave owns movement and the rest of the
            // frame is skipped.
            if (UpdateLeave())
                return;
            if (Victory) {
                UpdateVictory();
                return;
            }
            if (!Dead && State != Character.States.Revive)
                Combat.PlayMusic();
            // In cutscenes the player is forced back to idle, except that a running melee swing
            // finishes its animation and a campfire is left alone; Boundless and the state switch
            // do not run.
            if (Combat.CutsceneMode) {
                if (State != Character.States.Melee || Sprite.AnimationEnded())
                    if (State != Character.States.Campfire) {
                        SetState(Character.States.Idle, Character.SubStates.None);
                        UpdateIdle();
                    }
                return;
            } else
                UpdateBoundless();
            // Trims arrows reclaimed past the cap.
            Arrows = Math.Min(Arrows, MaxArrows);
            switch (State) {
                case Character.States.Dead:
                    // A revive starts only once the health bar has visibly drained and a free
                    // resurrection is available; HP is set to 1 so the revive branch heals from
                    // there.
                    if (HealthBar.VisuallyDepleted && CombatBuffManager.HasFreeResurrection()) {
                        SetState(Character.States.Revive, Character.SubStates.None);
                        HP = 1;
                    }
                    break;
                case Character.States.Revive:
                    // The revive ends once HP reaches a quarter of max health.
                    bool again = HP >= Stats.Health * 0.25f;
                    if (!again) {
                        if (revive == null)
                            revive = Effect.StartEffect("effect_revive", Node.BasePosition + new Vector2(0, -112), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.OPPONENTS, true, true);
                        // Rises over 100 frames at 0.01 each; only then is 1 HP healed on every
                        // 8th frame. E.g. with 100 max health, healing from 1 to 25 takes 24 × 8 =
                        // 192 frames.
                        if (secondWindOffset < 1.0f)
                            secondWindOffset += 0.01f;
                        else if (BaseGame.UpdateFrames % 8 == 0)
                            Heal(1);
                        Sprite.SetAnimation(SpriteGroup, "player_second_wind");
                    } else if (secondWindOffset > 0) {
                        secondWindOffset -= 0.015f;
                        revive?.Stop();
                        revive = null;
                    } else
                        SetState(Character.States.Idle, Character.SubStates.None);
                    // SmoothStep blends from 80 pixels down at offset 0 to a sine bob of ±3 pixels
                    // at offset 1; leaving the state zeroes the offset.
                    if (State == States.Revive)
                        spriteOffset = new Vector2(0, MathHelper.SmoothStep(80, (float)Math.Sin(BaseGame.UpdateFrames / 10.0f) * 3, secondWindOffset));
                    else {
                        spriteOffset = Vector2.Zero;
                        SetAnimation(Character.Animations.Idle, false, false);
                    }
                    break;
                case States.Idle:
                    UpdateIdle();
                    UpdateShift();
                    break;
                case Character.States.Ranged:
                    UpdateRanged();
                    break;
                case Character.States.Parry:
                    // Parry waits for a node selection, then strikes at the player's own node; the
                    // third Melee argument reports whether the visiting character is in the
                    // Parried state.
                    if (Combat.SelectedNode != null) {
                        TargetNode = Node;
                        Melee(null, false, TargetNode.GetVisitingCharactertAtNode(true)?.State == States.Parried, false, false);
                    }
                    break;
                case Character.States.Block:
                    SetAnimation(Character.Animations.Block, false, false);
                    // A block lasts at least 15 frames, then drops to idle once the button is
                    // released.
                    if (StateCounter > 15 && !Input.Held(Input.CombatActions.Block))
                        SetState(Character.States.Idle, Character.SubStates.None);
                    break;
                case Character.States.Campfire:
                    // The eating animation plays for the first 240 frames, then the resting loop.
                    Sprite.SetAnimation(SpriteGroup, StateCounter < 240 ? "player_campfire_eat" : "player_campfire", true);
                    // After 120 frames, and once the slow heal is used up, the Continue hint is
                    // added; moving SubState to Action keeps it from being added again.
                    if (StateCounter > 120 && SubState == SubStates.None && SlowHealAmount == 0) {
                        SetSubState(SubStates.Action, false);
                        UIRoot contUIRoot = UIManagerBase.Instance.AddNewRoot(false, true);
                        contUIRoot.IsPausingTime = false;
                        contUIRoot.BlurGameWorld = Blurer.Modes.None;
                        UI_ControlHint contButton = new UI_ControlHint(contUIRoot, UIRoot.Corners.BottomRight, "UI_Combat_Continue", UIManagerBase.Actions.Cancel);
                        // Continuing walks the player out upward and closes the hint's UI root.
                        contButton.Activated += () => {
                            Leave(LeaveDirections.Up);
                            SetState(Character.States.Idle, Character.SubStates.None);
                            UIManagerBase.Instance.RequestCloseRoot();
                        };
                    }
                    break;
                case Character.States.Item:
                    switch (SubState) {
                        case Character.SubStates.Action:
                            SetAnimation(Character.Animations.ThrowItem, false, false);
                            if (Sprite.AnimationEnded())
                                SetState(Character.States.Idle, Character.SubStates.None);
                            break;
                    }
                    break;
                case Character.States.Melee:
                    switch (SubState) {
                        case Character.SubStates.GoToTarget:
                            // Dash effect on the first frame of the approach.
                            if (StateCounter == 1)
                                Effect.StartEffect("player_forward", Position, NewSprite.Origins.BottomCenter);
                            break;
                        case Character.SubStates.Action:
                            // The third swing uses the heavier swing sound.
                            if (StateCounter == 0) {
                                if (meleeAttacks == 2)
                                    SoundManager.PlaySound("Combat_Sword_Swing2");
                                else
                                    SoundManager.PlaySound("Combat_Sword_Swing");
                            }
                            // Frame of the Action substate on which each swing lands: swing 0 on
                            // frame 0, swing 1 on frame 2, later swings on frame 14. The hit block
                            // runs once per swing.
                            const int swingFrame0 = 0;
                            const int swingFrame1 = 2;
                            const int swingFrame2 = 14;
                            if ((meleeAttacks == 0 && StateCounter == swingFrame0) || (meleeAttacks == 1 && StateCounter == swingFrame1) || (meleeAttacks >= 2 && StateCounter == swingFrame2)) {
                                // With CanTornado, a swing at an obstacle node spawns a tornado
                                // item and skips damage, sounds and combo bookkeeping.
                                if (CanTornado && TargetNode.IsObstacleLocation())
                                    TopDownEditor.Combat.Items.Item.Get(this, null, TargetNode, TopDownEditor.Combat.Items.Item.CombatItems.PlayerTornado);
                                else {
                                    bool playerLocation = TargetNode.IsPlayerLocation();
                                    // Damage depends on the weapon, the target node and the swing
                                    // number counted from 1.
                                    CombatAbilityResults ably = CombatStatsManager.GetPlayerSwordDamage(TargetNode, Combat.UI.WeaponToggle.EquippedWeapon, meleeAttacks + 1, playerLocation);
                                    CombatHitTypes hit = TargetNode.Hit(Move, ably, CombatWeaponTypes.Slash, this, null, HitKnockbacks.Normal, meleeAttacks == 1 ? 0 : 0, 1, false, true);
                                    // Restarts the combo window from the hit frame.
                                    meleeComboTimer = 0;
                                    if (hit != CombatHitTypes.Miss) {
                                        // Hitting a node on the player's own side raises the
                                        // combat-counter event.
                                        if (TargetNode.Location == CharacterNode.Locations.PlayerTop || TargetNode.Location == CharacterNode.Locations.PlayerMiddle || TargetNode.Location == CharacterNode.Locations.PlayerBottom)
                                            Combat.OnCombatCounter();
                                        // Goddess Power turns damage dealt into effigy charge,
                                        // clamped to the max; e.g. 480 charge plus 40 damage
                                        // against a 500 max gives 500.
                                        if (GameStatePlayGame.player.HasSkill(SkillID.Goddess_Power) && ably.Damage != null)
                                            effigyCharge = Math.Min(GetMaxEffigyCharge(), effigyCharge + ably.Damage ?? 0);
                                        if (meleeAttacks == 2)
                                            SoundManager.PlaySound("Combat_Sword_Hit2");
                                        else
                                            SoundManager.PlaySound("Combat_Sword_Hit", 1, meleeAttacks * 0.5f);
                                        // Shake is 4 for a full Hit and 2 for other non-miss
                                        // results, doubled on a critical; e.g. a critical Hit
                                        // shakes 8.
                                        BaseGame.camera.Shake((hit == CombatHitTypes.Hit ? 4 : 2) * (ably.WasCriticalHit ? 2 : 1));
                                        Effect.StartEffect("slash_small", Position + new Vector2(80, -48), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.OPPONENTS);
                                        // Syphon: a critical hit takes all of the opponent's
                                        // stamina and gives the player twice that, e.g. 1.5 taken
                                        // gives 3; nothing happens if the node is empty or the
                                        // opponent has none.
                                        if (ably.WasCriticalHit && GameStatePlayGame.player.HasSkill(SkillID.Syphon)) {
                                            Character IOpponent = TargetNode.GetCharacterAtNode(true);
                                            float opponentStamina = IOpponent == null ? 0 : IOpponent.Stamina;
                                            if (opponentStamina > 0) {
                                                IOpponent.Stamina = 0;
                                                Stamina += opponentStamina * 2;
                                                SoundManager.Play("Combat_Syphon");
                                                syphonEffect.SetAnimation("Combat/Effects", "effect_syphon", false, true, 8);
                                            }
                                        }
                                    } else if (meleeAttacks == 2)
                                        SoundManager.PlaySound("Combat_Axe_Miss", 0.5f);
                                    // A landed swing at index 2 or above counts as a completed
                                    // combo.
                                    if (hit != CombatHitTypes.Miss && meleeAttacks >= 2)
                                        Combat.OnCombatCombo();
                                }
                            }
                            // After the hit frame the sprite carries a white outline while the
                            // combo window is fresh and loses it once the timer passes 2.
                            if ((meleeAttacks == 0 && StateCounter > swingFrame0) || (meleeAttacks == 1 && StateCounter > swingFrame1) || (meleeAttacks >= 2 && StateCounter > swingFrame2)) {
                                if (meleeComboTimer == 0)
                                    Sprite.SetOutline(Color.White, 1, true);
                                else if (meleeComboTimer > 2)
                                    Sprite.ClearOutline();
                                // The window timer runs only after the swing animation has ended.
                                if (Sprite.AnimationEnded())
                                    meleeComboTimer++;
                                // Tri_Combo allows two chained swings after the first, otherwise
                                // one.
                                int maxAttacks = GameStatePlayGame.player.HasSkill(SkillID.Tri_Combo) ? 2 : 1;
                                // A chained swing needs room in the combo, a timer under 10, an
                                // occupant still on the target node, no cutscene, and a selected
                                // opponent node. Without a chain, the swing moves to Post once its
                                // animation has ended and the timer exceeds 5; the integer
                                // expression evaluates as 50/600 = 0 plus 10/2 = 5.
                                if (meleeAttacks < maxAttacks && meleeComboTimer < 10 && TargetNode.GetCharacterAtNode(true) != null && !Combat.CutsceneMode) {
                                    if (Combat.SelectedOpponentNode() != null) {
                                        // Opponents that allow multi-target combos let the player
                                        // retarget while staying in Melee, and the index only
                                        // advances from 0 to 1, so further chained swings repeat
                                        // swing 1. Others go back through Idle, and the index
                                        // advances each time.
                                        bool canMultiTarget = TargetNode.GetCharacterAtNode(true)?.Config.PlayerCanMultiTargetCombo ?? false;
                                        if (!canMultiTarget || meleeAttacks < 1)
                                            meleeAttacks++;
                                        if (canMultiTarget) {
                                            TargetNode = Combat.SelectedOpponentNode();
                                            Melee(null, true, false, meleeAttacks > 0, false);
                                        } else {
                                            SetState(Character.States.Idle, Character.SubStates.None);
                                            Melee(null, true, false, meleeAttacks > 0, false);
                                        }
                                    }
                                } else if (Sprite.AnimationEnded() && meleeComboTimer > BOUNDLESS_CHARGE_MAX / BOUNDLESS_INITIAL_FRAMES + HAMMERFALL_CHARGE_MAX / 2)
                                    SetSubState(SubStates.Post, false);
                            }
                            break;
                    }
                    // Base melee handling runs for every melee substate after the player-specific
                    // logic.
                    UpdateMelee(false);
                    break;
            }
            // The syphon effect follows the player every frame so it stays placed while playing.
            syphonEffect.Update(Position, null);
        }
        /// <summary>
        /// Any damage taken resets Hammerfall progress.
        /// </summary>
        public void TakenDamage() {
            hammerfallCharge = 0;
        }
        /// <summary>
        /// Each parry with Hammerfall adds one charge; the 10th resets it and activates
        /// Combat.Jogon.
        /// </summary>
        public void JustParried(Character character) {
            if (GameStatePlayGame.player.HasSkill(SkillID.Hammerfall)) {
                hammerfallCharge++;
                if (hammerfallCharge >= HAMMERFALL_CHARGE_MAX) {
                    hammerfallCharge = 0;
                    Combat.Jogon.Activate();
                }
            }
            // With weapon UniqueID 1177, the parried character is struck for 5 LightSlash damage.
            if (character != null && Combat.UI.WeaponToggle.EquippedWeapon.UniqueID == 1177)
                character.Hit(new CombatMoveData(), new CombatAbilityResults { Damage = 5 }, CombatWeaponTypes.LightSlash, this);
        }
        /// <summary>
        /// Waits for any rescue NPC to finish; the name check starts the victory animation and
        /// sound only on the frame it changes, not every frame.
        /// </summary>
        private void UpdateVictory() {
            if (Combat.RescueNPC == null || Combat.RescueNPC.Finished) {
                if (Sprite.Animation.Name != GetAnimation(Animations.Victory)) {
                    SoundManager.PlayTracked("Combat_Sword_ShowOff", Position);
                    SetAnimation(Character.Animations.Victory, false, false);
                }
            }
        }
        private void UpdateTrailSprites() {
            // Maximum afterimages per trail list.
            int trailLength = 180;
            // Outside Boundless, each trail shrinks by one entry per frame and the entry moves to
            // its cache.
            if (!Boundless) {
                if (trailSprites.Count > 0) {
                    SpriteIDraw sid = trailSprites[0];
                    trailSprites.RemoveAt(0);
                    trailSpritesCache.Add(sid);
                }
                if (trailHeadSprites.Count > 0) {
                    SpriteIDraw sid = trailHeadSprites[0];
                    trailHeadSprites.RemoveAt(0);
                    trailHeadSpritesCache.Add(sid);
                }
            } else {
                // Walks trailLastPosition toward Position in 2-pixel steps, laying one body and
                // one head afterimage per step with the frames current at that moment. At least
                // one step runs per frame; e.g. a 6-pixel move lays three pairs.
                do {
                    for (int i = 0; i < 2; i++) {
                        List<SpriteIDraw> sprites = i == 0 ? trailSprites : trailHeadSprites;
                        List<SpriteIDraw> spritesCache = i == 0 ? trailSpritesCache : trailHeadSpritesCache;
                        NewSprite ns = i == 0 ? Sprite : head;
                        SpriteIDraw sid;
                        // A full list recycles its oldest entry, which the add and remove below
                        // move to the end; otherwise the last cached entry is reused before a new
                        // sprite is allocated.
                        if (sprites.Count > trailLength) {
                            sid = sprites[0];
                            sid.sprite.SpriteFrame = ns.SpriteFrame;
                        } else if (spritesCache.Count > 0) {
                            sid = spritesCache[spritesCache.Count - 1];
                            sid.sprite.SpriteFrame = ns.SpriteFrame;
                            spritesCache.RemoveAt(spritesCache.Count - 1);
                        } else {
                            sid = new SpriteIDraw(ns.SpriteFrame, 2);
                            sid.sprite.SetScale(new Vector2(2, 2));
                            sid.sprite.SetOrigin(ns.Origin);
                        }
                        sid.sprite.Update(trailLastPosition, null);
                        sprites.Add(sid);
                        if (sprites.Count > trailLength)
                            sprites.RemoveAt(0);
                    }
                    // Steps 2 pixels along the angle toward the player.
                    trailLastPosition += VectorMath.Move(VectorMath.AngleBetween(trailLastPosition, Position), 2);
                } while (Vector2.Distance(trailLastPosition, Position) >= 2);
            }
            // Opacity of entry c is (c/180)^8, halved, so only the newest entries show; e.g. c =
            // 90 gives 0.5^8 ≈ 0.004, and c = 179 about 0.48. The hue cycles between two greens
            // along the trail and over time.
            for (int i = 0; i < 2; i++) {
                List<SpriteIDraw> sprites = i == 0 ? trailSprites : trailHeadSprites;
                for (int c = 0; c < sprites.Count; c++) {
                    float lerp = (float)c / trailLength;
                    lerp *= lerp * lerp * lerp;
                    lerp *= lerp;
                    Color col = Color.Lerp(new Color(0, 255, 220), new Color(0, 255, 74), 0.5f + (float)Math.Sin(c * 0.025f + BaseGame.UpdateFrames * 0.5f) * 0.5f);
                    sprites[c].sprite.SetOutline(Color.Lerp(Color.Transparent, col, lerp / 2), 1, true);
                    sprites[c].sprite.Color = Color.Lerp(Color.Transparent, col, lerp / 2);
                }
            }
        }
        /// <summary>
        /// Counts Boundless down and holds stamina at max while it lasts.
        /// </summary>
        private void UpdateBoundless() {
            if (boundlessActivatedFrames <= 0)
                return;
            boundlessActivatedFrames--;
            Stamina = config.MaxStamina;
        }
        private bool UpdateLeave() {
            // Victory hands over to WinBattle once, after the current animation ends.
            if (Victory && !Combat.BattleWon && Sprite.AnimationEnded())
                Combat.WinBattle(false);
            if (LeaveDirection != LeaveDirections.None) {
                GoToMode = GoToModes.None;
                SetAnimation(Character.Animations.Run, true, false);
                // Footsteps fall on run frames 3 and 7; Toughwood from level 3 uses the interior
                // sound.
                if (Sprite.AnimationHitFrame(3) || Sprite.AnimationHitFrame(7)) {
                    if (Combat.DungeonType == CombatDungeonType.Toughwood && Combat.CurrentLevel >= 3)
                        SoundManager.Play("Footstep_Run_Interior");
                    else
                        SoundManager.Play("Footstep_Run_Grass");
                }
            }
            // Backpack handling is skipped entirely when the combat bans the bag drop.
            if (!Combat.BanBagDrop) {
                // While entering or idle (or in the melee tutorial) and past 170 pixels left of
                // the middle lane, the bag drops: lerp rises 0.015 per frame, about 67 frames,
                // with the drop sound only at the start.
                if ((LeaveDirection == LeaveDirections.Enter || LeaveDirection == LeaveDirections.None || Combat.Mode == Combat.Modes.MeleeTutorial) && Position.X > Combat.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition.X - 170) {
                    if (backpackLerp <= 0)
                        SoundManager.PlaySound("Combat_Bag_Drop", 0.5f);
                    if (backpackLerp < 1)
                        backpackLerp = Math.Min(backpackLerp + 0.015f, 1);
                } else if (LeaveDirection != LeaveDirections.None) {
                    // While leaving, the bag flies back at 0.04 per frame (25 frames), with the
                    // jump sound at the start and the collect sound on arrival.
                    if (backpackLerp >= 1)
                        SoundManager.PlaySound("Combat_Bag_Jump", 0.5f);
                    if (backpackLerp > 0) {
                        backpackLerp = Math.Max(backpackLerp - 0.04f, 0);
                        if (backpackLerp <= 0)
                            SoundManager.PlaySound("Combat_Bag_Collect", 0.5f);
                    }
                }
                Point drawPointB;
                backpack.SetScale(new Vector2(2, 2));
                backpack.SetAnimation(SpriteGroupBag, "bag_bounce");
                // Entering or idle, the bag sits at a fixed spot offset from the combat origin,
                // and its bounce frame follows the lerp.
                if (LeaveDirection == LeaveDirections.Enter || LeaveDirection == LeaveDirections.None) {
                    backpack.Update(Combat.CombatLocationV + new Vector2(256, 440), null);
                    backpack.Animation.SetFrameLerp(backpackLerp, backpack, false);
                } else {
                    // Leaving, the bag travels between the player and (256, 440) on an arc that
                    // peaks 96 pixels up at lerp 0.5; the frame lerp maps 0.5 to 1 onto 0 to 1.
                    drawPointB = Vector2.Lerp(Position, new Vector2(256, 440), backpackLerp).ToPoint();
                    drawPointB.Y -= (int)(Math.Sin(backpackLerp * Math.PI) * 96);
                    backpack.Update(drawPointB.ToVector2(), null);
                    backpack.Animation.SetFrameLerp((backpackLerp - 0.5f) * 2, backpack, false);
                }
            }
            switch (LeaveDirection) {
                case LeaveDirections.Right:
                    // Right: moves 6 pixels a frame; past x 640 it also steers 4 pixels a frame
                    // toward the middle lane's height when more than 8 off, and starts a fade. The
                    // finished fade enters the next room.
                    float aY = Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false).Y;
                    Position += new Vector2(6, Position.X > 640 ? (Position.Y < aY - 8 ? 4 : Position.Y > aY + 8 ? -4 : 0) : 0);
                    if (!Renderer.Instance.Transitioning && Position.X > 640)
                        Renderer.Instance.Transition(Renderer.Transitions.SimpleFadeOut, Renderer.Easings.CubeOut);
                    if (Renderer.Instance.TransitionOutComplete)
                        Enter(Combat.Modes.Normal);
                    SetAnimation(Character.Animations.Run, true, false);
                    return true;
                case LeaveDirections.Up:
                    // Up: left of x 640 it moves diagonally at 6 × 0.7 = 4.2 on each axis,
                    // otherwise straight up at 6. It fades below y 288 and picks the side or
                    // vertical run by whether the whole-pixel X changed.
                    int startX = (int)Position.X;
                    Position += new Vector2(Position.X < 640 ? 6 : 0, -6) * (Position.X < 640 ? 0.7f : 1);
                    if (!Renderer.Instance.Transitioning && Position.Y < 288)
                        Renderer.Instance.Transition(Renderer.Transitions.SwipeFadeOut, Renderer.Easings.CubeOut);
                    if (Renderer.Instance.TransitionOutComplete)
                        Enter(Combat.Modes.Normal);
                    if (startX != (int)Position.X)
                        SetAnimation(Character.Animations.Run, true, false);
                    else
                        SetAnimation(Character.Animations.RunVertical, true, false);
                    return true;
                case LeaveDirections.Left:
                    // Left: 6 pixels a frame with lane steering; past x 64 it fades and, when
                    // done, ends the combat instead of loading a room. Body and head both flip to
                    // face left.
                    aY = Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false).Y;
                    Position += new Vector2(-6, Position.Y < aY - 8 ? 4 : Position.Y > aY + 8 ? -4 : 0);
                    if (!Renderer.Instance.Transitioning && Position.X < 64)
                        Renderer.Instance.Transition(Renderer.Transitions.SimpleFadeOut, Renderer.Easings.CubeOut);
                    if (Renderer.Instance.TransitionOutComplete) {
                        LeaveDirection = LeaveDirections.None;
                        Combat.End();
                        Renderer.Instance.FinishTransition();
                    }
                    SetAnimation(Character.Animations.Run, true, false);
                    Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                    head.SpriteEffect = SpriteEffects.FlipHorizontally;
                    return true;
                case LeaveDirections.Enter:
                    // Enter: locked to the lane height and moved right 6 pixels a frame until past
                    // the node, then snapped onto it and handed back to normal node movement.
                    Position = new Vector2(Position.X, Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false).Y);
                    Position += new Vector2(6, 0);
                    if (Position.X > Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false).X) {
                        SoundManager.PlaySound("Combat_Sword_Unsheathe");
                        GoToMode = Character.GoToModes.Normal;
                        LeaveDirection = LeaveDirections.None;
                        Position = Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false);
                    }
                    return true;
                case LeaveDirections.FromWorldPosition:
                    // FromWorldPosition: Y is snapped to the lane first, so the walk toward the
                    // node is horizontal. Facing follows the direction moved, and within 6 pixels
                    // it snaps and finishes as Enter does.
                    Position = new Vector2(Position.X, Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false).Y);
                    Vector2 top = Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false);
                    if (Vector2.Distance(Position, top) > 6) {
                        float before = Position.X;
                        Position += VectorMath.Move(VectorMath.AngleBetween(Position, top), 6);
                        Sprite.SpriteEffect = Position.X > before ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                    } else {
                        SoundManager.PlaySound("Combat_Sword_Unsheathe");
                        GoToMode = Character.GoToModes.Normal;
                        LeaveDirection = LeaveDirections.None;
                        Position = Combat.GetNode(CharacterNode.Locations.PlayerMiddle).Position(this, false);
                        Sprite.SpriteEffect = SpriteEffects.None;
                    }
                    return true;
            }
            // None, Win, Lose and Item have no walk and fall through here.
            return false;
        }
        /// <summary>
        /// Block takes priority over other idle input unless the tutorial bans it; the pre-block
        /// sound plays only on entering the state.
        /// </summary>
        private bool UpdateBlock() {
            if (Combat.Tutorial?.State.banBlock ?? false)
                return false; if (Input.Held(Input.CombatActions.Block)) {
                if (State != Character.States.Block)
                    SoundManager.PlaySound("Combat_Sword_PreBlock");
                SetState(Character.States.Block, Character.SubStates.None);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The aim is clamped to 256 pixels around an anchor at OpponentTop's X and 16 above
        /// OpponentLeft's Y. With a controller the aim resets to the anchor at frame 0, and a right
        /// stick pushed past 0.5 places it 136 pixels out, with Y inverted because stick up is
        /// positive.
        /// </summary>
        public void UpdateRangedCursor() {
            Vector2 playerAnchor = new Vector2(Combat.GetNode(CharacterNode.Locations.OpponentTop).BasePosition.X, Combat.GetNode(CharacterNode.Locations.OpponentLeft).BasePosition.Y - 16f);
            if (BaseGame.LastUsedController) {
                if (StateCounter == 0)
                    rangedTarget = playerAnchor;
                if (BaseGame.currentGamePadState.ThumbSticks.Right.Length() > 0.5f)
                    rangedTarget = playerAnchor + VectorMath.Move(VectorMath.AngleBetween(Vector2.Zero, BaseGame.currentGamePadState.ThumbSticks.Right * new Vector2(1, -1)), 136);
            } else
                rangedTarget = BaseGame.MouseRelativePosition.Location.ToVector2();
            // Sway fades quadratically over the first 50 frames; at frame 25 the factor is 0.25,
            // so X sway is at most 32 and Y at most 16.
            float delayedTime = Math.Max(0, 1 - StateCounter / (BOUNDLESS_CHARGE_MAX * 1.0f));
            float delayedFactor = Math.Max(0, delayedTime * delayedTime);
            Vector2 sway = Vector2.Zero;
            sway.X += (float)Math.Sin(BaseGame.UpdateFrames * 0.03f) * 128 * delayedFactor;
            sway.Y += (float)Math.Sin(BaseGame.UpdateFrames * 0.012f) * 64 * delayedFactor;
            // An aim beyond 256 pixels is pulled back onto that circle in the same direction.
            bool isOutOfRange = Vector2.Distance(rangedTarget, playerAnchor) > 256;
            if (isOutOfRange)
                rangedTarget = playerAnchor + VectorMath.Move(VectorMath.AngleBetween(playerAnchor, rangedTarget), 256);
            Vector2 swayTarget = rangedTarget + sway;
            // Flash fades from 3 to 0 over the first 30 frames. Split Arrow charge builds only
            // after that, at 0.02 per frame, so it is full 50 frames later, at frame 80.
            float flash = Math.Max(0, 3 - StateCounter / 10.0f);
            float oldBowCharge = bowCharge;
            if (flash == 0 && Combat.CurrentRoom.IsCombatRoom && GameStatePlayGame.player.HasSkill(SkillID.SplitArrow))
                bowCharge = Math.Min(1.0f, bowCharge + 0.02f);
            // Each sound plays on the frame the charge crosses its level.
            if (oldBowCharge < 0.5f && bowCharge >= 0.5f)
                SoundManager.Play("Combat_Bow_Charge");
            if (oldBowCharge < 1.0f && bowCharge >= 1.0f)
                SoundManager.Play("Combat_Bow_Charged");
            // The cursor gets both the true aim and the swayed target, made relative to the combat
            // origin.
            bowCursor.Update(rangedTarget, swayTarget - Combat.CombatLocationV, flash, StateCounter == 0, bowCharge);
        }
        /// <summary>
        /// The bow runs in three substates: Pre draws and aims, Action fires, Post waits for the
        /// arrow.
        /// </summary>
        private void UpdateRanged() {
            switch (SubState) {
                case Character.SubStates.Pre:
                    // Frame 0 picks the arrow element.
                    if (StateCounter == 0) {
                        SoundManager.Play("Combat_Bow_Prep");
                        arrowType = Arrow.ArrowType.Normal;
                        // With ElementalMate in a combat room, weather decides first: a storm
                        // gives lightning and a blizzard ice, then rain, snow or sun give their
                        // element half the time. Only the first matching weather is rolled, so
                        // rain that fails its roll does not go on to check snow.
                        if (Combat.CurrentRoom.IsCombatRoom && GameStatePlayGame.player.HasSkill(SkillID.ElementalMate)) {
                            if (GameStatePlayGame.Weather.LightningStorm)
                                arrowType = Arrow.ArrowType.Lightning;
                            else if (GameStatePlayGame.Weather.Blizzard)
                                arrowType = Arrow.ArrowType.Ice;
                            else if (GameStatePlayGame.Weather.Rainy && BaseGame.randgenerator.Next(2) == 0)
                                arrowType = Arrow.ArrowType.Lightning;
                            else if (GameStatePlayGame.Weather.Snowy && BaseGame.randgenerator.Next(2) == 0)
                                arrowType = Arrow.ArrowType.Ice;
                            else if (GameStatePlayGame.Weather.Sunny && BaseGame.randgenerator.Next(2) == 0)
                                arrowType = Arrow.ArrowType.Fire;
                            // Still Normal: Next(10) returning 0, 1 or 2 gives fire, ice or
                            // lightning, 10% each; 70% stays normal.
                            if (arrowType == Arrow.ArrowType.Normal) {
                                switch (BaseGame.randgenerator.Next(10)) {
                                    case 0:
                                        arrowType = Arrow.ArrowType.Fire;
                                        break;
                                    case 1:
                                        arrowType = Arrow.ArrowType.Ice;
                                        break;
                                    case 2:
                                        arrowType = Arrow.ArrowType.Lightning;
                                        break;
                                }
                            }
                        }
                        switch (arrowType) {
                            case Arrow.ArrowType.Fire:
                                SoundManager.Play("Combat_FireArrow_Spawn");
                                break;
                            case Arrow.ArrowType.Lightning:
                                SoundManager.Play("Combat_LightningArrow_Spawn");
                                break;
                            case Arrow.ArrowType.Ice:
                                SoundManager.Play("Combat_IceArrow_Spawn");
                                break;
                        }
                    }
                    // Ice sparkles appear every 8 frames, circling 8 pixels round the bow; fire
                    // and lightning every 15 frames at a random offset of 0 to 15 pixels.
                    if (arrowType != Arrow.ArrowType.Normal) {
                        if (arrowType == Arrow.ArrowType.Ice) {
                            if (StateCounter % 8 == 0)
                                Effect.StartEffect("arrow_ice", Position + new Vector2(46, -48) + VectorMath.Move((float)StateCounter * 0.1f, 8), NewSprite.Origins.MiddleCenter, StateCounter % 30 == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0, DrawLayer.FLYING);
                        } else {
                            if (StateCounter % 15 == 0)
                                Effect.StartEffect(arrowType == Arrow.ArrowType.Fire ? "arrow_fire" : "arrow_lightning", Position + new Vector2(32, -56) + new Vector2(BaseGame.randgenerator.Next(16), BaseGame.randgenerator.Next(16)), NewSprite.Origins.MiddleCenter, StateCounter % 30 == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0, DrawLayer.FLYING);
                        }
                    }
                    // The loop sound plays on frames 80, 170, 260 and so on.
                    if (StateCounter % 90 == 80)
                        SoundManager.PlaySound("Combat_Bow_PrepLoop", 0.5f, 0, true);
                    // Without Strongarm, holding drains StateCounter × 0.00005 stamina per frame,
                    // capped at 0.003 from frame 60, and never below 0.
                    if (!GameStatePlayGame.player.HasSkill(SkillID.Strongarm))
                        Stamina = Math.Max(0, Stamina - Math.Min(StateCounter * 0.00005f, 0.003f));
                    Sprite.SetAnimation(SpriteGroup, "player_bow_aim");
                    // The draw lasts at least 20 frames and continues while ranged is held;
                    // release fires and spends an arrow.
                    if (Input.HeldRanged() || StateCounter <= 20)
                        break;
                    SetSubState(Character.SubStates.Action, false);
                    Arrows--;
                    #region Flash
                    bowCursor.Flash(true);
                    #endregion
                    break;
                case Character.SubStates.Action:
                    Sprite.SetAnimation(SpriteGroup, "player_bow_fire");
                    // Fires from the first frame of the fire animation; setting Post inside this
                    // block limits it to one shot.
                    if (Sprite.Animation.CurrentFrame >= 1) {
                        SelectItem(TopDownEditor.Combat.Items.Item.CombatItems.Arrow);
                        // The mouse is clamped to 96 to 800 pixels ahead and pulled toward the
                        // player by clamp(Stamina × 4, 0.15, 1), e.g. 0.1 stamina gives 0.4. This
                        // point only picks the closest opponent node for Split Arrow; the main
                        // arrow flies to the cursor.
                        Vector2 launchPosition = BaseGame.MouseRelativePosition.Location.ToVector2();
                        launchPosition.X = MathHelper.Clamp(launchPosition.X, Position.X + 96, Position.X + 800);
                        float multiplier = MathHelper.Clamp(Stamina * 4, 0.15f, 1);
                        launchPosition = Vector2.Lerp(Position + new Vector2(96, 0), launchPosition, multiplier);
                        ((Arrow)HeldItem).Launch(Move, Position + new Vector2(0, -46), bowCursor.Position + Combat.CombatLocationV, Stamina, true, arrowType, 1);
                        #region Split Arrow
                        SetSubState(Character.SubStates.Post, false);
                        // Full bow charge sends an extra arrow to each other opponent node, at
                        // strengths 0.8, 0.65, 0.5 and so on, aimed half a character height above
                        // an occupied node's base.
                        if (bowCharge >= 1) {
                            CharacterNode closestOpponentNode = Combat.GetClosestOpponentNode(launchPosition);
                            float splitStrength = 0.8f;
                            foreach (CharacterNode opponentNode in Combat.opponentNodes) {
                                if (opponentNode != closestOpponentNode) {
                                    Arrow a = TopDownEditor.Combat.Items.Item.Get(this, null, opponentNode, TopDownEditor.Combat.Items.Item.CombatItems.Arrow) as Arrow;
                                    Vector2 target = opponentNode.BasePosition;
                                    if (opponentNode.GetCharacterAtNode(true) != null)
                                        target.Y -= opponentNode.GetCharacterAtNode(true).Height / 2;
                                    a.Launch(Move, Position + new Vector2(0, -46), target, Stamina, true, arrowType, splitStrength);
                                    splitStrength -= 0.15f;
                                }
                            }
                        }
                        #endregion
                    }
                    #region Flash
                    if (StateCounter == 2)
                        bowCursor.Flash(false);
                    #endregion
                    break;
                case Character.SubStates.Post:
                    // Post ends when the arrow lands or after 120 frames, whichever comes first.
                    if (((Arrow)HeldItem).Landed || StateCounter > 120) {
                        CancelItem(true);
                        SetState(TopDownEditor.Combat.Character.States.Idle, Character.SubStates.None);
                    }
                    break;
            }
        }
        /// <summary>
        /// Idle animates, reads the next action in priority order (block, bag, effigy, bow, melee),
        /// then steers back to the current node unless it returned early.
        /// </summary>
        private void UpdateIdle() {
            // The weapon swap animation takes over and no input is read.
            if (Combat.UI.WeaponToggle.Toggling) {
                Sprite.SetAnimation(SpriteGroup, "player_swap_swords");
                return;
            }
            SetAnimation(Character.Animations.Idle, true, false);
            if (!Combat.CutsceneMode && !(TopDownEditor.Combat.Combat.Instance.Effigy?.PauseMonsters == true)) {
                if (UpdateBlock())
                    return;
                // Any new attack from idle starts its combo at swing 0.
                meleeAttacks = 0;
                // The bag opens on a left click within 56 pixels of a point 32 above the backpack,
                // in screen space via the camera's TopLeft, or on the Item action.
                if (Vector2.Distance(BaseGame.MouseRelativePosition.Location.ToVector2(), backpack.drawPosition + new Vector2(0, -32) - BaseGame.camera.TopLeft) < 56 && BaseGame.mouseInput.MouseLeftButtonJustPressed || Input.JustDown(Input.CombatActions.Item))
                    Combat.UI.OpenBag(Items);
                else if (Input.JustDown(Input.CombatActions.Effigy) && effigyCharge >= GetMaxEffigyCharge() && GameStatePlayGame.player.HasSkill(SkillID.Goddess_Power)) {
                    // A full effigy meter with Goddess_Power opens the effigy picker unless an
                    // effigy is already active.
                    if (TopDownEditor.Combat.Combat.Instance.Effigy == null || !TopDownEditor.Combat.Combat.Instance.Effigy.Active)
                        Combat.UI.OpenEffigies();
                } else if (HasBow && Arrows > 0 && Input.DownRanged()) {
                    // Moonrise replaces the first shot taken while the health bar is flashing.
                    if (!usedMoonrise && GameStatePlayGame.player.HasSkill(SkillID.Moonrise) && HealthBar.Flashing) {
                        Combat.Moon.Activate();
                        usedMoonrise = true;
                    } else if (!UIManagerBase.Instance.IsUIActive) {
                        if (!(Combat.Tutorial?.State.banRanged ?? false))
                            SetState(Character.States.Ranged, Character.SubStates.Pre);
                    }
                } else if (Combat.SelectedOpponentNode() != null) {
                    // Any big boss on the field forces the melee target to OpponentLeft; an
                    // OpponentRight occupant that cannot be hit from behind also redirects there.
                    TargetNode = Combat.SelectedOpponentNode();
                    foreach (Character c in Combat.opponents) {
                        if (c.BigBoss)
                            TargetNode = Combat.GetNode(CharacterNode.Locations.OpponentLeft);
                    }
                    if (TargetNode.Location == CharacterNode.Locations.OpponentRight) {
                        if (TargetNode.GetCharacterAtNode(true)?.Config.CanBeMeleedAtBack == false)
                            TargetNode = Combat.GetNode(CharacterNode.Locations.OpponentLeft);
                    }
                    Melee("Combat_Sword_Raise");
                }
            }
            SetGoToNode(Node, 0.5f);
        }
        /// <summary>
        /// Moves one lane at a time once the previous move has been reached, either to the selected
        /// node or one step per stick press. Top and bottom never swap directly, so the middle lane
        /// lies between them. A move costs 0.1 stamina, not going below 0.
        /// </summary>
        private bool UpdateShift() {
            CharacterNode.Locations toLocaction = Node.Location;
            CharacterNode selectedNode = Combat.SelectedPlayerNode();
            if (ReachedTarget) {
                if (selectedNode != null) {
                    toLocaction = selectedNode.Location;
                    if (selectedNode.Location == Node.Location)
                        return false;
                    if (selectedNode.Location == CharacterNode.Locations.PlayerTop && Node.Location == CharacterNode.Locations.PlayerBottom)
                        return false;
                    if (selectedNode.Location == CharacterNode.Locations.PlayerBottom && Node.Location == CharacterNode.Locations.PlayerTop)
                        return false;
                } else {
                    if (Input.JustDown(StickDirection.UP)) {
                        switch (Node.Location) {
                            case CharacterNode.Locations.PlayerTop:
                                return false;
                            case CharacterNode.Locations.PlayerMiddle:
                                toLocaction = CharacterNode.Locations.PlayerTop;
                                break;
                            case CharacterNode.Locations.PlayerBottom:
                                toLocaction = CharacterNode.Locations.PlayerMiddle;
                                break;
                        }
                    } else if (Input.JustDown(StickDirection.DOWN)) {
                        switch (Node.Location) {
                            case CharacterNode.Locations.PlayerTop:
                                toLocaction = CharacterNode.Locations.PlayerMiddle;
                                break;
                            case CharacterNode.Locations.PlayerMiddle:
                                toLocaction = CharacterNode.Locations.PlayerBottom;
                                break;
                            case CharacterNode.Locations.PlayerBottom:
                                return false;
                        }
                    } else
                        return false;
                }
            } else
                return false;
            if (toLocaction != Node.Location)
                Shifted();
            if (Combat.GetNode(toLocaction)?.Disabled == CharacterNode.DisabledModes.Disabled)
                return false;
            CharacterNode newNode = Combat.GetNode(toLocaction);
            // Screen Y grows downward, so a larger current Y means moving up; the slide effect is
            // placed and flipped to match.
            bool playerUp = Node.Position(this, false).Y > newNode.Position(this, false).Y;
            SoundManager.PlaySound("Combat_Move_Stone", 1, 0, true);
            Effect.StartEffect("player_slide", Position + new Vector2(16, playerUp ? 0 : -48), playerUp ? NewSprite.Origins.BottomCenter : NewSprite.Origins.TopCenter, playerUp ? SpriteEffects.None : SpriteEffects.FlipVertically, 6, DrawLayer.PLAYER);
            if (Combat.Tutorial != null)
                Combat.Tutorial.State.CountShifts++;
            FramesSinceShift = 0;
            Node = newNode;
            SetGoToNode(newNode, 0.5f);
            Stamina = Math.Max(0, Stamina - 0.1f);
            return true;
        }
        /// <summary>
        /// The head is drawn as its own layer: the hit sprite's or the body's animation name and
        /// frame are copied on each draw, along with colour, dissolve and palette.
        /// </summary>
        protected override void DrawChild() {
            if (DrawSpriteHit) {
                if (Sprite_Hit.Animation != null) {
                    head.SetAnimation(headGroup, Sprite_Hit.Animation.Name, false);
                    head.Animation.SetFrame(Sprite_Hit.Animation.CurrentFrame, head);
                } else
                    head.SetSprite(headGroup, Sprite_Hit.SpriteFrame.Name);
                head.SolidColor = Sprite_Hit.SolidColor;
                head.SetPosition(Sprite_Hit.drawPosition);
            } else if (Sprite.Animation != null) {
                string animName = Sprite.Animation.Name;
                // Vorpal swing names map back to plain names, so the head plays the ordinary
                // attack animation from headGroup.
                switch (animName) {
                    case "player_attack1_vorpal":
                        animName = "player_attack1";
                        break;
                    case "player_attack2_vorpal":
                        animName = "player_attack2";
                        break;
                    case "player_attack3_vorpal":
                        animName = "player_attack3";
                        break;
                }
                head.SetAnimation(headGroup, animName, false);
                head.Animation.SetFrame(Sprite.Animation.CurrentFrame, head);
                head.SolidColor = Sprite.SolidColor;
                head.SetPosition(Sprite.drawPosition);
            }
            head.Dissolve = Sprite.Dissolve;
            head.PaletteSwap = Sprite.PaletteSwap;
            head.Draw();
            if (reclaimArrow > 0) {
                // The icon sits 16 right and 128 above the head, and a back-ease shifts it 24
                // pixels over its first 20 frames.
                reclaimArrowIcon.Update(head.drawPosition + new Vector2(16, -128 + (float)PennerDoubleAnimation.BackEaseIn(Math.Min(1.0f, reclaimArrowAnimate), 0, 24, 1)), null);
                reclaimArrowIcon.Draw();
            }
            // Hidden during a critical-hit pause.
            if (!Combat.critStop && syphonEffect.Animation != null && !syphonEffect.AnimationEnded()) {
                syphonEffect.SetPosition(head.drawPosition + new Vector2(16, -70));
                syphonEffect.Draw();
            }
            // Ward or Charm UniqueID 23 adds two pulsing lamp lights. At scale 1 the first is 768
            // × 512, shifted 32 right, varying ±10% with a sine of the frame count; the second is
            // a half-strength copy inset 64 on each side.
            if (Ward?.UniqueID == 23 || Charm?.UniqueID == 23) {
                float scl = 1 + (float)Math.Sin(BaseGame.UpdateFrames / 10.0f) * 0.1f;
                float size = 768;
                int inflate = 32;
                Rectangle r = new Rectangle((int)Position.X - (int)(size * scl / 2) + inflate, (int)Position.Y - (int)(size * scl / 3), (int)(size * scl), (int)(size * scl / 1.5f));
                GameStatePlayGame.AddNewLightSource(new LightSource(r, LightSource.Colors[LightSource.LightColors.Lamp], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior));
                r.Inflate(-64, -64);
                GameStatePlayGame.AddNewLightSource(new LightSource(r, LightSource.Colors[LightSource.LightColors.Lamp] * 0.5f, LightSource.Shapes.Circle, LightSource.LightGroup.Exterior));
            }
            // The bag is drawn only while it is out or moving.
            if (!Combat.critStop && backpackLerp > 0)
                backpack.Draw();
        }
        /// <summary>
        /// Trail afterimages go through the shared draw list rather than being drawn in DrawChild.
        /// </summary>
        public override void AdditionalDrawObjects(List<IDraw> iDraws) {
            iDraws.AddRange(trailSprites);
            iDraws.AddRange(trailHeadSprites);
        }
        /// <summary>
        /// The bow cursor shows only in the ranged state and is hidden on the first frame of Pre.
        /// </summary>
        protected override void DrawWorldUI() {
            if (State == States.Ranged && (SubState != SubStates.Pre || StateCounter > 0))
                bowCursor.Draw();
        }
        public override string ToString() {
            return "";
        }
        /// <summary>
        /// Values 0 to 5 are explicit; Win, Lose and Item continue at 6, 7 and 8.
        /// </summary>
        public enum LeaveDirections {
            None = 0,
            Enter = 1,
            Up = 2,
            Right = 3,
            Left = 4,
            FromWorldPosition = 5,
            Win, Lose, Item
        }
    }
}
