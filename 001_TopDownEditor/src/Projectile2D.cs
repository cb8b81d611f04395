/*
 * Moves a projectile in a straight line, slowing over a life of attackDuration seconds, and leaves
 * debris where it stops. Update advances it on each call until that time runs out, and
 * HitSomething ends it early at its current spot. Both add debris and clear IsMoving.
 */
namespace TopDownEditor
{
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;

    class Projectile2D
    {
        public Rectangle ProjectilePosition;
        /// <summary>
        /// The float position carries the fractions that the integer rectangle drops when it is
        /// truncated.
        /// </summary>
        public Vector2 AccuratePosition;

        double attackStart;
        double attackDuration = 1.0;
        double attackStrengthMultiplier;

        public Vector2 FacingDirection;
        
        public bool IsMoving = true;
        public ScriptSimBase parent;

        public Projectile2D(Rectangle projectilePosition, Vector2 facedir, double attackStrengthMultiplier, ScriptSimBase sim)
        {
            parent = sim;
            ProjectilePosition = projectilePosition;
            AccuratePosition = new Vector2(projectilePosition.X, projectilePosition.Y);
            FacingDirection = facedir;
            this.attackStrengthMultiplier = attackStrengthMultiplier;
            this.attackStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public void Update()
        {
            // Movement happens per call and is not scaled by frame time.
            Vector2 change = GetRangedAttackChange();
            AccuratePosition += change;
            ProjectilePosition.X = (int)AccuratePosition.X;
            ProjectilePosition.Y = (int)AccuratePosition.Y;

            if (attackStart + attackDuration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                GameStatePlayGame.currentMap.AddDebris(
                    ProjectilePosition,
                    VectorMath.ConvertAngleToRadians(VectorMath.GetAngleForVectorInDegrees(change, false)),
                    1414,
                    true);
                IsMoving = false;
            }
        }
        public void HitSomething()
        {
            GameStatePlayGame.currentMap.AddDebris(
                    ProjectilePosition,
                    VectorMath.ConvertAngleToRadians(VectorMath.GetAngleForVectorInDegrees(FacingDirection, false)),
                    1414,
                    true);
            IsMoving = false;
        }

        public void Draw(BaseGame game)
        {
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(1414), ProjectilePosition, Color.White, VectorMath.GetAngleForVectorInDegrees(FacingDirection, false));
        }

        /// <summary>
        /// Speed falls from 6 to 2 over the life, plus (multiplier - 1) * 10, so a multiplier of
        /// 1.2 gives 8 at launch and 4 at the end. The direction is used as given, so its length
        /// scales the step too.
        /// </summary>
        Vector2 GetRangedAttackChange()
        {
            Vector2 change = new Vector2();
            float percent = (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - attackStart) / attackDuration);
            float power = (float)(attackStrengthMultiplier - 1.0) * 10f;
            change.X += FacingDirection.X * (6.0f - (percent * 4.0f) + power);
            change.Y += FacingDirection.Y * (6.0f - (percent * 4.0f) + power);
            return change;
        }
    }
}
