/*
 * The main menu, with four buttons stacked in the middle third of the window that switch to the
 * map overview editor, the mode editor, a demo game or the UI controls test. Each handler sets the
 * window mode and resolution as needed, builds the new state and hands it to the game. Update also
 * forces full screen when no debugger is attached, skips the menu into the demo when debug is off,
 * and maps the M, D and E keys to the same handlers. GetSaveList lists the saved XML files.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GameStates;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class GameStateMenu : GameStateBase
    {
        string internalGameVersion = "Internal Version 0.0.1.561";

        GUIControlButton newGameButton = null;
        GUIControlButton loadDemoButton = null;
        GUIControlButton loadEditorButton = null;
        GUIControlButton uiTestButton = null;
        BaseGame game = null;

        /// <summary>
        /// When true, Update opens the map overview on every call.
        /// </summary>
        bool skiptogame = false;
        int INITIAL_CHOICE = 0;

        /// <summary>
        /// The save files in the save folder; with namesOnly just their names, without folder or
        /// extension, as the save lists show them.
        /// </summary>
        internal static string[] GetSaveList(bool namesOnly)
        {
            // A missing save folder gives an empty list instead of letting GetFiles throw.
            if (!System.IO.Directory.Exists(BaseGame.SavePath))
            {
                return new string[0];
            }
            string[] files = System.IO.Directory.GetFiles(BaseGame.SavePath, "*.xml");
            // Gives full paths unless namesOnly is set.
            return namesOnly ? System.Array.ConvertAll(files, System.IO.Path.GetFileNameWithoutExtension) : files;
        }

        public GameStateMenu(BaseGame game)
        {
            this.game = game;
            // The buttons sit at the first to fourth fifths of the window height, one third wide
            // and 64 pixels tall; in a 1280x720 window they start at x 426 and y 144, 288, 432 and
            // 576.
            newGameButton = new GUIControlButton(new Rectangle(BaseGame.GameWindowWidth / 3, (BaseGame.GameWindowHeight / 5) * 1, BaseGame.GameWindowWidth / 3, 64),
                "_Map Overview...", TextLocation.MiddleMiddle);
            newGameButton.Clicked += new GUIControlButton.EventHandler(this.HandleMapOverviewClick);

            loadEditorButton = new GUIControlButton(new Rectangle(BaseGame.GameWindowWidth / 3, (BaseGame.GameWindowHeight / 5) * 2, BaseGame.GameWindowWidth / 3, 64),
                "_Editor", TextLocation.MiddleMiddle);
            loadEditorButton.Clicked += new GUIControlButton.EventHandler(this.LoadEditor_Clicked);

            loadDemoButton = new GUIControlButton(new Rectangle(BaseGame.GameWindowWidth / 3, (BaseGame.GameWindowHeight / 5) * 3, BaseGame.GameWindowWidth / 3, 64),
                "Load _Demo", TextLocation.MiddleMiddle);
            loadDemoButton.Clicked += new GUIControlButton.EventHandler(this.LoadDemoButton_Clicked);

            uiTestButton = new GUIControlButton(new Rectangle(BaseGame.GameWindowWidth / 3, (BaseGame.GameWindowHeight / 5) * 4, BaseGame.GameWindowWidth / 3, 64),
                "Editor UI Controls Test", TextLocation.MiddleMiddle);
            uiTestButton.Clicked += new GUIControlButton.EventHandler(this.UITestButton_Clicked);
        }

        private void UITestButton_Clicked(object sender)
        {
            // The UI test and the editor use the same resolution mode, but with the flag set
            // differently. The test screen runs in a window of that size: full screen keeps the
            // screen-sized window, where a back buffer of another size is not stretched to fit.
            game.SetFullScreen(false);
            game.SetResolution((int)ResolutionModes.Plenty, true);
            GameStateUITest gs = new GameStateUITest();
            game.SetGameState(gs);
        }

        private void LoadDemoButton_Clicked(object sender)
        {
            GameStatePlayGame gsPlayGame = new GameStatePlayGame();
            // The demo is set up before the state is switched, so it is ready on its first frame.
            gsPlayGame.SetupForDemo(game);


            game.SetGameState(gsPlayGame);
        }


        private void LoadEditor_Clicked(object sender)
        {
            game.SetFullScreen(false);
            // This is the same resolution mode as the UI test but with the flag false, and the
            // editor is built with true.
            game.SetResolution((int)ResolutionModes.Plenty, false);
            GameStateBase gs = new GameStateGameModeEditor(true);
            game.SetGameState(gs);
        }

        public override void Update(GameTime gameTime, BaseGame game)
        {
            // Outside a debugger, full screen is enforced on every update.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                if (!BaseGame.IsFullScreen())
                {
                    game.ToggleFullscreen();
                }
            }

            // With debug off, the menu is skipped and the demo loads on the first update; the rest
            // of this call still runs afterwards.
            if (!BaseGame.EnableDebug)
            {
                LoadDemoButton_Clicked(null);
            }

            newGameButton.Update();
            loadEditorButton.Update();
            loadDemoButton.Update();
            uiTestButton.Update();

            // Each pressed key runs its handler in the order M, D, E within the same update.
            if (BaseGame.WasKeyPressed(Keys.M) || skiptogame)
            {
                HandleMapOverviewClick(null);
            }

            if (BaseGame.WasKeyPressed(Keys.D))
            {
                LoadDemoButton_Clicked(null);
            }

            if (BaseGame.WasKeyPressed(Keys.E))
            {
                LoadEditor_Clicked(null);
            }
        }
        public override void Draw(GameTime gameTime, BaseGame game)
        {
            newGameButton.Draw(game);
            loadEditorButton.Draw(game);
            loadDemoButton.Draw(game);
            uiTestButton.Draw(game);

            game.DrawOutlinedString(internalGameVersion, new Vector2(BaseGame.GameWindowWidth / 2, 20), Color.Black, Color.White, GlobalFonts.HeadingsFont);
        }

        private void HandleMapOverviewClick(object sender)
        {

            game.SetFullScreen(false);
            // Windowed mode with resolution index 3, opening the editor in its false form.
            game.SetResolution(3, false);
            GameStateBase gs = new GameStateGameModeEditor(false);
            game.SetGameState(gs);
        }


    }
}
