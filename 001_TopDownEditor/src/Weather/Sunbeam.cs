/*
 * Places a light-shaft sprite at a random spot in the visible area, fades it in and out, then
 * waits before trying a new spot. Update advances lerp, where values below 1 mean a beam is
 * showing and its sine sets the brightness. Once lerp passes a threshold above 1 for the beam's
 * kind, GetOvercastPosition tries a new spot and resets lerp to 0. Draw turns that brightness into
 * Alpha through SetAlpha and draws layered frames with a small camera parallax. With manualControl
 * set, the caller supplies Alpha and position through UpdateManually.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
namespace TopDownEditor.Weather
{
    public class Sunbeam:WeatherObject,IDraw
    {
        /// <summary>
        /// Interior test area of 256 by 192 pixels, spanning from 320 to 64 pixels left of the beam
        /// position and from 96 above it to 96 below it.
        /// </summary>
        Rectangle InteriorTestRect => new Rectangle((int)position.X - 320, (int)position.Y - 96, 256, 192);
        public float Alpha { get; set; }

        public enum Beams
        {
            Big,
            Small,
            Overcast
        }
        /// <summary>
        /// When true, Draw skips SetAlpha and its weather, mine and lerp checks, and draws with the
        /// caller's Alpha and position.
        /// </summary>
        bool manualControl;
        Beams beam;
        Rectangle camera;
        int frames = 0;
        Vector2 initialCameraCenter;
        /// <summary>
        /// Beam phase: 0 to 1 is the visible fade in and out, and values past 1 act as a cooldown
        /// before the next placement.
        /// </summary>
        float lerp;
        float value;
        /// <summary>
        /// Daylight ramp from 0 to 1 that moves 0.001 per Update, so a full change takes 1000
        /// updates.
        /// </summary>
        float nightFade;
        public Sunbeam(Beams beam,WeatherSim weather,bool manualControl=false):base(WeatherObject.Types.Sunbeam,Vector2.Zero,weather)
        {
            this.beam = beam;
            this.manualControl = manualControl;

            // Starting at 1 means no beam shows until the cooldown has passed and a spot is
            // accepted.
            lerp = 1f;
        }

        public void Stop()
        {
            lerp = 1f;
        }
        public void UpdateManually(float alpha, Vector2 location)
        {
            Alpha = alpha;
            position = location;
        }

        public override void Update()
        {
            camera = BaseGame.camera.GetVisibleArea();

            frames++;

            #region Increase Lerp
            if (GameStatePlayGame.IsFullDaylight())
            {
                nightFade = Math.Min(1f, nightFade + 0.001f);
            }
            else
            {
                nightFade = Math.Max(0f, nightFade - 0.001f);
            }

            // Phase speed per update is 0.01 inside an interior or shelter, 0.002 for overcast
            // beams and 0.0005 otherwise, so a normal beam lasts 2000 updates and an overcast one
            // 500.
            if (GameStatePlayGame.IsInInteriorMask(InteriorTestRect, Editor_InteriorMasks.MaskTypes.InteriorOrShelter))
            {
                lerp += 0.01f;
            }
            else if (beam == Beams.Overcast)
            {
                lerp += 0.002f;
            }
            else
            {
                lerp += 0.0005f;
            }
            #endregion

            // The lerp section
            if (lerp < 1f )
            {
                // For example, lerp 0.1 gives sin(0.314) * 1.25, about 0.39, and lerp 0.5 gives
                // 1.25 clamped to 1, so the middle of the phase stays at full brightness.
                value = Math.Min(1f, (float)Math.Sin(lerp * (float)Math.PI) * 1.25f);

                // Each visible cloud shadow within 200 pixels adds 0.002 more per update, which
                // ends the beam sooner.
                foreach (var cloud in weather.CloudShadows)
                {
                    if (cloud.Visible() && Vector2.Distance(cloud.Position, position) < 200f)
                    {
                        lerp += 0.002f;
                    }
                }
            }
            else if (!GameStatePlayGame.IsDark())
            {
                // Overcast beams need at least 0.4 overcast and lerp above 1.5, which is 250
                // updates at 0.002, while other beams need the SunBeams flag and lerp above 1.25.
                // A rejected spot leaves lerp unchanged, so placement is retried the next update.
                if (beam == Beams.Overcast && weather.OvercastValue >= 0.4 && lerp > 1.5f)
                {
                    GetOvercastPosition(camera);
                }
                else if (beam != Beams.Overcast && weather.SunBeams && lerp > 1.25f)
                {
                    GetOvercastPosition(camera);
                }
            }

            base.Update();
        }
        void SetAlpha()
        {
            float nightAlpha = Math.Min(1f, ((camera.Location.Y + camera.Height * 1.25f) - position.Y) / 400f);

            Alpha = value * nightAlpha * nightFade;
        }
        
        void GetOvercastPosition(Rectangle camera)
        {
            // Above 0.6 overcast no beam of any kind is placed, so together with the 0.4 check in
            // Update, overcast beams start only between 0.4 and 0.6.
            if (weather.OvercastValue > 0.6f)
            {
                return;
            }

            // Picks a random spot across the full camera width and the top 90 percent of its
            // height. Position moves even if the spot is then rejected.
            position = camera.Location.ToVector2() + new Vector2(BaseGame.randgenerator.Next(camera.Width), (BaseGame.randgenerator.Next((int)((float)camera.Height * 0.9f))));
            if (!GameStatePlayGame.IsInInteriorMask(InteriorTestRect, Editor_InteriorMasks.MaskTypes.InteriorOrShelter))
            {
                bool show = true;
                if (beam == Beams.Overcast)
                {
                    foreach (var cloud in weather.CloudShadows)
                    {
                        if (cloud.Visible())
                        {
                            // Distance is measured from 64 pixels below the shadow, with
                            // horizontal offsets weighted 1.5. This makes the blocked area about
                            // 167 pixels wide to each side and 250 pixels tall in each direction.
                            Vector2 difPos = cloud.Position + new Vector2(0, 64) - position;
                            difPos *= new Vector2(1.5f, 1f);
                            if (difPos.Length() < 250f)
                            {
                                show = false;
                                break;
                            }
                        }
                    }
                }
                if (show)
                {
                    lerp = 0f;
                    value = 0f;
                    initialCameraCenter = camera.Center.ToVector2();
                }
            }
        }

        public void Draw(BaseGame game)
        {
            if (!manualControl)
            {
                SetAlpha();
            }
            Vector2 vec = Vector2.Zero;
            if (!manualControl)
            {

                // In automatic mode nothing is drawn outside Normal weather mode, inside a mine,
                // or while no phase is running.
                if (GameStatePlayGame.currentMap.WeatherMode != WeatherSim.WeatherModes.Normal)
                {
                    return;
                }
                if (GameStatePlayGame.IsInMine)
                {
                    return;
                }
                if (lerp >= 1f)
                {
                    return;
                }
                // Parallax offset is the camera center minus position, divided by 50 horizontally
                // and by 20 vertically.
                vec = new Vector2((camera.Center.X - position.X) / 50f, (camera.Center.Y - position.Y) / 20f);
            }

            switch (beam)
            {
                // Each layer is shifted by a further multiple of the horizontal offset while
                // sharing the vertical one, and each is more opaque than the last, from 0.15 up to
                // 0.45.
                case Beams.Big:
                    SpriteSheets.BasicDrawFrame("Weather", "sunbeam_1_a", position + vec * new Vector2(0f, 1f), Renderer.StaticSpriteBatch, Color.White * 0.15f * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None,NewSprite.Origins.BottomCenter);

                    SpriteSheets.BasicDrawFrame("Weather", "sunbeam_1_b", position + vec * new Vector2(1f, 1f), Renderer.StaticSpriteBatch, Color.White * 0.25f * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, NewSprite.Origins.BottomCenter);

                    SpriteSheets.BasicDrawFrame("Weather", "sunbeam_1_c", position + vec * new Vector2(2f, 1f), Renderer.StaticSpriteBatch, Color.White * 0.35f * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, NewSprite.Origins.BottomCenter);

                    SpriteSheets.BasicDrawFrame("Weather", "sunbeam_1_d", position + vec * new Vector2(3f, 1f), Renderer.StaticSpriteBatch, Color.White * 0.45f * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, NewSprite.Origins.BottomCenter);
                    break;
                case Beams.Small:
                    SpriteSheets.BasicDrawFrame("Weather", "sunbeam_2_a", position + vec * new Vector2(0f, 1f), Renderer.StaticSpriteBatch, Color.White * 0.15f * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None,NewSprite.Origins.BottomCenter);

                    SpriteSheets.BasicDrawFrame("Weather", "sunbeam_2_b", position + vec * new Vector2(1f, 1f), Renderer.StaticSpriteBatch, Color.White * 0.25f * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, NewSprite.Origins.BottomCenter);

                    SpriteSheets.BasicDrawFrame("Weather", "sunbeam_2_c", position + vec * new Vector2(2f, 1f), Renderer.StaticSpriteBatch, Color.White * 0.35f * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, NewSprite.Origins.BottomCenter);
                    break;
                // Overcast layers ignore parallax and anchor at the top-left. Manual drawing
                // shifts them by (48, -24) and raises their opacity from 0.25 to 0.33.
                case Beams.Overcast:
                    Vector2 offset = manualControl ? new Vector2(48,-24) : Vector2.Zero;
                    float fAlpha = manualControl ? 0.33f : 0.25f;
                    SpriteSheets.BasicDrawFrame("Weather", "overcast_sunbeam_a", position + offset , Renderer.StaticSpriteBatch, Color.White * fAlpha * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, NewSprite.Origins.TopLeft);

                    SpriteSheets.BasicDrawFrame("Weather", "overcast_sunbeam_b", position + offset, Renderer.StaticSpriteBatch, Color.White * fAlpha * Alpha, 0, new Vector2(2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, NewSprite.Origins.TopLeft);
                    break;
            }
        }
        public void DrawPartial(BaseGame game,int mistHeight)
        {
            
        }

        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null;
        }

        public int GetAddress()
        {
            return 0;
        }

        public int GetLayer()
        {
            return 1;
        }

        public int GetMaxHeight()
        {
            return (int)(position.Y + uv.Y);
        }

        public bool IsOnScreen()
        {
            return true;
        }
    }
}
