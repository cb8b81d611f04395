using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// A titled list of options with a tick box each, all ticked to start with. An option's ID is
	/// its index in the array it was made from, whatever order it is shown in. Clicking a row
	/// toggles it and raises ChangedCheckOnList; setting ticks from code raises nothing. The
	/// mouse wheel scrolls a list longer than the control.
	/// </summary>
	public class GUIControlChecklist : GUIControlBase {
		private const int ROW_HEIGHT = 22;

		private string[] options;
		private bool[] isChecked;
		/// <summary>
		/// IDs in the order they are shown.
		/// </summary>
		private List<int> order = new List<int>();
		private int scrollRows;
		private int hoveredID = -1;

		public Action ChangedCheckOnList;

		public int FullOptionCount { get { return options.Length; } }

		public GUIControlChecklist(Rectangle loc, string title, string[] options) {
			controlRect = loc;
			name = title;
			this.options = options;
			isChecked = new bool[options.Length];
			for (int i = 0; i < options.Length; i++) {
				isChecked[i] = true;
				order.Add(i);
			}
			UpdateLocation(loc.X, loc.Y);
		}

		public override void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			namelocation = new Vector2(x + 5, y + 3);
		}

		public string GetOption(int id) {
			return options[id];
		}

		public bool IsIDChecked(int id) {
			return isChecked[id];
		}

		public void SetIDChecked(int id, bool value) {
			isChecked[id] = value;
		}

		public void UntickAll() {
			for (int i = 0; i < isChecked.Length; i++) {
				isChecked[i] = false;
			}
		}

		/// <summary>
		/// Shows the options in alphabetical order; their IDs stay as they were.
		/// </summary>
		public void SortAlphabetically() {
			order.Sort((a, b) => string.Compare(options[a], options[b], StringComparison.OrdinalIgnoreCase));
		}

		private int GetVisibleRows() {
			return Math.Max(1, (controlRect.Height - ROW_HEIGHT) / ROW_HEIGHT);
		}

		private Rectangle GetRowRect(int row) {
			return new Rectangle(controlRect.X, controlRect.Y + ROW_HEIGHT + row * ROW_HEIGHT, controlRect.Width, ROW_HEIGHT);
		}

		public override void Update() {
			mouseover = BaseGame.mouseInput.MousePosition.Intersects(controlRect);
			hoveredID = -1;
			if (!mouseover) {
				return;
			}

			int maxScroll = Math.Max(0, order.Count - GetVisibleRows());
			scrollRows = MathHelper.Clamp(scrollRows - BaseGame.mouseInput.GetScrollWheelDifference() * 3, 0, maxScroll);

			for (int row = 0; row < GetVisibleRows() && row + scrollRows < order.Count; row++) {
				if (BaseGame.mouseInput.MousePosition.Intersects(GetRowRect(row))) {
					hoveredID = order[row + scrollRows];
				}
			}

			if (hoveredID != -1 && active && BaseGame.mouseInput.mouseLeftClicked) {
				isChecked[hoveredID] = !isChecked[hoveredID];
				if (ChangedCheckOnList != null) {
					ChangedCheckOnList();
				}
			}
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			DrawList(game, null, font);
		}

		public override void Draw(BaseGame game, TextStyleEnum style, SpriteFont font = null) {
			DrawList(game, style, font);
		}

		/// <summary>
		/// Without a style the text is drawn small in black, like the other GUI controls.
		/// </summary>
		private void DrawList(BaseGame game, TextStyleEnum? style, SpriteFont font) {
			int visibleRows = Math.Min(GetVisibleRows(), order.Count - scrollRows);
			game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y, controlRect.Width, ROW_HEIGHT * (visibleRows + 1)), Color.DarkGray);
			DrawText(game, name, namelocation, style, font);

			for (int row = 0; row < visibleRows; row++) {
				int id = order[row + scrollRows];
				Rectangle rowRect = GetRowRect(row);
				if (id == hoveredID) {
					game.DrawColoredRectangle(rowRect, Color.Gold);
				}
				Rectangle box = new Rectangle(rowRect.X + 4, rowRect.Y + 3, ROW_HEIGHT - 6, ROW_HEIGHT - 6);
				game.DrawGUITexture(isChecked[id] ? GUIControlCheckbox.checkboxenabledrect : GUIControlCheckbox.checkboxdisabledrect, box, Color.White);
				DrawText(game, options[id], new Vector2(box.Right + 5, rowRect.Y + 2), style, font);
			}

			if (order.Count > visibleRows) {
				game.DrawSmallString((scrollRows + 1) + "-" + (scrollRows + visibleRows) + " of " + order.Count, new Vector2(controlRect.Right - 80, controlRect.Y + 3), Color.Black);
			}
		}

		private void DrawText(BaseGame game, string text, Vector2 position, TextStyleEnum? style, SpriteFont font) {
			if (style != null) {
				game.DrawStyledString(text, position, style.Value, TextAlignment.TOP_LEFT);
			} else if (font != null) {
				game.DrawString(text, position, Color.Black, font);
			} else {
				game.DrawSmallString(text, position, Color.Black);
			}
		}
	}
}
