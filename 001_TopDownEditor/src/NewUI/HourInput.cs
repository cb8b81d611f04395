/*
 * A row widget for choosing how many hours to sleep, shown as the clock hour the sleep would end
 * on. Hour starts one past GameStatePlayGame.TimeOfDay, and change starts at 1. Left and Right
 * step both together, so Hour keeps matching TimeOfDay plus change modulo 24. Both steps are
 * bounded by 1 and GetMaxSleepingHours, and both refresh the label. Mouse clicks reach them
 * through Click, which picks a side by the cursor's x position, while Update re-derives arrow
 * visibility and the one-pixel press nudge every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    class HourInput : UIElementBase
    {
        public int Hour { get; private set; }
        /// <summary>
        /// Number of hours chosen, from 1 up to GetMaxSleepingHours, exposed read-only over the
        /// private change counter.
        /// </summary>
        public int HoursDuration
        {
            get
            {
                return change;
            }
        }

        private UISprite leftArrow;
        private UISprite rightArrow;
        private UILabel number;
        private int change;
        private UIFeature_Pressable pressable;

        public HourInput(UIElementBase parent, Point offset)
            : base(parent, new Rectangle(offset.X, offset.Y, 64, 18))
        {
            leftArrow = new UISprite(this, "UI/NumberInput", "arrow", new Point(-24, -2)) { SpriteEffect = SpriteEffects.FlipHorizontally }.Align(Aligns.Center) as UISprite;
            rightArrow = new UISprite(this, "UI/NumberInput", "arrow", new Point(24, -2)).Align(Aligns.Center) as UISprite;

            // Example: TimeOfDay 23 gives Hour 0, one hour of sleep ending at midnight.
            Hour = (GameStatePlayGame.TimeOfDay + 1) % 24;
            change = 1;
            number = new UILabel(this, StringCache.GetTime(Hour), Point.Zero, UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UI_ITEM_DESCRIPTION).Align(Aligns.Center) as UILabel;

            // Left and Right are passed as the handlers for these directions; their parameterless
            // overloads set fromClick to false, so these steps bounce the arrow.
            BlockScrolling(Directions.Left, Left);
            BlockScrolling(Directions.Right, Right);

            pressable = AddFeature(new UIFeature_Pressable(this, Actions.Accept)) as UIFeature_Pressable;
            pressable.Clicked += Click;
        }

        /// <summary>
        /// The element is 64 wide, so a cursor x above 32 counts as the right half.
        /// </summary>
        private bool MouseOnRight()
        {
            return MousePositionInside.X > Offset.Width / 2;
        }

        private void Click()
        {
            if (MouseOnRight())
            {
                Right(true);
            }
            else
            {
                Left(true);
            }
        }

        private void Left()
        {
            Left(false);
        }

        /// <summary>
        /// Does nothing at the lower bound of one hour; otherwise steps back, wrapping Hour from 0
        /// to 23. Clicks skip the bounce; Update gives them the pressed nudge instead.
        /// </summary>
        private void Left(bool fromClick)
        {
            if (change == 1)
            {
                return;
            }

            change--;
            Hour--;

            if (Hour < 0)
            {
                Hour = 23;
            }

            if (!fromClick)
            {
                leftArrow.Bounce(new Vector2(-1f, 0));
            }

            UpdateLabel();
        }

        private void Right()
        {
            Right(false);
        }

        /// <summary>
        /// Stops once change reaches GetMaxSleepingHours; an Hour past 23 wraps to 0.
        /// </summary>
        private void Right(bool fromClick)
        {
            if (change == GetMaxSleepingHours())
            {
                return;
            }

            change++;
            Hour++;

            if (Hour > 23)
            {
                Hour = 0;
            }

            if (!fromClick)
            {
                rightArrow.Bounce(new Vector2(1f, 0));
            }

            UpdateLabel();
        }

        /// <summary>
        /// Twelve hours normally; with Insomnia the cap is 8 minus the trait intensity, e.g.
        /// intensity 3 allows 5 hours.
        /// </summary>
        private static int GetMaxSleepingHours()
        {
            if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Insomnia))
            {
                return 8 - GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Insomnia);
            }
            return 12;
        }

        protected override void Update()
        {
            leftArrow.Visible = change > 1;
            rightArrow.Visible = change < GetMaxSleepingHours();

            // Offsets are reset to their originals each frame, so the +1 nudge below lasts only
            // while the press is held.
            leftArrow.Offset.Y = leftArrow.OriginalOffset.Y;
            rightArrow.Offset.Y = rightArrow.OriginalOffset.Y;

            if (pressable.State == UIFeature_Pressable.States.Pressed)
            {
                if (MouseOnRight())
                {
                    rightArrow.Offset.Y += 1;
                }
                else
                {
                    leftArrow.Offset.Y += 1;
                }
            }
        }

        private void UpdateLabel()
        {
            number.SetText(StringCache.GetTime(Hour));
        }
    }
}
