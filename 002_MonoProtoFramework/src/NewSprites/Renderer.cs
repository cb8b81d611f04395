using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework
{
    /// <summary>
    /// The game's drawing state in one place: the sprite batch and graphics device BaseGame draws
    /// with, the batch restarts the drawing code asks for (with the camera transform in the game
    /// world, without it over the screen), render target helpers, the effects, the weather
    /// settings the drawing reads, and the screen transitions, which it plays over the finished
    /// frame. BaseGame makes the one instance when it loads its content; as a game component its
    /// Update and Draw run every frame.
    /// </summary>
    public class Renderer : DrawableGameComponent
    {
        public enum Transitions { SimpleFadeOut, SwipeFadeOut, CheckerboardCircle, WIPE_LEFT_TO_RIGHT }
        public enum Easings { None, CubeOut }
        public enum ScalingModes { Expand, CropOverscan }
        /// <summary>What is being drawn: the game world (camera transform) or the screen overlay.</summary>
        public enum States { Game, UI }
        public enum MaskAgainst { White, Black, OutsideLights, Everything }

        /// <summary>
        /// The two colour-grading tables the world is lit by, mixed by Ratio, and how dark the
        /// mix is.
        /// </summary>
        public class LUTPair
        {
            public string From;
            public string To;
            public float Ratio;
            public float Darkness;

            public LUTPair(string lut, float darkness) : this(lut, lut, 0, darkness) { }

            public LUTPair(string from, string to, float ratio, float darkness)
            {
                From = from;
                To = to;
                Ratio = ratio;
                Darkness = darkness;
            }
        }

        public const float TRANSITION_SECONDS = 0.5f;

        public static Renderer Instance { get; private set; }
        public static SpriteBatch StaticSpriteBatch { get; private set; }
        public static GraphicsDevice StaticGraphicsDevice { get; private set; }
        public static States State = States.Game;
        /// <summary>Updates since the game started.</summary>
        public static int Frames;

        // Settings the options screen and the weather set, read by the drawing.
        public static int BloomQuality = 1;
        public static int EmissionQuality = 1;
        public static bool FlowingWater = true;
        public static bool NoWarping;
        public static float HazeIntensity;
        public static float BlizzardIntensity;
        public static float LightningFlash;
        public static float Brightness;
        public static int WindDirection;
        public static int WaterSourcesDrawn;

        // Effects the drawing code sets parameters on; null when the content lacks them.
        public static Effect EffectWater, EffectPortal, EffectRainbow, EffectSmokeWave, EffectVoide, EffectWaveTail, EffectGrayscale;

        /// <summary>The palette swap, outline and solid colour the current batch draws sprites with.</summary>
        public static PaletteSwapInstance ActivePaletteSwap;
        public static Color? ActiveOutline;
        public static bool ActiveSolidColor;
        public static RenderTarget2D ShadowOverlay { get; private set; }

        private static RenderTarget2D temp;
        private static Stack<RenderTargetBinding[]> previousTargets = new Stack<RenderTargetBinding[]>();

        public SpriteBatch SpriteBatch { get { return StaticSpriteBatch; } }
        /// <summary>The target BaseGame draws the scene into before lighting it.</summary>
        public RenderTarget2D mainTarget { get { return baseGame.mainTarget ?? uiTarget; } }
        public RenderTarget2D uiTarget;
        public bool RenderingEntireMap;
        public bool RenderNextFrameBlack;
        public Color TintWorld = Color.White;
        /// <summary>Frames that glow in the dark, drawn into the next frame's light pass.</summary>
        public List<SpriteFrame.DrawData> EmissionSprites = new List<SpriteFrame.DrawData>();
        public bool HasAddedActualEmissionSprite;

        private BaseGame baseGame;
        private Transitions transition;
        private Easings easing;
        private float transitionLerp;
        private bool transitionIn;

        /// <summary>True from Transition until the screen has been uncovered again.</summary>
        public bool Transitioning { get; private set; }
        /// <summary>True while a transition has the screen fully covered.</summary>
        public bool TransitionOutComplete { get { return Transitioning && !transitionIn && transitionLerp >= 1; } }

        public Renderer(BaseGame game, SpriteBatch spriteBatch) : base(game)
        {
            baseGame = game;
            Instance = this;
            StaticSpriteBatch = spriteBatch;
            StaticGraphicsDevice = game.GraphicsDevice;
            DrawOrder = int.MaxValue;
            EffectWater = LoadEffect(game.Content, "Water");
            EffectPortal = LoadEffect(game.Content, "Portal");
            EffectRainbow = LoadEffect(game.Content, "Rainbow");
            EffectSmokeWave = LoadEffect(game.Content, "SmokeWave");
            EffectVoide = LoadEffect(game.Content, "Voide");
            EffectWaveTail = LoadEffect(game.Content, "WaveTail");
            EffectGrayscale = LoadEffect(game.Content, "Grayscale");
            AdjustRenderTargets(ScalingModes.Expand);
            game.Components.Add(this);
        }

        private static Effect LoadEffect(ContentManager content, string name)
        {
            try
            {
                return content.Load<Effect>("Effects/" + name);
            }
            catch (ContentLoadException)
            {
                return null;
            }
        }

        public static Point ScreenOffset { get { return Point.Zero; } }
        public static Point ScreenSize { get { return new Point(BaseGame.GameWindowWidth, BaseGame.GameWindowHeight); } }
        public static Point RenderSize { get { return ScreenSize; } }
        public static Rectangle RenderRectangle { get { return new Rectangle(ScreenOffset, ScreenSize); } }
        /// <summary>Screen pixels per rendered pixel.</summary>
        public static float Scale { get { return 1f; } }
        public static RenderTarget2D MainTarget { get { return Instance.mainTarget; } }

        /// <summary>A screen-sized target for drawing code to use in passing.</summary>
        public static RenderTarget2D tempRenderTarget
        {
            get
            {
                if (temp == null || temp.IsDisposed || temp.Width != RenderSize.X || temp.Height != RenderSize.Y)
                    temp = new RenderTarget2D(StaticGraphicsDevice, RenderSize.X, RenderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                return temp;
            }
        }

        /// <summary>
        /// Makes the UI target match the window size (BaseGame sizes the scene targets).
        /// </summary>
        public void AdjustRenderTargets(ScalingModes mode)
        {
            Point size = RenderSize;
            if (uiTarget == null || uiTarget.Width != size.X || uiTarget.Height != size.Y)
                uiTarget = new RenderTarget2D(GraphicsDevice, size.X, size.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        }

        private static Matrix? GetTransform(bool cameraTransform)
        {
            return cameraTransform || State == States.Game ? BaseGame.camera.GetTransformation(StaticGraphicsDevice) : (Matrix?)null;
        }

        /// <summary>
        /// Begins the batch in the standard state (alpha blending, point sampling), with the camera
        /// transform in the game world or when asked.
        /// </summary>
        public static void StartSpriteBatch(bool cameraTransform = false, Effect effect = null, BlendState blendState = null, bool pointClamp = false)
        {
            StaticSpriteBatch.Begin(SpriteSortMode.Deferred, blendState ?? BlendState.AlphaBlend, pointClamp ? SamplerState.PointClamp : SamplerState.PointWrap, null, null, effect, GetTransform(cameraTransform));
        }

        /// <summary>
        /// Ends the batch and begins it again (see StartSpriteBatch), dropping any sprite effect
        /// the last restart turned on.
        /// </summary>
        public static void RestartSpriteBatch(bool cameraTransform = false, Effect effect = null, BlendState blendState = null, bool pointClamp = false)
        {
            ActivePaletteSwap = null;
            ActiveOutline = null;
            ActiveSolidColor = false;
            SpriteFrame.ActiveAlpha = 1f;
            StaticSpriteBatch.End();
            StartSpriteBatch(cameraTransform, effect, blendState, pointClamp);
        }

        /// <summary>
        /// Restarts the batch so the sprites drawn next wear a palette swap.
        /// </summary>
        public static void RestartSpriteBatch_PaletteSwap(PaletteSwapInstance paletteSwap, bool cameraTransform = false, Effect effect = null, bool pointClamp = false,
            BlendState blendState = null, Color? outline = null, bool solidColor = false)
        {
            RestartSpriteBatch(cameraTransform, effect, blendState, pointClamp);
            ActivePaletteSwap = paletteSwap;
            ActiveOutline = outline;
            ActiveSolidColor = solidColor;
        }

        /// <summary>
        /// Restarts the batch so the sprites drawn next get an outline of color.
        /// </summary>
        public static void RestartSpriteBatch_Outline(Color color, bool cameraTransform = false, Texture2D texture = null, bool gameState = false, BlendState blendState = null, bool pointClamp = false)
        {
            RestartSpriteBatch(cameraTransform || gameState, null, blendState, pointClamp);
            ActiveOutline = color;
        }

        /// <summary>
        /// Restarts the batch so the sprites drawn next are silhouettes in their colour.
        /// </summary>
        public static void RestartSpriteBatch_SolidColor(bool cameraTransform = false)
        {
            RestartSpriteBatch(cameraTransform);
            ActiveSolidColor = true;
        }

        /// <summary>
        /// Restarts the batch for a door fading open: the sprites drawn next fade out as lerp
        /// goes from 0 to 1.
        /// </summary>
        public static void RestartSpriteBatch_Door(float lerp, SpriteFrame frame, bool cameraTransform, bool yLit, bool wideAndUnlit)
        {
            RestartSpriteBatch(cameraTransform);
            SpriteFrame.ActiveAlpha = MathHelper.Clamp(1 - lerp, 0, 1);
        }

        // The warping restarts (trees in the wind, bobbing water, the banshee's wave, the
        // squashed cooking ingredient) bend sprites in a shader; the batch restarts plain.
        public static void RestartSpriteBatch_TreeSway(float sway, int frameWidth, int frameHeight, int frameX, int frameY, Point textureSize)
        {
            RestartSpriteBatch(true);
        }

        public static void RestartSpriteBatch_WaterBob(bool cameraTransform, params object[] settings)
        {
            RestartSpriteBatch(cameraTransform);
        }

        public static void RestartSpriteBatch_Banshee(float time, float wave, float frequency, int frameWidth, int frameY, Point textureSize)
        {
            RestartSpriteBatch(true);
        }

        public static void RestartSpriteBatch_CookingSquish(Rectangle source, Texture2D texture, float knifePosition, float squish, bool cameraTransform)
        {
            RestartSpriteBatch(cameraTransform);
        }

        public static void SetRenderTargetAndStoreCurrent(RenderTarget2D target)
        {
            previousTargets.Push(StaticGraphicsDevice.GetRenderTargets());
            StaticGraphicsDevice.SetRenderTarget(target);
        }

        public static void RestorePreviousRenderTarget()
        {
            StaticGraphicsDevice.SetRenderTargets(previousTargets.Count > 0 ? previousTargets.Pop() : null);
        }

        public static void SetShadowOverlay(RenderTarget2D target)
        {
            ShadowOverlay = target;
        }

        private static readonly BlendState keepInsideMask = new BlendState
        {
            ColorSourceBlend = Blend.DestinationAlpha, AlphaSourceBlend = Blend.DestinationAlpha,
            ColorDestinationBlend = Blend.Zero, AlphaDestinationBlend = Blend.Zero,
        };
        private static readonly BlendState keepOutsideMask = new BlendState
        {
            ColorSourceBlend = Blend.InverseDestinationAlpha, AlphaSourceBlend = Blend.InverseDestinationAlpha,
            ColorDestinationBlend = Blend.Zero, AlphaDestinationBlend = Blend.Zero,
        };

        /// <summary>
        /// Draws source into target, kept where the mask texture is white (or, with invert, where
        /// it is not); the target is cleared to clear first unless clear is null. The batch is
        /// left ended.
        /// </summary>
        public static void MaskTexture(RenderTarget2D source, RenderTarget2D target, Texture2D mask, BlendState blendState, Color? clear, MaskAgainst against,
            bool invert, bool cameraTransform, bool pointClamp, float maskScale = 1f)
        {
            SetRenderTargetAndStoreCurrent(target);
            if (clear.HasValue)
                StaticGraphicsDevice.Clear(clear.Value);
            Rectangle bounds = target != null ? target.Bounds : RenderRectangle;
            Rectangle maskBounds = new Rectangle(bounds.Center - (bounds.Size.ToVector2() * maskScale / 2).ToPoint(), (bounds.Size.ToVector2() * maskScale).ToPoint());
            Color maskColor = against == MaskAgainst.Black ? Color.Black : Color.White;
            StaticSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            StaticSpriteBatch.Draw(mask, maskBounds, maskColor);
            StaticSpriteBatch.End();
            StaticSpriteBatch.Begin(SpriteSortMode.Immediate, invert ? keepOutsideMask : keepInsideMask, pointClamp ? SamplerState.PointClamp : SamplerState.PointWrap);
            StaticSpriteBatch.Draw(source, bounds, Color.White);
            StaticSpriteBatch.End();
            RestorePreviousRenderTarget();
        }

        /// <summary>
        /// Draws source into target with blendState. The lights mask lives in BaseGame's light
        /// pass, which lights the composed frame itself, so source is drawn whole. The batch is
        /// left ended.
        /// </summary>
        public static void MaskTextureAgainstLightsMask(RenderTarget2D source, RenderTarget2D target, BlendState blendState, bool clearTarget, MaskAgainst against, bool cameraTransform, bool pointClamp)
        {
            SetRenderTargetAndStoreCurrent(target);
            if (clearTarget)
                StaticGraphicsDevice.Clear(Color.Transparent);
            StaticSpriteBatch.Begin(SpriteSortMode.Deferred, blendState ?? BlendState.AlphaBlend, pointClamp ? SamplerState.PointClamp : SamplerState.PointWrap);
            StaticSpriteBatch.Draw(source, target != null ? target.Bounds : RenderRectangle, Color.White);
            StaticSpriteBatch.End();
            RestorePreviousRenderTarget();
        }

        /// <summary>
        /// Covers the screen with a transition; once TransitionOutComplete the caller changes the
        /// scene and calls FinishTransition to uncover it.
        /// </summary>
        public void Transition(Transitions type, Easings easingType = Easings.None)
        {
            transition = type;
            easing = easingType;
            transitionLerp = 0;
            transitionIn = false;
            Transitioning = true;
        }

        /// <summary>
        /// Uncovers the screen after a transition (at once when none is playing).
        /// </summary>
        public void FinishTransition()
        {
            if (!Transitioning)
                return;
            transitionIn = true;
            transitionLerp = Math.Min(transitionLerp, 1);
        }

        /// <summary>
        /// Puts a transition in progress straight at full cover.
        /// </summary>
        public void InstantMaxTransitionLerp()
        {
            if (Transitioning)
                transitionLerp = 1;
        }

        public override void Update(GameTime gameTime)
        {
            Frames++;
            if (Transitioning)
            {
                float step = (float)gameTime.ElapsedGameTime.TotalSeconds / TRANSITION_SECONDS;
                if (!transitionIn)
                    transitionLerp = Math.Min(1, transitionLerp + step);
                else
                {
                    transitionLerp -= step;
                    if (transitionLerp <= 0)
                    {
                        transitionLerp = 0;
                        Transitioning = false;
                    }
                }
            }
            LightningFlash = Math.Max(0, LightningFlash - 0.05f);
            if (!baseGame.UseLighting)
                EmissionSprites.Clear();
            Blurer.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the emission frames into BaseGame's light pass (called inside it, whose batch is
        /// immediate and additive) and empties the list.
        /// </summary>
        public void DrawEmissionSprites()
        {
            if (EmissionSprites.Count > 0)
            {
                StaticSpriteBatch.End();
                StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp, null, null, null, BaseGame.camera.GetTransformation(GraphicsDevice));
                foreach (SpriteFrame.DrawData data in EmissionSprites)
                    data.Draw();
                StaticSpriteBatch.End();
                StaticSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
            }
            EmissionSprites.Clear();
            HasAddedActualEmissionSprite = false;
        }

        private float Eased(float lerp)
        {
            return easing == Easings.CubeOut ? (float)PennerDoubleAnimation.CubicEaseOut(lerp, 0, 1, 1) : lerp;
        }

        /// <summary>
        /// Plays the transition (and a frame asked to be black) over the finished frame.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (RenderNextFrameBlack)
            {
                RenderNextFrameBlack = false;
                GraphicsDevice.Clear(Color.Black);
            }
            if (!Transitioning || transitionLerp <= 0)
                return;
            float lerp = Eased(transitionLerp);
            Rectangle screen = RenderRectangle;
            StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            switch (transition)
            {
                case Transitions.SwipeFadeOut:
                case Transitions.WIPE_LEFT_TO_RIGHT:
                    StaticSpriteBatch.Draw(BaseGame.blank, new Rectangle(screen.X, screen.Y, (int)(screen.Width * lerp), screen.Height), Color.Black);
                    break;
                case Transitions.CheckerboardCircle:
                    // Squares grow from the middle of each cell of a checkerboard, outer cells first.
                    int cell = 40;
                    Vector2 centre = screen.Center.ToVector2();
                    float maxDistance = centre.Length();
                    for (int x = screen.X; x < screen.Right; x += cell)
                        for (int y = screen.Y; y < screen.Bottom; y += cell)
                        {
                            float distance = Vector2.Distance(new Vector2(x + cell / 2, y + cell / 2), centre) / maxDistance;
                            float grow = MathHelper.Clamp(lerp * 2 - (1 - distance), 0, 1);
                            int size = (int)(cell * grow) + (grow > 0 ? 1 : 0);
                            StaticSpriteBatch.Draw(BaseGame.blank, new Rectangle(x + (cell - size) / 2, y + (cell - size) / 2, size, size), Color.Black);
                        }
                    break;
                default:
                    StaticSpriteBatch.Draw(BaseGame.blank, screen, Color.Black * lerp);
                    break;
            }
            StaticSpriteBatch.End();
        }

        /// <summary>
        /// Draws a game state's world and overlay into target (the screen when null), as a
        /// screenshot of the current frame; drawOverlay leaves the overlay out when false.
        /// </summary>
        public void Draw(GameTime gameTime, GameStateBase gameState, bool drawOverlay, RenderTarget2D target)
        {
            SetRenderTargetAndStoreCurrent(target);
            GraphicsDevice.Clear(BaseGame.BackgroundColor);
            States previous = State;
            State = States.Game;
            StartSpriteBatch(true);
            gameState.Draw(gameTime, baseGame);
            StaticSpriteBatch.End();
            if (drawOverlay)
            {
                State = States.UI;
                StartSpriteBatch();
                gameState.DrawOverlay(baseGame);
                StaticSpriteBatch.End();
            }
            State = previous;
            RestorePreviousRenderTarget();
        }
    }
}
