using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// Base of the GUIControl* classes: a rectangle on screen, a name drawn at namelocation, a
	/// hover flag and an active flag. Game states keep them in a list and call Update then Draw.
	/// </summary>
	public abstract class GUIControlBase {
		/// <summary>
		/// Source rectangles of the icons in the GUI texture (GuiTextures.png).
		/// </summary>
		public static Rectangle DROPDOWN = new Rectangle(0, 0, 32, 32);
		// The editor icons sit on a 32 pixel grid from y 128 down, below the button, checkbox and
		// slider art, 32 to a row, in name order.
		public static Rectangle AUDIO = new Rectangle(0, 128, 32, 32);
		public static Rectangle BIN = new Rectangle(32, 128, 32, 32);
		public static Rectangle BLANK_TEXT = new Rectangle(64, 128, 32, 32);
		public static Rectangle BOOKMARK = new Rectangle(96, 128, 32, 32);
		public static Rectangle BRUSH = new Rectangle(128, 128, 32, 32);
		public static Rectangle CHECK = new Rectangle(160, 128, 32, 32);
		public static Rectangle CIRCLE = new Rectangle(192, 128, 32, 32);
		public static Rectangle COLLISION = new Rectangle(224, 128, 32, 32);
		public static Rectangle DOWN_ARROW = new Rectangle(256, 128, 32, 32);
		public static Rectangle EMPTY_STAR = new Rectangle(288, 128, 32, 32);
		public static Rectangle FILL_BUCKET = new Rectangle(320, 128, 32, 32);
		public static Rectangle FILTER = new Rectangle(352, 128, 32, 32);
		public static Rectangle GAMEPAD = new Rectangle(384, 128, 32, 32);
		public static Rectangle GRID = new Rectangle(416, 128, 32, 32);
		public static Rectangle HAND_GRAB = new Rectangle(448, 128, 32, 32);
		public static Rectangle HOME = new Rectangle(480, 128, 32, 32);
		public static Rectangle INFO_SIGN = new Rectangle(512, 128, 32, 32);
		public static Rectangle LAYERS = new Rectangle(544, 128, 32, 32);
		public static Rectangle LAYERS_2 = new Rectangle(576, 128, 32, 32);
		public static Rectangle LEFT_ARROW = new Rectangle(608, 128, 32, 32);
		public static Rectangle LOCKED = new Rectangle(640, 128, 32, 32);
		public static Rectangle LOOP = new Rectangle(672, 128, 32, 32);
		public static Rectangle NOT_VISIBLE = new Rectangle(704, 128, 32, 32);
		public static Rectangle NOTES = new Rectangle(736, 128, 32, 32);
		public static Rectangle PENCIL = new Rectangle(768, 128, 32, 32);
		public static Rectangle RECTANGLE = new Rectangle(800, 128, 32, 32);
		public static Rectangle REFRESH = new Rectangle(832, 128, 32, 32);
		public static Rectangle REMOVE = new Rectangle(864, 128, 32, 32);
		public static Rectangle RIGHT_ARROW = new Rectangle(896, 128, 32, 32);
		public static Rectangle SAVE = new Rectangle(928, 128, 32, 32);
		public static Rectangle SETTINGS = new Rectangle(960, 128, 32, 32);
		public static Rectangle SHOPPING = new Rectangle(992, 128, 32, 32);
		public static Rectangle STAR = new Rectangle(0, 160, 32, 32);
		public static Rectangle TARGET = new Rectangle(32, 160, 32, 32);
		public static Rectangle UNLOCK = new Rectangle(64, 160, 32, 32);
		public static Rectangle UP_ARROW = new Rectangle(96, 160, 32, 32);
		public static Rectangle UP_CIRCLE = new Rectangle(128, 160, 32, 32);
		public static Rectangle VISIBLE = new Rectangle(160, 160, 32, 32);
		public static Rectangle WORLD = new Rectangle(192, 160, 32, 32);
		public static Rectangle ZOOM = new Rectangle(224, 160, 32, 32);

		public Rectangle controlRect;       //where the control sits on screen
		public string name;                 //label text
		public Vector2 namelocation;        //where the label is drawn
		public bool mouseover;              //whether the mouse is over the control
		public bool active = true;          //inactive controls still draw but fire no events

		public Rectangle Location { get { return controlRect; } }

		public bool Active { get { return active; } set { active = value; } }

		public string Name { get { return name; } set { name = value; } }

		public object AssociatedObject;     //whatever the owner ties to the control (the item a button stands for, say)

		public string tooltip;              //text shown while the mouse is over the control
		public Vector2 tooltipLocation;     //where the tooltip is drawn; zero draws it beside the mouse

		/// <summary>
		/// Whether the control is holding the input (a box being typed in, an open list).
		/// </summary>
		public virtual bool IsFocused { get { return false; } }

		public void SetTooltip(string text, Vector2 location = default(Vector2)) {
			tooltip = text;
			tooltipLocation = location;
		}

		/// <summary>
		/// Draws the tooltip while the mouse is over the control; the controls call it last in Draw.
		/// </summary>
		protected void DrawTooltip(BaseGame game) {
			if (mouseover && !string.IsNullOrEmpty(tooltip)) {
				game.DrawTooltip(tooltip, tooltipLocation != Vector2.Zero ? tooltipLocation : BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(16, 16));
			}
		}

		/// <summary>
		/// Moves and resizes the control to rect.
		/// </summary>
		public virtual void UpdatePosition(Rectangle rect) {
			UpdateLocationSize(rect.Width, rect.Height);
			UpdateLocation(rect.X, rect.Y);
		}

		public abstract void Update();

		public abstract void Draw(BaseGame game, SpriteFont font = null);

		public virtual void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
		}

		public virtual void UpdateLocationSize(int width, int height) {
			controlRect.Width = width;
			controlRect.Height = height;
		}

		public virtual int GetHeight() {
			return controlRect.Height;
		}

		public virtual int GetWidth() {
			return controlRect.Width;
		}

		/// <summary>
		/// Draws in a text style; controls without styled text draw as they always do.
		/// </summary>
		public virtual void Draw(BaseGame game, TextStyleEnum style, SpriteFont font = null) {
			Draw(game, font);
		}
	}
}
