using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// A titled group of controls updated and drawn together. The controls keep their own screen
	/// positions; moving the collection moves them with it. Once an onscreen area is set, only the
	/// controls inside it are updated and drawn, and the mouse wheel over it scrolls the controls
	/// by onscreenOffset pixels.
	/// </summary>
	public class GUIControlCollection : GUIControlBase {
		private const int HEADER_HEIGHT = 30;
		private const int SCROLL_STEP = 40;

		private List<GUIControlBase> controls = new List<GUIControlBase>();
		/// <summary>
		/// Size of the visible area from the collection's top-left; Point.Zero shows everything.
		/// </summary>
		private Point onscreenArea = Point.Zero;

		/// <summary>
		/// How far the controls are scrolled up, in pixels.
		/// </summary>
		public int onscreenOffset;

		public GUIControlCollection(string title) {
			name = title;
			controlRect = new Rectangle(0, 0, 0, HEADER_HEIGHT);
		}

		public void AddControl(GUIControlBase control) {
			controls.Add(control);
			RefreshSize();
		}

		/// <summary>
		/// Moves the collection and its controls by the same amount.
		/// </summary>
		public override void UpdateLocation(int x, int y) {
			int dx = x - controlRect.X;
			int dy = y - controlRect.Y;
			controlRect.X = x;
			controlRect.Y = y;
			namelocation = new Vector2(x + 5, y + 5);
			foreach (GUIControlBase control in controls) {
				control.UpdateLocation(control.Location.X + dx, control.Location.Y + dy);
			}
		}

		/// <summary>
		/// The lowest bottom edge of the controls, or the header's when there are none.
		/// </summary>
		public int GetLowestHeight() {
			int lowest = controlRect.Y + HEADER_HEIGHT;
			foreach (GUIControlBase control in controls) {
				lowest = Math.Max(lowest, control.Location.Y + control.GetHeight());
			}
			return lowest;
		}

		public void SetOnscreenArea(Point size) {
			onscreenArea = size;
			RefreshSize();
			SetOffset(onscreenOffset);
		}

		/// <summary>
		/// Scrolls to offset pixels, kept between the top and the last control's bottom.
		/// </summary>
		public void SetOffset(int offset) {
			int contentHeight = GetLowestHeight() + onscreenOffset - controlRect.Y;
			int maxOffset = onscreenArea == Point.Zero ? 0 : Math.Max(0, contentHeight - onscreenArea.Y);
			offset = MathHelper.Clamp(offset, 0, maxOffset);
			int dy = onscreenOffset - offset;
			onscreenOffset = offset;
			foreach (GUIControlBase control in controls) {
				control.UpdateLocation(control.Location.X, control.Location.Y + dy);
			}
		}

		private void RefreshSize() {
			if (onscreenArea != Point.Zero) {
				controlRect.Width = onscreenArea.X;
				controlRect.Height = onscreenArea.Y;
				return;
			}
			int right = controlRect.X;
			foreach (GUIControlBase control in controls) {
				right = Math.Max(right, control.Location.X + control.GetWidth());
			}
			controlRect.Width = right - controlRect.X;
			controlRect.Height = GetLowestHeight() - controlRect.Y;
		}

		/// <summary>
		/// Only what is below the header and inside the area counts as visible.
		/// </summary>
		private bool IsVisible(GUIControlBase control) {
			if (onscreenArea == Point.Zero) {
				return true;
			}
			Rectangle area = new Rectangle(controlRect.X, controlRect.Y + HEADER_HEIGHT, onscreenArea.X, onscreenArea.Y - HEADER_HEIGHT);
			return area.Contains(control.Location.Location);
		}

		public override void Update() {
			mouseover = BaseGame.mouseInput.MousePosition.Intersects(controlRect);
			if (mouseover && onscreenArea != Point.Zero) {
				int wheel = BaseGame.mouseInput.GetScrollWheelDifference();
				if (wheel != 0) {
					SetOffset(onscreenOffset - wheel * SCROLL_STEP);
				}
			}

			// A control may rebuild the collection's owner from its event, so the list is copied.
			foreach (GUIControlBase control in controls.ToArray()) {
				if (IsVisible(control)) {
					control.Update();
				}
			}
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			DrawAll(game, null, font);
		}

		public override void Draw(BaseGame game, TextStyleEnum style, SpriteFont font = null) {
			DrawAll(game, style, font);
		}

		/// <summary>
		/// Drawn last to first, so earlier controls such as open dropdowns end up on top.
		/// </summary>
		private void DrawAll(BaseGame game, TextStyleEnum? style, SpriteFont font) {
			game.DrawColoredRectangle(controlRect, Color.Black * 0.5f);
			game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y, controlRect.Width, HEADER_HEIGHT), Color.DarkSlateGray);
			game.DrawString(name ?? "", namelocation, Color.White);

			for (int i = controls.Count - 1; i >= 0; i--) {
				if (IsVisible(controls[i])) {
					if (style != null) {
						controls[i].Draw(game, style.Value, font);
					} else {
						controls[i].Draw(game, font);
					}
				}
			}
		}
	}
}
