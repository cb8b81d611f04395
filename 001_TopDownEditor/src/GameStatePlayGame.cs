/*
 * Runs the play mode of a top-down farming game as one partial state class, and most of its state
 * is static so any code holding the class name can read or change it. Update drives a fixed
 * per-frame pipeline: shared state, banners, scripts and sound run first, then a restart, the
 * time-of-day slider and the demo intro can each end the frame early, the demo end screen can
 * replace play, and otherwise normal play advances the clock, the forced sleep, objects, sims,
 * weather, tile animation and the draw list in that order. A level change spans several frames:
 * PrepareToLoadMap records the destination and LoadMapUpdate swaps the map halfway through a timed
 * wipe. Drawing is split into a scene pass that also collects light sources, a lighting pass that
 * tints by hour and stamps those lights, and an overlay pass for fades, UI and debug text. Setup
 * has to run before Update or any draw, because nearly every path reads currentMap, player and
 * Overview without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using MonoProtoFramework;
using MonoProtoFramework.Debug;

namespace TopDownEditor
{
    public partial class GameStatePlayGame : GameStateBase
    {
        /// <summary>
        /// Number of days the demo lasts; Update switches to the end screen once CURRENT_DAY is
        /// greater than this, so with 7 the end comes as the counter reaches day 8.
        /// </summary>
        private int DaysInDemo = 7;
        /// <summary>
        /// Rebuilt every frame by SortDrawnObjects and drawn in list order by
        /// DrawGameObjectsRelative, so the sort order here is the draw order of the scene.
        /// </summary>
        public List<IDraw> DrawObjects = new List<IDraw>();
        /// <summary>
        /// Objects and sims on layer 3, also rebuilt each frame; DrawGameObjectsLast draws them
        /// after tiles, sorted objects, interiors and before projectiles, so they appear above
        /// everything else in the scene.
        /// </summary>
        public List<IDraw> FlyingDrawObjects = new List<IDraw>();

        /// <summary>
        /// The level overview; PrepareToLoadMap looks destination maps up in it, UpdateGameObjects
        /// reads its level links, and GetCurrentMapID turns the map name into an index through it.
        /// </summary>
        public static OverviewMapSelector Overview;

        /// <summary>
        /// Game-time second at which the current level wipe began; LoadMapUpdate measures both wipe
        /// phases from it.
        /// </summary>
        private static double transitionStart = -1;
        /// <summary>
        /// Four black rectangles of the level wipe in screen pixels; PrepareToLoadMap resets them
        /// to zero size at the player, and LoadMapUpdate first grows them and then slides them off
        /// the screen.
        /// </summary>
        private static List<Rectangle> levelTransitionRects = new List<Rectangle>();
        /// <summary>
        /// True from PrepareToLoadMap until LoadMapUpdate finishes; while set, Update runs only the
        /// wipe and DrawOverlay draws the wipe rectangles over the play UI.
        /// </summary>
        internal static bool levelTransitioning;

        /// <summary>
        /// The map being played. Almost every static helper below reads it without a null check, so
        /// it has to be set by Setup before they run, and LoadMapUpdate replaces it on a level
        /// change.
        /// </summary>
        public static TopDownMap currentMap;

        /// <summary>
        /// The single player, created anew by each Setup call; the debug cheats and most helpers
        /// dereference it directly.
        /// </summary>
        public static PlayerEntity player;
        /// <summary>
        /// Reset to null at the start of each normal-play Update; while it is non-null,
        /// DrawSceneToLight skips its depth-split map draw.
        /// </summary>
        public static ScriptObject_Interior CurrentInterior;
        internal static OptionsScreen optionsScreen = new OptionsScreen();

        /// <summary>
        /// Debug and mode switches read across the update and draw passes; most are flipped by the
        /// debug menu entries built in SetupDebugMenuItems.
        /// </summary>
        public static bool DisableAI = false;
        public static bool DrawCollision = false;
        public static bool DrawDebug = false;
        public static bool DrawFishDebug = false;
        public static bool PlayerDebug = false;
        public static bool DrawAIOverview = false;
        public static bool DrawEventOverview = false;
        public static bool TimeOfDaySlider = false;
        public static bool DisplaySummaryInfo = false;
        public static bool DemoMode = false;
        public static bool NPCSoundsEnabled = false;
        public static bool DrawUI = true;
        public static bool DrawGameObjects = true;
        public static bool MouseOverride = false;
        public static bool DemoEndScreen = false;

        /// <summary>
        /// Keyed by level index from GetCurrentMapID: the saveable objects recorded on the first
        /// visit to each level. Levels other than the current one still receive hour and day
        /// changes through these lists.
        /// </summary>
        public static Dictionary<int, List<ScriptableGameObject>> RememberedGameObjectsPerLevel = new Dictionary<int, List<ScriptableGameObject>>();

        /// <summary>
        /// Set while the demo keeps the player inside the house at the start; ToggleBlockage(false)
        /// clears it.
        /// </summary>
        public static bool HousePreventionActive = false;
        /// <summary>
        /// Shared weather simulation updated in both the demo intro and normal play; the rain and
        /// snow cheats and AddHour's rain roll act on it.
        /// </summary>
        public static WeatherSim weather = new WeatherSim();
        static DigSpotManager digspotMgr = new DigSpotManager();
        public static DestructibleManager destructmgr = new DestructibleManager();

        /// <summary>
        /// Particle engine updated in the demo intro and in normal play; it draws in the scene pass
        /// and again in the overlay.
        /// </summary>
        public static ParticleEngine pengine = new ParticleEngine();

        /// <summary>
        /// Current hour, 0 to 23 between calls; AddHour lets it reach 24 for one pass of its rules
        /// and then wraps it to 0 and advances the day.
        /// </summary>
        public static int TimeOfDay = 12;
        /// <summary>
        /// Hour at which AddHour runs PlayerNewDay, and the hour the forced sleep fast-forwards to.
        /// </summary>
        public static int PLAYER_DAY_START = 6;
        /// <summary>
        /// Hour at which demo mode forces sleep. PlayerNewDay resets it to PLAYER_DEFAULT_BEDTIME
        /// each morning, and the late-night event is logged only while the two differ.
        /// </summary>
        public static int PLAYER_BEDTIME = 23;
        public static int PLAYER_DEFAULT_BEDTIME = 23;
        public static int HOURS_IN_DAY = 24;
        /// <summary>
        /// Calendar sizes used by the rollover in AddHour and as upper bounds for the config values
        /// read in UpdateCurrentConfigValues.
        /// </summary>
        public static int DAYS_IN_SEASON = 20;
        public static int SEASONS_IN_YEAR = 4;
        public static int MAX_YEAR = 5000;

        /// <summary>
        /// Calendar position, all 1-based; ConvertSeasonToName turns seasons 1 to 4 into names.
        /// </summary>
        public static int CURRENT_DAY = 1;
        public static int CURRENT_SEASON = 2;
        public static int CURRENT_YEAR = 2002;

        /// <summary>
        /// Game-time seconds per in-game hour. With the default 0.1 an hour passes every tenth of a
        /// second of play, and GetMinutesPassed spreads 60 minutes across that span.
        /// </summary>
        public static double SECONDS_IN_HOUR_GAMETIME = 0.1;

        /// <summary>
        /// Durations in seconds of the two halves of the level wipe; the map is swapped once the
        /// first has elapsed and the transition ends after both.
        /// </summary>
        private static double TIME_TO_COVER_LEVEL = 1;
        private static double TIME_TO_REVEAL_LEVEL = 1;

        /// <summary>
        /// Sim picked with the debug question-mark key; when set and SelectedSimUpdateOnly is true
        /// only this sim updates, and its detailed debug is drawn in the overlay.
        /// </summary>
        public static ScriptSimBase selectedSim = null;
        private static bool showOptions = false;

        /// <summary>
        /// Set by AddHour at the midnight wrap and cleared by Update on frames where the hour does
        /// not advance; Update calls UpdateObjectsForDayChange while it is true.
        /// </summary>
        public static bool DayChanged = false;

        public static bool SelectedSimUpdateOnly = true;

        /// <summary>
        /// Game-time second the demo fade-in began, or -1 before it starts; while it is -1 during
        /// demo entry, Draw and DrawSceneToLight draw nothing and the overlay shows the logo or
        /// intro text.
        /// </summary>
        private double FadeInStart = -1;
        private double START_FADE_IN_TIME = 8;


        /// <summary>
        /// Seconds the black overlay takes to clear after a forced sleep; DrawOverlay divides the
        /// elapsed time since WakeSequence by it.
        /// </summary>
        private double WAKE_FADE_IN_TIME = 3;

        /// <summary>
        /// Ensures the illness on FATHER_ILL_DAY is given only once per run; RestartGame clears it.
        /// </summary>
        private static bool MadeDadIll = false;
        private static int FATHER_ILL_DAY = 4;

        /// <summary>
        /// Set by RestartGame and consumed by the next Update, which clears the sims, reruns
        /// SetupForDemo and skips the rest of that frame.
        /// </summary>
        internal static bool GameRestart = false;

        /// <summary>
        /// Background texture indices; AfterImagesLoaded overwrites each of them by looking the
        /// image up by name.
        /// </summary>
        public static int SLEEP_TEXTURE = 0;
        private static int LIGHT_SOURCE_TEXTURE = 37;
        private static int LANTERN_SOURCE_TEXTURE = 37;
        private static int LOGO_TEXTURE = 0;
        private static int END_TEXTURE = 0;
        public static int PARCHMENT_TEXTURE = 0;

        /// <summary>
        /// When true, AddHour advances only when forced and GetMinutesPassed returns FixedMinute
        /// instead of the elapsed time.
        /// </summary>
        public static bool FixedTimeOfDay = false;

        public static Color GRASS_COLOR = new Color(76, 145, 39);
        public static Color WATER_COLOR = new Color(45, 169, 161);
        public static Color DARK_WATER_COLOR = new Color(0, 133, 126);
        public static Color DIRT_COLOR = new Color(154, 88, 69);

        /// <summary>
        /// Leaf and ripple effects; UpdateGameObjects updates them and removes each one once it
        /// reports Dead, and DrawGameObjectsRelative draws them with the sorted objects.
        /// </summary>
        private static List<DynamicScenery> movingScenery = new List<DynamicScenery>();


        /// <summary>
        /// Fade timers where -1 marks a fade as not running. The fade-in is drawn and ended by
        /// DrawOverlay; FadeOut only records its start and duration here.
        /// </summary>
        private static double StartFadeOut = -1;
        private static double TimeToFadeOut = -1;

        private static double StartFadeIn = -1;
        private static double TimeToFadeIn = -1;

        /// <summary>
        /// Colour shared by fade-in and fade-out; the last call to either sets it.
        /// </summary>
        private static Color FadeColor = Color.Black;
        /// <summary>
        /// While true, the lighting tint is fixed at the hour-20 colour and
        /// ToggleAmbientFromTimeOfDay leaves the ambient loops alone.
        /// </summary>
        public static bool InFaeArea = false;
        /// <summary>
        /// False until ToggleBlockage(false) runs; in demo mode AddHour does not advance time while
        /// it is false unless forced.
        /// </summary>
        private static bool CanLeaveHouse = false;
        /// <summary>
        /// Live projectiles; UpdateGameObjects tests each for hits and removes it once it stops
        /// moving.
        /// </summary>
        private static List<Projectile2D> Projectiles = new List<Projectile2D>();

        public static SoundEffectInstance ambient = null;
        public static SoundEffectInstance nightAmbient = null;

        /// <summary>
        /// Runs scripted sequences; the demo intro waits for its NoScriptRunning before handing
        /// control to the player.
        /// </summary>
        internal static ScriptManager scriptManager = new ScriptManager();

        /// <summary>
        /// Frames left until the next tile animation step; AnimateTiles counts it down once per
        /// normal-play update and reloads it from FRAMES_BETWEEN_TILE_ANIMATE.
        /// </summary>
        public int AnimateCount = FRAMES_BETWEEN_TILE_ANIMATE;
        public static int FRAMES_BETWEEN_TILE_ANIMATE = 36;
        /// <summary>
        /// Maps each animated tile ID to the ID it becomes on the next step; SetupAnimatedTiles
        /// fills it on every map load.
        /// </summary>
        private Dictionary<int, int> AnimatedTiles = new Dictionary<int, int>();

        public bool GoingUp = true;
        protected double PlayGameUpdateTime = 0f;

        /// <summary>
        /// Percent chance rolled each hour in AddHour that rain starts; reset each morning from
        /// RAIN_CHANCE_PER_DAY and set to 0 once rain starts, so rain starts at most once a day.
        /// </summary>
        private static int ChanceOfRain = 40;
        /// <summary>
        /// Rain chance per day; PlayerNewDay reads entry CURRENT_DAY - 1, so day 3 gives 10 and day
        /// 5 gives 40, and days beyond the table roll a random 0 to 99.
        /// </summary>
        private static int[] RAIN_CHANCE_PER_DAY = new int[] { 0, 0, 10, 0, 40, 10, 0 };
        /// <summary>
        /// Search areas recorded by the nearby-object checks while DrawDebug is on; Draw outlines
        /// them in red and clears the list every frame.
        /// </summary>
        private static List<Rectangle> Checks = new List<Rectangle>();
        /// <summary>
        /// Number of lightSources entries filled this frame; DrawSceneToLight resets it to 0 and
        /// each AddLightSource call advances it.
        /// </summary>
        public static int LightCount = 0;
        /// <summary>
        /// Preallocated so adding a light only overwrites fields of an existing entry; lightColors
        /// grows in step, one colour per light added.
        /// </summary>
        private static Rectangle[] lightSources = new Rectangle[500];
        private static List<Color> lightColors = new List<Color>();

        public static int RotatedLightCount = 0;
        /// <summary>
        /// Each slot is given an instance by SetupRotatedLightSources during Setup;
        /// AddRotatedLightSource then overwrites fields by index.
        /// </summary>
        static RotatedRectangle[] rotatedLightSources = new RotatedRectangle[100];
        public static List<Color> rotatedLightColors = new List<Color>();

        /// <summary>
        /// Tints blended by GetColorForTimeOfDay; LoadLighting may replace Night and Midday for
        /// each map.
        /// </summary>
        public static Color Sunset = Color.OrangeRed * 0.9f; //0%
        public static Color Sunrise = Color.Orange * 0.9f; //0%
        public static Color Night = Color.DarkBlue * 0.9f; //0%
        public static Color Midday = Color.White * 0.99f;

        /// <summary>
        /// Hour boundaries for the tint curve and for IsNight and IsDark.
        /// </summary>
        public static int NIGHT_START_HOUR = 21;
        public static int LightStartHour = 4;
        public static int SunsetStartHour = 18;
        public static int MORNING_START_HOUR = 5;

        /// <summary>
        /// Game-time second the forced sleep began, or -1 when none is running; Update lays the
        /// player down after TIME_BEFORE_SLEEP_ANIM and skips to morning after TIME_BEFORE_SLEEP.
        /// </summary>
        private static double StartSleepSequence = -1;
        /// <summary>
        /// Game-time second the wake fade began, or -1; DrawOverlay, not Update, ends the fade and
        /// frees the player.
        /// </summary>
        private static double WakeSequence = -1;
        /// <summary>
        /// Seconds from the start of the forced sleep to the fast-forward; DrawOverlay also uses it
        /// as the length of the fade to black.
        /// </summary>
        private double TIME_BEFORE_SLEEP = 3;
        /// <summary>
        /// Seconds from the start of the forced sleep until the player lies down and is held in
        /// place.
        /// </summary>
        private double TIME_BEFORE_SLEEP_ANIM = 0.2;


        #region TickerTapeEndStats
        /// <summary>
        /// Horizontal pixel position of the scrolling stats line on the end screen; it moves left
        /// one pixel per drawn frame.
        /// </summary>
        private static int TickerTapePosition = 800;
        /// <summary>
        /// Hit areas of the end-screen buttons in screen pixels, shared by DrawLink for drawing and
        /// HasClickedInRectangle for clicks, so moving one moves both.
        /// </summary>
        protected static Rectangle restartBtn = new Rectangle(100, 420, 100, 20);
        protected static Rectangle quitBtn = new Rectangle(300, 420, 100, 20);
        protected static Rectangle twitter = new Rectangle(100, 320, 100, 20);
        private static Rectangle website = new Rectangle(100, 350, 100, 20);
        protected static Rectangle email = new Rectangle(100, 380, 100, 20);
        #endregion

        #region dimensions
        private static int NIGHT_HOUR_TOTAL = 8;
        private static int DAY_HOUR_TOTAL = 16;
        private static int SUN_SIZE = 20;
        private static int MOON_SIZE = 30;
        private static int SUN_MOON_ARC = 38;
        /// <summary>
        /// Right-edge inset used where DrawOverlay places the hour label.
        /// </summary>
        private static int SCREEN_EDGE_OFFSET = 150;
        private static int SUN_MOON_EDGE_OFFSET = 30;
        #endregion

        /// <summary>
        /// Opacity of the pulsing prompt on the demo logo screen; DrawOverlay moves it by 0.01 a
        /// frame and flips alphaup at the ends.
        /// </summary>
        private float alpha = 1f;
        private bool alphaup = false;
        private Vector2 wakeUpTextPos = new Vector2(100, 50);

        /// <summary>
        /// Makes the first dig in demo mode always give a jar; neither RestartGame nor SetupForDemo
        /// resets it.
        /// </summary>
        private bool GivenGuaranteedJarForDemo;

        /// <summary>
        /// The base state initialises first, then the config callback and debug menu entries are
        /// registered, then the texture indices are looked up.
        /// </summary>
        public override void Initialise(BaseGame game)
        {
            base.Initialise(game);
            InitConfig(game);
            AfterImagesLoaded();
        }

        /// <summary>
        /// Looks up the textures the play state draws once the images are loaded.
        /// </summary>
        internal void AfterImagesLoaded()
        {
            // The two light textures looked up here are the ones DrawLighting stamps for plain and
            // rotated lights.
            LIGHT_SOURCE_TEXTURE = BaseGame.GetBackgroundTextureIndex("LightTest");
            LANTERN_SOURCE_TEXTURE = BaseGame.GetBackgroundTextureIndex("LanternFocusedLight");
            LOGO_TEXTURE = BaseGame.GetBackgroundTextureIndex("KynseedLogo");
            END_TEXTURE = BaseGame.GetBackgroundTextureIndex("EndScreen");
            PARCHMENT_TEXTURE = BaseGame.GetBackgroundTextureIndex("IntroScroll");
            SLEEP_TEXTURE = BaseGame.GetBackgroundTextureIndex("UI and Icons");
        }

        private void InitConfig(BaseGame game)
        {
            // UpdateCurrentConfigValues is handed over as the callback that re-reads every tunable
            // from the active config.
            game.SetupConfigDebugMenuItems(UpdateCurrentConfigValues);
            SetupDebugMenuItems();
        }

        private void SetupDebugMenuItems()
        {
            // Entries are grouped by their path string; each toggle is given the current value of
            // the flag its callback flips.
            BaseGame.debugmenu.AddMenuItem("Toggle Overview ->", new MenuCallbackToggle("AI Overview", ToggleAIOverview, true, DrawAIOverview));
            BaseGame.debugmenu.AddMenuItem("Toggle Overview ->", new MenuCallbackToggle("Event Overview", ToggleEventOverview, true, DrawEventOverview));

            BaseGame.debugmenu.AddMenuItem("Toggle Weather->", new MenuCallback("Rain", ToggleRain, false));
            BaseGame.debugmenu.AddMenuItem("Toggle Weather->", new MenuCallback("Snow", ToggleSnow, false));

            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Game Debug", ToggleDebug, false, DrawDebug));
            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Fish Debug", ToggleFishDebug, false, DrawFishDebug));
            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Player Debug", TogglePlayerDebug, false, PlayerDebug));
            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("UI", ToggleUI, false, DrawUI));
            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Time of day Slider", ToggleTimeOfDaySlider, true, TimeOfDaySlider));
            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Freecam", ToggleFreecam, true, false));

            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Collision", ToggleCollision, false, DrawCollision));
            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("AI Update", ToggleAI, false, DisableAI));

            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallback("Interior", ToggleInterior, false));

            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Game object draw", ToggleGameObjectDraw, false, DrawGameObjects));

            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Demo Mode", ToggleDemoMode, false, DemoMode));
            BaseGame.debugmenu.AddMenuItem("Toggle ->", new MenuCallbackToggle("Right Shoulder Sprint", ToggleRightShoulderSprint, false, MovementComponent.USING_RIGHT_SHOULDER));

            // Skips and most cheats act on player directly, so they need Setup to have run.
            BaseGame.debugmenu.AddMenuItem("Skips ->", new MenuCallback("Jump to demo end", JumpToDemoEnd, true));
            BaseGame.debugmenu.AddMenuItem("Skips ->", new MenuCallback("Intro Choice", StartIntroChoice, true));
            BaseGame.debugmenu.AddMenuItem("Skips ->", new MenuCallback("Play Alchemist", StartAlchemist, true));

            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Test Player Notes/Events", TestPlayerUI, false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Give all loot", () => TestGiveAllLootToPlayer(true), false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Take all loot", TestTakeAllPlayerLoot, false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Give all tasks", TestGivePlayerAllTasks, false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Complete all tasks", CompletePlayerAllTasks, false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Instant grow everything", TestInstantGrow, false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Give Money", GivePlayerMoney, false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Learn all traits", LearnAllTraits, false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Clear all traits", ClearAllTraits , false));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Level up current tool", LevelUpCurrentTool, true));
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Zero skills", ZeroSkills, false));  
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Max skills", MaxSkills, false));  
            BaseGame.debugmenu.AddMenuItem("Cheats ->", new MenuCallback("Fill all dig spots", FillDigSpots, false));

            BaseGame.debugmenu.AddMenuItem("PR ->", new MenuCallback("Create Map Screenshot", CreateMapScreenShot, true));
        }

        private void TogglePlayerDebug()
        {
            PlayerDebug = !PlayerDebug;
        }

        private void FillDigSpots()
        {
            digspotMgr.PopulateAllDigSpots();
        }

        /// <summary>
        /// The cursor is shown exactly while the slider is on, because the slider takes over Update
        /// until Escape is pressed.
        /// </summary>
        private void ToggleTimeOfDaySlider()
        {
             TimeOfDaySlider = !TimeOfDaySlider;
             BaseGame.ShowMouseCursor = TimeOfDaySlider;
        }

        private void ToggleUI()
        {
            DrawUI = !DrawUI;
        }

        private void ToggleAIOverview()
        {
            // Both overviews show the cursor while on; DrawOverlay picks the AI overview when both
            // are set.
            DrawAIOverview = !DrawAIOverview;
            BaseGame.ShowMouseCursor = DrawAIOverview;
        }

        private void ToggleEventOverview()
        {
            DrawEventOverview = !DrawEventOverview;
            BaseGame.ShowMouseCursor = DrawEventOverview;
        }

        private void ZeroSkills()
        {
            player.ZeroSkills();
        }

        private void MaxSkills()
        {
            player.MaxSkills();
        }

        private void LevelUpCurrentTool()
        {
            player.LevelCurrentTool();
        }

        private void JumpToDemoEnd()
        {
            // Shows the end screen at once; from the next frame Update handles its buttons instead
            // of play.
            BaseGame.ShowMouseCursor = true;
            DemoEndScreen = true;
        }

        private void CreateMapScreenShot()
        {
            BaseGame.DoScreenshotThing(3, 3);
        }

        private void ToggleFreecam()
        {
            // Flips the player's freecam; while it is on, Start and Escape do not open the options
            // screen.
            player.Freecam = !player.Freecam;
        }

        private void ClearAllTraits()
        {
            player.KnownTraits.Clear();
        }

        private void LearnAllTraits()
        {
            // Teaches the trait values 0 through 8 by casting each index to ItemTraitType.
            for(int i = 0 ; i < 9; ++i)
            {
                player.AddKnownTrait((ItemTraitType)i);
            }            
        }

        private void GivePlayerMoney()
        {
            // Adds 50 brass, and does nothing before a player exists.
            if (player != null)
            {
                player.ChangeBrass(50);
            }
        }

        private void ToggleDemoMode()
        {
            DemoMode = !DemoMode;
        }

        private void ToggleAI()
        {
            DisableAI = !DisableAI;
        }

        private void ToggleRightShoulderSprint()
        {
            MovementComponent.USING_RIGHT_SHOULDER = !MovementComponent.USING_RIGHT_SHOULDER;
        }

        private void CompletePlayerAllTasks()
        {
            player.ptm.DebugCompleteTasks();
        }

        private void TestInstantGrow()
        {
            // Applies DebugInstantGrow to every static object of the current map only; remembered
            // objects on other levels are not touched.
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                currentMap.GameObjects[i].DebugInstantGrow();
            }
        }

        private void TestPlayerUI()
        {
            player.TestUI();
        }

        private void ToggleSnow()
        {
            // Snow and rain are kept exclusive: turning snow on turns rain off, and turning snow
            // off clears both.
            if (weather.Snowing)
            {
                weather.IsRaining = false;
                weather.Snowing = false;
            }
            else
            {
                weather.IsRaining = false;
                weather.Snowing = true;
            }
        }

        private void ToggleGameObjectDraw()
        {
            DrawGameObjects = !DrawGameObjects;
        }

        private void ToggleRain()
        {
            // Turning rain on turns snow off, and turning rain off clears both.
            if (weather.IsRaining)
            {
                weather.IsRaining = false;
                weather.Snowing = false;
            }
            else
            {
                weather.IsRaining = true;
                weather.Snowing = false;
            }    
        }

        private void ToggleInterior()
        {
            currentMap.InteriorMap = !currentMap.InteriorMap;
        }

        private void StartIntroChoice()
        {
            player.StartIntro();
        }

        private void StartAlchemist()
        {
            if (player != null)
            {
                player.StartAlchemist();
            }
        }

        private void ToggleCollision()
        {
            DrawCollision = !DrawCollision;
        }

        private void ToggleDebug()
        {
            DrawDebug = !DrawDebug;
        }

        private void ToggleFishDebug()
        {
            DrawFishDebug = !DrawFishDebug;
        }

        internal string GetDateString()
        {
            // Gives text such as "Day 3 of Summer - Year 5" from the calendar fields.
            return string.Format("Day {0} of {1} - Year {2}", CURRENT_DAY, ConvertSeasonToName(CURRENT_SEASON), CURRENT_YEAR);
        }

        internal static string ConvertSeasonToName(int season)
        {
            // Seasons outside 1 to 4 give UNKNOWN.
            switch (season)
            {
                case 1:
                    return "Spring";
                case 2:
                    return "Summer";
                case 3:
                    return "Autumn";
                case 4:
                    return "Winter";
                default:
                    return "UNKNOWN";
            }
        }

        internal static void FadeOut(double timeToFade)
        {
            // Only records the duration and the current game time as the start; this call also
            // leaves FadeColor unchanged.
            TimeToFadeOut = timeToFade;
            StartFadeOut = (double)BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        internal static void FadeOut(double timeToFade, Color colorToFadeTo)
        {
            FadeColor = colorToFadeTo;
            FadeOut(timeToFade);
        }

        internal static void FadeIn(double timeToReveal, Color colorToFadeFrom)
        {
            // DrawOverlay draws FadeColor at opacity 1 minus elapsed over TimeToFadeIn: with 2
            // seconds it is half strength after 1 second, and StartFadeIn goes back to -1 once the
            // value drops below 0.
            TimeToFadeIn = timeToReveal;
            StartFadeIn = (double)BaseGame.gametime.TotalGameTime.TotalSeconds;
            FadeColor = colorToFadeFrom;
        }

        internal void ChangedResolution()
        {
            // The guards let a resolution change arrive before Setup: the player part waits for a
            // movement component and the tile extents wait for a map, while the options screen
            // always adjusts.
            if (player != null && player.MovementComp != null)
            {
                player.ResolutionChange();
            }
            optionsScreen.ResolutionChange();
            if (currentMap != null)
            {
                GetOnscreenExtents();
            }
        }

        internal static void ChangeTime(int hours)
        {
            // Each hour runs AddHour and then the time-based updates of this and the remembered
            // levels, so objects see every hour in turn; the time-based updates still run for an
            // hour AddHour declines to add. Debris is cleaned once at the end.
            for (int i = 0; i < hours; ++i)
            {
                AddHour();
                UpdateTimeBasedObjects();
            }
            currentMap.CleanupDebris();
        }

        static void UpdateTimeBasedObjects()
        {
            // The current map updates its own objects; the remembered list of the current level is
            // skipped so none of its objects reacts twice.
            currentMap.UpdateTimeBasedObjects();
            //Not on the screen
            foreach (KeyValuePair<int, List<ScriptableGameObject>> kvp in RememberedGameObjectsPerLevel)
            {
                if (kvp.Key != GetCurrentMapID())
                {
                    foreach (ScriptableGameObject gameobj in kvp.Value)
                    {
                        gameobj.ReactToTimeChange();
                    }
                }
            }
        }

        internal static float GetSpeedFactorForLocation(Rectangle location)
        {
            // Returns the smallest SpeedEffect of the ground objects that overlap location,
            // starting from 1: overlapping effects of 0.5 and 0.8 give 0.5, and an effect of 1.5
            // never raises the result.
            float currentSpeedFactor = 1;
            for (int i = 0; i < currentMap.DynamicGameObjects.Count; ++i)
            {
                if (currentMap.DynamicGameObjects[i].Location.Intersects(location))
                {
                    if (currentMap.DynamicGameObjects[i] is GroundObject)
                    {
                        GroundObject ground = currentMap.DynamicGameObjects[i] as GroundObject;
                        if (currentSpeedFactor > ground.SpeedEffect)
                        {
                            currentSpeedFactor = ground.SpeedEffect;
                        }
                    }
                }
            }
            return currentSpeedFactor;
        }

        private void UpdateCurrentConfigValues()
        {
            // Each setting is read with its current value as the default and kept within the given
            // range and step; DAYS_IN_SEASON is read before Day because it is the upper bound of
            // the Day setting.
            ConfigSettings settings = BaseGame.GetConfigSettings();

            DAYS_IN_SEASON = settings.GetInt("DAYS_IN_SEASON", DAYS_IN_SEASON, 1, 100, 1);
            CURRENT_DAY = settings.GetInt("Day", CURRENT_DAY, 1, DAYS_IN_SEASON, 1);
            CURRENT_SEASON = settings.GetInt("Season", CURRENT_SEASON, 1, SEASONS_IN_YEAR, 1);
            CURRENT_YEAR = settings.GetInt("Year", CURRENT_YEAR, 1, MAX_YEAR, 1);
            SECONDS_IN_HOUR_GAMETIME = settings.GetDouble("SECONDS_IN_HOUR_GAMETIME", SECONDS_IN_HOUR_GAMETIME, 0, 60 * 60, 1); 
            TIME_TO_COVER_LEVEL = settings.GetDouble("TIME_TO_COVER_LEVEL", TIME_TO_COVER_LEVEL, 0, 5, 0.1);
            TIME_TO_REVEAL_LEVEL = settings.GetDouble("TIME_TO_REVEAL_LEVEL", TIME_TO_REVEAL_LEVEL, 0, 5, 0.1);
            START_FADE_IN_TIME = settings.GetDouble("START_FADE_IN_TIME", START_FADE_IN_TIME, 0.1, 10, 0.1);
            WAKE_FADE_IN_TIME = settings.GetDouble("WAKE_FADE_IN_TIME", WAKE_FADE_IN_TIME, 0.1, 10, 0.1);

            TopDownMap.MAX_DEBRIS_COUNT = settings.GetInt("MAX_DEBRIS_COUNT", TopDownMap.MAX_DEBRIS_COUNT, 1, 1000, 1);
            TopDownMap.MAX_POOP_COUNT = settings.GetInt("MAX_POOP_COUNT", TopDownMap.MAX_POOP_COUNT, 1, 1000, 1);
            UI_Inventory.INVENTORY_ITEM_HEIGHT = settings.GetInt("INVENTORY_ITEM_HEIGHT", UI_Inventory.INVENTORY_ITEM_HEIGHT, 32 / 2, 32 * 5, 1);
            UI_Inventory.INVENTORY_ITEM_HEIGHT_SPACE = settings.GetInt("INVENTORY_ITEM_HEIGHT_SPACE", UI_Inventory.INVENTORY_ITEM_HEIGHT_SPACE, 32 / 2, 32 * 5, 1);
            UI_Inventory.INVENTORY_ITEM_WIDTH = settings.GetInt("INVENTORY_ITEM_WIDTH", UI_Inventory.INVENTORY_ITEM_WIDTH, 32 / 2, 32 * 5, 1);
            UI_Inventory.INVENTORY_ITEM_WIDTH_SPACE = settings.GetInt("INVENTORY_ITEM_WIDTH_SPACE", UI_Inventory.INVENTORY_ITEM_WIDTH_SPACE, 32 / 2, 32 * 5, 1);
            UI_Inventory.INVENTORY_HELD_TIME_TILL_MOVE = settings.GetDouble("INVENTORY_HELD_TIME_TILL_MOVE", UI_Inventory.INVENTORY_HELD_TIME_TILL_MOVE, 0.01, 1, 0.01, 2);
            UI_Inventory.INVENTORY_SLIDE_DURATION = settings.GetDouble("INVENTORY_SLIDE_DURATION", UI_Inventory.INVENTORY_SLIDE_DURATION, 0.01, 1, 0.01, 2);

            PlayerEntity.HOLD_BUTTON_FOR_RADIAL = settings.GetDouble("HOLD_BUTTON_FOR_RADIAL", PlayerEntity.HOLD_BUTTON_FOR_RADIAL, 0, 1, 0.01, 2);
            PlayerEntity.THUMBSTICK_SPRINT_SENSITIVITY = settings.GetFloat("THUMBSTICK_SPRINT_SENSITIVITY", PlayerEntity.THUMBSTICK_SPRINT_SENSITIVITY, 0f, 1f, 0.01f, 2);
            PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY = settings.GetFloat("MINIMUM_TRIGGER_SENSITIVITY", PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY, 0f, 1f, 0.01f, 2);

            // The config banner is skipped while the demo intro screen is up.
            if (DemoScreenEntry == false)
            {
                BaseGame.AddBanner("Updated to new Config " + BaseGame.GetConfigName());
            }
        }

        internal static Point FindValidPlaceNearLocation(Rectangle location)
        {
            // Only locations up to one tile in size are accepted; larger ones throw.
            if (location.Width > currentMap.actualTileSize || location.Height > currentMap.actualTileSize)
            {
                throw new Exception("location is too big to use currently");
            }
            // Tries the tile offsets (-1,0), (-1,1), (0,1), (1,0) and (1,1) in that order and
            // returns the first collision-free position; the row above is never tried, and
            // Point.Zero comes back when all five are blocked.
            for (int i = -1; i < 2; ++i)
            {
                for (int j = 0; j < 2; ++j)
                {
                    if (i != 0 || j != 0)
                    {
                        if (!currentMap.DoesPositionHaveCollision(location.Location + new Point(i * currentMap.actualTileSize, j * currentMap.actualTileSize), 0))
                        {
                            return location.Location + new Point(i * currentMap.actualTileSize, j * currentMap.actualTileSize);
                        }
                    }
                }
            }
            return Point.Zero;
        }

        /// <summary>
        /// Resets the demo flags and the clock, loads the world overview and a named level from it,
        /// and hands that level's map to Setup; Update also calls this to restart after the end
        /// screen.
        /// </summary>
        internal void SetupForDemo(BaseGame game)
        {
            OverviewMapSelector overview = OverviewMapSelector.LoadMapOverview("World");
            overview.LoadLevel("Willowdown Farm");

            BaseGame.ShowMouseCursor = false;
            BaseGame.CanAccessSpriteListEditor = false;
            BaseGame.DrawTimeFromStart = false;
            DemoMode = true;
            DemoScreenEntry = true;
            DemoEndScreen = false;
            DemoIntroTextShown = false;

            CURRENT_DAY = 1;
            // The demo starts on day 1 at hour 10; Setup sets CURRENT_DAY to 1 again later.
            TimeOfDay = 10;
            saveData = new GameSaveData();

            // -1 keeps the logo and intro screens up until the player presses to start.
            FadeInStart = -1;
            game.ChangedResolution += ChangedResolution;
            Setup(Rectangle.Empty, overview.mouseoverMap.AssociatedMap, overview);
        }

        /// <summary>
        /// Filled by Setup: the player's start box, and the tile ToggleBlockage writes to.
        /// </summary>
        static Rectangle playerDemoStartPosition = Rectangle.Empty;
        static Point locationToBlock = Point.Zero;

        #region Demo Related Functions
        private Point GetDemoStartLocation(TopDownMap map)
        {
            // Returns the top-left of the first DEMO_START marker in object order; in demo mode
            // the exception stops Setup when the map has none.
            for (int i = 0; i < map.GameObjects.Count; ++i)
            {
                if (map.GameObjects[i] is ScriptObject_LevelMarker)
                {
                    ScriptObject_LevelMarker marker = map.GameObjects[i] as ScriptObject_LevelMarker;
                    if (marker.typeOfMarker == MarkerType.DEMO_START)
                    {
                        return map.GameObjects[i].Location.Location;
                    }
                }
            }
            throw new Exception("No valid demo start position found to use");
        }
        #endregion

        /// <summary>
        /// Order matters here. Data loads before the player is created, and map objects and sims
        /// are loaded before the player is placed. In demo mode the position comes from the
        /// DEMO_START marker.
        /// </summary>
        /// <summary>Setup on the map already loaded (currentMap).</summary>
        internal void Setup(Rectangle playerPosition, OverviewMapSelector currentOverview)
        {
            Setup(playerPosition, currentMap, currentOverview);
        }

        /// <summary>
        /// LoadMapStuff needs player to exist, because it asks the player for this level's
        /// picked-up record; the player is positioned only after map objects and sims have loaded.
        /// </summary>
        internal void Setup(Rectangle playerPosition, TopDownMap map, OverviewMapSelector currentOverview)
        {
            BaseGame.SessionLog.SetCurrentActivity("PlayerMode:FreeMove");
            LoadData(GamePrefabManager, currentOverview, this);

            Overview = currentOverview;
            currentMap = map;

            player = new PlayerEntity(this);
            // Made once: it listens to OnNewHour from then on.
            Weather = Weather ?? new TopDownEditor.Weather.WeatherSim(this);

            LoadMapStuff();
            if (DemoMode)
            {
                Point demostartpos = GetDemoStartLocation(map);
                // The player box is 64 by 64 pixels at the marker's top-left.
                playerPosition = new Rectangle(demostartpos.X, demostartpos.Y, 64, 64);
                // Clears the event counts that the end-screen ticker reads, so a demo run starts
                // from zero.
                player.eventsController.eventCount.Clear();
            }

            playerDemoStartPosition = playerPosition;
            // The movement component is updated right after SetPosition so its Location matches;
            // both values are written to the trace output.
            player.MovementComp.SetPosition(playerPosition);
            System.Diagnostics.Trace.WriteLine(playerPosition);
            player.MovementComp.Update();
            System.Diagnostics.Trace.WriteLine(player.MovementComp.Location);
            if (!DemoMode)
            {
                // Outside the demo the player starts with every item and the proverb traits, and
                // an editor movement preview also gets the augment and maximum skills.
                TestGiveAllLootToPlayer(true);

                if (GameStateGameModeEditor.PreviewingPlayerMovement)
                {
                    player.GiveDarklightAugment();
                    player.MaxSkills();
                }

                SetupAmbient();
            }
            else
            {
                // In demo mode the player starts asleep; the intro's fade-in ends with
                // StopSleeping in Update.
                player.StartSleeping();
            }
            if (DemoScreenEntry == false)
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Entering...", currentMap.MapName + "!");
            }

            // During the demo intro the tile returned by SimManager.GetFathersTileLocation is made
            // solid, and AddHour holds the clock until ToggleBlockage(false) runs.
            if (DemoScreenEntry)
            {
                HousePreventionActive = true;
                locationToBlock = SimManager.GetFathersTileLocation();
                ToggleBlockage(true);
            }

            SimManager.Startup();

            // The hour timer starts now, so the first hour lasts a full SECONDS_IN_HOUR_GAMETIME;
            // CURRENT_DAY is forced to 1 whatever the config said, and the rain chance is read at
            // index CURRENT_DAY of the table.
            StartHourTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
            CURRENT_DAY = 1;
            ChanceOfRain = RAIN_CHANCE_PER_DAY[CURRENT_DAY];
            GetOnscreenExtents();
            // Gives every rotated light slot an instance before the first AddRotatedLightSource
            // call.
            SetupRotatedLightSources();
        }

        /// <summary>
        /// Loads the shared data files, the prefabs into prefabManager (none when null), and makes
        /// overview the map overview. loadingState is the state asking for the data.
        /// </summary>
        public static void LoadData(PrefabManager prefabManager, OverviewMapSelector overview, GameStateBase loadingState)
        {
            Overview = overview;
            // The sprite list is loaded and set up first; every tile draw later indexes into
            // BaseGame.allSprites.
            BaseGame.allSprites = SpriteList.LoadList(Path.Combine(BaseGame.DataPath, "AllSpritesList"));
            BaseGame.allSprites.Setup();
            BaseGame.comboSpriteData = ComboSpriteData.Load(Path.Combine(BaseGame.DataPath, "ComboSpriteData"));
            SoundManager.LoadEvents();

            TextManager.LoadText();
            LootManager.LoadLootTables();
            MapNoteManager.LoadNotes();
            CalendarEventManager.LoadEvents();
            BookManager.LoadBooks();
            SpawnPresetManager.LoadPresets();
            // With a null manager the prefab step is skipped and PrefabObject.ManagerToLinkTo
            // keeps its previous value.
            if (prefabManager != null)
            {
                // Placements are made from the manager just loaded.
                prefabManager.LoadPrefabs();
                PrefabObject.ManagerToLinkTo = prefabManager;
            }
            RecipeManager.LoadRecipeCombos();
            PotionManager.LoadMixerEffects();
            CharacterManager.LoadCharacterAnims();            
            AutoCollisionList.LoadAutoCollisionList();
            TileInfo.LoadTileInfo();
            LoadGameManagers();
        }

        private void SetupRotatedLightSources()
        {
            // Fills every slot so AddRotatedLightSource can write fields by index.
            for (int i = 0; i < rotatedLightSources.Length; ++i)
            {
                rotatedLightSources[i] = new RotatedRectangle(new Rectangle(), 0);
            }
        }

        /// <summary>
        /// Writing 0 makes the tile solid at the player's depth and holds time in demo mode again.
        /// Writing -1 clears it, which also lets the player leave the house and lets time run in
        /// demo mode.
        /// </summary>
        public static void ToggleBlockage(bool enable)
        {
            if (enable)
            {
                // The collision array is indexed [row, column, depth], so Y comes first; the
                // player's current depth is used, so player has to exist. Enabling does not set
                // HousePreventionActive.
                currentMap.layerDepthCollision[locationToBlock.Y, locationToBlock.X, player.MovementComp.playerLayerDepth] = 0;
                CanLeaveHouse = false;
            }
            else
            {
                currentMap.layerDepthCollision[locationToBlock.Y, locationToBlock.X, player.MovementComp.playerLayerDepth] = -1;
                CanLeaveHouse = true;
                HousePreventionActive = false;
            }
        }

        internal void EditorPreviewShutdown()
        {
            // Stops the day loop directly and the night loop only if it exists, deactivates the
            // minigame and clears the sims when an editor preview ends.
            ambient.Stop();
            nightAmbient?.Stop();
            player.minigame.Deactivate();
            SimManager.ClearSims();
        }

        private void LoadMapStuff()
        {
            // Collision and navigation are built before the map objects load, and the remembered
            // list is taken only after the objects exist; the animated tile table is rebuilt last.
            currentMap.GenerateCollision();
            currentMap.LoadNav();
            // The player's picked-up record for this level index goes to the loader together with
            // the prefab manager.
            currentMap.LoadPrefabsIntoObjects(player.GetPickedUpThingsDictionary(GetCurrentMapID()), GamePrefabManager);

            PopulateRememberedGameObjects();

            SimManager.LoadSims();

            LoadLighting(currentMap.MapName);

            digspotMgr.PopulateDigSpotList();
            // Each manager builds its list from the map and then picks which entries are in use;
            // PlayerNewDay repeats only the picking each morning.
            digspotMgr.ChooseDigSpots();

            destructmgr.PopulateDestructibles();
            destructmgr.ChooseDestructibles();

            SetupAnimatedTiles();
        }

        private void PopulateRememberedGameObjects()
        {
            // Only the first visit to a level records its list; later visits keep those same
            // object references even when the map's objects are loaded again.
            if (!RememberedGameObjectsPerLevel.ContainsKey(GetCurrentMapID()))
            {
                List<ScriptableGameObject> objects = new List<ScriptableGameObject>();
                RememberedGameObjectsPerLevel.Add(GetCurrentMapID(), objects);
                for (int i = 0; i < currentMap.GameObjects.Count; ++i)
                {
                    if (currentMap.GameObjects[i].ShouldSave())
                    {
                        objects.Add(currentMap.GameObjects[i]);
                    }
                }
            }
        }

        public static int GetCurrentMapID()
        {
            // Index of the current map's name in the overview, or -1 before any map is set.
            if(currentMap != null)
            {
                return Overview.LevelIndexOf(currentMap.MapName);
            }
            return -1;
        }

        private void SetupAnimatedTiles()
        {
            // Cleared first because Dictionary.Add throws on a duplicate key and this runs on
            // every map load. Each group below forms three-step cycles: the first ID maps to a
            // second, the second to a third, and the third back to the first.
            AnimatedTiles.Clear();

            //Water
            AnimatedTiles.Add(28824, 26241);
            AnimatedTiles.Add(28825, 26242);
            AnimatedTiles.Add(28826, 26243);
            AnimatedTiles.Add(28829, 26246);
            AnimatedTiles.Add(28830, 26247);
            AnimatedTiles.Add(28831, 26248);

            //Water   
            AnimatedTiles.Add(26241, 28872);
            AnimatedTiles.Add(26242, 28873);
            AnimatedTiles.Add(26243, 28874);
            AnimatedTiles.Add(26246, 28877);
            AnimatedTiles.Add(26247, 28878);
            AnimatedTiles.Add(26248, 28879);
            AnimatedTiles.Add(28872, 28824);
            AnimatedTiles.Add(28873, 28825);
            AnimatedTiles.Add(28874, 28826);
            AnimatedTiles.Add(28877, 28829);
            AnimatedTiles.Add(28878, 28830);
            AnimatedTiles.Add(28879, 28831);

            //Marsh
            AnimatedTiles.Add(28840, 26257);
            AnimatedTiles.Add(28842, 26259);
            AnimatedTiles.Add(28843, 26260);
            AnimatedTiles.Add(28844, 26261);
            AnimatedTiles.Add(28845, 26262);
            AnimatedTiles.Add(28847, 26264);
            AnimatedTiles.Add(28848, 26265);
            AnimatedTiles.Add(28849, 26266);

            //Marsh
            AnimatedTiles.Add(26257, 28888);
            AnimatedTiles.Add(26259, 28890);
            AnimatedTiles.Add(26260, 28891);
            AnimatedTiles.Add(26261, 28892);
            AnimatedTiles.Add(26262, 28893);
            AnimatedTiles.Add(26264, 28895);
            AnimatedTiles.Add(26265, 28896);
            AnimatedTiles.Add(26266, 28897);
            AnimatedTiles.Add(28888, 28840);
            AnimatedTiles.Add(28890, 28842);
            AnimatedTiles.Add(28891, 28843);
            AnimatedTiles.Add(28892, 28844);
            AnimatedTiles.Add(28893, 28845);
            AnimatedTiles.Add(28895, 28847);
            AnimatedTiles.Add(28896, 28848);
            AnimatedTiles.Add(28897, 28849);

            //Marsh Water
            AnimatedTiles.Add(28856, 26273);
            AnimatedTiles.Add(28857, 26274);
            AnimatedTiles.Add(28858, 26275);
            AnimatedTiles.Add(28859, 26276);
            AnimatedTiles.Add(28860, 26277);
            AnimatedTiles.Add(28861, 26278);
            AnimatedTiles.Add(28862, 26279);
            AnimatedTiles.Add(28863, 26280);
            AnimatedTiles.Add(28864, 26281);
            AnimatedTiles.Add(28865, 26282);

            //Marsh Water
            AnimatedTiles.Add(26273, 28904);
            AnimatedTiles.Add(26274, 28905);
            AnimatedTiles.Add(26275, 28906);
            AnimatedTiles.Add(26276, 28907);
            AnimatedTiles.Add(26277, 28908);
            AnimatedTiles.Add(26278, 28909);
            AnimatedTiles.Add(26279, 28910);
            AnimatedTiles.Add(26280, 28911);
            AnimatedTiles.Add(26281, 28912);
            AnimatedTiles.Add(26282, 28913);
            AnimatedTiles.Add(28904, 28856);
            AnimatedTiles.Add(28905, 28857);
            AnimatedTiles.Add(28906, 28858);
            AnimatedTiles.Add(28907, 28859);
            AnimatedTiles.Add(28908, 28860);
            AnimatedTiles.Add(28909, 28861);
            AnimatedTiles.Add(28910, 28862);
            AnimatedTiles.Add(28911, 28863);
            AnimatedTiles.Add(28912, 28864);
            AnimatedTiles.Add(28913, 28865);


            // These entries follow the same three-step pattern for four tiles at a time: 28806
            // goes to 28682, then to 28870, then back to 28806.
            AnimatedTiles.Add(28806, 28682);
            AnimatedTiles.Add(28807, 28683);
            AnimatedTiles.Add(28821, 28684);
            AnimatedTiles.Add(28822, 28685);

            AnimatedTiles.Add(28838, 28651);
            AnimatedTiles.Add(28839, 28652);
            AnimatedTiles.Add(28854, 28649);
            AnimatedTiles.Add(28855, 28650);

            AnimatedTiles.Add(28682, 28870);
            AnimatedTiles.Add(28683, 28871);
            AnimatedTiles.Add(28684, 28886);
            AnimatedTiles.Add(28685, 28887);

            AnimatedTiles.Add(28651, 28902);
            AnimatedTiles.Add(28652, 28903);
            AnimatedTiles.Add(28649, 28918);
            AnimatedTiles.Add(28650, 28919);

            AnimatedTiles.Add(28870, 28806);
            AnimatedTiles.Add(28871, 28807);
            AnimatedTiles.Add(28886, 28821);
            AnimatedTiles.Add(28887, 28822);

            AnimatedTiles.Add(28902, 28838);
            AnimatedTiles.Add(28903, 28839);
            AnimatedTiles.Add(28918, 28854);
            AnimatedTiles.Add(28919, 28855);
        }

        internal static ScriptableGameObject FindExistingObject(ScriptableGameObject newobj, int levelID)
        {
            // Matches a remembered object on that level at exactly the same Location; objects that
            // do not save never match, and a level with no record gives null.
            if (RememberedGameObjectsPerLevel.ContainsKey(levelID) && newobj.ShouldSave())
            {
                foreach (ScriptableGameObject gobj in RememberedGameObjectsPerLevel[levelID])
                {
                    if (gobj.Location.Equals(newobj.Location))
                    {
                        return gobj;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the player every item; withProverbs also teaches the traits the proverbs carry.
        /// </summary>
        internal static void TestGiveAllLootToPlayer(bool withProverbs)
        {
            // Stores a fresh item for every index of the full item list, then reads the last
            // inventory pickup as the item just stored to check whether it carries a proverb
            // trait.
            for (int i = 0; i < LootManager.FullItemList.Count; ++i)
            {
                player.StoreObject(LootManager.GetNewPickupableBasedOnID(i), false);

                if (withProverbs && player.Inventory.pickups.Last().trait != ItemTraitType.NONE && player.Inventory.pickups.Last().pickupType == PickupType.PROVERB)
                {
                    player.AddKnownTrait(player.Inventory.pickups.Last().trait);
                }
            }
        }

        private void TestTakeAllPlayerLoot()
        {
            // Empties the inventory pickups when a player exists.
            if(player != null)
            player.Inventory.pickups.Clear();
        }

        private void TestGivePlayerAllTasks()
        {
            player.GiveAllTasks();
        }

        #region Lighting
        public static void LoadLighting(string mapName)
        {
            // Reads the map's lighting file line by line: the first line is the night colour, the
            // second the midday colour, and the third marks an interior map when it reads
            // Interior; later lines are ignored. With no file, the colours of the previous map
            // stay in place.
            string lightFile = Path.Combine(OverviewMapSelector.MapPath, mapName + PanelTimeOfDay.END_FILENAME);
            if (File.Exists(lightFile))
            {
                using (StreamReader sr = new StreamReader(lightFile))
                {
                    string line;
                    int count = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (count == 0)
                        {
                            Night = convertToColor(line);
                        }
                        else if (count == 1)
                        {
                            Midday = convertToColor(line);
                        }
                        else if (count == 2)
                        {
                            // InteriorMap is only set when a map exists.
                            if (currentMap != null)
                                currentMap.InteriorMap = line == "Interior";
                        }
                        count++;
                    }
                }
            }
        }

        public static Color convertToColor(string input)
        {
            // Expects four comma-separated integers, red, green, blue and alpha: "20,30,90,230"
            // gives that colour. Fewer than four values or a non-number throws.
            int[] values = input.Split(',').Select(item => int.Parse(item)).ToArray();
            return new Color(values[0], values[1], values[2], values[3]);
        }
        #endregion

        internal static void ResumeGame()
        {
            // Closes the options screen and hides both the cursor and the blur.
            BaseGame.ShowMouseCursor = false;
            BaseGame.EnableBlur = false;
            showOptions = false;
        }

        internal static void RestartGame()
        {
            // Only resets state here; the rebuild happens on the next Update through GameRestart.
            // The ticker restarts at the right edge of the window.
            TickerTapePosition = BaseGame.GameWindowWidth;
            BaseGame.ShowMouseCursor = false;
            BaseGame.EnableBlur = false;
            ScriptSim_NPC.ResetNPCStates();
            showOptions = false;
            StartSleepSequence = -1;
            WakeSequence = -1;
            MadeDadIll = false;
            RememberedGameObjectsPerLevel.Clear();
            GameRestart = true;
        }

        internal static void QuitGame()
        {
            BaseGame.TimeToShutdown = true;
        }

        internal static void AddProjectile(Projectile2D projectile)
        {
            Projectiles.Add(projectile);
        }


        /// <summary>
        /// Game-time second the current hour began; GetMinutesPassed and the hourly advance in
        /// Update measure from it.
        /// </summary>
        static double StartHourTime = 0f;
        /// <summary>
        /// True only on the frame in which Update added an hour or a day.
        /// </summary>
        public static bool HourChanged = false;

        #region Scenery
        internal static void AddTreeLeave(int x, int y, int widthRange, int heightRange, int bottomOfTree)
        {
            // Queues a moving scenery effect that is updated and drawn with the sorted objects
            // until it reports Dead.
            movingScenery.Add(new DynamicScenery(x, y, widthRange, heightRange, bottomOfTree));
        }

        internal static void AddRipple(int x, int y, int widthrange, int heightrange, int knockons, int duration)
        {
            movingScenery.Add(new RippleScenery(x, y, widthrange, heightrange, knockons, duration));
        }
        #endregion
        #region Fish Realted functions
        internal static void FishAttract(Point center, int interest, int scariness)
        {
            // Passes the attraction to every fish among the current map's dynamic objects.
            foreach (ScriptableGameObject gobj in currentMap.DynamicGameObjects)
            {
                GameObject_Fish fish = gobj as GameObject_Fish;
                if (fish != null)
                {
                    fish.HandleFishAttract(center.ToVector2(), interest, scariness);
                }
            }
        }
        #endregion

        #region Time
        public static double GetMinutesPassed()
        {
            // Minutes into the current hour: elapsed game seconds over SECONDS_IN_HOUR_GAMETIME,
            // times 60. With 0.1 seconds per hour, 0.05 seconds after the hour began gives 30.
            if (FixedTimeOfDay)
            {
                return FixedMinute;
            }
            return (double)(BaseGame.gametime.TotalGameTime.TotalSeconds - StartHourTime) / GameStatePlayGame.SECONDS_IN_HOUR_GAMETIME * 60;
        }
        #endregion

        internal static ScriptObject_LevelMarker FindDigPointNearby(Vector2 centre, int range)
        {
            // First active DIGGING marker whose centre lies closer than range, in object order
            // rather than the nearest one.
            foreach (ScriptableGameObject gobject in currentMap.GameObjects)
            {
                ScriptObject_LevelMarker marker = gobject as ScriptObject_LevelMarker;
                if (marker != null && marker.typeOfMarker == MarkerType.DIGGING && marker.Active)
                {
                    if (Vector2.Distance(gobject.Location.Center.ToVector2(), centre) < range)
                    {
                        return marker;
                    }
                }
            }
            return null;
        }

        internal static SimplePickupableObject FindPickupableNearby(Vector2 centre, int range)
        {
            // First simple pickup whose centre lies closer than range, in object order.
            foreach (ScriptableGameObject gobject in currentMap.GameObjects)
            {
                SimplePickupableObject marker = gobject as SimplePickupableObject;
                if (marker != null)
                {
                    if (Vector2.Distance(gobject.Location.Center.ToVector2(), centre) < range)
                    {
                        return marker;
                    }
                }
            }
            return null;
        }

        public static ScriptableGameObject FindBottleableInteractableNearby(Vector2 centre, bool Enclosed)
        {
            // Uses a fixed 100-pixel radius and returns the first object that CanPutInBottle
            // accepts for the given enclosure.
            foreach (ScriptableGameObject gobject in currentMap.GameObjects)
            {
                if (gobject.CanPutInBottle(Enclosed))
                {
                    if (Vector2.Distance(gobject.Location.Center.ToVector2(), centre) < 100)
                    {
                        return gobject;
                    }
                }
            }
            return null;
        }


        internal static InteractableObject FindFillableNearby(Vector2 centre)
        {
            // Uses a fixed 100-pixel radius and returns the first interactable that reports it can
            // be filled.
            foreach (ScriptableGameObject gobject in currentMap.GameObjects)
            {
                InteractableObject marker = gobject as InteractableObject;
                if (marker != null && marker.CanFill())
                {
                    if (Vector2.Distance(gobject.Location.Center.ToVector2(), centre) < 100)
                    {
                        return marker;
                    }
                }
            }
            return null;
        }

        public override void Update(GameTime gameTime, BaseGame game)
        {
            // Shared state, banners, scripts and sound run every frame; after them a restart, the
            // slider and the demo intro each return early, the end screen replaces play, and
            // normal play runs otherwise.
            UpdateSharedState(gameTime);
            ScreenBannerManager.Update();
            
            scriptManager.Update();

            SoundManager.Update();

            // A restart rebuilds the demo from scratch and skips the rest of this frame.
            if (GameRestart)
            {
                SimManager.ClearSims();
                SetupForDemo(game);
                GameRestart = false;
                return;
            }

            if (TimeOfDaySlider)
            {
                TimeOfDaySliderUpdate();
                return;
            }

            if (DemoScreenEntry)
            {
                GetOnscreenExtents();
                // Any confirm input counts: pad A, Space, the A or E key, or a mouse click. The
                // first press moves from the logo to the intro text, the second starts the fade-in
                // script.
                if (BaseGame.WasButtonPressed(Buttons.A, 0) || BaseGame.WasKeyPressed(Keys.Space, false) || BaseGame.WasKeyPressed(Keys.A, false) || BaseGame.WasKeyPressed(Keys.E, false) || BaseGame.mouseInput.mouseRightClickedOnScreen || BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    if (DemoIntroTextShown)
                    {
                        // In debug, holding Shift sets FadeInStart to 0 so the fade-in script is
                        // never loaded; with no script running, the next block ends the intro on
                        // the same frame.
                        if (BaseGame.IsShiftDown() && BaseGame.EnableDebug)
                        {
                            SetupAmbient();
                            FadeInStart = 0;
                        }
                        if (FadeInStart == -1)
                        {
                            FadeInStart = (double)BaseGame.gametime.TotalGameTime.TotalSeconds;
                            scriptManager.LoadScriptToCurrent("DemoIntroFadeIn");
                            SetupAmbient();//Needed to kickstart music otherwise it doesn't play
                        }
                    }
                    else
                    {
                        DemoIntroTextShown = true;
                    }
                }
                // Once the fade-in has started, the world updates under the script; when the
                // script ends, the player wakes, moves 50 pixels left and 20 up, and turns toward
                // a point one unit left of its facing.
                if (FadeInStart != -1)
                {
                    if (scriptManager.NoScriptRunning)
                    {
                        DemoScreenEntry = false;
                        player.StopSleeping();
                        player.MovementComp.SetPosition(player.MovementComp.Location.X - 50, player.MovementComp.Location.Y - 20);
                        player.MovementComp.TurnToFaceObject(player.MovementComp.FacingDirection + new Vector2(-1, 0));
                        // With Shift held under an attached debugger, the father intro is marked
                        // done, the house is unblocked, tasks are assigned and a fishing rod slot
                        // is added.
                        if (BaseGame.IsShiftDown() && System.Diagnostics.Debugger.IsAttached)
                        {
                            ScriptSim_NPC.FinishedFatherIntro = true;
                            ToggleBlockage(false);
                            player.AssignTasks();
                            player.buttonSlots.TryToAddCustomSlot("Fishing Rod");
                        }
                    }
                    else
                    {
                        UpdateGameObjects();
                        SortDrawnObjects();
                        player.SleepingSetup();
                        weather.Update();
                        pengine.Update(gameTime);
                    }
                }
                return;
            }

            // The demo ends when the day counter passes DaysInDemo: the day's tasks are rewarded
            // and cleared and the end screen takes over.
            if (CURRENT_DAY > DaysInDemo && DemoMode)
            {
                player.ptm.RewardAndClearTasksForDay();
                //End of demo
                BaseGame.ShowMouseCursor = true;
                DemoEndScreen = true;
            }

            if (DemoEndScreen)
            {
                // Quit and restart accept pad, keyboard or a click in the matching button; the
                // three link buttons hand their targets to the operating system shell.
                if (BaseGame.WasButtonPressed(Buttons.B, 0) || BaseGame.WasButtonPressed(Buttons.Back, 0) || BaseGame.WasKeyPressed(Keys.Escape, false) || BaseGame.WasKeyPressed(Keys.B, false) || HasClickedInRectangle(quitBtn))
                {
                    QuitGame();
                }
                if (BaseGame.WasButtonPressed(Buttons.A, 0) || BaseGame.WasButtonPressed(Buttons.Start, 0) || BaseGame.WasKeyPressed(Keys.Enter, false) || BaseGame.mouseInput.mouseRightClicked || HasClickedInRectangle(restartBtn))
                {
                    RestartGame();
                }
                if (HasClickedInRectangle(twitter))
                {
                    System.Diagnostics.Process.Start("https://social.example/studio");

                }
                if (HasClickedInRectangle(website))
                {
                    System.Diagnostics.Process.Start("https://studio.example/game");
                }
                if (HasClickedInRectangle(email))
                {
                            var info = new System.Diagnostics.ProcessStartInfo("mailto:feedback@studio.example?subject=Feedback")
                            {
                                UseShellExecute = true
                            };
                            System.Diagnostics.Process.Start(info);
                
                }
            }
            else
            {
                // Times the normal-play update; the result is stored in PlayGameUpdateTime and
                // shown in the debug overlay.
                System.Diagnostics.Stopwatch test = new System.Diagnostics.Stopwatch();
                test.Start();
                pengine.Update(gameTime);
                CurrentInterior = null;

                // During a level change only the wipe and the tile extents update, so the player,
                // objects and sims are frozen until LoadMapUpdate finishes.
                if (levelTransitioning)
                {
                    LoadMapUpdate();
                    GetOnscreenExtents();
                    return;
                }

                base.Update(gameTime, game);

                // Start or Escape toggles the options screen, except in freecam; opening it moves
                // the mouse to the window centre by the difference from its current position.
                if (BaseGame.WasButtonPressed(Buttons.Start, 0) || BaseGame.WasKeyPressed(Keys.Escape, false))
                {
                    if (!player.Freecam)
                    {
                        if (showOptions)
                        {
                            ResumeGame();

                        }
                        else
                        {
                            showOptions = true;
                            BaseGame.mouseInput.FakeMouseMove(new Vector2(BaseGame.GameWindowWidth / 2 - BaseGame.mouseInput.MousePosition.X, BaseGame.GameWindowHeight / 2 - BaseGame.mouseInput.MousePosition.Y));
                        }
                    }
                }
                if (showOptions)
                {
                    optionsScreen.Update(game);
                }
                else
                {
                    // Debug-only keys: the stick clicks toggle debug and collision drawing, and
                    // the others select or sicken the targeted sim or give the player one brass.
                    if (BaseGame.EnableDebug)
                    {
                        if (BaseGame.WasButtonPressed(Buttons.LeftStick, 0))
                        {
                            GameStatePlayGame.DrawDebug = !GameStatePlayGame.DrawDebug;
                        }

                        if (BaseGame.WasButtonPressed(Buttons.RightStick, 0))
                        {
                            GameStatePlayGame.DrawCollision = !GameStatePlayGame.DrawCollision;
                        }

                        if (BaseGame.WasKeyPressed(Keys.OemQuestion, false) && player != null && player.TargetedSim != null)
                        {
                            selectedSim = player.TargetedSim;
                        }

                        if (BaseGame.WasKeyPressed(Keys.OemTilde, false) && player != null && player.TargetedSim != null)
                        {
                            player.TargetedSim.GiveIllness();
                        }

                        if (BaseGame.WasKeyPressed(Keys.OemQuotes, false))
                        {
                            player.ChangeBrass(1);
                        }
                    }

                    // && binds tighter than ||, so the hour advances either on a debug plus-key
                    // press or when the player is in free move and a full SECONDS_IN_HOUR_GAMETIME
                    // has passed since the hour began; in any other player mode the clock stands
                    // still.
                    if (BaseGame.EnableDebug && BaseGame.WasKeyPressed(Keys.OemPlus, false) ||
                        player.IsPlayerMode(PlayerMode.FreeMove) &&
                        StartHourTime + SECONDS_IN_HOUR_GAMETIME < gameTime.TotalGameTime.TotalSeconds)
                    {
                        // Shift with the plus key skips to the next day through AddDay instead of
                        // adding one hour.
                        if (BaseGame.EnableDebug && BaseGame.WasKeyPressed(Keys.OemPlus, false) && BaseGame.IsShiftDown())
                        {
                            AddDay();
                            HourChanged = true;
                        }
                        else
                        {
                            AddHour();
                            HourChanged = true;
                            // Outside the demo, a banner that waits for any key puts the player
                            // into the read mode.
                            if (!DemoMode && ScreenBannerManager.IsShowingAnyKeyDismiss)
                            {
                                player.SetTempPlayerMode(PlayerMode.AnyKeyDismissRead);
                            }
                        }
                    }
                    else
                    {
                        // Both flags last only for the frame in which the change happened.
                        HourChanged = false;
                        DayChanged = false;
                    }

                    // The forced sleep has two steps: after TIME_BEFORE_SLEEP_ANIM seconds the
                    // player lies down and is held in place, and after TIME_BEFORE_SLEEP seconds
                    // the clock runs to morning and the wake fade begins.
                    if (StartSleepSequence != -1)
                    {
                        if ((double)(BaseGame.gametime.TotalGameTime.TotalSeconds - StartSleepSequence) > TIME_BEFORE_SLEEP)//enough time has passed to force sleep time
                        {
                            // Only on this named map is the player moved into a bed, the first
                            // free one left of x 5000, and the fae state and glow cleared.
                            if (currentMap.MapName == "Willowdown Farm")
                            {
                                InteractableObject sleeppoint = FindPlayerSleepPoint();
                                if (sleeppoint != null)
                                {
                                    player.MovementComp.SetPosition(sleeppoint.Location.X, sleeppoint.Location.Y);//put player in bed
                                    InFaeArea = false;
                                    weather.GlowyStuff = false;
                                }
                            }
                            // Advances an hour at a time through ChangeTime so every object sees
                            // each hour; from hour 23 that is seven steps to hour 6.
                            while (TimeOfDay != PLAYER_DAY_START)
                            {
                                ChangeTime(1);
                            }

                            StartSleepSequence = -1;
                            WakeSequence = (double)BaseGame.gametime.TotalGameTime.TotalSeconds;
                        }
                        else if ((double)(BaseGame.gametime.TotalGameTime.TotalSeconds - StartSleepSequence) > TIME_BEFORE_SLEEP_ANIM)
                        {
                            player.StartSleeping();
                            player.SetPlayerMode(PlayerMode.StuckOnSpot);
                        }
                    }

                    // On an hour change, night spawns run while IsDark holds, from 19 to 4 with
                    // the defaults, and day spawns otherwise.
                    if (HourChanged && IsDark())
                    {
                        SimManager.SpawnNightStuff(false);
                    }
                    else if (HourChanged && !IsDark())
                    {
                        SimManager.SpawnDayStuff(false);
                    }

                    // Per-frame order: reset pickup, update objects, clear the event list, then
                    // update the player; AI follows, and the task manager then reads the events
                    // logged since the clear.
                    player.ResetPickup();
                    UpdateGameObjects();
                    player.eventsController.ClearEvents();
                    player.Update();
                    if (!DisableAI)
                    {
                        AStar.Update();
                        // With SelectedSimUpdateOnly on and a sim selected, only that sim updates;
                        // otherwise every sim does.
                        if (!SelectedSimUpdateOnly || selectedSim == null)
                        {
                            SimManager.SimUpdate();
                        }
                        else
                        {
                            selectedSim.Update();
                        }
                    }
                    player.ptm.Update(player.eventsController);
                    weather.Update();
                    if (DayChanged)
                    {
                        UpdateObjectsForDayChange();
                    }
                    // Tile animation, sorting and extents come last so this frame's draw uses the
                    // updated positions.
                    AnimateTiles();
                    SortDrawnObjects();
                    GetOnscreenExtents();
                    test.Stop();
                    PlayGameUpdateTime = test.Elapsed.TotalMilliseconds;
                }
            }
        }

        protected static bool HasClickedInRectangle(Rectangle location)
        {
            // True on a left click or pad A while the mouse lies inside location.
            return (BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed(Buttons.A, 0)) && location.Intersects(BaseGame.mouseInput.MousePosition);
        }

        private static void TimeOfDaySliderUpdate()
        {
            // Left and right step the hour, wrapping 0 to 23 and back; Escape closes the slider.
            if (BaseGame.WasKeyPressed(Keys.Left, false))
            {
                TimeOfDay--;
                if (TimeOfDay < 0)
                {
                    TimeOfDay = HOURS_IN_DAY - 1;
                }
            }
            else if (BaseGame.WasKeyPressed(Keys.Right, false))
            {
                TimeOfDay++;
                if (TimeOfDay >= HOURS_IN_DAY)
                {
                    TimeOfDay = 0;
                }
            }
            if (BaseGame.WasKeyPressed(Keys.Escape, false))
            {
                TimeOfDaySlider = false;
            }
        }

        /// <summary>
        /// DemoScreenEntry holds play at the logo and intro screens; DemoIntroTextShown marks that
        /// the first press has moved past the logo.
        /// </summary>
        bool DemoScreenEntry = false;
        bool DemoIntroTextShown = false;

        public static void SetupAmbient()
        {
            // The first call finds both loops by file name; the trailing dot keeps the day name
            // from matching the night file, and a later match replaces an earlier one. The day
            // loop starts at 0.3 volume and the night loop is only prepared; later calls just
            // restart the day loop if it has stopped.
            if (ambient == null)
            {
                int soundIdx = -1;
                for (int i = 0; i < BaseGame.soundeffects.Count; ++i)
                {
                    if (BaseGame.soundeffects[i].FilePath.Contains(Path.DirectorySeparatorChar + "farmambient."))
                    {
                        soundIdx = i;
                        ambient = BaseGame.soundeffects[soundIdx].SFX.CreateInstance();
                    }
                    if (BaseGame.soundeffects[i].FilePath.Contains(Path.DirectorySeparatorChar + "farmambientnight."))
                    {
                        soundIdx = i;
                        nightAmbient = BaseGame.soundeffects[soundIdx].SFX.CreateInstance();
                    }
                }
                if (ambient != null)
                {
                    ambient.IsLooped = true;
                    ambient.Volume = 0.3f;
                    ambient.Play();
                }
                if (nightAmbient != null)
                {
                    nightAmbient.IsLooped = true;
                    nightAmbient.Volume = 0.3f;
                }
            }
            else if (ambient.State == SoundState.Stopped)
            {
                ambient.Play();
            }
        }

        private void UpdateObjectsForDayChange()
        {
            // Current-map objects react only when Updateable, while remembered objects on other
            // levels always react.
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i].Updateable)
                {
                    currentMap.GameObjects[i].ReactToDayChange();
                }
            }

            //Not on the screen
            foreach (KeyValuePair<int, List<ScriptableGameObject>> kvp in RememberedGameObjectsPerLevel)
            {
                if (kvp.Key != GetCurrentMapID())
                {
                    foreach (ScriptableGameObject gameobj in kvp.Value)
                    {
                        gameobj.ReactToDayChange();
                    }
                }
            }
        }

        protected void UpdateGameObjects()
        {
            // Projectiles and scenery are walked backward so RemoveAt does not skip the next
            // entry. Projectile hits go through CheckForHits with damage on, excluding the
            // projectile's parent.
            for (int p = Projectiles.Count - 1; p >= 0; p--)
            {
                Projectiles[p].Update();

                if (CheckForHits(Projectiles[p].ProjectilePosition, Projectiles[p].FacingDirection, Projectiles[p].parent, true, false))
                {
                    Projectiles[p].HitSomething();
                }
                if (!Projectiles[p].IsMoving)
                {
                    Projectiles.RemoveAt(p);
                }
            }

            for (int i = movingScenery.Count - 1; i >= 0; i--)
            {
                movingScenery[i].Update();
                if (movingScenery[i].Dead)
                {
                    movingScenery.RemoveAt(i);
                }
            }

            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i].Updateable)
                {
                    currentMap.GameObjects[i].Update();
                }
            }

            // Touching an open level link starts a level change; Update skips this method during
            // the wipe, so the change is not requested again while it runs.
            for (int i = 0; i < Overview.mouseoverMap.LevelLinks.Count; ++i)
            {
                if (Overview.mouseoverMap.LevelLinks[i] != null && player.MovementComp.Collision.Intersects(Overview.mouseoverMap.LevelLinks[i].Location))
                {
                    HandlePlayerLevelExit(Overview.mouseoverMap.LevelLinks[i]);
                }
            }

            for (int i = 0; i < currentMap.DynamicGameObjects.Count; ++i)
            {
                if (currentMap.DynamicGameObjects[i].Updateable)
                {
                    currentMap.DynamicGameObjects[i].Update();
                }
            }
        }

        protected void AnimateTiles()
        {
            // Every FRAMES_BETWEEN_TILE_ANIMATE calls, each tile on layers 0 to 3 is swapped for
            // its mapped next ID. Each cell is looked up once per step, so a tile moves exactly
            // one place in its cycle, and a three-step cycle returns after 3 × 36 = 108 calls.
            AnimateCount--;
            if (AnimateCount <= 0)
            {
                AnimateCount = FRAMES_BETWEEN_TILE_ANIMATE;
                for (int layer = 0; layer < 4; layer++)
                {
                    for (int y = 0; y < currentMap.MapHeight; y++)
                    {
                        for (int x = 0; x < currentMap.MapWidth; x++)
                        {
                            if (AnimatedTiles.ContainsKey(currentMap.grid[y, x, layer].tileID))
                            {
                                currentMap.grid[y, x, layer].tileID = AnimatedTiles[currentMap.grid[y, x, layer].tileID];
                            }
                        }
                    }
                }
            }
        }

        internal void SortDrawnObjects()
        {
            // Static objects are taken only when on screen, dynamic objects always, and sims only
            // when active and on screen; layer 3 goes to the flying list. Extra objects are added
            // for this frame only, then the player.
            DrawObjects.Clear();
            FlyingDrawObjects.Clear();
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i].IsOnScreen())
                {
                    if (currentMap.GameObjects[i].GetLayer() == 3)
                    {
                        FlyingDrawObjects.Add(currentMap.GameObjects[i]);
                    }
                    else
                    {
                        DrawObjects.Add(currentMap.GameObjects[i]);
                    }
                }
            }
            DrawObjects.AddRange(currentMap.DynamicGameObjects);

            foreach (ScriptSimBase sim in SimManager.GetAllSims())
            {
                if (sim.Active && sim.IsOnScreen())
                {
                    if (sim.GetLayer() == 3)
                    {
                        FlyingDrawObjects.Add(sim);
                    }
                    else
                    {
                        DrawObjects.Add(sim);
                    }
                }
            }

            DrawObjects.AddRange(extraDrawObjects);
            extraDrawObjects.Clear();
            DrawObjects.Add(player);
            // Sorted by layer, then GetMaxHeight, then GetAddress; List.Sort is not stable, so the
            // last key keeps equal objects from swapping draw order between frames.
            DrawObjects.Sort((setA, setB) =>
            {
                if (setA.GetLayer() == setB.GetLayer())
                {
                    int result = setA.GetMaxHeight().CompareTo(setB.GetMaxHeight());
                    if (result == 0)
                    {
                        return setA.GetAddress().CompareTo(setB.GetAddress());
                    }
                    return result;
                }
                return setA.GetLayer().CompareTo(setB.GetLayer());
            });
        }

        internal static void AddDebris(Rectangle projectilePosition, float rotation, int spriteIdx, bool centreOrigin = false)
        {
            currentMap.AddDebris(projectilePosition, rotation, spriteIdx, centreOrigin);
        }

        private void AddDay()
        {
            // Sets the hour to 23 and adds one, so AddHour wraps to hour 0 of the next day with
            // all its midnight rules.
            TimeOfDay = HOURS_IN_DAY - 1;
            StartHourTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
            AddHour();
        }

        public static void ToggleAmbientFromTimeOfDay()
        {
            // Cross-fades over 2 seconds to the day or night loop at 0.3 volume when the right one
            // is not playing or is still fading; in fae areas nothing changes.
            if (!InFaeArea)
            {
                if (!IsNight())
                {
                    if (ambient.State != SoundState.Playing || SoundManager.IsSoundFading(ambient))
                    {
                        SoundManager.FadeOutSound(nightAmbient, 2.0f);
                        SoundManager.FadeInSound(ambient, 2, 0.3f);
                    }
                }
                else
                {
                    if (nightAmbient.State != SoundState.Playing || SoundManager.IsSoundFading(nightAmbient))
                    {
                        SoundManager.FadeOutSound(ambient, 2.0f);
                        SoundManager.FadeInSound(nightAmbient, 2, 0.3f);
                    }
                }
            }
        }

        /// <summary>
        /// Advances the clock by one hour and runs the hourly rules in a fixed order: rain roll,
        /// new-day setup, bedtime checks, ambient swap, then the midnight wrap. It does nothing
        /// when the time is fixed, or in demo mode until the house blockage has been lifted, unless
        /// forced (a scene skipping time forward).
        /// </summary>
        internal static void AddHour(bool force = false)
        {    
            if (FixedTimeOfDay && !force)
            {
                return;
            }

            if (!CanLeaveHouse && DemoMode && !force)
            {
                return;
            }
            // StartHourTime restarts the minute count, and OnNewHour subscribers hear each added
            // hour.
            TimeOfDay++;
            StartHourTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
            OnNewHour?.Invoke();

            // With ChanceOfRain 40, rain starts on 40% of hours; once it starts, the chance stays
            // 0 until the next PlayerNewDay. A shower stops with a 1-in-5 chance each later hour.
            if (BaseGame.randgenerator.Next(100) < ChanceOfRain)
            {
                weather.StartRain();
                ChanceOfRain = 0;
            }
            else if (weather.IsRaining && BaseGame.randgenerator.Next(5) < 1)
            {
                weather.StopRain();
            }

            // Checked before the midnight wrap, so reaching hour 6 from 5 runs the new day's
            // setup.
            if (TimeOfDay == PLAYER_DAY_START)
            {
                PlayerNewDay();
            }

            // Only hour 24, just before the wrap, is above the default bedtime of 23, and the
            // event is logged only when bedtime has been changed from the default.
            if (TimeOfDay > PLAYER_DEFAULT_BEDTIME && PLAYER_BEDTIME != PLAYER_DEFAULT_BEDTIME)
            {
                player.eventsController.Add(EventType.LATE_NIGHT);
            }

            // In demo mode the yawn comes one hour before bedtime and the forced sleep starts at
            // bedtime.
            if (TimeOfDay == PLAYER_BEDTIME - 1 && DemoMode)
            {
                BaseGame.AddTempText("<Yawn> Feeling Sleepy", Color.Black, player.MovementComp.Centre - BaseGame.PixelWindowRect.Location.ToVector2(), 3);
                SoundManager.PlaySound("Yawn");
            }

            if (TimeOfDay == PLAYER_BEDTIME && DemoMode)
            {
                player.TidyUpForceSleep();
                ForceSleepToNewDay();
            }

            ToggleAmbientFromTimeOfDay();

            // Rollover example: day 20 of season 4 at hour 23 becomes hour 0 of day 1, season 1,
            // of the next year, with a banner for each step.
            if (TimeOfDay >= HOURS_IN_DAY)
            {
                TimeOfDay = 0;
                CURRENT_DAY = CURRENT_DAY + 1;
                DayChanged = true;
                if (CURRENT_DAY > DAYS_IN_SEASON)
                {
                    CURRENT_DAY = 1;
                    CURRENT_SEASON = CURRENT_SEASON + 1;
                    BaseGame.AddBanner("Start of Season: " + CURRENT_SEASON);
                    if (CURRENT_SEASON > SEASONS_IN_YEAR)
                    {
                        CURRENT_SEASON = 1;
                        CURRENT_YEAR = CURRENT_YEAR + 1;
                        BaseGame.AddBanner("Start of Year: " + CURRENT_YEAR);
                    }
                }
            }
        }

        private static void ForceSleepToNewDay()
        {
            // Only starts the timer; Update runs the sleep steps from it.
            StartSleepSequence = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        private static void PlayerNewDay()
        {
            // Morning setup: debris cleared, dig spots and destructibles re-picked, the day's rain
            // chance set, dead pigs revived, NPC day changes run, then the day is announced.
            currentMap.CleanupDebris();

            digspotMgr.ChooseDigSpots();

            destructmgr.ChooseDestructibles();

            if (RAIN_CHANCE_PER_DAY.Length > CURRENT_DAY -1 )
            {
                ChanceOfRain = RAIN_CHANCE_PER_DAY[CURRENT_DAY - 1];
            }
            else
            {
                ChanceOfRain = BaseGame.randgenerator.Next(100);
            }

            int deadAnimals = 0;

            for (int i = 0; i < SimManager.PermanentSims.Count; ++i)
            {
                ScriptSim_Animal animal = SimManager.PermanentSims[i] as ScriptSim_Animal;
                if (animal != null && animal.animalType == AnimalType.Pig && animal.Dead)
                {
                    deadAnimals++;
                    animal.ReviveAndReturnHome();
                }

                ScriptSim_NPC npc = SimManager.PermanentSims[i] as ScriptSim_NPC;
                // On FATHER_ILL_DAY the first permanent NPC whose Script is not ScriptedTrader
                // falls ill, once per run.
                if (npc != null && npc.Script != "ScriptedTrader" && !MadeDadIll && CURRENT_DAY == FATHER_ILL_DAY)
                {
                    MadeDadIll = true;
                    npc.GiveIllness();
                }
                if(npc != null)
                {
                    npc.NewDay();
                }
            }

            // The penalty needs exactly three dead pigs; two or four cost nothing.
            if (deadAnimals == 3)
            {
                BaseGame.AddBanner("Removed 1 brass for too many dead pigs", Color.Red);
                player.ChangeBrass(-1);
            }

            // Bedtime returns to the default and any pending forced sleep is cancelled.
            PLAYER_BEDTIME = PLAYER_DEFAULT_BEDTIME;
            StartSleepSequence = -1;

            player.NewDay();

            ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "Day " + CURRENT_DAY, "Weather is expected to mostly be sunny with a " + ChanceOfRain + "% chance of rain\n\n" + player.ptm.GetNewDayString());
        }

        internal static void HandlePlayerLevelExit(ScriptObject_LevelExit exit)
        {
            // Closed exits and null do nothing.
            if (exit != null && exit.Open)
            {
                PrepareToLoadMap(exit.DestinationLevel, exit.DestinationMarker);
            }
        }

        public static PickupableObject CheckForNearbyAvailableObject(Rectangle location, int range, PickupType type)
        {
            // Wraps the single type as the check for the overload below.
            return CheckForNearbyAvailableObject(location, range, t => t == type);
        }

        /// <summary>
        /// The first edible pickup within range whose type passes the check.
        /// </summary>
        public static PickupableObject CheckForNearbyAvailableObject(Rectangle location, int range, PreferredTypeCheck preferredType)
        {
            // Ranges are square, measured from the top-left corners with strict less-than: range
            // 64 accepts a pickup 63 pixels away on each axis. Pickups on a tile with collision
            // are skipped, and the first in list order wins.
            if (DrawDebug)
            {
                Checks.Add(new Rectangle(location.X - range, location.Y - range, range * 2, range * 2));
            }

            for (int i = 0; i < currentMap.DynamicGameObjects.Count; ++i)
            {        
                if (currentMap.DynamicGameObjects[i] is PickupableObject)
                {
                    PickupableObject pickup = currentMap.DynamicGameObjects[i] as PickupableObject;
                    if (preferredType(pickup.pickupType) && pickup.CanSomeoneEat && Math.Abs(location.X - currentMap.DynamicGameObjects[i].Location.X) < range && Math.Abs(location.Y - currentMap.DynamicGameObjects[i].Location.Y) < range && !currentMap.DoesPositionHaveCollision(currentMap.DynamicGameObjects[i].Location.Location, 0))
                    {
                        return pickup;
                    }
                }
            }
            return null;
        }

        public static GroundObject CheckForNearbySpill(Rectangle location, int range, SpillType spill)
        {
            // The same square test as for pickups, with no collision check.
            if (DrawDebug)
            {
                Checks.Add(new Rectangle(location.X - range, location.Y - range, range * 2, range * 2));
            }

            for (int i = 0; i < currentMap.DynamicGameObjects.Count; ++i)
            {
                if (currentMap.DynamicGameObjects[i] is GroundObject)
                {
                    GroundObject ground = (GroundObject)currentMap.DynamicGameObjects[i];
                    if (ground.type == spill && Math.Abs(location.X - currentMap.DynamicGameObjects[i].Location.X) < range && Math.Abs(location.Y - currentMap.DynamicGameObjects[i].Location.Y) < range)
                    {
                        return ground;
                    }
                }
            }
            return null;
        }

        internal static InteractableObject FindPlayerSleepPoint()
        {
            // First free bed left of x 5000 pixels; FindSleepPoint below drops that limit.
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i] is InteractableObject)
                {
                    InteractableObject interactable = currentMap.GameObjects[i] as InteractableObject;
                    if (interactable.type == InteractType.Bed && !interactable.Occupied && interactable.Location.X < 5000)
                    {
                        return interactable;
                    }
                }
            }
            return null;
        }

        internal static InteractableObject FindSleepPoint()
        {
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i] is InteractableObject)
                {
                    InteractableObject interactable = currentMap.GameObjects[i] as InteractableObject;
                    if (interactable.type == InteractType.Bed && !interactable.Occupied)
                    {
                        return interactable;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A free bed of the sim's home, null when there is none.
        /// </summary>
        internal static InteractableObject FindSleepPoint(ScriptSimBase sim)
        {
            return currentMap.GameObjects.OfType<InteractableObject>().FirstOrDefault(bed => bed.type == InteractType.Bed && !bed.Occupied && bed.HomeID == sim.AssociatedHome);
        }

        /// <summary>
        /// A marker of the type for the home (or for no home, HomeID -1) that no other sim holds,
        /// null when there is none.
        /// </summary>
        private static ScriptObject_LevelMarker FindFreeMarker(MarkerType type, int homeID, ScriptSimBase sim, Func<ScriptObject_LevelMarker, bool> matches = null)
        {
            // A marker qualifies when it is active, of the type, belongs to the home or to none
            // (-1), is free or already held by this sim, and passes the extra check when one is
            // given.
            return currentMap.GameObjects.OfType<ScriptObject_LevelMarker>().FirstOrDefault(marker => marker.typeOfMarker == type && marker.Active
                && (marker.HomeID == homeID || marker.HomeID == -1) && (!marker.Occupied || marker.IsSimOccupying(sim)) && (matches == null || matches(marker)));
        }

        /// <summary>
        /// A free work marker of the sim's home of the work type, which a marker keeps in
        /// CustomData (-1 for General).
        /// </summary>
        internal static ScriptObject_LevelMarker FindWorkPoint(ScriptSimBase sim, WorkMarkerType workType = WorkMarkerType.General)
        {
            return FindFreeMarker(MarkerType.WORK, sim.AssociatedHome, sim, marker => (marker.CustomData == -1 ? WorkMarkerType.General : (WorkMarkerType)marker.CustomData) == workType);
        }

        /// <summary>
        /// A free eating marker of the home (an inn's or a tavern's HomeID).
        /// </summary>
        internal static ScriptObject_LevelMarker FindEatPoint(int homeID)
        {
            return FindFreeMarker(MarkerType.EATING, homeID, null);
        }

        /// <summary>
        /// An eating marker of the sim's home: a free one with onlyFree, else any.
        /// </summary>
        internal static ScriptObject_LevelMarker FindEatPoint(ScriptSimBase sim, bool onlyFree)
        {
            // Without onlyFree, activity and occupancy are ignored and the first eating marker of
            // the home or of no home is returned.
            return onlyFree ? FindFreeMarker(MarkerType.EATING, sim.AssociatedHome, sim)
                : currentMap.GameObjects.OfType<ScriptObject_LevelMarker>().FirstOrDefault(marker => marker.typeOfMarker == MarkerType.EATING && (marker.HomeID == sim.AssociatedHome || marker.HomeID == -1));
        }

        internal static InteractableObject FindRandomLightNearby()
        {
            // Picks uniformly among every brazier on the map, whatever its distance.
            List<InteractableObject> interactables = new List<InteractableObject>();
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i] is InteractableObject)
                {
                    InteractableObject interactable = currentMap.GameObjects[i] as InteractableObject;
                    if (interactable.type == InteractType.Brazier)
                    {
                        interactables.Add(interactable);
                    }
                }
            }
            if (interactables.Count > 0)
            {
                return interactables[BaseGame.randgenerator.Next(interactables.Count)];
            }
            return null;
        }

        internal static InteractableObject FindPoopPoint(Rectangle location)
        {
            // Ignores location and returns the first outhouse on the map.
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i] is InteractableObject)
                {
                    InteractableObject interactable = currentMap.GameObjects[i] as InteractableObject;
                    if (interactable.type == InteractType.Outhouse)
                    {
                        return interactable;
                    }
                }
            }
            return null;
        }

        internal static ScriptObject_LevelMarker FindWorkPoint(Rectangle location)
        {
            // Ignores location and returns the first WORK marker, with no home, activity or
            // occupancy check.
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i] is ScriptObject_LevelMarker)
                {
                    ScriptObject_LevelMarker interactable = currentMap.GameObjects[i] as ScriptObject_LevelMarker;
                    if (interactable.typeOfMarker == MarkerType.WORK)
                    {
                        return interactable;
                    }
                }
            }
            return null;
        }

        internal static ScriptObject_LevelMarker FindEatPoint(Rectangle location)
        {
            // Ignores location and returns the first EATING marker, with no home, activity or
            // occupancy check.
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i] is ScriptObject_LevelMarker)
                {
                    ScriptObject_LevelMarker interactable = currentMap.GameObjects[i] as ScriptObject_LevelMarker;
                    if (interactable.typeOfMarker == MarkerType.EATING)
                    {
                        return interactable;
                    }
                }
            }
            return null;
        }

        public ScriptableGameObject CheckForHookedObject(Rectangle projectilePosition)
        {
            // Checked in order: dynamic pickups and fish, then static simple pickups, then NPC
            // wigs; a hooked wig is pulled off and a new loot item with ID 20 is returned in its
            // place.
            for (int i = 0; i < currentMap.DynamicGameObjects.Count; ++i)
            {
                if (currentMap.DynamicGameObjects[i] is PickupableObject || currentMap.DynamicGameObjects[i] is GameObject_Fish)
                {
                    if (currentMap.DynamicGameObjects[i].CollidesWith(projectilePosition))
                    {
                        return currentMap.DynamicGameObjects[i];
                    }
                }
            }
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i] is SimplePickupableObject)
                {
                    if (currentMap.GameObjects[i].CollidesWith(projectilePosition))
                    {
                        return currentMap.GameObjects[i];
                    }
                }
            }

            for (int i = 0; i < SimManager.PermanentSims.Count; ++i)
            {
                ScriptSim_NPC npc = SimManager.PermanentSims[i] as ScriptSim_NPC;
                if (npc != null && npc.HasWig)
                {
                    if (npc.HookableAbsolutePosition.Intersects(projectilePosition))
                    {
                        npc.PulledWigOff();
                        return LootManager.GetNewPickupableBasedOnID(20);
                    }
                }
            }
            return null;
        }

        public ScriptableGameObject CheckForHookedFish(Rectangle projectilePosition)
        {
            // Only dynamic fish are tested; the first one colliding with the area is returned.
            for (int i = 0; i < currentMap.DynamicGameObjects.Count; ++i)
            {
                if (currentMap.DynamicGameObjects[i] is GameObject_Fish)
                {
                    if (currentMap.DynamicGameObjects[i].CollidesWith(projectilePosition))
                    {
                        return currentMap.DynamicGameObjects[i];
                    }
                }
            }

            return null;
        }

        internal static void PrepareToLoadMap(string destinationLevel, string destinationMarker)
        {
            // A null map for an unknown name leaves everything else unchanged and no transition
            // starts.
            newmap = Overview.GetMap(destinationLevel);

            if (newmap != null)
            {
                // Fish are removed from the destination's dynamic objects before arrival, walking
                // backward so RemoveAt leaves the rest in place.
                for (int i = newmap.DynamicGameObjects.Count - 1; i >= 0; i--)
                {
                    if (newmap.DynamicGameObjects[i] is GameObject_Fish)
                    {
                        newmap.DynamicGameObjects.RemoveAt(i);
                    }
                }

                levelTransitioning = true;
                transitionStart = (double)BaseGame.gametime.TotalGameTime.TotalSeconds;
                // gamemarker is the arrival point in pixels; LoadMapUpdate turns it into tile
                // coordinates.
                gamemarker = Overview.GetSelectableMap(destinationLevel).GetInLevelLinkPosition(destinationMarker, out _);
                Overview.mouseoverMap = Overview.GetSelectableMap(destinationLevel);

                levelTransitionRects.Clear();
                // All four wipe rectangles start with zero size at the player's screen position.
                levelTransitionRects.Add(new Rectangle((int)player.MovementComp.Centre.X - BaseGame.PixelWindowRect.X, (int)player.MovementComp.Centre.Y - BaseGame.PixelWindowRect.Y, 0, 0));
                levelTransitionRects.Add(new Rectangle((int)player.MovementComp.Centre.X - BaseGame.PixelWindowRect.X, (int)player.MovementComp.Centre.Y - BaseGame.PixelWindowRect.Y, 0, 0));
                levelTransitionRects.Add(new Rectangle((int)player.MovementComp.Centre.X - BaseGame.PixelWindowRect.X, (int)player.MovementComp.Centre.Y - BaseGame.PixelWindowRect.Y, 0, 0));
                levelTransitionRects.Add(new Rectangle((int)player.MovementComp.Centre.X - BaseGame.PixelWindowRect.X, (int)player.MovementComp.Centre.Y - BaseGame.PixelWindowRect.Y, 0, 0));
            }
        }

        /// <summary>
        /// The level change that scenes and scripts ask for: with no marker the player arrives at
        /// destinationPosition (pixels; Point.Zero keeps the level's default), and showArrivalBanner
        /// names the level on arrival. This version draws its one level wipe whatever the transition,
        /// and does not act on fromLevelExit, exitDirection or instant.
        /// </summary>
        internal static void PrepareToLoadMap(string destinationLevel, string destinationMarker, Point destinationPosition, bool showArrivalBanner, bool fromLevelExit, Renderer.Transitions transition = Renderer.Transitions.WIPE_LEFT_TO_RIGHT, int exitDirection = -1, bool instant = false)
        {
            PrepareToLoadMap(destinationLevel, destinationMarker);
            // A position replaces the marker's point only when no marker is named and the position
            // is not Point.Zero.
            if (newmap != null && string.IsNullOrEmpty(destinationMarker) && destinationPosition != Point.Zero)
            {
                gamemarker = destinationPosition;
            }
            hideArrivalBanner = !showArrivalBanner;
        }

        private static bool hideArrivalBanner;
        internal static TopDownMap newmap;
        internal static Point gamemarker;
        protected void LoadMapUpdate()
        {
            // Phases by elapsed time since transitionStart: up to TIME_TO_COVER_LEVEL the
            // rectangles grow each frame, then the map swaps once and four screen halves slide
            // off, and after both durations the banner shows and the transition ends.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > transitionStart + TIME_TO_COVER_LEVEL + TIME_TO_REVEAL_LEVEL)
            {
                if (!hideArrivalBanner)
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Entering...", currentMap.MapName + "!");
                hideArrivalBanner = false;
                levelTransitioning = false;
            }
            else if (BaseGame.gametime.TotalGameTime.TotalSeconds > transitionStart + TIME_TO_COVER_LEVEL)
            {
                // The swap runs once: map, sims, objects, player placement, followers and spawns,
                // then the camera window and draw list are refreshed before the reveal.
                if (currentMap != newmap)
                {
                    currentMap = newmap;
                    SimManager.ActivateSimBasedOnLevel();
                    LoadMapStuff();
                    GoToTileCoords(gamemarker.X / currentMap.actualTileSize, gamemarker.Y / currentMap.actualTileSize);
                    SimManager.HandleLevelFollowingSim();

                    if (IsDark())
                    {
                        SimManager.SpawnNightStuff(true);
                    }
                    else
                    {
                        SimManager.SpawnDayStuff(true);
                    }

                    BaseGame.UpdatePixelWindow();
                    SortDrawnObjects();

                    // The rectangles become the right, bottom, top and left halves of the screen;
                    // the slides below move them right, down, up and left.
                    levelTransitionRects[0] = new Rectangle(BaseGame.GameWindowWidth / 2, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight);
                    levelTransitionRects[1] = new Rectangle(0, BaseGame.GameWindowHeight / 2, BaseGame.GameWindowWidth, levelTransitionRects[1].Height);
                    levelTransitionRects[2] = new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight / 2);
                    levelTransitionRects[3] = new Rectangle(0, 0, BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight);
                }

                // Step per frame is the window width over TIME_TO_COVER_LEVEL × 100: 800 pixels
                // and 1 second give 8 pixels a frame.
                int xandi = (int)(BaseGame.GameWindowWidth / (TIME_TO_COVER_LEVEL * 100));
                levelTransitionRects[0] = new Rectangle(levelTransitionRects[0].X + xandi, levelTransitionRects[0].Y, levelTransitionRects[0].Width, levelTransitionRects[0].Height);
                levelTransitionRects[1] = new Rectangle(levelTransitionRects[1].X, levelTransitionRects[1].Y + xandi, levelTransitionRects[1].Width, levelTransitionRects[1].Height);
                levelTransitionRects[2] = new Rectangle(levelTransitionRects[2].X, levelTransitionRects[2].Y - xandi, levelTransitionRects[2].Width, levelTransitionRects[2].Height);
                levelTransitionRects[3] = new Rectangle(levelTransitionRects[3].X - xandi, levelTransitionRects[3].Y, levelTransitionRects[3].Width, levelTransitionRects[3].Height);
            }
            else
            {
                // The growing phase steps by the window width over TIME_TO_REVEAL_LEVEL × 100,
                // adding to both width and height and shifting the rectangles so they spread from
                // the player.
                int xandi = (int)(BaseGame.GameWindowWidth / (TIME_TO_REVEAL_LEVEL * 100));
                levelTransitionRects[0] = new Rectangle(levelTransitionRects[0].X, levelTransitionRects[0].Y, levelTransitionRects[0].Width + xandi, levelTransitionRects[0].Height + xandi);
                levelTransitionRects[1] = new Rectangle(levelTransitionRects[1].X - xandi, levelTransitionRects[1].Y, levelTransitionRects[1].Width + xandi, levelTransitionRects[1].Height + xandi);
                levelTransitionRects[2] = new Rectangle(levelTransitionRects[2].X, levelTransitionRects[2].Y - xandi, levelTransitionRects[2].Width + xandi, levelTransitionRects[2].Height + xandi);
                levelTransitionRects[3] = new Rectangle(levelTransitionRects[3].X - xandi, levelTransitionRects[3].Y - xandi, levelTransitionRects[3].Width + xandi, levelTransitionRects[3].Height + xandi);
            }
        }

        private void GoToTileCoords(int x, int y)
        {
            // Clamps to the map width and height and puts the camera centre and the player at that
            // tile's top-left pixel: a marker at (330, 650) with 32-pixel tiles lands on tile (10,
            // 20), pixel (320, 640).
            if (x > currentMap.MapWidth)
            {
                x = currentMap.MapWidth;
            }

            if (y > currentMap.MapHeight)
            {
                y = currentMap.MapHeight;
            }
            BaseGame.camera.SetNewMidPoint(x * currentMap.actualTileSize, y * currentMap.actualTileSize);
            player.MovementComp.SetPosition(x * currentMap.actualTileSize, y * currentMap.actualTileSize);
        }

        /// <summary>
        /// Visible tile range from GetOnscreenExtents, used by DrawSceneToLight; the bottom-right
        /// values may pass the map edge and are checked while drawing.
        /// </summary>
        int topleftOnscreenTileX;
        int topleftOnscreenTileY;
        int bottomrightOnscreenTileX;
        int bottomrightOnscreenTileY;
        protected void GetOnscreenExtents()
        {
            // Converts the camera's visible area to tile ranges, with one extra tile at the bottom
            // right for partly visible tiles: x 100 to 900 with 32-pixel tiles gives columns 3 to
            // 29.
            Rectangle onScreen = BaseGame.camera.GetVisibleArea();
            topleftOnscreenTileX = onScreen.X / currentMap.actualTileSize;
            topleftOnscreenTileY = onScreen.Y / currentMap.actualTileSize;
            bottomrightOnscreenTileX = (onScreen.X + onScreen.Width) / currentMap.actualTileSize + 1;
            bottomrightOnscreenTileY = (onScreen.Y + onScreen.Height) / currentMap.actualTileSize + 1;
        }

        public override void PrepForCameraMove()
        {
            // Refreshes the pixel window, tile range and draw list after the camera moves.
            BaseGame.UpdatePixelWindow();
            GetOnscreenExtents();
            SortDrawnObjects();
        }

        public override void Draw(GameTime gameTime, BaseGame game)
        {
            // Nothing is drawn here before the demo fade-in starts or on the end screen;
            // DrawOverlay covers both.
            if (DemoScreenEntry && FadeInStart == -1)
            {
                return;
            }
            if (DemoEndScreen)
            {
                return;
            }

            // With lighting off, the scene pass is run from here; object UI, debug and collision
            // outlines are drawn for every static object, not only visible ones.
            if (!game.UseLighting)
            {
                DrawSceneToLight(gameTime, game);
            }
            SimManager.DrawUIAndDebug(game);
            DrawFakeParticleScenery(game);
            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (DisplaySummaryInfo && IsObjectCloseToPlayer(currentMap.GameObjects[i], 250))
                {
                    currentMap.GameObjects[i].DrawSummaryInfo(game);
                }
                currentMap.GameObjects[i].DrawUI(game);
                if (DrawDebug)
                {
                    currentMap.GameObjects[i].DrawDebug(game);
                }
                if (DrawCollision)
                {
                    currentMap.GameObjects[i].DrawCollision(game);
                }
            }

            if (DrawDebug)
            {
                for (int i = 0; i < Checks.Count; ++i)
                {
                    game.DrawRectOutline(Color.Red, Checks[i]);
                }
                Checks.Clear();
            }
        }

        #region Lighting
        public override void DrawLighting(BaseGame game, int lightGroup)
        {
            // Fills the window with the tint, black at 0.9 indoors, then stamps each collected
            // light: plain lights are shifted from world to screen here, rotated ones were shifted
            // when added.
            if (IsInterior)
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.9f);
            }
            else if (InFaeArea)
            {
                // GetColorForTimeOfDay(20, 0) is exactly Sunset: hour 20 is in the evening band
                // and (20 − 18) × 60 / 120 = 1.
                game.DrawColoredRectangle(BaseGame.GameWindowRect, GetColorForTimeOfDay(20, 0));
            }
            else
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, GetColorForTimeOfDay(TimeOfDay, GetMinutesPassed()));
            }
            for (int i = 0; i < LightCount; ++i)
            {
                game.DrawBackgroundTexture(LIGHT_SOURCE_TEXTURE, new Rectangle(lightSources[i].X - BaseGame.PixelWindowRect.X, lightSources[i].Y - BaseGame.PixelWindowRect.Y, lightSources[i].Width, lightSources[i].Height), lightColors[i]);
            }
            for (int i = 0; i < RotatedLightCount; ++i)
            {
                game.DrawBackgroundTexture(LANTERN_SOURCE_TEXTURE, rotatedLightSources[i].CollisionRectangle, rotatedLightColors[i], rotatedLightSources[i].Rotation, new Vector2(BaseGame.backgroundtextures[LANTERN_SOURCE_TEXTURE].Texture.Width / 2, 0));
            }
            DrawNewLightSources();
        }
        #endregion

        public override void DrawSceneToLight(GameTime gameTime, BaseGame game)
        {
            if (DemoScreenEntry && FadeInStart == -1)
            {
                return;
            }
            if (DemoEndScreen)
            {
                return;
            }

            // Light counts restart each pass, so only lights added after this point are stamped by
            // DrawLighting.
            LightCount = 0;
            lightColors.Clear();

            RotatedLightCount = 0;
            rotatedLightColors.Clear();
            bool drawnMap = false;
            for (int layer = 0; layer < PanelLayer.LayerCount; layer++)
            {
                // Tiles are drawn layer by layer within the visible tile range, with the loops
                // stopping at the map edge.
                for (int y = Math.Max(0, topleftOnscreenTileY); y <= bottomrightOnscreenTileY; y++)
                {
                    if (y >= currentMap.MapHeight) break;
                    for (int x = Math.Max(0, topleftOnscreenTileX); x < currentMap.MapWidth; x++)
                    {
                        if (x > bottomrightOnscreenTileX) break;
                        if (currentMap.grid[y, x, layer].tileID > EditorTileState.INVALID_TILE)
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentMap.grid[y, x, layer].tileID), new Rectangle(x * currentMap.actualTileSize, y * currentMap.actualTileSize, currentMap.actualTileSize, currentMap.actualTileSize));
                        }

                        if (DrawCollision)
                        {
                            if (currentMap.layerDepthCollision[y, x, currentMap.GetLayerDepth(layer)] != -1)
                            {
                                Rectangle drawlocation = new Rectangle(x * currentMap.actualTileSize, y * currentMap.actualTileSize, currentMap.actualTileSize, currentMap.actualTileSize);
                                CollisionPicker.DrawCollisionForTile(game, drawlocation, currentMap.layerDepthCollision[y, x, currentMap.GetLayerDepth(layer)], 2);
                            }
                        }
                    }
                }

                // After the first layer whose next layer lies deeper than the player's depth, the
                // map and sorted objects are drawn, so they sit between tile layers; with
                // CurrentInterior set this split is skipped.
                if (drawnMap == false && CurrentInterior == null)
                {
                    if (currentMap.GetLayerDepth(layer + 1) > player.MovementComp.playerLayerDepth)
                    {
                        currentMap.Draw(game);
                        DrawGameObjectsRelative(game);
                        drawnMap = true;
                    }
                }
            }

            // When no layer was deeper than the player, the map and objects are drawn after all
            // tile layers.
            if (drawnMap == false)
            {
                currentMap.Draw(game);
                DrawGameObjectsRelative(game);
                drawnMap = true;
            }

            if (CurrentInterior != null)
            {
                DrawGameObjectsRelative(game);
            }

            
            DrawGameObjectsLast(game);

            for (int i = 0; i < Projectiles.Count; ++i)
            {
                Projectiles[i].Draw(game);
            }

            pengine.Draw(game, false);

            // Weather draws in this pass only when IsWeatherOn is false; DrawOverlay draws it when
            // true.
            if (!weather.IsWeatherOn())
            {
                weather.Draw(game);
            }

            player.minigame.Draw(game);
        }

        private void DrawGameObjectsRelative(BaseGame game)
        {
            if (!DrawGameObjects)
            {
                return;
            }
            for (int i = 0; i < DrawObjects.Count; ++i)
            {
                DrawObjects[i].Draw(game);
            }

            for (int i = 0; i < movingScenery.Count; i++)
            {
                movingScenery[i].Draw(game);
            }
        }

        private void DrawGameObjectsLast(BaseGame game)
        {
            if (!DrawGameObjects)
            {
                return;
            }
            for (int i = 0; i < FlyingDrawObjects.Count; ++i)
            {
                FlyingDrawObjects[i].Draw(game);
            }
        }

        public static void AddLightSource(Rectangle light, Color lightColor)
        {
            // Positions stay in world pixels; DrawLighting subtracts the pixel window when
            // drawing.
            lightSources[LightCount].X = light.X;
            lightSources[LightCount].Y = light.Y;
            lightSources[LightCount].Width = light.Width;
            lightSources[LightCount].Height = light.Height;
            lightColors.Add(lightColor);
            LightCount++;
        }

        public static void AddRotatedLightSource(Rectangle light, Vector2 origin, float rotation, Color lightColor)
        {
            // Stores screen coordinates and converts rotation with
            // VectorMath.ConvertAngleToRadians; DrawLighting rotates the lantern texture about its
            // top centre.
            rotatedLightSources[RotatedLightCount].X = light.X - BaseGame.PixelWindowRect.X;
            rotatedLightSources[RotatedLightCount].Y = light.Y - BaseGame.PixelWindowRect.Y;
            rotatedLightSources[RotatedLightCount].Width = light.Width;
            rotatedLightSources[RotatedLightCount].Height = light.Height;
            rotatedLightSources[RotatedLightCount].Origin = origin;
            rotatedLightSources[RotatedLightCount].Rotation = VectorMath.ConvertAngleToRadians(rotation);
            rotatedLightColors.Add(lightColor);
            RotatedLightCount++;
        }

        private int GetCollisionSpriteIndex(int collisionType)
        {
            // Types 1 to 4 each have their own sprite index; any other value gets the fallback
            // index.
            if (collisionType == 4)
            {
                return 21128;
            }
            else if (collisionType == 1)
            {
                return 21127;
            }
            else if (collisionType == 2)
            {
                return 21126;
            }
            else if (collisionType == 3)
            {
                return 21125;
            }
            else
            {
                return 21129;
            }
        }

        #region TimeOfDayFunctions
        public static Color GetColorForTimeOfDay(int inHourOfDay, double Minutes)
        {
            // The evening band (18 to 21) blends Midday to Sunset over 120 minutes, so 19:30 gives
            // (60 + 30) / 120 = 0.75. The morning band blends Sunrise to Midday over 240 minutes
            // from MORNING_START_HOUR; hours 22 and 23 blend Sunset to Night, 0 to 3 are full
            // Night, and hour 4 blends Night to Sunrise over its hour.
            if (IsNight(inHourOfDay))
            {
                if (inHourOfDay > NIGHT_START_HOUR)
                {
                    return Color.Lerp(Sunset, Night, (float)((inHourOfDay - NIGHT_START_HOUR) * 60 + Minutes) / 120);
                }
                else if (inHourOfDay < LightStartHour)
                {
                    return Night;
                }
                else
                {
                    return Color.Lerp(Night, Sunrise, (float)(Minutes / 60));
                }
            }
            else
            {
                if (inHourOfDay < SunsetStartHour)
                {
                    float Percentage = ((float)((inHourOfDay - MORNING_START_HOUR) * 60 + Minutes) / 240);
                    return Color.Lerp(Sunrise, Midday, Percentage);
                }
                else
                {
                    return Color.Lerp(Midday, Sunset, (float)((inHourOfDay - SunsetStartHour) * 60 + Minutes) / 120);
                }
            }
        }

        internal static bool IsNight(int inHourOfDay)
        {
            // Night covers hours 22 to 4 with the defaults; IsDark starts earlier, from 19.
            return inHourOfDay > NIGHT_START_HOUR || inHourOfDay < MORNING_START_HOUR;
        }

        internal static bool IsNight()
        {
            return GameStatePlayGame.TimeOfDay > NIGHT_START_HOUR || GameStatePlayGame.TimeOfDay < GameStatePlayGame.MORNING_START_HOUR;
        }

        internal static bool IsDark()
        {
            return GameStatePlayGame.TimeOfDay > SunsetStartHour || GameStatePlayGame.TimeOfDay < GameStatePlayGame.MORNING_START_HOUR;
        }
        #endregion

        #region Draw Overlay

        public override void DrawOverlay(BaseGame game)
        {
            // The slider screen draws alone; otherwise script and shared overlays come first, then
            // either the demo intro or the fades, end screen and play UI. An open options screen
            // returns before particles and banners draw.
            if (TimeOfDaySlider)
            {
                DrawTimeOfDaySlider(game);
                return;
            }

            scriptManager.DrawOverlay(game);
            DrawSharedOverlay(game);

            // Before the fade-in starts, the logo screen shows until the first press, then the
            // intro text.
            if (DemoScreenEntry)
            {
                if (FadeInStart == -1)
                {
                    if (DemoIntroTextShown)
                    {
                        DrawIntroText(game);
                    }
                    else
                    {
                        game.DrawBackgroundTexture(LOGO_TEXTURE, BaseGame.GameWindowRect, Color.White);
                        // Nudges the button icon for an 800-pixel-wide window.
                        int offset = BaseGame.GameWindowWidth == 800 ? 13 : 16;
                        game.DrawBackgroundTexture(ButtonSlots.A_Icon, new Rectangle((BaseGame.GameWindowWidth / 2) + offset, BaseGame.GameWindowHeight - 105, 50, 50), Color.White * alpha);
                        if (BaseGame.LastUsedController && !MouseOverride)
                        {
                            game.DrawString("Press     A", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 80), Color.Black * alpha, true);
                        }
                        else
                        {
                            game.DrawString("Press     RMB", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 80), Color.Black * alpha, true);
                        }

                        game.DrawSmallString("Copyright 2017 Example Games Ltd     All Rights Reserved", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 30), Color.Black, true);
                        game.DrawColoredRectangle(new Rectangle(20, 8, BaseGame.GameWindowWidth - 40, 25), Color.Red);
                        game.DrawString("Very EARLY playable prototype, nothing is final!", new Vector2(BaseGame.GameWindowWidth / 2, 20), Color.White, true);

                        // alpha bounces between about 0 and 1 in 0.01 steps, about 100 frames each
                        // way.
                        if (alphaup)
                        {
                            alpha += 0.01f;
                            if (alpha > 1f)
                            {
                                alphaup = false;
                            }
                        }
                        else
                        {
                            alpha -= 0.01f;
                            if (alpha < 0f)
                            {
                                alphaup = true;
                            }
                        }
                    }
                }
            }
            else
            {
                if (StartSleepSequence != -1)
                {
                    // The fade to black follows elapsed over TIME_BEFORE_SLEEP: half black 1.5
                    // seconds into a 3-second sleep.
                    float sleepProgress = (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartSleepSequence) / TIME_BEFORE_SLEEP);

                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * sleepProgress);
                }

                if (WakeSequence != -1)
                {
                    // The wake fade ends here rather than in Update: once it reaches 0 the blur
                    // goes off, the player returns to free move with a read prompt, and
                    // WakeSequence resets.
                    float sleepProgress = 1 - (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - WakeSequence) / WAKE_FADE_IN_TIME);
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * sleepProgress);
                    if (sleepProgress <= 0)
                    {
                        BaseGame.EnableBlur = false;
                        player.SetPlayerMode(PlayerMode.FreeMove);
                        player.SetTempPlayerMode(PlayerMode.AnyKeyDismissRead);
                        WakeSequence = -1;
                    }
                }

                if (StartFadeIn != -1)
                {
                    float fadeProgress = 1 - (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartFadeIn) / TimeToFadeIn);
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, FadeColor * fadeProgress);

                    if (fadeProgress < 0)
                    {
                        StartFadeIn = -1;
                    }
                }
                if (DemoEndScreen)
                {
                    DrawDemoEndScreen(game);
                }
                else
                {
                    if (DrawDebug)
                    {
                        // Debug text column near the right edge: pixel window, update time, sim
                        // counts, object counts, particle and light counts, and garbage
                        // collections per generation.
                        int xpos = BaseGame.GameWindowWidth - 200;
                        int ypos = 50;
                        game.DrawString(BaseGame.PixelWindowRect.ToString(), new Vector2(xpos, ypos));
                        game.DrawString(PlayGameUpdateTime.ToString(), new Vector2(xpos, ypos += 20));
                        game.DrawString(String.Format("{0} Permanent {1} Temporary {2} Active", SimManager.PermanentSims.Count, SimManager.TemporarySims.Count, SimManager.GetActiveSimCount()), new Vector2(xpos, ypos += 30));
                        game.DrawString(currentMap.GameObjects.Count + " GOs", new Vector2(xpos, ypos += 20));
                        game.DrawString(currentMap.DynamicGameObjects.Count + " DGOs", new Vector2(xpos, ypos += 20));

                        game.DrawString(pengine.Emitters.Count + " Emitters", new Vector2(xpos, ypos += 20));
                        game.DrawString(pengine.ParticleCount() + " Particles", new Vector2(xpos, ypos += 20));

                        game.DrawString(LightCount + " LightCount", new Vector2(xpos, ypos += 20));

                        game.DrawString(GC.CollectionCount(0) + " GC", new Vector2(xpos, ypos += 20));
                        game.DrawString(GC.CollectionCount(1) + " GC", new Vector2(xpos, ypos += 20));
                        game.DrawString(GC.CollectionCount(2) + " GC", new Vector2(xpos, ypos += 20));
                    }
                    if (DrawAIOverview)
                    {
                        SimManager.DrawAIOverview(game);
                    }
                    else if (DrawEventOverview)
                    {
                        player.eventsController.DrawDebugOverview(game);
                    }

                    if (weather.IsWeatherOn())
                    {
                        weather.Draw(game);
                    }

                    if (DrawUI)
                    {
                        player.DrawOverlay(game);
                    }

                    if (player.ShowTimeOfDay && DrawUI)
                    {
                        DrawTimeOfDay(game, TimeOfDay, BaseGame.GameWindowWidth - SCREEN_EDGE_OFFSET, 0);
                    }

                    // The wipe rectangles are drawn over the play UI while a level change runs.
                    if (levelTransitioning)
                    {
                        for (int i = 0; i < levelTransitionRects.Count; ++i)
                        {
                            game.DrawColoredRectangle(levelTransitionRects[i], Color.Black);
                        }
                    }
                    if (showOptions)
                    {
                        optionsScreen.Draw(game);
                        return;
                    }
                    else if (selectedSim != null)
                    {
                        selectedSim.DrawDetailedDebug(game);
                    }

                    pengine.DrawOverlay(game);

                    ScreenBannerManager.Draw(game);
                }
            }
        }

        private void DrawTimeOfDaySlider(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(0, BaseGame.GameWindowHeight / 2, BaseGame.GameWindowWidth, 100), Color.Black);
            // 800 / 24 is 33 in integer math, so hour 12 puts the handle at 33 × 12 − 10 = 386.
            Rectangle handleRect = new Rectangle(BaseGame.GameWindowWidth / 24 * TimeOfDay - 10, BaseGame.GameWindowHeight / 2, 20, 100);
            game.DrawColoredRectangle(handleRect, Color.White);
            game.DrawRectOutline(Color.Purple, handleRect);

            game.DrawString(TimeOfDay + ":00", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2));
        }

        private static void DrawIntroText(BaseGame game)
        {
            // Paragraphs of the first UI text entry are stacked downward, each placed its wrapped
            // height plus 50 pixels below the previous one.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.SaddleBrown);
            game.DrawBackgroundTexture(PARCHMENT_TEXTURE, BaseGame.GameWindowRect, Color.White);
            int wrappingSize = BaseGame.GameWindowWidth == 800 ? 520 : 620;
            int xpos = BaseGame.GameWindowWidth / 2 - wrappingSize / 2 - 50;
            int ypos = 90;
            foreach (string line in BookManager.UIText[0].Paragraphs)
            {
                game.DrawWrappedString(line, new Vector2(xpos, ypos), Color.Black, wrappingSize);
                Vector2 cursorPos;
                BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, line, wrappingSize, out cursorPos);
                ypos += (int)cursorPos.Y + 50;
            }

            if (BaseGame.LastUsedController && !MouseOverride)
            {
                game.DrawOutlinedString("A to Continue", new Vector2(BaseGame.GameWindowWidth - 130, BaseGame.GameWindowHeight - 20), Color.White, Color.Black);
            }
            else
            {
                game.DrawOutlinedString("RMB to Continue", new Vector2(BaseGame.GameWindowWidth - 150, BaseGame.GameWindowHeight - 20), Color.White, Color.Black);
            }
        }

        private static void DrawDemoEndScreen(BaseGame game)
        {
            // Uses the second UI text entry and draws the five buttons from the same rectangles
            // Update tests for clicks.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);
            game.DrawBackgroundTexture(END_TEXTURE, new Rectangle(BaseGame.GameWindowWidth - 337, 75, 337, 400), Color.White * 0.8f);
            game.DrawString("Thanks for playing!", new Vector2(20, 10), Color.Black, GlobalFonts.HeadingsFont);
            int ypos = 40;
            int xpos = 40;
            int wrappingSize = BaseGame.GameWindowWidth - 350;
            foreach (string line in BookManager.UIText[1].Paragraphs)
            {
                game.DrawWrappedString(line, new Vector2(xpos, ypos), Color.DarkBlue, wrappingSize);
                Vector2 cursorPos;
                BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, line, wrappingSize, out cursorPos);
                ypos += (int)cursorPos.Y + 50;
            }

            DrawLink(game, twitter, "Twitter");
            DrawLink(game, website, "Website");
            DrawLink(game, email, "Email");
            DrawLink(game, restartBtn, "Restart");
            DrawLink(game, quitBtn, "Quit");

            DrawTickerTapeStats(game);
        }

        private static void DrawLink(BaseGame game, Rectangle linkRect, string linkText)
        {
            // The button turns gold while the mouse is over it.
            game.DrawColoredRectangle(linkRect, BaseGame.mouseInput.MousePosition.Intersects(linkRect) ? Color.Gold : Color.SaddleBrown);
            game.DrawRectOutline(Color.RosyBrown, linkRect);
            game.DrawOutlinedString(linkText, linkRect.Center.ToVector2(), Color.Black, Color.White, true);

        }

        public static void DrawTickerTapeStats(BaseGame game)
        {

            // Counts come from the player's events controller; the line moves left one pixel per
            // call and restarts 40 pixels past the right edge once it has fully left the screen.
            int pigEvents = player.eventsController.GetEventCount(EventType.POP);
            int harvestEvents = player.eventsController.GetEventCount(EventType.HARVEST);
            int lateNightEvents = player.eventsController.GetEventCount(EventType.LATE_NIGHT);
            int positiveEvents = player.eventsController.GetEventCount(EventType.POSITIVE);
            int negativeEvents = player.eventsController.GetEventCount(EventType.NEGATIVE);
            int tasksCompleted = player.eventsController.GetEventCount(EventType.COMPLETED_TASK);
            int gotItems = player.eventsController.GetEventCount(EventType.PICKUP);
            int totalDemoItems = LootManager.GetDemoItemCount();
            StringBuilder sb = new StringBuilder();

            sb.Append("Top minigame score: " + MiniGame.HighestScore + "..."); //score
            sb.Append("Acquired " + gotItems + " of " + LootManager.GetDemoItemCount() + " items in the demo...");
            sb.Append("Popped " + pigEvents + " pigs, "); //pigs popped
            sb.Append("had " + lateNightEvents + " late nights, "); //late nights 
            sb.Append("gathered " + harvestEvents + " crops, "); //crops
            sb.Append("generated " + positiveEvents + " happy and " + negativeEvents + " sad feelings, "); //Emotions
            sb.Append("and completed " + tasksCompleted + " tasks");//tasks

            Vector2 unscrolled = GlobalFonts.GUIFont.MeasureString(sb);

            game.DrawOutlinedString(sb.ToString(), new Vector2(TickerTapePosition, BaseGame.GameWindowHeight - 30), Color.Black, Color.White);
            TickerTapePosition--;
            if (TickerTapePosition < -unscrolled.X)
            {
                TickerTapePosition = BaseGame.GameWindowWidth + 40;
            }
        }

        #endregion

        #region Day Time

        public static void DrawTimeOfDay(BaseGame game, int inTimeOfDay, int posX, int posY)
        {
            game.DrawOutlinedString(GetTimeOfDayString(inTimeOfDay), new Vector2(posX, posY + 20), Color.White, Color.Black, GlobalFonts.GUIFont);
            if (DrawDebug)
            {
                game.DrawString(GetColorForTimeOfDay(inTimeOfDay, GetMinutesPassed()).ToString(), new Vector2(100, 40), Color.White);
                game.DrawString(inTimeOfDay + ":" + GetMinutesPassed().ToString("N"), new Vector2(100, 60), Color.White);
            }
        }

        internal static string GetTimeOfDayString(int timeOfDay)
        {
            // Hours above 12 get pm after subtracting 12, 12 stays bare, 0 becomes 0am and the
            // rest get am: 13 gives 1pm and 9 gives 9am.
            if (timeOfDay > 12)
            {
                return (timeOfDay - 12) + "pm";
            }
            else if (timeOfDay == 12)
            {
                return "12";
            }
            else if (timeOfDay == 0)
            {
                return "0am";
            }
            else
            {
                return timeOfDay + "am";
            }
        }

        /// <summary>
        /// The same label with the minutes after the hour: 13 and "00" give "1:00pm".
        /// </summary>
        internal static string GetTimeOfDayString(int timeOfDay, string minutes)
        {
            string label = GetTimeOfDayString(timeOfDay);
            // Inserts before the am or pm suffix, or at the end for a bare 12: 12 and "30" give
            // "12:30".
            return label.Insert(label.EndsWith("m") ? label.Length - 2 : label.Length, ":" + minutes);
        }
        #endregion

        internal bool CheckForHits(Rectangle weaponPosition, Vector2 attackDirection, ScriptSimBase exclude, bool causeDamage, bool fishing = false)
        {
            // Returns whether anything was hit. Sims are skipped when fishing, excluded or
            // inactive, and floating sims are tested at FloatingPosition; hittable map objects are
            // always tested, and the player only when exclude is not null.
            bool something = false;
            if (!fishing)
            {
                foreach (ScriptSimBase sim in SimManager.GetAllSims())
                {
                    if (exclude != sim && sim.Active)
                    {
                        if (sim.Floating)
                        {
                            if (weaponPosition.Intersects(sim.FloatingPosition))
                            {
                                something = true;
                                sim.ReactToHit(attackDirection, causeDamage);
                            }
                        }
                        else
                        {
                            if (weaponPosition.Intersects(sim.moveComp.Location))
                            {
                                something = true;
                                sim.ReactToHit(attackDirection, causeDamage);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < currentMap.GameObjects.Count; ++i)
            {
                if (currentMap.GameObjects[i].Hittable)
                {
                    if (weaponPosition.Intersects(currentMap.GameObjects[i].Location))
                    {
                        something = true;
                            
                        currentMap.GameObjects[i].ReactToHit(attackDirection, causeDamage);
                    }
                }
            }

            if (exclude != null && weaponPosition.Intersects(player.MovementComp.Location))
            {
                player.ReactToHit(attackDirection);
                something = true;
            }

            return something;
        }

        internal void NewCheckForHits(RotatedRectangle newWeaponPosition, Vector2 attackDirection, bool causeDamage)
        {
            // Tests every sim's location against the rotated area, with no active check or
            // exclusion.
            foreach (ScriptSimBase sim in SimManager.GetAllSims())
            {
                if (newWeaponPosition.Intersects(sim.moveComp.Location))
                {
                    sim.ReactToHit(attackDirection, causeDamage);
                }
            }
        }

        internal bool DigAtLocation()
        {
            // Outcomes roll in sequence, each a 1-in-5 chance: bone 20%, pottery 16%, brass 12.8%,
            // jar 10.24%, nothing 40.96%. The first demo dig always yields a jar. Every dig
            // deactivates the marker and leaves debris, and only pottery and nothing return false.
            ScriptObject_LevelMarker foundMarker = FindDigPointNearby(player.MovementComp.Centre, SlotMappingTool.DIG_RADIUS);
            if (foundMarker != null)
            {
                bool success = true;
                if (!GivenGuaranteedJarForDemo && DemoMode)
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig success!", "Found an old jar, this looks handy for catching stuff");
                    PickupableObject newItem = LootManager.GetNewPickupableBasedOnName("Glass Jar");
                    player.Inventory.Add(newItem, false);
                    player.buttonSlots.AddMapping(newItem, false, true);
                    GivenGuaranteedJarForDemo = true;
                }
                else if (BaseGame.randgenerator.Next(5) == 0)
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig success!", "Found a bone, creepy but probably what your dog has been after");
                    player.ActionComponent.ActivatePickup(LootManager.GetNewPickupableBasedOnName("Bone"));
                }
                else if (BaseGame.randgenerator.Next(5) == 0)
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Dig fail!", "Just some broken pottery...");
                    success = false;
                }
                else if (BaseGame.randgenerator.Next(5) == 0)
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig success!", "Found some buried brass, time to buy something good!");
                    player.ChangeBrass(1);
                }
                else if (BaseGame.randgenerator.Next(5) == 0)
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig success!", "Found an old jar, this looks handy for catching stuff");
                    PickupableObject newItem = LootManager.GetNewPickupableBasedOnName("Glass Jar");
                    player.Inventory.Add(newItem, false);
                    player.buttonSlots.AddMapping(newItem, false, true);
                }
                else
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Dig fail!", "Nothing salvageable...");
                    success = false;
                }
                foundMarker.Active = false;
                AddDebris(new Rectangle(foundMarker.Location.Location, new Point(32, 32)), 0, 29716, true);
                return success;
            }
            return false;
        }

        internal void WaterLocation(Rectangle location)
        {
            // Waters every static object whose location overlaps the area.
            foreach (ScriptableGameObject gameobject in currentMap.GameObjects)
            {
                if (gameobject.Location.Intersects(location))
                {
                    gameobject.WaterObject();
                }
            }
        }

        public static bool IsObjectCloseToPlayer(ScriptableGameObject gameobj, int distance = 50)
        {
            // Compares centres; false when there is no player.
            if (player == null)
            {
                return false;
            }
            return Vector2.Distance(gameobj.Location.Center.ToVector2(), player.MovementComp.Centre) < distance;
        }

        internal void GatherPlants()
        {
            // Gathers every static object whose centre lies within 50 pixels of the player's
            // centre.
            foreach (ScriptableGameObject gameobject in currentMap.GameObjects)
            {
                if (IsObjectCloseToPlayer(gameobject, 50))
                {
                    gameobject.GatherObject();
                }
            }
        }
    }
}
