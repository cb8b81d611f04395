using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// A row of options of which one is selected, like radio buttons. Each option is a box
	/// optionWidth wide and as high as the control. With the name shown, the name sits at the
	/// control's left and the options at its right end; without it the options start at the left.
	/// </summary>
	public class GUIControlToggle : GUIControlBase {
		private List<string> options;
		private int optionWidth;
		private bool showName;
		private int selected;
		private int hovered = -1;

		/// <summary>
		/// Raised when a click selects another option; SetSelected does not raise it.
		/// </summary>
		public Action selectedChanged;

		public GUIControlToggle(Rectangle loc, string text, List<string> options, int optionWidth, bool showName = true) {
			controlRect = loc;
			name = text;
			this.options = options;
			this.optionWidth = optionWidth;
			this.showName = showName;
			UpdateLocation(loc.X, loc.Y);
		}

		public override void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			namelocation = new Vector2(x + 5, y + controlRect.Height / 4);
		}

		public override int GetWidth() {
			return IsNameShown() ? controlRect.Width : Math.Max(controlRect.Width, options.Count * optionWidth);
		}

		private bool IsNameShown() {
			return showName && !string.IsNullOrEmpty(name);
		}

		private Rectangle GetOptionRect(int index) {
			int startX = IsNameShown() ? controlRect.Right - options.Count * optionWidth : controlRect.X;
			return new Rectangle(startX + index * optionWidth, controlRect.Y, optionWidth, controlRect.Height);
		}

		public int GetCurrentOption() {
			return selected;
		}

		/// <summary>
		/// Out of range indexes are ignored.
		/// </summary>
		public void SetSelected(int index) {
			if (index >= 0 && index < options.Count) {
				selected = index;
			}
		}

		public override void Update() {
			hovered = -1;
			for (int i = 0; i < options.Count; i++) {
				if (BaseGame.mouseInput.MousePosition.Intersects(GetOptionRect(i))) {
					hovered = i;
				}
			}
			mouseover = BaseGame.mouseInput.MousePosition.Intersects(controlRect) || hovered != -1;

			if (hovered != -1 && active && (BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed(Buttons.A))) {
				if (hovered != selected) {
					selected = hovered;
					if (selectedChanged != null) {
						selectedChanged();
					}
				}
			}
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			if (IsNameShown()) {
				game.DrawColoredRectangle(controlRect, Color.DarkGray);
				if (font == null) {
					game.DrawSmallString(name, namelocation, Color.Black);
				} else {
					game.DrawString(name, namelocation, Color.Black, font);
				}
			}

			for (int i = 0; i < options.Count; i++) {
				Rectangle rect = GetOptionRect(i);
				Color fill;
				if (!active) {
					fill = i == selected ? Color.DarkGray : Color.Gray;
				} else if (i == selected) {
					fill = Color.Orange;
				} else {
					fill = i == hovered ? Color.Gold : Color.White;
				}
				game.DrawColoredRectangle(rect, fill);
				game.DrawRectOutline(Color.Black, rect, 1);
				game.DrawSmallString(options[i], rect.Center.ToVector2(), Color.Black, true);
			}
			DrawTooltip(game);
		}
	}
}
