/*
 * Collects a new width and height from keyboard and gamepad input and shows them on a black strip
 * with Accept and Cancel buttons. The owner calls Update and Draw each frame and polls ReadyToGo.
 * When it is set, IgnoreChanges tells Cancel apart from Accept or Enter, and the owner reads Width
 * and Height and calls Reset before showing the prompt again.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
	public class GameStateEnterNewSize
	{
		/// <summary>
		/// True while Up and Down change Width, false while they change Height; Draw shows the
		/// selected value in yellow.
		/// </summary>
		bool UpdatingFirstValue = true;
		
		public int Width;
		public int Height;
		
		GUIControlButton AcceptBtn;
		GUIControlButton CancelBtn;
		
		/// <summary>
		/// Set by Enter, Accept or Cancel and cleared only by Reset, so once true it stays true
		/// across frames.
		/// </summary>
		public bool ReadyToGo = false;
		public bool IgnoreChanges = false;
		
		public GameStateEnterNewSize (int w, int h)
		{
			Width = w;
			Height = h;
			
			AcceptBtn = new GUIControlButton(new Rectangle(600, 300, 50, 20), "Accept", TextLocation.MiddleMiddle);
			AcceptBtn.Clicked += new GUIControlButton.EventHandler(AcceptBtn_Clicked);
			
			CancelBtn = new GUIControlButton(new Rectangle(800, 300, 50, 20), "Cancel", TextLocation.MiddleMiddle);
			CancelBtn.Clicked += new GUIControlButton.EventHandler(CancelBtn_Clicked);
		}

		void CancelBtn_Clicked(object sender)
		{
			ReadyToGo = true;
			IgnoreChanges = true;
		}

		void AcceptBtn_Clicked(object sender)
		{
			ReadyToGo = true;
		}

		public void Update()
		{
			if (BaseGame.WasKeyPressed(Keys.Enter))
			{
				ReadyToGo = true;
			}
			
			// With only two values, Left and Right both just flip the selection; pressing several
			// of these in one frame still flips it once, because the checks are joined by or.
			if (BaseGame.WasKeyPressed(Keys.Right) || BaseGame.WasKeyPressed(Keys.Left) || BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasButtonPressed(Buttons.DPadRight))
			{
				UpdatingFirstValue = !UpdatingFirstValue;
			}
			
			if (BaseGame.WasKeyPressed(Keys.Up))
			{
				
				if (UpdatingFirstValue)
				{
					Width++;
				}
				else
				{
					Height++;
				}
			}
			
			if (BaseGame.WasKeyPressed(Keys.Down))
			{
				if (UpdatingFirstValue)
				{
					Width--;
					// Down stops at 1, so a size never reaches zero or goes negative; Up has no
					// upper limit.
					if (Width < 1)
						Width = 1;
				}
				else
				{
					Height--;
					if (Height < 1)
						Height = 1;
				}
			}
			
			AcceptBtn.Update();
			CancelBtn.Update();
		}

		public void Draw (BaseGame game)
		{
			game.DrawColoredRectangle(new Rectangle(0, 280, BaseGame.GameWindowWidth, 60), Color.Black);
			
			game.DrawString("New Size: ", new Vector2(120, 300), Color.White);
			
			game.DrawString(Width.ToString(), new Vector2(310, 300), UpdatingFirstValue ? Color.Yellow : Color.White);
			game.DrawString(Height.ToString(), new Vector2(410, 300), !UpdatingFirstValue ? Color.Yellow : Color.White);
			
			AcceptBtn.Draw(game);
			CancelBtn.Draw(game);
			
		}
		
		/// <summary>
		/// IgnoreChanges is cleared here, so an earlier Cancel does not make a later Accept read as
		/// cancelled.
		/// </summary>
		public void Reset(int w, int h)
		{
			Width = w;
			Height = h;
			ReadyToGo = false;
			IgnoreChanges = false;
		}
	}
}
