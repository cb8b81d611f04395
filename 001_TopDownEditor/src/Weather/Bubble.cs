/*
 * Spawns short-lived bubble sprites on water while the fog bubble weather value is positive,
 * reusing pooled instances. StaticUpdate rolls a spawn chance each frame, picks a free pooled
 * bubble or adds one, and advances all of them. Start searches for a clear water spot near the
 * view and marks the bubble dead if none is found. Live bubbles are exposed for drawing through
 * the IDraws list, and a bubble dies when its animation ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System.Collections.Generic;

namespace TopDownEditor.Weather
{
    class Bubble : WeatherObject, IDraw
    {
        private static List<Bubble> bubbles;
        private static List<IDraw> iDraws;

        static Bubble()
        {
            bubbles = new List<Bubble>(16);
            iDraws = new List<IDraw>(16);
        }

        /// <summary>
        /// Returns one shared list rebuilt on every read, so a caller must use it before the next
        /// read.
        /// </summary>
        public static List<IDraw> IDraws
        {
            get
            {
                iDraws.Clear();
                foreach (Bubble bubble in bubbles)
                {
                    if (bubble.live)
                        iDraws.Add(bubble);
                }
                return iDraws;
            }
        }

        private bool live;

        private NewSprite sprite;

        /// <summary>
        /// Pooled creation: the first dead bubble is reused, and a new one is allocated only when
        /// all are live.
        /// </summary>
        private static void CreateBubble(WeatherSim weather, Rectangle camera)
        {
            Bubble bubble = null;
            foreach (Bubble test in bubbles)
                if (!test.live)
                {
                    bubble = test;
                    break;
                }
            if (bubble == null)
            {
                bubble = new Bubble(weather);
                bubbles.Add(bubble);
            }
            bubble.Start(camera);
        }

        public static void StaticUpdate(WeatherSim weather)
        {
            Rectangle camera = BaseGame.camera.GetVisibleArea();

            if (weather.NogBubblesValue > 0)
            {
                // Spawn odds rise with the value: 1 in 60 near 0, 1 in 31 at 0.5, 1 in 2 at 1.
                if (BaseGame.randgenerator.Next(60 - (int)(weather.NogBubblesValue * 58)) == 0)
                    CreateBubble(weather, camera);
            }

            foreach (Bubble bubble in bubbles)
            {
                bubble.Update(camera);
            }
        }

        public Bubble(WeatherSim weather) : base(WeatherObject.  Types.Bubble, Vector2.Zero, weather)
        {
            sprite = new NewSprite(2);
        }

        public void Start(Rectangle camera)
        {
            live = true;

            // Widens the search area by 320 px left and right and 180 px up and down beyond the
            // visible area.
            camera.Inflate(320, 180);

            // Up to 17 random spots are tried (c runs 0 through 16) before the bubble gives up and
            // stays dead.
            for (int tries = 16, c = 0; c <= tries; c++)
            {
                position = camera.Location.ToVector2() + new Vector2(BaseGame.randgenerator.Next(camera.Width), BaseGame.randgenerator.Next(camera.Height));

                bool accept = true;

                // A spot counts only if four corners around it, 32 px to either side and 48 px
                // below or 16 px above, are all water.
                if(GameStatePlayGame.currentMap.IsInWater(position.ToPoint() + new Point(32, 48)) &&
                    GameStatePlayGame.currentMap.IsInWater(position.ToPoint() + new Point(-32, 48)) &&
                    GameStatePlayGame.currentMap.IsInWater(position.ToPoint() + new Point(32, -16)) &&
                    GameStatePlayGame.currentMap.IsInWater(position.ToPoint() + new Point(-32, - 16)))
                {
                    foreach (Bubble test in bubbles)
                    {
                        // Rejects spots within 32 px of any other pooled bubble's last position.
                        if (test != this && Vector2.Distance(test.position, position) < 32)
                        {
                            accept = false;
                            break;
                        }
                    }

                    if (accept)
                        break;
                }

                if (c == tries)
                {
                    live = false;
                    return;
                }
            }

            switch(BaseGame.randgenerator.Next(3))
            {
                case 0:
                    sprite.SetAnimation("weather_tirnanogbubbles_a").SetOrigin(NewSprite.Origins.MiddleCenter);
                    break;
                case 1:
                    sprite.SetAnimation("weather_tirnanogbubbles_b").SetOrigin(NewSprite.Origins.MiddleCenter);
                    break;
                default:
                    sprite.SetAnimation("weather_tirnanogbubbles_d").SetOrigin(NewSprite.Origins.MiddleCenter);
                    break;
            }

            // Volume falls with distance from the view centre, e.g. 640 px away gives 0.75 − 0.5 =
            // 0.25; pitch is random between −1 and −0.01.
            SoundManager.PlaySound("TirNaNog-Bubble", 0.75f - Vector2.Distance(camera.Center.ToVector2(), position) / 1280f, -1f + BaseGame.randgenerator.Next(100) / 100f, true);

        }

        public void Update(Rectangle camera)
        {
            if (!live)
                return;

            sprite.Update(position);

            // The bubble's lifetime is its one animation playthrough.
            if (sprite.AnimationEnded())
                live = false;

            base.Update();
        }

        public int GetAddress()
        {
            return 0;
        }

        public int GetMaxHeight()
        {
            return (int)position.Y;
        }

        public int GetLayer()
        {
            return 0;
        }

        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null; 
        }

        public void Draw(BaseGame game)
        {
            if (live)
                sprite.Draw();
        }

        public bool IsOnScreen()
        {
            return live;
        }

        public void DrawPartial(BaseGame game, int mistHeight)
        {
        }
    }
}
