/*
 * Draws an animated water tile behind a parent game object, in colours that follow the current
 * season. Init must run first: it stores the parent and randomises where the side gaps sit, and
 * Draw reads the parent's Location every frame. Draw also drives the animation, calling Update
 * only while the editor has a map loaded and is not previewing player movement. Update runs three
 * separate countdown timers, one for each layer (surface ripple, main frame and scroll offset).
 * SetWaterDir sets the scroll vector and the stick direction that picks Draw's layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor {
    public class Component_OldWater {
        /// <summary>
        /// These public statics count Update calls and are shared by every instance; a change takes
        /// effect the next time a counter is reset.
        /// </summary>
        public static int BASE_MOVE_SPEED = 5;
        public static int MAIN_WATER_SPEED = 20;
        public static int TOP_WATER_SPEED = 10;
        public static int DELAY_BETWEEN_TOP_WATER = 5;

        private Vector2 BaseWaterDirection = Vector2.Zero;
        /// <summary>
        /// Starts at 10 rather than MAIN_WATER_SPEED, so the first main frame change comes sooner
        /// than later ones.
        /// </summary>
        private int CountTillNextFrame = 10;
        private int MoveCountTillNextFrame = BASE_MOVE_SPEED;
        private int TopMoveCountTillNextFrame = TOP_WATER_SPEED;
        private int TopDelayBetweenNextWater = -1;
        private StickDirection waterstick;
        private Rectangle basewater = new Rectangle(269, 1, 64, 64);
        private Rectangle mainwater = new Rectangle(135, 34 + 0, 32, 32);
        private Rectangle topwater = new Rectangle(1, 1, 32, 32);
        private Point topwaterpos = new Point(30, 30);
        private static Rectangle sideWaterLeft = new Rectangle(118 , 67, 14, 32);
        private static Rectangle sideWaterRight = new Rectangle(118 + 50 , 67, 14, 32);
        /// <summary>
        /// Cached texture lookup shared by all instances; -1 means it has not been resolved yet.
        /// </summary>
        private static int WaterTexture = -1;

        private Point RandomSideLeftPos = new Point(4, 0);
        private Point RandomSideRightPos = new Point(100, 0);
        private bool flipSides = false;
        private Vector2 MainWaterMidPoint = new Vector2(25, 60);
        private ScriptableGameObject parent;

        /// <summary>
        /// Returns the raw vector given to SetWaterDir.
        /// </summary>
        public Vector2 WaterDir {
            get {
                return BaseWaterDirection;
            }
        }

        /// <summary>
        /// The derived stick direction decides in Draw whether vertical or horizontal bands are
        /// drawn.
        /// </summary>
        public void SetWaterDir(Vector2 waterDir) {
            BaseWaterDirection = waterDir;
            waterstick = BaseGame.GetDirectionFromVector(waterDir);
        }

        internal void Init(ScriptableGameObject inParent) {
            parent = inParent;
            // Next(64) gives 0..63, so each 64-pixel gap stays inside the 128-pixel tile.
            RandomSideLeftPos.Y = BaseGame.randgenerator.Next(64);
            RandomSideRightPos.Y = BaseGame.randgenerator.Next(64);
            flipSides = BaseGame.randgenerator.Next(2) == 1;
        }

        /// <summary>
        /// Spring and winter each get their own tint; summer, autumn, NONE and any other value
        /// share one colour.
        /// </summary>
        private Color GetWaterColor() {
            switch (SeasonSpriteManager.SeasonAsEnum) {
                case SeasonEnum.SPRING:
                    return new Color(42, 155, 171);

                case SeasonEnum.SUMMER:
                    return new Color(45, 169, 161);

                case SeasonEnum.AUTUMN:
                    return new Color(45, 169, 161);

                case SeasonEnum.WINTER:
                    return new Color(0, 133, 126);

                case SeasonEnum.NONE:
                    return new Color(45, 169, 161);

                default:
                    return new Color(45, 169, 161);
            }
        }

        internal void Update() {
            CountTillNextFrame--;
            MoveCountTillNextFrame--;
            TopMoveCountTillNextFrame--;
            // Runs every TOP_WATER_SPEED (10) calls. The source Y steps 1, 102, 203, 304, 405.
            // Once it reaches 400 or more, a random pause of 2..4 further ticks starts. The tick
            // that sets the pause does not count down.
            if (TopMoveCountTillNextFrame <= 0) {
                TopMoveCountTillNextFrame = TOP_WATER_SPEED;
                if (topwater.Y < (300 + 100)) {
                    topwater.Y += 101;
                } else if (topwater.Y >= (300 + 100)) {
                    if (TopDelayBetweenNextWater == -1) {
                        TopDelayBetweenNextWater = BaseGame.randgenerator.Next(2, DELAY_BETWEEN_TOP_WATER);
                    } else {
                        TopDelayBetweenNextWater--;
                        if (TopDelayBetweenNextWater <= 0) {
                            TopDelayBetweenNextWater = -1;
                            // Restart the ripple in one of three source columns 33 pixels apart,
                            // at a new random offset of 0..63.
                            topwater.Y = 1;
                            int picker = BaseGame.randgenerator.Next(3);
                            if (picker == 0) {
                                topwater.X = 1;
                            } else if (picker == 1) {
                                topwater.X = 34;
                            } else if (picker == 2) {
                                topwater.X = 67;
                            }

                            topwaterpos.X = BaseGame.randgenerator.Next(64);
                            topwaterpos.Y = BaseGame.randgenerator.Next(64);
                        }
                    }
                }
            }

            // Every BASE_MOVE_SPEED calls the midpoint moves by the direction and wraps into
            // 0..128. For example, X=126 with direction (5,0) gives 131, which becomes 3.
            if (MoveCountTillNextFrame <= 0) {
                MoveCountTillNextFrame = BASE_MOVE_SPEED;
                MainWaterMidPoint += BaseWaterDirection;
                if (MainWaterMidPoint.X > 128) {
                    MainWaterMidPoint.X -= 128;
                }

                if (MainWaterMidPoint.X < 0) {
                    MainWaterMidPoint.X += 128;
                }

                if (MainWaterMidPoint.Y > 128) {
                    MainWaterMidPoint.Y -= 128;
                }

                if (MainWaterMidPoint.Y < 0) {
                    MainWaterMidPoint.Y += 128;
                }
            }

            if (CountTillNextFrame <= 0) {
                // Source Y cycles through 34, 135, 236 and 337; the next step, 438, is above 400
                // and resets to 34, so there are four frames.
                mainwater.Y += 101;
                if (mainwater.Y > (300 + 100)) {
                    mainwater.Y = 34;
                }

                CountTillNextFrame = MAIN_WATER_SPEED;
            }
        }

        internal void Draw(BaseGame game) {
            if (WaterTexture == -1) {
                // The lookup runs only once; after that every instance reuses the static index.
                WaterTexture = BaseGame.GetBackgroundTextureIndex("Water", true);
            }

            int WaterTextureIdx = SeasonSpriteManager.SeasonToTextureFileIndex[WaterTexture].GetSeasonTextureIdx();
            Color waterColor = GetWaterColor();
            // A parent with no size is given the 128x128 tile size that the drawing offsets below
            // assume.
            if (parent.Location.Width == 0) {
                parent.Location.Size = new Point(128);
            }

            if (!GameStateGameModeEditor.PreviewingPlayerMovement && GameStateGameModeEditor.currentMap != null) {
                Update();
            }

            // These statics are shared, so the last instance drawn sets their Y.
            sideWaterLeft.Y = mainwater.Y + 33;
            sideWaterRight.Y = mainwater.Y + 33;
            // For moving water other than UP, draw two 24-pixel-wide vertical strips at x 4 and x
            // 100. Each strip leaves a 64-pixel gap starting at its random Y. For example, Y=10
            // fills 0..10 and 74..128. Full-height edge strips RandomSideLeftPos.X wide are drawn
            // on both sides.
            if (waterstick != StickDirection.NONE && waterstick != StickDirection.UP) {
                int height = 24;
                game.DrawColoredRectangle(new Rectangle(parent.Location.Location + new Point(RandomSideLeftPos.X, 0), new Point(height, RandomSideLeftPos.Y)), waterColor);
                game.DrawColoredRectangle(new Rectangle(parent.Location.Location + new Point(RandomSideLeftPos.X, RandomSideLeftPos.Y + 64), new Point(height, 128 - (RandomSideLeftPos.Y + 64))), waterColor);

                game.DrawColoredRectangle(new Rectangle(parent.Location.Location + new Point(RandomSideRightPos.X, 0), new Point(height, RandomSideRightPos.Y)), waterColor);
                game.DrawColoredRectangle(new Rectangle(parent.Location.Location + new Point(RandomSideRightPos.X, RandomSideRightPos.Y + 64), new Point(height, 128 - (RandomSideRightPos.Y + 64))), waterColor);


                game.DrawColoredRectangle(new Rectangle(parent.Location.Location, new Point(RandomSideLeftPos.X, 128)), waterColor);
                game.DrawColoredRectangle(new Rectangle(parent.Location.Location + new Point(128 - RandomSideLeftPos.X, 0), new Point(RandomSideLeftPos.X, 128)), waterColor);
            } else {
                // Still water, or water moving UP, gets 28-pixel bands along the top (0..28) and
                // the bottom (100..128).
                game.DrawColoredRectangle(new Rectangle(parent.Location.Location, new Point(128, 28)), waterColor);
                game.DrawColoredRectangle(new Rectangle(parent.Location.Location + new Point(0, 100), new Point(128, 28)), waterColor);
            }
        }

    }
}
