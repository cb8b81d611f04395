/*
 * A test screen with a scroll bar, a twelve-option dropdown and a column of purple squares that
 * move with the scroll bar's offset.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.GameStates
{
    public class GameStateUITest : GameStateBase
    {
        GUIControlScrollBar scrollbar;

        /// <summary>
        /// Spans x 380 to 420, wider than the 400 to 420 bar, so the pointer counts as over the
        /// scroll bar in the squares' column too.
        /// </summary>
        Rectangle scrollbarArea = new Rectangle(380, 10, 40, 400);


        private GUIControlDropdown dropdown;

        public GameStateUITest()
        {
            scrollbar = new GUIControlScrollBar(new Rectangle(400, 10, 20, 400), 1000);


            dropdown = new GUIControlDropdown(new Rectangle(440, 10, 150, 25), "Drop Test", new string[] { "Option1", "Option2", "Option3", "Option4", "Option5", "Option6", "Option7", "Option8", "Option9", "Option10", "Option11", "Option12" }, 0);
        }

        public override void Update(GameTime gameTime, BaseGame game)
        {
            // The scroll bar is updated only while the pointer is inside that area; the dropdown
            // is updated on every frame.
            if (scrollbarArea.Intersects(BaseGame.mouseInput.MousePosition))
            {
                scrollbar.Update(1000, 400);
            }
            
            dropdown.Update();
        }

        public override void Draw(GameTime gameTime, BaseGame game)
        {
            scrollbar.Draw(game);

            dropdown.Draw(game);

            // Places 20 squares at 10, 60, …, 960, each shifted vertically by OffsetPixels.
            for (int i = 10; i < 1000; i += 50)
            {
                game.DrawColoredRectangle(new Rectangle(
                    380, (scrollbar.OffsetPixels + i), 10, 10),
                    Color.Purple);
            }
        }
    }
}
