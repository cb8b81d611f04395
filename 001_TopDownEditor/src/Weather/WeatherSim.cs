/*
 * Simulates the game's weather from frame to frame and feeds the result to the particle, sound and
 * renderer systems. ShuffleWeather runs on an hourly schedule and nudges three signed Scale loops:
 * sun versus cloud, rain versus snow, and wind versus fog. Each frame, UpdateTargets turns those
 * scales, plus a region or hub modifier, into target amounts from 0 to 1. UpdateValuesToTargets
 * then moves the live values toward those targets by small fixed steps. Most state is read and
 * written through the save's WeatherData, so it is saved with the game. A map can lock the
 * weather, and the map's WeatherMode decides which effects are updated and drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TopDownEditor;

namespace TopDownEditor.Weather
{
    public class WeatherSim
    {
        /// <summary>
        /// Factor that SlideToTarget applies to every step while setSpeed is Fast. With it, a
        /// 0.0005 step becomes 0.005, so a full 0-to-1 change takes 200 calls instead of 2000.
        /// </summary>
        private const float FAST_MULTIPLIER = 10f;

        /// <summary>
        /// Modifier used while Data.IgnoreModifiers is set. It is built with the parameterless
        /// constructor.
        /// </summary>
        private WeatherModifiers BlankModifier = new WeatherModifiers();
        /// <summary>
        /// Set by the Set* methods and reset to Normal by ShuffleWeather. A Fast request therefore
        /// speeds up every slide until the next shuffle.
        /// </summary>
        private SetSpeed setSpeed = SetSpeed.Normal;

        /// <summary>
        /// The previous frame's lock state of the map. NewMap reads it to decide whether to snap
        /// the weather when leaving a locked-and-snapped map.
        /// </summary>
        private LockedWeatherTypes lastFrameWeatherType = LockedWeatherTypes.NotLocked;

        /// <summary>
        /// Amount each live value may move per SlideToTarget call at Normal speed. For example,
        /// rain at 0.0005 needs 2000 frames to go from 0 to 1.
        /// </summary>
        private const float OvercastChangeSpeed = 0.001f;
        private const float SunChangeSpeed = 0.001f;
        private const float FogChangeSpeed = 0.0005f;
        const float NogBubblesFogChangeSpeed = 0.001f;
        const float MeteorChangeSpeed = 0.01f;
        const float PollenChangeSpeed = 0.00025f;
        const float MoonBeamChangeSpeed = 0.001f;
        const float RainChangeSpeed = 0.0005f;
        const float SnowChangeSpeed = 0.00025f;
        const float WindChangeSpeed = 0.0005f;
        private const float EclipseSpeed = 0.002f;

        /// <summary>
        /// Static, so one shadow overlay target is shared by all instances. UpdateRenderTarget
        /// creates or resizes it and hands it to the Renderer.
        /// </summary>
        static RenderTarget2D shadowTarget;

        /// <summary>
        /// Ground fogs and sunbeams that DrawObjects passes to the caller's draw list. Cloud
        /// shadows and the upper fogs are drawn separately in DrawShadows.
        /// </summary>
        List<IDraw> drawObjects;

        /// <summary>
        /// Volume of the tree rustle loop. UpdateWind raises it quickly and lowers it slowly toward
        /// a level driven by gusted objects.
        /// </summary>
        private float treeVolume;

        Meteors meteors;

        /// <summary>
        /// Recorded at the end of each Update from the current map's LockedWeather and
        /// SnapLockedWeather flags.
        /// </summary>
        private enum LockedWeatherTypes
        {
            NotLocked,
            Locked,
            LockedAndSnapped,
        }

        /// <summary>
        /// Speed for the Set* methods. Fast multiplies slide steps by FAST_MULTIPLIER. Instant
        /// writes both the target and the live value at once.
        /// </summary>
        public enum SetSpeed
        {
            Normal,
            Fast,
            Instant,
        }

        public enum WeatherModes
        {
            Normal,
            TirNaNog,
            Evergreen,
            Voide,
            Briar,
            Max,
        }

        /// <summary>
        /// Built once by the static constructor. It holds one modifier per RegionRep value followed
        /// by one per hub, and RegionModifier and HubModifier search it in order.
        /// </summary>
        static List<WeatherModifiers> Modifiers { get; set; }

        static WeatherSim()
        {
            Modifiers = new List<WeatherModifiers>();
            foreach (RegionRep region in Enum.GetValues(typeof(RegionRep)))
                Modifiers.Add(new WeatherModifiers(region));
            foreach (WeatherModifiers.Hubs hub in Enum.GetValues(typeof(WeatherModifiers.Hubs)))
                Modifiers.Add(new WeatherModifiers(hub));
        }

        /// <summary>
        /// Every persisted property below reads and writes through this. GameStatePlayGame.saveData
        /// must exist before any of them is touched.
        /// </summary>
        private WeatherData Data => GameStatePlayGame.saveData.WeatherData;

        /// <summary>
        /// Days of year 1, season 2 on which a non-forced ShuffleWeather skips the random roll and
        /// sets a mildly sunny, neutral forecast.
        /// </summary>
        static readonly int[] SunnyIntroDays = new[] { 1, 2, 14 };

        /// <summary>
        /// Hour of day, from 0 to 23, at which TestShuffleWeather next runs ShuffleWeather.
        /// IncreaseScheduleHour keeps it wrapped into that range.
        /// </summary>
        private int nextHourSchedule
        {
            get => Data.nextHourSchedule;
            set => Data.nextHourSchedule = value;
        }
        /// <summary>
        /// Signed strength of one weather loop. A negative value favours the first-named effect of
        /// the loop's pair (sun, rain, wind), a positive value the second (cloud, snow, fog).
        /// ScaleToTarget maps it to ±0.4 or ±0.8.
        /// </summary>
        public enum Scale
        {
            MinusHeavy = -2,
            MinusLight,
            Neutral,
            Light,
            Heavy
        }
        private Scale sunCloudScale
        {
            get => (Scale)Data.sunCloudScale;
            set => Data.sunCloudScale = (int)value;
        }
        private Scale precipitationScale
        {
            get => (Scale)Data.precipitationScale;
            set => Data.precipitationScale = (int)value;
        }
        private Scale windFogScale
        {
            get => (Scale)Data.windFogScale;
            set => Data.windFogScale = (int)value;
        }
        /// <summary>
        /// Scales how strongly the region or hub modifier adds to each target. ShuffleWeather
        /// rerolls it to a value between 0 and 1.
        /// </summary>
        public float ModifierMultiplier
        {
            get => Data.modifierMultiplier;
            set => Data.modifierMultiplier = value;
        }
        /// <summary>
        /// The three independent loops that ShuffleWeather walks in order by casting 0, 1 and 2.
        /// </summary>
        private enum WeatherLoops { SunCloud, Precipitation, WindFog }

        private float targetOvercast
        {
            get => Data.targetOvercast;
            set => Data.targetOvercast = value;
        }
        private float targetFog
        {
            get => Data.targetFog;
            set => Data.targetFog = value;
        }
        private float targetRain
        {
            get => Data.targetRain;
            set => Data.targetRain = value;
        }
        private float targetSnow
        {
            get => Data.targetSnow;
            set => Data.targetSnow = value;
        }
        private float targetWind
        {
            get => Data.targetWind;
            set => Data.targetWind = value;
        }
        private float targetSun
        {
            get => Data.targetSun;
            set => Data.targetSun = value;
        }
        /// <summary>
        /// Targets passed to LockWeather. UpdateValuesToTargets uses these instead of the computed
        /// targets only while lockTargets is set, which lasts for the rest of the current Update.
        /// </summary>
        private float lockedTargetOvercast;
        private float lockedTargetFog;
        private float lockedTargetRain;
        private float lockedTargetSnow;
        private float lockedTargetWind;
        private float lockedTargetSun;

        public float WindValue
        {
            get => Data.WindValue;
            set => Data.WindValue = value;
        }
        public float SunValue
        {
            get => Data.SunValue;
            set => Data.SunValue = value;
        }
        public float FogValue
        {
            get => Data.FogValue;
            set => Data.FogValue = value;
        }
        public float RainValue
        {
            get => Data.RainValue;
            set => Data.RainValue = value;
        }
        public float SnowValue
        {
            get => Data.SnowValue;
            set => Data.SnowValue = value;
        }
        public float SnowFadeValue
        {
            get => Data.SnowFadeValue;
            set => Data.SnowFadeValue = value;
        }
        public float PuddleValue
        {
            get => Data.PuddleValue;
            set => Data.PuddleValue = value;
        }
        public float OvercastValue
        {
            get => Data.OvercastValue;
            set => Data.OvercastValue = value;
        }
        public float EclipseValue
        {
            get => Data.EclipseValue;
            set => Data.EclipseValue = value;
        }
        /// <summary>
        /// Extra fog, from 0 to 1, added to the fog target outside Fae regions while thick fog is
        /// active. It is kept on this instance rather than in WeatherData.
        /// </summary>
        public float ThickFogLerp { get; private set; }
        private FogType fogType
        {
            get => (FogType)Data.fogType;
            set => Data.fogType = (int)value;
        }
        /// <summary>
        /// Sun brightness that follows SunValue during full daylight and fades outside it.
        /// SetSunBrightnessInRenderer divides it by 1.5 before passing it to the Renderer.
        /// </summary>
        private float sunBrightness;
        /// <summary>
        /// Consecutive-shuffle counters and the remaining shuffles of a ban that stops rain or fog
        /// from being chosen again. They are kept on this instance, not in WeatherData.
        /// </summary>
        private int sessionsOfRain;
        private int sessionsOfFog;
        private int sessionsRainBan;
        private int sessionsFogBan;
        /// <summary>
        /// Either -1 or 1. It multiplies the wind target, so WindValue is signed by direction and
        /// WindSpeed is its magnitude.
        /// </summary>
        private int windDirection;

        /// <summary>
        /// Magnitude of WindValue. The sign only encodes direction.
        /// </summary>
        public float WindSpeed => Math.Abs(WindValue);

        /// <summary>
        /// Same 0.25 threshold at which UpdateWind starts its wind sound loops.
        /// </summary>
        public bool SunBeams => SunValue > 0.25f;

        private float targetNogFog
        {
            get => Data.targetNogFog;
            set => Data.targetNogFog = value;
        }
        private float targetNogBubbles
        {
            get => Data.targetNogBubbles;
            set => Data.targetNogBubbles = value;
        }
        private float targetPollen
        {
            get => Data.targetPollen;
            set => Data.targetPollen = value;
        }
        private float targetMoonBeam
        {
            get => Data.targetMoonBeam;
            set => Data.targetMoonBeam = value;
        }
        private float targetMeteor
        {
            get => Data.targetMeteor;
            set => Data.targetMeteor = value;
        }
        public float NogFogValue
        {
            get => Data.NogFogValue;
            set => Data.NogFogValue = value;
        }
        public float PollenValue
        {
            get => Data.PollenValue;
            set => Data.PollenValue = value;
        }
        public float NogBubblesValue
        {
            get => Data.NogBubblesValue;
            set => Data.NogBubblesValue = value;
        }
        public float MoonBeamValue
        {
            get => Data.MoonBeamValue;
            set => Data.MoonBeamValue = value;
        }
        public float MeteorValue
        {
            get => Data.MeteorValue;
            set => Data.MeteorValue = value;
        }
        public float FlowerBloomValue
        {
            get => Data.FlowerBloomValue;
            set => Data.FlowerBloomValue = value;
        }

        /// <summary>
        /// Looping wind sounds. The first four are started together in UpdateWind when the wind
        /// rises above 0.25, so code that checks sound_lightWind for null also treats the other
        /// three as present.
        /// </summary>
        MonoProtoFramework.SoundManager.TrackedSound sound_lightWind;
        MonoProtoFramework.SoundManager.TrackedSound sound_heavyWind;
        MonoProtoFramework.SoundManager.TrackedSound sound_townWind;
        MonoProtoFramework.SoundManager.TrackedSound sound_treeWind;
        MonoProtoFramework.SoundManager.TrackedSound sound_windInterior;
        MonoProtoFramework.SoundManager.TrackedSound sound_blizzard;
        /// <summary>
        /// Frames since Lightning was last called. UpdateStorm rolls for a new strike only after 60
        /// of them.
        /// </summary>
        int framesSinceLightning = 0;
        /// <summary>
        /// A 12 by 8 grid of cloud shadows and matching fogs, plus a 6 by 4 grid of ground fogs,
        /// all built in the constructor.
        /// </summary>
        public List<Cloud> CloudShadows { get; private set; }
        public List<Cloud> Fogs { get; private set; }
        public List<Cloud> GroundFogs { get; private set; }
        public float InteriorExitMultiplier
        {
            get { return Data.InteriorExitMultiplier; }
            set { Data.InteriorExitMultiplier = value; }
        }
        /// <summary>
        /// Moves by 0.03 per frame in UpdateInteriorVolume, so a full change takes about 34 frames.
        /// Wind sounds are scaled by it and by InverseInteriorLerp.
        /// </summary>
        public float InteriorLerp // 0 - outside, 1 - inside
        {
            get { return Data.InteriorLerp; }
            set { Data.InteriorLerp = value; }
        }
        public float InverseInteriorLerp => 1 - InteriorLerp;
        public float StormIntensity
        {
            get => Data.StormIntensity;
            set => Data.StormIntensity = value;
        }
        private bool stormActive
        {
            get => Data.stormActive;
            set => Data.stormActive = value;
        }
        /// <summary>
        /// Current flash strength. Lightning sets it and UpdateStorm lowers it by 0.1 each frame,
        /// so a 1.0 flash fades in 10 frames.
        /// </summary>
        float lightning = 0;
        /// <summary>
        /// Frame countdowns for pending thunder sounds. There is one entry per Lightning call, and
        /// UpdateStorm decrements them all and removes those that played.
        /// </summary>
        List<int> framesTillThunder = new List<int>();
        public bool Rainy => RainValue > 0;
        public bool Snowy => SnowFadeValue > 0;
        /// <summary>
        /// In TirNaNog mode the Nog fog also counts, because that mode draws NogFogValue instead of
        /// FogValue.
        /// </summary>
        public bool Foggy => FogValue > 0 || (GameStatePlayGame.currentMap.WeatherMode == WeatherModes.TirNaNog && NogFogValue > 0);
        /// <summary>
        /// Needs at least 0.35 of wind in either direction, a higher bar than the 0.25 at which
        /// wind sounds start.
        /// </summary>
        public bool Windy => Math.Abs(WindValue) >= 0.35f;
        public bool Overcast => OvercastValue > 0;
        public bool Sunny => SunValue > 0;
        public bool EvergreenMoonbeam => MoonBeamValue > 0;
        public bool EvergreenPollen => PollenValue > 0;
        public bool NogBubbles => NogBubblesValue > 0;
        public bool Meteors => MeteorValue > 0;

        List<Sunbeam> sunbeams;

        /// <summary>
        /// Hour at which FlowerBloom was called. Update clears it once the hour changes, and
        /// FlowerBloomValue slides toward 1 only while it is set.
        /// </summary>
        int? flowerBloomHour = null;
        /// <summary>
        /// Storm covers rain-only storms, Blizzard needs snow above 0.1, and LightningStorm needs
        /// rain above 0.1. StormOrBlizzard is true for any storm intensity.
        /// </summary>
        public bool Storm => StormIntensity > 0 && SnowValue == 0;
        public bool StormOrBlizzard => StormIntensity > 0;
        public bool LightningStorm => StormIntensity > 0 && RainValue > 0.1f;
        public bool Blizzard => StormIntensity > 0 && SnowValue > 0.1f;
        /// <summary>
        /// Raised by one on each new hour while it is not raining. UpdateValuesToTargets sets it
        /// back to 0 on any frame with rain.
        /// </summary>
        public int HoursSinceRain
        {
            get => Data.hoursSinceRain;
            set => Data.hoursSinceRain = value;
        }

        public WaterFlow WaterFlow { get; private set; }

        Eclipse eclipse;

        /// <summary>
        /// Updated only while the current map ID equals GameStatePlayGame.VOIDEID.
        /// </summary>
        public VoideStars voideStars = new VoideStars();

        /// <summary>
        /// Appends the weather objects that are depth-sorted with the scene. Sunbeams, ground fogs,
        /// wind streaks, debris and the eclipse are always added; the particles depend on the map's
        /// WeatherMode, and flower-bloom pollen is added on top in any mode.
        /// </summary>
        public void DrawObjects(List<IDraw> list)
        {
            list.AddRange(drawObjects);
            list.AddRange(WindStreak.IDraws);
            list.AddRange(WindDebris.IDraws);
            eclipse.Draw(list);

            switch (GameStatePlayGame.currentMap.WeatherMode)
            {
                case WeatherModes.Evergreen:
                    Pollen.EvergreenIDraws(list);
                    list.AddRange(MoonBeam.IDraws);
                    break;
                case WeatherModes.TirNaNog:
                    list.AddRange(Bubble.IDraws);
                    break;
                default:
                    list.AddRange(RainDrop.IDraws);
                    break;
            }

            if (FlowerBloomValue > 0)
                Pollen.FlowerBloomIDraws(list);
        }

        /// <summary>
        /// Screen-space weather passes. The method returns early while the renderer is drawing the
        /// entire map, so no weather appears in those captures.
        /// </summary>
        public void Draw()
        {
            if (Renderer.Instance.RenderingEntireMap)
                return;

            WaterFlow.DrawFog();

            RainDrop.StaticDraw();

            Pollen.StaticDraw(GameStatePlayGame.GetCurrentMapID() == GameStatePlayGame.EVERGREENID, FlowerBloomValue > 0);
        }

        /// <summary>
        /// Widens the camera rectangle by 128 pixels on every side so water flow just off screen is
        /// already drawn when the camera moves.
        /// </summary>
        public void DrawWaterFlow()
        {
            Rectangle area = BaseGame.CameraWindowRect;
            area.Inflate(128, 128);
            WaterFlow.Draw(area);
        }

        public void DrawUnderwaterObjects() => WaterFlow.DrawUnderwaterObjects();

        /// <summary>
        /// Sparkles use a much smaller margin than the flow: 16 pixels horizontally and 4
        /// vertically.
        /// </summary>
        public void DrawWaterSparkle()
        {
            Rectangle area = BaseGame.CameraWindowRect;
            area.Inflate(16, 4);
            WaterFlow.DrawSparkle(area);
        }

        /// <summary>
        /// Stores the current hour. Update clears it when the hour changes, so the bloom fades
        /// after that hour ends.
        /// </summary>
        public void FlowerBloom() => flowerBloomHour = GameStatePlayGame.TimeOfDay;

        public List<Sunbeam> Sunbeams => sunbeams;

        /// <summary>
        /// The particle classes are handed this instance first. Then the clouds are laid out on
        /// grids whose speedModifier steps by 0.21 (or 0.37) and wraps back below 1, so
        /// neighbouring clouds move at different rates: 0, 0.21, 0.42, 0.63, 0.84, then 0.05.
        /// Finally NewHour is attached to the game's hourly event.
        /// </summary>
        public WeatherSim(GameStatePlayGame gameState)
        {
            RainDrop.Init(this);
            Pollen.Init(this);
            MoonBeam.Init(this);

            meteors = new Meteors();

            WaterFlow = new WaterFlow();

            eclipse = new Eclipse(this);

            windDirection = -1;

            CloudShadows = new List<Cloud>(96);
            Fogs = new List<Cloud>(96);
            GroundFogs = new List<Cloud>(32);

            sunbeams = new List<Sunbeam>
            {
                new Sunbeam(Sunbeam.Beams.Big,this,false),
                new Sunbeam(Sunbeam.Beams.Small,this,false),
                new Sunbeam(Sunbeam.Beams.Overcast,this,false),
            };

            drawObjects = new List<IDraw>(32);
            framesTillThunder = new List<int>();
            foreach (Sunbeam beam in sunbeams)
                drawObjects.Add(beam);

            float speedModifier = 0;
            for (int x = 0; x < 12; x++)
            {
                for (int y = 0; y < 8; y++)
                {
                    CloudShadows.Add(new Cloud(new Vector2(x * 200, y * 180), WeatherObject.Types.CloudShadow, speedModifier, this));
                    Fogs.Add(new Cloud(new Vector2(x * 200, y * 180), WeatherObject.Types.Fog, speedModifier, this));
                    speedModifier += 0.21f;
                    if (speedModifier >= 1)
                        speedModifier--;
                }
            }

            speedModifier = 0;
            for (int x = 0; x < 6; x++)
            {
                for (int y = 0; y < 4; y++)
                {
                    Cloud ground = new Cloud(new Vector2(x * 360, y * 360), WeatherObject.Types.GroundFog, speedModifier, this);
                    drawObjects.Add(ground);
                    GroundFogs.Add(ground);

                    speedModifier += 0.37f;
                    if (speedModifier >= 1)
                        speedModifier--;
                }
            }

            GameStatePlayGame.OnNewHour += NewHour;
        }

        /// <summary>
        /// Runs on each in-game hour through OnNewHour. Rain that ended partway through an hour is
        /// counted from the next hour.
        /// </summary>
        private void NewHour()
        {
            if (!Rainy)
                HoursSinceRain += 1;
        }

        public void NewDay()
        {
        }

        public void AddBeam(Microsoft.Xna.Framework.Point location)
        {
        }

        internal void ClearBeams()
        {
            foreach (Sunbeam beam in sunbeams)
                beam.Stop();
        }

        /// <summary>
        /// Clamps first, so out-of-range casts still map to ±0.8. For example Scale.Light gives
        /// 0.4, and (Scale)5 is clamped to Heavy and gives 0.8.
        /// </summary>
        private float ScaleToTarget(Scale scale)
        {
            scale = (Scale)MathHelper.Clamp((int)scale, (int)Scale.MinusHeavy, (int)Scale.Heavy);
            switch (scale)
            {
                case Scale.Heavy:
                    return 0.8f;
                case Scale.Light:
                    return 0.4f;
                case Scale.MinusLight:
                    return -0.4f;
                case Scale.MinusHeavy:
                    return -0.8f;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// When the previous map was locked and snapped, or the new map is, the weather jumps
        /// straight to its target instead of sliding. Drops are cleared before snapping so old rain
        /// does not carry over. The last two calls run for every map change.
        /// </summary>
        public void NewMap()
        {
            if (lastFrameWeatherType == LockedWeatherTypes.LockedAndSnapped
                || (GameStatePlayGame.currentMap?.LockedWeather ?? false) && (GameStatePlayGame.currentMap?.SnapLockedWeather ?? false))
            {
                RainDrop.ClearDrops();
                UpdateTargets();
                SnapWeatherToTarget();
                Pollen.FillScreen();
            }

            RainDrop.FillScreenOrClearDrops();
            WaterFlow.NewMap();
        }

        /// <summary>
        /// Snaps all live values to the current targets and then refills or clears the rain drops
        /// to match.
        /// </summary>
        internal void SnapToDefault()
        {
            UpdateValuesToTargets(true);
            RainDrop.FillScreenOrClearDrops();
        }

        /// <summary>
        /// Sets lockTargets, which is cleared again at the end of Update. Callers must therefore
        /// lock again every frame, as UpdateSpecialCases and UpdateTargets do. With snap set, the
        /// values jump at once; otherwise they slide toward the locked targets.
        /// </summary>
        internal void LockWeather(float rain, float snow, float wind, float fog, float sun, float cloud, bool snap, bool fillScreen = false)
        {
            lockTargets = true;

            lockedTargetRain = rain;
            lockedTargetSnow = snow;
            lockedTargetWind = wind;
            lockedTargetFog = fog;
            lockedTargetSun = sun;
            lockedTargetOvercast = cloud;
            if (snap)
                UpdateValuesToTargets(true);

            if (fillScreen)
                RainDrop.FillScreenOrClearDrops();

            snappedLastFrame = snap;
        }

        internal void SnapWeatherToTarget() => UpdateValuesToTargets(true);

        /// <summary>
        /// Only an exact match of the current hour with nextHourSchedule triggers a shuffle. When
        /// time was forced forward, targets and values are also snapped so the new weather appears
        /// at once.
        /// </summary>
        internal void TestShuffleWeather(bool timeForcedForward)
        {
            if (GameStatePlayGame.TimeOfDay == nextHourSchedule)
            {
                ShuffleWeather();
                if (timeForcedForward)
                {
                    UpdateTargets();
                    UpdateValuesToTargets(true);
                    RainDrop.FillScreenOrClearDrops();
                }
            }
        }

        internal void EarlyUpdate()
        {
            WaterFlow.EarlyUpdate();
        }

        /// <summary>
        /// True from a LockWeather call until the end of the same Update.
        /// </summary>
        bool lockTargets = false;
        bool snappedLastFrame = false;

        /// <summary>
        /// Order matters. Special cases and UpdateTargets may call LockWeather before
        /// UpdateValuesToTargets reads lockTargets, and lockTargets is cleared last. The mode
        /// switch then updates only the effects that mode draws, and the lock state is recorded for
        /// the next NewMap.
        /// </summary>
        internal void Update()
        {
            bool specialCase = false;
            UpdateSpecialCases(ref specialCase);

            if (!specialCase)
            {
                // Outside special cases, Evergreen maps get their locked wind set to a fifth of
                // the target wind, clamped to ±0.2.
                WeatherModes weatherMode = GameStatePlayGame.currentMap.WeatherMode;
                if (weatherMode == WeatherModes.Evergreen)
                    GameStatePlayGame.currentMap.LockedWind = MathHelper.Clamp(targetWind * 0.2f, -0.2f, 0.2f);
            }

            // Ends the bloom as soon as the in-game hour differs from the one stored by
            // FlowerBloom.
            if (flowerBloomHour != null && flowerBloomHour != GameStatePlayGame.TimeOfDay)
                flowerBloomHour = null;

            UpdateTargets();
            UpdateInteriorVolume();
            UpdateRenderTarget();
            UpdateValuesToTargets(false);

            // TirNaNog silences wind and clears haze. Evergreen runs wind, pollen and moonbeams.
            // Voide only runs meteors. Every other mode runs the full wind, cloud, fog, rain and
            // storm update.
            switch (GameStatePlayGame.currentMap.WeatherMode)
            {
                case WeatherModes.TirNaNog:
                    {
                        UpdateFog();
                        SilenceWind();
                        Bubble.StaticUpdate(this);
                        Renderer.HazeIntensity = 0;
                    }
                    break;
                case WeatherModes.Evergreen:
                    {
                        UpdateWind();
                        Pollen.StaticUpdate(true);
                        MoonBeam.StaticUpdate();
                        Renderer.HazeIntensity = 0;
                    }
                    break;
                case WeatherModes.Voide:
                    {
                        meteors.Update(MeteorValue);
                        break;
                    }
                default:
                    {
                        UpdateWind();
                        UpdateOvercast();
                        UpdateFog();
                        UpdateRain();
                        UpdateStorm();

                        if (FlowerBloomValue > 0)
                            Pollen.StaticUpdate(false);

                        break;
                    }
            }

            foreach (Sunbeam sunbeam in sunbeams)
                sunbeam.Update();

            // Stored for the next NewMap. LockedAndSnapped makes leaving the map snap the weather
            // as well.
            if (GameStatePlayGame.currentMap.LockedWeather)
                lastFrameWeatherType = GameStatePlayGame.currentMap.SnapLockedWeather ? LockedWeatherTypes.LockedAndSnapped : LockedWeatherTypes.Locked;
            else
                lastFrameWeatherType = LockedWeatherTypes.NotLocked;

            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.SpriteAnimWeather, ReportSection.SpriteAnimWaterFlow);
            WaterFlow.Update();
            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.SpriteAnimWeather, ReportSection.ScriptDGames);

            eclipse.Update();
            if (GameStatePlayGame.GetCurrentMapID() == GameStatePlayGame.VOIDEID)
                voideStars.Update();

            lockTargets = false;
        }

        /// <summary>
        /// During the grotto sequence, locks 0.25 snow and 0.5 fog with a snap every frame and
        /// tells Update to skip the Evergreen wind write.
        /// </summary>
        private void UpdateSpecialCases(ref bool specialCase)
        {
            // If it is the grotto sequence, keep the weather the same no matter what.
            if (GameStatePlayGame.GrottoSequenceActive)
            {
                LockWeather(0, 0.25f, 0, 0.5f, 0, 0, true);
                specialCase = true;
            }
        }

        /// <summary>
        /// A locked map first re-locks its fixed targets. The computed targets are still written,
        /// but UpdateValuesToTargets ignores them while locked. Example: windFogScale MinusLight,
        /// wind modifier 0.2, multiplier 0.5 and windDirection -1 give a wind target of clamp(0.4 +
        /// 0.1) × -1 = -0.5, and a fog target of clamp(-0.4 + fog modifier × 0.5, 0, 1).
        /// </summary>
        private void UpdateTargets()
        {
            if (GameStatePlayGame.currentMap?.LockedWeather ?? false)
            {
                var map = GameStatePlayGame.currentMap;
                LockWeather(map.LockedRain, map.LockedSnow, map.LockedWind, map.LockedFog, map.LockedSun, map.LockedOvercast, map.SnapLockedWeather, false);
            }

            WeatherModifiers modifier = CurrentModifier();

            // Each loop uses its scale with opposite signs for its two effects, so a scale of
            // MinusHeavy pushes wind to 0.8 while fog sits at 0 unless a modifier lifts it.
            targetWind = MathHelper.Clamp(-ScaleToTarget(windFogScale) + modifier.WindModifier * ModifierMultiplier, 0, 1f) * windDirection;
            targetFog = MathHelper.Clamp(ScaleToTarget(windFogScale) + modifier.FogModifier * ModifierMultiplier, 0, 1f);
            targetSnow = MathHelper.Clamp(ScaleToTarget(precipitationScale) + modifier.SnowModifier * ModifierMultiplier, 0, 1f);
            targetRain = MathHelper.Clamp(-ScaleToTarget(precipitationScale) + modifier.RainModifier * ModifierMultiplier, 0, 1);
            targetSun = MathHelper.Clamp(-ScaleToTarget(sunCloudScale) + modifier.SunModifier * ModifierMultiplier, 0, 1);
            targetOvercast = MathHelper.Clamp(ScaleToTarget(sunCloudScale) + modifier.OvercastModifier * ModifierMultiplier, 0, 1);

            // Heavy rain or snow removes the sun target outright.
            if (targetRain > 0.5f || targetSnow > 0.5f)
                targetSun = 0;

            // Nearly still, fog-free weather still gets a breeze of 0.1 in the current direction.
            if (targetFog < 0.2f && Math.Abs(targetWind) < 0.1f)
                targetWind = 0.1f * windDirection;
        }

        /// <summary>
        /// Rerolls the three weather scales, the modifier multiplier and the special-mode targets,
        /// then schedules the next shuffle. It also resets the Set* speed and stops ignoring
        /// modifiers, so forced weather ends here.
        /// </summary>
        public void ShuffleWeather(bool evenIfGameBeginning = false)
        {
            setSpeed = SetSpeed.Normal;
            Data.IgnoreModifiers = false;

            // The intro-day check is skipped when evenIfGameBeginning is passed. Otherwise it
            // returns before any random roll and schedules the next shuffle only one hour ahead.
            if (!evenIfGameBeginning && GameStatePlayGame.CURRENT_YEAR == 1 && GameStatePlayGame.CURRENT_SEASON == 2)
            {
                foreach (int day in SunnyIntroDays)
                {
                    if (day == GameStatePlayGame.CURRENT_DAY)
                    {
                        precipitationScale = Scale.Neutral;
                        windFogScale = Scale.Neutral;
                        sunCloudScale = Scale.MinusLight;
                        IncreaseScheduleHour(1);
                        return;
                    }
                }
            }

            Pollen.ShufflePollenColor();

            Random random = BaseGame.randgenerator;

            // Each loop rolls a season-dependent chance. Below 3 the scale steps down, above 7 it
            // steps up, and otherwise it decays one step toward Neutral. For example, in season 2
            // the sun/cloud roll is Next(8), from 0 to 7. It can never exceed 7, so cloud only
            // decays, and a roll of 0 to 2 (3 in 8) pushes toward sun.
            for (int i = 0; i < 3; i++)
            {
                WeatherLoops type = (WeatherLoops)i;
                Scale weather = Scale.Neutral;
                int chance = 5;
                switch (type)
                {
                    case WeatherLoops.SunCloud:
                        {
                            weather = sunCloudScale;
                            switch (GameStatePlayGame.CURRENT_SEASON)
                            {
                                case 1:
                                    chance = 1 + random.Next(8);
                                    break;
                                case 2:
                                    chance = random.Next(8);
                                    break;
                                case 3:
                                    chance = 2 + random.Next(8);
                                    break;
                                case 4:
                                    chance = 2 + random.Next(8);
                                    break;
                            }

                            break;
                        }
                    case WeatherLoops.Precipitation:
                        {
                            weather = precipitationScale;
                            switch (GameStatePlayGame.CURRENT_SEASON)
                            {
                                case 1:
                                    chance = 1 + random.Next(6);
                                    break;
                                case 2:
                                    chance = 2 + random.Next(5);
                                    break;
                                case 3:
                                    chance = random.Next(8);
                                    break;
                                case 4:
                                    chance = 2 + random.Next(8);
                                    break;
                            }

                            break;
                        }
                    case WeatherLoops.WindFog:
                        {
                            weather = windFogScale;
                            switch (GameStatePlayGame.CURRENT_SEASON)
                            {
                                case 1:
                                    chance = 1 + random.Next(8);
                                    break;
                                case 2:
                                    chance = 1 + random.Next(8);
                                    break;
                                case 3:
                                    chance = random.Next(8);
                                    break;
                                case 4:
                                    chance = 2 + random.Next(8);
                                    break;
                            }
                            // Between hours 2 and 6 the wind/fog chance gains 2 to 4, which makes
                            // fog more likely; at other hours it loses 1.
                            if (GameStatePlayGame.TimeOfDay >= 2 && GameStatePlayGame.TimeOfDay < 7)
                                chance += 2 + random.Next(3);

                            else
                                chance -= 1;

                            break;
                        }
                }

                // A step can leave the range; the clamp below pulls it back. For example, from
                // Heavy a chance of 9 gives 3, which is clamped back to Heavy.
                Scale original = weather;
                if (chance < 3)
                    weather--;
                else if (chance > 7)
                    weather++;
                else if (weather > 0)
                    weather--;
                else if (weather < 0)
                    weather++;

                if (original == Scale.Heavy && weather == Scale.Heavy && random.Next(3) > 0)
                    weather = Scale.Light;
                if (original == Scale.MinusHeavy && weather == Scale.MinusHeavy && random.Next(3) > 0)
                    weather = Scale.MinusLight;

                weather = (Scale)MathHelper.Clamp((int)weather, (int)Scale.MinusHeavy, (int)Scale.Heavy);

                switch (type)
                {
                    case WeatherLoops.SunCloud:
                        sunCloudScale = weather;
                        break;
                    case WeatherLoops.Precipitation:
                        {

                            // While a rain ban is running, a rain result is replaced with Neutral.
                            // Snow results are not affected.
                            if (sessionsRainBan > 0 && weather < 0)
                                weather = Scale.Neutral;

                            precipitationScale = weather;
                            break;
                        }
                    case WeatherLoops.WindFog:
                        {
                            // A fog ban likewise replaces any fog result with Neutral.
                            if (sessionsFogBan > 0 && weather > 0)
                                weather = Scale.Neutral;

                            windFogScale = weather;

                            // The fog kind is chosen only when fog starts from none, so thick or
                            // normal fog lasts while FogValue stays above 0.
                            if (FogValue == 0 && windFogScale > 0)
                                fogType = EventWeatherManager.ThickFog.CheckStart() ? FogType.Thick : FogType.Normal;
                            // Wind direction is rerolled only when the wind/fog loop lands on
                            // Neutral, so an ongoing wind keeps its direction.
                            if (windFogScale == Scale.Neutral)
                                windDirection = random.Next(2) == 0 ? -1 : 1;
                            break;
                        }
                }
            }

            // Picks one of three ranges with equal odds, in steps of 0.01 (the value of
            // MeteorChangeSpeed): 0 to 1, 0.3 to 1, or 0.7 to 1. Higher values strengthen region
            // modifiers and storms.
            switch (random.Next(3))
            {
                case 0:
                    ModifierMultiplier = random.Next(101) * MeteorChangeSpeed;
                    break;
                case 1:
                    ModifierMultiplier = 0.3f + random.Next(71) * MeteorChangeSpeed;
                    break;
                case 2:
                    ModifierMultiplier = 0.7f + random.Next(31) * MeteorChangeSpeed;
                    break;
            }

            // Secret TNorC weather
            if (random.Next(10) == 0)
                targetNogBubbles = 0.25f + ModifierMultiplier * 0.75f;

            // TNorC weather
            if (BaseGame.randgenerator.Next(10) == 0)
                targetNogFog = 0.25f + random.Next(75) / 100f;
            else
                targetNogFog = 0;

            // Voide weather
            if (BaseGame.randgenerator.Next(10) == 0)
                targetMeteor = 0.5f + random.Next(50) / 100f;
            else
                targetMeteor = 0;

            // Evergreen weather
            if (random.Next(10) == 0)
                targetPollen = 0.2f + BaseGame.randgenerator.Next(100) * 8 / 10000f;
            else
                targetPollen = 0;

            // Each special-mode target is rolled independently with a 1-in-10 chance. Unlike the
            // others, Nog bubbles is only ever raised here, never reset to 0.
            if (random.Next(10) == 0)
                targetMoonBeam = 1;
            else
                targetMoonBeam = 0;

            // Five or six hours, one less for each loop left at a heavy extreme. With all three
            // heavy, the next shuffle is 2 or 3 hours away.
            int time = 5 + BaseGame.randgenerator.Next(2);
            if (precipitationScale == Scale.Heavy || precipitationScale == Scale.MinusHeavy)
                time--;
            if (windFogScale == Scale.Heavy || windFogScale == Scale.MinusHeavy)
                time--;
            if (sunCloudScale == Scale.Heavy || sunCloudScale == Scale.MinusHeavy)
                time--;
            IncreaseScheduleHour(time);

            // Bans count down once per shuffle. This happens after the loops above have applied
            // them, so a ban of 4 covers the next four shuffles.
            if (sessionsRainBan > 0)
                sessionsRainBan--;
            if (sessionsFogBan > 0)
                sessionsFogBan--;

            // A fourth consecutive shuffle ending in rain sets a 4-shuffle rain ban. The streak
            // counter is not reset, so each further rainy shuffle restarts the ban.
            if (precipitationScale < Scale.Neutral)
                sessionsOfRain++;
            else
                sessionsOfRain = 0;
            if (sessionsOfRain > 3)
                sessionsRainBan = 4;

            // Fog uses the same streak rule as rain: more than three fog shuffles in a row start a
            // 4-shuffle fog ban.
            if (windFogScale > Scale.Neutral)
                sessionsOfFog++;
            else
                sessionsOfFog = 0;
            if (sessionsOfFog > 3)
                sessionsFogBan = 4;
        }

        /// <summary>
        /// Sets the scales directly and holds them until the next shuffle, forHours from now.
        /// Modifiers are ignored until ShuffleWeather clears IgnoreModifiers. Optional special-mode
        /// targets and the multiplier are written only when supplied.
        /// </summary>
        public void ForceWeather(int forHours, Scale rainSnow, Scale sunCloud, Scale windFog, float? tirNaNogFog = null, float? tirNaNogBubbles = null, float? evergreenPollen = null, float? evergreenMoonBeams = null, float? modifier = null)
        {
            IncreaseScheduleHour(forHours);
            Data.IgnoreModifiers = true;
            precipitationScale = rainSnow;
            sunCloudScale = sunCloud;
            windFogScale = windFog;
            if (evergreenPollen != null)
                targetPollen = evergreenPollen.Value;
            if (evergreenMoonBeams != null)
                targetMoonBeam = evergreenMoonBeams.Value;
            if (tirNaNogBubbles != null)
                targetNogBubbles = tirNaNogBubbles.Value;
            if (tirNaNogFog != null)
                targetFog = tirNaNogFog.Value;
            if (modifier != null)
                SetModifier(modifier.Value);
        }

        /// <summary>
        /// Wraps past midnight. For example, hour 22 plus 5 gives 27, then 3.
        /// </summary>
        internal void IncreaseScheduleHour(int hours)
        {
            nextHourSchedule = GameStatePlayGame.TimeOfDay + hours;
            while (nextHourSchedule >= 24)
                nextHourSchedule -= 24;
        }

        /// <summary>
        /// In a mine, the exit multiplier grows as the player nears the closest link that leads
        /// outside, within 1200 pixels. At 900 pixels, (1200 - 900) / 1200 × 1.25 = 0.31; at 600 or
        /// closer it hits the 0.5 cap; with no such link it is 0. Active combat forces 1 in mines
        /// and pulls the lerp fully outside elsewhere.
        /// </summary>
        private void UpdateInteriorVolume()
        {
            if (GameStatePlayGame.IsInMine)
            {
                InteriorExitMultiplier = 0;
                float closest = float.MaxValue;
                float maxDist = 1200;
                foreach (var link in GameStatePlayGame.Overview.MapLookup[GameStatePlayGame.GetCurrentMapID()].LevelLinks)
                {
                    if (!link.LeadsToInterior)
                    {
                        float dist = Vector2.Distance(link.Location.Center.ToVector2(), GameStatePlayGame.player.MovementComp.Location.Center.ToVector2());
                        if (dist < closest && dist < maxDist)
                            closest = dist;
                    }
                }

                InteriorExitMultiplier = MathHelper.Clamp((1200f - closest) / 1200f * 1.25f, 0, 0.5f);
                if (GameStatePlayGame.combat.Active)
                    InteriorExitMultiplier = 1;
                InteriorLerp = Math.Min(1, InteriorLerp + 0.03f);
            }
            else
            {
                InteriorExitMultiplier = 1;

                if (GameStatePlayGame.combat.Active)
                    InteriorLerp = 0;
                else if (GameStatePlayGame.player.InteriorMaskAbove || GameStatePlayGame.player.playerMode == PlayerMode.HidingInObject)
                    InteriorLerp = Math.Min(1, InteriorLerp + 0.03f);
                else
                    InteriorLerp = Math.Max(0, InteriorLerp - 0.03f);
            }
            // The sound system receives the same lerp, so it can muffle audio as the player goes
            // inside.
            SoundManager.SetInteriorLerp(InteriorLerp);
        }

        /// <summary>
        /// Recreates the static shadow target when it is missing or the render size has changed,
        /// disposing the old one first, and hands the new one to the Renderer.
        /// </summary>
        private void UpdateRenderTarget()
        {
            if (shadowTarget == null || shadowTarget.Width != Renderer.RenderSize.X || shadowTarget.Height != Renderer.RenderSize.Y)
            {
                shadowTarget?.Dispose();
                shadowTarget = new RenderTarget2D(Renderer.StaticGraphicsDevice, Renderer.RenderSize.X, Renderer.RenderSize.Y);
                Renderer.SetShadowOverlay(shadowTarget);
            }
        }

        /// <summary>
        /// Moves each live value one step toward its target, or jumps there when snap is set. Rain
        /// and snow, wind and fog, and sun and cloud compete in pairs, so only the stronger side of
        /// each pair is allowed to rise.
        /// </summary>
        private void UpdateValuesToTargets(bool snap)
        {
            float target_rain = lockTargets ? lockedTargetRain : targetRain;
            float target_snow = lockTargets ? lockedTargetSnow : targetSnow;
            float target_wind = lockTargets ? lockedTargetWind : targetWind;
            float target_sun = lockTargets ? lockedTargetSun : targetSun;
            float target_overcast = lockTargets ? lockedTargetOvercast : targetOvercast;
            float target_fog = lockTargets ? lockedTargetFog : targetFog;

            // Fae regions skip thick fog entirely. DrawShadows also passes 0 for the thick-fog
            // lerp there.
            if (!GameStatePlayGame.IsInFaeRegion())
            {
                // Thick Fog lerps up and down to make an interesting change in the weather.
                ThickFogLerp = MathHelper.Clamp(ThickFogLerp + (target_fog > 0 && fogType == FogType.Thick ? MeteorChangeSpeed : -0.01f), 0, 1f);
                // Thick fog adds its lerp on top of the target, so a 0.5 fog target with a full
                // lerp becomes 1.
                target_fog = MathHelper.Clamp(target_fog + ThickFogLerp, 0, 1f);
            }

            // If we're at a storm, make changes.
            stormActive = false;
            // A storm needs no sun left and wind above 0.75. Strong rain or snow is then raised to
            // 1 and the wind to full strength in the current direction.
            if (SunValue <= 0.001f && Math.Abs(target_wind) > 0.75f)
            {
                if (target_rain >= 0.75f)
                {
                    target_rain = 1;
                    target_wind = windDirection;
                    stormActive = true;
                }
                else if (targetSnow >= 0.75f)
                {
                    target_snow = 1;
                    target_wind = windDirection;
                    stormActive = true;
                }
            }

            // Fade out rain and snow, we don't want both simultaneously.
            float variation = (int)Math.Round(ModifierMultiplier * 100) % 2 == 0 ? 0.1f : -0.1f;
            // The variation is +0.1 when round(ModifierMultiplier × 100) is even and -0.1 when
            // odd, which breaks near-ties between the two effects of a pair. With multiplier 0.42
            // (+0.1), rain 0.4 and snow 0.45: 0.5 ≥ 0.45 keeps the rain, and snow 0.45 > 0.5
            // fails, so snow is 0.
            float rain = target_rain + variation >= target_snow ? target_rain : 0;
            float snow = target_snow > target_rain + variation ? target_snow : 0;
            // Rain only rises once snow is out of the target, and snow likewise waits for rain to
            // be dropped, so one has to fall before the other can build.
            RainValue = SlideToTarget(RainValue, snow > 0 ? 0 : rain, RainChangeSpeed, snap);
            // Puddles follow the rain level at a quarter of rain's speed, so they linger after the
            // rain stops.
            PuddleValue = SlideToTarget(PuddleValue, RainValue, RainChangeSpeed * 0.25f, snap);
            if (RainValue > 0)
                HoursSinceRain = 0;

            SnowValue = SlideToTarget(SnowValue, rain > 0 ? 0 : snow, SnowChangeSpeed, snap);
            // Snow cover rises at 0.25 of the snow speed and melts at 0.1 of it, so it stays well
            // after snowfall ends.
            SnowFadeValue = SlideToTarget(SnowFadeValue, SnowValue, SnowChangeSpeed * (SnowFadeValue < snow ? 0.25f : 0.1f), snap);

            // The wind survives only if its strength reaches the fog target plus the variation;
            // otherwise it slides to 0.
            float wind = Math.Abs(target_wind) >= target_fog + variation ? target_wind : 0;
            WindValue = SlideToTarget(WindValue, wind, WindChangeSpeed, snap);

            OvercastValue = SlideToTarget(OvercastValue, target_overcast, OvercastChangeSpeed, snap);
            // Sun must beat the cloud target, and is also capped at 1 - 2 × rain. A rain level of
            // 0.5 or more therefore removes the sun.
            float sun = target_sun + variation > target_overcast ? target_sun : 0;
            sun = Math.Max(0, Math.Min(sun, 1 - RainValue * 2));
            SunValue = SlideToTarget(SunValue, sun, SunChangeSpeed, snap);

            // Wind above 0.3 clears the fog regardless of targets.
            float fog = target_fog + variation > Math.Abs(targetWind) ? target_fog : 0;
            if (WindSpeed > 0.3f)
                fog = 0;
            FogValue = SlideToTarget(FogValue, fog, FogChangeSpeed, snap);
            // Nog changes are not considered modifiers.
            NogFogValue = SlideToTarget(NogFogValue, targetNogFog, FogChangeSpeed, snap);
            // Special-mode values slide on every frame in every mode, so they are already at the
            // right level when a map of that mode is entered.
            NogBubblesValue = SlideToTarget(NogBubblesValue, targetNogBubbles, NogBubblesFogChangeSpeed, snap);
            MeteorValue = SlideToTarget(MeteorValue, targetMeteor, MeteorChangeSpeed, snap);
            // Pollen is present only from hour 7 to hour 17; outside those hours it fades to 0.
            if (GameStatePlayGame.TimeOfDay > 6 && GameStatePlayGame.TimeOfDay < 18)
                PollenValue = SlideToTarget(PollenValue, targetPollen, PollenChangeSpeed, snap);
            else
                PollenValue = SlideToTarget(PollenValue, 0, PollenChangeSpeed, snap);
            // A 1/800 step means a bloom takes 800 frames to reach full strength and 800 to fade.
            FlowerBloomValue = SlideToTarget(FlowerBloomValue, flowerBloomHour != null ? 1 : 0, 1f / 800, snap);
            // Moonbeams appear only before hour 6.
            if (GameStatePlayGame.TimeOfDay < 6)
                MoonBeamValue = SlideToTarget(MoonBeamValue, targetMoonBeam, MoonBeamChangeSpeed, snap);
            else
                MoonBeamValue = SlideToTarget(MoonBeamValue, 0, MoonBeamChangeSpeed, snap);

            // Brighten the screen and flash for storms.
            if (stormActive)
            {
                // Intensity builds toward twice the multiplier, capped at 1, at 0.0001 per frame,
                // and falls at 0.0005 per frame once the storm ends. Building to full strength
                // takes 10000 frames; dying out takes 2000.
                float target = Math.Min(1, ModifierMultiplier * 2);
                StormIntensity = snap ? target : Math.Min(target, StormIntensity + 0.0001f);
            }
            else
                StormIntensity = snap ? 0 : Math.Max(0, StormIntensity - 0.0005f);

            // The eclipse value tracks whether the scripted eclipse event is running.
            EclipseValue = SlideToTarget(EclipseValue, ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.Eclipse) ? 1 : 0, EclipseSpeed, snap);
        }

        /// <summary>
        /// Runs only in the default weather mode. It fades the lightning flash, passes storm state
        /// to the Renderer, rolls new strikes, keeps the blizzard loop alive and plays thunder
        /// whose countdown has run out.
        /// </summary>
        private void UpdateStorm()
        {
            lightning = Math.Max(0, lightning - 0.1f);
            if (stormActive)
                Renderer.Brightness = lightning * 2;

            Renderer.LightningFlash = lightning;
            Renderer.BlizzardIntensity = Blizzard ? StormIntensity : 0;
            Renderer.WindDirection = windDirection;

            // Each frame, a lightning storm more than 60 frames past its last strike has a 1 in
            // 200 + 1800 × (1 - intensity) chance of a new strike. At intensity 1 that is 1 in
            // 200; at 0.5 it is 1 in 1100.
            framesSinceLightning++;

            // Chance for lightning every frame depending on the storm intensity.
            if (LightningStorm && framesSinceLightning > 60 && BaseGame.randgenerator.Next(200 + (int)(1800 * (1 - StormIntensity))) == 0)
            {
                // Stronger storms flash brighter and thunder sooner. At intensity 1 the delay is 0
                // to 99 frames; at 0 it is 30 to 129 frames.
                Lightning(0.5f + StormIntensity * 0.5f, (int)((1 - StormIntensity) * 30 + BaseGame.randgenerator.Next(100)));
            }

            if (Blizzard)
            {
                // The blizzard loop is restarted whenever its instance is missing, disposed or not
                // playing.
                if (sound_blizzard == null || sound_blizzard.Instance == null || sound_blizzard.Instance.IsDisposed || sound_blizzard.Instance.State != SoundState.Playing)
                    sound_blizzard = SoundManager.PlayTracked("Blizzard", null, 0, 0, true, type: SoundManager.Types.Gameplay);
                sound_blizzard.Volume = MathHelper.Clamp(StormIntensity * 1.5f, 0, 1);
                // Pitch drops toward -1 as the player goes inside.
                sound_blizzard.Instance.Pitch = -InteriorLerp;
            }
            else if (sound_blizzard != null)
                sound_blizzard.Instance.Stop();

            // Despite its name, this flag is set when any thunder played this frame, so the
            // finished entries are removed.
            bool noThunder = false;
            for (int i = 0; i < framesTillThunder.Count; i++)
            {
                framesTillThunder[i]--;
                if (framesTillThunder[i] <= 0)
                {
                    // Thunder volume follows storm strength and InteriorExitMultiplier, so it is
                    // silent deep in a mine. Pitch is random between -1 and -0.01.
                    SoundManager.Play("Thunder", (0.5f + StormIntensity * 0.5f) * InteriorExitMultiplier, -1 + BaseGame.randgenerator.Next(100) / 100f, type: SoundManager.Types.Gameplay);
                    noThunder = true;
                }
            }

            if (noThunder)
                framesTillThunder.RemoveAll(f => f <= 0);
        }

        /// <summary>
        /// Queues a thunder sound after the given number of frames and resets the strike counter.
        /// The flash itself is skipped in mines and set to 0 when the reduced-flashing
        /// accessibility option is on.
        /// </summary>
        internal void Lightning(float flashStrength, int framesTillThunder)
        {
            this.framesTillThunder.Add(framesTillThunder);
            if (!GameStatePlayGame.IsInMine)
                lightning = ConfigSetup.Accessibility_ReduceFlashing ? 0 : flashStrength;
            framesSinceLightning = 0;
        }

        /// <summary>
        /// Mutes, but does not stop, the wind loops. TirNaNog calls it each frame instead of
        /// UpdateWind.
        /// </summary>
        private void SilenceWind()
        {
            if (sound_lightWind != null)
            {
                sound_lightWind.Volume = 0;
                sound_heavyWind.Volume = 0;
                sound_townWind.Volume = 0;
                sound_windInterior.Volume = 0;
            }
            if (sound_treeWind != null)
                sound_treeWind.Volume = 0;
        }

        /// <summary>
        /// Updates streaks, debris and gusts, then mixes the wind loops from wind speed and
        /// interior state.
        /// </summary>
        private void UpdateWind()
        {
            WindStreak.StaticUpdate(this);
            WindDebris.StaticUpdate(this);
            // Read before Gust.StaticUpdate, so the tree volume follows the previous frame's count
            // of gusted objects.
            float treeAdd = Gust.ObjectsBeingGusted / 50f;

            Gust.StaticUpdate(this);

            // Wind sounds.
            if (WindSpeed > 0.25f)
            {
                // Maps wind speeds from 0.25 to 1 onto 0 to 1. For example, 0.625 gives 0.5.
                float windSpeedPercent = (WindSpeed - 0.25f) * (1 / 0.75f);
                // All four loops start together the first time, or again once the light loop has
                // stopped.
                if (sound_lightWind == null || sound_lightWind.Instance.State != SoundState.Playing)
                {
                    sound_lightWind = SoundManager.PlayTracked("Wind-Light", null, 0, 0, true, type: SoundManager.Types.Gameplay);
                    sound_heavyWind = SoundManager.PlayTracked("Wind-Heavy", null, 0, 0, true, type: SoundManager.Types.Gameplay);
                    sound_townWind = SoundManager.PlayTracked("Wind-Town", null, 0, 0, true, type: SoundManager.Types.Gameplay);
                    sound_windInterior = SoundManager.PlayTracked("Wind-Interior", null, 0, 0, true, type: SoundManager.Types.Gameplay);
                }
                // The light wind peaks at half strength and then fades. At 0.5 it is at full
                // volume and at 1 it is at 0.5, while the heavy loop starts at 0.4. Both fall
                // silent inside.
                sound_lightWind.Volume = MathHelper.Clamp((windSpeedPercent < 0.5f ? windSpeedPercent * 2 : 1 - (windSpeedPercent - 0.5f)) * InverseInteriorLerp, 0, 1);
                sound_heavyWind.Volume = MathHelper.Clamp((windSpeedPercent - 0.4f) * InverseInteriorLerp, 0, 1);
                // Town wind depends on how many interior and glass masks are on screen, a third of
                // the volume per mask. It keeps at least half strength even inside.
                float targetVolume = (GameStatePlayGame.HowManyMasksOnScreen(Editor_InteriorMasks.MaskTypes.Interior) + GameStatePlayGame.HowManyMasksOnScreen(Editor_InteriorMasks.MaskTypes.Glass)) / 3f;
                targetVolume *= windSpeedPercent * Math.Max(0.5f, InverseInteriorLerp);
                // Moves 0.01 per frame toward its target instead of jumping.
                if (sound_townWind.Volume < targetVolume)
                    sound_townWind.Volume = Math.Min(1, sound_townWind.Volume + 0.01f);
                else
                    sound_townWind.Volume = Math.Max(0, sound_townWind.Volume - 0.01f);
                // The interior wind loop rises as the player goes in, at half the wind percentage.
                sound_windInterior.Volume = MathHelper.Clamp(InteriorLerp * windSpeedPercent * 0.5f, 0, 1);
                // Indoors in strong wind there is a 1 in 3 chance of a one-off gust every 30
                // frames.
                if (WindValue > 0.5f && InteriorLerp > 0.75f && Renderer.Frames % 30 == 0 && BaseGame.randgenerator.Next(3) == 0)
                    SoundManager.PlayTracked("Wind-Interior-Gust", null, windSpeedPercent * 0.25f, 0, false, type: SoundManager.Types.Gameplay);
            }
            else if (sound_lightWind != null)
            {
                sound_lightWind.Instance.Stop();
                sound_heavyWind.Instance.Stop();
                sound_townWind.Instance.Stop();
                sound_windInterior.Instance.Stop();
            }

            // Unlike the other loops, the tree loop is started once and kept; only its volume
            // changes.
            if (sound_treeWind == null)
                sound_treeWind = SoundManager.PlayTracked("Wind-Trees", null, 0, 0, true, type: SoundManager.Types.Gameplay);

            // Rises by 0.005 per frame toward the gust-driven level and decays by 0.0002, so
            // rustling lingers after a gust.
            if (treeVolume < treeAdd * (0.5f + WindSpeed))
                treeVolume = Math.Min(1, treeVolume + 0.005f);
            else
                treeVolume = Math.Max(0, treeVolume - 0.0002f);

            sound_treeWind.Volume = treeVolume * InverseInteriorLerp;
        }

        /// <summary>
        /// Forced weather uses the blank modifier. The map whose ID equals 19 uses the Rivermoor
        /// hub modifier; every other map uses its region's modifier.
        /// </summary>
        private WeatherModifiers CurrentModifier()
        {
            if (Data.IgnoreModifiers)
                return BlankModifier;

            if (GameStatePlayGame.GetCurrentMapID() == 19)
                return HubModifier(WeatherModifiers.Hubs.Rivermoor);
            else
                return RegionModifier(GameStatePlayGame.GetCurrentRegionEnum());
        }

        /// <summary>
        /// Linear search of the static list. It returns null when no entry matches.
        /// </summary>
        private WeatherModifiers RegionModifier(RegionRep region)
        {
            foreach (var mod in Modifiers)
                if (mod.Type == WeatherModifiers.ModifierTypes.Region && mod.Region == region)
                    return mod;

            return null;
        }

        private WeatherModifiers HubModifier(WeatherModifiers.Hubs hub)
        {
            foreach (var mod in Modifiers)
                if (mod.Type == WeatherModifiers.ModifierTypes.Hub && mod.Hub == hub)
                    return mod;

            return null;
        }

        private void UpdateRain()
        {
            RainDrop.StaticUpdate();
        }

        private void UpdateOvercast()
        {
            // Update clouds.
            if (OvercastValue > 0)
                foreach (Cloud c in CloudShadows)
                    c.Update();

            // Haze builds only in season 2, in full daylight with sun of 0.5 or more, rising 0.001
            // per frame up to (sun - 0.5) × 2. Otherwise it fades at the same rate.
            if (GameStatePlayGame.CURRENT_SEASON == 2 && GameStatePlayGame.IsFullDaylight() && SunValue >= 0.5f)
                Renderer.HazeIntensity = MathHelper.Min((SunValue - 0.5f) * 2, Renderer.HazeIntensity + 0.001f);
            else
                Renderer.HazeIntensity = MathHelper.Max(0, Renderer.HazeIntensity - 0.001f);

            // Brightness follows the sun in full daylight and fades outside it at 0.0003 per
            // frame.
            if (GameStatePlayGame.IsFullDaylight())
                sunBrightness = MathHelper.Min(SunValue, sunBrightness + 0.0003f);
            else
                sunBrightness = MathHelper.Max(0f, sunBrightness - 0.0003f);
            SetSunBrightnessInRenderer();
        }

        /// <summary>
        /// Skipped in mines. UpdateStorm also writes Renderer.Brightness during storms.
        /// </summary>
        public void SetSunBrightnessInRenderer()
        {
            if (!GameStatePlayGame.IsInMine)
                Renderer.Brightness = MathHelper.Clamp(sunBrightness / 1.5f, 0, 1);
        }

        /// <summary>
        /// Fog clouds move only while their mode's fog value is above 0. Ground fogs move only
        /// outside TirNaNog.
        /// </summary>
        private void UpdateFog()
        {
            Cloud.StaticUpdate();

            WeatherModes weatherMode = GameStatePlayGame.currentMap.WeatherMode;
            if (weatherMode == WeatherModes.TirNaNog)
            {
                // Update fogs.
                if (NogFogValue > 0)
                    foreach (Cloud f in Fogs)
                        f.Update();
            }
            else
            {
                // Update fogs.
                if (FogValue > 0)
                {
                    foreach (Cloud f in Fogs)
                        f.Update();
                    foreach (Cloud f in GroundFogs)
                        f.Update();
                }
            }
        }

        /// <summary>
        /// Moves value by speed toward target without overshooting. For example, 0.9 toward 1 with
        /// speed 0.2 gives 1, not 1.1. With snap set, the target is returned at once and the speed
        /// is ignored.
        /// </summary>
        private float SlideToTarget(float value, float target, float speed, bool snap)
        {
            if (snap) // Instantly snap to the target.
                return target;

            speed *= (setSpeed == SetSpeed.Fast) ? FAST_MULTIPLIER : 1;

            if (value < target)
                return Math.Min(value + speed, target);
            if (value > target)
                return Math.Max(value - speed, target);

            return value;
        }

        public Vector2 WindPower(Vector2 atPosition) => Gust.WindPower(atPosition, false);

        StringBuilder debugStringBuilder;

        /// <summary>
        /// Renders the cloud-shadow overlay in Normal mode and then the fog layer in any mode
        /// except mines.
        /// </summary>
        internal void DrawShadows()
        {
            if (Renderer.Instance.RenderingEntireMap)
                return;

            // With no cloud, fog, rain or snow, the shadow target is simply cleared to black.
            if (GameStatePlayGame.currentMap.WeatherMode == WeatherModes.Normal)
            {
                // Draw shadows.
                if (OvercastValue == 0 && FogValue == 0 && RainValue == 0 && SnowFadeValue == 0)
                {
                    Renderer.StaticGraphicsDevice.SetRenderTarget(shadowTarget);
                    Renderer.StaticGraphicsDevice.Clear(Color.Black);
                }
                else
                {
                    Renderer.StaticGraphicsDevice.SetRenderTarget(Renderer.tempRenderTarget);
                    // The tint grows with the weather. For example, overcast 0.8 alone gives red
                    // (0.8 - 0.4) × 100 = 40, green 0.4 × 0.4 × 255 = 40 and blue 0, because rain
                    // is not below snow. Blue switches to 128 plus up to 50 once snow cover
                    // exceeds rain.
                    Color color = new Color((int)(Math.Max(0, OvercastValue - 0.4f) * 100), (int)(Math.Min(160, Math.Max(Math.Max(RainValue / 2f, Math.Min(1, SnowFadeValue * 2)), Math.Max(OvercastValue / 2f, FogValue)) * 0.4f * 255)), RainValue >= SnowFadeValue ? (int)(RainValue * 100) : 128 + (int)(Math.Min(1, SnowFadeValue * 2) * 50), 255);
                    Renderer.StaticGraphicsDevice.Clear(color);

                    if (OvercastValue > 0)
                    {
                        // All lower cloud parts are drawn before any upper part, in one batch, so
                        // upper layers overlap every lower one.
                        Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);
                        foreach (Cloud c in CloudShadows)
                            c.DrawLower(color);
                        foreach (Cloud c in CloudShadows)
                            c.DrawUpper(color);
                        Renderer.StaticSpriteBatch.End();
                    }

                    // The tinted result is masked against the lights mask into the shadow target
                    // that the Renderer uses as its overlay.
                    Renderer.MaskTextureAgainstLightsMask(Renderer.tempRenderTarget, shadowTarget, BlendState.AlphaBlend, true, Renderer.MaskAgainst.Everything, true, true);
                }
            }
            // Matches UpdateValuesToTargets, which does not apply thick fog in Fae regions.
            float computedThickFogLerp = GameStatePlayGame.IsInFaeRegion() ? 0f : ThickFogLerp;
            if (GameStatePlayGame.currentMap.WeatherMode == WeatherModes.TirNaNog)
            {
                if (NogFogValue > 0 && !GameStatePlayGame.IsInMine)
                {
                    //Draw fogs.
                    Renderer.StaticGraphicsDevice.SetRenderTarget(Renderer.tempRenderTarget);
                    Renderer.StaticGraphicsDevice.Clear(Color.Transparent);

                    // The rainbow effect scrolls with the camera. The offset is the camera
                    // position modulo the render size, divided by that size, with Y negated.
                    Renderer.EffectRainbow.Parameters["RainbowTexture"].SetValue(SpriteSheets.GetSpriteFrame("FullScreens", "Rainbow", false).Texture);
                    Renderer.EffectRainbow.Parameters["Resolution"].SetValue(Renderer.RenderSize.ToVector2());
                    Renderer.EffectRainbow.Parameters["Time"].SetValue(Renderer.Frames * 0.001f);
                    Renderer.EffectRainbow.Parameters["ScrollOffset"].SetValue(new Vector2((float)(BaseGame.CameraWindowRect.X % Renderer.RenderSize.X) / Renderer.RenderSize.X, (float)(BaseGame.CameraWindowRect.Y % Renderer.RenderSize.Y) / -Renderer.RenderSize.Y));
                    Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, Renderer.EffectRainbow);

                    foreach (Cloud c in Fogs)
                        c.DrawFog(computedThickFogLerp);
                    Renderer.StaticSpriteBatch.End();

                    // Fog is composited onto the main target masked by outside lights, so lit
                    // areas cut through it.
                    Renderer.MaskTextureAgainstLightsMask(Renderer.tempRenderTarget, Renderer.Instance.mainTarget, BlendState.AlphaBlend, false, Renderer.MaskAgainst.OutsideLights, true, false);
                }
            }
            else if (FogValue > 0 && !GameStatePlayGame.IsInMine)
            {
                //Draw fogs.
                Renderer.StaticGraphicsDevice.SetRenderTarget(Renderer.tempRenderTarget);
                Renderer.StaticGraphicsDevice.Clear(Color.Transparent);
                Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);
                foreach (Cloud c in Fogs)
                    c.DrawFog(computedThickFogLerp);
                Renderer.StaticSpriteBatch.End();
                Renderer.MaskTextureAgainstLightsMask(Renderer.tempRenderTarget, Renderer.Instance.mainTarget, BlendState.AlphaBlend, false, Renderer.MaskAgainst.OutsideLights, true, false);
            }
        }

        /// <summary>
        /// The Set* methods take 0 to 2 and map it to a Scale sign. Rain, wind and sun use negative
        /// scales; snow, fog and overcast use positive ones. Example: SetRain(2) gives MinusHeavy
        /// and a rain target of 0.8. Except for Instant, they only change the scale, and the next
        /// UpdateTargets recomputes the target from it plus the modifier.
        /// </summary>
        internal void SetModifier(float value) => ModifierMultiplier = value;
        internal void SetRain(int value, SetSpeed speed = SetSpeed.Normal)
        {
            value = MathHelper.Clamp(value, 0, 2);
            precipitationScale = (Scale)(-value);
            setSpeed = speed;
            if (speed == SetSpeed.Instant)
            {
                targetRain = -ScaleToTarget(precipitationScale);
                RainValue = targetRain;
                // An instant rain change starts with dry ground; puddles then build up from 0.
                PuddleValue = 0f;
            }
        }
        internal void SetSnow(int value, SetSpeed speed = SetSpeed.Normal)
        {
            value = MathHelper.Clamp(value, 0, 2);
            precipitationScale = (Scale)value;
            setSpeed = speed;
            if (speed == SetSpeed.Instant)
            {
                targetSnow = ScaleToTarget(precipitationScale);
                SnowValue = targetSnow;
                SnowFadeValue = targetSnow;
            }
        }
        internal void SetFog(int value, SetSpeed speed = SetSpeed.Normal, bool thick = false)
        {
            value = MathHelper.Clamp(value, 0, 2);
            windFogScale = (Scale)value;
            setSpeed = speed;
            if (speed == SetSpeed.Instant)
            {
                targetFog = ScaleToTarget(windFogScale);
                FogValue = targetFog;
            }
            // The fog kind is set on every call, even when the scale is unchanged.
            fogType = thick ? FogType.Thick : FogType.Normal;
        }
        /// <summary>
        /// Percent values map directly to targets, so 50 gives 0.5. With instant set, the live
        /// value is written too.
        /// </summary>
        internal void SetMeteors(int percent, bool instant = false)
        {
            targetMeteor = percent / 100f;
            if (instant)
                MeteorValue = targetMeteor;
        }
        internal void SetNogFog(int percent, bool instant = false)
        {
            targetNogFog = percent / 100f;
            if (instant)
                NogFogValue = targetNogFog;
        }
        internal void SetNogBubbles(int percent, bool instant = false)
        {
            targetNogBubbles = percent / 100f;
            if (instant)
                NogBubblesValue = targetNogBubbles;
        }
        internal void SetPollen(int percent, bool instant = false)
        {
            targetPollen = percent / 100f;
            if (instant)
                PollenValue = targetPollen;
        }
        internal void SetMoonBeams(bool on, bool instant = false)
        {
            targetMoonBeam = on ? 1 : 0;
            if (instant)
                MoonBeamValue = targetMoonBeam;
        }
        internal void SetWind(int value, SetSpeed speed = SetSpeed.Normal)
        {
            value = MathHelper.Clamp(value, 0, 2);
            windFogScale = (Scale)(-value);
            setSpeed = speed;

            if (speed == SetSpeed.Instant)
            {
                // The wind target is signed by the current direction. For example, SetWind(1)
                // gives 0.4 × windDirection.
                targetWind = -ScaleToTarget(windFogScale) * windDirection;
                WindValue = targetWind;
            }
        }
        internal void SetOvercast(int value, SetSpeed speed = SetSpeed.Normal)
        {
            value = MathHelper.Clamp(value, 0, 2);
            sunCloudScale = (Scale)value;
            setSpeed = speed;

            if (speed == SetSpeed.Instant)
            {
                targetOvercast = ScaleToTarget(sunCloudScale);
                OvercastValue = targetOvercast;
            }
        }
        internal void SetSun(int value, SetSpeed speed = SetSpeed.Normal)
        {
            value = MathHelper.Clamp(value, 0, 2);
            sunCloudScale = (Scale)(-value);
            setSpeed = speed;

            if (speed == SetSpeed.Instant)
            {
                targetSun = -ScaleToTarget(sunCloudScale);
                SunValue = targetSun;
            }
        }

        /// <summary>
        /// Sets all three scales to Neutral. Without instantly, values slide away over the
        /// following frames; with it, every value and target is zeroed, the thick-fog lerp and haze
        /// are reset and rain drops are cleared.
        /// </summary>
        internal void ClearWeather(bool instantly)
        {
            precipitationScale = Scale.Neutral;
            windFogScale = Scale.Neutral;
            sunCloudScale = Scale.Neutral;

            if (instantly)
            {
                targetFog = 0;
                ThickFogLerp = 0;
                fogType = FogType.Normal;
                FogValue = 0;

                targetSnow = 0;
                SnowValue = 0;
                SnowFadeValue = 0;

                targetSun = 0;
                SunValue = 0;
                Renderer.HazeIntensity = 0;

                targetOvercast = 0;
                OvercastValue = 0;

                targetWind = 0;
                WindValue = 0;

                targetRain = 0;
                RainValue = 0;
                PuddleValue = 0;
                RainDrop.ClearDrops();
            }
        }

        /// <summary>
        /// Builds a text panel of live values and targets, the active modifier with its scaled
        /// contributions, and the hours until the next shuffle. It is drawn twice offset as a
        /// shadow and once as text.
        /// </summary>
        internal void DrawDebug(BaseGame game)
        {
            if (debugStringBuilder == null)
                debugStringBuilder = new StringBuilder();
            debugStringBuilder.Clear();

            debugStringBuilder.AppendLine(lockTargets ? "Locked weather" : "Standard weather");
            debugStringBuilder.AppendLine();

            debugStringBuilder.AppendLine($"Sun: {Math.Round(SunValue, 1)} (T {targetSun})");
            debugStringBuilder.AppendLine($"Cloud: {Math.Round(OvercastValue, 1)} (T {targetOvercast})");
            debugStringBuilder.AppendLine($"Rain: {Math.Round(RainValue, 1)} (T {targetRain})");
            debugStringBuilder.AppendLine($"Snow: {Math.Round(SnowValue, 1)} (T {targetSnow})");
            debugStringBuilder.AppendLine($"Wind: {Math.Round(WindValue, 1)} (T {targetWind})");
            debugStringBuilder.AppendLine($"Fog: {Math.Round(FogValue, 1)} (T {targetFog})");

            debugStringBuilder.AppendLine();

            debugStringBuilder.AppendLine($"Nog Fog: {NogFogValue} (T{targetNogFog})");
            debugStringBuilder.AppendLine($"Nog Bubbles: {NogBubblesValue} (T{targetNogBubbles})");
            debugStringBuilder.AppendLine($"Evergreen Pollen: {PollenValue} (T{targetPollen})");
            debugStringBuilder.AppendLine($"Evergreen Moonbeams: {MoonBeamValue} (T{targetMoonBeam})");
            debugStringBuilder.AppendLine($"Flower Bloom: {FlowerBloomValue})");
            debugStringBuilder.AppendLine($"Voide Meteors: {MeteorValue})");

            debugStringBuilder.AppendLine();

            WeatherModifiers current = CurrentModifier();
            if (current == null)
                debugStringBuilder.AppendLine("No modifier");
            else
            {
                if (current.Type == WeatherModifiers.ModifierTypes.Hub)
                    debugStringBuilder.AppendLine("Modifier: " + current.Hub);
                else
                    debugStringBuilder.AppendLine("Modifier: " + current.Region);

                debugStringBuilder.AppendLine($"Modifier multiplier: {Math.Round(ModifierMultiplier, 2)}");
                if (current.SunModifier != 0)
                    debugStringBuilder.AppendLine($"Sun: {(current.SunModifier > 0 ? "+" : "")}{current.SunModifier * ModifierMultiplier}, ({current.SunModifier})");
                if (current.OvercastModifier != 0)
                    debugStringBuilder.AppendLine($"Cloud: {(current.OvercastModifier > 0 ? "+" : "")}{current.OvercastModifier * ModifierMultiplier}, ({current.OvercastModifier})");
                if (current.RainModifier != 0)
                    debugStringBuilder.AppendLine($"Rain: {(current.RainModifier > 0 ? "+" : "")}{current.RainModifier * ModifierMultiplier}, ({current.RainModifier})");
                if (current.SnowModifier != 0)
                    debugStringBuilder.AppendLine($"Snow: {(current.SnowModifier > 0 ? "+" : "")}{current.SnowModifier * ModifierMultiplier}, ({current.SnowModifier})");
                if (current.WindModifier != 0)
                    debugStringBuilder.AppendLine($"Wind: {(current.WindModifier > 0 ? "+" : "")}{current.WindModifier * ModifierMultiplier}, ({current.WindModifier})");
                if (current.FogModifier != 0)
                    debugStringBuilder.AppendLine($"Fog: {(current.FogModifier > 0 ? "+" : "")}{current.FogModifier * ModifierMultiplier}, ({current.FogModifier})");
            }

            debugStringBuilder.AppendLine();

            // Wraps across midnight. A shuffle scheduled for hour 2 at hour 22 shows 4 hours.
            int hoursRemaining = nextHourSchedule - GameStatePlayGame.TimeOfDay;
            if (hoursRemaining < 0)
                hoursRemaining += 24;
            debugStringBuilder.AppendLine($"Next shuffle in {hoursRemaining}hr");

            TextStyleEnum type = TextStyleEnum.Shadow;
            game.DrawStyledString(debugStringBuilder.ToString(), new Vector2(11, 11), type, TextAlignment.TopLeft);
            game.DrawStyledString(debugStringBuilder.ToString(), new Vector2(12, 12), type, TextAlignment.TopLeft);

            type = TextStyleEnum.Text;
            game.DrawStyledString(debugStringBuilder.ToString(), new Vector2(10, 10), type, TextAlignment.TopLeft);
        }

        /// <summary>
        /// Reports None while there is no fog, even if a kind was stored.
        /// </summary>
        public FogType CurrentFogType => FogValue <= 0 ? FogType.None : fogType;

        public void ChangeFogType(FogType type) => fogType = type;
    }
}
