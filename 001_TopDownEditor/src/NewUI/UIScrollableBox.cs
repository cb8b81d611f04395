/*
 * Puts a scrolling Content panel inside an outer nine-slice that supplies the frame, and sends
 * children added to this box into that panel. The constructor reads the outer slice's padding,
 * turns padding off there and gives it to Content instead, which is 12 pixels narrower when a
 * scrollbar is shown.
 */
using TopDownEditor.NewUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI {
	class UIScrollableBox : UIElementBase {
		public UINineSlice Content { get; private set; }
		bool showScrollbar;
		public int InnerWidth => Content.WidthSubPadding;
		public UIScrollableBox (UIElementBase parent, Rectangle offset, UINineSlice.Types type = UINineSlice.Types.Invisible, bool showScrollbar = true, bool alwaysAllowRightThumbstickScroll = false, int scrollNotchSize = 16, bool snapToNotches = true, ScrollBar.Styles scrollBar = ScrollBar.Styles.Inventory) : base (parent, offset) {
			this.showScrollbar = showScrollbar;
			// surround box basically just represents the padding
			var surroundBox = new UINineSlice (this, type, new Rectangle (0, 0, offset.Width, offset.Height), UINineSliceBase.Modes.DrawOutside, scrollBar: ScrollBar.Styles.Inventory);
			// Read before NoPadding is set, so the frame's padding is kept and moved onto Content.
			var padding = surroundBox.Padding;

			// our content box will nestle inside the surround box with our desired offset width / height
			surroundBox.NoPadding = true;
			Content = new UINineSlice (surroundBox, UINineSlice.Types.Invisible, new Rectangle (0, 0, offset.Width - (showScrollbar ? 12 : 0), offset.Height), showScrollbar ? UINineSliceBase.Modes.DrawOutsideWithScrollBar : UINineSliceBase.Modes.DrawOutsideWithoutScrollBar, scrollBar: scrollBar) { SnapToNotches = snapToNotches };
			Content.Padding = padding;
			Content.ScrollNotchSize = scrollNotchSize;
			if (Content.ScrollBar != null)
				Content.ScrollBar.AlwaysScrollWithSecondaryThumbstick = alwaysAllowRightThumbstickScroll;
		}


		/// <summary>
		/// Keeps Content 12 pixels narrower when the scrollbar is shown, matching the constructor.
		/// </summary>
		public void SetWidth (int width) {
			Offset.Width = width;
			Content.Offset.Width = Offset.Width - (showScrollbar ? 12 : 0);
		}
		// to ease adding items to the content box
		protected override void ChildAdded (UIElementBase element) {
			// Content is still null while the constructor builds the outer slice, so that child
			// stays on this box; scrollbars are also left where they are.
			if (Content == null) return;
			// transfer scrollbar to surround box
			if (element is ScrollBar)
				return;
			element.SetParent (Content, false);
		}
	}
}
