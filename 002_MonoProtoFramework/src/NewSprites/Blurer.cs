using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// Blurs the game world behind the UI. A screen asks for a mode (Request, each frame it is
    /// shown); the blur eases in and out at the mode's speed and BaseGame's blur pass is on while
    /// it is more than half in.
    /// </summary>
    public static class Blurer
    {
        public enum Modes
        {
            /// <summary>No blur.</summary>
            None,
            /// <summary>A light blur.</summary>
            Subtle,
            Standard,
            /// <summary>Eases in faster.</summary>
            Quick,
            /// <summary>The strongest blur.</summary>
            Intense,
            /// <summary>Full at once, without easing.</summary>
            Constant,
        }

        private const float EASE_STEP = 0.08f;

        /// <summary>The mode asked for this frame.</summary>
        public static Modes Mode = Modes.None;
        /// <summary>How far the blur is in, 0..1.</summary>
        public static float Amount { get; private set; }

        private static Modes requested = Modes.None;
        private static bool requestedThisFrame;
        private static bool blurring;

        /// <summary>
        /// Asks for a mode for this frame; the strongest asked for wins.
        /// </summary>
        public static void Request(Modes mode)
        {
            if (!requestedThisFrame || mode > requested)
                requested = mode;
            requestedThisFrame = true;
        }

        /// <summary>
        /// Once a frame (the Renderer calls it): eases Amount towards the mode and switches the blur
        /// pass when it crosses half way.
        /// </summary>
        public static void Update()
        {
            Mode = requestedThisFrame ? requested : Modes.None;
            requestedThisFrame = false;
            float target = Mode == Modes.None ? 0 : 1;
            if (Mode == Modes.Constant)
                Amount = target;
            else
            {
                float step = Mode == Modes.Quick ? EASE_STEP * 3 : EASE_STEP;
                Amount = Amount < target ? MathHelper.Min(target, Amount + step) : MathHelper.Max(target, Amount - step);
            }
            // Only a change is passed on, so the older screens that switch the blur themselves keep it.
            if ((Amount > 0.5f) != blurring)
            {
                blurring = !blurring;
                BaseGame.EnableBlur = blurring;
            }
        }
    }
}
