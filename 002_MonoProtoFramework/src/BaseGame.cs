using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewUI;

namespace MonoProtoFramework
{
    /// <summary>
    /// Base class for a prototype game. Update runs input, the editors and the game state; Draw
    /// renders the lit scene, the editors and the overlays. Most state is static so game states,
    /// editors and GUI code can reach input and drawing helpers without a reference. Only one
    /// instance is expected, since the constructor replaces the shared graphics manager and
    /// editors.
    /// </summary>
    public class BaseGame : Game
    {
        public bool EnableFakeMouseChange = true;
        public bool UseLighting = true;

        //Controls Stuff
        public static bool LastUsedController = true;
        public static bool CanAccessSpriteListEditor = true;

        public static InputManager inputManager = new InputManager();

        private static IntVariable configIdx = new IntVariable(1, 1, 1, 1, "Config Index {0}");
        private int currentConfig = 1;
        public static ConfigManager configManager = new ConfigManager();

        public static bool CheckBeforeExit = false;                     //whether to show a confirmation window before exiting

        public static event MenuCallbackHandler configChanged;          //called when the debugmanager is cleared

        /// <summary>
        /// A fixed culture, so numbers parse and print with '.' as the decimal separator regardless
        /// of the machine's locale.
        /// </summary>
        public static CultureInfo parsingCulture = CultureInfo.CreateSpecificCulture("en-US");       //culture to use for parsing

        public static Color BackgroundColor = Color.CornflowerBlue;     //the background color outside the game window

        public string MainFontName = "Broadway";
        public string MainFontSmallName = "BroadwaySmall";  //name of the small font in the content folder
        public string NumberFontName = "NumberFont";
        internal static RasterizerState scissorTestState = new RasterizerState { ScissorTestEnable = true };   //for making scissor rectangles work around spritebatch

        private static List<MovingText> temptextlist = new List<MovingText>();                          //a list of moving text entities
        private static List<GUIControlBanner> Banners = new List<GUIControlBanner>();                   //a list of banners

        // Resource management and graphics variables
        internal static GraphicsDeviceManager graphics;
        protected SpriteBatch spriteBatch;                  //the spritebatch
        public Renderer renderer;                           //draws with the spritebatch, made in LoadContent
        public static int GameWindowWidth = 960;           //width of the window in pixels
        public static int GameWindowHeight = 540;           // height of the window in pixels
        public static Rectangle GameWindowRect = new Rectangle(0, 0, GameWindowWidth, GameWindowHeight);

        //Resource Lists
        public static SpriteList allSprites;                //the list containing all the sprite information for things
        public static ComboSpriteData comboSpriteData;      //the combosprites
        public static List<AutoReloadedTexture2D> backgroundtextures = new List<AutoReloadedTexture2D>();               //list of extra textures holding backgrounds
        public static List<AutoReloadedSoundEffect> soundeffects = new List<AutoReloadedSoundEffect>();
        public static ProjectileManager projmanager;        //projectilemanager
        protected AutoReloadedTexture2D GUITexture;             //the main texture containing the gui elements
        protected AutoReloadedTexture2D BaseGUITexture;
        protected AutoReloadedTexture2D MouseCursorTexture;         //texture for mouse cursor
        public static Dictionary<string, Rectangle> sourcetextures = new Dictionary<string, Rectangle>();       //dictionary containing strings and rectangles on the background textures

        //Mouse Stuff
        public static MouseInput mouseInput;               //input manager for the mouse

        //Controller Stuff
        private static KeyboardState mPreKeys;      //prior frame keyboard state
        private static KeyboardState mKeys;         //current frame keyboard state
        public static GamePadState currentGamePadState;     //current frame controller state
        public static GamePadState oldGamePadState;         //prior frame controller state
        public static bool IsInputtingText = false;

        // Shaders
        public static Effect effect1;
        private RenderTarget2D lightsTarget;
        internal RenderTarget2D mainTarget;
        private RenderTarget2D blurTarget1;
        private RenderTarget2D blurTarget2;
        private AlphaTestEffect alphaTestEffect;

        public Action ChangedResolution;
        public static Camera3D camera3d;

        public static Vector3 PlayerPos;

        //Exit confirmations
        private bool AwaitingExitConfirmation;

        public GameStateBase gameStateMenu;
        protected internal GameStateBase currentGameState;

        private bool paused;                                //Whether the game is paused or not
        public static Random randgenerator;                 //main random number generator
        public static GameTime gametime;                    //Game time info
        public static DebugManager debugmanager;            //debugmanager
        public static AutoReloadedAssetManager assetManager;            //assetmanager
        public static SpriteListEditor spriteListEditor;    //spritelist editor
        public static ComboSpriteEditor comboEditor;

        protected TimelineEditor timelineEditor;           //timeline animation editor
        private bool timelineEditorMode;

        public static SoundEditor soundEditor;
        private bool soundEditorMode;

        public static DebugMenu debugmenu = new DebugMenu();                    //menu for toggling different debug menus

        public static Texture2D blank;                      //one pixel white texture
        public static Camera2d camera;                      //main camera
        public static Rectangle PixelWindowRect;            //rectangle equal to the camera's visible area

        public static string GraphicsPath = "Graphics";
        public static string PlaceholderGraphicsPath = "PlaceholderGraphics";
        public static ActivityLog SessionLog = new ActivityLog();
        /// <summary>
        /// An X of -1 marks that no screenshot is requested.
        /// </summary>
        private static Point screenshotDimensions = new Point(-1);
        public static string DataPath = "Data";
        public static string TextPath = Path.Combine(DataPath, "Text");
        public static string SavePath = "Saves";
        public static string EASavePath = Path.Combine(SavePath, "EarlyAccess");   //saves of the old format are moved here
        public static string LogPath = Path.Combine(SavePath, "Logs");
        public static string SoundPath = "Audio";

        private bool ShowSessionInfo = false;                   //Whether to show session info

        private static float ControllerCameraMovementSpeed = 20f;      //controller camera movement speed
        private static float CameraMovementSpeed = 2f;
        private static float CameraSpeedShiftMultiplier = 4.5f;
        private static ScreenshotOrganiser screenshotThing;

        public static bool EnableDebug = true;          //whether debugmanager is on or not
        public static bool DebugMenuActive = false;    //whether debug menu is active
        public static bool TimeToShutdown = false;           //whether someone wants to quit
        public static bool ShuttingDown = false;             //set once the game is exiting, so background readers stop
        public static bool CameraPlaybackMode = false;       //whether the camera playback tool has the screen
        public static bool ShowMouseCursor = true;
        public static bool ForceHideCursor = false;          //hides the mouse cursor even while ShowMouseCursor is on
        public static bool ShowPauseNotice = true;           //whether a notice is drawn while the game is paused
        public static bool EnableTransition = false;         //whether the screen transition fade is drawn
        public static float TransitionSlider = 0;            //how far the transition fade has gone, 0 (none) to 1 (black)
        public static bool DrawProfilingHistory = false;     //whether the game state draws its profiling history
        public static bool UsePlayerAsWindSource = false;    //the player's movement drives the wind instead of the shared simulation
        public static int UpdateFrames = 0;                  //Update calls since the start
        public const int TargetFps = 60;                     //updates per second at the fixed time step
        public const float MINIMUM_THUMBSTICK_SENSITIVITY = 0.2f;   //stick deflection below this counts as centred
        public const float MINIMUM_TRIGGER_SENSITIVITY = 0.2f;      //trigger pressure below this counts as released
        public static int LUTID = -1;                        //background texture index of the colour lookup texture in use
        public static BaseGame gameInstance;                 //the running game
        public static UIManagerBase uiManager { get { return UIManagerBase.Instance; } }
        public static GameWindow GameWindow { get { return gameInstance.Window; } }
        public static Rectangle CameraWindowRect { get { return PixelWindowRect; } }   //the camera's visible area in world space
        public static bool IsDebugEnabled { get { return EnableDebug; } }
        public static List<string> DebugStrings = new List<string>();  //lines drawn this frame while debug is on, then cleared
        public static ActivityLog LevelLog = new ActivityLog();        //frames spent per activity in the current level
        public static ProfilingAssistance profilingAssistance = new ProfilingAssistance();
        public static Action<string> ErrorDetected;          //told of every error RecordError records
        public static RenderTarget2D minimap;                //the editor's minimap, redrawn only when the map changes
        private static int hitStopFrames;                    //Update calls left in the current hit stop
        private static int windSimulatedFrame = -1;          //the UpdateFrames value at which SimulateWind last ran

        private static bool spriteListEditorMode = false;
        private static Vector4 viewBeforeSpriteListEditor;          //camera midpoint, zoom and rotation when the sprite list editor opened
        private static bool comboSpriteEditorMode = false;
        public static bool returningFromEditorMode = false;         //set to true when the player is no longer in the editor

        public static bool returningFromComboSpriteEditor = false;

        /// <summary>
        /// A 1x1 rectangle at the mouse's world position, usable in rectangle hit tests.
        /// </summary>
        public static Rectangle MouseRelativePosition = new Rectangle(0,0,1,1);
        private static Vector2 DEFAULT_SCALE = new Vector2(1f, 1f);

        public static bool EnableBlur = false;
        private float BLUR_AMOUNT = 16;
        private Vector2 midBlank = new Vector2(0.5f, 0.5f);
        public static bool DrawTimeFromStart = false;
        private double DrawTotalTime;
        private double CumulativeTotalDraw;
        private int framecount; 
        private double UpdateTotalTime;
        private double CumulativeTotalUpdate;
        private int updateframecount; 

        public static Texture2D GetBackgroundTexture(int index)
        {
            return backgroundtextures[index].Texture;
        }
        public static AutoReloadedTexture2D GetTexture(int index)
        {
            return backgroundtextures[index];
        }
        public static bool IsFullScreen()
        {
            return graphics.IsFullScreen;
        }
        public static int BackgroundTextureCount { get { return backgroundtextures.Count; } }
        internal static void ClearOldGamepadInput()
        {
            // Copies the current pad state over the previous one, so WasButtonPressed and
            // IsButtonJustDown read false for the rest of this frame. Use it to consume a button
            // edge that has already been handled.
            oldGamePadState = currentGamePadState;
        }

        public static bool IsInSpriteEditorMode()
        {
            return spriteListEditorMode;
        }

        /// <summary>
        /// Runs before Initialize and LoadContent. The asset manager, textures, fonts and
        /// mouseInput do not exist yet when GameSpecificInit is called at the end.
        /// </summary>
        public BaseGame()
        {
            gameInstance = this;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = BaseGame.GameWindowWidth;
            graphics.PreferredBackBufferHeight = BaseGame.GameWindowHeight;
            graphics.IsFullScreen = false;
            graphics.HardwareModeSwitch = false;
            graphics.ApplyChanges();

            // CanDebug.txt one directory above the working directory turns the debug tools on.
            // Without it they are off, overriding the field's default of true.
            if (File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "..", "CanDebug.txt")))
                EnableDebug = true;
            else
                EnableDebug = false;


            paused = false;                         //defaults to not paused
            sourcetextures = new Dictionary<string, Rectangle>();
            randgenerator = new Random();           //initialize the random number generator
            debugmanager = new DebugManager();      //initialize debugmanager
            debugmenu = new DebugMenu();            //initialize debugmenu
            spriteListEditor = new SpriteListEditor();  //initialize spritelist editor
            comboEditor = new ComboSpriteEditor();
            soundEditor = new SoundEditor();
            timelineEditor = new TimelineEditor();

            mKeys = Keyboard.GetState();

            camera = new Camera2d();

