/*
 * Moves a drawn point in one of two modes. Without a trajectory, Update adds velocity times each
 * frame's elapsed time and rounds the draw position to whole pixels. After StartTrajectory, the
 * draw position is computed in closed form from total game time through a Displacement2D under +Y
 * gravity and is added to the fixed launch location. With stopping enabled, crossing YZero ends
 * the flight and makes the landing point the new resting location.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework {
    /// <summary>
    /// This is so you can dead-reckon its trajectory before drawing it. It is smoother to go 
    /// straight to draw position without needing to update the whole level.
    /// </summary>
    public class ObjectWithTrajectory {
        Vector2 location;
        Vector2 velocity; //This is the INITIAL velocity.
        Vector2 drawlocation;

        bool stopAtYZero = false;
        Displacement2D motion = null;
        int YZero=0;

        public ObjectWithTrajectory(Vector2 loc, Vector2 vel, int ybounds) {
            location = loc;
            velocity = vel;
            YZero = ybounds;
            drawlocation = new Vector2();
        }

        public void StartTrajectory(GameTime gametime, bool stop_at_y_zero) {
            // Gravity comes from debugmanager.SyncVariable under "Gravity" with 9.8f supplied. The
            // launch time is captured here, so the arc starts from this call.
            motion = new Displacement2D(velocity, new Vector2(0, BaseGame.debugmanager.SyncVariable("Gravity", 9.8f)), gametime.TotalGameTime.TotalSeconds);
            stopAtYZero = stop_at_y_zero;
        }

        /// <summary>
        /// This checks the stored location, which stays at the launch point while a trajectory
        /// runs.
        /// </summary>
        public bool IsOnScreen(int Width, int Height) {
            if (location.X > Width) return false;
            if (location.X < 0) return false;
            if (location.Y > Height) return false;
            if (location.Y < 0) return false;
            return true;
        }

        public virtual void Update(GameTime gametime) {
            if (motion == null) {
                Vector2 velocitychange = velocity * (float)gametime.ElapsedGameTime.TotalSeconds;
                location = location + velocitychange;
                drawlocation.X = (int)location.X;
                drawlocation.Y = (int)location.Y;
            } else {
                Vector2 changeParabolic = motion.GetChangeInPosition(gametime.TotalGameTime.TotalSeconds);
                this.drawlocation.X = this.location.X + changeParabolic.X;
                this.drawlocation.Y = this.location.Y + changeParabolic.Y;
                // Gravity acts along +Y, so a falling object crosses YZero by exceeding it.
                // Clearing motion and velocity returns Update to the linear branch with the object
                // at rest.
                if (stopAtYZero && drawlocation.Y > YZero) {
                    location = drawlocation;
                    velocity.X = 0.0f; velocity.Y = 0.0f;
                    motion = null;
                }
            }
        }

        public virtual void Draw(GameTime gametime, BaseGame game) {
            game.DrawBackgroundTexture(0, drawlocation, new Rectangle(200, 100, 5, 5), Color.White);
        }

        public override string ToString() {
            return "Entity";
        }
    }
}
