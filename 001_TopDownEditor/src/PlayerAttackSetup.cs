/*
 * Drives the player's melee combo and a simple ranged projectile during combat. PlayerAttackSetup
 * is a three-stage state machine: InitAttack enters the first stage, and Update advances that
 * stage's animation and lands its hits when the animation ends. A short follow-up window then
 * opens, in which another attack press chains to the next stage; otherwise the state returns to
 * Idle. Stamina is read and written directly on the shared player object, spent one point per
 * stage and regained slowly over time. RangedProjectile moves an 8x8 box until it overlaps any of
 * four combat positions.
 */
namespace TopDownEditor
{
    using MonoProtoFramework;
    using Microsoft.Xna.Framework;

    public class RangedProjectile
    {
        public Rectangle projectile = new Rectangle(0, 0, 8, 8);
        public Vector2 projectileloc;
        public Vector2 projectilevelocity;

        /// <summary>
        /// A zero velocity marks the projectile as inactive. While active it moves two steps per
        /// update, and the second step is skipped if the first one hit.
        /// </summary>
        internal void Update(HybridCombat combat)
        {
            if (projectilevelocity != default(Vector2))
            {
                UpdateProjectile(combat);
                if (projectilevelocity != default(Vector2))
                {
                    UpdateProjectile(combat);
                }
            }
        }

        private void UpdateProjectile(HybridCombat combat)
        {
            projectileloc += projectilevelocity;
            // The float position is kept separately and truncated into the rectangle, so sub-pixel
            // velocity still adds up over time.
            projectile.X = (int)projectileloc.X;
            projectile.Y = (int)projectileloc.Y;

            // Overlapping any of the four positions stops the projectile.
            if (combat.YCombatPosition.HasProjectileHit(projectile))
            {
                projectilevelocity = new Vector2();
            }
            if (combat.XCombatPosition.HasProjectileHit(projectile))
            {
                projectilevelocity = new Vector2();
            }
            if (combat.ACombatPosition.HasProjectileHit(projectile))
            {
                projectilevelocity = new Vector2();
            }
            if (combat.BCombatPosition.HasProjectileHit(projectile))
            {
                projectilevelocity = new Vector2();
            }
        }

        internal void Draw(BaseGame game)
        {
            if (projectilevelocity != default(Vector2))
            {
                game.DrawColoredRectangle(projectile, Color.Orange);
            }
        }
    }

    class PlayerAttackSetup
    {
        private static int STAMINA_REFRESH_RATE = 200;
        /// <summary>
        /// Counts down once per update. Stamina rises by one once the tick drops below zero, which
        /// takes 201 updates from the reset value of 200.
        /// </summary>
        private int staminaRefreshTick = STAMINA_REFRESH_RATE;

        private static int TIME_PER_ANIM_FRAME = 7;

        enum AttackState
        {
            Idle,
            Attack1,
            Attack2,
            Attack3
        }

        int startSpriteFrame = 18534;
        AttackState currentState;

        int tillNextAnimFrame = TIME_PER_ANIM_FRAME;
        int animFrame;
        /// <summary>
        /// -1 means the follow-up window has not opened for the current stage. SetState resets it,
        /// so each stage's hits land only once.
        /// </summary>
        double followupWindowStart = -1;
        /// <summary>
        /// Seconds of game time after a stage ends during which an attack press chains to the next
        /// stage.
        /// </summary>
        private double FOLLOW_UP_DURATION = 0.3;

        MappingLookup activemapping;

        public CombatPosition attackingPosition;

        /// <summary>
        /// Passes through to the player's stamina, so every read and write here uses the player
        /// object's own value.
        /// </summary>
        int playerStamina
        {
            get { return GameStatePlayGame.player.stamina; }
            set { GameStatePlayGame.player.stamina = value; }
        }

        public void Update()
        {
            staminaRefreshTick--;
            if (staminaRefreshTick < 0)
            {
                IncreaseStamina();
                staminaRefreshTick = STAMINA_REFRESH_RATE;
            }

            switch (currentState)
            {
                case AttackState.Idle:
                    break;
                case AttackState.Attack1:
                    // The expiry check runs first. HasFinishedFollowupChance is false while the
                    // window is unopened, so the first finished update falls into the next branch
                    // and opens the window.
                    if (HasFinishedAnim() && HasFinishedFollowupChance())
                    {
                        SetState(AttackState.Idle);
                    }
                    else if (HasFinishedAnim())
                    {
                        // Runs once per stage: it records the window start, shakes the screen and
                        // hits the target position.
                        if (followupWindowStart == -1)
                        {
                            followupWindowStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                            GameStatePlayGame.player.Screenshake(GameStatePlayGame.DEFENCE_SHAKE_DURATION, GameStatePlayGame.DEFENCE_SHAKE_DURATION / 2);
                            attackingPosition.Hit();
                        }
                        if (IsAttackKeyJustDown() && HasStamina())
                            SetState(AttackState.Attack2);
                    }
                    else
                    {
                        UpdateAnimFrameProgress();
                    }
                    break;
                case AttackState.Attack2:
                    if (HasFinishedAnim() && HasFinishedFollowupChance())
                    {
                        SetState(AttackState.Idle);
                    }
                    else if (HasFinishedAnim())
                    {
                        if (followupWindowStart == -1)
                        {
                            followupWindowStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                            GameStatePlayGame.player.Screenshake(GameStatePlayGame.DEFENCE_SHAKE_DURATION, GameStatePlayGame.DEFENCE_SHAKE_DURATION / 2);
                            attackingPosition.Hit();
                        }
                        if (IsAttackKeyJustDown() && HasStamina())
                            SetState(AttackState.Attack3);
                    }
                    else
                    {
                        UpdateAnimFrameProgress();
                    }
                    break;
                case AttackState.Attack3:
                    if (HasFinishedAnim() && HasFinishedFollowupChance())
                    {
                        SetState(AttackState.Idle);
                    }
                    else if (HasFinishedAnim())
                    {
                        if (followupWindowStart == -1)
                        {
                            followupWindowStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                            // The last stage shakes for the full duration instead of half, and
                            // hits twice.
                            GameStatePlayGame.player.Screenshake(GameStatePlayGame.DEFENCE_SHAKE_DURATION, GameStatePlayGame.DEFENCE_SHAKE_DURATION);
                            attackingPosition.Hit();
                            attackingPosition.Hit(); // yeah 2 hits at the end :)
                        }
                        // Chaining from the third stage returns to the first, so a combo continues
                        // as long as presses land in time and stamina remains.
                        if (IsAttackKeyJustDown() && HasStamina())
                            SetState(AttackState.Attack1);
                    }
                    else
                    {
                        UpdateAnimFrameProgress();
                    }
                    break;
            }
        }

