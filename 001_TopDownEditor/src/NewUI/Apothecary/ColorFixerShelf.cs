/*
 * Shows eight color fixers on a rotating carousel, turned by a grip bar above it through mouse
 * drag or the right thumbstick, and snapping to 45-degree steps when released. The nested GripBar
 * writes the shelf's rotate field each frame. The shelf's Update turns that angle into each
 * fixer's horizontal position, draw order, back-row flag and interactivity, so only the fixer
 * facing the front can be used. While the manager's tutorial is active, four fixers glide out of
 * the ring to fixed spots below it, and the rest stay in the ring without flashing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Apothecary {

    class ColorFixerShelf : UIElementBase {

        public Apothecary Apothecary { get; private set; }
        UI_DropSlots dropSlots;
        ColorFixer[] fixers;
        /// <summary>
        /// Carousel angle in radians, written by GripBar from its degree count; the shelf itself
        /// only reads it.
        /// </summary>
        float rotate;
        /// <summary>
        /// Blend from 0 (ring layout) to 1 (tutorial layout), stepped 0.05 per frame, so a full
        /// switch takes 20 frames.
        /// </summary>
        float lerpTutorial;

        public ColorFixerShelf(Apothecary parent, Point offset, PotionBoiler boiler):base(parent, new Rectangle(offset, new Point(256, 16))) {
            Apothecary = parent;
            dropSlots = new UI_DropSlots(this);
            fixers = new ColorFixer[8];
            // The index picks the color. Drop slot i sits i*28 px to the right, while every fixer
            // gets the shared slot list and the same starting offset, and Update places it.
            for (int i = 0; i < 8; i++) {
                PotionIngredient.PotionColors color = PotionIngredient.PotionColors.None;
                switch (i) {
                    case 0:
                        color = PotionIngredient.PotionColors.Green;
                        break;
                    case 1:
                        color = PotionIngredient.PotionColors.Orange;
                        break;
                    case 2:
                        color = PotionIngredient.PotionColors.Black;
                        break;
                    case 3:
                        color = PotionIngredient.PotionColors.Blue;
                        break;
                    case 4:
                        color = PotionIngredient.PotionColors.Purple;
                        break;
                    case 5:
                        color = PotionIngredient.PotionColors.Red;
                        break;
                    case 6:
                        color = PotionIngredient.PotionColors.Yellow;
                        break;
                    case 7:
                        color = PotionIngredient.PotionColors.White;
                        break;
                    default:
                        break;
                }
                dropSlots.AddSlot(new Point(i * 28, 0));
                fixers[i] = new ColorFixer(this, new Point(0, -2), dropSlots, color, boiler) { HAlign = HAligns.Middle };
            }
            // Not stored here: the grip bar keeps its own reference to the shelf and drives it by
            // writing rotate.
            new GripBar(new Point(0, -64), this);
        }

        protected override void Update() {
            lerpTutorial = MathHelper.Clamp(lerpTutorial + (Manager.TutorialActive ? 0.05f : -0.05f), 0f, 1f);

            for (int i = 0; i < fixers.Length; i++) {
                Vector2 target;
                Vector2 rowOffset = Vector2.Zero;
                // Spreads the fixers evenly round the circle. With eight, index i sits at i*45
                // degrees before rotation, e.g. i=2 at 90 degrees.
                float value = MathHelper.Lerp(0f, MathHelper.TwoPi, i / (float)fixers.Length);
                float cos = (float)Math.Cos(value + rotate);
                float sin = (float)Math.Sin(value + rotate);
                // The ring radius is 96 px, so cos 1 gives X 92 and cos -1 gives -100 after the -4
                // shift. Depth comes only from sin, not from Y.
                rowOffset.X = (int)(cos * 16f * 6f) - 4;
                rowOffset.Y = -2;
                fixers[i].BackRow = false;
                fixers[i].TutorialFlash = true;

                switch (fixers[i].PotionColor) {
                    // Green, Orange, Black and Blue (and None) stay on the ring in every mode and
                    // never flash.
                    default: target = rowOffset; fixers[i].TutorialFlash = false; fixers[i].BackRow = true; break;
                    // The tutorial colors land 16 px below the ring, at X -112, -40, 40 and 112.
                    case PotionIngredient.PotionColors.Purple: target = new Vector2(-16 * 7, 16); break;
                    case PotionIngredient.PotionColors.Red: target = new Vector2(-16 * 2.5f, 16); break;
                    case PotionIngredient.PotionColors.Yellow: target = new Vector2(16 * 2.5f, 16); break;
                    case PotionIngredient.PotionColors.White: target = new Vector2(16 * 7, 16); break;
                }

                fixers[i].Offset.Location = Vector2.SmoothStep(rowOffset, target, lerpTutorial).ToPoint();
                // sin -1 is the front of the ring, and the threshold allows about 26 degrees
                // either side. With fixers 45 degrees apart, once the angle settles on a 45-degree
                // step exactly one fixer is usable.
                fixers[i].Interactive = sin < -0.9f;

                // Depth sorting runs only while the ring layout dominates. The front half (sin
                // below -0.1) is raised above its siblings, and sin of 0.36 or more marks the back
                // row, overriding the flags set above.
                if (lerpTutorial < 0.5f) {
                    if (sin < -0.1f)
                        BringChildToTop(fixers[i]);

                    if (sin < 0.36f)
                        fixers[i].BackRow = false;
                    else
                        fixers[i].BackRow = true;
                }
            }
        }

        /// <summary>
        /// Draggable strip above the shelf that keeps the carousel angle in degrees, picks the
        /// rotator sprite's frame and clicks as the angle turns.
        /// </summary>
        class GripBar : UIElementBase {
            ColorFixerShelf shelf;
            /// <summary>
            /// Degrees added per frame; it also feeds the click sound's third argument.
            /// </summary>
            float velocity;
            float degrees;
            int framesSinceCarouselSound;
            UIFeature_Draggable draggable;
            UISprite sprite;

            public GripBar(Point offset, ColorFixerShelf shelf) : base(shelf, new Rectangle(offset, new Point(256, 64))) {
                this.shelf = shelf;
                draggable = AddFeature(new UIFeature_Draggable(this, -100000, 100000, -100000, 100000, true, true)) as UIFeature_Draggable;
                sprite = new UISprite(this, "UI_Apothecary", "rotator");
                sprite.Sprite.Slice(1, 8);
                sprite.TutorialFlash = true;
            }

            protected override void Update() {
                // Turning is locked while the apothecary is in Complete or PotionPouring mode.
                draggable.Enabled = shelf.Apothecary.Mode != Apothecary.Modes.Complete && shelf.Apothecary.Mode != Apothecary.Modes.PotionPouring;
                framesSinceCarouselSound++;

                if (draggable.State == UIFeature_Draggable.States.Held) {
                    // A mouse drag maps directly to the angle: 10 px of horizontal movement is
                    // 0.06 rad, about 3.4 degrees.
                    velocity = MathHelper.ToDegrees(BaseGame.mouseInput.GetPositionChange().X * 0.006f);
                    degrees += velocity;
                }
                else {
                    if (!Root.ActionHeld(UIManager.Actions.LeftTrigger) && GameStatePlayGame.keybindings.SecondaryThumbstick().Length() > BaseGame.MINIMUM_THUMBSTICK_SENSITIVITY) {
                        // The stick eases velocity 25% per frame toward a top speed of about 6.9
                        // degrees per frame at full deflection. Holding the left trigger skips
                        // this branch and lets the angle snap.
                        velocity += (MathHelper.ToDegrees(GameStatePlayGame.keybindings.SecondaryThumbstick().X * 0.12f) - velocity) * 0.25f;
                        degrees += velocity;
                    }
                    else {
                        // Snaps to the nearest 45-degree step, e.g. 100 to 90 and -100 to -90.
                        // Math.Round rounds halves to even, so 22.5 goes to 0 and 67.5 to 90.
                        int roundedDegrees = (int)Math.Round(degrees / 45f) * 45;
                        degrees = VectorMath.VelocityMove(degrees, roundedDegrees, ref velocity, 0.2f);
                    }
                }

                shelf.rotate = MathHelper.ToRadians(degrees);
                // Maps the angle onto the sprite's eight frames. For example, 45 degrees scales to
                // -19.63, becomes 4.37 after adding 8 three times, and so gives frame 4.
                float currentTestDeg = shelf.rotate * -25f;
                while (currentTestDeg < 0)
                    currentTestDeg += 8;
                int currentFrame = (int)currentTestDeg % 8;
                if (sprite.Sprite.CurrentSliceY != currentFrame) {
                    // Clicks are limited to one every three frames. The third argument runs from
                    // -0.5 when the bar turns slowly up to 0 at 5 degrees per frame or faster.
                    if (framesSinceCarouselSound > 2) {
                        SoundManager.PlaySound("ApothecaryCarouselClick", 1f, MathHelper.Clamp(Math.Abs(velocity) * 0.1f - 0.5f, -0.5f, 0f), false);
                        framesSinceCarouselSound = 0;
                    }
                    sprite.Sprite.CurrentSliceY = currentFrame;
                }
            }
        }

    }
}
