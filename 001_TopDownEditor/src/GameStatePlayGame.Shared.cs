using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using MonoProtoFramework;
using MonoProtoFramework.Audio;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
    /// <summary>
    /// The game-wide state the rest of the game reads through the play state: its managers, the
    /// level IDs it names, flags, debug switches and the tile box art of the old UI screens.
    /// </summary>
    public partial class GameStatePlayGame
    {
        #region Managers
        // Data managers are loaded by LoadGameManagers, which LoadData calls with the other
        // managers; the rest start empty and fill as a game is begun or loaded.
        public static GameSaveData saveData;
        public static MiniLog log = new MiniLog();
        public static Keybindings keybindings = new Keybindings();
        public static BalanceSetup balance = new BalanceSetup();
        public static Balance_Shops shopBalance = new Balance_Shops();
        public static BalanceTracking tracking = new BalanceTracking();
        public static ApothAilmentManager ApothAilmentManager = new ApothAilmentManager();
        public static ApothRecipeManager ApothRecipeManager = new ApothRecipeManager();
        public static ContextDialogueManager ContextDialogueManager = new ContextDialogueManager();
        public static GenerationsManager GenerationsManager = new GenerationsManager();
        public static ColorGradingManager colorGradingManager = new ColorGradingManager();
        public static MonumentManagement monumentManagement = new MonumentManagement();
        public static WorldEventSystem worldEventSystem = new WorldEventSystem();
        public static AnimationHitBoxData animationHitboxes = new AnimationHitBoxData();
        public static PrefabManager GamePrefabManager = new PrefabManager();
        // These two build UI and sprites, so they are made on first use, once the art is loaded.
        private static ScreenshotGameMode cutsceneThing;
        private static UI_FairweatherItems fairweatherItems;
        public static ScreenshotGameMode CutsceneThing { get { return cutsceneThing ?? (cutsceneThing = new ScreenshotGameMode()); } }
        public static UI_FairweatherItems uI_FairweatherItems { get { return fairweatherItems ?? (fairweatherItems = new UI_FairweatherItems()); } }
        /// <summary>
        /// The weather of the play state, made with it in Setup; the old <see cref="weather"/>
        /// still runs the demo's rain and snow.
        /// </summary>
        public static TopDownEditor.Weather.WeatherSim Weather;

        /// <summary>
        /// The one combat, made on first use; the same object as Combat.Instance.
        /// </summary>
        internal static Combat.Combat combat
        {
            get { return Combat.Combat.Instance ?? new Combat.Combat(); }
        }

        private static bool colorGradingStarted;

        /// <summary>
        /// Loads the managers that read data files; called from LoadData with the others.
        /// </summary>
        private static void LoadGameManagers()
        {
            keybindings.LoadMappings();
            balance = BalanceSetup.Load();
            shopBalance = Balance_Shops.Load();
            ApothAilmentManager.Load();
            ItemRatingManager.Load();
            ItemTraitManager.Load();
            SkillTreeManager.LoadSkillTrees();
            NoticeboardTaskManager.LoadTriggers();
            PriceData.LoadPriceData();
            ApothRecipeManager.LoadApothRecipes();
            ContextDialogueManager.Load();
            animationHitboxes = AnimationHitBoxEditor.LoadAnimHitboxData();
            SimManager.LoadInsects();
            if (!colorGradingStarted)
            {
                colorGradingManager.Init();
                colorGradingStarted = true;
            }
        }
        #endregion

        #region Level IDs
        // Level IDs are the levels' places in the world overview, which LevelLookup lists in order.
        public static int WILLOWDOWNMAPID = (int)LevelLookup.Willowdown_Farm;
        public static int TESTYACRES_ID = (int)LevelLookup.Testy_Acres;
        public static int CRUMBLECHALK_ID = (int)LevelLookup.Crumblechalk_Mine;
        /// <summary>
        /// The game starts in the Flickering Grotto, whose exits answer Pott's intro questions.
        /// </summary>
        public static int INTROMAPID = (int)LevelLookup.Flickering_Grotto;
        public static int DRUIDA_CROSS_ID = (int)LevelLookup.Druidas_Cross;
        public static int BRIARID = (int)LevelLookup.Briar;
        public static int TIRNANOGID = (int)LevelLookup.Tir_Na_Nog;
        public static int VOIDEID = (int)LevelLookup.Voide;
        public static int EVERGREENID = (int)LevelLookup.E_ergreen;

        /// <summary>
        /// Levels with a rootway, and levels with an outhouse, that the player can travel to.
        /// </summary>
        public static List<int> RootwayLevels = new List<int>() { (int)LevelLookup.Willowdown_Farm, (int)LevelLookup.Candlewych_Village, (int)LevelLookup.Poppyhill, (int)LevelLookup.Mellowbrook, (int)LevelLookup.Frogmarsh, (int)LevelLookup.Stonecrown };
        public static List<int> ToiletLevels = new List<int>() { (int)LevelLookup.Willowdown_Farm, (int)LevelLookup.Candlewych_Village, (int)LevelLookup.Homesteads, (int)LevelLookup.Poppyhill, (int)LevelLookup.Greymarket };

        /// <summary>
        /// The player's house on the home farm, in world pixels.
        /// </summary>
        public static Rectangle PlayerHouse = new Rectangle(4480, 1280, 768, 640);
        #endregion

        #region Constants
        public static int DAYS_IN_WEEK = 7;
        public static int DAYS_IN_YEAR { get { return DAYS_IN_SEASON * SEASONS_IN_YEAR; } }
        /// <summary>
        /// Frames a hit shakes the screen for (about 0.2 seconds); also its shake in pixels.
        /// </summary>
        public static int DEFENCE_SHAKE_DURATION = 12;
        /// <summary>
        /// How near, in pixels, the player must be for a sim's status text to show.
        /// </summary>
        public static int STATUS_TEXT_RANGE = 400;
        public static float CollisionDrawAlpha = 0.5f;
        /// <summary>
        /// The eight tiles around a tile.
        /// </summary>
        public static Point[] SurroundingCoords = new Point[] { new Point(-1, -1), new Point(0, -1), new Point(1, -1), new Point(-1, 0), new Point(1, 0), new Point(-1, 1), new Point(0, 1), new Point(1, 1) };
        protected static Rectangle facebook = new Rectangle(300, 320, 100, 20);
        protected static Rectangle kickstarter = new Rectangle(300, 350, 100, 20);
        #endregion

        #region Flags
        public static bool FullGameMode = false;
        public static bool CutsceneMode = false;
        public static bool GameScreenEntry = false;
        public static bool EndScreen = false;
        public static bool FeedbackMode = false;
        public static bool FairWeatherIntro = false;
        public static bool FairweatherEndOfYear = false;
        public static bool StartFairweatherChoices = false;
        public static FairweatherState fairweatherPurpose = FairweatherState.NONE;
        public static bool GrottoSequenceActive = false;
        public static bool SpecialCombatTest = false;
        public static bool ShowLevelNameOnEntry = true;
        public static bool newmapswitched = false;
        public static string DestinationMarker = "";
        public static ScriptObject_LevelExit lastexitUsed;
        public static TransportMethod transportMethod = TransportMethod.Walk;
        public static bool HasCharm = false;
        public static bool usedCharm = false;
        public static bool SiblingRPSGame = false;
        public static bool JustKilledJabberwock = false;
        public static bool SaveAfterLevelLoaded = false;
        public static bool GivenGuaranteedJarForGame = false;
        public static bool MovingTimeForwardForTax = false;
        public static bool SkippingDays = false;
        public static bool EnableWind = true;
        public static bool ReverseSleepZPolarity = false;
        public static bool IsInMine = false;
        public static bool IsInDarknessMask = false;
        public static bool IsInterior { get { return currentMap != null && currentMap.InteriorMap; } }
        /// <summary>
        /// The start-area blockage is the one ToggleBlockage sets and lifts.
        /// </summary>
        public static bool StartAreaBlockageActive { get { return HousePreventionActive; } }
        public static bool IsWakeSequence { get { return WakeSequence != -1; } }
        public static bool ShowingOptions { get { return showOptions; } set { showOptions = value; } }
        public static int currentHair = 0;
        public static ScriptSimBase cameraFollow;

        public enum ScreensForIntro
        {
            TITLE,
            FINISHED
        }
        public static ScreensForIntro currentIntroScreen = ScreensForIntro.TITLE;

        /// <summary>
        /// Counts frames from 0 to 99 and round again, for things that blink.
        /// </summary>
        public static int Counter = 0;
        /// <summary>
        /// The game time of the frame being updated.
        /// </summary>
        public static GameTime GameTime = new GameTime();
        #endregion

        #region Debug
        public static DisplayedDebugInfo DebugDrawMode = DisplayedDebugInfo.None;
        public static bool DrawApothDebug = false;
        public static bool DrawBSDebug = false;
        public static bool DrawFollowDebug = false;
        public static bool DrawInteriorDebug = false;
        public static bool DrawItemDebug = false;
        public static bool DrawShopDebug = false;
        public static bool DrawShopperDebug = false;
        public static bool NPCDebug = false;
        public static bool DrawShadows = true;
        public static bool ShowAccessibleAreas = false;
        public static bool EditUIPositions = false;
        public static bool NavTestMode = false;
        public static bool ScreenshotDevMode = false;
        #endregion

        #region Tile boxes
        // Box art of the old UI screens, each cut from its own background texture.
        public static UI_BoxSourceData messageBoxSource = BoxSource("MessageBox_Base");
        public static UI_BoxSourceData ChatTileBoxSource = BoxSource("ChatBox");
        public static UI_BoxSourceData PaperTileBoxSource = BoxSource("PaperBox");
        public static UI_BoxSourceData MarriagePaperTileBoxSource = BoxSource("MarriagePaperBox");
        public static UI_BoxSourceData SimpleTileBoxSource = BoxSource("SimpleBox");
        public static UI_BoxSourceData SimpleDarkerTileBoxSource = BoxSource("SimpleDarkerBox");
        public static UI_BoxSourceData CompleteDarkTileBoxSource = BoxSource("CompleteDarkBox");
        public static UI_BoxSourceData CompleteLightTileBoxSource = BoxSource("CompleteLightBox");
        public static UI_BoxSourceData GreenTileBoxSource = BoxSource("GreenBox");
        public static UI_BoxSourceData HiGreenTileBoxSource = BoxSource("HiGreenBox");
        public static UI_BoxSourceData LightGreenTileBoxSource = BoxSource("LightGreenBox");
        public static UI_BoxSourceData HiLightGreenTileBoxSource = BoxSource("HiLightGreenBox");
        public static UI_BoxSourceData YellowTileBoxSource = BoxSource("YellowBox");
        public static UI_BoxSourceData HiYellowTileBoxSource = BoxSource("HiYellowBox");
        public static UI_BoxSourceData NewItemTileBoxSource = BoxSource("NewItemBox");
        public static UI_BoxSourceData CelticBackdropTileBoxSource = BoxSource("CelticBackdropBox");
        public static UI_BoxSourceData MonumentStoneTileBoxSource = BoxSource("MonumentStoneBox");
        public static UI_BoxSourceData NoticeboardBackdropTileBoxSource = BoxSource("NoticeboardBackdropBox");
        public static UI_BoxSourceData NoticeboardTaskTileBoxSource = BoxSource("NoticeboardTaskBox");
        public static UI_BoxSourceData NoticeboardFakeTileBoxSource = BoxSource("NoticeboardFakeBox");
        /// <summary>
        /// The chat box for each friendship rating, indexed by the rating.
        /// </summary>
        public static UI_BoxSourceData[] TileBoxSources = CreateRatingBoxSources();

        private static NewSprite splashTexture, hudPointerHighlight;
        public static NewSprite SPLASH_TEXTURE { get { return splashTexture ?? (splashTexture = new NewSprite("FullScreens", "Splash")); } }
        public static NewSprite HUD_pointer_highlight { get { return hudPointerHighlight ?? (hudPointerHighlight = new NewSprite("HUD", "pointer_highlight")); } }

        private static UI_BoxSourceData BoxSource(string textureName)
        {
            return new UI_BoxSourceData(BaseGame.GetBackgroundTextureIndex(textureName), 96, 64, 0);
        }

        private static UI_BoxSourceData[] CreateRatingBoxSources()
        {
            string[] names = Enum.GetNames(typeof(FriendshipRating));
            UI_BoxSourceData[] sources = new UI_BoxSourceData[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                sources[i] = BoxSource("ChatBox_" + names[i]);
            }
            return sources;
        }
        #endregion

        #region Extra draw objects and lights
        private static List<IDraw> extraDrawObjects = new List<IDraw>();
        private static List<LightSource> newLightSources = new List<LightSource>();

        /// <summary>
        /// Draws the object with the world objects this frame only; things that draw themselves
        /// each frame add themselves again.
        /// </summary>
        public static void AddExtraDrawObject(IDraw drawObject)
        {
            extraDrawObjects.Add(drawObject);
        }

        public static void AddExtraDrawObject(IEnumerable<IDraw> drawObjects)
        {
            extraDrawObjects.AddRange(drawObjects);
        }

        /// <summary>
        /// Lights for this frame; cleared with the others by ResetLightSources.
        /// </summary>
        public static void AddNewLightSource(LightSource light)
        {
            newLightSources.Add(light);
        }

        public static void ResetLightSources()
        {
            LightCount = 0;
            lightColors.Clear();
            RotatedLightCount = 0;
            rotatedLightColors.Clear();
            newLightSources.Clear();
        }

        /// <summary>
        /// Scenery that plays a short animation where it is put and then goes.
        /// </summary>
        private static List<FakeParticle> fakeParticleScenery = new List<FakeParticle>();

        internal static void AddFakeParticleScenery(FakeParticle particle)
        {
            fakeParticleScenery.Add(particle);
        }

        /// <summary>
        /// Draws the frame's extra lights and the fake particle scenery; called from the draws.
        /// </summary>
        private static void DrawNewLightSources()
        {
            foreach (LightSource light in newLightSources)
            {
                light.Draw(1f);
            }
        }

        private static void DrawFakeParticleScenery(BaseGame game)
        {
            foreach (FakeParticle particle in fakeParticleScenery)
            {
                particle.Draw(game);
            }
        }

        /// <summary>
        /// Runs once at the start of each play update: the frame's time and counter, the fake
        /// particles, feedback mode and the music fades.
        /// </summary>
        private static void UpdateSharedState(GameTime gameTime)
        {
            GameTime = gameTime;
            Counter = (Counter + 1) % 100;
            for (int i = fakeParticleScenery.Count - 1; i >= 0; i--)
            {
                fakeParticleScenery[i].Update();
                if (fakeParticleScenery[i].Finished)
                {
                    fakeParticleScenery.RemoveAt(i);
                }
            }
            if (FeedbackMode)
            {
                devNoteManager.Update();
            }
            UpdatePlayerSurroundings();
            UpdateCutscene();
            UpdateMusic();
        }

        /// <summary>
        /// The cutscene's overlay and the feedback note being written, over the play screen.
        /// </summary>
        private static void DrawSharedOverlay(BaseGame game)
        {
            if (CutsceneMode)
            {
                CutsceneThing.DrawOverlay(game);
            }
            if (FeedbackMode)
            {
                devNoteManager.Draw(game);
            }
        }
        #endregion
    }
}
