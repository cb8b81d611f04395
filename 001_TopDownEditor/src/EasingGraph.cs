/*
 * Moves a marker up or down a vertical gauge of MAX_HEIGHT pixels and measures how far it sits
 * from a target "optimum" mark. Each Update call adds balanceVar to a raw counter, pos. When pos
 * passes maxcountVar it holds there for a while, then wraps to 0. The counter is mapped through a
 * cubic ease-in, so the marker starts slowly and then speeds up. Reset must run first to set the
 * optimum, its ±5 bounds and the speed. AdjustForMovingTarget then swings the optimum between
 * those bounds. maxcountVar and balanceVar are static, so every instance and its sliders share
 * them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using MonoProtoFramework.Debug;

namespace TopDownEditor
{
    public class EasingGraph
    {
        private static IntVariable maxcountVar = new IntVariable(2000, 16, 10000);
        GUIControlSlider maxCountSlider = new GUIControlSlider(new Rectangle(50,BaseGame.GameWindowHeight-100,200,20), 10, "Max Count", maxcountVar);
        static IntVariable balanceVar = new IntVariable(10, 1, 100);
        GUIControlSlider balanceSlider = new GUIControlSlider(new Rectangle(50,BaseGame.GameWindowHeight - 60,200,20),10, "Balance speed", balanceVar);
        public static int MAX_HEIGHT = 240;

        bool editMode;

        /// <summary>
        /// True for a gauge whose level grows down the screen. Every vertical calculation branches
        /// on it.
        /// </summary>
        bool downwards;
        /// <summary>
        /// Counts down the frames the marker rests at the top of the range before wrapping. It is
        /// reloaded with 50 after each wrap.
        /// </summary>
        int DELAY_BETWEEN_REPEAT = 50;
        int OptimumPosition = 200;

        public EasingGraph(bool GoingDown)
        {
            downwards = GoingDown;
        }

        int pos;
        public int Pos {
            get
            {
                return pos;
            }}
        private int MinOptimumPosition;
        private int MaxOptimumPosition;
        private bool movingDown = true;

        private Point GetCoolingSwordLocation(Point location, int currentCoolLevel)
        {
            if (currentCoolLevel < 8)
            {
                return new Point(location.X + currentCoolLevel * 90, location.Y);
            }
            else
            {
                return new Point(location.X + (currentCoolLevel - 8) * 90, location.Y + 223);
            }
        }

        /// <summary>
        /// Distance in gauge pixels between the eased marker level and the optimum. For example, a
        /// level of 30 with an optimum of 200 gives 170.
        /// </summary>
        public int DifferenceFromOptimum { get { return Math.Abs(GetEaseLevel() - OptimumPosition); } }
        public int MouseDifferenceFromOptimum { get { return Math.Abs(GetMouseLevel() - OptimumPosition); } }

        /// <summary>
        /// Converts the mouse Y coordinate to a level on the same 0..MAX_HEIGHT scale as
        /// GetEaseLevel. The offset subtracted depends on the gauge's direction. For an upward
        /// gauge the value is inverted, so a pointer higher on screen gives a higher level. For
        /// example, on a downward gauge a mouse Y of 278 gives 278-178=100.
        /// </summary>
        private int GetMouseLevel()
        {
            var v = MathHelper.Clamp(BaseGame.mouseInput.MousePosition.Y - (downwards?178:235),0,MAX_HEIGHT);
            if (!downwards)
            {
                return MAX_HEIGHT - v;
            }
            return v;
        }

        bool DrawGraph;
        private float MAX_LEVELS = 15f;

        /// <summary>
        /// The sliders only take input after Debug has turned on edit mode. They write straight
        /// into the shared static variables.
        /// </summary>
        public void Update(bool updateBar)
        {
            if (editMode)
            {
               maxCountSlider.Update();
                balanceSlider.Update();
            }
            if (updateBar)
            {
                pos += balanceVar.Value;
                // Once pos exceeds the maximum, it is pinned there and the call returns. Each
                // following call adds to pos again and lands back here, using up one unit of
                // delay. When the delay reaches 0 it is refilled and pos restarts at 0.
                if(pos > maxcountVar.Value)
                {
                    if (DELAY_BETWEEN_REPEAT > 0)
                    {
                        DELAY_BETWEEN_REPEAT--; 
                        pos = maxcountVar.Value;
                        return;
                    } else
                    {
                        DELAY_BETWEEN_REPEAT = 50;
                    }
                        pos = 0;
                }
            }
        }

        public void Draw(BaseGame game, Point startPoint)
        {
            if (editMode)
            {
                maxCountSlider.Draw(game, TextStyleEnum.PLAIN_LEFT);
                balanceSlider.Draw(game, TextStyleEnum.PLAIN_LEFT);
            }

            if (DrawGraph)
            {
                // Plots the easing curve one pixel per column across MAX_HEIGHT columns. The y for
                // each column is computed after that column's pixel is drawn.
                int height = startPoint.Y;
                for (int i = 0; i < MAX_HEIGHT; i++)
                {
                    game.DrawColoredRectangle(new Rectangle(startPoint.X + i, height,1,1), Color.White);
                    height = startPoint.Y + GetEasing(i, MAX_HEIGHT);
                }

                // Point is a struct, so this shift only moves the gauge drawn below to the right
                // of the plotted curve. The caller's point is unchanged.
                startPoint.X +=150;
            }

            Point dimensions;


            var spriteId = downwards ? 4586 : 4585;
            dimensions = BaseGame.allSprites.sprites[spriteId].sourceSize * new Point(2);

            var arrowsHorizontalOffset = 70;
            var ArrowsVertOffsetOffset = -7;

            var ArrowVerticalOffset = 35;
            Point position;
            // A downward gauge moves the arrow down from the top as the level rises. An upward
            // gauge places it from the bottom (MAX_HEIGHT plus the sprite height) and moves it up.
            // The sprite is rotated 270 or 90 degrees to match.
            if (downwards)
            {
                position = new Point(startPoint.X + arrowsHorizontalOffset, startPoint.Y + ArrowVerticalOffset + GetEaseLevel());
            }
            else
            {
                position = new Point(startPoint.X + arrowsHorizontalOffset, startPoint.Y + MAX_HEIGHT + dimensions.Y + ArrowsVertOffsetOffset - GetEaseLevel());
            }

            game.DrawSprite(
                BaseGame.allSprites.sprites[spriteId], 
                new Rectangle(position, dimensions),
                    Color.White, downwards ? 270 : 90, new Vector2(dimensions.X / 4, dimensions.Y / 4));

            UI_Helpers.DrawVerticalBox(game, startPoint, 5953, MAX_HEIGHT);
            // The optimum marker uses the same inversion as the arrow. It sits OptimumPosition
            // pixels from the top on a downward gauge, and that far from the bottom on an upward
            // one.
            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 5956, new Point(startPoint.X-2, startPoint.Y+30+ (downwards ? OptimumPosition : MAX_HEIGHT-OptimumPosition) ));
            if (editMode)
            {
                dimensions = BaseGame.allSprites.sprites[3141].sourceSize * new Point(2);
                position = new Point(1000, 50);

                game.DrawString("Level " + GetEaseLevel(), new Vector2(10, 10), Color.White);

            }
            
            if (GameStatePlayGame.DrawBSDebug)
            {
                game.DrawStyledString("DIFF " + DifferenceFromOptimum, new Vector2(startPoint.X+100, startPoint.Y), TextStyleEnum.SCORE_SCREEN_DESCRIPTION, TextAlignment.LEFT);
                game.DrawStyledString("MOUSELEVEL " + MouseDifferenceFromOptimum, new Vector2(startPoint.X + 100, startPoint.Y+20), TextStyleEnum.SCORE_SCREEN_DESCRIPTION, TextAlignment.LEFT);
                game.DrawStyledString("LEVEL " + GetEaseLevel(), new Vector2(startPoint.X + 100, startPoint.Y+40), TextStyleEnum.SCORE_SCREEN_DESCRIPTION, TextAlignment.LEFT);
                game.DrawStyledString("OPTIMUM " + OptimumPosition, new Vector2(startPoint.X + 100, startPoint.Y+60), TextStyleEnum.SCORE_SCREEN_DESCRIPTION, TextAlignment.LEFT);
                game.DrawStyledString("MOUSELEVEL " + GetMouseLevel(), new Vector2(startPoint.X + 100, startPoint.Y+80), TextStyleEnum.SCORE_SCREEN_DESCRIPTION, TextAlignment.LEFT);

                dimensions = BaseGame.allSprites.sprites[spriteId].sourceSize * new Point(2);

                // Draws a second, purple arrow at the mouse level, using the same placement rules
                // as the main arrow. This lets the mouse reading be compared with the marker.
                if (downwards)
                {
                    position = new Point(startPoint.X + arrowsHorizontalOffset, startPoint.Y + ArrowVerticalOffset + GetMouseLevel());
                }
                else
                {
                    position = new Point(startPoint.X + arrowsHorizontalOffset, startPoint.Y + MAX_HEIGHT + dimensions.Y + ArrowsVertOffsetOffset - GetMouseLevel());
                }

                game.DrawSprite(
                    BaseGame.allSprites.sprites[spriteId],
                    new Rectangle(position, dimensions),
                        Color.Purple, downwards ? 270 : 90, new Vector2(dimensions.X / 4, dimensions.Y / 4));


            }
        }

       
        /// <summary>
        /// Scales the eased counter back to gauge pixels. Decimal division avoids integer
        /// truncation before the multiply. With maxcount 2000 and pos 1000, a cubic ease-in gives
        /// 2000*(0.5)^3=250, and 250/2000*240=30.
        /// </summary>
        private int GetEaseLevel()
        {

            return (int)(((decimal)GetEasing(pos, maxcountVar.Value) / (decimal)maxcountVar.Value) * MAX_HEIGHT);
        }

        /// <summary>
        /// A cubic ease-in where the input range and the output range are both maxHeight. A value
        /// of 0 maps to 0 and maxHeight maps to maxHeight.
        /// </summary>
        private int GetEasing(int value, int maxHeight)
        {
            return (int)PennerDoubleAnimation.CubicEaseIn(value, 0, maxHeight, maxHeight);
        }

        /// <summary>
        /// Sets the bounds AdjustForMovingTarget uses to 5 pixels either side of the new optimum.
        /// It also restarts the counter at 0 and writes the speed into the shared balance variable,
        /// which affects every instance.
        /// </summary>
        internal void Reset(int inOptimum, int balance)
        {
            OptimumPosition = inOptimum;
            MaxOptimumPosition = OptimumPosition + 5;
            MinOptimumPosition = OptimumPosition - 5;
            movingDown = true;

        pos = 0;
            balanceVar.Value = balance;
        }

       
        /// <summary>
        /// Quantises the eased counter into MAX_LEVELS steps. With maxcount 2000, each step is
        /// 133.33. An eased value of 250 gives level 1, and the full range tops out at 15.
        /// </summary>
        public int GetDrawLevel()
        {

            var maxlevels = maxcountVar.Value  / MAX_LEVELS;
            return (int)((GetEasing(pos, maxcountVar.Value)) / maxlevels);
        }

        internal void Debug()
        {
            GameStatePlayGame.DrawDebug = true;
            editMode = true;
            DrawGraph = true;
        }

        private const int delayCount = 15;

        /// <summary>
        /// The counter runs from 0 up to delayCount. The optimum moves by v only on the call that
        /// finds the counter full, which is every 16th call. It changes direction whenever it is
        /// clamped at either bound set by Reset.
        /// </summary>
        internal void AdjustForMovingTarget(int v)
        {
            if (counter < delayCount)
            {
                counter++;
                return;
            } else
            {
                counter = 0;
            }

            if (movingDown)
            {
                OptimumPosition += v;
                if (OptimumPosition > MaxOptimumPosition)
                {
                    OptimumPosition = MaxOptimumPosition;
                    movingDown = false;
                }
            } else
            {
                OptimumPosition -= v;
                if (OptimumPosition < MinOptimumPosition)
                {
                    OptimumPosition = MinOptimumPosition;
                    movingDown = true;
                }
            }
        }

        int counter=0;

    }
}
