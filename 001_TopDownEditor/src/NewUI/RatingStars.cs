/*
 * Shows a five-star rating as five small star elements, each a background sprite under a hidden
 * foreground star, laid out in an arc or a straight row. DropStars resets every star so that
 * Update can reveal the first rating stars one after another. Each revealed star plays a drop
 * animation, its own sound and a bounce of the element two levels up. SetStars shows the stars at
 * once, with no sound or bounce. Callers can poll FinishedAnimatingStars to learn when the started
 * drops have settled.
 */
namespace TopDownEditor.NewUI
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;
    using MonoProtoFramework.NewUI;
    #endregion

    internal class RatingStars : UIElementBase
    {
        #region Private Structs

        private class Star : UIElementBase
        {
            #region Private Fields

            /// <summary>
            /// Sound names indexed by star id, so each of the five stars plays its own sound.
            /// </summary>
            private static readonly string[] SFX =
                new string[]
                {
                    "StarNew1",
                    "StarNew2",
                    "StarNew3",
                    "StarNew4",
                    "StarNew5"
                };

            /// <summary>
            /// active blocks repeated animated drops until Reset; silent suppresses the sound and
            /// bounce after an instant drop.
            /// </summary>
            private bool active, silent;

            /// <summary>
            /// count counts Update calls while the foreground star is visible.
            /// </summary>
            private int id, count;

            private UISprite starSprite;

            #endregion

            #region Public Constructors

            public Star(UIElementBase parent, int id, Point position, bool drawLate = false) : base(parent, new Rectangle(position, new Point(20)), false)
            {
                this.id = id;

                new UISprite(this, "UI/Rating", "star_back").DrawLate = drawLate;
                starSprite = new UISprite(this, "UI/Rating", "star") { Visible = false, DrawLate = drawLate};
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Uses this star element's own Visible, not the foreground sprite's, and is true once
            /// the foreground animation has stopped.
            /// </summary>
            public bool Finished => Visible && !starSprite.Animating;

            #endregion

            #region Protected Methods

            protected override void Update()
            {
                if (starSprite.Visible)
                    count++;

                // Fires once per reveal, on the seventh visible frame; count keeps climbing past 7
                // until Reset zeroes it.
                if (count == 7 && !silent)
                {
                    SoundManager.Play(SFX[id], 1f);
                    // Parent.Parent is the RatingStars' own parent, so every landing star bounces
                    // the element that holds the rating.
                    Parent.Parent.AnimateIn(AnimationTypes.ReboundBelow, 0.5F, -0.25F, 0.0F);
                }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Hides the star and allows Drop to animate again. The frame counter starts over.
            /// </summary>
            public void Reset()
            {
                starSprite.Visible = false;
                active = false;
                count = 0;
            }

            public void Drop(bool instant = false)
            {
                // An instant drop sets silent, so Update skips the sound and bounce for it.
                silent = instant;

                if (instant)
                {
                    starSprite.Visible = true;
                    return;
                }

                if (active)
                    return;

                active = true;
                starSprite.AnimateIn(AnimationTypes.ReboundBelow, 2, 1);
            }

            #endregion
        }

        #endregion

        #region Private Fields

        private Star[] stars;

        /// <summary>
        /// count grows by 0.075 per Update, and star i starts dropping once count exceeds i, so
        /// stars start about 14 updates apart (1 / 0.075 ≈ 13.3).
        /// </summary>
        private float count;
        private int starRating;
        private bool active;

        #endregion

        #region Public Constructors

        public RatingStars(UIElementBase parent, Point location, bool drawLate, Layouts layout = Layouts.Arc)
            : base(parent, new Rectangle(location, new Point(100, 38)), false)
        {
            stars = new Star[5];

            for (int i = 0; i < 5; i++)
            {
                // Arc layout: angles step 0.6 rad around -π/2 at radius 34, so star 2 sits at -π/2
                // and the outer stars sit 1.2 rad to each side; the (0, 20) shift lowers the ring.
                if (layout == Layouts.Arc)
                    stars[i] = (new Star(this, i, new Point(0, 20) + VectorMath.Move((i - 2) * 0.6F - MathHelper.PiOver2, 34).ToPoint(), drawLate) { HAlign = HAligns.Middle }.AnimateIn(AnimationTypes.ReboundBelow, 1, 1) as Star);
                else
                    stars[i] = (new Star(this, i, new Point((i - 2) * 20, 0), drawLate) { HAlign = HAligns.Middle }.AnimateIn(AnimationTypes.ReboundBelow, 1, 1) as Star);

                stars[i].AnimateIn(AnimationTypes.ReboundBelow, 1, 1);
            }
        }

        #endregion

        #region Public Enumerations

        public enum Layouts
        {
            Arc,
            Straight
        }

        #endregion

        #region Public Properties

        public bool FinishedAnimatingStars { get; private set; }

        #endregion

        #region Protected Methods

        protected override void Update()
        {
            if (active)
            {
                count += 0.075F;

                // Assume finished, then clear the flag if any star started so far is still
                // animating; with rating 0 the loop is empty, so this turns true on the first
                // Update.
                FinishedAnimatingStars = true;

                for (int i = 0; i < count && i < starRating; i++)
                {
                    // Called every frame, but the star's active flag means only the first call
                    // starts the animation.
                    stars[i].Drop();

                    if (!stars[i].Finished)
                        FinishedAnimatingStars = false;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resetting first hides stars from an earlier rating and lets their drop and sound play
        /// again.
        /// </summary>
        public void DropStars(int rating)
        {
            starRating = rating;

            for (int i = 0; i < 5; i++)
                stars[i].Reset();

            active       = true;
            count        = 0F;
            FinishedAnimatingStars = false;
        }

        public void SetStars(int rating)
        {
            starRating = rating;

            for (int i = 0; i < 5; i++)
                stars[i].Reset();

            // Instant drops show the stars at once and mark them silent, so no sound or bounce
            // follows.
            for (int i = 0; i < starRating; i++)
                stars[i].Drop(true);

            active        = false;
            FinishedAnimatingStars = true;
        }

        #endregion
    }
}
