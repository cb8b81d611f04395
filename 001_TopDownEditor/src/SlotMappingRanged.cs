/*
 * Handles a ranged weapon slot: holding the trigger records a start time that drives the pullback
 * preview, and releasing launches a projectile tracked in projectilePosition. ReactToChargeRelease
 * stamps attackStart, puts the projectile at the player's centre and picks a strength tier from
 * the hold time. SpecificUpdate then moves the projectile each tick with GetRangedAttackChange
 * until it hits something or attackDuration runs out, which leaves debris. PullbackBow and Fire
 * form a separate path that hands a Projectile2D to the game state instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class SlotMappingRanged : SlotMappingBase
    {
        /// <summary>
        /// In-slot projectile box, 25 by 5; its X and Y move each tick and it is drawn rotated to
        /// the facing captured at release.
        /// </summary>
        protected Rectangle projectilePosition = new Rectangle(0, 0, 25, 5);

        /// <summary>
        /// Set on release and cleared on a hit or a timeout; it gates projectile movement,
        /// projectile drawing and the longer fire animation.
        /// </summary>
        private bool rangedAttackInProgress;
        /// <summary>
        /// Passed to CheckForHits; protected so subclasses can fire projectiles that do no damage.
        /// </summary>
        protected bool CauseDamage = true;
        private static int ANIMATION_FRAME_FRAMES = 5;
        private int TillNextAnimationFrame = ANIMATION_FRAME_FRAMES;
        private int RangedSprite = 25095;
        private int FrameInAnimation;
        private static int END_FIRE_ANIM = 12;
        private static int HOLD_FIRE_ANIM = 8;
        /// <summary>
        /// Extra pullback distance added at one unit per 1/BowPullbackMax seconds held; it reaches
        /// this cap after one second.
        /// </summary>
        private float BowPullbackMax = 20;

        public SlotMappingRanged()
            : base()
        {
            Init();
        }

        public SlotMappingRanged(string name, int inSprite)
            : base(name, inSprite)
        {
            Init();
        }

        internal override string GetRightBumperAction()
        {
            return "";
        }

        internal override string GetRightTriggerAction()
        {
            return "Draw";
        }

        /// <summary>
        /// Virtual so subclasses can change the ability type or add setup; both constructors call
        /// it.
        /// </summary>
        protected virtual void Init()
        {
            type = AbilityType.Ranged;
        }

        public override void Draw(BaseGame game, PlayerEntity parent)
        {
            float angleDir = VectorMath.GetAngleForVectorInDegrees(parent.MovementComp.FacingDirection);

            // The body sprite is drawn only while SpecificUpdate has set OverridePlayerDraw;
            // facing right reuses the left sprite drawn horizontally flipped.
            if (parent.ActionComponent.OverridePlayerDraw)
            {
                parent.DrawShadow(game);
                bool flipped = false;
                int SpriteID = 30028;

                if (angleDir >= 135 && angleDir <= 225)
                {
                    //left
                    SpriteID = 30028;
                }
                else if (angleDir >= 315 || angleDir <= 45)
                {
                    //right

                    flipped = true;
                    SpriteID = 30028;
                }
                else if (angleDir > 225 && angleDir < 315)
                {
                    //up
                    SpriteID = 30020;
                }
                else if (angleDir > 45 && angleDir < 135)
                {
                    //down
                    SpriteID = 30012;
                }

                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(SpriteID), parent.MovementComp.Location,
                                Color.White, flipped);

                // Aim guide while held: subtracting the backward pullback puts the end point ahead
                // of the player. For example, after 0.5 seconds held the extra pullback is 10, so
                // the guide reaches 50 units along the facing.
                if (RightTriggerDownStart != -1)
                {
                    Vector2 vectorForArrow = parent.MovementComp.Centre - GetPullbackOfBow(parent.MovementComp);
                    game.DrawLine(Color.Black * 0.40f, parent.MovementComp.Centre, vectorForArrow, 2);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25088), vectorForArrow,
                                    Color.White * 0.40f, angleDir, new Vector2(16, 16));
                }
            }
            // The projectile in flight is drawn even when the player's draw is not overridden,
            // with a red line back to the player in debug mode.
            if (rangedAttackInProgress)
            {
                if (GameStatePlayGame.DrawDebug)
                {
                    game.DrawLine(Color.Red, parent.MovementComp.Centre, new Vector2(projectilePosition.X, projectilePosition.Y), 2f);
                }

                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(RangedSprite), projectilePosition,
                                Color.White, VectorMath.GetAngleForVectorInDegrees(playerStartAttackFacingDirection));
            }
        }

        /// <summary>
        /// Overload with no player entity: shows the projectile in flight, or else a
        /// charge-coloured 8 by 40 bar placed with GetPositionOnCircle at radius 20 around the
        /// pulled-back point.
        /// </summary>
        public void Draw(BaseGame game, MovementComponent moveComp)
        {
            float angleDir = VectorMath.GetAngleForVectorInDegrees(moveComp.FacingDirection);

            if (rangedAttackInProgress)
            {
                if (GameStatePlayGame.DrawDebug)
                {
                    game.DrawLine(Color.Red, moveComp.Centre, new Vector2(projectilePosition.X, projectilePosition.Y), 2f);
                }

                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(RangedSprite), projectilePosition,
                                Color.White, VectorMath.GetAngleForVectorInDegrees(playerStartAttackFacingDirection));
            }
            else
            {
                Vector2 offsetPosition = new Vector2();
                offsetPosition = VectorMath.GetPositionOnCircle(moveComp.Centre + GetPullbackOfBow(moveComp), angleDir, 20);
                game.DrawColoredRectangle(new Rectangle((int)offsetPosition.X, (int)offsetPosition.Y, 8, 40), GetChargeColor(), angleDir - 90, new Vector2(0, 0));
            }

        }

        protected override void SpecificUpdate(PlayerEntity parent)
        {
            // The projectile moves before the animation step, so a hit or timeout this tick
            // already switches the frame limit back.
            if (rangedAttackInProgress)
            {
                UpdateRangedAttackProgress(parent);
            }

            if (RightTriggerDownStart != -1 || rangedAttackInProgress)
            {
                parent.ActionComponent.OverridePlayerDraw = true;
                TillNextAnimationFrame--;
                if (TillNextAnimationFrame <= 0)
                {
                    // Frames advance up to HOLD_FIRE_ANIM while drawing the bow and up to
                    // END_FIRE_ANIM in flight, one frame per ANIMATION_FRAME_FRAMES ticks, then
                    // hold.
                    if (FrameInAnimation < (rangedAttackInProgress ? END_FIRE_ANIM : HOLD_FIRE_ANIM))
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

        private Vector2 GetPullbackOfBow(MovementComponent moveComp)
        {
            // The base offset is 40 units behind the facing. While held, up to BowPullbackMax more
            // is added, so 0.5 seconds gives 40 + 10 = 50.
            Vector2 pullback = moveComp.FacingDirection * -40;
            if (RightTriggerDownStart == -1)
            {
                return pullback;
            }

            return pullback + (-(moveComp.FacingDirection * Math.Min(BowPullbackMax, (float)(BowPullbackMax * (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart)))));
        }

        protected override void ReactToChargeRelease(PlayerEntity parent)
        {
            // If no attack is in progress, start an attack.
            if (HasLastAttackFinished())
            {
                // The base check stops a second shot from starting while one is already tracked.
                SoundManager.PlaySound("SlingshotFire", -1);
                attackStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                rangedAttackInProgress = true;
                projectilePosition.X = (int)parent.MovementComp.Centre.X;
                projectilePosition.Y = (int)parent.MovementComp.Centre.Y;
                playerStartAttackFacingDirection = parent.MovementComp.FacingDirection;
                // Strength tiers checked from the longest hold down, each returning early. For
                // example, a 0.6 second hold skips the first test and gets 1.5; 0.2 seconds or
                // less gets 1.
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 1)
                {
                    AttackStrengthMultiplier = 2;
                    return;
                }
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 0.50)
                {
                    AttackStrengthMultiplier = 1.5;
                    return;
                }
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 0.2)
                {
                    AttackStrengthMultiplier = 1.2;
                    return;
                }
                AttackStrengthMultiplier = (1);
            }
        }

        private void UpdateRangedAttackProgress(PlayerEntity parent)
        {
            // The per-tick change is truncated to whole pixels before it moves the projectile.
            Vector2 changeForFrame = GetRangedAttackChange();
            projectilePosition.X += (int)changeForFrame.X;
            projectilePosition.Y += (int)changeForFrame.Y;

            // Timing out takes priority: the projectile becomes debris at its last position,
            // turned to the angle of its last move, and no hit test runs on that tick.
            if (attackStart + attackDuration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                GameStatePlayGame.AddDebris(this.projectilePosition, VectorMath.ConvertAngleToRadians(VectorMath.GetAngleForVectorInDegrees(changeForFrame)), RangedSprite);
                rangedAttackInProgress = false;
            }
            else if (parent.parent.CheckForHits(projectilePosition, playerStartAttackFacingDirection, null, CauseDamage))
            {
                rangedAttackInProgress = false;
            }
        }

        /// <summary>
        /// Per-tick speed along the frozen facing is 10 - 4 times the elapsed fraction + 10 times
        /// (strength - 1). At strength 1.5 and halfway through, that is 10 - 2 + 5 = 13 before
        /// truncation.
        /// </summary>
        private Vector2 GetRangedAttackChange()
        {
            Vector2 totalChange = new Vector2();
            float timeStamp = (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - attackStart) / attackDuration);
            float attackMultiplier = (float)((AttackStrengthMultiplier - 1) * 10);
            totalChange.X += (int)(playerStartAttackFacingDirection.X * (10 - (timeStamp * 4) + attackMultiplier));
            totalChange.Y += (int)(playerStartAttackFacingDirection.Y * (10 - (timeStamp * 4) + attackMultiplier));
            return totalChange;
        }

        internal void PullbackBow()
        {
            // Only the first call stores the press time, so the hold is measured from the original
            // press.
            if (RightTriggerDownStart == -1)
            {
                RightTriggerDownStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
            }
        }

        /// <summary>
        /// Clears the held time and spawns a separate Projectile2D at the player's centre with the
        /// live facing and current strength; rangedAttackInProgress is left unchanged.
        /// </summary>
        internal void Fire(MovementComponent movecomp, ScriptSimBase sim)
        {
            RightTriggerDownStart = -1;
            projectilePosition.X = (int)movecomp.Centre.X;
            projectilePosition.Y = (int)movecomp.Centre.Y;
            GameStatePlayGame.AddProjectile(
                new Projectile2D(projectilePosition, movecomp.FacingDirection, AttackStrengthMultiplier, sim)
            );
        }
    }
}
