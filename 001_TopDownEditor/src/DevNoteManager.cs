/*
 * Drives a three-step flow for leaving a note pinned to a map position. A left click fixes the
 * position, letter keys choose the note type, and then typed text is collected until Enter. Enter
 * appends one line with map ID, position, numeric type and text to a per-user text file, reloads
 * the notes overview and leaves feedback mode. Update advances the state and Draw shows the marker
 * and prompts for the current step, while Cleanup resets the manager for the next note.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.IO;

namespace TopDownEditor
{
    class DevNoteManager
    {        
        enum DevNoteMode { SELECT_POSITION, SETTINGS, EDIT_TEXT }        
        /// <summary>
        /// Starts at SELECT_POSITION as the enum default, and Cleanup returns it there.
        /// </summary>
        private DevNoteMode mode;

        private DevNoteType noteType;
        /// <summary>
        /// Stored in world coordinates; Draw subtracts the camera window's location to place the
        /// marker on screen.
        /// </summary>
        private Point location = Point.Zero;
        private string Text = "";
        
        public DevNoteManager()
        {
           
        }

        internal void Update()
        {
            // Escape exits feedback mode, but this frame's switch still runs afterwards.
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                GameStatePlayGame.ExitFeedbackMode();
            }

            switch (mode)
            {
                case DevNoteMode.SELECT_POSITION:
                    if (BaseGame.mouseInput.mouseLeftClicked)
                    {
                        this.location = BaseGame.MouseRelativePosition.Center;

                        mode = DevNoteMode.SETTINGS;
                    }
                    break;
                case DevNoteMode.SETTINGS:
                    // The type keys can be pressed any number of times; the last one pressed wins,
                    // and the type keeps its previous value if none is pressed.
                    if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.B))
                    {
                        this.noteType = DevNoteType.BUG;
                    }
                    if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.G))
                    {
                        this.noteType = DevNoteType.GAMEPLAY;
                    }
                    if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.N))
                    {
                        this.noteType = DevNoteType.NAVIGATION;
                    }
                    if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.L))
                    {
                        this.noteType = DevNoteType.LAYERING;
                    }
                    if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.C))
                    {
                        this.noteType = DevNoteType.COLLISION;
                    }
                    if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.A))
                    {
                        this.noteType = DevNoteType.ART;
                    }

                    if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Enter))
                    {
                        mode = DevNoteMode.EDIT_TEXT;
                    }
                    break;
                case DevNoteMode.EDIT_TEXT:
                    bool nothing = false;
                    this.Text = BaseGame.CheckForTextInput(this.Text, out nothing);
                    // Raised every frame while typing so other input handling can tell text entry
                    // is active, and Cleanup lowers it again.
                    BaseGame.IsInputtingText = true;

                    if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Enter))
                    {
                        AddNoteToList();

                        GameStatePlayGame.Overview.LoadDevNotes();

                        GameStatePlayGame.ExitFeedbackMode();
                    }
                    break;
            }
        }
        private void AddNoteToList()
        {
            // The file name includes the current OS user name, so each user appends to their own
            // note file.
            string filename = Path.Combine("..\\DevNotes" + Environment.UserName + ".txt");

            using (StreamWriter sw = File.AppendText(filename))
            {
                // One line per note in the form mapID|x,y|type|text, with the type written as its
                // enum integer.
                sw.WriteLine(GameStatePlayGame.GetCurrentMapID() + "|" + this.location.X + "," + this.location.Y + "|" + (int)this.noteType + "|" + this.Text);
            }
        }

        internal void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(this.location - BaseGame.CameraWindowRect.Location, new Point(32)), Color.White);
            game.DrawRectOutline(Color.Black, new Rectangle(this.location - BaseGame.CameraWindowRect.Location, new Point(32)));

            switch (mode)
            {
                case DevNoteMode.SELECT_POSITION:
                    game.DrawStyledString("Left click to select note position", new Vector2(100, 100), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    break;
                case DevNoteMode.SETTINGS:
                    game.DrawStyledString("Choose settings", new Vector2(100, 100), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    game.DrawStyledString("Type set as " + this.noteType.ToString(), new Vector2(100, 130), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    // Each later prompt first adds 30 to this value, so the list starts at a y of
                    // 190.
                    int extraOffset = 160;
                    game.DrawStyledString("Set type to (G)ameplay for ideas", new Vector2(100, extraOffset += 30), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    game.DrawStyledString("Set type to (B)ameplay for bugs", new Vector2(100, extraOffset += 30), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    game.DrawStyledString("Set type to (L)ayering", new Vector2(100, extraOffset += 30), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    game.DrawStyledString("Set type to (C)ollision", new Vector2(100, extraOffset += 30), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    game.DrawStyledString("Set type to (N)avigation", new Vector2(100, extraOffset += 30), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    game.DrawStyledString("Set type to (A)rt", new Vector2(100, extraOffset += 30), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    break;
                case DevNoteMode.EDIT_TEXT:
                    game.DrawColoredRectangle(new Rectangle(80, 80, BaseGame.GameWindowWidth - 160, BaseGame.GameWindowHeight - 160), Color.Black * 0.6f);
                    game.DrawStyledString("Edit text for note", new Vector2(100, 100), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
                    game.DrawStyledString(this.Text, new Vector2(100, 150), TextStyleEnum.TEXTINPUT, GUI.TextAlignment.MIDDLE, null, BaseGame.GameWindowWidth - 200);
                    break;
            }
        }

        internal void Cleanup()
        {
            this.mode = DevNoteMode.SELECT_POSITION;
            BaseGame.IsInputtingText = false;
            // Clearing the text lets the next note start empty rather than reusing the last one.
            this.Text = "";
        }
    }
}
