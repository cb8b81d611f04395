/*
 * Base for editor modes that are updated and drawn each frame, end themselves by setting Finished,
 * and can show a modal yes/no confirmation. The prompt spans two calls: DrawConfirm records
 * whether the pointer is over the Yes or No hint, and ConfirmUpdate reads those flags on a later
 * update to act on a click. Cleanup clears the exit flag, any open prompt and global text entry so
 * the mode can be entered again.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    internal abstract class EditorMode
    {
        // Core state of the map editor
        public bool AllowFurtherOverlayDrawing; // false if should stop processing other modes afterwards (e.g. long scrolling dialog)
        /// <summary>
        /// Set by ExitModeCheck when Escape is pressed; in this class only Cleanup sets it back to
        /// false.
        /// </summary>
        public bool Finished;
        public bool DrawInWorld; // if true, draws map and entities

        // allow hiding this info if the editor/overlay isn't large
        public bool IsMainViewVisible = true;
        public bool ShowGameObjectDetails = true;
        public bool ShowObjectHighlight = true;

        // Confirm Use / Discard
        internal enum ConfirmState
        {
            INACTIVE,
            ACTIVE_USE,
            ACTIVE_DISCARD,
        }
        /// <summary>
        /// A subclass opens the prompt by setting ACTIVE_USE or ACTIVE_DISCARD; the chosen value
        /// also picks the wording in GetTextForConfirm.
        /// </summary>
        protected ConfirmState confirmState = ConfirmState.INACTIVE;
        /// <summary>
        /// Hover results from the last DrawConfirm; they keep their old values on frames where the
        /// prompt is not drawn.
        /// </summary>
        protected bool inYesBox, inNoBox;

        // Basic setup
        protected EditorMode() { }
        public abstract void Update(); // non-blocking updates
        internal abstract void DrawOverlay(BaseGame game); // non-blocking rendering.

        // default ESC exit functional.
        public void ExitModeCheck()
        {
            // Escape is ignored during text entry, so typing in a field cannot end the mode.
            if (BaseGame.WasKeyPressed_Old(Keys.Escape) && !BaseGame.IsInputtingText)
            {
                Finished = true;
            }
            return;
        }

        internal virtual void Draw(BaseGame game)
        {
        }

        /// <summary>
        /// Returns true on every frame a prompt is open, even with no input, so callers can skip
        /// their own input; cancel keys are checked before accept keys.
        /// </summary>
        protected bool ConfirmUpdate()
        {
            // Confirming?
            if (confirmState != ConfirmState.INACTIVE)
            {
                // Cancel?
                if (BaseGame.WasButtonPressed_Old(Buttons.Back) || BaseGame.WasKeyPressed_Old(Keys.Escape) ||
                    BaseGame.WasButtonPressed_Old(Buttons.B) || BaseGame.WasKeyPressed_Old(Keys.N) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && inNoBox))
                {
                    SoundManager.PlaySound("UITick");
                    ConfirmCancel();
                    confirmState = ConfirmState.INACTIVE;
                }

                // OK?
                if (BaseGame.WasButtonPressed_Old(Buttons.A) || BaseGame.WasKeyPressed_Old(Keys.Y) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && inYesBox))
                {
                    SoundManager.PlaySound("UITick");
                    ConfirmAccept();
                    confirmState = ConfirmState.INACTIVE;
                }
                return true;
            }
            return false;
        }
        protected virtual void ConfirmAccept() { }
        protected virtual void ConfirmCancel() { }

        protected bool IsInConfirmState()
        {
            return confirmState != ConfirmState.INACTIVE;
        }

        protected void DrawConfirm(BaseGame game)
        {
            if (confirmState != ConfirmState.INACTIVE)
            {
                // Integer division sizes the box from the window; at 1280x720 it is X 193, Y 290,
                // width 892, height 180.
                Rectangle confirmBoxRect = new Rectangle(BaseGame.GameWindowWidth / 6 - 20, BaseGame.GameWindowHeight / 3 + 50, BaseGame.GameWindowWidth / 3 * 2 + 40, BaseGame.GameWindowHeight / 4);
                game.DrawColoredRectangle(confirmBoxRect, Color.Black * 0.8f);
                // Borders sit 4 pixels above the top edge and 4 pixels inside the bottom edge.
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, confirmBoxRect.Location - new Point(0, 4), confirmBoxRect.Width);
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(confirmBoxRect.X, confirmBoxRect.Bottom - 4), confirmBoxRect.Width);

                game.DrawStyledString(GetTextForConfirm(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2), TextStyleEnum.EMPHASIS | TextStyleEnum.ORANGE_TEXT, TextAlignment.CENTRE_MIDDLE, GlobalFonts.HeadingsFont);

                inYesBox = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Screen_ConfirmYes, "Y", Buttons.A);
                inNoBox = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Screen_ConfirmNo, "N", Buttons.B);
            }
        }
        /// <summary>
        /// ACTIVE_DISCARD gives "Discard the item?", while any other active state gives "Use the
        /// item?".
        /// </summary>
        protected virtual string GetTextForConfirm() { return (confirmState == ConfirmState.ACTIVE_DISCARD ? "Discard" : "Use") + " the item?"; }

        internal virtual void Cleanup()
        {
            Finished = false; // required to allow re-entry
            confirmState = ConfirmState.INACTIVE;
            // Leaving text entry on would make ExitModeCheck ignore Escape in whichever mode runs
            // next.
            if (BaseGame.IsInputtingText)
            {
                BaseGame.IsInputtingText = false;
            }
        }

        internal virtual void ChangedResolution()
        {
        }
    }
}
