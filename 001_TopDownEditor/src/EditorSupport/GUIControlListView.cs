/*
 * Keeps a scrollable, clickable list of strings. Update reads the mouse each frame to set the
 * scroll position, the hovered row and, on a click, the selected index; DrawList reads the same
 * fields to paint the title bar and the visible rows. Because the hover highlight comes from
 * Update, calling Update before Draw keeps it current. Rows are ROW_HEIGHT high and start under a
 * title bar of that same height.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// A titled list of items of which a click selects one; the mouse wheel scrolls a list longer
	/// than the control. selected is the item's index, -1 until one is clicked.
	/// </summary>
	public class GUIControlListView : GUIControlBase {
		private const int ROW_HEIGHT = 22;

		private List<string> items;
		private int scrollRows;
		private int hovered = -1;

		public int selected = -1;

		/// <summary>
		/// Raised when a click selects another item.
		/// </summary>
		public Action ChangedSelection;

		public GUIControlListView(Rectangle loc, string title, IEnumerable<string> items) {
			controlRect = loc;
			name = title;
			// The items are copied into a new list, so later changes to the passed sequence do not
			// change what is shown.
			this.items = new List<string>(items);
			UpdateLocation(loc.X, loc.Y);
		}

		public override void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			namelocation = new Vector2(x + 5, y + 3);
		}

		private int GetVisibleRows() {
			// The title bar takes one row. A height of 100 gives (100 - 22) / 22 = 3 rows, and a
			// control shorter than that still shows one.
			return Math.Max(1, (controlRect.Height - ROW_HEIGHT) / ROW_HEIGHT);
		}

		private Rectangle GetRowRect(int row) {
			return new Rectangle(controlRect.X, controlRect.Y + ROW_HEIGHT + row * ROW_HEIGHT, controlRect.Width, ROW_HEIGHT);
		}

		public override void Update() {
			mouseover = BaseGame.mouseInput.MousePosition.Intersects(controlRect);
			hovered = -1;
			if (!mouseover) {
				return;
			}

			// Each wheel step moves three rows. With 10 items and 3 visible rows, scrollRows is
			// held between 0 and 7.
			scrollRows = MathHelper.Clamp(scrollRows - BaseGame.mouseInput.GetScrollWheelDifference() * 3, 0, Math.Max(0, items.Count - GetVisibleRows()));
			for (int row = 0; row < GetVisibleRows() && row + scrollRows < items.Count; row++) {
				if (BaseGame.mouseInput.MousePosition.Intersects(GetRowRect(row))) {
					hovered = row + scrollRows;
				}
			}

			// Clicking the item that is already selected raises nothing. An inactive list still
			// tracks hovering but ignores clicks.
			if (hovered != -1 && hovered != selected && active && BaseGame.mouseInput.mouseLeftClicked) {
				selected = hovered;
				if (ChangedSelection != null) {
					ChangedSelection();
				}
			}
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			// The font is not used: the text is drawn small in black or in the given style.
			DrawList(game, null);
		}

		public override void Draw(BaseGame game, TextStyleEnum style, SpriteFont font = null) {
			DrawList(game, style);
		}

		private void DrawList(BaseGame game, TextStyleEnum? style) {
			game.DrawColoredRectangle(controlRect, Color.DarkGray);
			game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y, controlRect.Width, ROW_HEIGHT), Color.DarkSlateGray);
			game.DrawSmallString(name, namelocation, Color.White);

			for (int row = 0; row < GetVisibleRows() && row + scrollRows < items.Count; row++) {
				int index = row + scrollRows;
				Rectangle rowRect = GetRowRect(row);
				// When the selected row is also hovered, it stays orange.
				if (index == selected) {
					game.DrawColoredRectangle(rowRect, Color.Orange);
				} else if (index == hovered) {
					game.DrawColoredRectangle(rowRect, Color.Gold);
				}
				Vector2 position = new Vector2(rowRect.X + 5, rowRect.Y + 2);
				if (style != null) {
					game.DrawStyledString(items[index], position, style.Value, TextAlignment.TOP_LEFT);
				} else {
					game.DrawSmallString(items[index], position, Color.Black);
				}
			}
		}
	}
}
