using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// Checkbox control
	/// </summary>
	public class GUIControlCheckbox : GUIControlBase {
		/// <summary>
		/// Checkbox enabled?
		/// </summary>
		private bool enabled;
		/// <summary>
		/// Setting Checked raises EnabledChanged every time, even when the value does not change.
		/// </summary>
		public bool Checked {
			get {
				return enabled;
			}
			set {
				this.enabled = value;
				if (EnabledChanged != null) {
					EnabledChanged();
				}
				if (CheckedChanged != null) {
					CheckedChanged(enabled);
				}
			}
		}

		public System.Action EnabledChanged;

		/// <summary>
		/// Sets the state; when silent, without raising EnabledChanged or CheckedChanged.
		/// </summary>
		public void SilentSet(bool value, bool silent = true) {
			if (silent) {
				enabled = value;
			} else {
				Checked = value;
			}
		}

		/// <summary>
		/// Raised with the new state wherever EnabledChanged is raised.
		/// </summary>
		public System.Action<bool> CheckedChanged;

		/// <summary>
		/// The box's fill behind the control when it has no border.
		/// </summary>
		private Color fillColor = Color.DarkGray;

		/// <summary>
		/// Checkbox texture area
		/// </summary>
		private Rectangle checkbox;
		
		/// <summary>
		/// Source rectangle for enabled checkbox texture
		/// </summary>
		public static Rectangle checkboxenabledrect = new Rectangle(96, 0, 32, 32);
		
		/// <summary>
		/// Source rectangle for disabled checkbox texture
		/// </summary>
		public static Rectangle checkboxdisabledrect = new Rectangle(96, 32, 32, 32);

		/// <summary>
		/// Use border around checkbox?
		/// </summary>
		private bool UseBorder;

		/// <summary>
		/// Constructor for a checkbox control;
		/// </summary>
		public GUIControlCheckbox(Rectangle loc, string text, bool initialstate = false, bool UseBorder = false) {
			// A copy of the rectangle, so the control owns its position independent of the caller.
			controlRect = new Rectangle(loc.X, loc.Y, loc.Width, loc.Height);
			name = text;
			enabled = initialstate;
			this.UseBorder = UseBorder;

			UpdateLocation(loc.X, loc.Y);
		}

		public GUIControlCheckbox(Rectangle loc, string text, bool initialstate, bool UseBorder, Color fillColor, System.Action<bool> checkedChanged = null) : this(loc, text, initialstate, UseBorder) {
			this.fillColor = fillColor;
			CheckedChanged = checkedChanged;
		}

		public override void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			if (!UseBorder) {
				// Without a border the label sits right of the square box, whose side equals the
				// control height, plus a 5-pixel gap.
				namelocation = new Vector2(controlRect.X + controlRect.Height + 5, controlRect.Y + (controlRect.Height/4));
			} else {
				namelocation = new Vector2(controlRect.Center.X, controlRect.Center.Y);
			}

			// The clickable box is a square of control height at the left edge; only this area
			// reacts to input, not the whole control.
			checkbox = new Rectangle(controlRect.X, controlRect.Y, controlRect.Height, controlRect.Height);
		}

		public override void Update() {
			if (BaseGame.mouseInput.MousePosition.Intersects(checkbox)) {
				mouseover = true;
				if (BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A)) {
					if (active) {
						// Toggles the field directly and raises EnabledChanged itself, matching
						// the Checked setter.
						enabled = !enabled;
						if (EnabledChanged != null) {
							EnabledChanged();
						}
						if (CheckedChanged != null) {
							CheckedChanged(enabled);
						}
					}
				}
			}  else {
				mouseover = false;
			}
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			if (UseBorder) {
				var uib = new UI_Border(controlRect, Color.SaddleBrown);
				uib.Draw(game);
			} else {
				game.DrawColoredRectangle(controlRect, fillColor);
			}

			if (enabled) {
				game.DrawGUITexture(checkboxenabledrect, checkbox, mouseover ? Color.Gold : Color.White);
			} else {
				game.DrawGUITexture(checkboxdisabledrect, checkbox, mouseover ? Color.Gold : Color.White);
			}

			if (!string.IsNullOrEmpty(name)) {
				if (font == null) {
					game.DrawSmallString(name, namelocation, Color.Black);
				}  else {
					game.DrawString(name, namelocation, Color.Black, font, true);
				}
			}
			DrawTooltip(game);
		}
	}
}
