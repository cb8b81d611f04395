using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// Text drawn from the control's top-left corner in a text style. It takes no input beyond
	/// tracking the mouse.
	/// </summary>
	public class GUIControlLabel : GUIControlBase {
		/// <summary>
		/// Style used by Draw when none is passed.
		/// </summary>
		private TextStyleEnum style;

		public GUIControlLabel(Rectangle loc, string text, TextStyleEnum style = TextStyleEnum.Default) {
			controlRect = loc;
			name = text;
			this.style = style;
			UpdateLocation(loc.X, loc.Y);
		}

		public override void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			namelocation = new Vector2(x, y);
		}

		public override void Update() {
			mouseover = BaseGame.mouseInput.MousePosition.Intersects(controlRect);
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			Draw(game, style, font);
		}

		public override void Draw(BaseGame game, TextStyleEnum style, SpriteFont font = null) {
			if (!string.IsNullOrEmpty(name)) {
				game.DrawStyledString(name, namelocation, style, TextAlignment.TOP_LEFT);
			}
			DrawTooltip(game);
		}
	}
}
