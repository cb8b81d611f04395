using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Animations in and out, shaking and bouncing. An animation moves, scales and fades the
    /// element (and so its whole subtree) about its laid-out place; it never changes Offset.
    /// </summary>
    public partial class UIElementBase
    {
        /// <summary>Frames an animation of speed 1 takes.</summary>
        const float AnimationFrames = 30f;
        /// <summary>Pixels one unit of an animation's amount moves the element.</summary>
        const float AnimationUnit = 16f;

        float animAlpha = 1f;
        Vector2 animScale = Vector2.One;
        Vector2 animOffset = Vector2.Zero;

        AnimationTypes animType;
        bool animOut, animRunning, animatedOut;
        float animSpeed, animAmount, animDelay, animProgress;
        bool animDestroyOnComplete, animCloseRootOnComplete;
        Action animCallback;
        string animSound;

        /// <summary>Called once when the running animation finishes.</summary>
        public Action actionOnAnimationFinish;

        /// <summary>What the element's animation is doing.</summary>
        public enum Animations { None, Appearing, Disappearing, Closing, ClosingCornerUpRight = Closing }

        public Animations Animation
        {
            get
            {
                if (!animRunning) return Animations.None;
                if (!animOut) return Animations.Appearing;
                return Root != null && Root.Closing ? Animations.Closing : Animations.Disappearing;
            }
        }

        /// <summary>An animation in or out is running (or waiting out its delay).</summary>
        public bool Animating { get { return animRunning; } }
        /// <summary>Eased progress of the running animation, 0 to 1 (1 when none runs).</summary>
        public float AnimateLerp { get; private set; } = 1f;
        /// <summary>How far the running animation has moved the element from its place.</summary>
        public Vector2 AnimateOffset { get { return animOffset; } }
        /// <summary>Opacity the running animation gives the element.</summary>
        public float AnimateAlpha { get { return animAlpha; } }
        /// <summary>How much the running animation's scale adds to the element's size.</summary>
        public Vector2 AnimateSizeOffset { get { return Offset.Size.ToVector2() * (animScale - Vector2.One); } }

        AnimationTypes closeAnimation = AnimationTypes.None;
        float closeSpeed = 1, closeAmount = 1;
        Action closeCallback;

        /// <summary>
        /// Brings the element into place: speed scales the pace (1 is half a second), amount the
        /// distance or size, delay waits that many frames first. onlyIfOut does nothing unless the
        /// element was animated out (so it can be called every frame). The callback runs and the
        /// sound plays when the animation finishes and starts.
        /// </summary>
        public UIElementBase AnimateIn(AnimationTypes type, float speed = 1f, float amount = 1f, float delay = 0f, bool onlyIfOut = false, Action callback = null, string sound = null)
        {
            if (onlyIfOut && !animatedOut && !(animRunning && animOut)) return this;
            StartAnimation(type, false, speed, amount, delay, callback, sound, false, false);
            return this;
        }

        /// <summary>
        /// Takes the element away with the given animation; it stays out (transparent) until
        /// AnimateIn. destroyOnComplete destroys it at the end, closeRootOnComplete asks its root
        /// to close; onlyIfIn does nothing when it is already out or on its way out.
        /// </summary>
        public UIElementBase AnimateOut(AnimationTypes type = AnimationTypes.Fade, float speed = 1f, float amount = 1f, float delay = 0f, bool closeRootOnComplete = false, bool destroyOnComplete = false, bool onlyIfIn = false)
        {
            if (onlyIfIn && (animatedOut || (animRunning && animOut))) return this;
            StartAnimation(type, true, speed, amount, delay, null, null, destroyOnComplete, closeRootOnComplete);
            return this;
        }

        /// <summary>The animation the element leaves with when its root closes.</summary>
        public UIElementBase SetCloseAnimation(AnimationTypes type, float speed = 1f, float amount = 1f, Action callback = null)
        {
            closeAnimation = type;
            closeSpeed = speed;
            closeAmount = amount;
            closeCallback = callback;
            return this;
        }

        /// <summary>The animation set by SetCloseAnimation (None when there is none).</summary>
        public AnimationTypes CloseAnimation { get { return closeAnimation; } }

        /// <summary>Starts every close animation in the subtree (the root is closing).</summary>
        internal void StartCloseAnimations()
        {
            if (closeAnimation != AnimationTypes.None && closeSpeed > 0)
            {
                StartAnimation(closeAnimation, true, closeSpeed, closeAmount, 0, closeCallback, null, false, false);
            }
            else if (closeCallback != null)
            {
                closeCallback();
            }
            foreach (UIElementBase child in children.ToArray()) child.StartCloseAnimations();
        }

        public void CancelAnimation()
        {
            animRunning = false;
            animatedOut = false;
            ResetAnimationState();
        }

        void ResetAnimationState()
        {
            animAlpha = 1f;
            animScale = Vector2.One;
            animOffset = Vector2.Zero;
            AnimateLerp = 1f;
        }

        void StartAnimation(AnimationTypes type, bool outgoing, float speed, float amount, float delay, Action callback, string sound, bool destroyOnComplete, bool closeRootOnComplete)
        {
            animType = type;
            animOut = outgoing;
            animSpeed = speed <= 0 ? 1f : speed;
            animAmount = amount;
            animDelay = Math.Max(0, delay);
            animProgress = 0f;
            animCallback = callback;
            animSound = sound;
            animDestroyOnComplete = destroyOnComplete;
            animCloseRootOnComplete = closeRootOnComplete;
            animRunning = true;
            animatedOut = false;
            if (type == AnimationTypes.None) animProgress = 1f;
            ApplyAnimation(0f);
            UpdatePosition(true);
        }

        void UpdateAnimation()
        {
            if (!animRunning) return;
            if (animDelay > 0)
            {
                animDelay--;
                ApplyAnimation(0f);
                return;
            }
            if (animProgress == 0f && animSound != null && Manager != null) Manager.PlaySound(animSound);

            animProgress = Math.Min(1f, animProgress + animSpeed / AnimationFrames);
            ApplyAnimation(animProgress);
            if (animProgress < 1f) return;

            animRunning = false;
            if (animOut) animatedOut = true;
            else ResetAnimationState();

            Action callback = animCallback;
            animCallback = null;
            callback?.Invoke();
            Action finish = actionOnAnimationFinish;
            actionOnAnimationFinish = null;
            finish?.Invoke();

            if (animDestroyOnComplete) Destroy();
            if (animCloseRootOnComplete && Manager != null && Root != null) Manager.RequestCloseRoot(Root);
        }

        /// <summary>Sets alpha, scale and offset for progress t (0 to 1) of the running animation.</summary>
        void ApplyAnimation(float t)
        {
            // Incoming animations ease from the start state to rest; outgoing from rest away.
            float ease = (float)PennerDoubleAnimation.CubicEaseOut(t, 0, 1, 1);
            float inv = animOut ? ease : 1f - ease;
            float alpha = animOut ? 1f - t : t;
            float a = animAmount;
            float unit = AnimationUnit * a;
            Vector2 offset = Vector2.Zero, scale = Vector2.One;

            switch (animType)
            {
                case AnimationTypes.None:
                    alpha = animOut ? 0f : 1f;
                    inv = animOut ? 1f : 0f;
                    break;
                case AnimationTypes.Fade:
                    break;
                case AnimationTypes.Slide:
                    offset.X = unit * 4 * inv;
                    break;
                case AnimationTypes.BlowInLeft:
                    offset.X = -unit * 6 * inv;
                    break;
                case AnimationTypes.MoveX:
                    offset.X = unit * inv;
                    alpha = animOut ? 1f : alpha;
                    break;
                case AnimationTypes.MoveY:
                    offset.Y = unit * inv;
                    alpha = animOut ? 1f : alpha;
                    break;
                case AnimationTypes.Drop:
                    {
                        float bounce = animOut ? ease : 1f - (float)PennerDoubleAnimation.BounceEaseOut(t, 0, 1, 1);
                        offset.Y = -unit * 4 * bounce;
                        alpha = animOut ? 1f - t : 1f;
                    }
                    break;
                case AnimationTypes.FallDown:
                    offset.Y = animOut ? unit * inv : -unit * inv;
                    alpha = animOut ? 1f - t : Math.Min(1f, t * 2);
                    break;
                case AnimationTypes.ReboundBelow:
                    {
                        float back = animOut ? ease : 1f - (float)PennerDoubleAnimation.BackEaseOut(t, 0, 1, 1);
                        offset.Y = unit * back;
                    }
                    break;
                case AnimationTypes.Pop:
                case AnimationTypes.PopOutDown:
                case AnimationTypes.PopOutUp:
                    {
                        float grow = animOut ? 1f - ease : (float)PennerDoubleAnimation.BackEaseOut(t, 0, 1, 1);
                        scale = new Vector2(Math.Max(0, grow));
                        if (animType == AnimationTypes.PopOutDown) offset.Y = -unit * inv;
                        if (animType == AnimationTypes.PopOutUp) offset.Y = unit * inv;
                    }
                    break;
                case AnimationTypes.Scale:
                    scale = new Vector2(1f - inv);
                    break;
                case AnimationTypes.ZoomX:
                    scale = new Vector2(1f - inv, 1f);
                    break;
                case AnimationTypes.ZoomY:
                    scale = new Vector2(1f, 1f - inv);
                    break;
            }

            animAlpha = MathHelper.Clamp(alpha, 0f, 1f);
            animScale = scale;
            animOffset = offset;
            AnimateLerp = animOut ? 1f - ease : ease;
        }

        #region Shake and bounce

        float shakeAmount;
        int shakeFrames;
        ShakeModes shakeMode;
        float bounceAmount, bounceSpeed, bounceProgress = 1f;
        Vector2 bounceDirection = new Vector2(0, -1);
        Point shakeOffset;

        /// <summary>Extra offset the shake and bounce give the element this frame.</summary>
        public Point ShakeOffset { get { return shakeOffset; } }
        public bool Shaking { get { return shakeFrames > 0; } }

        /// <summary>Shakes the element about its place for a moment, by up to amount pixels.</summary>
        public UIElementBase Shake(float amount = 2f, ShakeModes mode = ShakeModes.Random)
        {
            shakeAmount = amount;
            shakeMode = mode;
            shakeFrames = 20;
            return this;
        }

        /// <summary>Makes the element hop up by amount × 4 pixels and land again.</summary>
        public UIElementBase Bounce(float amount = 1f, float speed = 1f)
        {
            bounceDirection = new Vector2(0, -1);
            bounceAmount = amount;
            bounceSpeed = speed <= 0 ? 1f : speed;
            bounceProgress = 0f;
            return this;
        }

        /// <summary>Makes the element jolt along direction by direction × amount × 4 pixels and come back.</summary>
        public UIElementBase Bounce(Vector2 direction, float amount = 1f)
        {
            Bounce(amount);
            bounceDirection = direction;
            return this;
        }

        void UpdateShake()
        {
            Point offset = Point.Zero;
            if (shakeFrames > 0)
            {
                shakeFrames--;
                float strength = shakeAmount * (shakeFrames / 20f);
                Random random = BaseGame.randgenerator ?? new Random();
                int rx = (int)Math.Round((random.NextDouble() * 2 - 1) * strength);
                int ry = (int)Math.Round((random.NextDouble() * 2 - 1) * strength);
                switch (shakeMode)
                {
                    case ShakeModes.X: offset = new Point(rx, 0); break;
                    case ShakeModes.Y: offset = new Point(0, ry); break;
                    case ShakeModes.Up: offset = new Point(0, -Math.Abs(ry)); break;
                    default: offset = new Point(rx, ry); break;
                }
            }
            if (bounceProgress < 1f)
            {
                bounceProgress = Math.Min(1f, bounceProgress + bounceSpeed / 20f);
                float lift = (float)Math.Sin(bounceProgress * Math.PI) * bounceAmount * 4;
                offset.X += (int)Math.Round(bounceDirection.X * lift);
                offset.Y += (int)Math.Round(bounceDirection.Y * lift);
            }
            shakeOffset = offset;
        }

        #endregion
    }
}
