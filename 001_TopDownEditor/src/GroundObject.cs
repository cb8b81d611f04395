/*
 * Simulates a spill as a 100x100 grid of 2-pixel cells centred on Location. Construction seeds the
 * centre cell and marks cells over map collision as blocked. Each Update counts Counter down and,
 * while Counter is above STOP_EXPANDING and Location is narrower than MAX_SIZE, runs a random
 * spread pass on every tenth frame. Draw fades the filled cells once Counter drops below 200.
 * Drink and AddLiquid move Counter from outside, and when it reaches zero the spill removes itself
 * from the current map and clears Alive.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Diagnostics;
using System.Linq;
using TopDownEditor;

//ground object used for honey, jam, milk spilled on the ground.  These expand on the ground and eventually disappear.
//These all give slow speed, honey the most slow and jam has little slow effect.  
namespace TopDownEditor
{
    public class GroundObject : ScriptableGameObject
    {
        /// <summary>
        /// AddLiquid raises it by 5 and Drink lowers it, so it can go above 500.
        /// </summary>
        int Counter = 500; //goes from 500-0, at 0 removed from map
        float MAX_SIZE = 20f;
        /// <summary>
        /// With the defaults, the spread passes run at Counter 490, 480 and so on down to 310,
        /// which is 19 passes.
        /// </summary>
        float STOP_EXPANDING = 300f;
        public bool Alive = true;

        //used for drawing
        int[,] WaterGrid = new int[100, 100];
        int sizePerTile = 2;

        public Color GroundColor = Color.White;
        public SpillType type = SpillType.MILK;
        /// <summary>
        /// Stays 0 for milk and for any type the switch does not list.
        /// </summary>
        public float SpeedEffect;
        public GroundObject(SpillType type, Rectangle location)
        {
            this.type = type;
            Drawable = true;
            Updateable = true;
            // Seeds cell [50,50], the one under Location.Center, which every spread starts from.
            WaterGrid[WaterGrid.GetLength(0) / 2, WaterGrid.GetLength(1) / 2] = 1;
            switch (type)
            {
                case SpillType.HONEY:
                    SpeedEffect = 0.2f;
                    break;
                case SpillType.JAM:
                    SpeedEffect = 0.8f;
                    break;
            }
            // Must be set before PrepopulateOuterEdges, because the grid origin comes from
            // Location.Center.
            Location = location;

            PrepopulateOuterEdges();
        }

        internal override bool ShouldSave()
        {
            return false;//can't get drawn on maps
        }

        private void PrepopulateOuterEdges()
        {
            // Centre minus 100 pixels on each axis. For a centre of (400,300), the origin is
            // (300,200), and cell (x,y) tests the point (300+2x, 200+2y).
            Point topLeftCorner = new Point(Location.Center.X - (sizePerTile * (WaterGrid.GetLength(0) / 2)), Location.Center.Y - (sizePerTile * (WaterGrid.GetLength(1) / 2)));

            for (int y = 0; y < WaterGrid.GetLength(1); y++)
            {
                for (int x = 0; x < WaterGrid.GetLength(0); x++)
                {
                    // Tests one point per cell. This also overwrites the seeded centre cell when
                    // its point has collision.
                    if (GameStatePlayGame.currentMap.AccurateDoesPositionHaveCollision(new Point(topLeftCorner.X + (x * sizePerTile), topLeftCorner.Y + (y * sizePerTile))))
                    {
                        WaterGrid[x, y] = -1; //never drawn, only keeps the liquid from expanding into collisions
                    }
                }
            }
        }

        public override void Draw(BaseGame game)
        {
            // Uses the same origin as PrepopulateOuterEdges, so the blocked cells line up with the
            // drawn ones.
            Point topLeftCorner = new Point(Location.Center.X - (sizePerTile * (WaterGrid.GetLength(0) / 2)), Location.Center.Y - (sizePerTile * (WaterGrid.GetLength(1) / 2)));

            Rectangle area = new Rectangle(topLeftCorner.X, topLeftCorner.Y, sizePerTile, sizePerTile);
            for (int y = 0; y < WaterGrid.GetLength(1); y++)
            {
                for (int x = 0; x < WaterGrid.GetLength(0); x++)
                {
                    if (WaterGrid[x, y] == 1)
                    {
                        float percent = 1;
                        if (Counter < 200)
                        {
                            // For example, Counter 100 gives half alpha.
                            percent = Counter / 200f;
                        }
                        game.DrawColoredRectangle(area, GroundColor * percent);
                    }
                    area.X += sizePerTile;
                }
                area.X = topLeftCorner.X;
                area.Y += sizePerTile;
            }
            if (GameStatePlayGame.DrawDebug)
            {
                game.DrawString(Counter.ToString(), new Vector2(Location.X, Location.Y), Color.White);
                game.DrawString(MAX_SIZE.ToString(), new Vector2(Location.X, Location.Y + 20), Color.White);
            }
        }

        public override int GetMaxHeight()
        {
            return int.MinValue;
        }

        public override void Update()
        {
            Counter--;

            Trace.WriteLine(Counter + ":" + BaseGame.gametime.TotalGameTime.TotalSeconds);

            if (Counter <= 0)
            {
                GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
                Alive = false;
            }
            else if (Counter > STOP_EXPANDING && Location.Width < MAX_SIZE) //expand up to "size"!
            {
                // Spreads on every tenth frame only, not on every frame.
                if (Counter % 10 == 0)
                    ExpandLiquid();
            }
        }

        private void ExpandLiquid()
        {
            // Next(15) returns 0 to 14, so the test passes on 0 or 1. Each empty neighbour
            // therefore fills with a chance of 2/15 per pass.
            int expandRatio = 15;

            //go around all the sides, equal odds of expanding...not exactly accurate, but good enough...
            for (int y = 1; y < WaterGrid.GetLength(0) - 1; y++)//first and last on each direction are reserved for being updated when colliding...
            {
                // Skips the border rows and columns so that x±1 and y±1 stay inside the array.
                // Cells filled to the right or below are visited later in the same pass and can
                // spread again.
                for (int x = 1; x < WaterGrid.GetLength(0) - 1; x++)
                {
                    if (WaterGrid[x, y] == 1) //we already had it.
                    {
                        //left side
                        if (WaterGrid[x - 1, y] == 0)
                        {
                            if (BaseGame.randgenerator.Next(expandRatio) <= 1)
                            {
                                WaterGrid[x - 1, y] = 1; //fill it up
                            }
                        }
                        //top
                        if (WaterGrid[x, y - 1] == 0)
                        {
                            if (BaseGame.randgenerator.Next(expandRatio) <= 1)
                            {
                                WaterGrid[x, y - 1] = 1; //fill it up ... 
                            }
                        }
                        //right
                        if (WaterGrid[x + 1, y] == 0)
                        {
                            if (BaseGame.randgenerator.Next(expandRatio) <= 1)
                            {
                                WaterGrid[x + 1, y] = 1; //fill it up ... 
                            }
                        }//bottom
                        if (WaterGrid[x, y + 1] == 0)
                        {
                            if (BaseGame.randgenerator.Next(expandRatio) <= 1)
                            {
                                WaterGrid[x, y + 1] = 1; //fill it up ...
                            }
                        }
                    }
                }
            }
        }

        internal override bool HasSecondThing()
        {
            return false;
        }

        /// <summary>
        /// Returns true and subtracts when Counter covers the amount. Otherwise it sets Counter to
        /// 0 and returns false, so the next Update removes the spill.
        /// </summary>
        internal bool Drink(int amount)
        {

            if (Counter >= amount)
            {
                Counter -= amount;
                if (Location.Width > 20)
                {
                    // Shrinks by one pixel each time the new Counter is a multiple of 4. For
                    // example, 250 minus 2 gives 248, which shrinks it; 250 minus 1 gives 249,
                    // which does not.
                    if (Counter % 4 == 0)
                    {
                        //nice, i don't have to draw the liquid shrinking at all...
                        Location.X++;
                        Location.Y++;
                        Location.Width--;
                        Location.Height--;
                    }
                }
                return true;
            }
            else
            {
                Counter = 0;
                return false;
            }
        }

        /// <summary>
        /// Extends life by 5 frames and widens both expansion limits. There is also a 1 in 100
        /// chance of an immediate spread pass.
        /// </summary>
        internal void AddLiquid()
        {
            Counter += 5;
            STOP_EXPANDING += 2;
            MAX_SIZE += .2f;
            if (BaseGame.randgenerator.Next(100) == 1)
            {
                ExpandLiquid();
            }
        }

        internal override string GetObjectInfo()
        {
            return "GroundSpill";
        }
    }
}
