using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    /// <summary>
    /// The player's brass counter: a backdrop, the brass icon and the amount. It shows the
    /// player's brass, or with an item ID the count of that item they carry, unless a value is
    /// pinned with overriddenValue. With climb on, the shown number counts towards the real one
    /// instead of jumping. Screens that hide the main overlay make their own with
    /// CreateNormalPosition (where the overlay's counter sits) or CreateTopMiddle.
    /// </summary>
    internal class BrassDisplay : UIElementBase
    {
        public enum Backdrops
        {
            MainOverlay,
            Black,
            None
        }

        private const int WIDTH = 96;
        private const int HEIGHT = 24;
        /// <summary>
        /// How far the counter drops while FocusDown is set.
        /// </summary>
        private const int FOCUS_DROP = 24;

        /// <summary>
        /// A shared 0 to 1 pulse, so everything that flashes with the counter flashes in step.
        /// </summary>
        public static float FlashRepAlpha
        {
            get { return (float)(Math.Sin(BaseGame.UpdateFrames / 15.0) + 1) / 2f; }
        }

        /// <summary>
        /// When set, the counter shows this value instead of the carried amount.
        /// </summary>
        public int? overriddenValue;

        /// <summary>
        /// Set each frame that the counter should come down into view (a conversation about
        /// brass); it goes back up the frame after it stops being set.
        /// </summary>
        public bool FocusDown;

        private readonly int itemID;
        private readonly bool climb;
        private int zoom;
        private float shownValue;
        private float focusLerp;
        private readonly UILabel amount;

        /// <summary>
        /// zoom is how many pixels the counter drops in from when it appears; itemID -1 counts
        /// brass.
        /// </summary>
        public BrassDisplay(UIElementBase parent, Point offset, Backdrops startBackdrop, bool center, bool climb = false, int zoom = 0, int? overrideNumber = null, int itemID = -1)
            : base(parent, new Rectangle(offset.X, offset.Y, WIDTH, HEIGHT), false)
        {
            this.itemID = itemID;
            this.climb = climb;
            this.zoom = zoom;
            overriddenValue = overrideNumber;
            if (startBackdrop != Backdrops.None)
            {
                new UISprite(this, "UI/MainOverlay", startBackdrop == Backdrops.Black ? "brass_back_black" : "brass_back", Point.Zero);
            }
            new UISprite(this, "UI/MainOverlay", itemID == -1 ? "brass_icon" : "item_icon_" + itemID, new Point(4, 4));
            amount = new UILabel(this, "", new Point(center ? 12 : 28, 4), center ? UILabel.TextHAlignments.Center : UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top);
            if (center)
            {
                amount.Align(Aligns.TopCenter);
            }
            shownValue = Value;
            amount.SetText(StringCache.Get((int)shownValue));
        }

        public static BrassDisplay CreateTopMiddle(UIElementBase root)
        {
            return new BrassDisplay(root, new Point(0, 16), Backdrops.Black, true).Align(Aligns.TopCenter) as BrassDisplay;
        }

        /// <summary>
        /// In the place of the main overlay's counter, so the amount stays where the player
        /// looks for it.
        /// </summary>
        public static BrassDisplay CreateNormalPosition(UIElementBase root)
        {
            return new BrassDisplay(root, new Point(-96, 16), Backdrops.MainOverlay, true).Align(Aligns.TopCenter) as BrassDisplay;
        }

        /// <summary>
        /// Pins the shown value, which climbs to it when climb is on.
        /// </summary>
        public void SetBrassOverride(int value)
        {
            overriddenValue = value;
        }

        private int Value
        {
            get
            {
                if (overriddenValue.HasValue)
                {
                    return overriddenValue.Value;
                }
                if (GameStatePlayGame.player == null)
                {
                    return 0;
                }
                return itemID == -1 ? GameStatePlayGame.player.BrassCount : GameStatePlayGame.player.Inventory.GetItemIDCount(itemID);
            }
        }

        protected override void Update()
        {
            int value = Value;
            if (!climb || Math.Abs(value - shownValue) < 1)
            {
                shownValue = value;
            }
            else
            {
                // Climbs a tenth of the gap a frame, at least one, so big changes count quickly.
                float step = Math.Max(1f, Math.Abs(value - shownValue) / 10f);
                shownValue += Math.Sign(value - shownValue) * step;
            }
            amount.SetText(StringCache.Get((int)Math.Round(shownValue)));

            focusLerp = MathHelper.Clamp(focusLerp + (FocusDown ? 0.1f : -0.1f), 0f, 1f);
            if (zoom > 0)
            {
                zoom = Math.Max(0, zoom - 4);
            }
            Offset.Y = OriginalOffset.Y - zoom + (int)(FOCUS_DROP * focusLerp);
            FocusDown = false;
        }
    }
}
