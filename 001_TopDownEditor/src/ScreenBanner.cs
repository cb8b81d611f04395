/*
 * Shows a message box that either times out or waits for input. The constructor picks the
 * rectangle and colours from the banner type and starts the clock; Update animates two border
 * lines growing out from the centre; Draw renders the banner while it is live. A banner is live
 * while StartTime is not -1. A timed banner turns itself off once its duration passes, while a
 * duration of -1 keeps it up until ClearText.
 */
namespace TopDownEditor
{
    using System;
    using System.Linq;
    using MonoProtoFramework;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// A single on-screen message; ScreenBannerManager keeps the one shown, and a new one replaces
    /// it.
    /// </summary>
    public class ScreenBanner
    {
        const int HEADER_SIZE = 48;
        const int LARGE_HEADER_SIZE = 60;


        internal BannerType currentType = BannerType.Large;
        string Heading;
        string Details;
        /// <summary>
        /// -1 marks the banner as finished, and then Update and Draw do nothing.
        /// </summary>
        double StartTime = -1;
        /// <summary>
        /// -1 means no timeout, and the banner then waits for ClearText.
        /// </summary>
        double Duration = 2.0;
        /// <summary>
        /// Seconds the border lines take to grow from the centre to full width.
        /// </summary>
        double ExpansionTime = 0.6;

        int sprite = -1;
        
        
        Rectangle displayRect;

        Color BorderColor = Color.Yellow;
        Color HeadingColor = Color.Gold;

        Vector2 StartTop;
        Vector2 EndTop;

        Vector2 StartBottom;
        Vector2 EndBottom;

        /// <summary>Whether the "continue" hint is drawn under a banner that waits for a key.</summary>
        public bool ShowControl = true;
        /// <summary>A key hint drawn under the banner, the key's name and what it does.</summary>
        public string KeyName;
        public string KeyDesc;

        /// <summary>
        /// True only for a live banner with no timeout.
        /// </summary>
        public bool IsShowingAnyKeyDismiss
        {
            get
            {
                return (Duration == -1 && StartTime != -1);
            }
        }

        /// <summary>
        /// rating is -1 for none (no banner shows one); the banner has no sound of its own, so
        /// playSound changes nothing here.
        /// </summary>
        public ScreenBanner(BannerType type, string heading, string details, double duration, int optionalsprite, int rating, bool playSound)
        {
            currentType = type;
            Heading = heading;
            Details = details;
            Duration = duration;
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;

            Vector2 HeadingMeasurement = GlobalFonts.GUIFont.MeasureString(heading);
            Vector2 SubHeadingMeasurement = GlobalFonts.GUIFont.MeasureString(details);
            // Large banners sit a third of the way down with a 100-pixel margin on each side and
            // are at least a third of the window tall. TaskComplete is a fixed strip near the top.
            // Every other type is centred and as wide as its longer text plus 30.
            if (currentType == BannerType.Large)
            {
                int newy = (int)SubHeadingMeasurement.Y + LARGE_HEADER_SIZE + 40;
                displayRect = new Rectangle(100, BaseGame.GameWindowHeight / 3, BaseGame.GameWindowWidth - 200, Math.Max(newy, BaseGame.GameWindowHeight / 3));
            }
            else if (currentType == BannerType.TaskComplete)
            {
                displayRect = new Rectangle(200, 50, BaseGame.GameWindowWidth - 400, 60);
            }
            else
            {
                int maxwidth = Math.Max((int)HeadingMeasurement.X + 30, (int)SubHeadingMeasurement.X + 30);
                displayRect = new Rectangle(BaseGame.GameWindowWidth / 2 - (maxwidth / 2), BaseGame.GameWindowHeight / 2 - ((int)SubHeadingMeasurement.Y / 2), maxwidth, (int)SubHeadingMeasurement.Y + HEADER_SIZE);
            }

            // TaskComplete and any type not listed here keep the field defaults.
            switch (currentType)
            {
                case BannerType.ConciseError:
                    HeadingColor = Color.Red;
                    BorderColor = Color.DarkRed;
                    break;
                case BannerType.ConciseNeutral:
                    BorderColor = Color.White;
                    HeadingColor = Color.Gold;
                    break;
                case BannerType.Large:
                    BorderColor = Color.Yellow;
                    HeadingColor = Color.Gold;
                    break;
            }

            sprite = optionalsprite;

            // Only the X ends of the lines move; their Y values stay on the rectangle's top and
            // bottom.
            EndTop.Y = displayRect.Y;
            StartTop.Y = displayRect.Y;
            StartBottom.Y = displayRect.Bottom;
            EndBottom.Y = displayRect.Bottom;

            UpdateExpansion();
        }

