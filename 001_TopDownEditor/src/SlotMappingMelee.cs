/*
 * Runs a melee weapon slot as a timed state machine: Idle, Charge, Release and Recover, plus
 * Reverse variants for a second swing back the other way. Each tick SpecificUpdate calls Update
 * first, which places and rotates a thin hitbox on the player and moves the state on by comparing
 * game time with attackStart, attackDuration and recoverDuration from the base class. While the
 * release window is open, that hitbox is tested for hits. PullbackWeapon starts a charge, and
 * ReactToChargeRelease or Attack start the swing. Draw replaces the player sprite with a
 * directional strip stepped by FrameInAnimation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SlotMappingMelee : SlotMappingBase
    {
        /// <summary>
        /// Number of update ticks each animation frame stays on screen before the next one is
        /// chosen.
        /// </summary>
        private static int ANIMATION_FRAME_FRAMES = 5;
        /// <summary>
        /// Frame limits: frames step up to HOLD_FIRE_ANIM while charging and up to END_FIRE_ANIM
        /// during Release, then hold there.
        /// </summary>
        private static int END_FIRE_ANIM = 5;
        private static int HOLD_FIRE_ANIM = 2;

        /// <summary>
        /// Current swing phase; Update, GetMeleeChargeAngle, the animation code and the debug text
        /// all read it.
        /// </summary>
        private MeleeState state;

        private float meleeAngle;
        private int FrameInAnimation;
        /// <summary>
        /// Hitbox used for hit checks and drawing; Update overwrites X, Y and Rotation every tick,
        /// and the three-argument constructor overwrites Height with the weapon length.
        /// </summary>
        private RotatedSprite newWeaponPosition = new RotatedSprite(new Rectangle(0, -100, 5, 80), 0, 0, BaseGame.allSprites);

        /// <summary>
        /// Seconds after a release ends during which holding the trigger again in Recover turns
        /// into ReverseCharge.
        /// </summary>
        double REVERSE_WINDOW = 0.2;
        private int TillNextAnimationFrame = 5;
        float MAX_PULLBACK = 1.5f;
        /// <summary>
        /// STARTING_ANGLE is the base sweep scale in degrees; CHARGE_ANGLE is subtracted from the
        /// facing angle to set the sweep's centre.
        /// </summary>
        float STARTING_ANGLE = 80;
        float CHARGE_ANGLE = 90;

        public SlotMappingMelee()
            : base()
        {
            Init();
        }

        public SlotMappingMelee(string name, int inSprite, int length)
            : base(name, inSprite)
        {
            // The weapon length becomes the hitbox height, so a longer weapon reaches further from
            // the player's centre.
            newWeaponPosition.Height = length;
            newWeaponPosition.spriteIdx = inSprite;
            Init();
        }

        internal override string GetRightBumperAction()
        {
            return "";
        }

        internal override string GetRightTriggerAction()
        {
            return "Swing";
        }

        private void Init()
        {
            // A zero origin makes the hitbox rotate about the corner that Update pins to the
            // player's centre, so it swings like a blade from the hand.
            newWeaponPosition.Origin = Vector2.Zero;
            type = AbilityType.Melee;
        }

        public override void Draw(BaseGame game, PlayerEntity parent)
        {
            // Nothing is drawn while dodging, and the swing art replaces the player only while
            // SpecificUpdate has set OverridePlayerDraw.
            if (parent.playerMode != PlayerMode.InDodge)
            {
                if(parent.ActionComponent.OverridePlayerDraw)
                {
                    DrawDebug(game);


                    float angleDir = VectorMath.GetAngleForVectorInDegrees(parent.MovementComp.FacingDirection);
                    // Base sprite index for the facing quadrant. For example, a facing angle of 90
                    // falls in the open range 45 to 135 and picks the down strip.
                    int location = 14379;

                    if (angleDir >= 135 && angleDir <= 225)
                    {
                        //left
                        location = 22614;
                    }
                    else if (angleDir >= 315 || angleDir <= 45)
                    {
                        //right
                        location = 22630;
                    }
                    else if (angleDir > 225 && angleDir < 315)
                    {
                        //up
                        location = 22606;
                    }
                    else if (angleDir > 45 && angleDir < 135)
                    {
                        //down
                        location = 22622;
                    }


                    // FrameInAnimation stays between 0 and END_FIRE_ANIM, so each direction reads
                    // up to six consecutive sprites from its base index.
                    location += FrameInAnimation;
                    // A fixed 192 by 192 square centred on the player's location, whatever size
                    // the player rectangle is.
                    Rectangle spriteRect = new Rectangle(parent.MovementComp.Location.Center.X - 96, parent.MovementComp.Location.Center.Y - 96, 192, 192);


                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(location), spriteRect,
                               Color.White);

                }
            }
        }

        /// <summary>
        /// Overload with no player entity: draws the debug outline and the hitbox itself, tinted by
        /// the base charge colour.
        /// </summary>
        public void Draw(BaseGame game, MovementComponent moveComp)
        {
            DrawDebug(game);

            game.DrawSprite(newWeaponPosition, GetChargeColor());
        }

        /// <summary>
        /// When debug drawing is on, outlines the four rotated hitbox corners in blue and writes
        /// the state name at the upper-left corner.
        /// </summary>
        private void DrawDebug(BaseGame game)
        {
            if (GameStatePlayGame.DrawDebug)
            {
                Vector2 upperLeft = newWeaponPosition.UpperLeftCorner();
                Vector2 upperRight = newWeaponPosition.UpperRightCorner();

                Vector2 LowerLeft = newWeaponPosition.LowerLeftCorner();
                Vector2 LowerRight = newWeaponPosition.LowerRightCorner();
                game.DrawLine(Color.Blue, upperLeft, upperRight);
                game.DrawLine(Color.Blue, LowerRight, upperRight);
                game.DrawLine(Color.Blue, LowerRight, LowerLeft);
                game.DrawLine(Color.Blue, upperLeft, LowerLeft);

                game.DrawString(state.ToString(), upperLeft, Color.White);
            }
        }

        protected override void SpecificUpdate(PlayerEntity parent)
        {
            // Runs first so the hitbox has this tick's position, rotation and state before it is
            // tested for hits.
            Update(parent.MovementComp);

            // Hits are tested on every tick until attackDuration has passed since attackStart,
            // using the facing captured at swing start rather than the live facing.
            if (attackStart + attackDuration > BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                parent.parent.NewCheckForHits(newWeaponPosition, playerStartAttackFacingDirection, true);
            }

            // Animates while the trigger is held or any swing phase is active; otherwise the frame
            // goes back to 0.
            if (RightTriggerDownStart != -1 || state != MeleeState.Idle)
            {
                parent.ActionComponent.OverridePlayerDraw = true;
                // When the countdown runs out in ReverseRelease, the frame steps backwards but not
                // below HOLD_FIRE_ANIM. The countdown is then reset, so the forward step below
                // cannot also fire on the same tick.
                TillNextAnimationFrame--;
                if (TillNextAnimationFrame <= 0)
                {
                    if (state == MeleeState.ReverseRelease)
                    {
                        FrameInAnimation--;

                        if (FrameInAnimation <= HOLD_FIRE_ANIM)
                        {
                            FrameInAnimation = HOLD_FIRE_ANIM;
                        }
                        TillNextAnimationFrame = ANIMATION_FRAME_FRAMES;
                    }
                }
                if (TillNextAnimationFrame <= 0)
                {
                    // Steps forward until the phase limit is reached. In Charge, frames go 0, 1, 2
                    // at five ticks each and then hold, because the countdown is no longer reset.
                    if (FrameInAnimation < (state == MeleeState.Release ? END_FIRE_ANIM : HOLD_FIRE_ANIM))
                    {
                        FrameInAnimation++;
                        if (FrameInAnimation > END_FIRE_ANIM)
                        {
                            FrameInAnimation = 0;
                        }
                        TillNextAnimationFrame = ANIMATION_FRAME_FRAMES;
                    }
                }
            }
            else
            {
                FrameInAnimation = 0;
            }

        }

        public void Update(MovementComponent moveComp)
        {
            // Pins the hitbox to the centre of the movement rectangle: Position plus half of
            // Location's width and height.
            newWeaponPosition.X = (int)moveComp.Position.X + moveComp.Location.Width / 2;
            newWeaponPosition.Y = (int)moveComp.Position.Y + moveComp.Location.Height / 2;
            meleeAngle = GetMeleeChargeAngle(moveComp);
            newWeaponPosition.Rotation = VectorMath.ConvertAngleToRadians(meleeAngle);

            // Holding the trigger while Idle begins a charge.
            if (state == MeleeState.Idle && RightTriggerDownStart != -1)
            {
                state = MeleeState.Charge;
            }

            // A new press during Recover starts a reverse charge only inside the window. For
            // example, with attackStart 10 and attackDuration 0.3, the press must come before 10.5
            // seconds.
            if (state == MeleeState.Recover && RightTriggerDownStart != -1)
            {
                if (attackStart + attackDuration + REVERSE_WINDOW > BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    state = MeleeState.ReverseCharge;
                }
            }

            // Release phases end once attackDuration has passed. The early return means the
            // recover check waits until the next tick.
            if (InReleaseState())
            {
                if (attackStart + attackDuration < BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    state = state == MeleeState.Release ? MeleeState.Recover : MeleeState.ReverseRecover;
                    return;
                }
            }

            // Recovery lasts a further recoverDuration after the release ends, and then the slot
            // is Idle again.
            if (InRecoverState())
            {
                if (attackStart + attackDuration + recoverDuration < BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    state = MeleeState.Idle;
                }
            }
        }

        private bool InReleaseState()
        {
            return state == MeleeState.Release || state == MeleeState.ReverseRelease;
        }

        private bool InRecoverState()
        {
            return state == MeleeState.Recover || state == MeleeState.ReverseRecover;
        }

        /// <summary>
        /// Adds the swing phases to the base check, so a release cannot start a new swing
        /// mid-release or mid-recovery.
        /// </summary>
        protected override bool HasLastAttackFinished()
        {
            // First check that we are not currently making an attack.
            return base.HasLastAttackFinished() && !InRecoverState() && !InReleaseState();
        }

        /// <summary>
        /// Stamps the start time, picks Release after a normal Charge and ReverseRelease from any
        /// other state, and freezes the facing so the sweep and hit checks keep their direction if
        /// the player turns.
        /// </summary>
        protected override void ReactToChargeRelease(PlayerEntity parent)
        {
            // If no attack is in progress, start an attack.
            if (HasLastAttackFinished())
            {
                attackStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                state = state == MeleeState.Charge ? MeleeState.Release : MeleeState.ReverseRelease;
                playerStartAttackFacingDirection = parent.MovementComp.FacingDirection;
                AttackStrengthMultiplier = this.GetStrengthMultiplier();
            }
        }

        /// <summary>
        /// Only the first call records the press time, so repeated calls while held keep measuring
        /// the charge from the original press.
        /// </summary>
        internal void PullbackWeapon()
        {
            if (RightTriggerDownStart == -1)
            {
                RightTriggerDownStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                state = MeleeState.Charge;
            }
        }

        /// <summary>
        /// Starts a swing like ReactToChargeRelease but without the finished-attack check, and
        /// clears the held-trigger time.
        /// </summary>
        internal void Attack(MovementComponent moveComp, ScriptSimBase sim)
        {
            attackStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
            state = state == MeleeState.Charge ? MeleeState.Release : MeleeState.ReverseRelease;
            RightTriggerDownStart = -1;
            playerStartAttackFacingDirection = moveComp.FacingDirection;
            AttackStrengthMultiplier = this.GetStrengthMultiplier();
        }

        /// <summary>
        /// Angle = facing angle minus CHARGE_ANGLE, plus stateMultiplier times (STARTING_ANGLE + 60
        /// times strength). Release phases use the facing frozen at swing start; the other phases
        /// follow the live facing.
        /// </summary>
        private float GetMeleeChargeAngle(MovementComponent moveComp)
        {
            float meleeAngle = 0;
            if (state == MeleeState.Release)
            {
                // Attacking
                meleeAngle = VectorMath.GetAngleForVectorInDegrees(playerStartAttackFacingDirection) - CHARGE_ANGLE;
            }
            else if (state == MeleeState.ReverseRelease)
            {
                meleeAngle = VectorMath.GetAngleForVectorInDegrees(playerStartAttackFacingDirection) - CHARGE_ANGLE;
            }
            else if (state == MeleeState.Charge || state == MeleeState.Idle || state == MeleeState.Recover)
            {
                // Aiming & In Animation recovery
                meleeAngle = VectorMath.GetAngleForVectorInDegrees(moveComp.FacingDirection) - CHARGE_ANGLE;
            }
            else
            {
                // Reverse recovery
                meleeAngle = VectorMath.GetAngleForVectorInDegrees(moveComp.FacingDirection) - CHARGE_ANGLE;
            }

            float stateMultiplier = 0;
            if (state == MeleeState.Release || state == MeleeState.ReverseRelease)
            {
                // Attacking
                stateMultiplier = (float)(((BaseGame.gametime.TotalGameTime.TotalSeconds - attackStart) / attackDuration) - attackDuration);
                if (state == MeleeState.ReverseRelease)
                {
                    stateMultiplier *= -1;
                }
            }
            else if (state == MeleeState.Recover)
            {
                // Attack Recover            
                stateMultiplier = -1 * (float)(((BaseGame.gametime.TotalGameTime.TotalSeconds - (attackStart + attackDuration)) / recoverDuration) - recoverDuration);
            }
            else if (state == MeleeState.ReverseRecover)
            {
                // With both durations at 0.5 this moves from -1.0 at the start of reverse recovery
                // to -0.5 at its end.
                stateMultiplier = (float)(-attackDuration - ((1 - (BaseGame.gametime.TotalGameTime.TotalSeconds - (attackStart + attackDuration)) / recoverDuration) * recoverDuration));
            }
            else if (state == MeleeState.Idle)
            {
                // Idle and Charge rest at -attackDuration, the point where a Release sweep begins;
                // ReverseCharge rests at +attackDuration, where a Release sweep ends.
                stateMultiplier = (float)-attackDuration;
            }
            else if (state == MeleeState.Charge)
            {
                //Charging for the attack
                stateMultiplier = (float)-attackDuration;
            }
            else if (state == MeleeState.ReverseCharge)
            {
                //Charging for the attack
                stateMultiplier = (float)attackDuration;
            }

            // A stronger charge widens the arc by 60 degrees per unit of strength multiplier.
            float attackMultiplier = (float)GetStrengthMultiplier() * 60;

            meleeAngle += stateMultiplier * (STARTING_ANGLE + attackMultiplier);

            return meleeAngle;
        }
    }
}
