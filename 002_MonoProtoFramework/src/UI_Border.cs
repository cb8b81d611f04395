/*
 * Draws a resizable framed panel from sprites in two passes over Location: nine pieces tinted with
 * innerColor tile the whole rectangle, then eight white overlay pieces draw the frame on top and
 * leave the tinted centre uncovered. Corners are always BorderSize square, top and bottom edges
 * stretch across, side edges stretch down and the centre stretches both ways. For a 100×60
 * Location, corners are 12×12, top and bottom edges 76×12, sides 12×36 and the centre 76×36.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Debug;

namespace MonoProtoFramework
{
	public class UI_Border
	{
		public Rectangle Location;
		int borderSpriteStart = 25105;
		int innerSpriteStart = 25108;
		int BorderSize = 12;
		Color innerColor = Color.White;

		public UI_Border(Rectangle position, Color inColor)
		{
			Location = position;
			innerColor = inColor;
		}
		/// <summary>
		/// Draws the borders as sprites.
		/// </summary>
		public void Draw(BaseGame game)
		{
			//Draw Inside Border Colors
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart), new Rectangle(Location.X, Location.Y, BorderSize, BorderSize), innerColor);
			// Each sprite offset matches its place: 0 to 2 along the top row, 32 to 34 across the
			// middle and 64 to 66 along the bottom, left to right.
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 1), new Rectangle(Location.X + BorderSize, Location.Y, Location.Width - BorderSize * 2, BorderSize), innerColor);
			// Right is X plus Width, so subtracting BorderSize puts the right-hand pieces flush
			// with the right edge.
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 2), new Rectangle(Location.Right - BorderSize, Location.Y, BorderSize, BorderSize), innerColor);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 32), new Rectangle(Location.X, Location.Y + BorderSize, BorderSize, Location.Height - BorderSize * 2), innerColor);
			// The centre is inset by BorderSize on every side, so it meets the edges without
			// overlapping them.
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 33), new Rectangle(Location.X + BorderSize, Location.Y + BorderSize, Location.Width - BorderSize * 2, Location.Height - BorderSize * 2), innerColor);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 34), new Rectangle(Location.Right - BorderSize, Location.Y + BorderSize, BorderSize, Location.Height - BorderSize * 2), innerColor);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 64), new Rectangle(Location.X, Location.Bottom - BorderSize, BorderSize, BorderSize), innerColor);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 65), new Rectangle(Location.X + BorderSize, Location.Bottom - BorderSize, Location.Width - BorderSize * 2, BorderSize), innerColor);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(innerSpriteStart + 66), new Rectangle(Location.Right - BorderSize, Location.Bottom - BorderSize, BorderSize, BorderSize), innerColor);

			//Draw Overlay Borders
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart), new Rectangle(Location.X, Location.Y, BorderSize, BorderSize), Color.White);
			// The overlay is drawn second so its frame pieces sit over the tinted ones, in white
			// whatever innerColor is.
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 1), new Rectangle(Location.X + BorderSize, Location.Y, Location.Width - BorderSize * 2, BorderSize), Color.White);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 2), new Rectangle(Location.Right - BorderSize, Location.Y, BorderSize, BorderSize), Color.White);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 32), new Rectangle(Location.X, Location.Y + BorderSize, BorderSize, Location.Height - BorderSize * 2), Color.White);
			// Offset 33, the centre, is skipped here, so the tinted centre stays visible.
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 34), new Rectangle(Location.Right - BorderSize, Location.Y + BorderSize, BorderSize, Location.Height - BorderSize * 2), Color.White);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 64), new Rectangle(Location.X, Location.Bottom - BorderSize, BorderSize, BorderSize), Color.White);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 65), new Rectangle(Location.X + BorderSize, Location.Bottom - BorderSize, Location.Width - BorderSize * 2, BorderSize), Color.White);
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(borderSpriteStart + 66), new Rectangle(Location.Right - BorderSize, Location.Bottom - BorderSize, BorderSize, BorderSize), Color.White);
		}
	}
}
