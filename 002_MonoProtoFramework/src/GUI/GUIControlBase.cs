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

		public Rectangle controlRect;       //where the control sits on screen
		public string name;                 //label text
		public Vector2 namelocation;        //where the label is drawn
		public bool mouseover;              //whether the mouse is over the control
		public bool active = true;          //inactive controls still draw but fire no events

		public Rectangle Location { get { return controlRect; } }

		public bool Active { get { return active; } set { active = value; } }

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
