/*
 * Shows one modal yes/no question at a time, held entirely in static fields. AskQuestion looks up
 * the question text and stores the two callbacks. Draw renders the dialog each frame and records
 * whether the mouse is over the Yes or No box. Update then reads those hover flags together with
 * mouse clicks, gamepad buttons and keys to run a callback. Either answer empties the text, which
 * is also what HasQuestion tests, so clearing it closes the dialog.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Xml.Linq;

namespace TopDownEditor
{
    public class AskYesNoQuestion
    {
        /// <summary>
        /// An empty string means no question is pending, so every path that answers the dialog
        /// resets this field to "".
        /// </summary>
        private static string YesNoQuestion = "";
        private static System.Action YesReaction;
        private static System.Action NoReaction;

        private static int QUESTION_BOX_MARGIN = 6;
        /// <summary>
        /// Written by Draw and read by Update, so clicks are hit-tested against the box positions
        /// from the last drawn frame.
        /// </summary>
        private static bool inYesBox = false;
        private static bool inNoBox = false;


        public static void AskQuestion(string lookupID, System.Action YesAction, System.Action NoAction)
        {
            YesNoQuestion = TextManager.GiveMeRandomTextFromGroup(lookupID, true);

            // A lookup that returns nothing still opens the dialog with a visible placeholder
            // instead of silently showing no question.
            if (YesNoQuestion == "")
                YesNoQuestion = "Couldn't find " + lookupID;

            YesReaction = YesAction;
            NoReaction = NoAction;
        }

        static private string GetNoQuestionString()
        {
            // Labels follow the last input device used: gamepad face buttons A/B, otherwise
            // keyboard keys Y/N, matching the inputs Update checks.
            return BaseGame.LastUsedController ? "B - No" : "N - No";
        }

        static private string GetYesQuestionString()
        {
            return BaseGame.LastUsedController ? "A - Yes" : "Y - Yes";
        }

        public static void Update()
        {
            if(inYesBox && BaseGame.mouseInput.mouseLeftClicked)
            {
                YesReaction?.Invoke();
                YesNoQuestion = "";
            }
            if (inNoBox && BaseGame.mouseInput.mouseLeftClicked)
            {
                // Choosing No through the mouse, B or N shares EscapeReaction, so every No path
                // runs the same callback and clearing.
                EscapeReaction();
            }

            if (BaseGame.IsButtonJustDown(Buttons.A) || BaseGame.WasKeyPressed(Keys.Y, false))
            {
                YesReaction?.Invoke();
                YesNoQuestion = "";
            }

            if (BaseGame.IsButtonJustDown(Buttons.B) || BaseGame.WasKeyPressed(Keys.N, false))
            {
                EscapeReaction();   
            }
        }

        public static void EscapeReaction()
        {
            NoReaction?.Invoke();
            YesNoQuestion = "";
        }

        public static bool HasQuestion()
        {
            return YesNoQuestion != "";
        }

        internal static void Draw(BaseGame game)
        {
            if (HasQuestion())
            {
                // Centred panel two thirds of the window wide and one third tall; for a 1920x1080
                // window this gives x 320, y 360, width 1280, height 360.
                Rectangle area = new Rectangle(BaseGame.GameWindowWidth / 6, BaseGame.GameWindowHeight / 3, (BaseGame.GameWindowWidth / 3)* 2, (BaseGame.GameWindowHeight / 3));
                game.DrawColoredRectangle(area, Color.Black * 0.8f);

                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, area.Location - new Point(0, 4), area.Width);
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(area.X, area.Bottom - 4), area.Width);

                game.DrawStyledString(YesNoQuestion, new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2), TextStyleEnum.DYNAMIC_TEXT, TextAlignment.CENTERED, GlobalFonts.HeadingsFont, area.Width);

                // DrawStringInBox's return value is kept as the hover flag for that box.
                inYesBox = game.DrawStringInBox(GetYesQuestionString(), new Vector2(BaseGame.GameWindowWidth / 3, BaseGame.GameWindowHeight / 3 * 2 - 50), Color.White, Color.Black, QUESTION_BOX_MARGIN);
                inNoBox = game.DrawStringInBox(GetNoQuestionString(), new Vector2((BaseGame.GameWindowWidth / 3) * 2 - 40, BaseGame.GameWindowHeight / 3 * 2 - 50), Color.White, Color.Black, QUESTION_BOX_MARGIN);

                GameStatePlayGame.player.DrawMouseCursor(game);   
            }
        }
    }
}