        public void Update()
        {
            if (StartTime != -1)
            {
                UpdateExpansion();
            }
        }

        /// <summary>
        /// The lines grow linearly: for a rectangle 1000 wide the half width is 500, and at 0.3 s
        /// of a 0.6 s expansion each line spans 250 either side of the centre. The half width uses
        /// integer division, so an odd width loses a pixel.
        /// </summary>
        private void UpdateExpansion()
        {

            float expandPos;
            if (Duration == -1)
            {
                expandPos = displayRect.Width / 2;
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime < ExpansionTime)
                {
                    expandPos = (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / ExpansionTime) * expandPos;
                }
                StartTop.X = displayRect.Center.X - expandPos;
                EndTop.X = displayRect.Center.X + expandPos;
                StartBottom.X = displayRect.Center.X - expandPos;
                EndBottom.X = displayRect.Center.X + expandPos;
            }
            else
            {
                // Once the duration passes the banner switches itself off, and the line ends stay
                // where they were.
                if (BaseGame.gametime.TotalGameTime.TotalSeconds > StartTime + Duration)
                {
                    StartTime = -1;
                }
                else
                {
                    expandPos = displayRect.Width / 2;
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime < ExpansionTime)
                    {
                        expandPos = (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / ExpansionTime) * expandPos;
                    }
                    StartTop.X = displayRect.Center.X - expandPos;
                    EndTop.X = displayRect.Center.X + expandPos;
                    StartBottom.X = displayRect.Center.X - expandPos;
                    EndBottom.X = displayRect.Center.X + expandPos;
                }
            }
        }

        public void Draw(BaseGame game)
        {
            if (StartTime != -1)
            {
                game.DrawColoredRectangle(displayRect, Color.Black * 0.8f);
                game.DrawLine(BorderColor, StartTop, EndTop, 2.0f);
                game.DrawLine(BorderColor, StartBottom, EndBottom, 2.0f);
                game.DrawString(Heading,
                         new Vector2(BaseGame.GameWindowWidth / 2, displayRect.Top + 20), HeadingColor, GlobalFonts.HeadingsFont, true);

                if (currentType == BannerType.Large)
                {
                    game.DrawWrappedString(Details, new Vector2(displayRect.Left + 20, displayRect.Top + HEADER_SIZE), Color.White, displayRect.Width - 40);
                }
                else if (currentType == BannerType.TaskComplete)
                {
                    game.DrawString(Details,
                        new Vector2(BaseGame.GameWindowWidth / 2, displayRect.Top + 40), Color.White, true);
                }
                else
                {
                    game.DrawString(Details,
                        new Vector2(BaseGame.GameWindowWidth / 2, displayRect.Center.Y + (HEADER_SIZE/2)), Color.White, true);
                }

                if (sprite != -1)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), new Rectangle(displayRect.Right - 96, displayRect.Center.Y - 32, 64, 64), Color.White);
                }

                if (KeyName != null)
                {
                    game.DrawString(KeyName + " - " + KeyDesc, new Vector2(BaseGame.GameWindowWidth / 2, displayRect.Bottom - 20), Color.White, true);
                }

                // The hint follows the last input device used unless the mouse override is on.
                if (Duration == -1 && ShowControl)
                {
                    if (BaseGame.LastUsedController && GameStatePlayGame.MouseOverride == false)
                    {
                        game.DrawOutlinedString("Press A to continue...",
                                        new Vector2(BaseGame.GameWindowWidth / 2, EndBottom.Y + 10), HeadingColor, Color.Black, true);
                    }
                    else
                    {
                        game.DrawOutlinedString("Press RMB to continue...",
                                        new Vector2(BaseGame.GameWindowWidth / 2, EndBottom.Y + 10), HeadingColor, Color.Black, true);
                    }
                }
            }
        }

        /// <summary>
        /// Ends the banner at once. For a banner with no timeout, this is the only way it goes
        /// away.
        /// </summary>
        internal void ClearText()
        {
            StartTime = -1;
        }
    }
}
