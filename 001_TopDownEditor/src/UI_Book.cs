/*
 * Shows one book from BookManager as a full-screen panel with its title and word-wrapped
 * paragraphs, and closes on a keyboard, gamepad or right-click input. Setup must run first to bind
 * the interactable object; an unknown BookID shows a banner and finishes the screen. Closing calls
 * the parent's HandleBookRead before setting Finished.
 */
using MonoProtoFramework;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    public class UI_Book : UI_ScreenBase
    {
        private InteractableObject interactObject;
        private Rectangle ui_area;
        private static int GAP = 60;

        public UI_Book(PlayerEntity parent):base(parent)
        {
        }
        internal override void Update()
        {
            CommonUpdate();
            // Close keys count only when buttonDownOnUI is set; the parent is told the book was
            // read before the screen finishes.
            if (buttonDownOnUI)
            {
                if (BaseGame.WasKeyPressed(Keys.E) || BaseGame.WasKeyPressed(Keys.Enter) 
                    || BaseGame.WasButtonPressed(Buttons.Y) || BaseGame.WasButtonPressed(Buttons.B)
                    || BaseGame.WasKeyPressed(Keys.B) || BaseGame.mouseInput.mouseRightClickedOnScreen)
                {
                    _parent.HandleBookRead(interactObject);
                    Finished = true;
                }
            }
        }

        internal override void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(ui_area, Color.Black);
            // Repeats Setup's range check, so a missing book draws only the black panel.
            if (BookManager.Books.Count<=interactObject.BookID)
            {
                return;
            }
            game.DrawString(BookManager.Books[interactObject.BookID].Title,new Vector2(ui_area.X+20, ui_area.Y+20), Color.YellowGreen, GlobalFonts.HeadingsFont);
            int optionStartPos = ui_area.Y + 60;                        
            
            foreach (string par in BookManager.Books[interactObject.BookID].Paragraphs)
            {
                game.DrawWrappedString(par, new Vector2(ui_area.X + 20, optionStartPos), Color.White,ui_area.Width-40);
                Vector2 cursorpos = new Vector2();
                // Each paragraph's wrapped height is measured with GUIFont, and the next paragraph
                // starts that far down plus a 60 px gap.
                BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, par, ui_area.Width - 40, out cursorpos);
                optionStartPos += (int)cursorpos.Y+60;
            }
            game.DrawOutlinedString(BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride ? "B to Close" : "RMB to Close", new Vector2(BaseGame.PixelWindowRect.Width-140, BaseGame.PixelWindowRect.Height-25), Color.Black, Color.White);
                
        }

        internal void Setup(InteractableObject inObject)
        {
            interactObject = inObject;
            if (BookManager.Books.Count <= interactObject.BookID)
            {
                BaseGame.AddBanner("No book found to match ID " + interactObject.BookID, Color.Red);
                Finished = true;
            }
        }

        internal override void ResolutionChange()
        {
            // The panel sits GAP pixels in from every edge: at 1280x720 it is (60, 60, 1160, 600).
            ui_area.X = GAP;
            ui_area.Y = GAP;
            ui_area.Width = BaseGame.GameWindowWidth - GAP * 2;
            ui_area.Height = BaseGame.GameWindowHeight - GAP * 2;
        }
    }
}
