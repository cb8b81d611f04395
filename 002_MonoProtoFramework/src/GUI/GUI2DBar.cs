/*
 * Draws a horizontal fill bar: a light-gray border, a white inner area inset by the border size,
 * and a fill whose width is the inner width times current over max. SetNewValues must run after a
 * value changes to resize the fill, and Draw picks the fill colour from the same ratio each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI
{
	public class GUI2DBar
	{
		private int currentamount;
		private int maxamount;
		private int bordersize;
		private Rectangle frame;
		private Rectangle borderframe;
		private Rectangle currentframe;
		private Color lowamount = Color.Red;
		private Color mediumamount = Color.Yellow;
		private Color highamount = Color.Green;

		public GUI2DBar(int current, int max, int startx, int starty, int width, int height, int bordersize)
		{
			this.currentamount = current;
			this.maxamount = max;
			this.bordersize = bordersize;
			// Inset on all four sides, so a 100×20 bar with border 2 gets a 96×16 inner area at
			// (x+2, y+2).
			frame = new Rectangle(startx + bordersize, starty + bordersize, width - bordersize - bordersize, height - bordersize - bordersize);
			borderframe = new Rectangle(startx, starty, width, height);
			currentframe = new Rectangle(startx + bordersize, starty + bordersize, width - bordersize - bordersize, height - bordersize - bordersize);
			SetNewValues(current);
		}

		/// <summary>
		/// Update bar position to new static position
		/// </summary>
		public void MoveBar(int newx, int newy)
		{
			frame.X = newx + bordersize;
			frame.Y = newy + bordersize;
			borderframe.X = newx;
			borderframe.Y = newy;
			currentframe.X = newx + bordersize;
			currentframe.Y = newy + bordersize;
		}

		/// <summary>
		/// Update properties so bar displays correct length based on values
		/// </summary>
		public void SetNewValues(int newamount, int newmaxamount = -1)
		{
			currentamount = newamount;
			// -1 keeps the current max.
			if (newmaxamount != -1)
			{
				maxamount = newmaxamount;
			}
			// With inner width 96 and 30 of 120, the ratio is 0.25 and the fill is 24 wide; the
			// cast truncates.
			currentframe.Width = (int)(frame.Width * ((float)currentamount / (float)maxamount));
		}

		public virtual void Draw(BaseGame game)
		{
			game.DrawColoredRectangle(borderframe, Color.LightGray);
			Color amountColor;
			float percent = ((float)currentamount / (float)maxamount);
			// Below 0.25 is red, 0.25 up to 0.5 is yellow, and 0.5 and above is green; 30 of 120
			// is exactly 0.25, so yellow.
			if (percent < .25)
				amountColor = lowamount;
			else if (percent < .50)
				amountColor = mediumamount;
			else amountColor = highamount;
			game.DrawColoredRectangle(frame, Color.White);
			game.DrawColoredRectangle(currentframe, amountColor);
		}
	}
}
