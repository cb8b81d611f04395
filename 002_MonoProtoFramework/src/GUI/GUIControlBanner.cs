/*
 * Plays a timed full-width banner from the moment it is constructed, driven by the shared game
 * clock in both Update and Draw. The bar grows in from the left, then a same-coloured cover over
 * the text shrinks to reveal it. The text holds, then bar and text slide off to the right until
 * IsFinished turns true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI {
	public class GUIControlBanner : GUIControlBase {
		public static int Height = 30;

		public static int StartingTextX = 300;
		private static double BarMoved= 0.4;
		private static double RevealText = 0.8;
		private static double HoldText = 1.8;
		private static double BarDisappears = 2.6;

		private string DisplayText;
		private double StartTime;

		private Rectangle BannerBar = new Rectangle(0, 0, 0, Height);
		private Rectangle HidingTextBar = new Rectangle(0, 0, 0, Height);
		private Vector2 TextLoc;
		private Color Colour;

		public GUIControlBanner(string Text, int YStart, Color color ) {
			DisplayText = Text;
			StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
			TextLoc.X = StartingTextX;
			TextLoc.Y = YStart + 5;
			BannerBar.Y = YStart;
			HidingTextBar.Y = YStart;
			Colour = color;
		}

		public override void Draw(BaseGame game, SpriteFont font = null) {
			game.DrawColoredRectangle(BannerBar, Colour);
			// Text and its cover appear only after the growth phase. The cover is drawn second, so
			// it hides whatever part of the text it still overlaps.
			if (BaseGame.gametime.TotalGameTime.TotalSeconds > StartTime + BarMoved) {
				game.DrawString(DisplayText, TextLoc, Color.White);
				game.DrawColoredRectangle(HidingTextBar, Colour);
			}
		}

		public override void Update() {
			if (BaseGame.gametime.TotalGameTime.TotalSeconds < StartTime + BarMoved) {//Make left side bar grow to right
				// Width is the elapsed fraction of 0.4 s times the window width; for example, 0.2
				// s in gives half the window.
				BannerBar.Width = (int)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / BarMoved * BaseGame.GameWindowWidth);
				HidingTextBar.Width = BannerBar.Width;
			} else if ( BaseGame.gametime.TotalGameTime.TotalSeconds < (StartTime + RevealText)) {
				BannerBar.Width = BaseGame.GameWindowWidth;
				HidingTextBar.Width = BannerBar.Width;
				// Height runs linearly from 30 down to 0 over the reveal; at 0.6 s it is (0.2 /
				// 0.4 × -30) + 30 = 15.
				HidingTextBar.Height = (int)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime - BarMoved) / (RevealText - BarMoved) * -BannerBar.Height) + BannerBar.Height);//Hide text with shrinking box
			} else if (BaseGame.gametime.TotalGameTime.TotalSeconds >= (StartTime + HoldText)) {
				if (BaseGame.gametime.TotalGameTime.TotalSeconds < (StartTime + BarDisappears)) {//Make bar move to the right
					// Between 1.8 and 2.6 s the left edge moves from 0 to the window width, and
					// the text keeps its 300-pixel offset from that edge.
					BannerBar.X = (int)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime - HoldText) / (BarDisappears - HoldText)) * BaseGame.GameWindowWidth);
					HidingTextBar.X = BannerBar.X;
					TextLoc.X = StartingTextX + BannerBar.X;
				}
			}
		}

		public override void UpdateLocation(int x, int y) {
			BannerBar.X = x;
			BannerBar.Y = y;

			HidingTextBar.X = x;
			HidingTextBar.Y = y;

			TextLoc.X = x;
			TextLoc.Y = y;
		}

		public bool IsFinished() {
			return BaseGame.gametime.TotalGameTime.TotalSeconds >= (StartTime + BarDisappears);
		}
	}
}
