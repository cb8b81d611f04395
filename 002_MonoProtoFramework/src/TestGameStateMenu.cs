/*
 * A sample menu state. Its constructor adds three camera variables to the debug menu under one
 * section and lays out a button, a three-option choice, a checkbox and a counter in a column.
 * Update and Draw pass straight through to each control. Clicking the button builds the game state
 * for the chosen option and hands it to BaseGame.SetGameState.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using MonoProtoFramework.Debug;

namespace MonoProtoFramework
{
    public class TestGameStateMenu : GameStateBase
    {
        GUIControlButton newGameButton;
        GUIControlMultiChoice newGameChoice;
        GUIControlCheckbox musicCheckbox;
        GUIControlCounter musiclevelCounter;

        GUIControlMultiChoiceLarge fancyNewGameChoice;

        BaseGame game;

        protected FloatVariable zoom = new FloatVariable(1.0f, 0.0f, 1000.0f, 0.1f, 2, "Camera Zoom:  {0}");
        protected FloatVariable rotation = new FloatVariable(0.0f, -360.0f, 360.0f, 1.0f, 1, "Camera Rotation:  {0}");
        /// <summary>
        /// Field initialisers run when the state is constructed, so the camera starts at the centre
        /// of the window size at that moment.
        /// </summary>
        protected Vector2Variable  pos = new Vector2Variable(new Vector2(BaseGame.GameWindowWidth * 0.5f, BaseGame.GameWindowHeight * 0.5f), new Vector2(-10000, -10000), new Vector2(10000, 10000), new Vector2(1,1), 1, "Camera Position: {0}");

        public TestGameStateMenu(BaseGame game)
        {
            List<MenuItem> items = new List<MenuItem>();
            items.Add(new MenuVariable("CameraZoom", zoom));
            items.Add(new MenuVariable("CameraRotation", rotation));
            items.Add(new MenuVariable("CameraPos", pos));

            MenuSection section = new MenuSection("SectionTest", items);
            BaseGame.debugmenu.AddMenuItem(section);

            this.game = game;
            // Every control is a third of the window wide and starts a third of the way in, so the
            // column is centred. Rows sit at fifths of the height; for a 720-high window they are
            // at 144, 288, 360 and 432.
            newGameButton = new GUIControlButton(new Rectangle((BaseGame.GameWindowWidth / 3), (BaseGame.GameWindowHeight / 5), BaseGame.GameWindowWidth / 3, 64), "Start Game...", TextLocation.MiddleMiddle);
            newGameButton.Clicked += HandleNewGameEvent;

            string[] gamemodes = new string[] { "Game Mode A", "Game Mode B", "Game Mode C" };
            newGameChoice = new GUIControlMultiChoice(new Rectangle((BaseGame.GameWindowWidth / 3), (BaseGame.GameWindowHeight / 5) * 2, BaseGame.GameWindowWidth / 3, 64), "Game Choice", gamemodes, 0);

            musicCheckbox = new GUIControlCheckbox(new Rectangle((BaseGame.GameWindowWidth / 3), (int)((BaseGame.GameWindowHeight / 5) * 2.5), BaseGame.GameWindowWidth / 3, 64), "Music", true, false);

            musiclevelCounter = new GUIControlCounter(new Rectangle((BaseGame.GameWindowWidth / 3), (BaseGame.GameWindowHeight / 5) * 3, BaseGame.GameWindowWidth / 3, 64), "Music Level", 50, 0, 100);
        }

        public override void Update(GameTime gameTime, BaseGame game)
        {
            newGameButton.Update();
            newGameChoice.Update();
            musicCheckbox.Update();
            musiclevelCounter.Update();
        }

        public override void Draw(GameTime gameTime, BaseGame game)
        {
            game.DrawNumberString("1234567890", new Vector2(100.0f, 100.0f), Color.White);
            newGameButton.Draw(game);
            
            newGameChoice.Draw(game);
            
            musicCheckbox.Draw(game);

            musiclevelCounter.Draw(game);
        }

        void HandleNewGameEvent(Object sender)
        {
            GameStateBase newgame;
            
            // Chooses by the option's text, which must match the strings in gamemodes exactly.
            // Game Mode A, and any unmatched text, starts TestGameStateGameMode.
            if (newGameChoice.CurrentOption == "Game Mode B")
            { 
                newgame = new GameStateGameModeDungeonGen();
            }
            else if (newGameChoice.CurrentOption == "Game Mode C")
            { 
                newgame = new GameStateGameModeParticleTest();
            }
            else
            { 
                newgame = new TestGameStateGameMode();
            }
            
            game.SetGameState(newgame);
        }
    }
}
