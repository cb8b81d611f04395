/*
 * Runs a pooled particle system for rain, snow and roof drips, plus a fixed grid of puddles, all
 * driven by one shared WeatherSim. Init must run first because it sets the weather reference and
 * creates the static lists every other member reads. Each frame StaticUpdate updates every drop,
 * spawns new rain and snow from the weather values, starts or stops four looping ambience sounds,
 * sets their volumes and updates the puddles. CreateDrop reuses a dead drop or adds a new one,
 * then Start picks a subtype, speed and landing point and tests it for shelter and water. A drop
 * falls as lerpFall runs from 1 to 0, then splashes or dies; it is drawn either by StaticDraw or
 * through the sorted IDraws list, chosen by its iDraw flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;

namespace TopDownEditor.Weather
{
    class RainDrop : IDraw
    {
        #region Drop Data

        // System Data
        static float rainSquared;
        /// <summary>
        /// Assigned only by Init; every static and instance method dereferences it.
        /// </summary>
        static WeatherSim weather;

        // Positions
        public static List<RainDrop> RainDrops { get; private set; }
        /// <summary>
        /// Four looping ambience instances that StaticUpdate starts together and stops together;
        /// UpdateAudioVolume mixes them every frame.
        /// </summary>
        static SoundManager.TrackedSound sound_lightRain;
        static SoundManager.TrackedSound sound_lightRain_interior;
        static SoundManager.TrackedSound sound_lightRain_interiorGlass;
        static SoundManager.TrackedSound sound_water;

        static Rectangle lastCamera;

        /// <summary>
        /// Update frame of the last light-rain water drip sound; shared by all drops, so two such
        /// sounds are at least six update frames apart.
        /// </summary>
        static int lastFrameWaterDrip;

        // Sprite data
        NewSprite dripSprite;
        NewSprite rainSprite;
        NewSprite snowSprite;
        NewSprite spriteSplash;
        NewSprite waterSplash;

        /// <summary>
        /// One name array per rain subtype RainA to RainD; Start picks one of the four names at
        /// random.
        /// </summary>
        static readonly string[] RainSpritesA = new string[] { "rain_a_1", "rain_a_2", "rain_a_3", "rain_a_4" };
        static readonly string[] RainSpritesB = new string[] { "rain_b_1", "rain_b_2", "rain_b_3", "rain_b_4" };
        static readonly string[] RainSpritesC = new string[] { "rain_c_1", "rain_c_2", "rain_c_3", "rain_c_4" };
        static readonly string[] RainSpritesD = new string[] { "rain_d_1", "rain_d_2", "rain_d_3", "rain_d_4" };
        static readonly string[] SnowSpritesA = new string[] { "snow_a" };
        static readonly string[] SnowSpritesB = new string[] { "snow_b" };

        // State variables
        public bool WaterRipple => landOnWater && landOffNav && !invalidLandingPosition && (type == Types.Rain || type == Types.Drip);
        /// <summary>
        /// Cleared to free the slot; CreateDrop hands the first not-live drop to the next spawn.
        /// </summary>
        bool live;
        bool landOnWater, landOffNav, invalidLandingPosition;
        /// <summary>
        /// For snow, an animation clock seeded randomly up to 10000 so flakes are out of step,
        /// advanced 0.1 per update; for drips, forming progress from 0 to 1, advanced 0.025 per
        /// update while the drip is held in place.
        /// </summary>
        float animateSnowAndDrips;
        /// <summary>
        /// Snow swirls on a circle of 32 to 63 pixels at a rate factor of 0.5 to 1.49, both chosen
        /// in Start.
        /// </summary>
        float snowRadius, snowRotateSpeed;
        /// <summary>
        /// Distance from the point where a drip starts to the point where it lands.
        /// </summary>
        float dripHeight;
        /// <summary>
        /// True routes the drop through the sorted IDraws list, false through StaticDraw. Rain is
        /// always false and drips always true; for snow, Next(3) gives 0, 1 or 2 and only 1 passes
        /// the % 2 test, so about one flake in three.
        /// </summary>
        bool iDraw;

        Types type;
        DrawLayer layer;
        SubTypes subType;
        /// <summary>
        /// lerpFall is 1 at spawn and 0 on landing; lerpSplash then runs from 0 to 1 through the
        /// splash animation.
        /// </summary>
        float lerpFall, lerpSplash;
        /// <summary>
        /// Alpha factor for rain and snow sprites; Draw skips the falling sprite while it is 0.
        /// </summary>
        float interiorFade;

        /// <summary>
        /// Amount taken off lerpFall each update.
        /// </summary>
        float speed;
        /// <summary>
        /// Landing point; position is derived from it and lerpFall on every UpdateSprites call, so
        /// moving the target moves the drop.
        /// </summary>
        Vector2 targetPosition;
        Vector2 position;

        static List<IDraw> iDraws;
        /// <summary>
        /// Rebuilds and returns the same shared list on every get, so a caller holding it sees it
        /// change on the next get. It is empty while the player is inside; otherwise it holds live
        /// drops that have landed as ripples or are flagged iDraw, plus every puddle once
        /// PuddleValue is above 0.
        /// </summary>
        public static List<IDraw> IDraws
        {
            get
            {
                iDraws.Clear();
                if (!GameStatePlayGame.IsInterior)
                {
                    foreach (RainDrop drop in RainDrops)
                    {
                        if (drop.live)
                        {
                            // A landed rippling drop is listed even when its iDraw flag is false.
                            if (drop.lerpFall <= 0f && drop.WaterRipple)
                                iDraws.Add(drop);
                            else if (drop.iDraw)
                                iDraws.Add(drop);
                        }
                    }

                    if (weather.PuddleValue > 0f)
                    {
                        foreach (Puddle puddle in puddles)
                            iDraws.Add(puddle);
                    }
                }

                return iDraws;
            }
        }

        /// <summary>
        /// Set by every CreateDrop and cleared by StaticUpdate on a frame when no drop is live; it
        /// gates drop updates, the ambience loops and StaticDraw.
        /// </summary>
        static bool anyRainActive;
        #endregion

        #region Drop Initialization

        /// <summary>
        /// Private, so drops come only from CreateDrop. The five sprites are built once per pooled
        /// drop and only reconfigured on reuse; the rain image is chosen later in Start.
        /// </summary>
        private RainDrop()
        {
            rainSprite = new(2f);
            spriteSplash = new("Weather", "rain_splash", 2f);
            spriteSplash.SliceBordered(4, 6);
            spriteSplash.SetOrigin(NewSprite.Origins.BottomCenter);

            snowSprite = new("Weather", "snow", 2f);
            snowSprite.SliceBordered(6, 7);

            waterSplash = new("Weather", "rain_watersplash", 2f);
            waterSplash.SliceBordered(9, 3);
            waterSplash.SetOrigin(NewSprite.Origins.BottomCenter);

            dripSprite = new(2f);
            dripSprite.SetSprite("Weather", "drip");
            dripSprite.SliceBordered(4, 5);
            dripSprite.SetOrigin(NewSprite.Origins.MiddleCenter);
        }

        enum Types
        {
            Rain,
            Snow,
            Drip
        }

        /// <summary>
        /// Start casts a random 0 to 3 straight to this enum for rain, so RainA to RainD must
        /// remain the first four values.
        /// </summary>
        enum SubTypes
        {
            RainA,
            RainB,
            RainC,
            RainD,
            SnowA,
            SnowB,
            DripWide,
            DripNarrow
        }

        /// <summary>
        /// Fixed grid built by Init; updated and listed for drawing only while PuddleValue is above
        /// 0.
        /// </summary>
        static List<Puddle> puddles;


        /// <summary>
        /// Builds a 16 by 12 grid of 192 puddles spaced 160 pixels apart, from (0,0) to
        /// (2400,1760). Each puddle gets an offset that steps by 0.37 and drops by 0.9 once it
        /// reaches 1: 0.1, 0.47, 0.84, then 1.21 becomes 0.31. Values stay within 0.1 to under 1,
        /// so neighbouring puddles are out of step.
        /// </summary>
        public static void Init(WeatherSim weather)
        {
            RainDrop.weather = weather;
            RainDrops = new List<RainDrop>(128);
            puddles = new(64);
            iDraws = new(32);

            float baseOffset = 0.1f;
            for (int x = 0; x < 16; x++)
            {
                for (int y = 0; y < 12; y++)
                {
                    puddles.Add(new Puddle(WeatherObject.Types.Puddle, new Vector2(x * 160, y * 160), baseOffset, weather));

                    baseOffset += 0.37f;
                    if (baseOffset >= 1)
                        baseOffset -= 0.9f;
                }
            }
        }

        /// <summary>
        /// Marks every drop free; anyRainActive is left set and is cleared by the next StaticUpdate
        /// if nothing spawns.
        /// </summary>
        public static void ClearDrops()
        {
            foreach (RainDrop drop in RainDrops)
                drop.live = false;
        }

        /// <summary>
        /// Tops the live count up to 1000 times SnowValue in snow, or else 500 times RainValue in
        /// rain, so a scene opens already full instead of waiting for drops to fall. The live count
        /// includes drips and any type. Example: RainValue 0.5 with 100 live drops adds 150 rain
        /// drops. With neither snow nor rain every drop is freed.
        /// </summary>
        public static void FillScreenOrClearDrops()
        {
            int alive = 0;
            foreach (RainDrop drop in RainDrops)
            {
                if (drop.live)
                    alive++;
            }

            if (weather.SnowValue > 0)
            {
                for (int i = alive; i < 1000 * weather.SnowValue; i++)
                {
                    RainDrop drop = CreateDrop(Types.Snow);
                    // A random lerpFall from 0 to 0.999 spreads new drops through their fall
                    // rather than starting them all at the top.
                    drop.lerpFall = BaseGame.randgenerator.Next(1000) / 1000f;
                }
            }
            else if (weather.RainValue > 0)
            {
                for (int i = alive; i < 500 * weather.RainValue; i++)
                {
                    RainDrop drop = CreateDrop(Types.Rain);
                    drop.lerpFall = BaseGame.randgenerator.Next(1000) / 1000f;
                }
            }
            else
            {
                foreach (RainDrop drop in RainDrops)
                    drop.live = false;
            }
        }

        /// <summary>
        /// The landing point is height below position, and at lerpFall 1 UpdateSprites places the
        /// drip at target minus dripHeight, which is position itself.
        /// </summary>
        public static void CreateDrip(Vector2 position, float height, bool wide, DrawLayer layer)
        {
            RainDrop drop = CreateDrop(Types.Drip, position + new Vector2(0, height),
                wide ? SubTypes.DripWide : SubTypes.DripNarrow);
            // Update turns dripHeight into the fall speed on the drip's first update.
            drop.dripHeight = height;

            // Applied after CreateDrop because Start resets the layer to PLAYER; DrawLayer.NONE
            // keeps that default.
            if (layer != DrawLayer.NONE)
                drop.layer = layer;
        }

        /// <summary>
        /// Linear scan for the first free drop, so the cost grows with the pool; a new drop is
        /// appended only when every one is live.
        /// </summary>
        private static RainDrop CreateDrop(Types type, Vector2? targetPos = null, SubTypes? subType = null)
        {
            RainDrop drop = null;

            // Find an available drop
            foreach (RainDrop rainDrop in RainDrops)
            {
                if (!rainDrop.live)
                {
                    drop = rainDrop;
                    break;
                }
            }

            // If this was null, create a new drop
            if (drop == null)
            {
                drop = new();
                RainDrops.Add(drop);
            }

            switch (type)
            {
                case Types.Rain:
                    drop.iDraw = false;
                    break;
                case Types.Drip:
                    drop.iDraw = true;
                    break;
                case Types.Snow:
                    drop.iDraw = BaseGame.randgenerator.Next(3) % 2 > 0;
                    break;
            }

            drop.Start(type, targetPos, subType);
            // Set for every type, snow and drips included, which keeps StaticUpdate updating drops
            // and running the rain ambience.
            anyRainActive = true;
            return drop;
        }

        /// <summary>
        /// Resets the per-drop state, then chooses subtype, speed and sprites, then the landing
        /// point, and only then runs the shelter, sprite and water tests, which all read
        /// targetPosition.
        /// </summary>
        void Start(Types type, Vector2? targetPos = null, SubTypes? subType = null)
        {
            live = true;
            lerpFall = 1;
            lerpSplash = 0f;
            invalidLandingPosition = false;
            layer = DrawLayer.PLAYER;
            this.type = type;

            if (subType != null)
                this.subType = (SubTypes)subType;
            else
            {
                switch (type)
                {
                    case Types.Drip:
                        subType = BaseGame.randgenerator.Next(2) == 0 ? SubTypes.DripNarrow : SubTypes.DripWide;
                        break;
                    case Types.Rain:
                        // The number of rain styles grows with RainValue: 0.3 gives ceil(1.2) = 2,
                        // so RainA or RainB; from 0.75 all four appear. At 0 or below, Next(0)
                        // returns 0, so RainA.
                        subType = (SubTypes)BaseGame.randgenerator.Next((int)Math.Min(4f, Math.Ceiling(weather.RainValue * 4)));
                        break;
                    case Types.Snow:
                        // Next(n) tops out at n - 1, so this branch needs SnowValue of at least
                        // 0.62. At SnowValue 1 it passes 39 times in 100, and a sixth of those
                        // become SnowB, about 6.5% of flakes.
                        if (BaseGame.randgenerator.Next((int)(weather.SnowValue * 100)) > 60)
                            subType = BaseGame.randgenerator.Next(6) == 0 ? SubTypes.SnowB : SubTypes.SnowA;
                        else
                            subType = SubTypes.SnowA;
                        snowRadius = 32 + BaseGame.randgenerator.Next(32);
                        snowRotateSpeed = 0.5f + (BaseGame.randgenerator.Next(100) / 100f);
                        break;
                }
            }

            switch (subType)
            {
                case SubTypes.DripWide:
                    // Wide drips use slice columns 0 to 1 and narrow ones 2 to 3; speed 0 tells
                    // Update to derive the speed from dripHeight.
                    dripSprite.CurrentSliceX = BaseGame.randgenerator.Next(2);
                    animateSnowAndDrips = 0;
                    speed = 0.0f;
                    break;
                case SubTypes.DripNarrow:
                    dripSprite.CurrentSliceX = 2 + BaseGame.randgenerator.Next(2);
                    animateSnowAndDrips = 0;
                    speed = 0.0f;
                    break;
                case SubTypes.RainA:
                    rainSprite.SetSprite("Weather", RainSpritesA[BaseGame.randgenerator.Next(4)]);
                    // Style A falls fastest: at RainValue 1 it is 0.03 per update, about 34
                    // updates to land, while RainD at 0.0192 takes about 53.
                    speed = 0.025f + weather.RainValue / 200;
                    break;
                case SubTypes.RainB:
                    rainSprite.SetSprite("Weather", RainSpritesB[BaseGame.randgenerator.Next(4)]);
                    speed = 0.0225f + weather.RainValue / 400;
                    break;
                case SubTypes.RainC:
                    rainSprite.SetSprite("Weather", RainSpritesC[BaseGame.randgenerator.Next(4)]);
                    speed = 0.020f + weather.RainValue / 500;
                    break;
                case SubTypes.RainD:
                    rainSprite.SetSprite("Weather", RainSpritesD[BaseGame.randgenerator.Next(4)]);
                    speed = 0.0175f + weather.RainValue / 600;
                    break;
                case SubTypes.SnowA:
                    // SnowA takes sheet rows 0 to 4 and SnowB rows 5 to 6; UpdateSprites cycles
                    // six frames on rows below 4 and four frames otherwise.
                    snowSprite.CurrentSliceY = BaseGame.randgenerator.Next(5);
                    animateSnowAndDrips = BaseGame.randgenerator.Next(10000);
                    // Between 0.0005 and 0.00149 per update, so a slow flake needs up to 2000
                    // updates to land in calm air; WindSpeed scales this, 1 doubling it.
                    speed = 0.0005f + (BaseGame.randgenerator.Next(100) / 100000f);
                    speed *= 1 + weather.WindSpeed;
                    break;
                case SubTypes.SnowB:
                    snowSprite.CurrentSliceY = 5 + BaseGame.randgenerator.Next(2);
                    animateSnowAndDrips = BaseGame.randgenerator.Next(10000);
                    speed = 0.0015f + (BaseGame.randgenerator.Next(100) / 100000f);
                    speed *= 1 + weather.WindSpeed;
                    break;
            }

            switch (type)
            {
                case Types.Rain:
                    rainSprite.SetOrigin(NewSprite.Origins.BottomCenter);
                    // Random splash row from 0 to 5 so neighbouring splashes differ.
                    spriteSplash.CurrentSliceY = BaseGame.randgenerator.Next(6);
                    break;
                case Types.Snow:
                    snowSprite.SetOrigin(NewSprite.Origins.BottomCenter);
                    break;
            }

            var cam = BaseGame.camera.GetVisibleArea();

            if (targetPos != null)
                targetPosition = (Vector2)targetPos;
            else
            {
                // Random landing points start at the visible area's top-left corner and spread 256
                // pixels past each side.
                targetPosition = cam.Location.ToVector2();

                switch (type)
                {
                    case Types.Rain:
                        // 1.25 factor is because it is not continuously spawning, and rain hits faster then it appears, so it can visually gap out. Screen flickering bug.
                        // If the screen size accounts for a y of 768 for example, and time for it to hit the ground at the slow speed is 6 seconds, 24% of the time those drops are not spawning.
                        // This means that the screen is not filled with rain on entering, to compensate for that, we adjust the height significantly.
                        targetPosition += new Vector2(0, BaseGame.randgenerator.Next((int)(cam.Height * 1.25f)));
                        targetPosition += new Vector2(-256 + BaseGame.randgenerator.Next(cam.Width + 512), 0);
                        break;
                    case Types.Snow:
                        // Snow spreads over exactly one screen height, without the extra quarter
                        // used for rain.
                        targetPosition += new Vector2(0, BaseGame.randgenerator.Next(cam.Height));
                        targetPosition += new Vector2(-256 + BaseGame.randgenerator.Next(cam.Width + 512), 0);
                        break;
                }
            }

            DetectShelter();

            UpdateSprites(cam);

            TestLandOnwater();
        }

        /// <summary>
        /// Only for rain and snow whose current position is within 64 pixels of the camera window.
        /// The landing point fails if it is inside a Shelter mask, or if the point 96 pixels above
        /// it is Interior while the landing point itself is not, meaning it lands just in front of
        /// a building. It only sets the flag, so callers reset it first.
        /// </summary>
        void DetectShelter()
        {
            var camera = BaseGame.CameraWindowRect;
            camera.Inflate(64, 64);
            if (camera.Contains(position) && type != Types.Drip)
            {

                if (GameStatePlayGame.IsInInteriorMask(targetPosition, Editor_InteriorMasks.MaskTypes.Shelter))
                    invalidLandingPosition = true;

                // Don't/no longer check for interior glass. It does stuff we don't care about/want.
                if (GameStatePlayGame.IsInInteriorMask(targetPosition + new Vector2(0, -96), Editor_InteriorMasks.MaskTypes.Interior) &&
                    !GameStatePlayGame.IsInInteriorMask(targetPosition, Editor_InteriorMasks.MaskTypes.Interior))
                    invalidLandingPosition = true;
            }
        }

        /// <summary>
        /// A landing point in water must also have water at 16 pixels left and right, at its own
        /// height and 16 pixels up, or the drop is marked invalid and dies on landing. Rain and
        /// drips are then tested for walkable tiles and AntiWater masks, which decide WaterRipple.
        /// </summary>
        void TestLandOnwater()
        {
            landOnWater = false;
            landOffNav = true;

            if (GameStatePlayGame.currentMap.IsInWater(targetPosition.ToPoint()))
            {
                landOnWater = GameStatePlayGame.currentMap.IsInWater(targetPosition.ToPoint() + new Point(-16, -16)) &&
                        GameStatePlayGame.currentMap.IsInWater(targetPosition.ToPoint() + new Point(16, -16)) &&
                        GameStatePlayGame.currentMap.IsInWater(targetPosition.ToPoint() + new Point(-16, 0)) &&
                        GameStatePlayGame.currentMap.IsInWater(targetPosition.ToPoint() + new Point(16, 0));

                if (!landOnWater)
                    invalidLandingPosition = true;
                else
                {
                    if (type == Types.Rain || type == Types.Drip)
                    {
                        landOffNav = true;

                        // Samples four corners, 24 pixels left and right and 16 up and down; any
                        // walkable tile means the ripple would sit at the shore, so landOffNav is
                        // cleared and the loops stop.
                        for (int x = -24; x <= 24 && landOffNav; x += 48)
                        {
                            for (int y = -16; y <= 16 && landOffNav; y += 32)
                            {
                                // Integer division truncates toward zero, so coordinates from just
                                // below 0 down to minus one tile map to tile 0.
                                var tilePos = new Point(((int)(targetPosition.X + x)) / TopDownMap.ACTUAL_TILE_SIZE, ((int)(targetPosition.Y + y)) / TopDownMap.ACTUAL_TILE_SIZE);
                                if (TopDownMap.IsValidNavPosition(tilePos.Y, tilePos.X, 0, false))
                                    landOffNav = false;
                            }
                        }

                        if (landOffNav)
                        {
                            // Picks one of two ripple rows.
                            waterSplash.CurrentSliceY = BaseGame.randgenerator.Next(2);

                            if (landOffNav)
                            {
                                // Any of four points at plus or minus 8 and 16 pixels inside an
                                // AntiWater mask turns off the water landing without marking it
                                // invalid, so the drop falls back to a normal ground splash.
                                for (int x = -8; x <= 8 && landOnWater; x += 16)
                                {
                                    for (int y = -16; y <= 16 && landOnWater; y += 32)
                                    {
                                        if (GameStatePlayGame.IsInInteriorMask(targetPosition + new Vector2(x, y), Editor_InteriorMasks.MaskTypes.AntiWater, Editor_InteriorMasks.MaskFilter.NearScreen))
                                            landOnWater = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Derives the drawn position from targetPosition and lerpFall and pushes it into the
        /// sprites; called on every update and again after every wrap.
        /// </summary>
        void UpdateSprites(Rectangle camera)
        {
            switch (type)
            {
                case Types.Drip:
                    if (lerpFall > 0)
                        position = Vector2.Lerp(targetPosition + new Vector2(0, -dripSprite.SliceSize.Y), targetPosition + new Vector2(0, -dripHeight), lerpFall);
                    else
                        position = targetPosition + new Vector2(4, 4);

                    // Forming progress from 0 to 1 picks the slice row, reaching the last row once
                    // the drip is fully formed.
                    dripSprite.CurrentSliceY = (int)(Math.Min(1, animateSnowAndDrips) * (dripSprite.Slices.Y - 1));
                    dripSprite.Update(position);
                    break;
                case Types.Rain:
                    // Starts 1.25 camera heights above the target and upwind, closing in linearly.
                    // Example: WindValue 0.5, a 720-pixel view and lerpFall 1 start the drop 512
                    // pixels left and 900 up; at lerpFall 0.5 it is 256 left and 450 up.
                    position = targetPosition + new Vector2(1024 * -weather.WindValue, camera.Height * -1.25f) * lerpFall;
                    // Streaks tilt with the wind: WindValue 0.2 flips the sprite and rotates it
                    // 0.25, while WindValue 0 leaves it unflipped at -0.45.
                    rainSprite.SpriteEffect = weather.WindValue > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                    if (weather.WindValue > 0)
                        rainSprite.Rotation = 0.45f - weather.WindValue;
                    else
                        rainSprite.Rotation = -0.45f - weather.WindValue;
                    rainSprite.Update(position);

                    if (WaterRipple)
                    {
                        // Stays on the water layer until Start resets the drop.
                        layer = DrawLayer.SPECIAL_IN_WATER;
                    }
                    break;
                case Types.Snow:
                    // Snow drifts much further sideways than rain, 7500 pixels times wind at
                    // lerpFall 1, doubled at StormIntensity 1, and circles on snowRadius around
                    // that path.
                    position = targetPosition + new Vector2((7500 + (7500 * weather.StormIntensity)) * -weather.WindValue, camera.Height * -1.25f) * lerpFall;
                    position.X += (float)Math.Sin(animateSnowAndDrips * 0.2f * snowRotateSpeed) * snowRadius;
                    position.Y += (float)Math.Cos(animateSnowAndDrips * 0.2f * snowRotateSpeed) * snowRadius;
                    if (snowSprite.CurrentSliceY < 4)
                        snowSprite.CurrentSliceX = (int)animateSnowAndDrips % 6;
                    else
                        snowSprite.CurrentSliceX = (int)animateSnowAndDrips % 4;
                    snowSprite.Update(position);
                    break;
            }

            // The splash sprites follow the drop every update, so they are already in place when
            // lerpFall reaches 0.
            spriteSplash.Update(position);
            waterSplash.Update(position);

        }

        #endregion

        /// <summary>
        /// Order matters: fall progress, type-specific timing, wind, sprite position, screen
        /// wrapping, fade, then landing effects and death.
        /// </summary>
        public void Update(Rectangle camera)
        {
            if (!live) return;

            lerpFall = Math.Max(0, lerpFall - speed);

            switch (type)
            {
                case Types.Drip:
                    if (speed == 0)
                        speed = (1f / (dripHeight - dripSprite.SliceSize.Y)) * 4;
                    else
                        speed += 0.0003f;

                    // Holds the drip at the top for 40 updates, 1 / 0.025, while it forms, undoing
                    // the decrement made above.
                    if (animateSnowAndDrips < 1)
                    {
                        animateSnowAndDrips += 0.025f;
                        lerpFall = 1;
                    }

                    break;
                default:
                    animateSnowAndDrips += 0.1f;
                    break;
            }

            // Gusts move a flake's landing point only in light wind, at six times the gust power
            // at its current position.
            if (type == Types.Snow && weather.WindSpeed < 0.4f)
                targetPosition += Gust.WindPower(position, true) * 6f;

            UpdateSprites(camera);

            UpdateWrapping(camera);

            UpdateColorAndInterior(false);

            // Snow simply vanishes on landing; rain and drips advance a splash instead.
            if (lerpFall <= 0)
            {
                switch (type)
                {
                    case Types.Rain:
                    case Types.Drip:
                        // Drips play one sound on their first landed update, choosing water or
                        // ground from WaterRipple.
                        if (lerpSplash == 0 && type == Types.Drip)
                            SoundManager.PlayTracked(WaterRipple ? "Rain-Drip-Water" : "Rain-Drip-Land", position: position, maxDistPct: 0.5f);

                        // Only in light rain below 0.25, where single drops are audible, each rain
                        // drop landing on water may play a drip sound, throttled by the shared
                        // frame counter.
                        if (weather.RainValue < 0.25f && lerpSplash == 0 && type == Types.Rain && WaterRipple && BaseGame.UpdateFrames - lastFrameWaterDrip > 5)
                        {
                            SoundManager.PlayTracked("Rain-Drip-Water", position: position, maxDistPct: 0.1f);
                            lastFrameWaterDrip = BaseGame.UpdateFrames;
                        }

                        // Ripples last 50 updates at 0.02, ground splashes 20 at 0.05. The slice
                        // is lerpSplash times 9 or 4, capped at 8: at 0.5 that is slice 4 on water
                        // and 2 on ground.
                        lerpSplash += WaterRipple ? 0.02f : 0.05f;
                        spriteSplash.CurrentSliceX = (int)Math.Min(8, lerpSplash * (WaterRipple ? 9 : 4));
                        waterSplash.CurrentSliceX = spriteSplash.CurrentSliceX;

                        if (WaterRipple)
                            GameStatePlayGame.Weather.WaterFlow.AddAdditionalSparkleSprite(waterSplash);
                        break;
                    case Types.Snow:
                        live = false;
                        break;
                }
            }

            // Die if we've collided with a shelter
            if (invalidLandingPosition)
            {
                if (lerpFall <= 0)
                    live = false;
            }
            // Die after splash
            else if (lerpSplash >= 1)
                live = false;
        }

        /// <summary>
        /// Keeps rain and snow inside a band around the view by shifting the landing point a screen
        /// width plus 16 sideways, or a screen height vertically, whenever the drawn position
        /// leaves it. Each loop recomputes the position before testing again. Because the landing
        /// point changed, shelter and water are tested afresh.
        /// </summary>
        void UpdateWrapping(Rectangle camera)
        {
            if (type == Types.Drip) return;

            bool needInstantUpdate = false;
            switch (type)
            {
                case Types.Rain:
                case Types.Snow:

                    while (position.X < camera.X - 16)
                    {
                        targetPosition.X += camera.Width + 16;
                        UpdateSprites(camera);
                        needInstantUpdate = true;
                    }

                    while (position.X > camera.Right + 16)
                    {
                        targetPosition.X -= camera.Width + 16;
                        UpdateSprites(camera);
                        needInstantUpdate = true;
                    }

                    while (position.Y < camera.Y - (camera.Height * 1.25f))
                    {
                        targetPosition.Y += (camera.Height * 2.25f);
                        UpdateSprites(camera);
                        needInstantUpdate = true;
                    }

                    while (position.Y > camera.Y + camera.Height)
                    {
                        targetPosition.Y -= (camera.Height * 1.25f);
                        UpdateSprites(camera);
                        needInstantUpdate = true;
                    }
                    break;
            }

            if (needInstantUpdate)
            {
                invalidLandingPosition = false;
                DetectShelter();
                TestLandOnwater();
            }
        }

        /// <summary>
        /// Rain that is still falling snaps to invisible when the area around its sprite touches an
        /// Interior mask near the camera, and otherwise fades in 0.15 per update up to 0.15 plus
        /// RainValue. Snow fades out by 0.5 and in by 0.3 per update, capped at 1. instantSnap
        /// jumps straight to the end value.
        /// </summary>
        void UpdateColorAndInterior(bool instantSnap)
        {
            var camera = BaseGame.CameraWindowRect;
            camera.Inflate(64, 64);
            switch (type)
            {
                case Types.Rain:
                    if (lerpFall > 0)
                    {
                        interiorFade = camera.Contains(position) && GameStatePlayGame.IsInInteriorMask(new Rectangle((int)position.X - 16, (int)position.Y - (rainSprite.SpriteFrame.Frame.Height * 2) + 8, 32 + rainSprite.SpriteFrame.Frame.Width, 32 + rainSprite.SpriteFrame.Frame.Height), Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.NearScreen)
                            ? 0
                            : instantSnap ? 0.15f + (weather.RainValue * 0.6f) : Math.Min(interiorFade + 0.15f, 0.15f + weather.RainValue);
                    }
                    break;
                case Types.Snow:
                    interiorFade = camera.Contains(position) && GameStatePlayGame.IsInInteriorMask(new Rectangle((int)position.X - 16, (int)position.Y - 16, 32, 32), Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.NearScreen)
                        ? instantSnap ? 0 : Math.Max(interiorFade - 0.5f, 0)
                        : instantSnap ? 1 : Math.Min(interiorFade + 0.3f, 1);
                    break;
            }

            if (type == Types.Drip)
            {
                // Drip alpha follows PuddleValue times 1.5 but stays between 0.4 and 0.5:
                // PuddleValue 0.3 gives 0.45.
                float fade = weather.PuddleValue * 1.5f;
                fade = MathHelper.Clamp(fade, 0.4f, 0.5f);

                dripSprite.Color = Color.White * fade;
                spriteSplash.Color = dripSprite.Color;
                waterSplash.Color = Color.White;
            }
            else
            {
                // Rain, snow and the ground splash share one alpha, while ripples always draw at
                // full colour.
                rainSprite.Color = Color.White * interiorFade;
                snowSprite.Color = rainSprite.Color;
                spriteSplash.Color = rainSprite.Color;
                waterSplash.Color = Color.White;
            }
        }

        #region Static combined update and draw
        /// <summary>
        /// Runs once per frame.
        /// </summary>
        public static void StaticUpdate()
        {
            rainSquared = weather.RainValue * weather.RainValue;

            var camera = BaseGame.camera.GetVisibleArea();

            if (anyRainActive)
            {
                bool anyAlive = false;
                foreach (RainDrop drop in RainDrops)
                {
                    drop.Update(camera);
                    if (drop.live)
                        anyAlive = true;
                }

                if (!anyAlive)
                    anyRainActive = false;

                // Only the main loop is checked; when it is not playing, all four loops restart
                // together at volume 0, and UpdateAudioVolume sets their levels later in the same
                // frame.
                if (sound_lightRain == null || sound_lightRain.Instance.State != SoundState.Playing)
                {
                    sound_lightRain = SoundManager.PlayTracked("Rain", null, 0f, 0.0f, true, null, default, SoundManager.Types.Ambience);
                    sound_lightRain_interior = SoundManager.PlayTracked("Rain-Interior", null, 0f, 0.0f, true, null, default, SoundManager.Types.Ambience);
                    sound_lightRain_interiorGlass = SoundManager.PlayTracked("Rain-InteriorGlass", null, 0f, 0.0f, true, null, default, SoundManager.Types.Ambience);
                    sound_water = SoundManager.PlayTracked("Rain-Water", null, 0f, 0.0f, true, null, default, SoundManager.Types.Ambience);
                }
            }
            else if (sound_lightRain != null)
            {
                sound_lightRain.Instance.Stop();
                sound_lightRain_interior.Instance.Stop();
                sound_lightRain_interiorGlass.Instance.Stop();
                sound_water.Instance.Stop();
            }

            // The upper bound draws a fresh random number on every pass, so spawning stops at the
            // first pass whose draw is not above the count so far, under a cap of min(rainSquared
            // times 500, 200). RainValue 0.5 gives a cap of 125; RainValue 0 gives Next(0) = 0, so
            // nothing spawns.
            for (int i = 0; i < BaseGame.randgenerator.Next((int)Math.Min(rainSquared * 500, 200)); i++)
                CreateDrop(Types.Rain);

            // Snow spawns every max(1, (1 - SnowValue) times 60) frames, truncated: SnowValue 0.5
            // means every 30 frames, and from 0.99 up every frame.
            if (weather.SnowValue > 0 && MonoProtoFramework.Renderer.Frames % (int)Math.Max(1, (1 - weather.SnowValue) * 60) == 0)
            {
                // As with rain, the 1 + Next(5) bound is redrawn on every pass.
                for (int i = 0; i < 1 + BaseGame.randgenerator.Next(5); i++)
                    CreateDrop(Types.Snow);
            }

            UpdateAudioVolume();

            if (weather.PuddleValue > 0)
            {
                foreach (var puddle in puddles)
                    puddle.Update();
            }

            lastCamera = camera;
        }

        /// <summary>
        /// Mixes the loops from the weather's interior blend, nearby glass and the share of live
        /// drops landing on water.
        /// </summary>
        public static void UpdateAudioVolume()
        {
            if (sound_lightRain != null)
            {
                float onWater = 0, allDrops = 0;
                foreach (RainDrop drop in RainDrops)
                {
                    if (drop.live)
                    {
                        if (drop.landOnWater)
                            onWater += 1;
                        allDrops += 1;
                    }
                }

                // Multiplies the water share, so 20% of drops landing on water already gives the
                // water loop the full outdoor rain volume.
                float forceInterior = 5.0f;

                bool playerInGlass = GameStatePlayGame.IsInInteriorMask(GameStatePlayGame.player.MovementComp.Location.Center.ToVector2(), Editor_InteriorMasks.MaskTypes.Glass, Editor_InteriorMasks.MaskFilter.OnScreen);
                // Glass weighting is 0.66 with the player inside a glass mask, 0.33 when a glass
                // mask is merely on screen, otherwise 0.
                float onscreenGlass = playerInGlass ? 0.66f : 0;
                if (!playerInGlass && GameStatePlayGame.HowManyMasksOnScreen(Editor_InteriorMasks.MaskTypes.Glass) > 0)
                    onscreenGlass = 0.33f;
                    
                float exitMultiplier = Math.Min(1.0f, weather.RainValue) * weather.InteriorExitMultiplier * onscreenGlass;

                // The outdoor loop is cut by three times exitMultiplier: RainValue 1,
                // InteriorExitMultiplier 1 and the player in glass give 0.66, and 1 - 1.98 clamps
                // to 0, which silences it.
                sound_lightRain.Volume = Math.Min(1.0f, rainSquared) * (1 - weather.InteriorLerp) * MathHelper.Clamp(1 - (exitMultiplier * 3), 0, 1);
                sound_lightRain_interior.Volume = Math.Min(1.0f, rainSquared) * weather.InteriorLerp * weather.InteriorExitMultiplier;
                sound_water.Volume = Math.Min(1.0f, sound_lightRain.Volume * (onWater / Math.Max(1, allDrops)) * forceInterior);
                // The glass loop eases toward exitMultiplier by 0.005 per call instead of jumping
                // to it.
                sound_lightRain_interiorGlass.Volume = sound_lightRain_interiorGlass.Volume < exitMultiplier 
                    ? Math.Min(sound_lightRain_interiorGlass.Volume + 0.005f, exitMultiplier)
                    : Math.Max(sound_lightRain_interiorGlass.Volume - 0.005f, 0);
            }
        }

        /// <summary>
        /// Draws only drops whose iDraw flag is false, and nothing at all unless the map's weather
        /// mode is Normal and a drop has been active.
        /// </summary>
        public static void StaticDraw()
        {
            if (GameStatePlayGame.currentMap.WeatherMode != WeatherSim.WeatherModes.Normal
                || !anyRainActive)
                return;

            foreach (RainDrop drop in RainDrops)
            {
                if (!drop.iDraw)
                    drop.Draw();
            }
        }
        #endregion

        #region Particle Drawing
        /// <summary>
        /// Hidden drops cover the mine, invalid landings and falling sprites at zero alpha; a
        /// landed drop draws the ground splash only when it is not a ripple.
        /// </summary>
        public void Draw()
        {
            if (!live || GameStatePlayGame.IsInMine) return;
            if (invalidLandingPosition) return;

            if (lerpFall > 0)
            {
                if (interiorFade > 0)
                {
                    switch (type)
                    {
                        case Types.Rain:
                            rainSprite.Draw();
                            break;
                        case Types.Snow:
                            snowSprite.Draw();
                            break;
                        case Types.Drip:
                            dripSprite.Draw();
                            break;
                    }
                }
            }
            else
            {
                if (!WaterRipple)
                    spriteSplash.Draw();
            }
        }

        /// <summary>
        /// Draw path for the sorted list: snow always draws its flake, and a drip draws the drop
        /// while falling and the splash after. It skips the live check because IDraws lists only
        /// live drops.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (GameStatePlayGame.IsInMine) return;

            if (type == Types.Snow)
                snowSprite.Draw();
            else if (type == Types.Drip)
            {
                if (lerpFall > 0)
                    dripSprite.Draw();
                else
                    spriteSplash.Draw();
            }
        }

        public void DrawPartial(BaseGame game, int mistHeight)
        {
        }
        #endregion


        #region IDraw methods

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
            // Rain switches to SPECIAL_IN_WATER when it will ripple; drips may be given a layer by
            // CreateDrip.
            return (int)layer;
        }

        public int GetMaxHeight()
        {
            // Reports the landing point's Y, not the current drawn Y.
            return (int)targetPosition.Y;
        }

        public bool IsOnScreen()
        {
            return true;
        }

        #endregion
    }
}
