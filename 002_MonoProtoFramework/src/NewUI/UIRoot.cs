using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Top of one UI tree: a screen on the manager's stack of modal roots, or an overlay. It
    /// covers the whole canvas, keeps the selected element and the cursor, moves the selection
    /// with the direction actions, places corner control hints, and handles closing.
    /// </summary>
    public class UIRoot : UIElementBase
    {
        public enum Types { Normal, Abstract, CompleteMenu, Overlay, Main, Game }

        /// <summary>Overlay draw order, back to front.</summary>
        public enum OverlayLayers { Hidden, Background, Size0, Standard, Layer_AimingGrapple, Menu, Dialogue, Popups, Foreground, Over }

        /// <summary>Layer of a modal root among the others.</summary>
        public enum MainLayers { Lower, Middle, root, mainMenuAndOverlay, AboveMainlayerButBelowTopLayer, TopLayer }

        /// <summary>What the back action does to the root: nothing, close it (with or without its sound), or close every root.</summary>
        public enum CloseStyles
        {
            Never, Standard, CloseWithoutSound, CloseAll,
            Close = Standard, CloseRoot = Standard, RequestClose = Standard, OnInputCancel = Standard, Cancel = Standard,
            RETURN = Standard, Animate = Standard, OutAnimateClose = Standard, PlaySoundOnAttempt = Standard,
            AllowGameInput = Standard, ChildAttributesOnly = Standard, Remove = Standard, Delete = Standard, AlsoRemoveSelf = Standard,
            InstantAll = CloseAll,
        }

        internal UIManagerBase manager;

        public Types Type;
        public SoundSets SoundSet;
        public string Tag;

        /// <summary>How the game world behind is blurred while this root is open.</summary>
        public Blurer.Modes BlurGameWorld;
        public ClickOutsideActions ClickOutsideAction = ClickOutsideActions.Ignore;
        /// <summary>What the back action does to the root (nothing by default).</summary>
        public CloseStyles CloseOnCancel = CloseStyles.Never;
        /// <summary>Characters may keep talking in the world while this root is open.</summary>
        public bool AllowInWorldDialogue;
        /// <summary>The root shows a tutorial overlay.</summary>
        public bool TutorialOverlay;
        /// <summary>How fast the background dims in when the root opens (per frame).</summary>
        public float FadeBackgroundSpeed = 0.05f;
        /// <summary>Sound played when the root closes (default: the sound set's).</summary>
        public string CloseSound;
        /// <summary>Darkens the roots below this one.</summary>
        public bool DimLowerRoots;
        /// <summary>Not updated while the renderer is in a screen transition.</summary>
        public bool DoNotUpdateDuringTransitions;
        /// <summary>The game's main overlay is hidden while this root is open.</summary>
        public bool HideMainOverlay;
        /// <summary>Game time stands still while this root is open.</summary>
        public bool IsPausingTime;
        public MainLayers MainLayer = MainLayers.Middle;
        public OverlayLayers OverlayLayer = OverlayLayers.Standard;
        /// <summary>Runs the elements' HDDrawUnique pass.</summary>
        public bool RunHDDraw;
        /// <summary>This overlay keeps updating while a modal root is open.</summary>
        public bool UpdateOverlayEvenDuringModal;
        /// <summary>Moving the cursor towards a far element still reaches it.</summary>
        public bool AlwaysLenientScrollToElement;
        /// <summary>Closes itself after CloseAfterFrames frames.</summary>
        public bool AutoClose;
        public int? CloseAfterFrames;
        /// <summary>Vertical offset and spacing of the hints in the bottom-centre corner.</summary>
        public int CentralBottomControlHintOffset = -8;
        public int CentralBottomControlHintSpread = 8;

        /// <summary>Raised after the root has closed and been removed.</summary>
        public event Action AfterClose;
        /// <summary>Raised when something asks the root to close.</summary>
        public event Action OnCloseRequested;
        /// <summary>Raised before the root's first update.</summary>
        public event Action OnFirstUpdate;
        /// <summary>Raised when a click lands outside every element of the root.</summary>
        public event Action ClickedOutside;

        public UIFeature_Cursor Cursor { get; private set; }

        public UIElementBase SelectedElement { get { return selectedElement; } set { SetSelected(value); } }
        UIElementBase selectedElement;
        internal bool SelectedThisFrame;
        public bool HasUpdatedOnce { get; private set; }
        public bool Closing { get; internal set; }

        bool closeOnAnyInput;
        readonly Dictionary<Corners, List<UIElementBase>> cornerHints = new Dictionary<Corners, List<UIElementBase>>();

        public UIRoot(BaseGame game, Types type = Types.Normal, bool blockInput = true, bool blockThrough = true)
            : base(null, false)
        {
            Type = type;
            IsPausingTime = blockInput && type != Types.Overlay;
            manager = UIManagerBase.Instance;
            Offset = new Rectangle(Point.Zero, manager != null ? manager.ScreenSize : new Point(640, 360));
            originalOffset = Offset;
            Cursor = AddFeature(new UIFeature_Cursor(this)) as UIFeature_Cursor;
            UpdatePosition();
        }

        /// <summary>This root gets input now: it is the current modal root, or an overlay with no modal root open.</summary>
        public bool IsCurrentRootOrOverlay
        {
            get
            {
                if (manager == null) return false;
                if (manager.CurrentRoot == this) return true;
                return manager.IsOverlay(this) && (manager.CurrentRoot == null || UpdateOverlayEvenDuringModal);
            }
        }

        /// <summary>Every element of the tree below the root.</summary>
        public IEnumerable<UIElementBase> AllElements
        {
            get
            {
                Stack<UIElementBase> stack = new Stack<UIElementBase>();
                for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i]);
                while (stack.Count > 0)
                {
                    UIElementBase e = stack.Pop();
                    yield return e;
                    for (int i = e.children.Count - 1; i >= 0; i--) stack.Push(e.children[i]);
                }
            }
        }

        /// <summary>Any key, button or click closes the root.</summary>
        public void CloseOnAnyInput() { closeOnAnyInput = true; }

        /// <summary>Asks the manager to close this root.</summary>
        public void Close() { if (manager != null) manager.RequestCloseRoot(this); }

        /// <summary>Closes the root by itself after that many frames.</summary>
        public void SetCloseAfterFrames(int frames)
        {
            AutoClose = true;
            CloseAfterFrames = Frames + frames;
        }

        /// <summary>Moves the cursor one step in a direction, as the direction actions do.</summary>
        public bool Scroll(Point direction) { return MoveSelection(direction); }

        /// <summary>Removes every corner control hint.</summary>
        public void ClearCornerControlHints()
        {
            foreach (List<UIElementBase> list in cornerHints.Values)
                foreach (UIElementBase hint in list) hint.Destroy();
            cornerHints.Clear();
        }

        /// <summary>Stacks a control hint in a corner of the screen, outward from the corner.</summary>
        public void AddCornerControlHint(Corners corner, UIElementBase hint)
        {
            List<UIElementBase> list;
            if (!cornerHints.TryGetValue(corner, out list)) cornerHints[corner] = list = new List<UIElementBase>();
            list.Add(hint);
            if (hint.Parent != this) hint.SetParent(this);
            LayoutCornerHints();
        }

        void LayoutCornerHints()
        {
            const int margin = 8, spacing = 4;
            foreach (KeyValuePair<Corners, List<UIElementBase>> pair in cornerHints)
            {
                pair.Value.RemoveAll(h => h.IsDestroyed);
                List<UIElementBase> shown = pair.Value.FindAll(h => h.Visible);
                if (pair.Key == Corners.BottomCenter)
                {
                    int total = 0;
                    foreach (UIElementBase h in shown) total += h.Offset.Width;
                    total += CentralBottomControlHintSpread * Math.Max(0, shown.Count - 1);
                    int x = -total / 2;
                    foreach (UIElementBase h in shown)
                    {
                        h.HAlign = HAligns.Middle; h.VAlign = VAligns.Bottom;
                        h.Offset.Location = new Point(x + h.Offset.Width / 2, CentralBottomControlHintOffset);
                        x += h.Offset.Width + CentralBottomControlHintSpread;
                    }
                    continue;
                }
                bool right = pair.Key == Corners.TopRight || pair.Key == Corners.BottomRight;
                bool bottom = pair.Key == Corners.BottomLeft || pair.Key == Corners.BottomRight;
                int along = margin;
                foreach (UIElementBase h in shown)
                {
                    h.HAlign = right ? HAligns.Right : HAligns.Left;
                    h.VAlign = bottom ? VAligns.Bottom : VAligns.Top;
                    h.Offset.Location = new Point(right ? -along : along, bottom ? -margin : margin);
                    along += h.Offset.Width + spacing;
                }
            }
        }

        #region Selection

        /// <summary>Puts the cursor on the element (null clears it). It must be selectable.</summary>
        public void SelectElement(UIElementBase element)
        {
            if (element != null && !element.CanBeSelected) return;
            SetSelected(element);
        }

        public void Select(UIElementBase element) { SelectElement(element); }

        /// <summary>Puts the cursor on the element even when it cannot be selected now; playSound plays the move sound.</summary>
        public void ForceSelectElement(UIElementBase element, bool playSound = true)
        {
            if (playSound && element != SelectedElement && manager != null) manager.PlaySound(manager.CursorMoveSound);
            SetSelected(element);
        }

        public void Unselect() { SetSelected(null); }

        void SetSelected(UIElementBase element)
        {
            if (element == selectedElement) return;
            UIElementBase previous = selectedElement;
            selectedElement = element;
            if (previous != null) previous.RaiseDeselected();
            SelectedThisFrame = element != null;
            if (element != null) element.RaiseSelected();
        }

        internal void SelectedElementDisabled(UIElementBase element)
        {
            if (element == SelectedElement) SelectItemClosestTo(element.Position.Center, element);
        }

        internal void ElementDestroyed(UIElementBase element)
        {
            if (selectedElement != null && (selectedElement == element || element.IsAncestorOf(selectedElement)))
                selectedElement = null;
        }

        /// <summary>Selects the selectable element nearest the point.</summary>
        public UIElementBase SelectItemClosestTo(Point point, UIElementBase except = null)
        {
            UIElementBase best = null;
            float bestDistance = float.MaxValue;
            foreach (UIElementBase e in AllElements)
            {
                if (e == except || !e.CanBeSelected) continue;
                float d = Vector2.DistanceSquared(e.Position.Center.ToVector2(), point.ToVector2());
                if (d < bestDistance) { bestDistance = d; best = e; }
            }
            SetSelected(best);
            return best;
        }

        /// <summary>Selects the selectable element nearest the cursor (or the mouse when forMouse and it is in use).</summary>
        public UIElementBase SelectItemClosestToCursor(bool useMouse = true)
        {
            Point from = useMouse && manager != null && manager.UsingMouse ? MousePosition
                : SelectedElement != null ? SelectedElement.Position.Center : Position.Center;
            return SelectItemClosestTo(from);
        }

        /// <summary>
        /// Moves the selection one step in a direction: to the nearest selectable element whose
        /// centre lies that way, preferring ones in line with the current one.
        /// </summary>
        public bool MoveSelection(Point direction)
        {
            Directions dir = direction.X < 0 ? Directions.Left : direction.X > 0 ? Directions.Right : direction.Y < 0 ? Directions.Up : Directions.Down;
            if (SelectedElement == null)
            {
                return SelectItemClosestToCursor(false) != null;
            }
            if (SelectedElement.ScrollBlocked(dir)) return false;

            Vector2 from = SelectedElement.Position.Center.ToVector2();
            Vector2 d = direction.ToVector2();
            UIElementBase best = null;
            float bestScore = float.MaxValue;
            foreach (UIElementBase e in AllElements)
            {
                if (e == SelectedElement || !e.CanBeSelected) continue;
                Vector2 to = e.Position.Center.ToVector2() - from;
                float along = Vector2.Dot(to, d);
                if (along <= 0) continue;
                float across = Math.Abs(d.X != 0 ? to.Y : to.X);
                if (!AlwaysLenientScrollToElement && across > along * 3 + 64) continue;
                float score = along + across * 2;
                if (score < bestScore) { bestScore = score; best = e; }
            }
            if (best == null)
            {
                SelectedElement.FailedScrollTree(direction);
                return false;
            }
            SetSelected(best);
            if (manager != null) manager.PlaySound(manager.CursorMoveSound);
            return true;
        }

        #endregion

        /// <summary>The action went down this frame and this root takes input.</summary>
        public bool RootActionJustDown(Actions action) { return IsCurrentRootOrOverlay && manager != null && manager.ActionJustDown(action); }

        /// <summary>Drops the whole root in from above, as screens do when they open.</summary>
        public void AnimateRootDrop()
        {
            foreach (UIElementBase child in children.ToArray()) child.AnimateIn(AnimationTypes.FallDown, 1.5f, 2f);
        }

        public override void Update(BaseGame game)
        {
            if (!HasUpdatedOnce)
            {
                HasUpdatedOnce = true;
                OnFirstUpdate?.Invoke();
            }
            SelectedThisFrame = false;
            LayoutCornerHints();

            if (IsCurrentRootOrOverlay && manager != null && !Closing) HandleInput();

            UpdateTree();

            if (AutoClose && CloseAfterFrames.HasValue && Frames >= CloseAfterFrames.Value && manager != null && !Closing)
                manager.RequestCloseRoot(this);
        }

        void HandleInput()
        {
            UIManagerBase m = manager;
            if (closeOnAnyInput && m.AnyInputJustDown())
            {
                m.RequestCloseRoot(this);
                return;
            }

            // Mouse: a moved mouse selects the selectable element under it.
            if (m.MouseMoved)
            {
                UIElementBase under = null;
                foreach (UIElementBase e in AllElements)
                    if (e.CanBeSelected && e.MouseOver()) under = e;
                if (under != null) SetSelected(under);
            }

            if (m.ActionJustDown(Actions.Up)) MoveSelection(new Point(0, -1));
            else if (m.ActionJustDown(Actions.Down)) MoveSelection(new Point(0, 1));
            else if (m.ActionJustDown(Actions.Left)) MoveSelection(new Point(-1, 0));
            else if (m.ActionJustDown(Actions.Right)) MoveSelection(new Point(1, 0));

            if (CloseOnCancel != CloseStyles.Never && m.ActionJustDown(Actions.Back))
            {
                if (CloseOnCancel == CloseStyles.CloseAll) m.RequestCloseAllRoots();
                else
                {
                    if (CloseOnCancel == CloseStyles.CloseWithoutSound) CloseSound = "";
                    m.RequestCloseRoot(this);
                }
                return;
            }

            if (m.MouseLeftJustPressed && ClickOutsideAction != ClickOutsideActions.Ignore && m.CurrentRoot == this)
            {
                bool inside = false;
                foreach (UIElementBase e in AllElements)
                    if (e.Offset.Width > 0 && e.Offset.Height > 0 && e.MouseOver()) { inside = true; break; }
                if (!inside)
                {
                    ClickedOutside?.Invoke();
                    switch (ClickOutsideAction)
                    {
                        case ClickOutsideActions.Close: m.RequestCloseRoot(this); break;
                        case ClickOutsideActions.CloseAll: m.RequestCloseAllRoots(); break;
                    }
                }
            }
        }

        internal void RaiseCloseRequested() { OnCloseRequested?.Invoke(); }
        internal void RaiseAfterClose() { AfterClose?.Invoke(); }

        /// <summary>
        /// Draws the tree in two passes a screen can call itself: SpriteSheet draws the elements
        /// (labels queue their text), Label draws the queued text above them.
        /// </summary>
        public void DrawRoot(DrawModes mode)
        {
            BaseGame g = manager != null ? manager.Game : null;
            if (mode == DrawModes.SpriteSheet) Draw(g, null, DrawColor());
            else UILabel.RenderQueuedText(g, UILabel.TextLayer.Normal, false);
        }

        public Color DrawColor() { return DrawColor(Color.White); }
    }
}
