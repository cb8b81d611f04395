using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// A named world position: its X and Y in text boxes and a Set button. Typing a number passes
	/// the edited position to valueEdited; Set calls setClicked, whose owner picks the position
	/// (such as the camera's centre) and shows it back through SetPosition. The button turns green
	/// while the position to compare equals the stored one.
	/// </summary>
	public class GUIControlPositionEdit : GUIControlBase {
		private const int NAME_WIDTH = 60;
		private const int BUTTON_WIDTH = 40;

		public Point StoredValue;

		public GUIControlButton setButton;
		private GUIControlTextBox xBox;
		private GUIControlTextBox yBox;
		private Action<Point> valueEdited;

		public GUIControlPositionEdit(Rectangle loc, string text, Action setClicked, Action<Point> valueEdited) {
			controlRect = loc;
			name = text;
			this.valueEdited = valueEdited;

			int boxWidth = Math.Max(20, (loc.Width - NAME_WIDTH - BUTTON_WIDTH - 10) / 2);
			xBox = new GUIControlTextBox(new Rectangle(0, 0, boxWidth, loc.Height), "0");
			xBox.NameChanged = delegate (string value) { EditedBox(value, true); };
			yBox = new GUIControlTextBox(new Rectangle(0, 0, boxWidth, loc.Height), "0");
			yBox.NameChanged = delegate (string value) { EditedBox(value, false); };
			setButton = new GUIControlButton(new Rectangle(0, 0, BUTTON_WIDTH, loc.Height), "Set", TextLocation.MiddleMiddle);
			setButton.Clicked += delegate { setClicked?.Invoke(); };

			UpdateLocation(loc.X, loc.Y);
		}

		/// <summary>
		/// Text that is not a whole number changes nothing.
		/// </summary>
		private void EditedBox(string value, bool isX) {
			int parsed;
			if (int.TryParse(value, out parsed)) {
				Point edited = isX ? new Point(parsed, StoredValue.Y) : new Point(StoredValue.X, parsed);
				valueEdited?.Invoke(edited);
			}
		}

		public override void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			namelocation = new Vector2(x, y + 2);
			xBox.UpdateLocation(x + NAME_WIDTH, y);
			yBox.UpdateLocation(xBox.Location.Right + 5, y);
			setButton.UpdateLocation(yBox.Location.Right + 5, y);
		}

		/// <summary>
		/// Shows a position without calling valueEdited.
		/// </summary>
		public void SetPosition(Point position) {
			StoredValue = position;
			xBox.SetName(position.X.ToString());
			yBox.SetName(position.Y.ToString());
		}

		public void CurrentPositionToCompare(Point position) {
			setButton.SetColor(position == StoredValue ? Color.LightGreen : Color.White);
		}

		public override void Update() {
			mouseover = BaseGame.mouseInput.MousePosition.Intersects(controlRect);
			if (!active) {
				return;
			}
			xBox.Update();
			yBox.Update();
			setButton.Update();
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y, NAME_WIDTH - 5, controlRect.Height), active ? Color.DarkGray : Color.Gray);
			game.DrawSmallString(name, namelocation, Color.Black);
			xBox.Draw(game, font);
			yBox.Draw(game, font);
			setButton.Draw(game, font);
		}
	}
}
