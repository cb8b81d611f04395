using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Something a scroll bar can scroll: its whole content size, how much of it shows at once
    /// and where it is scrolled to, in its own units (pixels for panels, pages for books).
    /// </summary>
    public interface IUIScrollable
    {
        Point ContentSize { get; }
        Point ViewPortSize { get; }
        Vector2 ScrollPosition { get; }
        /// <summary>Scrolls by the amount; snap skips any easing.</summary>
        void Scroll(Vector2 amount, bool snap = false);
        /// <summary>Scrolls to the position; snap skips any easing.</summary>
        void SetScroll(Vector2 value, bool snap = false);
    }
}
