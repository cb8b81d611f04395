using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Runs the UI: a stack of modal roots (the last is current and takes input) and a set of
    /// overlays. The game derives from it to say which of its own bindings stands behind each
    /// abstract action; the game loop calls Update once a frame and Draw (then LateDraw) inside an
    /// open sprite batch.
    /// </summary>
    public abstract class UIManagerBase : UIDefinitions
    {
        public static UIManagerBase Instance { get; private set; }

        public BaseGame Game { get; set; }
        /// <summary>Size of the UI canvas in UI pixels.</summary>
        public Point ScreenSize = new Point(640, 360);
        /// <summary>Sound for the cursor moving between elements.</summary>
        public string CursorMoveSound = "UI-Move";

        readonly List<UIRoot> roots = new List<UIRoot>();
        readonly List<UIRoot> overlays = new List<UIRoot>();
        readonly List<UIRoot> closing = new List<UIRoot>();
        readonly List<KeyValuePair<Actions, int>> mappings = new List<KeyValuePair<Actions, int>>();
        bool registrationEnded;

        protected UIManagerBase()
        {
            Instance = this;
        }

        #region Action mappings

        /// <summary>The registered action → game binding pairs.</summary>
        public IEnumerable<KeyValuePair<Actions, int>> Mappings { get { return mappings; } }

        /// <summary>Says which game binding (its own number) stands behind an action.</summary>
        protected void RegisterGameSpecificMapping(Actions action, int gameSpecificMapping)
        {
            if (!registrationEnded) mappings.Add(new KeyValuePair<Actions, int>(action, gameSpecificMapping));
        }

        protected void EndRegistration() { registrationEnded = true; }

        /// <summary>The game binding registered for the action, or -1.</summary>
        public int GetGameSpecificMapping(Actions action)
        {
            foreach (KeyValuePair<Actions, int> mapping in mappings)
                if (mapping.Key == action) return mapping.Value;
            return -1;
        }

        protected abstract bool JustDown(int gameSpecificMapping);
        protected abstract bool Down(int gameSpecificMapping);
        protected abstract bool Up(int gameSpecificMapping);
        /// <summary>The key bound to the action now (Keys.None when none).</summary>
        public abstract Keys KeyMapping(Actions action);
        /// <summary>The pad button bound to the action now.</summary>
        public abstract Buttons ButtonMapping(Actions action);
        /// <summary>Called when the last modal root has closed.</summary>
        protected virtual void AllRootsClosed() { }
        /// <summary>A panel for the drop shadow of elements that ask for one.</summary>
        public virtual UINineSliceBase GetShadowNineSlice(bool small = false) { return null; }

        public bool ActionJustDown(Actions action)
        {
            int mapping = GetGameSpecificMapping(action);
            return mapping >= 0 && JustDown(mapping);
        }

        public bool ActionDown(Actions action)
        {
            int mapping = GetGameSpecificMapping(action);
            return mapping >= 0 && Down(mapping);
        }

        public bool ActionUp(Actions action)
        {
            int mapping = GetGameSpecificMapping(action);
            return mapping < 0 || Up(mapping);
        }

        /// <summary>Any registered action, key or mouse button went down this frame.</summary>
        public bool AnyInputJustDown()
        {
            foreach (KeyValuePair<Actions, int> mapping in mappings) if (JustDown(mapping.Value)) return true;
            if (MouseLeftJustPressed || (BaseGame.mouseInput != null && BaseGame.mouseInput.MouseRightButtonJustPressed)) return true;
            foreach (Keys key in keys.GetPressedKeys()) if (!lastKeys.IsKeyDown(key)) return true;
            return false;
        }

        #endregion

        #region Mouse

        Point lastMouse;
        KeyboardState keys, lastKeys;
        /// <summary>Mouse position on the UI canvas.</summary>
        public Point MousePosition { get; private set; }
        /// <summary>The mouse moved this frame.</summary>
        public bool MouseMoved { get; private set; }
        /// <summary>The mouse was the last thing used (rather than keys or a pad).</summary>
        public bool UsingMouse { get; set; }
        public bool MouseLeftJustPressed { get { return BaseGame.mouseInput != null && BaseGame.mouseInput.MouseLeftButtonJustPressed; } }

        /// <summary>Screen mouse position to canvas position (the screen shows the canvas at Scale).</summary>
        protected virtual Point ScreenToCanvas(Point screen)
        {
            return new Point(screen.X / UIElementBase.Scale.X, screen.Y / UIElementBase.Scale.Y);
        }

        /// <summary>A game-world position to the UI canvas, through the camera.</summary>
        public virtual Vector2 WorldToCanvas(Vector2 world)
        {
            Vector2 screen = BaseGame.camera != null && Renderer.StaticGraphicsDevice != null
                ? Vector2.Transform(world, BaseGame.camera.GetTransformation(Renderer.StaticGraphicsDevice)) : world;
            return screen / UIElementBase.Scale.ToVector2();
        }

        void UpdateMouse()
        {
            Point screen = BaseGame.mouseInput != null ? BaseGame.mouseInput.MousePosition.Location : Point.Zero;
            MousePosition = ScreenToCanvas(screen);
            MouseMoved = screen != lastMouse;
            lastMouse = screen;
            lastKeys = keys;
            keys = Keyboard.GetState();
            if (MouseMoved || MouseLeftJustPressed) UsingMouse = true;
            else if (AnyActionJustDown()) UsingMouse = false;
        }

        bool AnyActionJustDown()
        {
            foreach (KeyValuePair<Actions, int> mapping in mappings) if (JustDown(mapping.Value)) return true;
            return false;
        }

        #endregion

        #region Roots

        /// <summary>The modal root on top of the stack (takes input), or null.</summary>
        public UIRoot CurrentRoot { get { return roots.Count > 0 ? roots[roots.Count - 1] : null; } }
        public bool HasCurrentRootOrRootToAdd { get { return roots.Count > 0 || closing.Count > 0; } }
        /// <summary>A modal root is open.</summary>
        public bool IsUIActive { get { return roots.Count > 0; } }
        public IReadOnlyList<UIRoot> Roots { get { return roots; } }
        public IEnumerable<UIRoot> Overlays { get { return overlays; } }
        public bool IsOverlay(UIRoot root) { return overlays.Contains(root); }
        /// <summary>Some open root stops game time.</summary>
        public bool IsUIPausingTime { get { return roots.Exists(r => r.IsPausingTime); } }
        /// <summary>The modal root just below the current one, or null.</summary>
        public UIRoot RootBelow { get { return roots.Count > 1 ? roots[roots.Count - 2] : null; } }
        /// <summary>The first modal root (e.g. the title screen), or null.</summary>
        public UIRoot BottomRoot { get { return roots.Count > 0 ? roots[0] : null; } }
        /// <summary>Number of roots closing now (animating out).</summary>
        public int AwaitCloseRoots { get { return closing.Count; } }
        /// <summary>Roots waiting to open once every modal root has closed.</summary>
        public List<UIRoot> RootsToAddWhenNoRootsActive = new List<UIRoot>();

        /// <summary>Prompts show pad buttons (the mouse is not in use).</summary>
        public static bool GamepadDisplayMode { get { return Instance == null || !Instance.UsingMouse; } }
        /// <summary>Prompts show mouse and keys.</summary>
        public static bool UsingMouseDisplayMode { get { return Instance != null && Instance.UsingMouse; } }

        /// <summary>A tutorial is showing; things it points at flash (TutorialFlasher).</summary>
        public bool TutorialActive { get; set; }
        /// <summary>Blinks 0 and 1 (for outlines of things a tutorial points at).</summary>
        public int TutorialFlasher { get { return frames / 20 % 2; } }
        /// <summary>Pulses smoothly between 0 and 1.</summary>
        public float GeneralFlasher { get { return (float)(Math.Sin(frames * 0.1) * 0.5 + 0.5); } }
        int frames;

        /// <summary>
        /// Opens a new root. overlay adds it under the overlays instead of the modal stack;
        /// blockInput pauses game time while it is open; blockThrough keeps the roots below from
        /// taking input (a modal root always does). The tag names it for later lookups.
        /// </summary>
        public UIRoot AddNewRoot(bool overlay = false, bool blockInput = true, bool blockThrough = true, SoundSets sound = SoundSets.Default, string tag = null)
        {
            UIRoot root = new UIRoot(Game, overlay ? UIRoot.Types.Overlay : UIRoot.Types.Normal, blockInput, blockThrough)
            {
                SoundSet = sound,
                Tag = tag,
            };
            AddRoot(root, !overlay);
            return root;
        }

        /// <summary>A new root that opens once every modal root has closed (at once if none is open).</summary>
        public UIRoot AddNewRootAfterCurrentRootsCleared(bool overlay = false, bool blockInput = true, bool blockThrough = true, SoundSets sound = SoundSets.Default, string tag = null)
        {
            if (roots.Count == 0) return AddNewRoot(overlay, blockInput, blockThrough, sound, tag);
            UIRoot root = new UIRoot(Game, overlay ? UIRoot.Types.Overlay : UIRoot.Types.Normal, blockInput, blockThrough) { SoundSet = sound, Tag = tag };
            root.manager = this;
            RootsToAddWhenNoRootsActive.Add(root);
            return root;
        }

        /// <summary>A new modal root placed just below the current one (on top when there is none).</summary>
        public UIRoot InsertNewRootBelowCurrent(bool blockInput = true)
        {
            UIRoot root = new UIRoot(Game, UIRoot.Types.Normal, blockInput) { manager = this };
            roots.Insert(Math.Max(0, roots.Count - 1), root);
            root.OnOpenTree();
            return root;
        }

        /// <summary>A new modal root placed under all the others.</summary>
        public UIRoot InsertNewRootAtBottom(bool addingRegularRoot = true)
        {
            UIRoot root = new UIRoot(Game, UIRoot.Types.Normal, addingRegularRoot) { manager = this };
            roots.Insert(0, root);
            root.OnOpenTree();
            return root;
        }

        /// <summary>A new modal root placed just above the given one.</summary>
        public UIRoot InsertRootAbove(UIRoot below)
        {
            UIRoot root = new UIRoot(Game) { manager = this };
            int index = roots.IndexOf(below);
            roots.Insert(index < 0 ? roots.Count : index + 1, root);
            root.OnOpenTree();
            return root;
        }

        /// <summary>Adds a root made elsewhere as an overlay.</summary>
        public void AddOverlayRoot(UIRoot root) { AddRoot(root, false); }

        public bool OverlayRootAlive(UIRoot root) { return root != null && overlays.Contains(root) && !root.IsDestroyed; }

        /// <summary>Draws the overlay above the others of its layer.</summary>
        public void BringOverlayRootToTop(UIRoot root)
        {
            if (!overlays.Remove(root)) return;
            int index = overlays.FindLastIndex(o => o.OverlayLayer <= root.OverlayLayer);
            overlays.Insert(index + 1, root);
        }

        public UIRoot AddNewOverlayRoot(UIRoot.OverlayLayers layer = UIRoot.OverlayLayers.Standard)
        {
            UIRoot root = new UIRoot(Game, UIRoot.Types.Overlay, false, false) { OverlayLayer = layer };
            AddRoot(root, false);
            return root;
        }

        /// <summary>Adds a root made elsewhere: on top of the modal stack, or as an overlay.</summary>
        public void AddRoot(UIRoot root, bool modal = true)
        {
            root.manager = this;
            if (modal)
            {
                UIRoot previous = CurrentRoot;
                roots.Add(root);
                PlaySound(OpenSound(root.SoundSet));
                root.OnOpenTree();
            }
            else
            {
                if (!overlays.Contains(root)) overlays.Add(root);
                overlays.Sort((a, b) => a.OverlayLayer.CompareTo(b.OverlayLayer));
            }
        }

        public void RemoveOverlayRoot(UIRoot root)
        {
            if (overlays.Remove(root)) root.Destroy();
        }

        /// <summary>Asks the current root to close.</summary>
        public void RequestCloseRoot() { if (CurrentRoot != null) RequestCloseRoot(CurrentRoot); }

        /// <summary>Asks a root to close: its close animations start and it goes once every element is ready.</summary>
        public void RequestCloseRoot(UIRoot root)
        {
            if (root == null || root.Closing) return;
            root.RaiseCloseRequested();
            if (root.ReadyToCloseTree() == UIElementBase.CloseStates.CannotClose) return;
            root.Closing = true;
            root.StartCloseAnimations();
            if (!closing.Contains(root)) closing.Add(root);
            if (roots.IndexOf(root) == roots.Count - 1 && roots.Count > 1) roots[roots.Count - 2].PrepareToReturnTree();
        }

        /// <summary>Asks the top count modal roots to close.</summary>
        public void RequestCloseRoot(int count)
        {
            for (int i = 0; i < count && i < roots.Count; i++) RequestCloseRoot(roots[roots.Count - 1 - i]);
        }

        public void RequestCloseAllRoots()
        {
            foreach (UIRoot root in roots.ToArray()) RequestCloseRoot(root);
        }

        /// <summary>
        /// Closes every modal root at once, without animations, and takes the overlays off
        /// (marked for destruction; their owners' Open adds them again).
        /// </summary>
        public void ForceClose()
        {
            foreach (UIRoot root in roots.ToArray()) FinishClose(root);
            closing.Clear();
            foreach (UIRoot overlay in overlays) overlay.ReadyToDestroy = true;
            overlays.Clear();
        }

        void FinishClose(UIRoot root)
        {
            bool wasCurrent = root == CurrentRoot;
            if (!roots.Remove(root)) overlays.Remove(root);
            closing.Remove(root);
            root.Closing = true;
            PlaySound(root.CloseSound ?? CloseSound(root.SoundSet));
            root.Destroy();
            root.RaiseAfterClose();
            if (wasCurrent && CurrentRoot != null) CurrentRoot.ReturnTree();
            if (roots.Count == 0)
            {
                AllRootsClosed();
                if (RootsToAddWhenNoRootsActive.Count > 0)
                {
                    UIRoot[] waiting = RootsToAddWhenNoRootsActive.ToArray();
                    RootsToAddWhenNoRootsActive.Clear();
                    foreach (UIRoot next in waiting) AddRoot(next, next.Type != UIRoot.Types.Overlay);
                }
            }
        }

        /// <summary>Asks the open roots to show the game's exit confirmation.</summary>
        public void DisplayExitConfirmation()
        {
            if (CurrentRoot != null) CurrentRoot.ExitConfirmationTree();
        }

        #endregion

        #region Frame

        /// <summary>One frame: mouse, closing roots, then the overlays and the current root.</summary>
        public virtual void Update()
        {
            frames++;
            UpdateMouse();

            foreach (UIRoot root in closing.ToArray())
            {
                root.Update(Game);
                UIElementBase.CloseStates state = root.ReadyToCloseTree();
                if (state == UIElementBase.CloseStates.Ready) FinishClose(root);
                else if (state == UIElementBase.CloseStates.CannotClose) { root.Closing = false; closing.Remove(root); }
            }

            UIRoot current = CurrentRoot;
            foreach (UIRoot overlay in overlays.ToArray())
                if (current == null || overlay.UpdateOverlayEvenDuringModal) overlay.Update(Game);
            if (current != null && !current.Closing) current.Update(Game);
        }

        /// <summary>
        /// Draws overlays then the modal roots, bottom to top, into the open batch on
        /// Renderer.StaticSpriteBatch; queued text is drawn after each root.
        /// </summary>
        public virtual void Draw(BaseGame game)
        {
            foreach (UIRoot overlay in overlays.ToArray())
            {
                if (overlay.OverlayLayer == UIRoot.OverlayLayers.Hidden) continue;
                overlay.Draw(game, null, Color.White);
                UILabel.RenderQueuedText(game, UILabel.TextLayer.Normal, false);
            }
            for (int i = 0; i < roots.Count; i++)
            {
                UIRoot root = roots[i];
                if (i < roots.Count - 1 && roots[roots.Count - 1].DimLowerRoots)
                    root.Draw(game, null, Color.Gray);
                else
                    root.Draw(game, null, Color.White);
                UILabel.RenderQueuedText(game, UILabel.TextLayer.Normal, false);
            }
            UILabel.RenderQueuedText(game, UILabel.TextLayer.Background, false);
            UILabel.RenderQueuedText(game, UILabel.TextLayer.UI, false);
        }

        /// <summary>The elements' LateDraw pass, above everything Draw drew.</summary>
        public virtual void LateDraw(BaseGame game)
        {
            foreach (UIRoot overlay in overlays.ToArray()) overlay.LateDrawTree(game, Color.White);
            foreach (UIRoot root in roots.ToArray()) root.LateDrawTree(game, Color.White);
            UILabel.RenderQueuedText(game, UILabel.TextLayer.Normal, false);
        }

        /// <summary>The full-resolution pass of roots that ask for it (RunHDDraw).</summary>
        public virtual void HDDraw()
        {
            foreach (UIRoot overlay in overlays.ToArray()) if (overlay.RunHDDraw) overlay.HDDrawTree();
            foreach (UIRoot root in roots.ToArray()) if (root.RunHDDraw) root.HDDrawTree();
        }

        #endregion

        #region Scissor

        static readonly RasterizerState scissorState = new RasterizerState { ScissorTestEnable = true, CullMode = CullMode.None };
        static int scissorDepth;

        /// <summary>
        /// Clips what is drawn next to the rectangle (screen pixels), inside any clip already set,
        /// by beginning the UI batch again (Renderer's standard UI state) with scissor testing.
        /// Returns the previous clip for PopScissor.
        /// </summary>
        internal static Rectangle PushScissor(Rectangle rectangle)
        {
            GraphicsDevice device = Renderer.StaticGraphicsDevice;
            Rectangle previous = scissorDepth > 0 ? device.ScissorRectangle : device.Viewport.Bounds;
            Rectangle clip = Rectangle.Intersect(previous, rectangle);
            Renderer.StaticSpriteBatch.End();
            device.ScissorRectangle = clip;
            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, null, scissorState);
            scissorDepth++;
            return previous;
        }

        internal static void PopScissor(Rectangle previous)
        {
            GraphicsDevice device = Renderer.StaticGraphicsDevice;
            Renderer.StaticSpriteBatch.End();
            scissorDepth--;
            device.ScissorRectangle = previous;
            if (scissorDepth > 0) Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, null, scissorState);
            else Renderer.StartSpriteBatch();
        }

        #endregion

        #region Sounds

        /// <summary>Plays a sound event by name (nothing for null or empty).</summary>
        public virtual void PlaySound(string name)
        {
            if (!string.IsNullOrEmpty(name)) SoundManager.PlaySound(name);
        }

        protected virtual string OpenSound(SoundSets set)
        {
            return set == SoundSets.None ? null : "UI_Paper_Open";
        }

        protected virtual string CloseSound(SoundSets set)
        {
            return set == SoundSets.None ? null : "UI_Paper_Slide";
        }

        #endregion
    }
}
