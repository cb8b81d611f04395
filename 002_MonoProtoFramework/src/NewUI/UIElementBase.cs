using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// One node of a UI tree. Offset is the layout rectangle in UI pixels (the 640x360 canvas),
    /// relative to the parent's area and aligned by HAlign/VAlign; Position is the resulting
    /// rectangle on the canvas, worked out each frame, and ScaledPosition is the same in screen
    /// pixels (times Scale). Children are updated and drawn in list order, so later children draw
    /// on top. Features add behaviour: each runs before its element's own Update.
    /// </summary>
    public partial class UIElementBase : UIDefinitions, ISortable
    {
        /// <summary>The two draw passes of a root: the elements, then their queued text.</summary>
        public enum DrawModes { SpriteSheet, Label }

        /// <summary>Screen pixels per UI pixel.</summary>
        public static Point Scale = new Point(2);
        /// <summary>No parent: an element made with it stands alone (e.g. a label measured before it is placed).</summary>
        public static readonly UIElementBase NullParent = null;

        public UIElementBase Parent { get; private set; }
        public UIRoot Root { get; protected set; }
        public UIManagerBase Manager { get { return Root != null && Root.manager != null ? Root.manager : UIManagerBase.Instance; } }
        public BaseGame game { get { return Manager != null ? Manager.Game : null; } }

        public List<UIElementBase> children = new List<UIElementBase>();
        protected List<UIFeatureBase> features = new List<UIFeatureBase>();

        /// <summary>Layout rectangle: location relative to the parent's area, and size.</summary>
        public Rectangle Offset;
        protected Rectangle originalOffset;
        /// <summary>The offset the element was created with, for features and screens that move it about and back.</summary>
        public Rectangle OriginalOffset { get { return originalOffset; } set { originalOffset = value; } }
        /// <summary>Shifts every child, e.g. by a scroll amount.</summary>
        public Point OffsetChildren;
        /// <summary>A small extra move added to the offset without changing it.</summary>
        public Point NudgeOffset;

        public HAligns HAlign = HAligns.Left;
        public VAligns VAlign = VAligns.Top;

        /// <summary>Placed against the whole canvas rather than the parent.</summary>
        public bool IgnoreParentPosition;
        /// <summary>Not moved by the parent's OffsetChildren (scroll).</summary>
        public bool IgnoreParentChildOffset;
        /// <summary>Left out of the parent's content size (LowestChildBottom, scroll extents).</summary>
        public bool IgnoreSizeAndPosition;

        /// <summary>Canvas rectangle worked out by UpdatePosition.</summary>
        public Rectangle Position { get; protected set; }
        public Rectangle ScaledPosition { get { return new Rectangle(Position.Location * Scale, Position.Size * Scale); } }

        /// <summary>Layout rectangle before the scale of animations is applied; children are laid out against it.</summary>
        protected Rectangle basePosition;
        // Map from layout to canvas: canvas = layout * drawScale + drawTranslate.
        Vector2 drawScale = Vector2.One, drawTranslate = Vector2.Zero;
        /// <summary>Combined animation scale of this element and its parents, for drawing its art.</summary>
        public Vector2 DrawScale { get { return drawScale; } }

        bool visible = true;
        /// <summary>A hidden element is not drawn, takes no input and cannot be selected; it still updates.</summary>
        public bool Visible { get { return visible; } set { visible = value; } }
        /// <summary>Visible, and every parent visible too.</summary>
        public bool OwnVisibleProperty { get { return visible && (Parent == null || Parent.OwnVisibleProperty); } }

        DisabledValues disabled = DisabledValues.None;
        public DisabledValues Disabled
        {
            get { return disabled; }
            set
            {
                disabled = value;
                if (value != DisabledValues.None && value != DisabledValues.DisabledButHighlightable && IsSelfSelected && Root != null)
                    Root.SelectedElementDisabled(this);
            }
        }
        /// <summary>This element or a parent is disabled.</summary>
        public bool IsDisabled { get { return disabled != DisabledValues.None || (Parent != null && Parent.IsDisabled); } }

        /// <summary>Whether the cursor can land on it.</summary>
        public bool Selectable;
        /// <summary>The mouse passes through it: no MouseOver and no selection by hovering.</summary>
        public bool IgnoreMouseover;
        /// <summary>When the mouse is used, the cursor is still drawn around this element.</summary>
        public bool ShowCursorForMouse;
        /// <summary>Pixels the cursor box grows by around this element.</summary>
        public int CursorInflate;
        /// <summary>The cursor box is not clipped by a scissoring parent.</summary>
        public bool DoNotScissorCursor;

        /// <summary>Children are clipped to this element's rectangle, shrunk by ScissorShrink.</summary>
        public bool ScissorChildren;
        public Point ScissorShrink;

        /// <summary>Drawn after all its siblings, above them.</summary>
        public bool DrawLate;

        /// <summary>Draws text queued so far before this element, so the element covers it.</summary>
        public bool RenderQueuedTextBeforeThis;

        /// <summary>Drawn white whatever colour the parent passes down (e.g. when disabled).</summary>
        public bool LockColorToWhite;
        /// <summary>When set, drawn in this colour whatever colour the parent passes down.</summary>
        public Color? LockCustomColor;

        /// <summary>Name for debugging and lookups by name.</summary>
        public string ElementName;
        /// <summary>The element shown as this element's tooltip.</summary>
        public UIElementBase Tooltip;

        /// <summary>Raised by Activate, which pressables call when the element is pressed.</summary>
        public event Action Activated;
        /// <summary>Raised when the root closes (or the element is destroyed).</summary>
        public event Action OnClose;
        /// <summary>Raised when the element becomes the selected element.</summary>
        public event Action Selected;
        /// <summary>Raised when the element stops being the selected element.</summary>
        public event Action Deselected;

        public bool ReadyToDestroy;
        bool destroyed;
        bool started;

        public int Frames { get; private set; }

        #region Construction and hierarchy

        /// <summary>Made with no rectangle, the element fills its parent (a screen fills its root).</summary>
        public UIElementBase(UIElementBase parent, bool selectable = true)
            : this(parent, parent == null ? Rectangle.Empty : new Rectangle(Point.Zero, parent.Offset.Size), selectable)
        {
        }

        public UIElementBase(UIElementBase parent, Point offset, bool selectable = true)
            : this(parent, new Rectangle(offset, Point.Zero), selectable)
        {
        }

        public UIElementBase(UIElementBase parent, Rectangle offset, bool selectable = true)
        {
            Offset = offset;
            originalOffset = offset;
            Selectable = selectable;
            if (this is UIRoot) Root = (UIRoot)this;
            if (parent != null) SetParent(parent);
        }

        /// <summary>
        /// Moves the element under another parent (null detaches it). With keepPosition the offset
        /// is changed so the element stays where it is on the canvas.
        /// </summary>
        public UIElementBase SetParent(UIElementBase parent, bool keepPosition = false)
        {
            Point oldLocation = Position.Location;
            if (Parent != null) Parent.children.Remove(this);
            Parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
                SetRoot(parent.Root);
                parent.ChildAdded(this);
                if (keepPosition)
                {
                    UpdatePosition();
                    Offset.Location += oldLocation - Position.Location;
                }
                UpdatePosition();
            }
            return this;
        }

        void SetRoot(UIRoot root)
        {
            if (this is UIRoot) return;
            Root = root;
            foreach (UIElementBase child in children) child.SetRoot(root);
        }

        /// <summary>Called when an element is added under this one.</summary>
        protected virtual void ChildAdded(UIElementBase element) { }

        public void AddChild(UIElementBase child) { child.SetParent(this); }

        /// <summary>Destroys every child.</summary>
        public void RemoveAllChildren()
        {
            foreach (UIElementBase child in children.ToArray()) child.Destroy();
        }

        /// <summary>Draws the child last, above its siblings.</summary>
        public void BringChildToTop(UIElementBase child)
        {
            if (children.Remove(child)) children.Add(child);
        }

        /// <summary>Draws the child first, below its siblings.</summary>
        public void SendChildToBack(UIElementBase child)
        {
            if (children.Remove(child)) children.Insert(0, child);
        }

        public UIElementBase BringToTop() { if (Parent != null) Parent.BringChildToTop(this); return this; }
        public UIElementBase SendSelfToBack() { if (Parent != null) Parent.SendChildToBack(this); return this; }

        /// <summary>
        /// Marks the element to be removed; its parent takes it out at the end of its own update,
        /// so a child may destroy itself (or a sibling) while the tree is being walked.
        /// </summary>
        public void Destroy()
        {
            if (destroyed) return;
            destroyed = true;
            ReadyToDestroy = true;
            if (Root != null) Root.ElementDestroyed(this);
            OnDestroy();
            OnClose?.Invoke();
            if (shadow != null) shadow.Destroy();
            foreach (UIElementBase child in children.ToArray()) child.Destroy();
            if (Parent == null || Parent.destroyed) return;
            if (Parent.updating) Parent.pendingRemoval = true;
            else Parent.children.Remove(this);
        }

        public bool IsDestroyed { get { return destroyed; } }

        protected virtual void OnDestroy() { }

        /// <summary>Adds a feature; first puts it ahead of the others, so it runs first.</summary>
        public UIFeatureBase AddFeature(UIFeatureBase feature, bool first = false)
        {
            feature.Element = this;
            if (first) features.Insert(0, feature);
            else features.Add(feature);
            return feature;
        }

        public void RemoveFeature(UIFeatureBase feature) { features.Remove(feature); }

        public T GetFeature<T>() where T : UIFeatureBase
        {
            foreach (UIFeatureBase feature in features) if (feature is T) return (T)feature;
            return null;
        }

        public void Activate() { Activated?.Invoke(); }

        /// <summary>The action went down this frame.</summary>
        public bool ActionDownOnly(Actions action) { return Manager != null && Manager.ActionJustDown(action); }
        /// <summary>The action is held down.</summary>
        public bool ActionHeld(Actions action) { return Manager != null && Manager.ActionDown(action); }

        UIElementBase shadow;

        /// <summary>
        /// Puts a drop shadow (the manager's shadow panel) behind the element, just below it among
        /// its siblings; it follows the element's place and size.
        /// </summary>
        public UIElementBase AddShadow(bool small = false)
        {
            if (shadow != null || Parent == null || Manager == null) return this;
            UINineSliceBase panel = Manager.GetShadowNineSlice(small);
            if (panel == null) return this;
            shadow = panel;
            panel.SetParent(Parent);
            panel.IgnoreMouseover = true;
            panel.IgnoreSizeAndPosition = true;
            Parent.children.Remove(panel);
            Parent.children.Insert(Math.Max(0, Parent.children.IndexOf(this)), panel);
            FollowShadow();
            return this;
        }

        void FollowShadow()
        {
            if (shadow == null) return;
            if (shadow.IsDestroyed) { shadow = null; return; }
            int grow = shadow is UINineSliceBase ? 4 : 0;
            shadow.Offset = new Rectangle(Offset.X - grow + 2, Offset.Y - grow + 3, Offset.Width + grow * 2, Offset.Height + grow * 2);
            shadow.HAlign = HAlign;
            shadow.VAlign = VAlign;
            shadow.Visible = Visible;
        }

        /// <summary>Runs the setter on this element and returns it, for setting things inside a chain of calls.</summary>
        public UIElementBase SetProperty(Action<UIElementBase> setter)
        {
            setter(this);
            return this;
        }

        internal void RaiseSelected() { Selected?.Invoke(); }
        internal void RaiseDeselected() { Deselected?.Invoke(); }

        /// <summary>True when this is the parent, grandparent... of element.</summary>
        public bool IsAncestorOf(UIElementBase element)
        {
            for (UIElementBase p = element == null ? null : element.Parent; p != null; p = p.Parent)
                if (p == this) return true;
            return false;
        }

        public UIElementBase FindChildRecursive(string elementName)
        {
            foreach (UIElementBase child in children)
            {
                if (child.ElementName == elementName) return child;
                UIElementBase found = child.FindChildRecursive(elementName);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The first descendant (depth first) that is of the type or derives from it.</summary>
        public UIElementBase FindChildRecursive(Type type)
        {
            foreach (UIElementBase child in children)
            {
                if (type.IsInstanceOfType(child)) return child;
                UIElementBase found = child.FindChildRecursive(type);
                if (found != null) return found;
            }
            return null;
        }

        public T FindElementOfType<T>() where T : UIElementBase
        {
            foreach (UIElementBase child in children)
            {
                if (child is T) return (T)child;
                T found = child.FindElementOfType<T>();
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Offset.Bottom of the lowest child that takes part in sizing (0 with no such child).</summary>
        public int LowestChildBottom()
        {
            int bottom = 0;
            foreach (UIElementBase child in children)
                if (!child.IgnoreSizeAndPosition && !child.destroyed) bottom = Math.Max(bottom, child.Offset.Bottom);
            return bottom;
        }

        #endregion

        #region Layout

        /// <summary>Sets both alignments from one value and lays the element out again.</summary>
        public UIElementBase Align(Aligns align = Aligns.TopLeft)
        {
            switch (align)
            {
                case Aligns.CenterHorizontal: HAlign = HAligns.Middle; break;
                case Aligns.CenterVertical: VAlign = VAligns.Middle; break;
                default:
                    int a = (int)align;
                    HAlign = (HAligns)(a % 3);
                    VAlign = (VAligns)(a / 3);
                    break;
            }
            UpdatePosition();
            return this;
        }

        public void SetLocationAndOriginalLocation(Point location)
        {
            Offset.Location = location;
            originalOffset.Location = location;
            UpdatePosition();
        }

        public void SetSizeAndOriginalSize(Point size)
        {
            Offset.Size = size;
            originalOffset.Size = size;
            UpdatePosition();
        }

        /// <summary>The area children are laid out in (before scroll); a panel shrinks it by its padding.</summary>
        protected virtual Rectangle ChildArea { get { return basePosition; } }

        /// <summary>The canvas rectangle when there is no parent, or the parent is ignored.</summary>
        protected virtual Rectangle ScreenArea
        {
            get { return new Rectangle(Point.Zero, Manager != null ? Manager.ScreenSize : new Point(640, 360)); }
        }

        /// <summary>
        /// Works out Position from the parent and the offset, alignment, animation and shake;
        /// with andChildren the whole subtree follows at once.
        /// </summary>
        public void UpdatePosition(bool andChildren = false)
        {
            Rectangle area;
            Vector2 parentScale = Vector2.One, parentTranslate = Vector2.Zero;
            if (Parent == null || IgnoreParentPosition)
            {
                area = ScreenArea;
            }
            else
            {
                area = Parent.ChildArea;
                if (!IgnoreParentChildOffset) area.Location += Parent.OffsetChildren;
                parentScale = Parent.drawScale;
                parentTranslate = Parent.drawTranslate;
            }

            Rectangle offset = Offset;
            int x = HAlign == HAligns.Left ? area.X : HAlign == HAligns.Middle ? area.X + (area.Width - offset.Width) / 2 : area.Right - offset.Width;
            int y = VAlign == VAligns.Top ? area.Y : VAlign == VAligns.Middle ? area.Y + (area.Height - offset.Height) / 2 : area.Bottom - offset.Height;
            Point extra = NudgeOffset + ShakeOffset + new Point((int)Math.Round(animOffset.X), (int)Math.Round(animOffset.Y));
            basePosition = new Rectangle(x + offset.X + extra.X, y + offset.Y + extra.Y, offset.Width, offset.Height);

            // Own animation scale about the layout centre, then the parent's map.
            Vector2 center = basePosition.Center.ToVector2();
            drawScale = animScale * parentScale;
            drawTranslate = center * (Vector2.One - animScale) * parentScale + parentTranslate;

            Vector2 location = basePosition.Location.ToVector2() * drawScale + drawTranslate;
            Vector2 size = basePosition.Size.ToVector2() * drawScale;
            Position = new Rectangle((int)Math.Round(location.X), (int)Math.Round(location.Y), (int)Math.Round(size.X), (int)Math.Round(size.Y));

            if (andChildren)
                foreach (UIElementBase child in children) child.UpdatePosition(true);
        }

        #endregion

        #region Update

        bool updating, pendingRemoval;

        /// <summary>The element's own per-frame logic while it is enabled.</summary>
        protected virtual void Update() { }

        /// <summary>The element's per-frame logic while it (or a parent) is disabled.</summary>
        protected virtual void DisabledUpdate() { }

        /// <summary>Called once, before the first update, after the screen that made it is built.</summary>
        public virtual void InitAfterHierachyCreated() { }

        /// <summary>Runs one frame of this element and its subtree (a root runs its whole tree this way).</summary>
        public virtual void Update(BaseGame game)
        {
            UpdateTree();
        }

        internal void UpdateTree()
        {
            if (destroyed) return;
            if (!started)
            {
                started = true;
                InitAfterHierachyCreated();
            }
            Frames++;
            updating = true;

            UpdateAnimation();
            UpdateShake();
            UpdatePosition();

            bool disabledNow = IsDisabled;
            foreach (UIFeatureBase feature in features.ToArray())
                if (!destroyed) feature.Update(disabledNow);

            if (!destroyed)
            {
                if (disabledNow) DisabledUpdate();
                else Update();
            }
            if (!destroyed) UpdatePosition();
            FollowShadow();

            foreach (UIElementBase child in children.ToArray())
                if (child.Parent == this) child.UpdateTree();

            updating = false;
            if (pendingRemoval)
            {
                pendingRemoval = false;
                children.RemoveAll(c => c.destroyed);
            }
        }

        #endregion

        #region Draw

        /// <summary>Draws the element's own art (children are drawn after it).</summary>
        protected virtual void DrawUnique(BaseGame game, Color color) { }

        /// <summary>Drawn after DrawUnique, before the children's scissor is set up.</summary>
        protected virtual void PreScissorDraw(BaseGame game, Color color) { }

        /// <summary>Drawn after the children, above them.</summary>
        protected virtual void AfterChildrenDraw(BaseGame game, Color color) { }

        /// <summary>Drawn once every root has drawn, above all of them.</summary>
        protected virtual void LateDraw(BaseGame game, Color color) { }

        /// <summary>Drawn in the root's full-resolution pass (when the root's RunHDDraw is set).</summary>
        protected virtual void HDDrawUnique() { }

        /// <summary>
        /// Draws the element and its children. The colour is multiplied down the tree (alpha of
        /// animations, dimming when disabled). instant draws it even while hidden, for elements a
        /// parent hides from the normal pass and draws itself.
        /// </summary>
        public virtual void Draw(BaseGame game, UIElementBase parent, Color color, bool instant = false)
        {
            if (destroyed) return;
            if (!instant && (!visible || disabled == DisabledValues.Hidden)) return;

            color = DrawColor(color);

            if (RenderQueuedTextBeforeThis) UILabel.RenderQueuedText(game, UILabel.TextLayer.Normal, false);

            DrawUnique(game, color);
            PreScissorDraw(game, color);

            bool scissor = ScissorChildren && children.Count > 0;
            Rectangle previous = Rectangle.Empty;
            if (scissor) previous = UIManagerBase.PushScissor(ScissorRectangle);

            UIElementBase[] drawn = children.ToArray();
            foreach (UIElementBase child in drawn)
                if (child.Parent == this && !child.DrawLate) child.Draw(game, this, color);
            foreach (UIElementBase child in drawn)
                if (child.Parent == this && child.DrawLate) child.Draw(game, this, color);

            if (scissor)
            {
                UILabel.RenderQueuedText(game, UILabel.TextLayer.Normal, false);
                UIManagerBase.PopScissor(previous);
            }

            AfterChildrenDraw(game, color);
            foreach (UIFeatureBase feature in features.ToArray()) feature.Draw(game, color);
        }

        /// <summary>Draws the element on its own (no parent passes a colour).</summary>
        public void Draw(BaseGame game)
        {
            Draw(game, null, Color.White);
            UILabel.RenderQueuedText(game, UILabel.TextLayer.Normal);
        }

        /// <summary>Screen rectangle children are clipped to.</summary>
        public Rectangle ScissorRectangle
        {
            get
            {
                Rectangle r = Position;
                r.Inflate(-ScissorShrink.X, -ScissorShrink.Y);
                return new Rectangle(r.Location * Scale, r.Size * Scale);
            }
        }

        /// <summary>The colour this element draws in, from the colour its parent passes.</summary>
        protected Color DrawColor(Color color)
        {
            if (LockColorToWhite) color = Color.White * (color.A / 255f);
            if (LockCustomColor.HasValue) color = LockCustomColor.Value * (color.A / 255f);
            if ((disabled == DisabledValues.Visuals || disabled == DisabledValues.DisabledButHighlightable) && !LockColorToWhite)
                color = new Color(color.ToVector3() * 0.5f) * (color.A / 255f);
            return color * animAlpha;
        }

        internal void LateDrawTree(BaseGame game, Color color)
        {
            if (destroyed || !visible) return;
            color = color * animAlpha;
            LateDraw(game, color);
            foreach (UIElementBase child in children.ToArray()) child.LateDrawTree(game, color);
        }

        internal void HDDrawTree()
        {
            if (destroyed || !visible) return;
            HDDrawUnique();
            foreach (UIElementBase child in children.ToArray()) child.HDDrawTree();
        }

        #endregion

        #region Closing

        /// <summary>
        /// Asked when the root wants to close: Ready lets it close, NotReady holds it open this
        /// frame (it asks again), CannotClose turns the request down.
        /// </summary>
        protected virtual CloseStates ReadyToCloseB() { return CloseStates.Ready; }

        /// <summary>Called when the root opens.</summary>
        protected virtual void OnOpenB() { }

        /// <summary>Called just before a deeper root closes and this root is current again.</summary>
        protected virtual void PrepareToReturnFromDeeperRootB() { }

        /// <summary>Called when a deeper root has closed and this root is current again.</summary>
        protected virtual void ReturnFromDeeperRootB() { }

        /// <summary>Called when the player asks to leave the game while this root is open.</summary>
        protected virtual void DisplayExitConfirmation() { }

        internal CloseStates ReadyToCloseTree()
        {
            if (destroyed) return CloseStates.Ready;
            CloseStates state = ReadyToCloseB();
            if (state != CloseStates.Ready) return state;
            if (Animating) return CloseStates.NotReady;
            foreach (UIElementBase child in children.ToArray())
            {
                CloseStates childState = child.ReadyToCloseTree();
                if (childState != CloseStates.Ready) return childState;
            }
            return CloseStates.Ready;
        }

        internal void OnOpenTree() { OnOpenB(); foreach (UIElementBase child in children.ToArray()) child.OnOpenTree(); }
        internal void PrepareToReturnTree() { PrepareToReturnFromDeeperRootB(); foreach (UIElementBase child in children.ToArray()) child.PrepareToReturnTree(); }
        internal void ReturnTree() { ReturnFromDeeperRootB(); foreach (UIElementBase child in children.ToArray()) child.ReturnTree(); }
        internal void ExitConfirmationTree() { DisplayExitConfirmation(); foreach (UIElementBase child in children.ToArray()) child.ExitConfirmationTree(); }

        #endregion

        #region Sorting

        /// <summary>Value a sortable list orders this element by, for the given key.</summary>
        public virtual float SortValue(string key = null) { return 0; }

        /// <summary>Text a sortable list orders this element by, for the given key.</summary>
        public virtual string SortString(string key = null) { return ElementName ?? ""; }

        #endregion
    }
}
