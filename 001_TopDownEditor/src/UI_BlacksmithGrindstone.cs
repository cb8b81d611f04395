/*
 * A two-pass grindstone minigame screen. Update runs the phase machine: accepting in CHOOSE calls
 * MoveToGrindPhase, then each pass lasts while the grind input is held, and its arrow follows the
 * X of a point circling the window centre at RotationDegrees. Releasing after the second pass
 * calls CalculateResult, which scores both arrows' horizontal distance from a randomly placed
 * mark. Draw renders the wheel, sword, mark and arrows, and also advances the wheel animation and
 * the spark particles, so those run once per draw call. MoveToGrindPhase must run before grinding,
 * because it sets wheelCenter, the arrow Y values and the mark.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class UI_BlacksmithGrindstone : UI_ScreenBase
    {
        public override string ErrorTitle { get { return "Can't grind"; } }
        public override string ErrorMessage { get { return "Nothing found to grind"; } }
        /// <summary>
        /// Draw tests phase with &gt;= (GRIND_FIRST, GRIND_SECOND), so the declared order of these
        /// values must match the order the game moves through them.
        /// </summary>
        private enum GrindstonePhase
        {
            CHOOSE, GRIND_WAIT, GRIND_FIRST, GRIND_SECOND_WAIT, GRIND_SECOND, RESULT
        }
        /// <summary>
        /// Never assigned in the constructor, so it starts as CHOOSE, the first enum value.
        /// </summary>
        private GrindstonePhase phase;

        /// <summary>
        /// Only X moves while grinding; Y is set in MoveToGrindPhase, and the 30x30 size is used to
        /// find the arrow's centre.
        /// </summary>
        Rectangle firstArrowPos = new Rectangle(0, 0, 30, 30);
        Rectangle secondArrowPos = new Rectangle(0, 0, 30, 30);
        /// <summary>
        /// Starts at 180 for each pass and wraps by subtracting 360 once it passes 360; Draw dims
        /// arrows outside the second pass while it is below 180.
        /// </summary>
        float RotationDegrees = 180;

        /// <summary>
        /// The target whose centre X arrows are scored against; MoveToGrindPhase replaces its X, Y
        /// and height, and only its 4-pixel width is kept.
        /// </summary>
        Rectangle mark = new Rectangle(0, 0, 4, 200);
        List<FakeParticle> fakeParticles = new List<FakeParticle>();
        int WheelRadius = 150;
        /// <summary>
        /// Degrees added per Update while the grind input is held; SetupForGrindingInCrafting
        /// overwrites it.
        /// </summary>
        float ROTATION_SPEED = 1.3f;
        int WHEEL_TO_ARROW_GAP = 40;
        BlacksmithBalancing balancing = new BlacksmithBalancing();

        int selectedItem;
        Shop associatedShop;
        SoundEffectInstance ambientSound;
        SoundEffectInstance playerActionSound;
        /// <summary>
        /// Set only by CalculateResult, so it keeps its previous value until a second pass ends.
        /// </summary>
        public int Sharpness;
        /// <summary>The sharpness rating shown (with its sound) once the second pass ends.</summary>
        StarRatingWindow stars;

        //grindstone pic
        int grindstoneFrame;
        /// <summary>
        /// Counts down once per Draw call; on reaching zero the wheel advances one frame and
        /// reloads to 25, or to 8 while grinding.
        /// </summary>
        int frameTillAnimate = PER_ANIMATE;
        static int PER_ANIMATE = 25;
        static int PER_ANIMATE_GRINDING = 8;
        /// <summary>
        /// Screen Y of the wheel's middle; both MoveToGrindPhase and Draw compute it from the
        /// doubled wheel sprite height.
        /// </summary>
        int wheelCenter;
        /// <summary>
        /// Shifts the background, wheel and sword; the mark, arrows and control hint are drawn only
        /// while it is zero.
        /// </summary>
        Point offset = Point.Zero;

        public UI_BlacksmithGrindstone(PlayerEntity parent) : base(parent)
        {
        }

        /// <summary>
        /// Stops, disposes and nulls each instance, so a second call finds nulls and does nothing.
        /// </summary>
        public void CleanupSounds()
        {
            if (ambientSound != null)
            {
                ambientSound.Stop();
                ambientSound.Dispose();
                ambientSound = null;
            }
            if (playerActionSound != null)
            {
                playerActionSound.Stop();
                playerActionSound.Dispose();
                playerActionSound = null;
            }
        }

        /// <summary>
        /// The key actions registered under ID 4 are removed only when a shop is associated.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            CleanupSounds();
            if (associatedShop != null)
            {
                BaseGame.inputManager.RemoveAllKeyActionsForID(4);
            }
        }

        internal override void Update()
        {
            switch (phase)
            {
                case GrindstonePhase.CHOOSE:
                    if (BaseGame.IsButtonJustDown_Old(Buttons.A) || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT))
                    {
                        MoveToGrindPhase();
                    }
                    if (IsExitKeyPressed())
                    {
                        Finished = true;
                    }
                    break;
                case GrindstonePhase.GRIND_WAIT:
                    // Because CHOOSE reacts to a just-pressed accept and this checks a held input,
                    // keeping accept down after choosing starts the first pass on the next Update.
                    if (GrindKeyDown())
                    {
                        phase = GrindstonePhase.GRIND_FIRST;
                        firstArrowPos.X = GetArrowPosition(); 
                    }
                    break;
                case GrindstonePhase.GRIND_FIRST:
                    // Releasing ends the pass; the loop fades over 0.2 and the reference is
                    // dropped, so the next press plays the impact and starts a fresh loop.
                    if (!GrindKeyDown())
                    {
                        phase = GrindstonePhase.GRIND_SECOND_WAIT;
                        if (playerActionSound != null)
                        {
                            SoundManager.FadeOutSound(playerActionSound, 0.2);
                            playerActionSound = null;
                        }
                    }
                    else
                    {
                        // Runs only on the first held frame, when no loop exists yet.
                        if (playerActionSound == null)
                        {
                            SoundManager.Play("GrindingImpact");
                            playerActionSound = SoundManager.PlayLoopingSoundWithFadeIn("GrindingOn", 0.2);
                        }
                        // With the default 1.3, holding for 100 Updates moves RotationDegrees from
                        // 180 to 310.
                        RotationDegrees += ROTATION_SPEED;
                        firstArrowPos.X = GetArrowPosition();
                        if (RotationDegrees > 360) RotationDegrees -= 360;
                        // Sparks appear above the wheel centre: with Height 30, integer math gives
                        // 30 / 3 * 2 = 20 pixels up.
                        CreateSparksAtPosition(firstArrowPos.X, wheelCenter - firstArrowPos.Height / 3 * 2);
                    }
                    break;
                case GrindstonePhase.GRIND_SECOND_WAIT:
                    if (GrindKeyDown())
                    {
                        phase = GrindstonePhase.GRIND_SECOND;
                        // Both passes begin at 180, so they sweep from the same starting point.
                        RotationDegrees = 180;
                        secondArrowPos.X = GetArrowPosition();
                    }
                    break;
                case GrindstonePhase.GRIND_SECOND:
                    if (!GrindKeyDown())
                    {
                        phase = GrindstonePhase.RESULT;
                        // Scoring happens on the release frame, before the sound fades.
                        CalculateResult();
                        if (playerActionSound != null)
                        {
                            SoundManager.FadeOutSound(playerActionSound, 0.4);
                            playerActionSound = null;
                        }
                    }
                    else
                    {
                        if (playerActionSound == null)
                        {
                            SoundManager.Play("GrindingImpact");
                            playerActionSound = SoundManager.PlayLoopingSoundWithFadeIn("GrindingOn", 0.2);
                        }
                        RotationDegrees += ROTATION_SPEED;
                        secondArrowPos.X = GetArrowPosition();
                        // These sparks go below the wheel centre, 30 / 2 = 15 pixels down.
                        CreateSparksAtPosition(secondArrowPos.X, wheelCenter + secondArrowPos.Height / 2);
                        if (RotationDegrees > 360) RotationDegrees -= 360;
                    }
                    break;
                case GrindstonePhase.RESULT:
                    // RESULT lasts one Update, so the result appears for a single frame before the
                    // screen reports Finished.
                    Finished = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Next(-1, 4) yields -1 to 3, and the loop runs no times for -1 or 0, so 0 to 3 sparks are
        /// added per call. The sprite index falls in 3336 to 3340. Position jitter is an even value
        /// from -10 to 8, and each velocity part is one of -4, -2, 0 or 2, because each upper bound
        /// is exclusive.
        /// </summary>
        private void CreateSparksAtPosition(int x, int y)
        {
            int totalparticles = BaseGame.randgenerator.Next(-1, 4);
            for (int i = 0; i < totalparticles; i++)
            {
                fakeParticles.Add(new FakeParticle(BaseGame.randgenerator.Next(3336, 3340 + 1), 0, 15, new Point(x + BaseGame.randgenerator.Next(-5, 5) * 2, y + BaseGame.randgenerator.Next(-5, 5) * 2), new Vector2(BaseGame.randgenerator.Next(-2, 2) * 2, BaseGame.randgenerator.Next(-2, 2) * 2)));
            }
        }

        /// <summary>
        /// Only X of the circle point is used; each arrow's Y stays fixed at the value
        /// MoveToGrindPhase gave it.
        /// </summary>
        int GetArrowPosition()
        {
            Vector2 posOnCircle = VectorMath.GetPositionOnCircle(BaseGame.GameWindowRect.Center.ToVector2(), RotationDegrees, WheelRadius);
            return (int)posOnCircle.X;
        }

        /// <summary>
        /// True if the right trigger is past 0.2, the primary mouse button is held, or the accept
        /// mapping is held.
        /// </summary>
        private static bool GrindKeyDown()
        {
            return BaseGame.currentGamePadState.Triggers.Right > 0.2f || GameStatePlayGame.IsPrimaryMouseButtonPressed() || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_ACCEPT);
        }

        /// <summary>
        /// The wheel sprite is drawn at double size, so a 100-pixel-high sprite gives wheelCenter =
        /// window height - 250 + 100. The first arrow sits 40 + 30 = 70 pixels above the centre and
        /// the second 40 below it. The mark spans 80 pixels centred on the wheel.
        /// </summary>
        void MoveToGrindPhase()
        {
            Point size = BaseGame.allSprites.sprites[3127].sourceSize * new Point(2);
            wheelCenter = BaseGame.GameWindowHeight - 250 + size.Y / 2;
            firstArrowPos.Y = wheelCenter - WHEEL_TO_ARROW_GAP - firstArrowPos.Height;
            secondArrowPos.Y = wheelCenter + WHEEL_TO_ARROW_GAP;
            RotationDegrees = 180;
            // Next(260, 320) picks a whole angle from 260 to 319, and only that point's X is kept
            // for the mark.
            Vector2 posOnCircle = VectorMath.GetPositionOnCircle(BaseGame.GameWindowRect.Center.ToVector2(), BaseGame.randgenerator.Next(180 + 80, 180 + 140), WheelRadius);
            mark.X = (int)posOnCircle.X;
            mark.Height = WHEEL_TO_ARROW_GAP * 2;
            mark.Y = wheelCenter - mark.Height / 2;
            // The ambient loop starts only once, even when crafting calls this again.
            if (ambientSound == null)
            {
                ambientSound = SoundManager.PlayLoopingSound("GrindingOff");
            }
            phase = GrindstonePhase.GRIND_WAIT;
        }

        /// <summary>
        /// Example: mark centre X 700 and arrow centres 690 and 725 give diffs -10 and 25, an
        /// average of (10 + 25) / 2 = 17 with integer division, and Sharpness = MAX_SHARPNESS - 17.
        /// </summary>
        private void CalculateResult()
        {
            int diffToMark1 = firstArrowPos.Center.X - mark.Center.X;
            int diffToMark2 = secondArrowPos.Center.X - mark.Center.X;
            int avgDiff = (Math.Abs(diffToMark1) + Math.Abs(diffToMark2)) / 2;
            Sharpness = balancing.MAX_SHARPNESS - avgDiff;
            int rating = balancing.GetSharpnessRating(Sharpness);
            stars = new StarRatingWindow();
            stars.Init(rating, new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2), true);
        }

        public override bool ShouldPlayerAnimate()
        {
            return true;
        }

        /// <summary>
        /// Besides rendering, this changes the wheel frame, frameTillAnimate, wheelCenter and the
        /// particle list, so skipping draws pauses them.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            if (GameStatePlayGame.DrawDebug)
            {
                game.DrawStyledString(phase.ToString(), new Vector2(50, 10), TextStyleEnum.HEADING, TextAlignment.MID_LEFT, GlobalFonts.HeadingsFont);
            }

            switch (phase)
            {
                case GrindstonePhase.CHOOSE:
                    int yPosition = 50;
                    Rectangle destinationRect = new Rectangle(100, yPosition, 200, 64);
                    Point spriteSize = new Point(42, 44);                  
                    if (BaseGame.LastUsedController)
                    {
                        game.DrawStyledString("A - Accept", new Vector2(150, 50 + 340), TextStyleEnum.NORMAL, TextAlignment.MID_LEFT);
                        game.DrawStyledString("B - Cancel", new Vector2(300, 50 + 340), TextStyleEnum.NORMAL, TextAlignment.MID_LEFT);
                    }
                    break;
                case GrindstonePhase.GRIND_WAIT:
                case GrindstonePhase.GRIND_FIRST:
                case GrindstonePhase.GRIND_SECOND_WAIT:
                case GrindstonePhase.GRIND_SECOND:
                case GrindstonePhase.RESULT:                    
                    {
                        //draw the bg in case there is no decoration
                        game.DrawColoredRectangle(
                            new Rectangle(UIPositionManager.BS_GrindBox.OnScreenRect.Location + offset, UIPositionManager.BS_GrindBox.OnScreenRect.Size),
                            Color.Black * 0.8f);
                        //draw the wheel
                        Point wheelSize = BaseGame.allSprites.sprites[3127].sourceSize * new Point(2);
                        // Recomputed every draw with the same formula as MoveToGrindPhase,
                        // following the current window height.
                        wheelCenter = BaseGame.GameWindowHeight - 250 + wheelSize.Y / 2;
                        game.DrawSprite(BaseGame.allSprites.sprites[3127 + grindstoneFrame], 
                            new Rectangle(BaseGame.GameWindowWidth / 2 - wheelSize.X /  2 + offset.X, BaseGame.GameWindowHeight - 250 + offset.Y, wheelSize.X, wheelSize.Y), Color.White);
                        //animate the wheel
                        frameTillAnimate--;
                        // While the input is held, the countdown is cut to at most 8, so the wheel
                        // speeds up at once instead of waiting out an idle delay.
                        if (GrindKeyDown() && frameTillAnimate > PER_ANIMATE_GRINDING)
                        {
                            frameTillAnimate = PER_ANIMATE_GRINDING;
                        }

                        // Cycles frames 0 to 5, six sprites starting at index 3127.
                        if (frameTillAnimate <= 0)
                        {
                            frameTillAnimate = GrindKeyDown() ? PER_ANIMATE_GRINDING : PER_ANIMATE;
                            grindstoneFrame++;
                            if (grindstoneFrame > (6 - 1))
                            {
                                grindstoneFrame = 0;
                            }
                        }

                        Point swordSize = BaseGame.allSprites.sprites[3139].sourceSize * new Point(2);
                        Rectangle finalRect = new Rectangle(BaseGame.GameWindowWidth / 2 - swordSize.X /  2 + offset.X, wheelCenter - swordSize.Y / 2 + offset.Y, swordSize.X, swordSize.Y);
                        // Each branch picks a 219x28 row of the same sheet: row y 0 in the first
                        // pass, y 58 in the second, and y 29 in every other phase.
                        if (phase == GrindstonePhase.GRIND_FIRST)
                        {
                            Rectangle source = SpriteSheets.GetSource("Black Smith UI", "swords_horizontal");
                            SpriteSheets.DrawFrame("Black Smith UI", "swords_horizontal", finalRect, Color.White, 0, null, SpriteEffects.None, true,
                                new Rectangle(new Point(0, 0), new Point(219, 28)));
                        }
                        else if (phase == GrindstonePhase.GRIND_SECOND)
                        {
                            Rectangle source = SpriteSheets.GetSource("Black Smith UI", "swords_horizontal");
                            SpriteSheets.DrawFrame("Black Smith UI", "swords_horizontal", finalRect, Color.White, 0, null, SpriteEffects.None, true, 
                                new Rectangle(new Point(0, 29 * 2), new Point(219, 28)));
                        }
                        else
                        {
                            Rectangle source = SpriteSheets.GetSource("Black Smith UI", "swords_horizontal");
                            SpriteSheets.DrawFrame("Black Smith UI", "swords_horizontal", finalRect, Color.White, 0, null, SpriteEffects.None, true,
                                new Rectangle(new Point(0, 29), new Point(219, 28)));
                        }

                        DrawFakeParticles(game);

                        if (offset == Point.Zero)
                        {
                            game.DrawColoredRectangle(mark, Color.Black);

                            // Outside the second-pass phases, an arrow is drawn at 0.3 opacity
                            // whenever RotationDegrees is below 180, which during the first pass
                            // happens only after the angle wraps past 360.
                            if (phase >= GrindstonePhase.GRIND_FIRST)
                            {
                                spriteSize = BaseGame.allSprites.sprites[4585].sourceSize * new Point(2);
                                game.DrawSprite(BaseGame.allSprites.sprites[4585], 
                                    new Rectangle(firstArrowPos.Center.X - spriteSize.X / 2, firstArrowPos.Center.Y - spriteSize.Y / 2, spriteSize.X, spriteSize.Y),
                                    phase != GrindstonePhase.GRIND_SECOND && phase != GrindstonePhase.GRIND_SECOND_WAIT ? Color.White * (RotationDegrees < 180 ? 0.3f : 1f) : Color.White);
                            }
                            // The second arrow appears only from GRIND_SECOND on. It is fully
                            // opaque in that phase, and in RESULT its opacity follows the same
                            // below-180 rule.
                            if (phase >= GrindstonePhase.GRIND_SECOND)
                            {
                                spriteSize = BaseGame.allSprites.sprites[4586].sourceSize * new Point(2);
                                game.DrawSprite(BaseGame.allSprites.sprites[4586],
                                   new Rectangle(secondArrowPos.Center.X - spriteSize.X / 2, secondArrowPos.Center.Y - spriteSize.Y / 2, spriteSize.X, spriteSize.Y),
                                   phase != GrindstonePhase.GRIND_SECOND && phase != GrindstonePhase.GRIND_SECOND_WAIT ? Color.White * (RotationDegrees < 180 ? 0.3f : 1f): Color.White);
                            }

                            // The hint shows the mouse sprite or "RT", depending on whether a
                            // controller was used last.
                            if (!BaseGame.LastUsedController)
                            {
                                UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetPrimaryMouseSpriteHeldDown()), "Grind", new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100));
                            }
                            else
                            {
                                UI_Helpers.DrawControlIndicator(game, "RT", "Grind", new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100));
                            }
                        }

                        // The debug lines show each star threshold as a distance on both sides of
                        // the mark.
                        if (GameStatePlayGame.DrawDebug)
                        {
                            DrawRatingLine(game, balancing.SHARP_FIVE_STAR_DIFFERENCE, 5);
                            DrawRatingLine(game, balancing.SHARP_FOUR_STAR_DIFFERENCE, 4);
                            DrawRatingLine(game, balancing.SHARP_THREE_STAR_DIFFERENCE, 3);
                            DrawRatingLine(game, balancing.SHARP_TWO_STAR_DIFFERENCE, 2);
                        }
                    }

                    break;
                default:
                    break;
            }
 
        }

        /// <summary>
        /// Each particle is updated and drawn in the same pass; when a finished one is removed, i
        /// steps back so the next particle is not skipped.
        /// </summary>
        private void DrawFakeParticles(BaseGame game)
        {
            for (int i = 0; i < fakeParticles.Count; i++)
            {
                fakeParticles[i].Update();
                if (fakeParticles[i].Finished)
                {
                    fakeParticles.RemoveAt(i);
                    i--;
                    continue;
                }
                fakeParticles[i].Draw(game);
            }
        }

        /// <summary>
        /// Draws two 2-pixel gold lines at mark centre ± lineDiff over the mark's height, each
        /// labelled with the rating 20 pixels above the mark.
        /// </summary>
        void DrawRatingLine(BaseGame game, int lineDiff, int rating)
        {
            game.DrawLine(Color.Gold, new Vector2(mark.Center.X - lineDiff, mark.Y), new Vector2(mark.Center.X - lineDiff, mark.Bottom), 2);
            game.DrawLine(Color.Gold, new Vector2(mark.Center.X + lineDiff, mark.Y), new Vector2(mark.Center.X + lineDiff, mark.Bottom), 2);
            game.DrawStyledString(rating.ToString(), new Vector2(mark.Center.X - lineDiff, mark.Y - 20), TextStyleEnum.NORMAL, TextAlignment.TOP_MID);
            game.DrawStyledString(rating.ToString(), new Vector2(mark.Center.X + lineDiff, mark.Y - 20), TextStyleEnum.NORMAL, TextAlignment.TOP_MID);
        }

        /// <summary>
        /// Only the X values are reset, to 80 pixels either side of the window centre; Y keeps
        /// whatever MoveToGrindPhase last set.
        /// </summary>
        internal override void ResolutionChange()
        {
            firstArrowPos.X = BaseGame.GameWindowWidth / 2 - 80;
            secondArrowPos.X = BaseGame.GameWindowWidth / 2 + 80 - secondArrowPos.Width;
        }

        /// <summary>
        /// Skips CHOOSE by going straight to GRIND_WAIT, and clears Finished so a screen that
        /// already ended can run again.
        /// </summary>
        internal void SetupForGrindingInCrafting(float grindingspeed)
        {
            ROTATION_SPEED = grindingspeed;
            MoveToGrindPhase();
            Finished = false;
        }

        /// <summary>
        /// A non-zero offset hides the mark, arrows and control hint in Draw.
        /// </summary>
        internal void SetOffset(Point point)
        {
            this.offset = point;
        }
    }
}
