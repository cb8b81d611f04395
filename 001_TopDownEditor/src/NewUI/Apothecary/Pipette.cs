/*
 * A pipette that rises out of its rack, is dragged by the player until released, glides over the
 * cauldron, pours its ingredient in and then slides off to the right. Update runs a state machine
 * from Waiting through Rise, Drag and Pour to Finished. The holder starts it with Rise and is told
 * when the climb ends and when the pour is done. The boiler gets the ingredient once, halfway
 * through the pour animation, and finishing sets the apothecary to PotionIngredient mode.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Apothecary {
    public class Pipette:UIElementBase {
        private const int RISE_DISTANCE = 40;

        PotionIngredient ingredient;
        PipetteHolder holder;
        PotionBoiler boiler;
        UIFeature_Draggable draggable;
        UIFeature_AutoGoTo autoGoTo;
        Apothecary apothecary;
        /// <summary>
        /// Running total of the amounts passed to Add.
        /// </summary>
        int fullness;
        /// <summary>
        /// Frame counter that drives the particle flicker.
        /// </summary>
        int frames;
        UISprite spriteFront, spriteBack, spritePour;

        int xRiseOffset;
        bool alignedWithBoiler, pourSoundPlayed;
        Vector2 preRiseOffset, alignOffset, alignVelocity;
        float riseLerp, pourLerp;
        bool poured;
        Point startOffset;
        /// <summary>
        /// Pour position: 200 px right of and 100 px above the pipette's starting spot in the
        /// holder.
        /// </summary>
        Vector2 boilerTargetOffset;

        public States State { get; private set; }

        public Pipette(PipetteHolder holder, Point location, PotionBoiler potionBoiler, Apothecary apothecary):base(holder, new Rectangle(location, new Point(25, 75))) {
            this.holder = holder;
            this.apothecary = apothecary;
            boiler = potionBoiler;
            startOffset = Offset.Location;
            boilerTargetOffset = (new Vector2(200, -100) + startOffset.ToVector2());

            draggable = AddFeature(new UIFeature_Draggable(this, -100000, 100000, -100000, 100000).Disable()) as UIFeature_Draggable;
            // Letting go of a drag starts the pour through Release; the Drag state also calls
            // Release on a fresh left click.
            draggable.Released += Release;
            autoGoTo = AddFeature(new UIFeature_AutoGoTo(this, 0.2f).Disable()) as UIFeature_AutoGoTo;

            spriteBack = new UISprite(this, "UI_Apothecary", "tube_back") { HAlign = HAligns.Middle };
            spriteFront = new UISprite(this, "UI_Apothecary", "tube_front") { HAlign = HAligns.Middle, DrawLate = true };
            spritePour = new UISprite(this, "UI_Apothecary", "tube_pour") { HAlign = HAligns.Middle, Visible = false };
            // Eight horizontal frames, played forward and then back during the pour.
            spritePour.Sprite.Slice(8, 1);
        }

        public void Add(int amount, PotionIngredient ingredient) {
            // A null ingredient is only logged and is still stored; the pour later reads its
            // color.
            if (ingredient == null)
                Console.WriteLine("Ingredient is null?!");
            this.ingredient = ingredient;
            fullness += amount;
        }

        protected override void Update() {
            frames++;

            switch (State) {
                case States.Rise:
                    riseLerp += 0.03f;
                    // BackEaseInOut gives a 40 px climb that overshoots slightly at the ends.
                    // riseLerp grows 0.03 per frame, so the climb takes about 34 frames.
                    Offset.Location = new Point(Offset.Location.X, (int)preRiseOffset.Y - (int)PennerDoubleAnimation.BackEaseInOut(riseLerp, 0, RISE_DISTANCE, 1));
                    if (riseLerp >= 1) {
                        State = States.Drag;
                        draggable.Enabled = true;
                        // Only now does the holder drop this pipette from its list and clear its
                        // current pipette.
                        holder.TakeCurrentPipette();
                    }
                    break;
                case States.Drag:
                    if (Root.RootActionJustDown(UIManager.Actions.LeftMouseButton))
                        Release();
                    break;
                case States.Pour:
                    if (!alignedWithBoiler) {
                        // Glides to the pour spot and counts as aligned once within 1 px.
                        alignOffset = VectorMath.VelocityMove(alignOffset, boilerTargetOffset, ref alignVelocity, 0.5f);
                        Offset.Location = alignOffset.ToPoint();
                        if (Vector2.Distance(alignOffset, boilerTargetOffset) < 1)
                            alignedWithBoiler = true;
                    }
                    else {
                        // pourLerp grows 0.02 per frame, reaching 1 after 50 frames and 2, the
                        // end, after 100.
                        pourLerp += 0.02f;
                        if (pourLerp > 0.3 && pourLerp < 1) {
                            // The stream width peaks at 8 px when pourLerp is 0.7 and narrows on
                            // either side, e.g. 4 at 0.3 and 5 near 1.
                            int width = (int)(8 * (1 - Math.Abs(0.7f - pourLerp)));
                            ColorFixer.ColorFixerParticle partic = new ColorFixer.ColorFixerParticle(this, new Point(width / 2, 16 * 2 - 1 + (int)(pourLerp * 3)), ColorFixer.Types.CrushedLiquid, ingredient.PotionColor, boiler);
                            // In alternating groups of four frames the drop is whitened by 25%,
                            // which gives a flicker.
                            if (frames % 8 < 4) {
                                partic.BlendColor(Color.White, 0.25f);
                            }
                            partic.Offset.Width = width;
                            partic.SetWhite((int)(Math.Abs(Math.Sin(frames / 4f)) * 3));
                        }

                        if (pourLerp > 0.5f && !pourSoundPlayed) {
                            SoundManager.PlaySound("ApothecaryPourIntoCauldron", 1f);
                            pourSoundPlayed = true;
                        }

                        if (pourLerp < 1) {
                            // SmoothStep over 0.5 to 1 maps pourLerp 0 to 1 onto frames 0 to 7.
                            // Past 1 the same curve is subtracted from 7, playing frames 7 back to
                            // 0 by pourLerp 2.
                            spritePour.Sprite.CurrentSliceX = (int)Math.Round(MathHelper.SmoothStep(-7, 7, 0.5f + pourLerp * 0.5f));
                        }
                        else {
                            if (!poured) {
                                // poured keeps the ingredient from being added again on later
                                // frames.
                                boiler.AddIngredient(ingredient);
                                poured = true;
                            }
                            spritePour.Sprite.CurrentSliceX = 7 - (int)Math.Round(MathHelper.SmoothStep(-7, 7, 0.5f + (pourLerp - 1) * 0.5f));
                        }
                        if (pourLerp > 2) {
                            Finish();
                        }
                    }
                    break;
                case States.Finished:
                    autoGoTo.Enabled = true;
                    // Reset every frame: keeps the current height and sends the pipette toward X
                    // 600.
                    autoGoTo.TargetOffset.Y = Offset.Y;
                    autoGoTo.TargetOffset.X = 600;
                    break;
                case States.Waiting:
                    break;
                default:
                    break;
            }

        }

        void Finish() {
            // The holder slides along and picks its next pipette before the mode changes.
            holder.TrackSideways();
            State = States.Finished;
            apothecary.SetMode(Apothecary.Modes.PotionIngredient);
        }

        void Release() {
            draggable.Enabled = false;
            State = States.Pour;
            spritePour.Visible = true;
            spriteFront.Visible = false;
            spriteBack.Visible = false;
            // Dropped within 60 px either side of the pour spot and above it, the pipette pours in
            // place. Otherwise the glide starts from where it was dropped.
            if ((Offset.Location.X > boilerTargetOffset.X - 60) && (Offset.Location.X < boilerTargetOffset.X + 60) && Offset.Location.Y < boilerTargetOffset.Y)
                alignedWithBoiler = true;
            else
                alignOffset = Offset.Location.ToVector2();
        }

        public void Rise() {
            // A second call while rising is ignored, so the start point isn't overwritten
            // mid-climb.
            if (State == States.Rise)
                return;
            State = States.Rise;
            preRiseOffset = Offset.Location.ToVector2();
            xRiseOffset = Offset.X;
        }

        public enum States { Waiting, Rise, Drag, Pour, Finished }

    }
}
