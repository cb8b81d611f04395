/*
 * A clickable button that draws a coloured surround, then a texture region, a sprite or a border,
 * and finally its name as a caption or a hover tooltip. Update sets mouseover from the mouse
 * rectangle and, for an active button, raises Clicked then LeftClicked on a left click or gamepad
 * A, and RightClicked on a right click or gamepad Y. Draw uses mouseover to pick the colour and to
 * decide whether the tooltip shows. Every constructor ends by calling UpdateLocation to place the
 * name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI {
	/// <summary>
	/// Button control
	/// </summary>
	public class GUIControlButton : GUIControlBase {		
		/// <summary>
		/// Generic EventHandler delegate
		/// </summary>
		public delegate void EventHandler(object sender);

		/// <summary>
		/// The click event
		/// </summary>
		public event EventHandler Clicked;

		public System.Action RightClicked;
		public System.Action LeftClicked;

		public bool HasClickedEvent { get { return Clicked != null; } }

		/// <summary>
		/// Instance initializers run after static ones, so each button starts with buttonrect's
		/// region unless a constructor replaces it.
		/// </summary>
		private Rectangle sourcerect = buttonrect;

		public static Rectangle buttonrect = new Rectangle(128, 0, 496, 64);
		private Color activeColor = Color.White;
		private bool centre;

		private bool tooltipText;
		private TextLocation textLocation;

		public int sprite = -1;
		public bool expanded = true;
		private bool ShowSurround = true;

		/// <summary>
		/// Constructory for Button control
		/// </summary>
		public GUIControlButton(Rectangle loc, string text, TextLocation textloc = TextLocation.MiddleMiddle) {
			controlRect = loc;
			name = text;
			textLocation = textloc;
			// Only the three Middle placements set centre, which Draw passes to DrawSmallString.
			switch (textloc) {
				case TextLocation.MiddleLeftJ:
				case TextLocation.MiddleMiddle:
				case TextLocation.MiddleRightJ:
					centre = true;
				break;
			}
			namelocation = new Vector2();
			UpdateLocation(loc.X, loc.Y);
		}

		/// <summary>
		/// The same place given as a NewUI alignment.
		/// </summary>
		public GUIControlButton(Rectangle loc, string text, TextAlignment textAlign) : this(loc, text, textAlign.ToTextLocation()) {
		}

		/// <summary>
		/// A button that runs clicked when it is clicked.
		/// </summary>
		public GUIControlButton(Rectangle loc, string text, System.Action clicked) : this(loc, text) {
			// The wrapper drops the sender so a parameterless action can serve as the click
			// handler.
			Clicked += sender => clicked();
		}

		public GUIControlButton(Rectangle source, Rectangle loc) {
			controlRect = loc;
			sourcerect = source;
			namelocation = new Vector2();
			UpdateLocation(loc.X, loc.Y);
		}

		public GUIControlButton(Rectangle source, Rectangle loc, string text) {
			controlRect = loc;
			sourcerect = source;
			tooltipText = true;
			name = text;
			namelocation = new Vector2();
			UpdateLocation(loc.X, loc.Y);
		}

		public GUIControlButton(int spriteIdx, Rectangle loc, string text) {
			controlRect = loc;
			sprite = spriteIdx;
			tooltipText = true;
			name = text;
			namelocation = new Vector2();
			UpdateLocation(loc.X, loc.Y);

			// -2 selects the border style: no surround, a caption centred inside instead of a
			// tooltip, and a SaddleBrown resting colour.
			if (spriteIdx == -2) {
				ShowSurround = false;
				tooltipText = false;
				textLocation = TextLocation.MiddleMiddle;
				centre = true;
				activeColor = Color.SaddleBrown;
			}
		}

		/// <summary>
		/// A label button drawn with a sprite, as the -2 form is with a border: no surround, no
		/// tooltip, centred text. expanded says whether spriteIdx counts expanded sprites.
		/// </summary>
		public GUIControlButton(int spriteIdx, bool expanded, Rectangle loc, string text) : this(spriteIdx, loc, text) {
			// The chained constructor has already placed the name as a tooltip. After the tooltip
			// is turned off, UpdateLocation runs again so the caption is recentred.
			this.expanded = expanded;
			ShowSurround = false;
			tooltipText = false;
			textLocation = TextLocation.MiddleMiddle;
			centre = true;
			UpdateLocation(loc.X, loc.Y);
		}

		public void SetName(string inName) {
			name = inName;
		}

		public GUIControlButton(Rectangle source, Rectangle loc, string text, TextLocation textloc) {
			controlRect = loc;
			sourcerect = source;
			name = text;
			textLocation = textloc;
			namelocation = new Vector2();
			UpdateLocation(loc.X, loc.Y);
		}

		public override void UpdateLocation(int x, int y) {
			controlRect.X = x;
			controlRect.Y = y;
			if (tooltipText) {
				namelocation.X = x - 20;
				namelocation.Y = y - 25;
				// The tooltip would sit above the screen top (for example, y = 10 gives -15), so
				// it moves to 5 pixels below the control instead.
				if (namelocation.Y < 0) {
					namelocation.Y = y + controlRect.Height + 5;
				}
			} else {
				if (textLocation == TextLocation.MiddleLeftJ) {
					namelocation.X = controlRect.X + (controlRect.Width / 5);
					namelocation.Y = controlRect.Y + (controlRect.Height / 2);
				} else if (textLocation == TextLocation.MiddleMiddle) {
					namelocation.X = controlRect.X + (controlRect.Width / 2);
					namelocation.Y = controlRect.Y + (controlRect.Height / 2);
				} else if (textLocation == TextLocation.MiddleRightJ) {
					namelocation.X = controlRect.X + ((controlRect.Width / 3) * 2);
					namelocation.Y = controlRect.Y + (controlRect.Height / 2);
				} else {
					// Any other placement sits a third of the way across and down; the integer
					// divisions round each offset down.
					namelocation.X = controlRect.X + (controlRect.Width / 3);
					namelocation.Y = controlRect.Y + (controlRect.Height / 3);
				}				
			}
		}

		public override void Update() {
			if (BaseGame.mouseInput.MousePosition.Intersects(controlRect)) {
				mouseover = true;
				// Clicks count only while the mouse is over the control. An inactive button still
				// tracks mouseover but raises none of its actions.
				if (BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed(Buttons.A)) {
					if (active) {
						if (Clicked != null) {
							Clicked(this);
						}
						if (LeftClicked != null) {
							LeftClicked();
						}
					}
				}
				if (BaseGame.mouseInput.mouseRightClicked || BaseGame.WasButtonPressed(Buttons.Y)) {
					if (active) {
						if (RightClicked != null) {
							RightClicked();
						}
					}
				}
			} else {
				mouseover = false;
			}
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			Color drawColor;
			Color border;

			// An inactive button is gray. Hovering turns it orange, and dark orange while the left
			// button or gamepad A is held; otherwise it uses the colour from SetColor or the -2
			// constructor.
			if (active) {
				if (mouseover) {
					if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A)) {
						drawColor = Color.DarkOrange;
						border = Color.DarkOrange;
					} else {
						drawColor = Color.Orange;
						border = Color.Orange;
					}
				} else {
					drawColor = activeColor;
					border = activeColor;
				}
			}  else {
				drawColor = Color.Gray;
				border = Color.Gray;
			}

			if (ShowSurround) {
				game.DrawColoredRectangle(controlRect, drawColor);
			}

			if (sprite == -2) {
				var UIB = new UI_Border(controlRect, border);
				UIB.Draw(game);
			} else if (sprite == -1) {
				game.DrawGUITexture(sourcerect, controlRect, border);
			} else if (!expanded && sprite >= BaseGame.allSprites.sprites.Count) {
				game.DrawGUITexture(sourcerect, controlRect, border);
			} else {
				if (expanded) {
					game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sprite), controlRect, border);
				} else {
					game.DrawSprite(BaseGame.allSprites.sprites[sprite], controlRect, border);
				}
			}

			if (!string.IsNullOrEmpty(name)) {
				// A tooltip name shows only while hovered, on a 100 by 20 orange box starting 5
				// pixels above and left of the text. A caption always shows, in small black text,
				// or in gold outlined text when a font is passed.
				if (!tooltipText || mouseover) {
					if (tooltipText) {
						game.DrawColoredRectangle(new Rectangle((int)namelocation.X - 5, (int)namelocation.Y - 5, 100, 20), Color.Orange);
					}
					if (font == null) {
						game.DrawSmallString(name, namelocation, Color.Black, centre);
					} else {
						game.DrawOutlinedString(name, namelocation, Color.Gold, Color.Black, font, true);
					}
				}
			}
			DrawTooltip(game);
		}

		public void SetColor(Color newColor) {
			this.activeColor = newColor;
		}

		public void SetSource(Rectangle newSourceRect) {
			this.sourcerect = newSourceRect;
		}
	}
}