        public void IncreaseStamina()
        {
            if (playerStamina < GameStatePlayGame.player.MAX_STAMINA)
                playerStamina++;
        }

        /// <summary>
        /// Advances one animation frame every 7 updates. The first stage needs 4 frames, so it runs
        /// about 28 updates before its hit.
        /// </summary>
        private void UpdateAnimFrameProgress()
        {
            tillNextAnimFrame--;
            if (tillNextAnimFrame <= 0)
            {
                tillNextAnimFrame = TIME_PER_ANIM_FRAME;
                animFrame++;
            }
        }

        private bool IsAttackKeyJustDown()
        {
            // Either the stage's key mapping or a fresh left mouse click counts as an attack
            // press.
            return GameStatePlayGame.keybindings.IsMappingJustDown(activemapping) || BaseGame.mouseInput.MouseLeftButtonJustPressed;
        }

        private void SetState(AttackState newstate)
        {
            // Each attack stage spends one stamina point on entry, while Idle costs nothing.
            // startSpriteFrame is the base value that animFrame is added to when drawing.
            switch (newstate)
            {
                case AttackState.Idle:
                    startSpriteFrame = 18510;
                    break;
                case AttackState.Attack1:
                    startSpriteFrame = 18534;
                    playerStamina--;
                    break;
                case AttackState.Attack2:
                    startSpriteFrame = 18538;
                    playerStamina--;
                    break;
                case AttackState.Attack3:
                    startSpriteFrame = 18606;
                    playerStamina--;
                    break;
            }
            animFrame = 0;
            followupWindowStart = -1;
            currentState = newstate;
        }

        private bool HasStamina()
        {
            return this.playerStamina > 0;
        }

        private bool HasFinishedFollowupChance()
        {
            if (followupWindowStart != -1)
                return followupWindowStart + FOLLOW_UP_DURATION < BaseGame.gametime.TotalGameTime.TotalSeconds;

            return false;
        }

        private bool HasFinishedAnim()
        {
            // Frames needed per stage are 4, 3 and 7. Idle never counts as finished.
            switch (currentState)
            {
                case AttackState.Attack1:
                    return animFrame >= 4;
                case AttackState.Attack2:
                    return animFrame >= 3;
                case AttackState.Attack3:
                    return animFrame >= 7;
            }
            return false;
        }

        public void DrawStaminaBar(BaseGame game)
        {
            Rectangle rec = new Rectangle(50, BaseGame.GameWindowHeight - 120, 120, 20);

            game.DrawColoredRectangle(rec, Color.White);

            // The green fill shows progress toward the next stamina point, not the stamina total.
            // With the tick at 100, the inner width is 116 * 100/200 = 58 pixels.
            game.DrawColoredRectangle(new Rectangle(rec.X + 2, rec.Y + 2, (int)((rec.Width - 4) * ((float)(STAMINA_REFRESH_RATE - staminaRefreshTick) / (float)STAMINA_REFRESH_RATE)), rec.Height - 4), Color.Green);
        }

        public void Draw(BaseGame game)
        {
            // The sprite is drawn at twice its source size, offset 64 pixels up and left of the
            // attacked position. The small green square marks when a follow-up press is allowed.
            Point pos = new Point(attackingPosition.position.X - 64, attackingPosition.position.Y - 64);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(startSpriteFrame + animFrame),
                new Rectangle(pos, BaseGame.allSprites.GetExpandedSprite(startSpriteFrame + animFrame).sourceSize * new Point(2)),
                Color.White);

            if (HasFinishedAnim() && !HasFinishedFollowupChance())
            {
                game.DrawColoredRectangle(new Rectangle(pos, new Point(16)), Color.Green);
            }
        }

        /// <summary>
        /// Starts a combo directly in the first stage and spends one stamina point. No stamina
        /// check is made here.
        /// </summary>
        internal void InitAttack(CombatPosition attackingPosition, MappingLookup mapping)
        {
            this.attackingPosition = attackingPosition;
            this.activemapping = mapping;
            SetState(AttackState.Attack1);
        }

        internal bool HasAttackEnded()
        {
            // currentState begins as Idle, the enum's zero value, so this is true before any
            // InitAttack.
            return this.currentState == AttackState.Idle;
        }
    }
}
