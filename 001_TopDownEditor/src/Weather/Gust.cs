/*
 * Simulates wind gusts as moving circular zones that other code samples through WindPower.
 * StaticUpdate resets the gusted-object count, rolls a chance scaled by wind speed to start a gust
 * at the view edge the wind blows from, and moves every live gust. Gusts come from a static pool
 * reused once dead, drift across the view with the wind, wrap vertically and die after leaving
 * horizontally. WindPower counts each call that returns a noticeable push, so the count covers
 * calls since the last StaticUpdate.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor.Weather
{
    class Gust
    {
        private static List<Gust> gusts;

        private bool live;

        private Vector2 position;
        private Vector2 velocity;

        private float yOffset;
        private float radius;

        public static int ObjectsBeingGusted { get; private set; }

        static Gust()
        {
            gusts = new List<Gust>(16);
        }

        private static void CreateWind(Vector2 position)
        {
            Gust gust = null;
            foreach (Gust test in gusts)
                if (!test.live)
                {
                    gust = test;
                    break;
                }
            if (gust == null)
            {
                gust = new Gust();
                gusts.Add(gust);
            }
            gust.Start(position);
        }

        public static void StaticUpdate(WeatherSim weather)
        {
            ObjectsBeingGusted = 0;
            // Spawn odds rise with wind speed: 1 in 105 at speed 0, 1 in 55 at 0.5, 1 in 5 at 1.
            if (BaseGame.randgenerator.Next((int)((2.1f - weather.WindSpeed * 2) * 50)) == 0)
            {
                Rectangle camera = BaseGame.camera.GetVisibleArea();

                Vector2 position = new Vector2(camera.X, camera.Y + BaseGame.randgenerator.Next(camera.Height));

                // Negative WindValue starts the gust at the right edge so it travels leftward into
                // view.
                if (weather.WindValue < 0) position.X += camera.Width;

                CreateWind(position);
            }

            foreach (Gust gust in gusts)
                gust.Update(weather);
        }

        public static Vector2 WindPower(Vector2 atPosition, bool cheap)
        {
            Vector2 velocity = Vector2.Zero;
            foreach (Gust gust in gusts)
            {
                if (gust.live)
                {
                    if (cheap)
                    {
                        // cheap = Rectangle.Contains
                        Rectangle rectangle = new Rectangle((int)(gust.position.X - gust.radius/2), (int)(gust.position.Y - gust.radius / 2),
                        (int)gust.radius, (int)gust.radius);

                        if (rectangle.Contains(atPosition))
                        {
                            velocity = gust.velocity;
                        }
                    }
                    else
                    {
                        float distance = Vector2.Distance(atPosition, gust.position);
                        if (distance < gust.radius)
                        {
                            Vector2 vel;
                            // Full strength within a quarter of the radius (32 px), then falling
                            // with the square of remaining distance; at 64 px dif is 0.5, giving
                            // 0.25 × 4/3 = 1/3 of the velocity.
                            if (distance < gust.radius/4)
                                vel = gust.velocity;
                            else
                            {
                                float dif = 1 - (distance / gust.radius);

                                vel = (gust.velocity * dif) * dif * 4/3;
                            }

                            // Overlapping gusts do not add; the strongest wins.
                            if (vel.LengthSquared() > velocity.LengthSquared())
                                velocity = vel;
                        }
                    }
                }
            }

            // Returns below about 0.22 length are not counted as gusted.
            if (velocity.LengthSquared() > 0.05f)
                ObjectsBeingGusted++;
            return velocity;
        }

        public void Start(Vector2 position)
        {
            live = true;

            this.position = position;

            radius = 128;
            // Vertical drift factor from −2 to 2.9, multiplied by WindValue each update.
            yOffset = -2 + BaseGame.randgenerator.Next(50) / 10f;
        }

        public void Update(WeatherSim weather)
        {
            if (!live)
                return;

            Vector2 lastPosition = position;

            if (weather.WindValue >= 0)
                position.X += System.Math.Max(0.5f, weather.WindSpeed) * 12;
            else
                position.X -= System.Math.Max(0.5f, weather.WindSpeed) * 12;

            position.Y += yOffset * weather.WindValue;

            // Exposed velocity is displacement over 24, e.g. speed 1 moves 12 px and yields 0.5.
            velocity = (position - lastPosition) / 24;

            Rectangle camera = BaseGame.camera.GetVisibleArea();

            // Leaving vertically wraps to the opposite side by the view height plus twice the
            // radius.
            if (position.Y < camera.Y - radius)
                position.Y += camera.Height + radius * 2;

            if (position.Y > camera.Y + camera.Height + radius)
                position.Y -= camera.Height + radius * 2;

            if (position.X > camera.Right + radius)
                live = false;

            if (position.X < camera.X - radius)
                live = false;
        }
    }
}
