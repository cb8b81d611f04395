/*
 * A test game state showing a scroll bar and a twelve-option dropdown, plus purple squares that
 * move by the scroll bar's pixel offset. The scroll bar updates only while the mouse is inside
 * scrollbarArea; the dropdown updates every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
	public class GameStateGraphicTest : GameStateBase
	{
		MonoProtoFramework.GUI.GUIControlScrollBar scrollbar;
		MonoProtoFramework.GUI.GUIControlDropdown dropdown;
		/// <summary>
		/// Spans x 380 to 420, covering the bar at 400–420 and the squares at 380–390.
		/// </summary>
		Microsoft.Xna.Framework.Rectangle scrollbarArea = new Rectangle(380, 10, 40, 400);
		public GameStateGraphicTest()
			: base()
		{
			scrollbar = new GUIControlScrollBar(new Rectangle(400, 10, 20, 400), 1000);
			dropdown = new GUIControlDropdown(new Rectangle(440, 10, 150, 25), "Drop Test", new string[] { "Option1", "Option2", "Option3", "Option4", "Option5", "Option6", "Option7", "Option8", "Option9", "Option10", "Option11", "Option12" }, 0);
		}
		public override void Update(GameTime gameTime, BaseGame game)
		{
			if(scrollbarArea.Intersects(BaseGame.mouseInput.MousePosition))
			{
				scrollbar.Update(1000, 400);
			}
			dropdown.Update();
		}
		public override void Draw(GameTime gameTime, BaseGame game)
		{
			scrollbar.Draw(game);
			dropdown.Draw(game, null);
			// Twenty squares, at y 10 to 960 every 50 pixels.
			for(int i = 10; i < 1000; i += 50)
			{
				game.DrawColoredRectangle(new Rectangle(380, scrollbar.OffsetPixels + i, 10, 10), Color.Purple);
			}
		}
	}
}