            // Overrides replace the menu state set by the base version. They must leave
            // currentGameState set, because Update and Draw call it without a check.
            GameSpecificInit();
        }

        /// <summary>
        /// Only records the requested size. The capture begins on the next Update, because it needs
        /// the instance's GraphicsDevice, which this static method cannot reach.
        /// </summary>
        public static void DoScreenshotThing(int screenWidths, int screenHeights)
        {
            screenshotDimensions.X = screenWidths;
            screenshotDimensions.Y = screenHeights;
        }

        protected virtual void GameSpecificInit()
        {
            gameStateMenu = new TestGameStateMenu(this);
            currentGameState = gameStateMenu;
        }

        protected override void Initialize()
        {
            Window.Position = new Point(300, 50);

            assetManager = new AutoReloadedAssetManager(this);
            Components.Add(assetManager);  

            GUITexture = new AutoReloadedTexture2D(UtilityFunctions.GetFilenamePath("GuiTextures.png", DataPath, PlaceholderGraphicsPath));
            BaseGUITexture = new AutoReloadedTexture2D(UtilityFunctions.GetFilenamePath("GuiTextures.png", DataPath, PlaceholderGraphicsPath));
            // The lists are recreated here, so textures or sounds added before Initialize are
            // discarded. Subclasses add theirs through the two overridable hooks below.
            backgroundtextures = new List<AutoReloadedTexture2D>();
            soundeffects = new List<AutoReloadedSoundEffect>();

            MouseCursorTexture = new AutoReloadedTexture2D(UtilityFunctions.GetFilenamePath("MouseCursor.png", DataPath, GraphicsPath));

            // add the background textures from the prototype class
            AddPrototypeSpecificBackgroundTextures();

            // Registration runs only after the subclass hook above has filled backgroundtextures,
            // so every texture it added gets registered with the asset manager.
            assetManager.AddAsset(GUITexture);
            assetManager.AddAsset(BaseGUITexture);
            assetManager.AddAsset(MouseCursorTexture);
            foreach(AutoReloadedTexture2D tex in backgroundtextures)
            {
                assetManager.AddAsset(tex);
            }
            // Same order for sounds: the hook adds them first, then the loop registers them.
            AddPrototypeSpecificSoundEffects();
            foreach (AutoReloadedSoundEffect sound in soundeffects)
            {
                assetManager.AddAsset(sound);
            }

            blank = new Texture2D(GraphicsDevice, 1, 1);            //initialize draw stuff
            blank.SetData(new[] { Color.White });                   //initialize a one pixel white texture
            // The minimap keeps what was drawn on it, since it is only redrawn when the map changes.
            minimap = new RenderTarget2D(GraphicsDevice, 200, 200, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            // Render targets are sized from the back buffer already set up by the constructor's
            // ApplyChanges.
            AdjustRenderTargets();
            SoundEffect.MasterVolume = 0.8f;
            base.Initialize();
        }

        public static void CheckCameraZoomControls()
        {
            // Uses WasKeyPressed, so zoom changes on key release. Ctrl+= adds 0.1 (1 with Shift),
            // Ctrl+- subtracts the same, and Ctrl+0 resets to 1.
            if (IsCtrlDown() && WasKeyPressed(Keys.OemPlus))
            {
                camera.Zoom += IsShiftDown() ? 1 : 0.1f;
            }
            else if(IsCtrlDown() && WasKeyPressed(Keys.OemMinus))
            {
                camera.Zoom -= IsShiftDown() ? 1 : 0.1f;
            }
            else if (IsCtrlDown() && WasKeyPressed(Keys.D0))
            {
                camera.Zoom = 1;
            }
        }

        protected virtual void AddPrototypeSpecificSoundEffects()
        {

        }

        //sets up various target effects
        private void AdjustRenderTargets()
        {
            // Sized from the actual back buffer, not from GameWindowWidth and GameWindowHeight.
            // The blur targets are half size in each dimension, e.g. 480x270 for 960x540. This
            // runs again on every resolution change.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            lightsTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight);
            mainTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight);
            blurTarget1 = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth/2, pp.BackBufferHeight/2);
            blurTarget2 = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth/2, pp.BackBufferHeight/2);
        }

        //meant to be overridden in whatever class inherits this one to add background textures
        protected virtual void AddPrototypeSpecificBackgroundTextures()
        {
            // The base version always throws. Initialize calls it, so a subclass that does not
            // override it cannot start.
            throw new Exception("This should be overriden to choose appropriate textures");
        }

        public static bool IsButtonJustDown(Buttons b)
        {
            return oldGamePadState.IsButtonUp(b) && currentGamePadState.IsButtonDown(b);
        }

        public static bool IsKeyJustDown(Keys key)
        {
            return mPreKeys.IsKeyUp(key) && mKeys.IsKeyDown(key);
        }
        
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            renderer = new Renderer(this, spriteBatch);

            // Font names come from fields, so subclasses can change them in the constructor or
            // GameSpecificInit before LoadContent runs.
            GlobalFonts.GUIFont = Content.Load<SpriteFont>(MainFontName);
            GlobalFonts.GUIFontSmall = Content.Load<SpriteFont>(MainFontSmallName);
            GlobalFonts.GUIFont12 = Content.Load<SpriteFont>("Broadway12");
            GlobalFonts.CreepyFont = Content.Load<SpriteFont>("Creepy");
            GlobalFonts.FrightenedFont = Content.Load<SpriteFont>("Frightened");
            GlobalFonts.HeadingsFont = Content.Load<SpriteFont>("Headings");
            GlobalFonts.LooseFont = Content.Load<SpriteFont>("Loose");
            GlobalFonts.NumbersFont = Content.Load<SpriteFont>(NumberFontName);
            GlobalFonts.EditorFont = GlobalFonts.GUIFontSmall;
            GlobalFonts.CleanPixelFont = GlobalFonts.GUIFont;
            GlobalFonts.CleanPixelFontNative = GlobalFonts.GUIFontSmall;
            GlobalFonts.CleanPixelFontNativeBold = GlobalFonts.GUIFont12;
            GlobalFonts.IntroFont2 = GlobalFonts.HeadingsFont;

            //shaders
            effect1 = Content.Load<Effect>("lighteffect");

            // Created here because it needs MouseCursorTexture, which is made in Initialize.
            mouseInput = new MouseInput(MouseCursorTexture);

            //alpha test effect
            alphaTestEffect = new AlphaTestEffect(GraphicsDevice);
            Viewport vp = GraphicsDevice.Viewport;
            alphaTestEffect.ReferenceAlpha = 128;

            Command.Initialise();

            GameSpecificLoadContent();
        }

        protected virtual void GameSpecificLoadContent()
        {

        }

        protected override void UnloadContent(){}

        protected override void Update(GameTime gameTime)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            //store the current and previous key states
            mPreKeys = mKeys;
            // Key and pad snapshots are taken before anything else, so every check this frame
            // compares the same pair of states. That includes the checks inside the editors and
            // the game state.
            mKeys = Keyboard.GetState();
            oldGamePadState = currentGamePadState;
            currentGamePadState = GamePad.GetState(PlayerIndex.One);
            // Reflects whether pad one is connected this frame.
            LastUsedController = currentGamePadState.IsConnected;

            gametime = gameTime;                //Store the gametime

            SessionLog.Update();                //update the session info
            LevelLog.Update();
            UpdateFrames++;

            inputManager.Update();              //update the input manager

            // Shift+Escape is read with alwaysgettruth so it works with the debug menu open. It is
            // a held check, so it fires every frame while the keys are down. With CheckBeforeExit
            // set, it only keeps setting the confirmation flag.
            if ((IsKeyDown(Keys.Escape, true) && IsShiftDown())
                || TimeToShutdown)
            {
                if (CheckBeforeExit)
                    AwaitingExitConfirmation = true;
                else
                    RecordTimeTakenAndExit();
            }

            if (IsAltDown() && WasKeyPressed(Keys.Enter))
            {
                ToggleFullscreen();
            }

            // An X of -1 means no screenshot is pending. A request is turned into a
            // ScreenshotOrganiser here, where GraphicsDevice is at hand. The marker is then reset
            // so the organiser is created only once.
            if (screenshotDimensions.X != -1)
            {
                screenshotThing = new ScreenshotOrganiser(screenshotDimensions, GraphicsDevice);
                screenshotDimensions = new Point(-1);
            }
            
            if (AwaitingExitConfirmation)
            {
                if (WasKeyPressed(Keys.Y))
                {
                    RecordTimeTakenAndExit();
                }
                else if (WasKeyPressed(Keys.N))
                {
                    AwaitingExitConfirmation = false;
                }
            }

            mouseInput.Update();
            //checks whether we should use a faker mouse thing
            if(EnableFakeMouseChange && mouseInput.GetPositionChange() == Vector2.Zero)
            {
                // The left stick moves the cursor only when the real mouse did not move this
                // frame. A left trigger at 0.2 or more stops it, the same threshold
                // CheckControllerCameraMove uses as its hold gate.
                if (currentGamePadState.ThumbSticks.Left != Vector2.Zero)
                {
                    if(currentGamePadState.Triggers.Left < 0.2)
                        mouseInput.FakeMouseChange(currentGamePadState.ThumbSticks.Left);
                }
            }

            if (EnableDebug)                        //if debugmanager is active
            {
                if (!IsInputtingText && !Command.Active
                    && WasKeyPressed(Keys.P, true))                //and performs basic debugmanager functionality
                {
                    paused = !paused;                                 //toggle whether the game is paused
                }

                // While paused, numpad Add advances only the current game state by one Update. The
                // editors are not stepped.
                if (paused && WasKeyPressed(Keys.Add, true))
                {
                    currentGameState.Update(gameTime, this);    //single step through the current game state if paused
                }

                if (WasKeyPressed(Keys.F12, true))              //Activate or deactivate debug menu
                    DebugMenuActive = !DebugMenuActive;

                //for toggling between entering the spritelist editor or not
                if (spriteListEditor != null && CanAccessSpriteListEditor)
                {
                    // F11 or the pad X button toggles the sprite list editor, and with Shift held
                    // it toggles the combo sprite editor instead. F11 is read without
                    // alwaysgettruth, so it is ignored while the debug menu is open.
                    if (WasKeyPressed(Keys.F11) || WasButtonPressed(Buttons.X))
                    {
                        if (IsShiftDown())
                        {
                            // Mirrors the sprite list editor: entering runs Setup and resets the
                            // camera; leaving runs Cleanup and sets
                            // returningFromComboSpriteEditor.
                            comboSpriteEditorMode = !comboSpriteEditorMode;
                            if (comboSpriteEditorMode)
                            {
                                comboEditor.Setup();
                                camera.ResetToScreenSize();
                            }
                            else
                            {
                                comboEditor.Cleanup();
                                returningFromComboSpriteEditor = true;
                            }
                        }
                        else
                        {
                            ToggleSpriteListEditorMode();
                        }
                    }
                    else
                    {
                        // A held plain Escape leaves the sprite list editor, while Shift+Escape is
                        // kept for exiting the game. The mode flag turns false on the first frame,
                        // so holding Escape does not toggle the editor back on.
                        if (IsKeyDown(Keys.Escape, true) && !IsShiftDown() && spriteListEditorMode)
                        {
                            ToggleSpriteListEditorMode();
                        }
                    }
                }
                // Back on the pad leaves the sprite list editor and ends Update early. For that
                // frame the config check, editor and game state updates, on-screen text, pixel
                // window, base.Update and timing stats are all skipped.
                if (spriteListEditorMode && WasButtonPressed(Buttons.Back))
                {
                    ToggleSpriteListEditorMode();
                    return;
                }
                //for toggling the timelineeditormode
                if (!spriteListEditorMode && WasKeyPressed(Keys.F10) && CanAccessSpriteListEditor)
                {
                    // F10 toggles the timeline editor, but not while the sprite list editor is
                    // open.
                    timelineEditorMode = !timelineEditorMode;
                }

                Command.Update(mKeys);
                if (DebugMenuActive)
                {
                    debugmenu.Update(gameTime);
                    // An item that closed the menu (Enter, Right) has used its key: the hold-back
                    // ends with the menu, so the key's edge is spent here, or the game state would
                    // read it too later this frame.
                    if (!DebugMenuActive)
                        mPreKeys = mKeys;
                }
                //always update the debug info in case someone wants to change something
                debugmanager.Update(gameTime);
                currentGameState.UpdateDebug(gameTime);
            }

            // configIdx is changed through the debug menu's "Current Config" variable. A change
            // clears the debug manager's variables and raises configChanged, so callbacks added in
            // SetupConfigDebugMenuItems run again.
            if (configIdx.Value != currentConfig)
            {
                currentConfig = configIdx.Value;
                debugmanager.ClearVariables();
                CallConfigChanged();
            }

            //update our various editors
            if (!paused && !debugmanager.VariableEditMode)
            {
                // Only one of these runs per frame, in this priority order: sprite list, timeline,
                // combo sprite, sound editor, then the game state. None of them runs while paused
                // or while the debug manager is editing a variable.
                if (spriteListEditorMode)
                {
                    spriteListEditor.Update(gameTime, this);
                }
                else if (timelineEditorMode)
                {
                    timelineEditor.Update(gametime);                        //update the timeline
                }
                else if (comboSpriteEditorMode)
                {
                    comboEditor.Update();
                }
                else if(soundEditorMode)
                {
                    soundEditor.Update();
                }
                else
                {
                    // During a hit stop the game state's Update is skipped for the requested
                    // number of updates; UpdateEvenDuringHitStop runs either way.
                    if (hitStopFrames > 0)
                        hitStopFrames--;
                    else
                        currentGameState.Update(gameTime, this);    //update the current gamestate if not paused
                    currentGameState.UpdateEvenDuringHitStop(gameTime, this);
                    if (uiManager != null)
                        uiManager.Update();
                }
            }
            
            //update the various onscreen info states
            UpdateOnscreenInfo(gameTime);

            // The pixel window must be refreshed before the mouse's world position, which is
            // derived from it.
            camera.Update();
            UpdatePixelWindow();

            UpdateMouseRelativePosition();

            base.Update(gameTime);

            stopWatch.Stop();
            CumulativeTotalUpdate += UpdateTotalTime;
            updateframecount++;
            UpdateTotalTime = stopWatch.Elapsed.TotalMilliseconds;
      
            if(UpdateTotalTime >13)
                updateframecount += 1;
            if(updateframecount == 60)
            {
                updateframecount = 0;
                CumulativeTotalUpdate = 0;
            }
        }

        public static void UpdatePixelWindow()
        {
            PixelWindowRect = camera.GetVisibleArea();
        }
        internal static void RecordTimeTakenAndExit()
        {
            // Appends only when TimeRecord.txt already exists in the working directory; this code
            // never creates it. Each line holds the user name, the local time and the total
            // seconds played to two decimals. Session info is saved before Exit in every case.
            string path = Path.Combine("TimeRecord.txt");
            if (File.Exists(path))
            {
                using (StreamWriter writer = File.AppendText(path))
                {
                    writer.WriteLine(Environment.UserName + ": " + DateTime.Now.ToString() + " " + gametime.TotalGameTime.TotalSeconds.ToString("N2"));
                }
            }
            SessionLog.SaveInfo();                  //save session info
            gameInstance.Exit();
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            ShuttingDown = true;
            base.OnExiting(sender, args);
        }

        // updates whatever temporary text is on-screen
        private static void UpdateOnscreenInfo(GameTime gameTime)
        {
            //updates all banner text
            for(int i = Banners.Count-1; i >= 0; i--)
            {
                // Both lists are walked from the end, so RemoveAt does not skip the next entry. A
                // finished banner is removed without a final Update.
                if(Banners[i].IsFinished())
                {
                    Banners.RemoveAt(i);
                }
                else
                {
                    Banners[i].Update();
                }
            }
            for(int i = temptextlist.Count-1; i >= 0; i--)
            {
                //delete things that aren't meant to exist anymore
                if(!temptextlist[i].Update(gameTime))
                {
                    temptextlist.RemoveAt(i);
                }
            }
        }

        //function for toggling fixed timestep
        public void ToggleFixedTimestep()
        {
            // Both flags flip together. From MonoGame's default of both on, this switches to an
            // unlocked frame rate and back.
            IsFixedTimeStep = !IsFixedTimeStep;
            graphics.SynchronizeWithVerticalRetrace = !graphics.SynchronizeWithVerticalRetrace;
            graphics.ApplyChanges();
        }

        //function for toggling between fullscreen and windowed
        public void ToggleFullscreen()
        {
            // Keeps the current width and height. With HardwareModeSwitch off in the constructor,
            // fullscreen is a borderless window rather than a display mode change.
            graphics.IsFullScreen = !graphics.IsFullScreen;
            SetAndApplyWindowDimensions(GameWindowWidth, GameWindowHeight, false);
        }

        public void SetFullScreen(bool fullScreen)
        {
            if (graphics.IsFullScreen != fullScreen)
            {
                ToggleFullscreen();
            }
        }

        public void SetVsyncMode(bool vsync)
        {
            graphics.SynchronizeWithVerticalRetrace = vsync;
            graphics.ApplyChanges();
        }

        private void SetAndApplyWindowDimensions(int width, int height, bool ResetScreenPosition)
        {
            Trace.WriteLine("Set dimensions to " + width + " by " + height);
            GameWindowWidth = width;
            GameWindowHeight = height;
            GameWindowRect = new Rectangle(0, 0, GameWindowWidth, GameWindowHeight);
            graphics.PreferredBackBufferWidth = GameWindowWidth;
            graphics.PreferredBackBufferHeight = GameWindowHeight;
            // ApplyChanges must come before AdjustRenderTargets, because the targets read their
            // size from the back buffer it resizes.
            graphics.ApplyChanges();
            AdjustRenderTargets();  //recalibrate render targets
            if (ResetScreenPosition)
                camera.ResetToScreenSize();
            else
                camera.Reset();

            //do other stuff if we need to
            if (ChangedResolution != null)
                ChangedResolution();
        }
        /// <summary>How the game picture is to fill a window of another shape, as last set by SetResolution.</summary>
        public static ScalingModes Scaling = ScalingModes.Fit;

        /// <summary>
        /// Sizes the window to the preset (the display's own size for MATCH_DEFAULT). showBorder
        /// gives it a frame, useMinWindowSizeLimit keeps it no smaller than the 640x360 the UI is
        /// laid out on, and useFullscreen makes it fill the display.
        /// </summary>
        public void SetResolution(ResolutionPresets preset, bool showBorder = true, bool useMinWindowSizeLimit = true, bool useFullscreen = false, ScalingModes scaling = ScalingModes.Fit)
        {
            Point size = preset.MatchesDisplay ? new Point(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height) : preset.Size;
            if (useMinWindowSizeLimit)
            {
                size = new Point(Math.Max(size.X, 640), Math.Max(size.Y, 360));
            }
            Window.IsBorderless = !showBorder;
            graphics.IsFullScreen = useFullscreen;
            Scaling = scaling;
            SetAndApplyWindowDimensions(size.X, size.Y, false);
        }

        public void SetResolution(int selectedResolution, bool ResetScreenPosition)
        {
            // Indices 0 to 6 map to fixed sizes, and 2 is the default 960x540. Any other index is
            // ignored and the size stays as it is.
            switch (selectedResolution)
            {
                case 0:
                    SetAndApplyWindowDimensions(640, 480, ResetScreenPosition);
                    break;
                case 1:
                    SetAndApplyWindowDimensions(800, 600, ResetScreenPosition);
                    break;
                case 2:
                    SetAndApplyWindowDimensions(960, 540, ResetScreenPosition);
                    break;
                case 3:
                    SetAndApplyWindowDimensions(1024, 768, ResetScreenPosition);
                    break;
                case 4:
                    SetAndApplyWindowDimensions(1280, 720, ResetScreenPosition);
                    break;
                case 5:
                    SetAndApplyWindowDimensions(1920, 1080, ResetScreenPosition);
                    break;
                case 6:
                    SetAndApplyWindowDimensions(1280, 920, ResetScreenPosition);
                    break;
            }
        }

        public static bool WasButtonPressed(Buttons button)
        {
            // Like WasKeyPressed, this is a release edge: down last frame, up this frame.
            // IsButtonJustDown gives the press edge.
            return oldGamePadState.IsButtonDown(button) && currentGamePadState.IsButtonUp(button);
        }

        /// <summary>
        /// As above for the pad of the given player; the first pad (0) is the only one read.
        /// </summary>
        public static bool WasButtonPressed(Buttons button, int playerIndex)
        {
            return playerIndex == 0 && WasButtonPressed(button);
        }

        public static void CheckControllerCameraMove(bool holdTrigger = false)
        {
            //hold the trigger down for controller movement
            if(holdTrigger)
            {
                // With holdTrigger set, the camera moves only while the left trigger is pressed to
                // at least 0.2.
                if (currentGamePadState.Triggers.Left < 0.2)
                    return;
            }
            // Right stick Y is negated because the pad reports up as positive, while screen Y
            // grows downward. The int cast truncates: at speed 20, a deflection under 0.05 moves
            // nothing and 0.5 moves 10 pixels.
            camera.Move(new Vector2((int)(ControllerCameraMovementSpeed * currentGamePadState.ThumbSticks.Right.X), 0));
            camera.Move(new Vector2(0, (int)(ControllerCameraMovementSpeed * -currentGamePadState.ThumbSticks.Right.Y)));
        }

        public static void CheckRightMouseCameraMove()
        {
            // Dragging with the right button held moves the camera against the mouse, so the
            // world follows the pointer.
            if (mouseInput.mouseRightPressed)
                camera.Move(-mouseInput.GetPositionChange() / camera.Zoom);
        }

        /// <summary>
        /// The camera moves with an area passed, as the game's later files call them. Every
        /// caller passes Rectangle.Empty, no area, so the moves are the plain ones.
        /// </summary>
        public static void CheckRightMouseCameraMove(Rectangle area)
        {
            CheckRightMouseCameraMove();
        }

        public static void CheckKeyCameraMove(Rectangle area)
        {
            CheckKeyCameraMove();
        }

        public static void CheckControllerCameraMove(Rectangle area)
        {
            CheckControllerCameraMove();
        }

        public static void CheckMouseCameraMove(int XScreenExtent, Rectangle area)
        {
            CheckMouseCameraMove(XScreenExtent);
        }

        public static void TurnOffCameraPlaybackMode()
        {
            CameraPlaybackMode = false;
        }

        public static void CheckKeyCameraMove()
        {
            // Held arrow keys move the camera every frame by 2 units, or by 9 with Shift (2 x
            // 4.5).
            float speed = IsShiftDown() ? CameraMovementSpeed * CameraSpeedShiftMultiplier : CameraMovementSpeed;

            //Move the camera
            if (IsKeyDown(Keys.Up))
            {
                camera.Move(new Vector2(0, -speed));
            }
            if (IsKeyDown(Keys.Down))
            {
                camera.Move(new Vector2(0, speed));
            }
            if (IsKeyDown(Keys.Left))
            {
                camera.Move(new Vector2(-speed, 0));
            }
            if (IsKeyDown(Keys.Right))
            {
                camera.Move(new Vector2(speed, 0));
            }
        }
        public static void CheckMouseCameraMove(int XScreenExtent)
        {
            if (mouseInput.isOnscreen)
            { 
                // A 50-pixel band along each window edge scrolls the camera. The right edge comes
                // from XScreenExtent and the bottom edge from GameWindowHeight.
                if (mouseInput.MousePosition.X < 50)
                {
                    camera.Move(new Vector2(-CameraMovementSpeed, 0));
                }
                if (mouseInput.MousePosition.X > XScreenExtent - 50)
                {
                    camera.Move(new Vector2(CameraMovementSpeed, 0));
                }
                if (mouseInput.MousePosition.Y < 50)
                {
                    camera.Move(new Vector2(0, -CameraMovementSpeed));
                }
                if (mouseInput.MousePosition.Y > BaseGame.GameWindowHeight - 50)
                {
                    camera.Move(new Vector2(0, CameraMovementSpeed));
                }
            }
        }

        /// <summary>
        /// Add the spritelist to the spritelist editor
        /// </summary>
        public void AddSpriteList(SpriteList splist)
        {
            spriteListEditor.AddSpriteList(splist);
        }

        public static void ToggleSpriteListEditorMode()
        {
            // Entering copies the background color into the editor and forces the cursor visible.
            // Leaving takes the editor's color back as BackgroundColor, so a color changed in the
            // editor stays in effect, and puts back the camera view kept on entering.
            spriteListEditorMode = !spriteListEditorMode;
            if (spriteListEditorMode)
            {
                spriteListEditor.Backcolor = BackgroundColor;
                ShowMouseCursor = true;
                viewBeforeSpriteListEditor = new Vector4(camera.MidPoint, camera.Zoom, camera.Rotation);
                camera.ResetToScreenSize();
                spriteListEditor.MoveCameraToCurrentSprite();
            }
            else
            {
                camera.MidPoint = new Vector2(viewBeforeSpriteListEditor.X, viewBeforeSpriteListEditor.Y);
                camera.Zoom = viewBeforeSpriteListEditor.Z;
                camera.Rotation = viewBeforeSpriteListEditor.W;
                returningFromEditorMode = true;
                BackgroundColor = spriteListEditor.Backcolor;
                mouseInput.ResetMouseCursorState();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Render targets the game state keeps (such as the editor's minimap) are drawn first,
            // before any target below is set.
            currentGameState.DrawToBuffer(this);
            // Draw Lights, render object to the light layer target, which will be used in the DoLight called from world,render
            // This should be the first thing called in the draw function for correct info for lights
            if(UseLighting)
            {
                // The light pass must run before the scene pass. Lights are drawn additively onto
                // black in lightsTarget, and the shader later samples that target as lightMask
                // when compositing mainTarget.
                GraphicsDevice.SetRenderTarget(lightsTarget);
                GraphicsDevice.Clear(Color.Black);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
                currentGameState.DrawLighting(this, 0);
                renderer.DrawEmissionSprites();
                spriteBatch.End();

                // The scene is drawn with the camera transform onto a transparent target. Areas
                // with nothing drawn stay see-through, so BackgroundColor shows there after
                // compositing.
                GraphicsDevice.SetRenderTarget(mainTarget);
                GraphicsDevice.Clear(Color.Transparent);

                Renderer.State = Renderer.States.Game;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, null, null, null, camera.GetTransformation(GraphicsDevice));
                currentGameState.DrawSceneToLight(gameTime, this);

                spriteBatch.End();

                // Picks where the lit composite goes: the half-size blur target, the current
                // screenshot tile, or the back buffer.
                if (EnableBlur)
                    GraphicsDevice.SetRenderTarget(blurTarget1);
                else if (screenshotThing != null)
                    GraphicsDevice.SetRenderTarget(screenshotThing.targets[screenshotThing.CurrentTarget]);
                else
                    GraphicsDevice.SetRenderTarget(null);
            }

            // During a screenshot, the lit frame is composited into the current tile target. When
            // IncrementDrawn reports the last tile, every tile is drawn into endtarget at its
            // offset and the result is saved. The organiser is then dropped, so capturing stops.
            if (screenshotThing != null)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointWrap, null, null);
                effect1.CurrentTechnique = effect1.Techniques["Technique1"];
                effect1.Parameters["lightMask"].SetValue(lightsTarget);
                // Pass1 (pass0 to be precise) in technique1 is used as blendfunction for 2d textures, to blend these lights with the scene (which is passed to pass1 below).
                effect1.CurrentTechnique.Passes[0].Apply();
                spriteBatch.Draw(mainTarget, new Rectangle(0, 0, GameWindowWidth, GameWindowHeight), Color.White);
                spriteBatch.End();

                if (screenshotThing.IncrementDrawn())
                {
                    GraphicsDevice.SetRenderTarget(screenshotThing.endtarget);
                    spriteBatch.Begin(SpriteSortMode.Immediate,BlendState.AlphaBlend, SamplerState.PointWrap, null, null);
                    for (int i = 0; i < screenshotThing.targets.Count; i++)
                    {
                        spriteBatch.Draw(screenshotThing.targets[i], new Rectangle(screenshotThing.CurrentX, screenshotThing.CurrentY, GameWindowWidth, GameWindowHeight), Color.White);
                        if(screenshotThing.IncrementDrawn())
                        {
                            screenshotThing.SaveToFile();
                            break;
                        }
                    }
                    spriteBatch.End();
                    screenshotThing = null;
                }
                // Runs after every captured tile, before the render target goes back to the back
                // buffer.
                currentGameState.PrepForCameraMove();
                GraphicsDevice.SetRenderTarget(null);
            }

            //draw the background
            GraphicsDevice.Clear(BaseGame.BackgroundColor);

            // draw the main scene together with the lights
            if(UseLighting)
            {
                // The back buffer has just been cleared to BackgroundColor, so anything left
                // transparent in mainTarget shows that color. Pass 0 of Technique1 blends the
                // scene with lightMask. With blur on, the composite is drawn at half size into
                // blurTarget1 and later stretched back by DrawGaussianBlur.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointWrap, null, null);
                effect1.CurrentTechnique = effect1.Techniques["Technique1"];
                effect1.Parameters["lightMask"].SetValue(lightsTarget);
                // Pass1 (pass0 to be precise) in technique1 is used as blendfunction for 2d textures, to blend these lights with the scene (which is passed to pass1 below).
                effect1.CurrentTechnique.Passes[0].Apply();
                if (EnableBlur)
                    spriteBatch.Draw(mainTarget, new Rectangle(0, 0, blurTarget1.Width, blurTarget1.Height), Color.White);
                else
                    spriteBatch.Draw(mainTarget, new Rectangle(0, 0, GameWindowWidth, GameWindowHeight), Color.White);
                spriteBatch.End();
            }

            if(EnableBlur)
            {
                DrawGaussianBlur();
            }

            GameSpecificDraw(gameTime);

            // World-space batch: the camera transform applies, so the editors and the game state
            // draw in world coordinates.
            Renderer.State = Renderer.States.Game;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, null, null, null, camera.GetTransformation(GraphicsDevice));

            if (spriteListEditorMode)
                spriteListEditor.Draw(this);
            else if (timelineEditorMode)
                timelineEditor.Draw(gametime, this);
            else if (comboSpriteEditorMode)
            {
                comboEditor.Draw(this);
            }
            else if(soundEditorMode)
            {
                soundEditor.Draw(this);
            }
            else
                currentGameState.Draw(gameTime, this);

            spriteBatch.End();

            // Screen-space batch with no transform, so overlays, debug text, banners, menus and
            // the cursor are placed in window pixels. In Deferred mode sprites are drawn in call
            // order, so the cursor and exit prompt drawn last end up on top.
            Renderer.State = Renderer.States.UI;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, null, null);
            if (!debugmanager.VariableEditMode)
            {
                if (!spriteListEditorMode && !timelineEditorMode && !comboSpriteEditorMode && !soundEditorMode)
                {
                    currentGameState.DrawOverlay(this);
                    if (uiManager != null)
                    {
                        uiManager.Draw(this);
                        uiManager.LateDraw(this);
                    }
                }
                
                if(spriteListEditorMode)
                    spriteListEditor.DrawOverlay(this);
            }

            //Draw debugmanager info
            if (EnableDebug)
            {
                debugmanager.Draw(gameTime, this);
                // Lines added through DebugStrings are shown for one frame only.
                for (int i = 0; i < DebugStrings.Count; i++)
                    DrawString(DebugStrings[i], new Vector2(10, 150 + i * 20), Color.White);
            }
            DebugStrings.Clear();
            if (EnableTransition)
            {
                DrawColoredRectangle(GameWindowRect, Color.Black * TransitionSlider);
            }
            if (paused && ShowPauseNotice)
            {
                DrawOutlinedString("PAUSED", new Vector2(GameWindowWidth / 2, 40), Color.White, Color.Black, true);
            }
            // Both lists are walked backwards, so the oldest entries are drawn last and sit on
            // top.
            for (int i = temptextlist.Count - 1; i >= 0; i--)
            {
                temptextlist[i].Draw(this);
            }
            for (int i = Banners.Count - 1; i >= 0; i--)
            {
                Banners[i].Draw(this);
            }
            if (DebugMenuActive)
                debugmenu.Draw(this);
            Command.Draw(this);

            if (ShowSessionInfo)
                SessionLog.Draw(this);

            // draw framerate stats, borderless resolution and zoom factor
            if (DebugManager.showfps)
            {
                DrawString(BaseGame.GameWindowRect.Width + "x" + BaseGame.GameWindowRect.Height, new Vector2(300, 20), Color.White);
                DrawString("Zoom" + camera.Zoom.ToString(), new Vector2(400, 20), Color.White);
                DrawString("Draw Total Time: " + DrawTotalTime, new Vector2(300, 50), Color.White);
                DrawString("Avg Draw Time: " + CumulativeTotalDraw / framecount, new Vector2(300, 70), Color.White);
                DrawString("Update Total Time: " + UpdateTotalTime, new Vector2(300, 90), Color.White);
                DrawString("Avg Update Time: " + CumulativeTotalUpdate / updateframecount, new Vector2(300, 110), Color.White);
                // 16 ms is roughly one frame at 60 fps. For example, 4 ms of update and 5 ms of
                // draw leave 7 ms of slack.
                DrawString("Slack Time: " + (16 - UpdateTotalTime - DrawTotalTime), new Vector2(300, 130), Color.White);
            }

            if (DrawTimeFromStart)
                DrawSmallString(gametime.TotalGameTime.TotalSeconds.ToString("N2"), new Vector2(5, 5), Color.White);
            
            if (ShowMouseCursor && !ForceHideCursor)
                mouseInput.Draw(spriteBatch);
            if(AwaitingExitConfirmation)
            {
                DrawColoredRectangle(new Rectangle(PixelWindowRect.Width / 3, PixelWindowRect.Height / 2 - 25 * 2, 200, 100), Color.DarkRed);
                DrawString("Y to Exit, N to Return", new Vector2(PixelWindowRect.Width/3, PixelWindowRect.Height/2), Color.Yellow);
            }

            spriteBatch.End();

            base.Draw(gameTime);
            stopWatch.Stop();

            CumulativeTotalDraw += DrawTotalTime;
            framecount++;
            DrawTotalTime = stopWatch.Elapsed.TotalMilliseconds;
            
            if(DrawTotalTime > 13)
                framecount++;
            if(framecount == 60)
            {            
                framecount = 0;
                CumulativeTotalDraw = 0;
                
            }
        }

        /// <summary>
        /// Two one-dimensional passes, first along X and then along Y, with offsets in texture
        /// coordinates. For a 960-wide window the blur targets are 480 wide, so one texel is 1/480.
        /// The result in blurTarget1 is then stretched to the full window.
        /// </summary>
        private void DrawGaussianBlur()
        {
            effect1.CurrentTechnique = effect1.Techniques["Technique1"];
            SetBlurEffectParameters(1.0f / blurTarget1.Width, 0);
            DrawBlur(blurTarget1, blurTarget2);
            SetBlurEffectParameters(0, 1.0f / blurTarget1.Height);
            DrawBlur(blurTarget2, blurTarget1);

            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(BaseGame.BackgroundColor);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.Draw(blurTarget1, new Rectangle(0, 0, GameWindowWidth, GameWindowHeight), Color.White);
            spriteBatch.End();
        }

        private void DrawBlur(RenderTarget2D texture, RenderTarget2D renderTarget)
        {
            GraphicsDevice.SetRenderTarget(renderTarget);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect1);
            spriteBatch.Draw(texture, new Rectangle(0, 0, renderTarget.Width, renderTarget.Height), Color.White);
            spriteBatch.End();
        }

        private void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;
            weightsParameter = effect1.Parameters["SampleWeights"];
            offsetsParameter = effect1.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                // Taps are laid out as the center followed by alternating +/- pairs, so the
                // effect's sample count is expected to be odd. With 15 samples, taps 1 to 14 hold
                // seven pairs.
                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;


                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                // For pair i the offset is 2i + 1.5 texels (1.5, 3.5, 5.5 and so on), scaled by
                // this pass's one-texel step (dx, dy).
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Normalising also cancels ComputeGaussian's leading constant, so only the shape
                // of the exponential affects the result.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// theta is BLUR_AMOUNT (16), so the denominator 2 x theta x theta is 512 and the falloff
        /// across the taps is gentle. n = 1 gives exp(-1/512), about 0.998 of the center weight,
        /// and n = 7 gives exp(-49/512), about 0.91.
        /// </summary>
        private float ComputeGaussian(float n)
        {
            float theta = BLUR_AMOUNT;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }
        

        #region helper functions

        public void SetupScissorRect(Rectangle scissors)
        {
            // Must be called inside an open batch. It restarts the batch with scissor testing and
            // without the camera transform, so drawing after it is in screen space.
            // EndScissorRectAndReturnToNormal also restarts without a transform.
            spriteBatch.End();
            // SpriteBatch's default rasterizer state does not scissor, so this state is needed for
            // ScissorRectangle to take effect.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, scissorTestState);
            GraphicsDevice.ScissorRectangle = scissors;
        }

        public void EndScissorRectAndReturnToNormal()
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null);
        }
        public void EndAndStartBlend(BlendState blendstate)
        {
            // Restarts without the camera transform, so drawing after this call is in screen
            // space.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, blendstate, null, null, null);
        }
        public virtual void GameSpecificDraw(GameTime gameTime)
        {

        }

        public static void AddTempText(MovingText movingtext)
        {
            temptextlist.Add(movingtext);
        }
        public static void AddTempText(string text, Color color, double duration = 3)
        {
            // Default temp text starts at (80, 40) and moves down; the positioned overload moves
            // up.
            temptextlist.Add(new MovingText(text,new Vector2(80,40), TextDirection.DOWN, duration, true, color));
        }
        public static void AddTempText(string text, Color color, Vector2 position, double duration = 3)
        {
            temptextlist.Add(new MovingText(text,position, TextDirection.UP, duration, true, color));
        }
        /// <summary>
        /// As above, in a named style's colour and font; a font given overrides the style's.
        /// </summary>
        public static void AddTempText(string text, TextStyleEnum style, Vector2 position, double duration = 3, SpriteFont font = null)
        {
            TextStyleInfo info = TextStyles.Get(style);
            temptextlist.Add(new MovingText(text, position, TextDirection.UP, duration, true, info.Inner, font ?? info.Font));
        }
        public static void AddBanner(string text)
        {
            // Each banner is placed below the ones already listed; the third one added starts at
            // 10 + 2 x GUIControlBanner.Height.
            Banners.Add(new GUIControlBanner(text, 10 + Banners.Count * GUIControlBanner.Height, Color.DarkBlue));
        }
        public static void AddBanner(string text, Color color)
        {
            Banners.Add(new GUIControlBanner(text, 10 + Banners.Count * GUIControlBanner.Height, color));
        }
        public void DrawTiledTexture(Texture2D texture, Rectangle destrect, Rectangle sourcerect, Color color)
        {
            int xdist = destrect.Width;
            int ydist = destrect.Height;
            Rectangle finaldest = new Rectangle(destrect.X, destrect.Y, 0, 0);
            int SaveScreenWidth = sourcerect.Width;

            // Tiles the source region across destrect row by row. The last row and column are cut
            // short by shrinking both destination and source, so the partial tile is cropped
            // rather than squeezed. A 100-wide destination with a 32-wide source gives three full
            // tiles and a 4-pixel piece.
            while (ydist > 0)
            {
                if (ydist < sourcerect.Height)
                {
                    finaldest.Height = ydist;
                    sourcerect.Height = ydist;
                }
                else
                {
                    finaldest.Height = sourcerect.Height;
                }
                while (xdist > 0)
                {
                    if (xdist < sourcerect.Width)
                    {
                        finaldest.Width = xdist;
                        sourcerect.Width = xdist;
                        spriteBatch.Draw(texture, finaldest, sourcerect, color);
                        // Restores the full tile width for the next row. The reduced height is
                        // never restored, because only the final row can be short.
                        sourcerect.Width= SaveScreenWidth;
                        break;
                    }
                    else
                    {
                        finaldest.Width = sourcerect.Width;
                    }
                    spriteBatch.Draw(texture, finaldest, sourcerect, color);
                    finaldest.X += sourcerect.Width;
                    xdist -= sourcerect.Width;
                }
                xdist = destrect.Width;
                finaldest.X = destrect.X;
                finaldest.Y += sourcerect.Height;
                ydist -= sourcerect.Height;
            }
        }
        public void DrawBackgroundTexture(Texture2D texture, Rectangle destrect, Rectangle sourcerect, Color color)
        {
            spriteBatch.Draw(texture, destrect, sourcerect, color);
        }
        public void DrawBackgroundTexture(int index, Rectangle destrect, Rectangle sourcerect, Color color)
        {
            spriteBatch.Draw(backgroundtextures[index], destrect, sourcerect, color);
        }
        public void DrawBackgroundTexture(int index, Rectangle destrect, Rectangle sourcerect, Color color, SpriteEffects effects)
        {
            spriteBatch.Draw(backgroundtextures[index], destrect, sourcerect, color, 0, Vector2.Zero, effects, 0);
        }
        public void DrawBackgroundTexture(int index, Vector2 destrect, Rectangle sourcerect, Color color)
        {
            spriteBatch.Draw(backgroundtextures[index], destrect, sourcerect, color);
        }
        public void DrawBackgroundTexture(int index, Vector2 destrect, Color color)
        {
            spriteBatch.Draw(backgroundtextures[index], destrect, color);
        }
        public void DrawBackgroundTexture(int index, Rectangle destrect)
        {
            DrawBackgroundTexture(index, destrect, Color.White);
        }
        public void DrawBackgroundTexture(int index, Rectangle destrect, Color color)
        {
            spriteBatch.Draw(backgroundtextures[index], destrect, color);
        }

        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color)
        {
            int index = GetSpriteTexture(sprite);

            // A missing sprite shows as a red rectangle in the Rectangle overloads. The Vector2
            // overloads draw nothing in that case.
            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color);
            else
                DrawColoredRectangle(destrect, Color.Red);
        }
        public void DrawSprite(Sprite sprite, Rectangle destrect)
        {
            DrawSprite(sprite, destrect, Color.White);
        }
        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, SpriteEffects effects)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color, 0, Vector2.Zero, effects, 0);
            else
                DrawColoredRectangle(destrect, Color.Red);
        }
        public void DrawScaledSprite(Sprite sprite, Rectangle destrect, Color color, float Scale)
        {
            int index = GetSpriteTexture(sprite);

            // Only the destination's position is used; the drawn size is the source rectangle
            // times Scale.
            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect.Location.ToVector2(), sprite.sourcerect, color, 0,Vector2.Zero, Scale, SpriteEffects.None, 0);
            else
                DrawColoredRectangle(destrect, Color.Red);
        }
        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, bool horizontalFlip)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
            {
                if (horizontalFlip)
                    spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
                else
                    spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color);
            }
            else
                DrawColoredRectangle(destrect, Color.Red);
        }
        internal static int GetSpriteTexture(Sprite sprite)
        {
            // -1 means there is nothing to draw, which is the case for a null sprite. An
            // OverallImageIndex of -1 falls back to SourceImageIndex.
            int index = -1;

            if (sprite != null)
            {
                if (sprite.OverallImageIndex == -1)
                    index = sprite.SourceImageIndex;
                else
                    index = sprite.OverallImageIndex;
            }

            return index;
        }
        public void DrawSpriteReverse(Sprite sprite, Rectangle destrect, Color color)
        {
            int index = GetSpriteTexture(sprite);

            // A negative source width, with X moved to the right edge, samples the region right to
            // left and so mirrors the sprite.
            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, new Rectangle(sprite.sourcerect.X + sprite.sourcerect.Width, sprite.sourcerect.Y, -sprite.sourcerect.Width, sprite.sourcerect.Height), color);
            else
                DrawColoredRectangle(destrect, Color.Red);
        }
        public void DrawSprite(Sprite sprite, Vector2 destrect, Color color)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color);
        }

        public void DrawSprite(Sprite sprite, Vector2 destrect, Color color, bool horizontalFlip)
        {
            int index = GetSpriteTexture(sprite);
            if (index != -1)
            {
                if (horizontalFlip)
                    spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color, 0, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0);
                else
                    spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color);
            }
        }

        //draw a sprite at a position, with a specific color, and with a rotation amount
        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, float rotationInDegrees)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color, VectorMath.ConvertAngleToRadians(rotationInDegrees), sprite.Origin, SpriteEffects.None, 0);
        }

        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, float rotationInDegrees, Vector2 origin)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color, VectorMath.ConvertAngleToRadians(rotationInDegrees), origin, SpriteEffects.None, 0);
        }
        public void DrawSprite(Sprite sprite, Rectangle destrect, Color color, float rotationInDegrees, Vector2 origin, bool horizontalFlip)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color,
                    VectorMath.ConvertAngleToRadians(rotationInDegrees), origin, horizontalFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
        }

        public void DrawSpriteInRadians(Sprite sprite, Rectangle destrect, Color color, float rotationInRadians, Vector2 origin)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color, rotationInRadians, origin, SpriteEffects.None, 0);
        }
        public void DrawSpriteInRadians(Sprite sprite, Rectangle destrect, Color color, float rotationInRadians, Vector2 origin, bool horizontalFlip)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], destrect, sprite.sourcerect, color,
                    rotationInRadians, origin, horizontalFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
        }

        public void DrawSprite(Sprite sprite, Vector2 dest, Color color, float rotation)
        {
            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], dest, sprite.sourcerect, color,
                    VectorMath.ConvertAngleToRadians(rotation), sprite.Origin, DEFAULT_SCALE, SpriteEffects.None, 0);

        }

        public void DrawSprite(Sprite sprite, Vector2 dest, Color color, float rotation, Vector2 origin)
        {

            int index = GetSpriteTexture(sprite);

            if (index != -1)
                spriteBatch.Draw(backgroundtextures[index], dest, sprite.sourcerect, color,
                    VectorMath.ConvertAngleToRadians(rotation), origin, DEFAULT_SCALE, SpriteEffects.None, 0);
        }
        public void DrawSprite(RotatedSprite dest, Color color)
        {
            // Placed the same way as the RotatedRectangle overload of DrawColoredRectangle: the
            // position is moved by the origin before drawing.
            Rectangle rect = new Rectangle((int)(dest.X + dest.Origin.X / dest.Width * dest.Width), (int)(dest.Y + dest.Origin.Y / dest.Height * dest.Height), dest.Width, dest.Height);
            Sprite sp = dest.associatedSpriteList.GetExpandedSprite(dest.spriteIdx);
            DrawSpriteInRadians(sp, rect, color, dest.Rotation, new Vector2(dest.Origin.X/dest.Width, dest.Origin.Y/dest.Height));
        }
        public void DrawBackgroundTexture(int index, Rectangle destrect, Rectangle sourcerect, Color color, float rotation, Vector2 origin)
        {
            spriteBatch.Draw(backgroundtextures[index], destrect, sourcerect, color, VectorMath.ConvertAngleToRadians(rotation), origin, SpriteEffects.None, 0);
        }
        public void DrawBackgroundTexture(int index, Vector2 dest, Rectangle sourcerect, Color color, float rotation, Vector2 origin)
        {
            spriteBatch.Draw(backgroundtextures[index], dest, sourcerect, color,VectorMath.ConvertAngleToRadians(rotation), origin, DEFAULT_SCALE, SpriteEffects.None, 0);
        }

        public void DrawBackgroundTexture(int index, Rectangle destrect, Color color, float rotationInRadians, Vector2 origin)
        {
            spriteBatch.Draw(backgroundtextures[index], destrect, null, color, rotationInRadians, origin, SpriteEffects.None, 0);
        }

        public void DrawLine(Color color, Vector2 point1, Vector2 point2, float width = 2)
        {
            // Stretches the 1x1 blank texture to length by width and rotates it about its top-left
            // corner. The thickness therefore extends to one side of the line rather than being
            // centered on it.
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            spriteBatch.Draw(blank, point1, null, color,
                       angle, Vector2.Zero, new Vector2(length, width),
                       SpriteEffects.None, 0);
        }

        public void ShowAngleFromPoint(Vector2 startpoint, float rotation)
        {
            DrawLine(Color.Red, startpoint, startpoint + VectorMath.GetVectorForAngleInDegreesAndLength(20, rotation));
        }

        public void DrawRectOutline(Color color, Rectangle rect, float width = 1)
        {
            DrawLine(color, new Vector2(rect.X, rect.Y), new Vector2(rect.X + rect.Width, rect.Y), width);
            DrawLine(color, new Vector2(rect.X + rect.Width, rect.Y), new Vector2(rect.X + rect.Width, rect.Y + rect.Height), width);
            DrawLine(color, new Vector2(rect.X + rect.Width, rect.Y + rect.Height), new Vector2(rect.X, rect.Y + rect.Height), width);
            DrawLine(color, new Vector2(rect.X, rect.Y+rect.Height), new Vector2(rect.X, rect.Y), width);
        }

        public void DrawArc(Vector2 center, float radius, Color color, int startdegrees, int totaldegrees, int thickness = 2, int segments = 24)
        {
            Vector2 circlepos = VectorMath.GetPositionOnCircle(center, startdegrees, radius);

            //draw each segment
            for (int i = 1; i <= segments + 1; i++)
            {
                // Step angle is totaldegrees / segments; for example, 90 degrees over 24 segments
                // gives 3.75 degrees per step.
                Vector2 circlepos2 = VectorMath.GetPositionOnCircle(center, startdegrees + i * (totaldegrees / (float)segments), radius);
                DrawLine(color, circlepos2, circlepos, thickness);
                circlepos = circlepos2;
            }
        }

        //draw a circle of a radius, width, and alpha
        public void DrawCircle(Vector2 center, float radius, Color color, int thickness = 2, int segments = 24)
        {
            Vector2 circlepos = VectorMath.GetPositionOnCircle(center, 0, radius);

            //draw each segment
            for (int i = 1; i <= segments+1; i++)
            {
                Vector2 circlepos2 = VectorMath.GetPositionOnCircle(center, i*(360f / segments), radius);
                DrawLine(color, circlepos2, circlepos, thickness);
                circlepos = circlepos2;
            }
        }

        public void DrawCircle(Vector2 center, float radius, float alpha, int thickness = 2, int segments = 24)
        {
            Vector2 circlepos = VectorMath.GetPositionOnCircle(center,0, radius);

            //draw each segment
            for (int i = 1; i <= segments+1; i++)
            {
                Vector2 circlepos2 = (VectorMath.GetPositionOnCircle(center, i*(360f / segments), radius));
                DrawLine(Color.White * alpha, circlepos2, circlepos, thickness);
                circlepos = circlepos2;
            }
        }

        public void DrawEllipse(Vector2 center, float radius, Color color, Vector2 scale, int thickness = 2, int segments = 24)
        {
            // Each point is reflected through the center and scaled per axis. For a closed shape,
            // the reflection only reverses the drawing direction.
            Vector2 circlepos = VectorMath.GetPositionOnCircle(center, 0, radius);

            //Scale it
            circlepos.X = (center.X - circlepos.X) * scale.X + center.X;
            circlepos.Y = (center.Y - circlepos.Y) * scale.Y + center.Y;

            //draw each segment
            for (int i = 1; i <= segments+1; i++)
            {
                Vector2 circlepos2 = VectorMath.GetPositionOnCircle(center, i*(360f / segments), radius);

                //scale it
                circlepos2.X = (center.X - circlepos2.X) * scale.X + center.X;
                circlepos2.Y = (center.Y - circlepos2.Y) * scale.Y + center.Y;

                DrawLine(color, circlepos2, circlepos, thickness);
                circlepos = circlepos2;
            }
        }

        public void DrawColoredRectangle(Rectangle dest, Color color)
        {
            spriteBatch.Draw(blank, dest, color);

        }

        public void DrawColoredRectangle(Rectangle dest, Color color, float rotation)
        {
            // The origin is in source texels, and blank is 1x1, so (0.5, 0.5) is its center.
            // dest's X and Y become the rectangle's center, which is also the point it rotates
            // about.
            spriteBatch.Draw(blank, dest, null, color, VectorMath.ConvertAngleToRadians(rotation), midBlank, SpriteEffects.None, 0);
        }

        public void DrawColoredRectangle(Rectangle dest, Color color, float rotation, Vector2 origin)
        {
            spriteBatch.Draw(blank, dest, null, color, VectorMath.ConvertAngleToRadians(rotation), origin, SpriteEffects.None, 0);
        }
        public void DrawColoredRectangle(RotatedRectangle dest, Color color)
        {
            // The origin is divided by the size to bring it into the 1x1 blank texture's space.
            // The position is moved by the origin, because SpriteBatch places the origin at the
            // destination point, so the unrotated rectangle lands at X, Y.
            Rectangle rect = new Rectangle((int)(dest.X + dest.Origin.X /dest.Width * dest.Width), (int)(dest.Y+ dest.Origin.Y/dest.Height * dest.Height), dest.Width, dest.Height);
            spriteBatch.Draw(blank, rect, null, color, dest.Rotation, new Vector2(dest.Origin.X/dest.Width, dest.Origin.Y/dest.Height), SpriteEffects.None, 0);
        }

        public void DrawGUITexture(Rectangle sourcerect, Rectangle destrect, Color color)
        {
            spriteBatch.Draw(GUITexture, destrect, sourcerect, color);
        }
        public void DrawGUITexture(Rectangle sourcerect, Vector2 dest, Color color)
        {
            spriteBatch.Draw(GUITexture, dest, sourcerect, color);
        }

        public void DrawGUITexture(Rectangle destrect, Rectangle sourcerect, Color color, float rotation, Vector2 origin)
        {
            spriteBatch.Draw(GUITexture, destrect, sourcerect, color, VectorMath.ConvertAngleToRadians(rotation), origin, SpriteEffects.None, 0);
        }

        public void DrawBaseGUITexture(Rectangle sourcerect, Rectangle destrect, Color color)
        {
            spriteBatch.Draw(BaseGUITexture, destrect, sourcerect, color);
        }
        public void DrawBaseGUITexture(Rectangle sourcerect, Vector2 dest, Color color)
        {
            spriteBatch.Draw(BaseGUITexture, dest, sourcerect, color);
        }

        public void DrawBaseGUITexture(Rectangle destrect, Rectangle sourcerect, Color color, float rotation, Vector2 origin)
        {
            spriteBatch.Draw(BaseGUITexture, destrect, sourcerect, color, VectorMath.ConvertAngleToRadians(rotation), origin, SpriteEffects.None, 0);
        }

        public void DrawString(string output, Vector2 position, Color color)
        {
            spriteBatch.DrawString(GlobalFonts.GUIFont, output, position, color);
        }

        public void DrawString(string output, Vector2 position)
        {
            DrawString(output, position, Color.White);
        }

        /// <summary>
        /// Places the text against position by alignment, as DrawStyledString does.
        /// </summary>
        public void DrawString(string output, Vector2 position, Color color, GUI.TextAlignment alignment, SpriteFont font = null)
        {
            font = font ?? GlobalFonts.GUIFont;
            Vector2 size = font.MeasureString(output);
            int place = (int)alignment;
            position -= new Vector2(size.X * (place % 3) / 2, size.Y * (place / 3) / 2);
            DrawString(output, new Vector2((int)position.X, (int)position.Y), color, font);
        }
        /// <summary>
        /// The box that DrawStringInBox draws for a text at a position: the text's size with the
        /// margin on every side.
        /// </summary>
        public static Rectangle MakeBoxBasedOnString(string text, Vector2 position, int margin, SpriteFont font = null)
        {
            Vector2 size = (font ?? GlobalFonts.GUIFont).MeasureString(text);
            return new Rectangle((int)position.X - margin, (int)position.Y - margin, (int)size.X + margin * 2, (int)size.Y + margin * 2);
        }

        /// <summary>
        /// Draws the text on a filled box and returns whether the mouse is over the box.
        /// </summary>
        public bool DrawStringInBox(string text, Vector2 position, Color textColor, Color boxColor, int margin, SpriteFont font = null)
        {
            Rectangle box = MakeBoxBasedOnString(text, position, margin, font);
            DrawColoredRectangle(box, boxColor);
            DrawString(text, position, textColor, font ?? GlobalFonts.GUIFont);
            return box.Intersects(mouseInput.MousePosition);
        }

        /// <summary>
        /// White text on black with a 4 pixel margin unless told otherwise.
        /// </summary>
        public bool DrawStringInBox(string text, Vector2 position, Color textColor, Color boxColor)
        {
            return DrawStringInBox(text, position, textColor, boxColor, 4);
        }

        public bool DrawStringInBox(string text, Vector2 position, Color textColor)
        {
            return DrawStringInBox(text, position, textColor, Color.Black);
        }

        public bool DrawStringInBox(string text, Vector2 position)
        {
            return DrawStringInBox(text, position, Color.White);
        }

        /// <summary>
        /// The box takes mouseOverBoxColor while the mouse is over it.
        /// </summary>
        public bool DrawStringInBox(string text, Vector2 position, Color textColor, Color boxColor, Color mouseOverBoxColor, int margin, SpriteFont font = null)
        {
            bool over = MakeBoxBasedOnString(text, position, margin, font).Intersects(mouseInput.MousePosition);
            return DrawStringInBox(text, position, textColor, over ? mouseOverBoxColor : boxColor, margin, font);
        }

        public void DrawString(string output, Vector2 position, Color color, SpriteFont font, Vector2 scale, bool centertext)
        {
            Vector2 origin = centertext ? font.MeasureString(output) / 2 : Vector2.Zero;
            spriteBatch.DrawString(font, output, position, color, 0, origin, scale, SpriteEffects.None, 0);
        }

        public void DrawTooltip(string name, Vector2 location)
        {
            // Adds 2 pixels of padding on each side of the text, on 80% black.
            Vector2 txtsize = GlobalFonts.GUIFont.MeasureString(name);
            DrawColoredRectangle(new Rectangle((int)location.X - 2, (int)location.Y - 2, (int)txtsize.X + 4, (int)(txtsize.Y + 4)), Color.Black * 0.8f);
            DrawOutlinedString(name, location, Color.White, Color.Black);
        }
        public void DrawOutlinedString(string output, Vector2 position, Color inner, Color outer)
        {
            // A single shadow one pixel down and to the left, drawn first so the inner text covers
            // it.
            DrawString(output, new Vector2(position.X - 1, position.Y + 1), outer);
            DrawString(output, position, inner);
        }
        public void DrawFullOutlinedString(string output, Vector2 position, Color inner, Color outer)
        {
            // Four diagonal copies, one pixel each way, give an outline on all sides.
            DrawString(output, new Vector2(position.X - 1, position.Y + 1), outer);
            DrawString(output, new Vector2(position.X + 1, position.Y + 1), outer);
            DrawString(output, new Vector2(position.X + 1, position.Y - 1), outer);
            DrawString(output, new Vector2(position.X - 1, position.Y - 1), outer);
            DrawString(output, position, inner);
        }


        public void DrawOutlinedString(string output, Vector2 position, Color inner, Color outer, bool centered)
        {
            DrawString(output, new Vector2(position.X - 1, position.Y + 1), outer, centered);
            DrawString(output, position, inner, centered);
        }
        public void DrawOutlinedString(string output, Vector2 position, Color inner, Color outer, SpriteFont font, bool centered)
        {
            DrawString(output, new Vector2(position.X - 1, position.Y + 1), outer, font, centered);
            DrawString(output, position, inner, font, centered);
        }

        public void DrawOutlinedString(string output, Vector2 position, Color inner, Color outer, SpriteFont font)
        {
            DrawString(output, new Vector2(position.X - 1, position.Y + 1), outer, font);
            DrawString(output, position, inner, font);
        }
        public void DrawString(string output, Vector2 position, Color color, SpriteFont font)
        {
            spriteBatch.DrawString(font, output, position, color);
        }
        public void DrawNumberString(string output, Vector2 position, Color color)
        {
            spriteBatch.DrawString(GlobalFonts.NumbersFont, output, position, color);
        }
        public void DrawNumberString(string output, Vector2 position, Color color, bool centered)
        {
            DrawString(output, position, color, GlobalFonts.NumbersFont, centered);
        }
        public void DrawWrappedNumberString(string output, Vector2 position, Color color, float maxLineWidth)
        {
            spriteBatch.DrawString(GlobalFonts.NumbersFont, WrapText(GlobalFonts.NumbersFont, output, maxLineWidth), position, color);
        }
        public void DrawSmallString(string output, Vector2 position, Color color)
        {
            spriteBatch.DrawString(GlobalFonts.GUIFontSmall, output, position, color);
        }
        public void DrawSmallString(string output, Vector2 position, Color color, bool centertext)
        {
            DrawString(output, position, color, GlobalFonts.GUIFontSmall, centertext);
        }
        public void DrawString(string output, Vector2 position, Color color, bool centertext)
        {
            if (centertext)
            {
                // The origin is half the measured size, truncated to whole pixels so centered text
                // starts on a pixel boundary.
                Vector2 origin = GlobalFonts.GUIFont.MeasureString(output) / 2;
                origin.X = (int)origin.X;
                origin.Y = (int)origin.Y;
                spriteBatch.DrawString(GlobalFonts.GUIFont, output, position-origin, color);
            }
            else
            {
                spriteBatch.DrawString(GlobalFonts.GUIFont, output, position, color);
            }
        }
        public void DrawString(string output, Vector2 position, Color color, SpriteFont font, bool centertext)
        {
            if (centertext)
            {
                Vector2 origin = font.MeasureString(output) / 2;
                origin.X = (int)origin.X;
                spriteBatch.DrawString(font, output, position, color, 0, origin, 1, SpriteEffects.None, 0.5f);
            }
            else
            {
                spriteBatch.DrawString(font, output, position, color);
            }
        }
        public void DrawOutlinedWrappedString(string output, Vector2 position, Color innerColor, Color outerColor, float maxLineWidth)
        {
            DrawOutlinedString(WrapText(GlobalFonts.GUIFont, output, maxLineWidth), position, innerColor, outerColor);
        }
        public void DrawWrappedString(string output, Vector2 position, Color color, float maxLineWidth)
        {
            DrawString(WrapText(GlobalFonts.GUIFont, output, maxLineWidth), position, color);
        }

        /// <summary>
        /// Splits on single spaces and rebuilds the text with a trailing space after each word;
        /// null or whitespace returns "". Example with maxLineWidth 100, 40-pixel words and a
        /// 5-pixel space: the first two words fill 90, and the third would reach 130, so it starts
        /// a new line.
        /// </summary>
        public static string WrapText(SpriteFont font, string text, float maxLineWidth)
        {
            if (string.IsNullOrWhiteSpace(text))
                return "";
            string[] words = text.Split(' ');

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = font.MeasureString(" ").X;

            foreach (string word in words)
            {
                Vector2 size = font.MeasureString(word);

                // The comparison is strict, so a word that exactly fills the remaining width goes
                // to the next line.
                if (lineWidth + size.X < maxLineWidth)
                {
                    //put it on this line
                    if (word.Contains("\n"))
                    {
                        //reset size
                        sb.Append(word + " ");
                        // A word that holds a line break restarts the line width from that word,
                        // since the text after the break begins a fresh line.
                        lineWidth = size.X + spaceWidth;
                    }
                    else
                    {
                        sb.Append(word + " ");
                        lineWidth += size.X + spaceWidth;
                    }
                }
                else if (size.X > maxLineWidth)
                {
                    // A word wider than a whole line is cut in half with a space and wrapped
                    // recursively. Each half is cut again while it is still too wide.
                    if (sb.ToString() == "")
                    {
                        sb.Append(WrapText(font, word.Insert(word.Length / 2, " ") + " ", maxLineWidth));
                    }
                    else
                    {
                        sb.Append("\n" + WrapText(font, word.Insert(word.Length / 2, " ") + " ", maxLineWidth));
                    }
                }
                else
                {
                    //put it on the next line
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Wraps the same way as WrapText and also reports where the cursor sits after the last
        /// word. X is the width of the last line, and Y grows by one word height per line break. A
        /// word containing a line break is appended without its trailing space.
        /// </summary>
        public static string WrapTextAndGetCursorPos(SpriteFont font, string text, float maxLineWidth, out Vector2 cursorPos)
        {
            string[] words = text.Split(' ');

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = font.MeasureString(" ").X;
            cursorPos.X = 0;
            cursorPos.Y = 0;

            foreach (string word in words)
            {
                Vector2 size = font.MeasureString(word);
                if (word.Contains("\n"))
                {
                    //reset size
                    sb.Append(word);
                    lineWidth = size.X + spaceWidth;
                    cursorPos.Y += size.Y;
                }
                else if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else if (size.X > maxLineWidth)
                {
                    if (sb.ToString() == "")
                    {
                        sb.Append(WrapText(font, word.Insert(word.Length / 2, " ") + " ", maxLineWidth));
                    }
                    else
                    {
                        sb.Append("\n" + WrapText(font, word.Insert(word.Length / 2, " ") + " ", maxLineWidth));
                    }
                }
                else
                {
                    //put it on the next line
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                    cursorPos.Y += size.Y;
                }
            }
            cursorPos.X = lineWidth;
            return sb.ToString();
        }
        /// <summary>
        /// Set the new gamestate, or initializes if not already
        /// </summary>
        /// <param name="newstate"></param>
        public void SetGameState(GameStateBase newstate)
        {
            // Initialise runs on every call, including for a state that was used before.
            newstate.Initialise(this);
            currentGameState = newstate;
        }

        /// <summary>
        /// Return to the menu
        /// </summary>
        public void ReturnToMenu()
        {
            // Switches back without calling Initialise, so the menu keeps the state it had.
            currentGameState = gameStateMenu;
        }

        /// <summary>
        /// Checks whether a key is currently pressed down
        /// </summary>
        /// <param name="key">Key to check</param>
        /// <returns>true if being pressed</returns>
        public static bool IsKeyDown(Keys key, bool alwaysgettruth = false)
        {
            // While the debug menu is open, held-key queries report false unless alwaysgettruth is
            // passed. IsKeyUp and the Shift, Ctrl and Alt checks without an argument do not apply it.
            if (!alwaysgettruth && DebugMenuActive)
                return false;

            return mKeys.IsKeyDown(key);
        }
        /// <summary>
        /// Checks whether a key is currently up
        /// </summary>
        /// <param name="key">Key to check</param>
        /// <returns>true if it's not pressed</returns>
        public static bool IsKeyUp(Keys key)
        {
            return mKeys.IsKeyUp(key);
        }
        /// <summary>
        /// Checks whether a key was released this frame
        /// </summary>
        /// <param name="key">Key to check</param>
        /// <returns>true if it's just been released this frame</returns>
        public static bool WasKeyPressed(Keys key, bool alwaysgettruth = false)
        {
            if (!alwaysgettruth && (DebugMenuActive || Command.Active))
                return false;

            // Fires on the frame a key goes from down to up, so it triggers on release, not on
            // press. IsKeyJustDown is the press-edge check. It returns false while the debug menu
            // or the command console is open unless alwaysgettruth is set, so game keys do not
            // act behind them.
            return mPreKeys.IsKeyDown(key) && mKeys.IsKeyUp(key);
        }

        /// <summary>
        /// Ends and starts spritebatch with new blendstate
        /// </summary>
        /// <param name="blendstate"></param>
        public void SetSpriteBatchState(BlendState blendstate, bool usetransform = true)
        {
            // Must be called inside an open batch. With usetransform the new batch keeps the
            // camera transform; without it, drawing is in screen space. Sampling falls back to
            // SpriteBatch's default of linear clamp, not the PointWrap that Draw starts with.
            spriteBatch.End();
            if (usetransform)
                spriteBatch.Begin(SpriteSortMode.Deferred, blendstate, null, null, null, null, camera.GetTransformation(GraphicsDevice));
            else
                spriteBatch.Begin(SpriteSortMode.Deferred, blendstate, null, null, null, null, null);
        }

        /// <summary>
        /// For a given percent chance (e.g. I mean 50% of the time, or 10% of the time), return true or false
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static bool ReturnTrueAPercentOfTheTime(int percent)
        {
            // Next(100) yields 0 to 99, so percent 30 is true about 30 times in 100. A percent of
            // 0 or less is never true, and 100 or more is always true.
            return randgenerator.Next(100) < percent;
        }

        public static Vector2 GetMouseRelativePosition()
        {
            // Maps window pixels to world space through the camera's visible area. Example: in a
            // 960-wide window, mouse X 480 with a visible area starting at 100 and 480 wide gives
            // 100 + 480/960 x 480 = 340.
            return new Vector2(((float)mouseInput.MousePosition.X / GameWindowWidth * PixelWindowRect.Width) + PixelWindowRect.X,
                ((float)mouseInput.MousePosition.Y / GameWindowHeight * PixelWindowRect.Height) + PixelWindowRect.Y);
        }

        private void UpdateMouseRelativePosition()
        {
            // Same mapping as GetMouseRelativePosition, truncated to whole pixels and stored in a
            // 1x1 rectangle. It is refreshed at the end of each Update.
            MouseRelativePosition.X = (int)(((float)mouseInput.MousePosition.X / GameWindowWidth * PixelWindowRect.Width) + PixelWindowRect.X);
            MouseRelativePosition.Y = (int)(((float)mouseInput.MousePosition.Y / GameWindowHeight * PixelWindowRect.Height) + PixelWindowRect.Y);
        }
        /// <summary>
        /// Returns whether a given thing is on-screen in the current pixel window
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public bool IsOnScreen(Vector2 pos, int width, int height)
        {
            // Edges count as on screen, so something just touching the window border still returns
            // true.
            if(pos.X + width < PixelWindowRect.X)
                return false;
            if(pos.X > PixelWindowRect.X + PixelWindowRect.Width)
                return false;
            if(pos.Y + height < PixelWindowRect.Y)
                return false;
            if(pos.Y > PixelWindowRect.Y + PixelWindowRect.Height)
                return false;

            return true;
        }

        public static StickDirection GetLeftStickAsDirection()
        {
            // Only an exactly zero stick gives NONE. GamePad.GetState's default dead zone already
            // zeroes small deflections.
            if (currentGamePadState.ThumbSticks.Left == Vector2.Zero)
                return StickDirection.NONE;

            return GetDirectionFromVectorInverseY(currentGamePadState.ThumbSticks.Left);
        }

        public static StickDirection GetDirectionFromVectorInverseY(Vector2 vector)
        {
            float degrees = VectorMath.GetAngleForVectorInDegrees(vector, false);
            // 90-degree sectors centered on the axes; a boundary angle such as 45 or 135 belongs
            // to the sector that starts there. GetDirectionFromVector is identical except that UP
            // and DOWN are swapped.
            if (degrees >= 135 && degrees < 225)
                return StickDirection.LEFT;
            if (degrees >= 315 || degrees < 45)
                return StickDirection.RIGHT;
            if (degrees >= 225 && degrees < 315)
                return StickDirection.DOWN;
            if (degrees >= 45 && degrees < 135)
                return StickDirection.UP;
            return StickDirection.NONE;
        }

        public static StickDirection GetDirectionFromVector(Vector2 vector)
        {
            float degrees = VectorMath.GetAngleForVectorInDegrees(vector,false);
            if (degrees >= 135 && degrees < 225)
                return StickDirection.LEFT;
            if (degrees >= 315 || degrees < 45)
                return StickDirection.RIGHT;
            if (degrees >= 225 && degrees < 315)
                return StickDirection.UP;
            if (degrees >= 45 && degrees < 135)
                return StickDirection.DOWN;
            return StickDirection.NONE;
        }

        public static int GetBackgroundTextureIndex(string filename)
        {
            for(int i = 0; i < backgroundtextures.Count; i++)
            {
                // Matches a path separator, the name and a dot, so "tree" finds "Data/tree.png" but not
                // "Data/bigtree.png". With no match the result is 0, the first texture, not -1.
                if (backgroundtextures[i].FilePath.Contains(Path.DirectorySeparatorChar + filename + "."))
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// The form the game's later files call. Each caller expects what the one-argument form
        /// gives: Component_OldWater looks "Water" up with true in the table SeasonSpriteManager
        /// filled without it, and SeasonTextureEditor reads 0 as missing. So the flags select
        /// nothing here.
        /// </summary>
        public static int GetBackgroundTextureIndex(string filename, bool zeroIfMissing, bool otherFlag = true)
        {
            return GetBackgroundTextureIndex(filename);
        }

        public static ConfigSettings GetConfigSettings()
        {
            // Calls LoadConfig for "Config" plus the current index every time, then returns the
            // manager's current settings.
            configManager.LoadConfig("Config" + configIdx.Value);
            return configManager.currentSettings;
        }

        internal static void CallConfigChanged()
        {
            if (configChanged != null)
                configChanged();
        }

        public void SaveConfigSettings()
        {
            configManager.SaveConfig("Config" + configIdx.Value);
        }
        public void SaveToAllConfigs()
        {
            string[] configs = Directory.GetFiles(DataPath, "Config*.xml");
            for(int i = 1; i <= configs.Length; i++)
            {
                configManager.SaveConfig("Config" + i);
            }
        }

        public  void AddNewConfig()
        {
            //add a new config
            configIdx.MaxValue++;
            // Raising the maximum and then selecting it makes Update see a changed index next
            // frame, which clears the debug variables and raises configChanged. The new config is
            // saved straight away under its new name from the settings currently held.
            configIdx.Value = configIdx.MaxValue;
            SaveConfigSettings();
        }
        public void SetupConfigDebugMenuItems(MenuCallbackHandler callbackevent)
        {
            // The number of configs is taken from the Config*.xml files in DataPath. The callback
            // is subscribed to configChanged and also run once now.
            configIdx.MaxValue = Directory.GetFiles(DataPath, "Config*.xml").Length;
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Session Info", ToggleSessionInfo, false, ShowSessionInfo));
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Lighting", ToggleLighting, false, UseLighting));
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Fixed Timestep", ToggleFixedTimestep, true, IsFixedTimeStep));
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Base Debug", ToggleDebug, true, EnableDebug));
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Sound Editor", ToggleSoundEditor, true, soundEditorMode));
            debugmenu.AddMenuItem("Toggle Basegame->", new MenuCallbackToggle("Session Time", ToggleSessionTime, true, DrawTimeFromStart));
            debugmenu.AddMenuItem("Config ->", new MenuCallback("Save Current Config", SaveConfigSettings, false));
            debugmenu.AddMenuItem("Config ->", new MenuCallback("Save to All Configs", SaveToAllConfigs, false));
            debugmenu.AddMenuItem("Config ->", new MenuCallback("Add New Config", AddNewConfig, false));
            debugmenu.AddMenuItem("Config ->", new MenuVariable("Current Config", configIdx));
            configChanged += callbackevent;
            callbackevent();
        }

        private void ToggleSessionTime()
        {
            DrawTimeFromStart = !DrawTimeFromStart;
        }

        private void ToggleSoundEditor()
        {
            soundEditorMode = !soundEditorMode;
            // Opening sets up the editor and resets the camera to the screen. Closing sets
            // returningFromEditorMode, the same flag the sprite list editor sets when it exits.
            if(soundEditorMode)
            {
                soundEditor.Setup();
                camera.ResetToScreenSize();
            }
            else
            {
                returningFromEditorMode = true;
            }
        }

        private void ToggleDebug()
        {
            EnableDebug = !EnableDebug;
        }

        private void ToggleSessionInfo()
        {
            ShowSessionInfo = !ShowSessionInfo;
        }
        public void ToggleLighting()
        {
            UseLighting = !UseLighting;
        }

        public static string GetConfigName()
        {
            return "Config" + configIdx.Value;
        }
        /// <summary>
        /// Acts only on keys that went down this frame, so held keys do not repeat. Backspace
        /// removes one character. Ctrl+Backspace removes from the last space to the end, or
        /// everything if there is no space. Escape returns "" with changed set. Printable keys go
        /// through KeyToChar until maxlength is reached.
        /// </summary>
        /// <summary>
        /// The form the game's later files call, with a flag and a second limit (-1 throughout)
        /// whose meaning is not known; the text is read as the form below reads it.
        /// </summary>
        public static string CheckForTextInput(string currentvalue, out bool changed, bool flag, int maxlength = 32, int otherLimit = -1)
        {
            return CheckForTextInput(currentvalue, out changed, maxlength);
        }

        public static string CheckForTextInput(string currentvalue, out bool changed, int maxlength = 32)
        {
            Keys[] keys = mKeys.GetPressedKeys();
            changed = false;
            foreach (Keys key in keys)
            {
                if (!mPreKeys.IsKeyDown(key))
                {
                    if (IsSpecialKey(key))
                    {
                        if (key == Keys.Back)
                        {
                            if (IsCtrlDown())
                            {
                                if (currentvalue.Length > 0)
                                {
                                    int spacepos = currentvalue.LastIndexOf(" ");
                                    if (spacepos != -1)
                                    {
                                        currentvalue = currentvalue.Remove(spacepos);
                                        changed = true;
                                    }
                                    else
                                    {
                                        changed = true;
                                        currentvalue = "";
                                    }

                                }
                            }
                            else
                            {
                                if (currentvalue.Length > 0)
                                {
                                    changed = true;
                                    currentvalue = currentvalue.Remove(currentvalue.Length - 1, 1);
                                }
                            }

                        }
                        else if ((int)key >= 96 && (int)key <= 105)
                        {
                            // Keys values 96 to 105 are NumPad0 to NumPad9, which IsSpecialKey
                            // counts as special.
                            if (currentvalue.Length >= maxlength)
                            {
                                changed = true;
                                return currentvalue;
                            }
                            changed = true;
                            currentvalue += KeyToChar(key, IsShiftDown());
                        }
                        else if (key == Keys.Escape)
                        {
                            changed = true;
                            return "";
                        }
                    }
                    else
                    {
                        if (currentvalue.Length >= maxlength)
                        {
                            return currentvalue;
                        }
                        changed = true;
                        currentvalue += KeyToChar(key, IsShiftDown());
                    }

                }
            }
            return currentvalue;
        }
        public static string CheckForNumberInput(string currentvalue, int maxlength = 32)
        {
            Keys[] keys = mKeys.GetPressedKeys();
            foreach (Keys key in keys)
            {
                if (!mPreKeys.IsKeyDown(key))
                {
                    // Letters are routed into this branch, where only Backspace and the numpad are
                    // acted on, so letters are dropped.
                    if (IsSpecialKey(key) || IsAlphabetKey(key))
                    {
                        if (key == Keys.Back)
                        {
                            if (currentvalue.Length > 0)
                                currentvalue = currentvalue.Remove(currentvalue.Length - 1, 1);

                        }
                        else if ((int)key >= 96 && (int)key <= 105)
                        {
                            if (currentvalue.Length >= maxlength)
                            {
                                return currentvalue;
                            }
                            currentvalue += KeyToChar(key, IsShiftDown());
                        }
                    }
                    else if ((int)key >= 48 && (int)key <= 57)
                    {
                        // Top-row digits D0 to D9, whose Keys values are 48 to 57. With Shift
                        // held, KeyToChar turns them into symbols such as '!'.
                        if (currentvalue.Length >= maxlength)
                        {
                            return currentvalue;
                        }
                        currentvalue += KeyToChar(key, IsShiftDown());
                    }
                }
            }
            return currentvalue;
        }

        public static bool IsShiftDown()
        {
            return mKeys.IsKeyDown(Keys.RightShift) || mKeys.IsKeyDown(Keys.LeftShift);
        }

        public static bool IsAltDown()
        {
            return mKeys.IsKeyDown(Keys.RightAlt) || mKeys.IsKeyDown(Keys.LeftAlt);
        }
        public static bool IsCtrlDown()
        {
            return mKeys.IsKeyDown(Keys.RightControl) || mKeys.IsKeyDown(Keys.LeftControl);
        }

        /// <summary>
        /// The Shift, Alt and Ctrl checks filtered as IsKeyDown is: false while the debug menu is
        /// open unless alwaysgettruth is passed.
        /// </summary>
        public static bool IsShiftDown(bool alwaysgettruth)
        {
            return (alwaysgettruth || !DebugMenuActive) && IsShiftDown();
        }

        public static bool IsAltDown(bool alwaysgettruth)
        {
            return (alwaysgettruth || !DebugMenuActive) && IsAltDown();
        }

        public static bool IsCtrlDown(bool alwaysgettruth)
        {
            return (alwaysgettruth || !DebugMenuActive) && IsCtrlDown();
        }
        /// <summary>
        /// Letters, top-row digits, space and the listed punctuation count as printable. Everything
        /// else counts as special, including the numpad, Backspace and Escape.
        /// </summary>
        public static bool IsSpecialKey(Keys key)
        {
            int keyInt = (int)key;
            if (keyInt >= (int)Keys.A && keyInt <= (int)Keys.Z)
                return false;
            if (keyInt >= (int)Keys.D0 && keyInt <= (int)Keys.D9)
                return false;
            switch (key)
            {
                case Keys.Space:
                case Keys.OemQuotes:
                case Keys.OemQuestion:
                case Keys.OemOpenBrackets:
                case Keys.OemMinus:
                case Keys.OemPipe:
                case Keys.OemCloseBrackets:
                case Keys.OemTilde:
                case Keys.OemPlus:
                case Keys.OemComma:
                case Keys.OemPeriod:
                case Keys.OemSemicolon:
                    return false;
                default:
                    return true;

            }
        }
        public static bool IsAlphabetKey(Keys key)
        {
            int keyInt = (int)key;
            if (keyInt >= (int)Keys.A && keyInt <= (int)Keys.Z)
                return true;
            return false;
        }
        /// <summary>
        /// Shift symbols follow a US keyboard layout, e.g. Shift+2 gives '@'. Keys without a
        /// mapping give a space, and numpad digits ignore Shift.
        /// </summary>
        public static char KeyToChar(Keys key, bool shiftPressed)
        {
            char returnthis = ' ';
            int keyInt = (int)key;
            if (keyInt >= (int)Keys.A && keyInt <= (int)Keys.Z)
            {
                if(shiftPressed)
                    returnthis = key.ToString()[0];
                else
                    returnthis = key.ToString().ToLower()[0];
            }
            else if (keyInt >= (int)Keys.D0 && keyInt <= (int)Keys.D9 && !shiftPressed)
            {
                // 48 is the character code of '0', so D0 to D9 map to '0' to '9'.
                returnthis = (char)(48 + (keyInt - (int)Keys.D0));
            }
            else if (keyInt >= (int)Keys.NumPad0 && keyInt <= (int)Keys.NumPad9)
            {
                returnthis = (char)(48 + (keyInt - (int)Keys.NumPad0));
            }
            else if (key == Keys.D1 && shiftPressed)
                returnthis = '!';
            else if (key == Keys.D2 && shiftPressed)
                returnthis = '@';
            else if (key == Keys.D3 && shiftPressed)
                returnthis = '#';
            else if (key == Keys.D4 && shiftPressed)
                returnthis = '$';
            else if (key == Keys.D5 && shiftPressed)
                returnthis = '%';
            else if (key == Keys.D6 && shiftPressed)
                returnthis = '^';
            else if (key == Keys.D7 && shiftPressed)
                returnthis = '&';
            else if (key == Keys.D8 && shiftPressed)
                returnthis = '*';
            else if (key == Keys.D9 && shiftPressed)
                returnthis = '(';
            else if (key == Keys.D0 && shiftPressed)
                returnthis = ')';
            else if (key == Keys.OemTilde)
                returnthis = shiftPressed ? '~' : '`';
            else if (key == Keys.OemMinus)
                returnthis = shiftPressed ? '_' : '-';
            else if (key == Keys.OemPipe)
                returnthis = shiftPressed ? '|' : '\\';
            else if (key == Keys.OemOpenBrackets)
                returnthis = shiftPressed ? '{' : '[';
            else if (key == Keys.OemCloseBrackets)
                returnthis = shiftPressed ? '}' : ']';
            else if (key == Keys.OemSemicolon)
                returnthis = shiftPressed ? ':' : ';';
            else if (key == Keys.OemQuotes)
                returnthis = shiftPressed ? '"' : '\'';
            else if (key == Keys.OemComma)
                returnthis = shiftPressed ? '<' : ',';
            else if (key == Keys.OemPeriod)
                returnthis = shiftPressed ? '>' : '.';
            else if (key == Keys.OemQuestion)
                returnthis = shiftPressed ? '?' : '/';
            else if (key == Keys.OemPlus)
                returnthis = shiftPressed ? '+' : '=';

            return returnthis;
        }

        #endregion

        #region Input helpers
        public static bool IsKeyDown_Old(Keys key, bool alwaysgettruth = false) { return IsKeyDown(key, alwaysgettruth); }
        public static bool WasKeyPressed_Old(Keys key, bool alwaysgettruth = false) { return WasKeyPressed(key, alwaysgettruth); }
        public static bool IsKeyJustDown_Old(Keys key) { return IsKeyJustDown(key); }
        public static bool IsButtonJustDown_Old(Buttons button) { return IsButtonJustDown(button); }
        public static bool WasButtonPressed_Old(Buttons button) { return WasButtonPressed(button); }

        public static bool IsKeyDownLastFrame(Keys key)
        {
            return mPreKeys.IsKeyDown(key);
        }

        public static bool IsButtonDown(Buttons button)
        {
            return currentGamePadState.IsButtonDown(button);
        }

        public static bool IsButtonDownLastFrame(Buttons button)
        {
            return oldGamePadState.IsButtonDown(button);
        }

        public static Keys[] GetPressedKeys()
        {
            return mKeys.GetPressedKeys();
        }

        /// <summary>
        /// Like WasKeyPressed, for any key: true on the frame some key is released.
        /// </summary>
        public static bool WasAnyKeyPressed()
        {
            foreach (Keys key in mPreKeys.GetPressedKeys())
            {
                if (mKeys.IsKeyUp(key))
                    return true;
            }
            return false;
        }

        public static bool IsThumbstickDirection(Buttons button)
        {
            switch (button)
            {
                case Buttons.LeftThumbstickUp:
                case Buttons.LeftThumbstickDown:
                case Buttons.LeftThumbstickLeft:
                case Buttons.LeftThumbstickRight:
                case Buttons.RightThumbstickUp:
                case Buttons.RightThumbstickDown:
                case Buttons.RightThumbstickLeft:
                case Buttons.RightThumbstickRight:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Like GetDirectionFromVector, but biased to the sides: up or down only when the vertical
        /// part is more than twice the horizontal one. A zero vector gives NONE.
        /// </summary>
        public static StickDirection GetBiasedDirectionFromVector(Vector2 vector)
        {
            if (vector == Vector2.Zero)
                return StickDirection.NONE;
            if (Math.Abs(vector.Y) > Math.Abs(vector.X) * 2)
                return vector.Y > 0 ? StickDirection.DOWN : StickDirection.UP;
            return vector.X > 0 ? StickDirection.RIGHT : StickDirection.LEFT;
        }

        public static bool IsOpposite(StickDirection a, StickDirection b)
        {
            return (a == StickDirection.LEFT && b == StickDirection.RIGHT) || (a == StickDirection.RIGHT && b == StickDirection.LEFT)
                || (a == StickDirection.UP && b == StickDirection.DOWN) || (a == StickDirection.DOWN && b == StickDirection.UP);
        }
        #endregion

        #region Camera, wind and hit stop
        /// <summary>
        /// The usual editor camera controls: keys, the right stick, a right-button drag and the
        /// zoom keys and wheel. The mouse parts are skipped while the mouse is inside ignoreArea
        /// (a panel, say).
        /// </summary>
        public static void CheckCameraAndZoomInput(Rectangle ignoreArea = default(Rectangle))
        {
            CheckKeyCameraMove();
            CheckControllerCameraMove();
            CheckCameraZoomControls();
            if (!ignoreArea.Intersects(mouseInput.MousePosition))
            {
                CheckRightMouseCameraMove();
                CheckMouseWheelZoom();
            }
        }

        /// <summary>
        /// Each wheel notch zooms by a tenth (a whole step with Shift held).
        /// </summary>
        public static void CheckMouseWheelZoom()
        {
            int wheel = mouseInput.GetScrollWheelDifference();
            if (wheel != 0)
                camera.Zoom += Math.Sign(wheel) * (IsShiftDown() ? 1 : 0.1f);
        }

        /// <summary>
        /// Freezes the game state's Update for the given number of updates, for the weight of a
        /// hit. A longer stop already running is kept.
        /// </summary>
        public static void HitStop(int frames = 5)
        {
            hitStopFrames = Math.Max(hitStopFrames, frames);
        }

        public static bool HitStopped { get { return hitStopFrames > 0; } }

        /// <summary>
        /// Marks the shared wind simulation as running this update; AllowWindSim then lets wind
        /// push things until the next update without it.
        /// </summary>
        public static void SimulateWind()
        {
            windSimulatedFrame = UpdateFrames;
        }

        public static bool AllowWindSim()
        {
            return windSimulatedFrame >= UpdateFrames - 1;
        }

        public Vector2 ConvertToScreenSpace(Vector2 world)
        {
            // The inverse of GetMouseRelativePosition: world space to window pixels.
            return new Vector2((world.X - PixelWindowRect.X) * GameWindowWidth / PixelWindowRect.Width,
                (world.Y - PixelWindowRect.Y) * GameWindowHeight / PixelWindowRect.Height);
        }

        public Point ConvertToScreenSpace(Point world)
        {
            return ConvertToScreenSpace(world.ToVector2()).ToPoint();
        }

        public Rectangle ConvertToScreenSpace(Rectangle world)
        {
            Point topLeft = ConvertToScreenSpace(world.Location);
            return new Rectangle(topLeft, ConvertToScreenSpace(new Point(world.Right, world.Bottom)) - topLeft);
        }
        #endregion

        #region Drawing helpers
        /// <summary>
        /// Draws text in a named style, placed against position by alignment (TopLeft: position is
        /// the text's top-left corner). A font overrides the style's, a maxLineWidth above 0 wraps
        /// the text and alpha fades it.
        /// </summary>
        public void DrawStyledString(string text, Vector2 position, TextStyleEnum style = TextStyleEnum.Default, GUI.TextAlignment alignment = GUI.TextAlignment.TopLeft, SpriteFont font = null, float maxLineWidth = 0, float alpha = 1f)
        {
            if (string.IsNullOrEmpty(text))
                return;
            TextStyleInfo info = TextStyles.Get(style);
            font = font ?? info.Font ?? GlobalFonts.GUIFont;
            if (maxLineWidth > 0)
                text = WrapText(font, text, maxLineWidth);
            Vector2 size = font.MeasureString(text);
            int place = (int)alignment;
            position -= new Vector2(size.X * (place % 3) / 2, size.Y * (place / 3) / 2);
            position = new Vector2((int)position.X, (int)position.Y);
            if (info.Shadow.HasValue)
                DrawString(text, position + Vector2.One, info.Shadow.Value * alpha, font);
            if (info.Outline.HasValue)
                DrawOutlinedString(text, position, info.Inner * alpha, info.Outline.Value * alpha, font);
            else
                DrawString(text, position, info.Inner * alpha, font);
        }

        public static int GetStringWidth(string text, SpriteFont font = null)
        {
            return (int)(font ?? GlobalFonts.GUIFont).MeasureString(text).X;
        }

        public static int GetStringHeight(string text, SpriteFont font = null)
        {
            return (int)(font ?? GlobalFonts.GUIFont).MeasureString(text).Y;
        }

        /// <summary>
        /// The text with every character the GUI font cannot draw left out (line breaks are kept).
        /// </summary>
        public static string GetValidInputFromString(string text)
        {
            StringBuilder valid = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\n' || c == '\r' || GlobalFonts.GUIFont.Characters.Contains(c))
                    valid.Append(c);
            }
            return valid.ToString();
        }

        public static void NoteInvalidInputForString(string text)
        {
            RecordError("Text has characters the font cannot draw: " + text);
        }

        /// <summary>
        /// Reports a data or setup error: to the debug output and to ErrorDetected (the editor
        /// lists them).
        /// </summary>
        public static void RecordError(string error)
        {
            System.Diagnostics.Debug.WriteLine(error);
            ErrorDetected?.Invoke(error);
        }

        /// <summary>
        /// Whether a background texture was loaded from a file of this name (folders are ignored).
        /// </summary>
        public static bool HasBackgroundTextureCalled(string filename)
        {
            string name = Path.GetFileName(filename.Replace('\\', Path.DirectorySeparatorChar));
            return backgroundtextures.Exists(t => string.Equals(t.FileName, name, StringComparison.OrdinalIgnoreCase));
        }

        public void DrawColoredRectangleWithOutline(Rectangle dest, Color outline, Color fill, int thickness)
        {
            DrawColoredRectangle(dest, fill);
            DrawRectOutline(outline, dest, thickness);
        }

        /// <summary>
        /// Draws a world-space rectangle while the batch is in screen space.
        /// </summary>
        public void DrawColoredRectangleScreenRelative(Rectangle world, Color color)
        {
            DrawColoredRectangle(ConvertToScreenSpace(world), color);
        }

        public void DrawRectOutlineRelative(Color color, Rectangle world, float width = 1)
        {
            DrawRectOutline(color, ConvertToScreenSpace(world), width);
        }

        /// <summary>
        /// A small cross marking a point, such as an origin or a navigation point.
        /// </summary>
        public void DrawFocusLine(int x, int y, Color color, int width)
        {
            DrawLine(color, new Vector2(x - 8, y), new Vector2(x + 8, y), width);
            DrawLine(color, new Vector2(x, y - 8), new Vector2(x, y + 8), width);
        }

        public bool DrawStringInBoxCentered(string text, Vector2 center, Color textColor, Color boxColor)
        {
            Vector2 size = GlobalFonts.GUIFont.MeasureString(text);
            return DrawStringInBox(text, new Vector2((int)(center.X - size.X / 2), (int)(center.Y - size.Y / 2)), textColor, boxColor, 4);
        }

        /// <summary>
        /// Starts drawing onto target; EndSpriteBatch ends it and returns to the back buffer.
        /// </summary>
        public void SetRenderTarget(RenderTarget2D target)
        {
            GraphicsDevice.SetRenderTarget(target);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, null, null);
        }

        public void EndSpriteBatch()
        {
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// A debug slider for a field of target: moving it writes the variable's value back to
        /// the field.
        /// </summary>
        public static GUIControlSlider CreateSliderForDebug(System.Reflection.FieldInfo field, object target, VariableBase variable)
        {
            GUIControlSlider slider = new GUIControlSlider(new Rectangle(0, 0, GUIControlSlider.RECOMMENDED_SLIDER_WIDTH, GUIControlSlider.RECOMMENDED_SLIDER_HEIGHT), 20, field.Name, variable, false);
            slider.ValueChanged = () => field.SetValue(target, Convert.ChangeType(variable.GetType().GetProperty("Value").GetValue(variable), field.FieldType));
            return slider;
        }

        /// <summary>
        /// Opens the combo sprite editor on the combo sprite at comboIndex.
        /// </summary>
        public static void OpenComboEditor(int comboIndex)
        {
            spriteListEditorMode = false;
            comboSpriteEditorMode = true;
            comboEditor.Setup();
            comboEditor.SelectComboSprite(comboIndex);
            camera.ResetToScreenSize();
        }
        #endregion
    }
}
