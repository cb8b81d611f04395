/*
 * Shows a list of the level exits on the editor overview's moused-over map, one row per exit, each
 * with a "Go to pos" button and a "Go to level" button. Update and Draw each rebuild the same row
 * rectangles: rows start at (100,100), are 700 by 40 and step 40 down. If the layout changes in
 * one method it must change in the other, or clicks will miss the buttons that are drawn. Setup
 * clears Finished, and Update sets it after a navigation click or Escape.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using TopDownEditor;

namespace MonoProtoFramework
{
    internal class LevelExitPanel
    {
        /// <summary>
        /// False after Setup and true once Update has handled a button click or Escape.
        /// </summary>
        public bool Finished;

        public LevelExitPanel()
        {
        }
        internal void Setup()
        {
            Finished = false;
        }
        internal void Update()
        {
            int xloc = 100;
            int yloc = 100;
            foreach (ScriptObject_LevelExit lexit in GameStateGameModeEditor.currentOverview.mouseoverMap.LevelLinks)
            {
                // Row n (counting from 0) sits at y = 100 + 40n, so the third row starts at y =
                // 180.
                Rectangle backrect = new Rectangle(xloc, yloc, 700, 40);
                // With the row at x = 100, the position button spans x 495 to 595 and the level
                // button spans 595 to 695, both inside the row's 100 to 800.
                Rectangle posButt = new Rectangle(backrect.X + 395, backrect.Y, 100, backrect.Height);
                Rectangle levelButt = new Rectangle(backrect.X + 495, backrect.Y, 100, backrect.Height);

                if (BaseGame.mouseInput.mouseLeftClicked)
                {
                    if (posButt.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        GameStateGameModeEditor.GoToLevelCoords(lexit.Location.Center);
                        Finished = true;
                        // Leaving the loop means one click triggers at most one navigation; the
                        // Escape check below still runs.
                        break;
                    }
                    if (levelButt.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        GameStateGameModeEditor.GoToLevel(lexit);
                        Finished = true;
                        break;
                    }
                }
                yloc += 40;
            }
            if (BaseGame.WasKeyPressed(Keys.Escape, false))
            {
                Finished = true;
            }
        }

        internal void Draw(BaseGame game)
        {
            int xloc = 100;
            int yloc = 100;
            foreach (ScriptObject_LevelExit lexit in GameStateGameModeEditor.currentOverview.mouseoverMap.LevelLinks)
            {
                Rectangle backrect = new Rectangle(xloc, yloc, 700, 40);
                // Draws a white row background with the destination label inset 30 pixels.
                game.DrawColoredRectangle(backrect, Color.White);
                game.DrawString(lexit.DestinationLevel + " Exit", new Vector2(backrect.X + 30, backrect.Y + 5), Color.Black);

                Rectangle posButt = new Rectangle(backrect.X + 395, backrect.Y, 100, backrect.Height);
                // The button turns gold on hover, using the same rectangle Update tests for
                // clicks.
                game.DrawColoredRectangle(posButt, (BaseGame.mouseInput.MousePosition.Intersects(posButt)) ? Color.Gold : Color.Gray);
                game.DrawString("Go to pos", new Vector2(backrect.X + 400, backrect.Y + 5), Color.Black);

                Rectangle levelButt = new Rectangle(backrect.X + 495, backrect.Y, 100, backrect.Height);
                game.DrawColoredRectangle(levelButt, (BaseGame.mouseInput.MousePosition.Intersects(levelButt)) ? Color.Gold : Color.Gray);
                game.DrawString("Go to level", new Vector2(backrect.X + 500, backrect.Y + 5), Color.Black);

                yloc += 40;
            }
        }
    }

}
