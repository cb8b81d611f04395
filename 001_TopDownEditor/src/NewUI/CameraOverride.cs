/*
 * Two small UI elements. A zero-sized element, once given a target point, steers the player's
 * camera adjustment toward that point on every update. A 279x34 bar draws a background sprite at
 * the offset it is given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MonoProtoFramework.NewUI;
using MonoProtoFramework;


namespace TopDownEditor.NewUI
{
    internal class CameraOverride : UIElementBase
    {
        public CameraOverride(UIElementBase parent) : base(parent, new Rectangle(0, 0, 0, 0))
        {
        }

        /// <summary>
        /// Passing null stops the steering. A non-null target is kept and re-applied on every
        /// update until it is replaced.
        /// </summary>
        public void ScrollTo(Point? location)
        {
            scrollTo = location;
        }

        protected override void Update()
        {
            if(scrollTo.HasValue)
                GameStatePlayGame.player.cameraAdjust.SmoothAway(scrollTo.Value);
        }

        Point? scrollTo;
    }

    internal class GrandmasterBar : UIElementBase
    {
        /// <summary>
        /// The bar's size is fixed at 279x34 and only its position comes from the offset; the
        /// sprite sits at the bar's own origin.
        /// </summary>
        public GrandmasterBar(UIElementBase parent, Point offset) : base(parent, new Rectangle(offset, new Point(279,34)))
        {
            new UISprite(this, "UI/Grandmaster", "bar_back", Point.Zero);
        }
    }

}
