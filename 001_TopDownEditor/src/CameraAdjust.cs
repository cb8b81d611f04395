using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Takes the camera away from the player to a point and back. While nothing is set the camera
    /// follows the player as usual and its position is remembered as the last non-cutscene one.
    /// </summary>
    public class CameraAdjust
    {
        /// <summary>
        /// Share of the remaining distance moved each frame while smoothing.
        /// </summary>
        private const float SMOOTH_RATE = 0.08f;

        public Vector2 ActualCameraPosition;
        public Vector2 LastNonCutsceneCameraPosition;
        private Vector2? target;
        private bool returning;
        private float rate = SMOOTH_RATE;

        public bool Active
        {
            get { return target.HasValue; }
        }

        /// <summary>
        /// Glides the camera from where it is to the point and holds it there.
        /// </summary>
        public void SmoothAway(Point point)
        {
            if (!target.HasValue)
                ActualCameraPosition = BaseGame.camera.MidPoint;
            target = point.ToVector2();
            returning = false;
            rate = SMOOTH_RATE;
        }

        /// <summary>
        /// Glides the camera back to the point (the player's view) over about seconds, then lets
        /// it follow the player again.
        /// </summary>
        public void SmoothBack(Point point, float seconds)
        {
            if (!target.HasValue)
                ActualCameraPosition = BaseGame.camera.MidPoint;
            target = point.ToVector2();
            returning = true;
            // About 99% of the way in seconds at 60 frames a second.
            rate = MathHelper.Clamp(4.6f / (60f * seconds), 0.01f, 1f);
        }

        /// <summary>
        /// Jumps straight to the point and stops any adjustment.
        /// </summary>
        public void CutToSource(Point point)
        {
            target = null;
            ActualCameraPosition = point.ToVector2();
            BaseGame.camera.SetNewMidPoint(point.X, point.Y);
        }

        public void Update()
        {
            if (!target.HasValue)
            {
                LastNonCutsceneCameraPosition = BaseGame.camera.MidPoint;
                return;
            }
            ActualCameraPosition = Vector2.Lerp(ActualCameraPosition, target.Value, rate);
            if (returning && Vector2.Distance(ActualCameraPosition, target.Value) < 1f)
                target = null;
            BaseGame.camera.SetNewMidPoint((int)ActualCameraPosition.X, (int)ActualCameraPosition.Y);
        }
    }
}
