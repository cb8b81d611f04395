/*
 * Turns the held-slot input into timed hold and release events and draws the slot's icon. Update
 * treats the right shoulder as blocking. Otherwise it records when the right trigger, left mouse
 * button or space bar went down in RightTriggerDownStart, calls JustBegunRightTriggerHold on the
 * first frame and ReactToChargeRelease on release, then runs SpecificUpdate. PullBack,
 * GetChargeColor and GetStrengthMultiplier all derive from that start time. The linked item is the
 * associated object if set, otherwise a LootManager lookup by Name.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using TopDownEditor;

namespace TopDownEditor
{
    [DebuggerDisplay("Name:{Name}")]
    public abstract class SlotMappingBase
    {
        /// <summary>
        /// Seconds the XP bar stays up after XPBarStart is set.
        /// </summary>
        private static double XP_ONSCREEN_TIME = 2;

        public string Name;
        public bool UseExpandedSprite = true;
        public int spriteIdx;

        public AbilityType type;

        public PickupableObject associatedObject;

        /// <summary>
        /// -1 when no press is in progress, otherwise seconds since the press began: pressed at
        /// 10.0 and read at 10.6 gives 0.6. A read in the press's own frame gives 0, so subclasses
        /// tell "held" from "idle" by comparing with -1 or testing &gt; 0.
        /// </summary>
        public double PullBack { get { if (RightTriggerDownStart == -1) return RightTriggerDownStart; else 
            return BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart; } }

        protected bool blocking;
        protected Vector2 playerStartAttackFacingDirection;

        /// <summary>
        /// Game-time seconds when the current press began, with -1 meaning none. Update sets and
        /// clears it, and Reset clears it.
        /// </summary>
        protected double RightTriggerDownStart = -1;
        protected double AttackStrengthMultiplier = 1;

        /// <summary>
        /// Scales a 0..1 trigger or mouse fraction into the 0..20 range of PullbackPercentTarget.
        /// </summary>
        protected static int PullbackWeirdMultiplierWithNoGreatUse = 20;
        /// <summary>
        /// Largest change PullbackPercent makes towards its target in one PullbackUpdate call.
        /// </summary>
        static float PullbackInc = 0.4f;
        protected float PullbackPercentTarget;
        protected float PullbackPercent;

        private Rectangle weaponPosition = new Rectangle(0, 0, 5, 5);

        protected double attackStart = -1;
        protected double attackDuration = 0.3;
        protected double recoverDuration = 0.4;

        /// <summary>
        /// -1 hides the XP bar. DrawIcon puts it back to -1 once XP_ONSCREEN_TIME has passed, so
        /// subclasses only need to set a start time.
        /// </summary>
        protected double XPBarStart = -1;

        public int ObjectCount = 1;

        public SlotMappingBase()
        {
        }

        public SlotMappingBase(string name, int inSprite)
        {
            Name = name;
            spriteIdx = inSprite;
        }

        /// <summary>
        /// The mapping itself, for code that holds mappings and mapping references alike.
        /// </summary>
        internal SlotMappingBase slotMapping
        {
            get { return this; }
        }

        /// <summary>
        /// The ID of the item the mapping uses, -1 when it has none.
        /// </summary>
        internal virtual int LinkedItemID
        {
            get { return associatedObject != null ? associatedObject.UniqueID : LootManager.GetNewPickupableBasedOnName(Name)?.UniqueID ?? -1; }
        }

        internal PickupableObject LinkedItemReference
        {
            // The bounds check turns -1 or an out-of-range ID into null instead of an index error.
            // LinkedItemID is recomputed on each read here.
            get { return LinkedItemID >= 0 && LinkedItemID < LootManager.FullItemList.Count ? LootManager.FullItemList[LinkedItemID] : null; }
        }

        /// <summary>
        /// The item the mapping uses: the one held for it, else the item carried with its ID.
        /// </summary>
        internal virtual PickupableObject GetLinkedItem()
        {
            // The inventory fallback needs GameStatePlayGame.player to exist.
            return associatedObject ?? GameStatePlayGame.player.Inventory.GetItemOfID(LinkedItemID);
        }

        public virtual void CleanUp()
        {
        }

        internal void DrawIcon(BaseGame game, int textureIdx, Rectangle uiRect, bool selected)
        {
            // The layers are drawn in order: background, then the sprite faded unless selected,
            // then the highlight and count on top.
            game.DrawBackgroundTexture(textureIdx, uiRect, Color.White);
            game.DrawSprite(GetSprite(), uiRect, Color.White * (selected ? 1f : ButtonSlots.FADED_ICON_ALPHA));

            if (selected)
            {
                game.DrawBackgroundTexture(ButtonSlots.HIGHLIGHT_ICON, uiRect, Color.White);

                // The count only shows for a selected slot holding more than one object.
                if (ObjectCount > 1)
                    game.DrawSmallString(ObjectCount.ToString(), new Vector2(uiRect.X + 8, uiRect.Bottom + 8), Color.Black);
            }

            if (XPBarStart != -1)
            {
                // With XPBarStart at 5 the bar draws while game time is under 7, and the first
                // draw after that clears it.
                if (XPBarStart + XP_ONSCREEN_TIME > BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    DrawXPBarForMapping(game, uiRect);
                }
                else
                    XPBarStart = -1;
            }
        }

        protected virtual void DrawXPBarForMapping(BaseGame game, Rectangle uiRect)
        {
        }

        public abstract void Draw(BaseGame game, PlayerEntity parent);

        internal void Update(PlayerEntity parent)
        {
            // A blocked frame skips the press logic entirely. A press begun before blocking keeps
            // its start time, so its charge keeps growing, and its release is handled only after
            // the shoulder is let go.
            blocking = BaseGame.currentGamePadState.IsButtonDown(Buttons.RightShoulder);

            if (!blocking)
            {
                if (BaseGame.currentGamePadState.Triggers.Right > PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY || BaseGame.mouseInput.mouseLeftPressed || BaseGame.IsKeyDown(Keys.Space))
                {
                    // Only the first frame of a press runs the hook and turns the player to face
                    // the aim before the start time is stamped.
                    if (RightTriggerDownStart == -1)
                    {
                        JustBegunRightTriggerHold(parent);
                        parent.MovementComp.UpdateFacing();

                        RightTriggerDownStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        BaseGame.SessionLog.SetCurrentActivity("Using " + Name);
                    }
                }
                else if (RightTriggerDownStart != -1)
                {
                    // The release hook runs before the start time is cleared, so a subclass can
                    // still read PullBack and the charge helpers inside it.
                    ReactToChargeRelease(parent);
                    RightTriggerDownStart = -1;

                    parent.SetCurrentActivity();
                }
            }

            // This runs every frame, blocked or not, and after the press state has changed.
            SpecificUpdate(parent);
        }

        protected abstract void SpecificUpdate(PlayerEntity parent);

        protected virtual void JustBegunRightTriggerHold(PlayerEntity parent)
        {
        }

        protected abstract void ReactToChargeRelease(PlayerEntity parent);

        /// <summary>
        /// Maps hold time to a colour. With no hold it is red, or blue while blocking. Over 1 s
        /// gives white, over 0.5 s yellow, over 0.2 s orange, and anything shorter stays red. For
        /// example, 0.3 s gives orange.
        /// </summary>
        protected Color GetChargeColor()
        {
            Color color = Color.Red;

            if (RightTriggerDownStart == -1)
            {
                if (blocking)
                    color = Color.Blue;
            }
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 1)
                color = Color.White;
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 0.5)
                color = Color.Yellow;
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 0.2)
                color = Color.Orange;

            return color;
        }

        /// <summary>
        /// Uses the same bands as GetChargeColor: 0.7 s of holding returns 1.5, and 1.2 s returns
        /// 2.
        /// </summary>
        protected double GetStrengthMultiplier()
        {
            if (RightTriggerDownStart == -1)
                return 1;
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 1)
                return 2;
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 0.5)
                return 1.5;
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 0.2)
                return 1.2;

            return 1;
        }

        internal virtual bool ShouldDrawBehindPlayer()
        {
            return true;
        }

        internal void Reset()
        {
            RightTriggerDownStart = -1;
        }

        protected virtual bool HasLastAttackFinished()
        {
            // With attackStart at its initial -1 the sum is negative, so this reports finished
            // before any attack.
            return (attackStart + attackDuration) < BaseGame.gametime.TotalGameTime.TotalSeconds;
        }
        internal virtual void IncrementObjectCount()
        {
            ObjectCount++;
        Trace.WriteLine("Incremented object count to " + ObjectCount + " for " + Name);
        }
		
        internal virtual void Activate(PlayerEntity parent)
        {
        }

        protected void ResetPullback()
        {
                PullbackPercentTarget = 0;
                PullbackPercent = 0;
        }
        /// <summary>
        /// Sets the target from trigger pressure times 20, or from the mouse's distance to the
        /// player divided by half the window height minus 50 and clamped between the trigger
        /// threshold and 1. With a 720-pixel window the divisor is 310, so a mouse 155 pixels away
        /// gives 0.5 and a target of 10. PullbackPercent then steps 0.4 towards the target, or
        /// snaps to it when closer than that. With no input nothing changes, and ResetPullback
        /// zeroes both values.
        /// </summary>
        protected void PullbackUpdate()
        {
            if (BaseGame.currentGamePadState.Triggers.Right > PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY || BaseGame.IsKeyDown(Keys.Space) || BaseGame.mouseInput.mouseLeftPressed)
            {
                // The trigger wins when both the trigger and the mouse or space bar are active.
                if (BaseGame.currentGamePadState.Triggers.Right > PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY)
                    PullbackPercentTarget = BaseGame.currentGamePadState.Triggers.Right * PullbackWeirdMultiplierWithNoGreatUse;
                else
                {
                    // Mouse
                    float percent = GameStatePlayGame.player.MovementComp.GetMouseDirectionRelativeToPlayer().Length();
                    percent /= (BaseGame.GameWindowHeight / 2 - 50);
                    percent = Math.Max(PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY, percent);
                    percent = Math.Min(1, percent);

                    PullbackPercentTarget = PullbackWeirdMultiplierWithNoGreatUse * percent;
                }

                if (PullbackPercent != PullbackPercentTarget)
                {
                    if (Math.Abs(PullbackPercentTarget - PullbackPercent) < PullbackInc)
                        PullbackPercent = PullbackPercentTarget;
                    else
                    {
                        if (PullbackPercent < PullbackPercentTarget)
                            PullbackPercent += PullbackInc;
                        else if (PullbackPercent > PullbackPercentTarget)
                            PullbackPercent -= PullbackInc;
                    }
                }
            }
        }
        public virtual void LevelUp()
        {
        }

        internal virtual Sprite GetSprite()
        {
            // Picks the expanded sprite set or the plain sprite array by the same spriteIdx.
            return UseExpandedSprite ? BaseGame.allSprites.GetExpandedSprite(spriteIdx) : BaseGame.allSprites.sprites[spriteIdx];
        }

        internal virtual bool UsesRightShoulder()
        {
            return true;
        }

        /// <summary>
        /// Subclasses supply the control-hint labels.
        /// </summary>
        internal abstract string GetRightBumperAction();

        internal virtual string GetRBControl()
        {
            return "";
        }

        internal abstract string GetRightTriggerAction();

        internal virtual void MaxLevel()
        {
        }
    }
}
