/*
 * Provides a two-stage text field. UITextInputPreview draws a black box with a label, and
 * selecting or left-clicking it opens a centred pop-up root holding a UITextInputFull. The editor
 * changes a StringBuilder through the window's TextInput event, an on-screen keyboard and caret
 * keys. Every edit passes through UpdateStrings, which copies the text into the editor's label and
 * any linked preview's label, then raises TextChanged. Without a preview, the editor works as a
 * standalone field that reacts only while it or its keyboard is selected.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TopDownEditor.NewUI
{
    class UITextInputPreview : UIElementBase
    {
        public static readonly Color BackgroundColor = Color.Black;
        public UILabel Label {
            get; private set;
        }
        public string Text {
            get {
                return this.Label.RawText;
            }
        }

        /// <summary>
        /// Height is 14 pixels per line plus 4, so two lines give 32; the label uses a 14-pixel
        /// line height to match.
        /// </summary>
        public UITextInputPreview(UIElementBase parent, int x, int y, int width, int linesOf16) : base(parent, new Rectangle(x, y, width, 14 * linesOf16 + 4), false) {
            this.Label = new UILabel(this, "", new Rectangle(0, 0, width - 4, 14 * linesOf16 + 4), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.GrayWhite, false, true) { ScissorChildren = true, LineHeight = 14 };

            this.Selectable = true;
            // Either a left mouse press or the Select action opens the editor pop-up.
            this.AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Select, mouseClick: UIFeature_Pressable.MouseClicks.LeftDown, clicked: this.Expand));
            this.ShowCursorForMouse = true;
        }

        private void Expand() {
            // A separate root puts the editor above the current UI; a click outside requests exit,
            // and cancel removes the root.
            UIRoot root = this.Manager.AddNewRoot();

            root.ClickOutsideAction = UIRoot.ClickOutsideActions.RequestExit;
            UINineSlice nine = new UINineSlice(root, UINineSlice.Types.PopUp, new Rectangle(0, 0, 336, 272)).Align(Aligns.Center) as UINineSlice;
            nine.AddShadow();
            nine.Padding = 8;

            // Passing this preview means every edit in the pop-up is copied into its label; the
            // editor starts with the current text.
            new UITextInputFull(nine, this, this.Label.RawText, 0, 0, 320, 16);
            root.CloseOnCancel = UIRoot.CloseStyles.AlsoRemoveSelf;
        }

        protected override void DrawUnique(BaseGame game, Color color) {
            // mod is the tint's average brightness from 0 to 1; XNA's Color-by-float multiply also
            // scales alpha, so on black it only fades the box, fully opaque under a white tint.
            float mod = (color.R + color.G + color.B) / 3f / 255.0f;
            game.DrawColoredRectangle(new Rectangle(base.Position.Location * new Point(2), base.Position.Size * new Point(2)), UITextInputPreview.BackgroundColor * mod);
        }
    }

    class UITextInputFull : UIElementBase
    {
        int caret;
        int count;
        int frames;
        int linesOf16;
        StringBuilder builder;
        UILabel label;
        UITextInputPreview textInputPreview;
        Elements.OnScreenKeyboard keyboard;

        public event Action TextChanged;

        public string Text {
            get {
                return this.label.RawText;
            }
        }

        /// <summary>
        /// Height is 16 pixels per line plus 6; the label area and the overflow checks in
        /// AddCharacter work from these sizes.
        /// </summary>
        public UITextInputFull(UIElementBase parent, UITextInputPreview textInputPreview, string defaultText, int x, int y, int width, int linesOf16) : base(parent, new Rectangle(x, y, width, 16 * linesOf16 + 6), textInputPreview == null) {
            this.CursorInflate = 1;
            this.linesOf16 = linesOf16;
            UINineSlice textBoxNine = new UINineSlice(this, UINineSlice.Types.TextInput, new Rectangle(0, 0, this.Offset.Width, this.Offset.Height));

            this.textInputPreview = textInputPreview;
            this.builder = new StringBuilder(defaultText);
            // The handler is removed on close; without that, the window would keep sending
            // keystrokes to this editor and IsInputtingText would stay set.
            BaseGame.IsInputtingText = true;
            BaseGame.GameWindow.TextInput += TextInput;
            this.OnClose += () => {
                BaseGame.GameWindow.TextInput -= TextInput;
                BaseGame.IsInputtingText = false;
            };
            this.label = new UILabel(textBoxNine, "", new Rectangle(3, 3, width - 4 - 6, 16 * linesOf16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.GrayBlack, false, true) { ScissorChildren = true };

            // When selectable, up and down scroll the root; otherwise they are blocked with no
            // action, as left and right always are.
            if (this.Selectable) {
                this.BlockScrolling(Directions.Down, TryScrollDown);
                this.BlockScrolling(Directions.Up,TryScrollUp);
            } else {
                this.BlockScrolling(Directions.Down, null);
                this.BlockScrolling(Directions.Up, null);
            }


            this.BlockScrolling(Directions.Left, null);
            this.BlockScrolling(Directions.Right, null);


            // Runs before the keyboard is created, which is why UpdateStrings uses a
            // null-conditional on it; the caret then goes to the end of the default text.
            this.UpdateStrings();

            this.caret = this.builder.Length;

            this.keyboard = new Elements.OnScreenKeyboard(this);
        }
        
        /// <summary>
        /// Returns false for empty text or text made only of ' '; tabs and newlines count as
        /// content.
        /// </summary>
        public bool ValidInput() {
            if(this.Text.Length == 0) {
                return false;                
            }
            bool empty = true;
            for(int i = 0; i < this.Text.Length; i++) {
                if(this.Text[i] != ' ') {
                    empty = false;
                    break;
                }
            }
            if (empty)
                return false;
            return true;
        }

        private void TryScrollDown() {
            Microsoft.Xna.Framework.Input.KeyboardState state = Microsoft.Xna.Framework.Input.Keyboard.GetState();
            // While any key that BaseGame.IsAlphabetKey accepts is held, the scroll is skipped.
            foreach (Microsoft.Xna.Framework.Input.Keys pressedKey in state.GetPressedKeys()) {
                if (BaseGame.IsAlphabetKey(pressedKey)) {
                    return;
                }
            }
            Root.Scroll(new Point(0, 1));
        }
        private void TryScrollUp() {
            Microsoft.Xna.Framework.Input.KeyboardState state = Microsoft.Xna.Framework.Input.Keyboard.GetState();
            foreach (Microsoft.Xna.Framework.Input.Keys pressedKey in state.GetPressedKeys()) {
                if (BaseGame.IsAlphabetKey(pressedKey)) {
                    return;
                }
            }
            Root.Scroll(new Point(0, -1));
        }


        public void TextInput(Object sender, TextInputEventArgs args) {
            // A standalone editor accepts typed text only while selected; a pop-up editor always
            // accepts it.
            if (this.textInputPreview == null && !this.IsSelfSelected) {
                return;
            }
            // Input is handled only after more than five Update calls, so keystrokes in the
            // editor's first frames are dropped.
            if (this.frames > 5) {
                switch (args.Key) {
                    case Microsoft.Xna.Framework.Input.Keys.Enter:
                        // Enter adds a newline only with Shift held in a multi-line editor; plain
                        // Enter is handled in Update, which closes the pop-up.
                        if (BaseGame.IsShiftDown(true) && this.linesOf16 > 1) {
                            this.AddCharacter('\n');
                            this.UpdateStrings();
                        }
                        break;
                    case Microsoft.Xna.Framework.Input.Keys.Delete:
                        if (this.caret < this.builder.Length) {
                            this.builder.Remove(this.caret, 1);
                            this.UpdateStrings();
                        }
                        break;
                    case Microsoft.Xna.Framework.Input.Keys.Back:
                        this.Backspace();
                        break;
                    case Microsoft.Xna.Framework.Input.Keys.Space:
                        // A space is refused while the text is empty, so an empty field cannot
                        // start with a typed space.
                        if (this.Text.Length > 0) {
                            this.AddCharacter(args.Character);
                        }
                        break;
                    case Microsoft.Xna.Framework.Input.Keys.Escape:
                        break;
                    default:
                        this.AddCharacter(args.Character);
                        break;

                }
                // Resets the blink so the caret shows steadily: from -10, count % 30 stays below
                // 15 for 25 frames.
                this.count = -10;
            }
        }

        public void AddCharacter(char c) {
            // Characters the font cannot draw are dropped, as are '<' and '>'.
            if (!TextDraw.HasCharacter(StringCache.Get(c))) {
                return;
            }
            if (c == '<' || c == '>') {
                return;
            }
            this.builder.Insert(this.caret, c);
            this.caret++;

            this.UpdateStrings();
            // A single-line field whose end goes past Width - 8, or any field whose end goes below
            // Height - 8, has the new character removed by Backspace; TextChanged has already
            // fired with the overflowing text.
            if (this.linesOf16 == 1 && this.label.CaretPosition(this.builder.Length).X > this.Offset.Width - 8) {
                this.Backspace();
                this.UpdateStrings();
            } else if (this.label.CaretPosition(this.builder.Length).Y > this.Offset.Height - 8) {
                this.Backspace();
                this.UpdateStrings();
            }
        }

        public void Backspace() {
            // Removes the character before the caret and does nothing at position 0.
            if (this.builder.Length > 0 && this.caret > 0) {
                this.builder.Remove(this.caret - 1, 1);
                this.caret--;
                this.UpdateStrings();
            }
        }

        private void UpdateStrings() {
            string fullText = this.builder.ToString();

            this.label.SetText(fullText);
            // Keeps the preview's label current while the pop-up is open.
            this.textInputPreview?.Label.SetText(fullText);

            this.TextChanged?.Invoke();

            if(this.Text.Length == 0) {
                // Empty text switches the on-screen keyboard to shift.
                this.keyboard?.ShiftOn();
            }
        }

        public void SetText(StringBuilder newtext) {
            // The given StringBuilder becomes the buffer itself, so later edits change the
            // caller's instance; the caret then moves to its end.
            this.builder = newtext;
            UpdateStrings();
            this.caret = this.builder.Length;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
        }

        protected override void Update() {
            // A standalone editor with neither itself nor its keyboard selected stops here, so
            // frames and count stop advancing.
            if (this.textInputPreview == null && !this.IsSelfSelected && !this.keyboard.IsSelfOrChildSelected) {
                return;
            }

            // With a controller, focus moves to the on-screen keyboard and this element stays
            // unselectable until the mouse or keyboard is used again.
            if (BaseGame.LastUsedController) {
                if (this.IsSelfSelected) {
                    this.keyboard.SelectCentre();
                }
                this.Selectable = false;
            } else {
                this.Selectable = true;
            }

            if (this.keyboard.IsSelfOrChildSelected) {
                // While the on-screen keyboard has focus, the caret is held at the end so its keys
                // append.
                this.caret = this.Text.Length;
            }

            this.count++;
            this.frames++;
            BaseGame.IsInputtingText = true;
            if (IsSelfSelected) {
                if (BaseGame.IsKeyJustDown(Microsoft.Xna.Framework.Input.Keys.Left)) {
                    this.caret--;
                    this.count = -10;
                } else if (BaseGame.IsKeyJustDown(Microsoft.Xna.Framework.Input.Keys.Right)) {
                    this.caret++;
                    this.count = -10;
                } else if (BaseGame.IsKeyJustDown(Microsoft.Xna.Framework.Input.Keys.Home)) {
                    this.caret = 0;
                    this.count = -10;
                } else if (BaseGame.IsKeyJustDown(Microsoft.Xna.Framework.Input.Keys.End)) {
                    this.caret = this.builder.Length;
                    this.count = -10;
                } else if (this.textInputPreview != null && frames > 5 && !BaseGame.IsShiftDown() && BaseGame.IsKeyJustDown(Microsoft.Xna.Framework.Input.Keys.Enter)) {
                    Manager.RequestCloseRoot();
                }
            }
            // Left at 0 or Right at the end push the caret out of range; this clamp brings it back
            // into 0..Length.
            this.caret = MathHelper.Clamp(this.caret, 0, this.builder.Length);
        }

        protected override void DrawUnique(BaseGame game, Color color) {
        }

        protected override void AfterChildrenDraw(BaseGame game, Color color) {
            // An inactive standalone editor resets count to 0, so the caret is visible as soon as
            // it becomes active again.
            if (this.textInputPreview == null && !this.IsSelfSelected && !this.keyboard.IsSelfOrChildSelected) {
                this.count = 0;
            } else {
                // Blinks on a 30-frame cycle: visible while count % 30 is 0 to 14, hidden from 15
                // to 29.
                if (this.count % 30 < 15) {
                    Point curOff = new Point(1, 2);
                    // At caret 0 a fixed offset is used; otherwise the label's caret position plus
                    // (2, 2).
                    if (this.caret > 0) {
                        curOff = this.label.CaretPosition(this.caret) + new Point(2, 2);
                    }
                    // Drawn in doubled units with a (6, 6) inset, as a 3 by 24 bar.
                    game.DrawColoredRectangle(new Rectangle((base.Position.Location + curOff) * new Point(2) + new Point(6, 6), new Point(3, 24)), Color.White);
                }
            }
        }
    }
}
