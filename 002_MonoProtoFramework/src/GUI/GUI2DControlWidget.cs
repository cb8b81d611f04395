/*
 * A draggable two-axis handle. Update(GameTime, ...) polls BaseGame.mouseInput each frame:
 * pressing the left button while hovering an axis selects it, the position then follows the mouse
 * on each selected axis while keeping the grab offset, and release clears both. Draw(GameTime,
 * ...) colours each axis line yellow while hovered or selected; the base-class Draw and Update
 * overrides do nothing.
 */
using System;
using MonoProtoFramework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI
{
	public class GUI2DControlWidget : GUIControlBase
	{
		public static Rectangle buttonrect = new Rectangle(96, 64, 16, 16);
		public static Rectangle xAxisrect = new Rectangle(128, 1, 64, 2);
		public static Rectangle yAxisrect = new Rectangle(129, 1, 2, 64);

		private bool xAxisMouseOver = false;
		private bool yAxisMouseOver = false;
		private bool xAxisSelected = false;
		private bool yAxisSelected = false;

		public bool ValueUpdateLikely
		{
			get
			{
				if (yAxisSelected || xAxisSelected)
					return true;
				else return false;
			}
		}
		public int XValue
		{
			get
			{
				return controlRect.X;
			}
		}
		public int YValue
		{
			get
			{
				return controlRect.Y;
			}
		}

		private Rectangle widgetoffsetPosition = new Rectangle(0, 0, 1, 1);
		public GUI2DControlWidget(Rectangle loc)
		{
			controlRect = loc;
		}

		public override void Draw(BaseGame game, SpriteFont font = null)
		{
		}
		public override void Update()
		{
		}
		public override void UpdateLocation(int x, int y)
		{
			controlRect.X = x;
			controlRect.Y = y;
		}

		public void Draw(GameTime gameTime, BaseGame game, int xoffset = 0, int yoffset = 0)
		{
			game.DrawBaseGUITexture(buttonrect, new Rectangle(controlRect.X + xoffset, controlRect.Y + yoffset, controlRect.Width, controlRect.Height), Color.Gray);
			if (xAxisSelected || xAxisMouseOver)
			{
				game.DrawBaseGUITexture(xAxisrect, new Vector2(controlRect.X + xoffset, controlRect.Y + yoffset), Color.Yellow);
			}
			else game.DrawBaseGUITexture(xAxisrect, new Vector2(controlRect.X + xoffset, controlRect.Y + yoffset), Color.Red);
			if (yAxisSelected || yAxisMouseOver)
			{
				game.DrawBaseGUITexture(yAxisrect, new Vector2(controlRect.X + xoffset, controlRect.Y + yoffset), Color.Yellow);
			}
			else game.DrawBaseGUITexture(yAxisrect, new Vector2(controlRect.X + xoffset, controlRect.Y + yoffset), Color.Green);

		}

		public void Update(GameTime gameTime, int xoffset = 0, int yoffset = 0)
		{
			// The vertical axis is hovered when the mouse is less than 16 px either side of X and
			// less than 64 px above or below Y, both shifted by the offsets.
			if ((BaseGame.mouseInput.MousePosition.X > controlRect.X - 16 + xoffset) &&
				(BaseGame.mouseInput.MousePosition.X < controlRect.X + 16 + xoffset) &&
				(Math.Abs(BaseGame.mouseInput.MousePosition.Y - (controlRect.Y + yoffset)) < 64))
			{
				yAxisMouseOver = true;
			}
			else yAxisMouseOver = false;

			if ((BaseGame.mouseInput.MousePosition.Y > controlRect.Y - 16 + yoffset) &&
				(BaseGame.mouseInput.MousePosition.Y < controlRect.Y + 16 + yoffset) &&
				(Math.Abs(BaseGame.mouseInput.MousePosition.X - (controlRect.X + xoffset)) < 64))
			{
				xAxisMouseOver = true;
			}
			else xAxisMouseOver = false;


			if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
			{
				// The grab offset is taken on every press, whether or not an axis is hit; with X
				// at 100 and the mouse at 104 it is -4, so dragging the mouse to 150 puts X at
				// 146.
				widgetoffsetPosition.X = controlRect.X - BaseGame.mouseInput.MousePosition.X;
				widgetoffsetPosition.Y = controlRect.Y - BaseGame.mouseInput.MousePosition.Y;

				if (yAxisMouseOver)
				{
					yAxisSelected = true;
				}
				if (xAxisMouseOver)
				{
					xAxisSelected = true;
				}

			}
			else if (BaseGame.mouseInput.mouseLeftPressedLastFrame && !BaseGame.mouseInput.mouseLeftPressed)
			{
				// Release is the first frame the button is up after being down.
				yAxisSelected = false;
				xAxisSelected = false;
			}

			// Near the centre both hover zones overlap, so one press can select both axes and drag
			// freely.
			if (yAxisSelected)
			{
				controlRect.Y = BaseGame.mouseInput.MousePosition.Y + widgetoffsetPosition.Y;
			}

			if (xAxisSelected)
			{
				controlRect.X = BaseGame.mouseInput.MousePosition.X + widgetoffsetPosition.X;
			}
		}

	}
}
