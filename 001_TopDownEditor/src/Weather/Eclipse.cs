/*
 * Fills the view with floating moonbeam motes during an eclipse, brightness following the
 * weather's EclipseValue. The constructor lays particles on a jittered 64 px grid covering the
 * camera window plus a margin. Each frame Update gathers permanent sims on the current map inside
 * the view, and each particle wraps itself to stay near the view, gets nudged through a spring by
 * nearby slow movers, and swirls above its ground position. Draw hands the particle sprites to the
 * draw list only outside the mine and fae regions.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor.Weather
{
    class Eclipse
    {
        private const int MaxRadius = 96;
        private const float MaxHeight = 64;

        private List<Particle> particles;

        private class Particle
        {
            public SpriteIDraw sprite;

            public float Height { get; private set; }
            private Vector2 position;

            public Vector2 RotatedPosition { get; private set; }

            private Spring spring;

            private float animate;
            private int type;

            private float swirl;

            private float swirlSpeed;

            public Particle(int x, int y)
            {
                position = new Vector2(x, y);
                sprite = new SpriteIDraw("Weather", "moonbeam", 2);
                sprite.layer = DrawLayer.PLAYER;
                sprite.sprite.SliceBordered(6, 7);
                // Heights run 16 to 80 px but cluster low: a random 0.5 gives 16 + (1 − sin(π/4))
                // × 64 ≈ 35, and most draws land below that.
                Height = 16 + (1 - (float)Math.Sin(BaseGame.randgenerator.Next(1000) / 1000f * MathHelper.PiOver2)) * MaxHeight;

                // Random start phase so neighbouring motes are not animated in step.
                animate = BaseGame.randgenerator.Next(1000)/ 100f;
                type = BaseGame.randgenerator.Next(2);

                swirlSpeed = 0.01f + BaseGame.randgenerator.Next(100) / 10000f;

                spring = new Spring();
            }

            public void Update(Eclipse eclipse, List<ScriptSimBase> simsOnScreen)
            {
                animate += 0.1f;
                swirl += swirlSpeed;

                spring.Tension = 0.001f;
                spring.Dampening = 0.01f;
                spring.Update();

                sprite.sprite.Update(RotatedPosition + new Vector2(Height * 0.3f, -Height) + spring.EndPos);
                // animate gains 0.1 per call, so the frame advances every 10 calls through six
                // columns; type picks row 3 or 4.
                sprite.sprite.CurrentSliceX = (int)animate % 6;
                sprite.sprite.CurrentSliceY = 3 + type;

                float a = Math.Min(2 - ((Height * 2) / MaxHeight), 1);

                // Keeps each mote within 64 px of the camera window by shifting it a full window
                // plus 128 px across, so the fixed set tiles the view as it scrolls; the spring is
                // halted on every wrap.
                while (position.X < BaseGame.CameraWindowRect.X - 64)
                {
                    position.X += BaseGame.CameraWindowRect.Width + 128;
                    spring.HaltBounce();
                }

                while (position.X > BaseGame.CameraWindowRect.Right + 64)
                {
                    position.X -= BaseGame.CameraWindowRect.Width + 128;
                    spring.HaltBounce();
                }

                while (position.Y < BaseGame.CameraWindowRect.Y - 64)
                {
                    position.Y += BaseGame.CameraWindowRect.Height + 128;
                    spring.HaltBounce();
                }

                while (position.Y > BaseGame.CameraWindowRect.Bottom + 64)
                {
                    position.Y -= BaseGame.CameraWindowRect.Height + 128;
                    spring.HaltBounce();
                }

                // In combat only the combat player pushes motes; otherwise the field player and
                // every on-screen sim do.
                if (GameStatePlayGame.combat.Active)
                    TryPush(GameStatePlayGame.combat.Player.Position, GameStatePlayGame.combat.Player.VelocityFromLastPos);
                else
                {
                    TryPush(GameStatePlayGame.player.MovementComp.Location.Center.ToVector2(), GameStatePlayGame.player.MovementComp.CalculatedVelocity);

                    foreach (ScriptSimBase sim in simsOnScreen)
                        TryPush(sim.moveComp.Location.Center.ToVector2(), sim.moveComp.CalculatedVelocity);
                }

                // Draw position lifts the ground point by Height, adds the spring offset and
                // circles it at 16 px radius by the swirl angle.
                Vector2 pos = position + new Vector2(0, -Height) + spring.EndPos + VectorMath.Move(swirl, 16);

                // Motes over interiors or glass are hidden that frame and skip the colour update.
                if(GameStatePlayGame.IsInInteriorMask(pos, Editor_InteriorMasks.MaskTypes.InteriorOrGlass, Editor_InteriorMasks.MaskFilter.All))
                {
                    sprite.Visible = false;
                    return;
                }

                sprite.Visible = true;

                sprite.height = (int)Height;
                sprite.sprite.Update(pos);
                // Alpha scales with EclipseValue, so motes fade in and out with the eclipse.
                sprite.sprite.Color = Color.White * eclipse.weather.EclipseValue;
            }

            private void TryPush(Vector2 testPos, Vector2 velocity)
            {
                // Only movers within 80 px that move 16 px or less per step can push, and only
                // within 48 px of the mote.
                if (Vector2.Distance(testPos, position) < 80)
                {
                    if(velocity.Length() > 16)
                        return;

                    float distance = Vector2.Distance(testPos, position);
                    if (distance < MaxRadius / 2)
                        Push((velocity * distance) / 600);
                }
            }

            public void Push(Vector2 power)
            {
                spring.Push(power);
            }
        }

        private List<ScriptSimBase> sims;
        private WeatherSim weather;

        public Eclipse(WeatherSim weather)
        {
            this.weather = weather;

            // Scratch list refilled and cleared on each Update.
            sims = new List<ScriptSimBase>();

            particles = new List<Particle>(256);
            // Grid spacing is 64 px from −64 to width or height + 64, each point jittered by −24
            // to +23 px.
            for (int w = -64; w < BaseGame.CameraWindowRect.Width + 64; w += 64)
                for (int h = -64; h < BaseGame.CameraWindowRect.Height + 64; h += 64)
                    particles.Add(new Particle(w - 24 + BaseGame.randgenerator.Next(48), h - 24 + BaseGame.randgenerator.Next(48)));
        }

        public void Update()
        {
            if (weather.EclipseValue > 0)
            {
                int mapID = GameStatePlayGame.GetCurrentMapID();

                foreach (KeyValuePair<int, ScriptSimBase> pair in SimManager.PermanentSimLookup)
                if(pair.Value.CurrentLevel == mapID && BaseGame.CameraWindowRect.Contains(pair.Value.moveComp.Location.Center))
                        sims.Add(pair.Value);

                foreach (Particle particle in particles)
                    particle.Update(this, sims);

                sims.Clear();
            }
        }

        public void Draw(List<IDraw> list)
        {
            if (weather.EclipseValue > 0 && !GameStatePlayGame.IsInMine && !GameStatePlayGame.IsInFaeRegion())
            {
                foreach (Particle particle in particles)
                    list.Add(particle.sprite);
            }
        }
    }
}
