/*
 * Simulates drifting columns of moonlight, each a ring of 256 animated particles around a centre
 * that wraps to stay near the camera and is lit by several light sources. Init must run first: it
 * stores the weather sim the constructor passes to the base class, creates the shared lists and
 * places four beams. Each frame StaticUpdate snapshots the camera and gathers the movement
 * components of the player and of the sims on the current map. It then updates every beam, so that
 * low particles can be pushed by nearby movers, and finally clears that list. IDraws hands the
 * beams out only in Evergreen weather outside the mine.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Weather
{
    internal class MoonBeam : WeatherObject, IDraw
    {
        /// <summary>
        /// One mote orbiting the beam centre at a fixed radius and height, with a spring that adds
        /// an offset when pushed.
        /// </summary>
        private class Particle
        {
            public float Height { get; private set; }
            public Vector2 RotatedPosition { get; private set; }

            private Spring spring;

            private NewSprite sprite;
            private float radius;
            private float angle;
            private float animate;

            public Particle()
            {
                sprite = new NewSprite("Weather", "moonbeam", 2);
                sprite.SliceBordered(6, 7);

                // Takes sin of a value in 0..0.999 times pi/2 and flips results under 0.2 to 1 -
                // r, so radius is 0.2..1 of MaxRadius, about 19 to 96 px; e.g. 0.1 becomes 0.9, or
                // 86.4 px.
                radius = (float)Math.Sin(((float)BaseGame.randgenerator.Next(1000) / 1000f) * MathHelper.PiOver2);
                if (radius < .2f)
                {
                    radius = 1f - radius;
                }
                radius *= MaxRadius;

                angle = BaseGame.randgenerator.Next(360);

                // 1 - sin(u*pi/2) is small for most u, so heights span 16 to 528 but cluster near
                // the low end.
                Height = 16f + (1f - (float)Math.Sin(((float)BaseGame.randgenerator.Next(1000) / 1000f) * MathHelper.PiOver2)) * MaxHeight;

                animate = BaseGame.randgenerator.Next(1000) / 100f;

                spring = new Spring();
            }

            public void Update(Vector2 parentPosition)
            {
                animate += .1f;

                // Angle is in degrees, so a particle takes 3600 updates to orbit once.
                angle += .1f;

                spring.Tension = 0.001f;
                spring.Dampening = 0.01f;
                spring.Update();

                RotatedPosition = parentPosition + VectorMath.Move(MathHelper.ToRadians(angle), radius);

                // Higher particles are drawn further up and shifted right by 0.3 of their height;
                // the spring offset is added last.
                sprite.Update(RotatedPosition + new Vector2(Height * .3f, -Height) + spring.EndPos);
                // animate grows by 0.1 per update, so the slice advances every 10 updates and
                // cycles through six slices.
                sprite.CurrentSliceX = (int)animate % 6;

                // Full opacity out to a radius of 52.8 px, fading to about 0.18 at 96 px; alpha2
                // is full up to height 256 and reaches 0 at 512.
                float alpha = MathHelper.Min(2 - (radius * 2 / 105.6f), 1);
                float alpha2 = MathHelper.Min(2 - (Height * 2 / MaxHeight), 1);

                // Near the ground a particle keeps at least (64 - Height)/64 of the radius alpha,
                // e.g. 0.75 at height 16.
                if (Height < 64)
                {
                    alpha = MathHelper.Max(alpha, (64 - Height) / 64f);
                }

                sprite.Color = Color.White * alpha * alpha2 * Weather.MoonBeamValue;
            }

            public void Push(Vector2 power)
            {
                spring.Push(power);
            }

            public void Draw()
            {
                sprite.Draw();
            }
        }

        private const int MaxRadius = 96;
        private const float MaxHeight = 512;

        private static List<MoonBeam> beams = null;
        private static Rectangle camera = Rectangle.Empty;

        private static WeatherSim Weather;
        private List<Particle> particles;

        private static List<IDraw> iDraws;
        /// <summary>
        /// Returns one shared list that each access clears and refills, so a reference held from an
        /// earlier access changes.
        /// </summary>
        public static List<IDraw> IDraws 
        {
            get
            {
                iDraws.Clear();

                if (GameStatePlayGame.currentMap.WeatherMode == WeatherSim.WeatherModes.Evergreen && !GameStatePlayGame.IsInMine)
                {
                    foreach (MoonBeam beam in beams)
                    {
                        iDraws.Add(beam);
                    }
                }

                return iDraws;
            }
        }

        private static List<MovementComponent> temp_moveComps;

        public static void Init(WeatherSim weather)
        {
            Weather = weather;

            iDraws = new List<IDraw>(8);

            MoonBeam.beams = new List<MoonBeam>(8);
            // Places four beams, one per quadrant of a 1920 by 1620 area: x 0..511 or 960..1471, y
            // 0..319 or 810..1129.
            beams.Add(new MoonBeam(new Vector2(BaseGame.randgenerator.Next(512), BaseGame.randgenerator.Next(320))));
            beams.Add(new MoonBeam(new Vector2(960 + BaseGame.randgenerator.Next(512), BaseGame.randgenerator.Next(320))));
            beams.Add(new MoonBeam(new Vector2(BaseGame.randgenerator.Next(512), 810 + BaseGame.randgenerator.Next(320))));
            beams.Add(new MoonBeam(new Vector2(960 + BaseGame.randgenerator.Next(512), 810 + BaseGame.randgenerator.Next(320))));

            MoonBeam.temp_moveComps = new List<MovementComponent>(16);
        }

        public static void StaticUpdate()
        {
            camera = BaseGame.CameraWindowRect;

            // The list is filled here and cleared at the end, so it holds movers only while the
            // beams update.
            temp_moveComps.Add(GameStatePlayGame.player.MovementComp);
            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                if (sim.CurrentLevel == GameStatePlayGame.GetCurrentMapID())
                {
                    temp_moveComps.Add(sim.moveComp);
                }
            }

            foreach (ScriptSimBase sim in SimManager.TemporarySims)
            {
                if (sim.CurrentLevel == GameStatePlayGame.GetCurrentMapID())
                {
                    temp_moveComps.Add(sim.moveComp);
                }
            }

            foreach (MoonBeam beam in beams)
            {
                beam.Update();
            }

            temp_moveComps.Clear();
        }

        /// <summary>
        /// Weather is the static that Init sets, so Init must run before any beam is built.
        /// </summary>
        public MoonBeam(Vector2 position) : base(Types.MoonBeam, position, Weather)
        {
            int numParticles = 256;
            particles = new List<Particle>(numParticles);
            for (int i = 0; i < numParticles; i++)
            {
                particles.Add(new Particle());
            }
        }

        public void Stop()
        {
        }

        public override void Update()
        {
            position += new Vector2(.1f, .05f);

            // Wraps x with a period of 1920 into camera.Left - 320 .. camera.Right + 320; e.g.
            // with camera.Right at 1920, an x of 2250 becomes 330.
            while (position.X > camera.Right + 320)
            {
                position.X -= 1920;
            }

            while (position.X < camera.Left - 320)
            {
                position.X += 1920;
            }
            
            // Wraps y the same way, with a period of 1620, into camera.Top - 256 .. camera.Top +
            // 1364.
            while (position.Y > camera.Top + 1620 - 256)
            {
                position.Y -= 1620;
            }

            while (position.Y < camera.Top - 256)
            {
                position.Y += 1620;
            }

            #region pushy stuff 

            //push the thingies >:)
            Rectangle particlesArea = new Rectangle((int)position.X - MaxRadius, (int)position.Y - 64, 192, 128);
            // A mover pushes only if its centre lies in the 192 by 128 box around the beam centre,
            // and it pushes only particles under height 48 that lie within 48 px of it.
            foreach (MovementComponent component in temp_moveComps)
            {
                bool containsComponent = particlesArea.Contains(component.Location.Center);
                
                foreach (var particle in particles)
                {
                    if (containsComponent && particle.Height < 48)
                    {
                        float distance = Vector2.Distance(component.Location.Center.ToVector2(), particle.RotatedPosition);
                        if (distance < 48f)
                        {
                            // The push grows with distance: a velocity of (2, 0) at 30 px gives
                            // (0.1, 0).
                            particle.Push(component.CalculatedVelocity * distance / 600);
                        }
                    }
                }
            }

            #endregion

            foreach (var particle in particles)
            {
                particle.Update(position);
            }
        }

        public void Draw(BaseGame game)
        {
            if (GameStatePlayGame.currentMap.WeatherMode != WeatherSim.WeatherModes.Evergreen)
            {
                return;
            }

            if (weather.MoonBeamValue <= 0)
            {
                return;
            }

            #region Lighty things
            Vector2 tilt = new Vector2((camera.Center.X - position.X) / 50, (camera.Center.Y - position.Y) / 20);
            // Starts from a 192 by 192 box around the centre and inflates it to 448 by 256; the
            // same circle light is added three times.
            Rectangle lightArea = new Rectangle((int)position.X - MaxRadius, (int)position.Y - 76, 192, 192);
            lightArea.Inflate(128, 32);
            GameStatePlayGame.AddNewLightSource(new LightSource(lightArea, new Color(32, 64, 128) * weather.MoonBeamValue, LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0, false));
            GameStatePlayGame.AddNewLightSource(new LightSource(lightArea, new Color(32, 64, 128) * weather.MoonBeamValue, LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0, false));
            GameStatePlayGame.AddNewLightSource(new LightSource(lightArea, new Color(32, 64, 128) * weather.MoonBeamValue, LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0, false));

            // Grows the box to 448 by 456, then steps it 32 px right and 150 px up twice, adding a
            // brighter light at each step.
            lightArea.Inflate(0, 100);

            lightArea.X += 32;
            lightArea.Y -= 150;
            GameStatePlayGame.AddNewLightSource(new LightSource(lightArea, new Color(64, 128, 192) * weather.MoonBeamValue, LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0, false));

            lightArea.X += 32;
            lightArea.Y -= 150;
            GameStatePlayGame.AddNewLightSource(new LightSource(lightArea, new Color(64, 129, 192) * weather.MoonBeamValue, LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0, false));
            #endregion


            foreach (Particle particle in particles)
            {
                particle.Draw();
            }
        }

        public void DrawPartial(BaseGame game, int mistHeight)
        {
        }

        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null;
        }

        public int GetAddress()
        { return 0; }

        public int GetLayer()
        { return 1; }

        public int GetMaxHeight()
        { return (int)position.Y; }

        public bool IsOnScreen()
        { return true; }
    }
}
