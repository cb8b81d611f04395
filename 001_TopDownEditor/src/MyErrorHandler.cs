using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    /// <summary>
    /// The window Program.Main opens when the game throws: it shows the error's message and stack
    /// trace and closes when a key (or a pad button) is pressed.
    /// </summary>
    public class MyErrorHandler : Game
    {
        private const int MARGIN = 20;

        public string ErrorText = "";
        public string StackTrace = "";

        private readonly GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private bool inputWasUp;

        public MyErrorHandler()
        {
            // MonoGame's DesktopGL platform deletes the GL contexts of a disposed game during the
            // next game's frames, after the display they belonged to has closed, which crashes:
            // the crashed game's contexts are dropped instead.
            ((IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null))?.Clear();
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            Window.Title = "Error";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Broadway");
            // Messages can hold characters the font lacks, which would throw when drawn.
            if (font.DefaultCharacter == null)
            {
                font.DefaultCharacter = '?';
            }
        }

        protected override void Update(GameTime gameTime)
        {
            // A key still held from the moment of the crash does not close the window; a new
            // press does.
            bool anyDown = Keyboard.GetState().GetPressedKeyCount() > 0 || AnyButtonDown(GamePad.GetState(PlayerIndex.One));
            if (anyDown && inputWasUp)
            {
                Exit();
            }
            inputWasUp = !anyDown;
            base.Update(gameTime);
        }

        private static bool AnyButtonDown(GamePadState pad)
        {
            return pad.IsConnected && (pad.Buttons.A == ButtonState.Pressed || pad.Buttons.B == ButtonState.Pressed || pad.Buttons.Start == ButtonState.Pressed || pad.Buttons.Back == ButtonState.Pressed);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(new Color(40, 10, 10));
            int width = GraphicsDevice.Viewport.Width - MARGIN * 2;
            Vector2 position = new Vector2(MARGIN, MARGIN);

            spriteBatch.Begin();
            position = DrawWrapped("The game has stopped because of an error:", position, width, Color.Orange);
            position = DrawWrapped(ErrorText, position, width, Color.White);
            position.Y += font.LineSpacing;
            foreach (string line in (StackTrace ?? "").Split('\n'))
            {
                position = DrawWrapped(line.TrimEnd('\r'), position, width, Color.LightGray);
            }
            spriteBatch.DrawString(font, "Press any key to close", new Vector2(MARGIN, GraphicsDevice.Viewport.Height - MARGIN - font.LineSpacing), Color.Orange);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the text broken into lines that fit the width, and returns where the next line
        /// starts.
        /// </summary>
        private Vector2 DrawWrapped(string text, Vector2 position, int width, Color color)
        {
            foreach (string line in Wrap(text ?? "", width))
            {
                spriteBatch.DrawString(font, line, position, color);
                position.Y += font.LineSpacing;
            }
            return position;
        }

        private List<string> Wrap(string text, int width)
        {
            List<string> lines = new List<string>();
            StringBuilder line = new StringBuilder();
            foreach (string word in text.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && font.MeasureString(candidate).X > width)
                {
                    lines.Add(line.ToString());
                    line.Clear().Append(word);
                }
                else
                {
                    line.Clear().Append(candidate);
                }
            }
            lines.Add(line.ToString());
            return lines;
        }
    }
}
