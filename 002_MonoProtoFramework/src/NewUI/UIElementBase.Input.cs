using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Mouse, selection and cursor movement. The root keeps one selected element; the cursor
    /// moves between selectable elements with the direction actions, and the mouse selects what
    /// it is over.
    /// </summary>
    public partial class UIElementBase
    {
        /// <summary>Mouse position on the UI canvas.</summary>
        public Point MousePosition { get { return Manager != null ? Manager.MousePosition : Point.Zero; } }
        /// <summary>Mouse position relative to this element's top-left corner.</summary>
        public Point MousePositionInside { get { return MousePosition - Position.Location; } }

        public bool MouseLeftButtonPressed { get { return BaseGame.mouseInput != null && BaseGame.mouseInput.mouseLeftPressed; } }
        public bool MouseLeftButtonJustPressed { get { return BaseGame.mouseInput != null && BaseGame.mouseInput.MouseLeftButtonJustPressed; } }

        /// <summary>
        /// The mouse is over this element, it is visible, and its root takes input (the current
        /// root or an overlay). ignoreRoot skips the root check.
        /// </summary>
        public bool MouseOver(bool ignoreRoot = false)
        {
            if (IgnoreMouseover || destroyed || !OwnVisibleProperty) return false;
            if (!ignoreRoot && (Root == null || !Root.IsCurrentRootOrOverlay)) return false;
            return Position.Contains(MousePosition) && InsideScissor(MousePosition);
        }

        /// <summary>The point is inside every scissoring parent.</summary>
        bool InsideScissor(Point point)
        {
            for (UIElementBase p = Parent; p != null; p = p.Parent)
            {
                if (!p.ScissorChildren) continue;
                Rectangle r = p.Position;
                r.Inflate(-p.ScissorShrink.X, -p.ScissorShrink.Y);
                if (!r.Contains(point)) return false;
            }
            return true;
        }

        /// <summary>This element is the root's selected element.</summary>
        public bool IsSelfSelected { get { return Root != null && Root.SelectedElement == this; } }
        /// <summary>This element or one of its parents is the selected element.</summary>
        public bool IsSelfOrParentSelected
        {
            get
            {
                if (Root == null || Root.SelectedElement == null) return false;
                for (UIElementBase e = this; e != null; e = e.Parent) if (Root.SelectedElement == e) return true;
                return false;
            }
        }
        /// <summary>This element or one of its children is the selected element.</summary>
        public bool IsSelfOrChildSelected { get { return IsSelfSelected || (Root != null && IsAncestorOf(Root.SelectedElement)); } }
        /// <summary>Became the selected element this frame.</summary>
        public bool JustSelected { get { return IsSelfSelected && Root.SelectedThisFrame; } }

        /// <summary>Can the cursor land here now: selectable, visible all the way up and not disabled.</summary>
        public bool CanBeSelected
        {
            get
            {
                if (!Selectable || destroyed || !OwnVisibleProperty) return false;
                for (UIElementBase e = this; e != null; e = e.Parent)
                    if (e.disabled != DisabledValues.None && !(e == this && e.disabled == DisabledValues.DisabledButHighlightable)) return false;
                return true;
            }
        }

        /// <summary>Places the root's cursor on this element (or clears it from this element).</summary>
        public void SetSelected(bool selected)
        {
            if (Root == null) return;
            if (selected) Root.SelectElement(this);
            else if (IsSelfSelected) Root.Unselect();
        }

        /// <summary>Lets a screen place the cursor itself when it lands on this element.</summary>
        public virtual void PositionCursor(UIFeature_Cursor cursor) { }

        #region Scroll blocking

        readonly Dictionary<Directions, Action> blockedScrolls = new Dictionary<Directions, Action>();
        readonly HashSet<Directions> blockOnlyWhenSelected = new HashSet<Directions>();

        /// <summary>
        /// Stops the cursor leaving this element in the given direction; the action (if any) runs
        /// instead. onlyWhenSelected limits it to when this element itself is selected.
        /// </summary>
        public UIElementBase BlockScrolling(Directions direction, Action onBlocked = null, bool onlyWhenSelected = false)
        {
            blockedScrolls[direction] = onBlocked;
            if (onlyWhenSelected) blockOnlyWhenSelected.Add(direction);
            else blockOnlyWhenSelected.Remove(direction);
            return this;
        }

        public void UnblockScrolling(Directions direction)
        {
            blockedScrolls.Remove(direction);
            blockOnlyWhenSelected.Remove(direction);
        }

        /// <summary>
        /// Called when the cursor fails to find an element in that direction; true means this
        /// element handled it (the root stops looking further up).
        /// </summary>
        public virtual bool FailedScroll(Point direction) { return false; }

        /// <summary>True when this element or a parent blocks the cursor moving that way (its action has then run).</summary>
        internal bool ScrollBlocked(Directions direction)
        {
            for (UIElementBase e = this; e != null; e = e.Parent)
            {
                Action action;
                if (!e.blockedScrolls.TryGetValue(direction, out action)) continue;
                if (e.blockOnlyWhenSelected.Contains(direction) && e != this) continue;
                action?.Invoke();
                return true;
            }
            return false;
        }

        internal bool FailedScrollTree(Point direction)
        {
            for (UIElementBase e = this; e != null; e = e.Parent)
                if (e.FailedScroll(direction)) return true;
            return false;
        }

        #endregion
    }
}
