/*
 * Keeps weather sprites drifting near the camera. WeatherObject holds a world position and, on
 * each Update, moves it across the camera's visible area once it strays past a margin, calling
 * ChangeOffset and raising OnWrap for each jump. Cloud builds on this for cloud shadows, fog and
 * ground fog: it picks random sprites, speed and tint at construction, moves with the wind, and
 * computes a draw position before the base wrap runs. StaticUpdate rebuilds one list of points
 * that all clouds share, and DrawFog thins fog around whatever points the last StaticUpdate
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Weather
{
    #region WEATHER OBJECT

    public class WeatherObject
    {
        public enum Types
        {
            CloudShadow, Fog, GroundFog, Sunbeam, Puddle, WindStreak, Bubble, MoonBeam
        }

        /// <summary>
        /// Raised once per wrap step, so an object that jumps twice in one Update raises it twice.
        /// </summary>
        public event Action OnWrap;

        protected Types uu = Types.CloudShadow;
        protected WeatherSim weather;
        protected Vector2 position;
        protected Vector2 uv;
        protected bool doesntWrap = false;

        public Vector2 Position { get { return position; } }

        public WeatherObject(Types type, Vector2 position, WeatherSim weather)
        {
            this.weather = weather;
            this.position = position;
            this.uu = type;
        }


        /// <summary>
        /// The margins are 512 horizontally and 256 vertically. Each jump moves by the visible size
        /// plus twice the margin, which lands the object the same distance inside the opposite
        /// limit. Example: with area X 1000 and width 800, a position of 400 is below 488, so it
        /// becomes 2224, 88 inside the right limit of 2312. The loops repeat until the position is
        /// in bounds, and X is settled before Y.
        /// </summary>
        public virtual void Update()
        {
            Rectangle cameraArea = BaseGame.camera.GetVisibleArea();
            if (!doesntWrap)
            {
                while (position.X < cameraArea.X - 512)
                {
                    position.X += cameraArea.Width + 1024;
                    ChangeOffset();

                    OnWrap?.Invoke();
                }

                while (position.X > cameraArea.X + cameraArea.Width + 512)
                {
                    position.X -= cameraArea.Width + 1024;
                    ChangeOffset();

                    OnWrap?.Invoke();
                }

                while (position.Y < cameraArea.Y - 256)
                {
                    position.Y += cameraArea.Height + 512;
                    ChangeOffset();

                    OnWrap?.Invoke();
                }

                while (position.Y > cameraArea.Y + cameraArea.Height + 256)
                {
                    position.Y -= cameraArea.Height + 512;
                    ChangeOffset();

                    OnWrap?.Invoke();
                }
            }
        }

        /// <summary>
        /// Runs on every wrap. It is empty here, and Cloud overrides it to re-randomise the offset.
        /// </summary>
        protected virtual void ChangeOffset()
        {
            
        }
    }

    #endregion

    #region CLOUD

    public class Cloud : WeatherObject, IDraw
    {
        static string[] CloudSpritesA = { "cloud_a_1", "cloud_a_2", "cloud_a_3", "cloud_a_4" };
        static string[] CloudSpritesB = { "cloud_b_1", "cloud_b_2", "cloud_b_3", "cloud_b_4" };
        static string[] FogSpritesA = { "fog_a_1", "fog_a_2", "fog_a_3", "fog_a_4" };
        static string[] FogSpritesB = { "fog_b_1", "fog_b_2", "fog_b_3", "fog_b_4" };
        static string[] FogSpritesC = { "fog_c_1", "fog_c_2", "fog_c_3", "fog_c_4", "fog_c_5", "fog_c_6", "fog_c_7", "fog_c_8" };

        /// <summary>
        /// Indices into the four-entry cloud sprite arrays; for GroundFog, spriteA indexes the
        /// eight-entry FogSpritesC.
        /// </summary>
        int spriteA, spriteB;
        /// <summary>
        /// Phase counter for the Fog sway. It starts at a random value up to 4999, so fog banks
        /// don't sway in step.
        /// </summary>
        int fogCount;
        /// <summary>
        /// GroundFog sprite width, read lazily on the first Update; 0 means it has not been read
        /// yet.
        /// </summary>
        int width;
        float intensity;
        /// <summary>
        /// Per-object fade from 0 to 1 that ground fog lowers near interiors; it scales the draw
        /// alpha.
        /// </summary>
        float individualFade;

        Vector2 velocity;
        Vector2 drawPos;
        Vector2 offset;

        Color thickColor;

        static List<Vector2> fogAvoidanceAreas = new List<Vector2>();

        /// <summary>
        /// The stored intensity is half the argument and acts as a threshold: the cloud shows only
        /// once the matching weather value reaches it. Fog gets no velocity, so it only sways.
        /// </summary>
        public Cloud(Vector2 position, WeatherObject.Types type, float intensity, WeatherSim weather) : base (type, position, weather)
        {
            velocity = Vector2.Zero;
            ChangeOffset();
            this.intensity = intensity * 0.5f;
            individualFade = 1;

            // Warm tint that thick fog blends toward: red 180–219, green 160–199, blue 60–99.
            thickColor = new Color(180 + BaseGame.randgenerator.Next(40), 160 + BaseGame.randgenerator.Next(40), 60 + BaseGame.randgenerator.Next(40));

            switch (type)
            {
                case Types.CloudShadow:
                    velocity = new Vector2(0.05f + BaseGame.randgenerator.Next(100) / 500.0f, 0);
                    spriteA = BaseGame.randgenerator.Next(4);
                    spriteB = BaseGame.randgenerator.Next(4);
                    // Replaces the offset that ChangeOffset set above with a flatter range, X
                    // −64..63 and Y −48..47; later wraps use ChangeOffset's square range.
                    offset = new Vector2(-64 + BaseGame.randgenerator.Next(128), -48 + BaseGame.randgenerator.Next(96));
                    break;
                
                case Types.Fog:
                    fogCount = BaseGame.randgenerator.Next(5000);
                    spriteA = BaseGame.randgenerator.Next(4);
                    spriteB = BaseGame.randgenerator.Next(4);
                    break;

                case Types.GroundFog:
                    velocity = new Vector2(0.03f + BaseGame.randgenerator.Next(100) / 250.0f, 0);
                    spriteA = BaseGame.randgenerator.Next(8);
                    break;
            }
        }

        /// <summary>
        /// Collects the player's centre, the cutscene player position in cutscene mode, any points
        /// the active combat adds, and the centre of each active Fairweather NPC.
        /// </summary>
        public static void StaticUpdate()
        {
            fogAvoidanceAreas.Clear();

            fogAvoidanceAreas.Add(GameStatePlayGame.player.MovementComp.Centre);

            if (GameStatePlayGame.CutsceneMode)
                fogAvoidanceAreas.Add(GameStatePlayGame.CutsceneThing.playerPosition.ToVector2());

            if (GameStatePlayGame.combat?.Active == true)
                GameStatePlayGame.combat?.FogAvoidanceAreas(fogAvoidanceAreas);

            var sims = SimManager.GetAllActiveSims();
            foreach(var a in sims)
            {
                if (a.IsNPC(NPCLookup.Fairweather))
                {
                    fogAvoidanceAreas.Add(a.moveComp.Location.Center.ToVector2());
                }
            }
        }

        public override void Update()
        {
            // Speed factor is the wind times 5, with its magnitude raised to at least 0.3 and its
            // sign kept, so clouds never stall. Example: wind 0.02 gives 0.1, which is lifted to
            // 0.3; wind −0.01 gives −0.3.
            float windplus = weather.WindValue * 5.0f;

            if (windplus >= 0 && windplus < 0.3f)
                windplus = 0.3f;
            if (windplus < 0 && windplus > -0.3f)
                windplus = -0.3f;

            position += velocity * windplus;

            Rectangle cameraArea = BaseGame.camera.GetVisibleArea();
            switch (this.uu)
            {
                case Types.Fog:
                    fogCount++;
                    // Sways the X offset between −64 and 64 over about 3142 updates (2π·500) and
                    // keeps Y.
                    offset = new Vector2((float)Math.Sin(fogCount / 500.0f) * 64, offset.Y);
                    drawPos = position - cameraArea.Location.ToVector2() + offset;
                    break;

                case Types.CloudShadow:
                    drawPos = position - cameraArea.Location.ToVector2() + offset;
                    individualFade = 1;
                    break;

                case Types.GroundFog:

                    if (width == 0)
                        width = MonoProtoFramework.NewSprites.SpriteSheets.GetSpriteFrame("Weather", FogSpritesC[spriteA]).Frame.Width;

                    drawPos = position + offset;

                    // Samples two points beside the sprite, its width plus 32 to either side and
                    // 16 down. If either lies in an interior mask, the fog fades out at 0.01 per
                    // update, taking 100 updates to go from full to none; otherwise it fades back
                    // in.
                    if (GameStatePlayGame.IsInInteriorMask(drawPos + new Vector2(width + 32, 16), Editor_InteriorMasks.MaskTypes.Interior) || GameStatePlayGame.IsInInteriorMask(drawPos + new Vector2(-width - 32, 16), Editor_InteriorMasks.MaskTypes.Interior))
                        individualFade = Math.Max(0, individualFade - 0.01f);
                    else
                        individualFade = Math.Min(1, individualFade + 0.01f);
                    break;
            }



            base.Update();
        }

        /// <summary>
        /// New random offset in −64..63 on both axes after each wrap.
        /// </summary>
        protected override void ChangeOffset()
        {
            offset = new Vector2(-64 + BaseGame.randgenerator.Next(128), -64 + BaseGame.randgenerator.Next(128));
        }

        public void DrawLower(Color baseColor)
        {
            if (!Visible() && individualFade == 0)
                return;           

            // Overcast counts up to 0.4, minus the intensity, clamped to 0..1, then scaled by 1.5
            // and capped at 1. Example: intensity 0.1 and overcast 0.6 give 0.3, then 0.45 at full
            // individual fade.
            float fade = MathHelper.Clamp(-intensity + Math.Min(0.4f, weather.OvercastValue), 0, 1);
            fade *= individualFade;

            fade = Math.Min(1.0f, fade * 1.5f);

            // Red is fixed at 40, with the caller's green and blue, scaled by fade.
            Color cc = (new Color(40, baseColor.G, baseColor.B)) * fade;
            SpriteSheets.BasicDrawFrame("Weather", CloudSpritesA[spriteA], drawPos + offset, Renderer.StaticSpriteBatch, cc, 0, new Vector2(2), SpriteEffects.None, NewSprite.Origins.MiddleCenter);
        }

        public void DrawUpper(Color baseColor)
        {
            if (Visible() && individualFade == 0)
                return;

            // Uses DrawLower's threshold without its 1.5 boost, and draws the B sprite with red
            // 80.
            float fade = Math.Min(1.0f, -intensity + Math.Min(0.4f, weather.OvercastValue));
            fade *= individualFade;

            Color cc = (new Color(80, baseColor.G, baseColor.B)) * fade;
            SpriteSheets.BasicDrawFrame("Weather", CloudSpritesB[spriteB], drawPos, Renderer.StaticSpriteBatch, cc, 0, new Vector2(2), SpriteEffects.None, NewSprite.Origins.MiddleCenter);
        }

        /// <summary>
        /// Cloud shadows compare against overcast; other types compare against the TirNaNog fog
        /// value on TirNaNog maps and the normal fog value elsewhere.
        /// </summary>
        public bool Visible()
        {
            if (uu == Types.CloudShadow)
                return weather.OvercastValue >= intensity;

            if (GameStatePlayGame.currentMap.WeatherMode == WeatherSim.WeatherModes.TirNaNog)
                return weather.NogFogValue >= intensity;

            return weather.FogValue >= intensity;
        }

        public void DrawFog(float thickFogLerp)
        {
            // Outside Normal weather mode only Fog objects draw, and nothing draws below the
            // threshold or inside a mine.
            if (GameStatePlayGame.currentMap.WeatherMode != WeatherSim.WeatherModes.Normal && uu != Types.Fog)
                return;

            if (!Visible())
                return;

            if (GameStatePlayGame.IsInMine)
                return;

            float fogvalue = GameStatePlayGame.currentMap.WeatherMode == WeatherSim.WeatherModes.TirNaNog ? weather.NogFogValue : weather.FogValue;
            // Fog above the threshold, doubled and capped at 1: fog 0.5 against intensity 0.3
            // gives 0.4.
            float fade = Math.Min(1, (-intensity + fogvalue) * 2);
            fade *= individualFade;

            if (uu == Types.Fog)
            {
                // Each avoidance point thins the fog, and Min keeps the strongest thinning. With
                // an empty list both values stay at 1.
                float avoidanceA = 1;
                float avoidanceB = 1;
                foreach(var fa in fogAvoidanceAreas)
                {
                    Vector2 delta = (position + offset) - fa;
                    // Halving X makes the clear zone an ellipse twice as wide as it is tall.
                    delta /= new Vector2(2, 1);
                    float dist = delta.Length();
                    // Scaled to 0 at the point and 1 at 500 units. Example: with a point 250
                    // straight above, fog 0.8 and fade 1, A is 0.2 and B is 0.4.
                    dist = MathHelper.Clamp(dist / 500.0f, 0, 1);

                    avoidanceA = Math.Min(avoidanceA, fogvalue * 0.5f * dist * fade);
                    avoidanceB = Math.Min(avoidanceB, fogvalue * dist * fade);
                }

                // White under SunValue 0, greyer as SunValue rises, then pulled toward thickColor
                // by thickFogLerp.
                Color cc = Color.Lerp(Color.White, Color.LightGray, weather.SunValue);
                Color newcc = Color.Lerp(cc, thickColor, thickFogLerp);
                if (avoidanceA > 0)
                    SpriteSheets.BasicDrawFrame("Weather", CloudSpritesA[spriteA], drawPos, Renderer.StaticSpriteBatch, newcc * avoidanceA, 0, new Vector2(2), SpriteEffects.None, NewSprite.Origins.MiddleCenter);
                if (avoidanceB > 0)
                    SpriteSheets.BasicDrawFrame("Weather", CloudSpritesB[spriteB], drawPos, Renderer.StaticSpriteBatch, newcc * avoidanceB, 0, new Vector2(2), SpriteEffects.None, NewSprite.Origins.MiddleCenter);

            }
            else if (uu == Types.GroundFog)
            {
                Color cc = Color.Lerp(Color.White, thickColor, thickFogLerp);
                if (fade > 0)
                    SpriteSheets.BasicDrawFrame("Weather", FogSpritesC[spriteA], drawPos, Renderer.StaticSpriteBatch, cc * 0.5f * fade, 0, new Vector2(2), SpriteEffects.None, NewSprite.Origins.BottomCenter);
            }
        }

        #region DRAW

        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null;
        }

        public void Draw(BaseGame game)
        {
            DrawFog(weather.ThickFogLerp);
        }

        public void DrawPartial(BaseGame game, int mistHeight)
        {
            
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
            return (int)(position.Y + offset.Y);
        }

        public bool IsOnScreen()
        {
            return true;
        }

        #endregion

        #endregion
    }
}
