/*
 * Drives an hourglass widget that stands on a shelf. The top and bottom sand frames are
 * interpolated from the fullness and the progress value. Calling Begin starts a flip animation
 * that runs for 40 updates. When the flip completes, the sandfall intro plays, and when the intro
 * ends the loop starts and filling begins. The value then rises by a fixed step per update while
 * the screen is active. Callers read Finished and OvershootValue, and CreateShelf builds the
 * parent element the timers sit on.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Cooking
{
    class SandTimer : UIElementBase
    {
        public const string SpriteGroup = "UI_Cooking/SandTimer";

        UISprite frame;
        UISprite sandTop;
        UISprite sandBottom;
        UISprite sandfall;

        /// <summary>
        /// Progress of the drain, where 1 means empty. It keeps rising past 1 during filling, and
        /// OvershootValue reports that excess.
        /// </summary>
        float value;
        float speed;
        /// <summary>
        /// Progress of the flip animation, where 1 means idle.
        /// </summary>
        float flip;
        float fullness;

        /// <summary>
        /// beginFilling is set once the sandfall intro ends; firstUse is set by Begin and blocks
        /// any later Begin.
        /// </summary>
        bool beginFilling = false;
        bool firstUse = false;

        float maxSeconds;

        public float Fullness { get { return fullness; } }

        float ClampedValue { get { return MathHelper.Clamp(value, 0, 1); } }
        public float OvershootValue { get { return Math.Max(0, value-1); } }

        public float TotalSecondsOfSand { get { return fullness * maxSeconds; } }

        /// <summary>
        /// Requires that Begin was called, that filling started and that the value reached 1.
        /// </summary>
        public bool Finished { get { return firstUse && beginFilling && value >= 1; } }

        public SandTimer(UIElementBase shelf, int xOffset, float fullness, float maxSeconds, PickupableObject pickupable = null, bool clickToStart = false)
            :base(shelf, new Rectangle(xOffset, -20, 44, 88))
        {
            this.Align(Aligns.Center);

            frame = new UISprite(this);
            frame.SetAnimation(SpriteGroup, "frame_idle");

            fullness = MathHelper.Clamp(fullness, 0, 1);

            this.fullness = fullness;

            sandfall = new UISprite(this, new Point(18, 36));

            sandTop = new UISprite(this);
            sandBottom = new UISprite(this);

            sandTop.SetAnimation(SpriteGroup, "sand_top");
            sandBottom.SetAnimation(SpriteGroup, "sand_bottom");

            // The per-update step that takes the value from 0 to 1 in fullness × maxSeconds
            // seconds at 60 updates per second. For example, fullness 0.5 and 20 seconds give 10
            // seconds, so the step is 1/600.
            speed = 1 / 60f / (fullness * maxSeconds);

            // Starting at value 1 and flip 1 shows the idle, drained frame until Begin is called.
            value = 1;
            flip = 1;
            SetSandFrame();

            if (clickToStart)
                AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.None, null, UIFeature_Pressable.MouseClicks.LeftMouseClick, UIFeature_Pressable.ActiveModes.Default, false, Begin, false), true);
        }

        protected override void Update()
        {
            if (flip < 1)
            {
                flip = Math.Min(flip + 0.025f, 1);
                // Maps flip values 0.125 to about 0.79 onto the whole frame range; for example,
                // flip 0.5 gives frame 0.5625.
                frame.Sprite.Animation.SetFrameLerp(MathHelper.Clamp((flip - 0.125f) * 1.5f, 0, 1), frame.Sprite);
                // The frame rises by up to 16 pixels at the midpoint of the flip and returns to 0
                // at the end, and the top sand follows it.
                frame.Offset.Y = (int)(Math.Sin(flip * MathHelper.Pi) * -16);
                sandTop.Offset.Y = frame.Offset.Y;

                if (flip >= 0.875f)
                {
                    frame.Sprite.SetAnimation(SpriteGroup, "frame_idle", true);
                    sandTop.Visible = true;
                }

                // The sandfall shows only once, because the Visible check stops the intro and the
                // parent animation from repeating.
                if (flip >= 1)
                    if (!sandfall.Visible)
                    {
                        sandfall.Visible = true;
                        sandfall.SetAnimation(SpriteGroup, "sandfall_intro");
                        Parent.AnimateIn(AnimationTypes.FromY, 2, -0.15f);
                    }
            }

            // Filling pauses while another root screen is current.
            if (beginFilling && Root.IsCurrentRootOrOverlay)
                value += speed;

            if (Finished)
                sandfall.SetAnimation(SpriteGroup, "sandfall_idle");
            else if (sandfall.Sprite.AnimationEnded())
            {
                sandfall.SetAnimation(SpriteGroup, "sandfall_loop", true);
                beginFilling = true;
            }

            SetSandFrame();
        }

        void SetSandFrame()
        {
            // With fullness 0.4 and value 0.5, the top frame is lerp(0.6, 1, 0.5) = 0.8 and the
            // bottom frame is lerp(0, 0.4, 0.5) = 0.2.
            float topFrame = MathHelper.Lerp(1 - fullness, 1, ClampedValue);
            float bottomFrame = MathHelper.Lerp(0, fullness, ClampedValue);

            sandTop.Sprite.Animation.SetFrameLerp(topFrame, sandTop.Sprite);
            sandBottom.Sprite.Animation.SetFrameLerp(bottomFrame, sandBottom.Sprite);
        }

        public void Begin()
        {
            if (firstUse)
                return;

            firstUse = true;
            beginFilling = false;

            flip = 0;

            // Picks the flip animation by amount of sand: below 0.35, below 0.70, or otherwise the
            // full flip.
            frame.SetAnimation(SpriteGroup, fullness < 0.35f ? "frame_some_flip" : (fullness < 0.70f ? "frame_most_flip" : "frame_flip"));

            sandTop.Visible = false;
            sandfall.Visible = false;
            value = 0;
        }

        public static UIElementBase CreateShelf(UIElementBase parent)
        {
            return new UISprite(parent, SpriteGroup, "shelf", new Point(-192, 160))
                .Align(Aligns.LeftCenter);
        }
    }
}
