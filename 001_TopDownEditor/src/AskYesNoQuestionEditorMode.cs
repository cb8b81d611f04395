/*
 * Modal yes/no prompt. DrawOverlay draws the question box and two buttons and stores whether the
 * mouse is over each in inYesBox and inNoBox. Update reads those flags on its next call to detect
 * clicks. Y, A or a Yes click runs YesReaction, and N, B or a No click runs NoReaction; either
 * sets Finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;

namespace TopDownEditor
{
    class AskYesNoQuestionEditorMode : EditorMode
    {
        private static int QUESTION_BOX_MARGIN = 6;

        private Action YesReaction;
        private Action NoReaction;

        private string YesNoQuestion="";

        public AskYesNoQuestionEditorMode(string text, Action YesAction, Action NoAction)
        {
            YesNoQuestion = text;
            YesReaction = YesAction;
            NoReaction = NoAction;
        }

        private static string GetNoQuestionString()
        {
            // Button labels follow the last input device, showing pad letters for a controller and
            // keys otherwise.
            return BaseGame.LastUsedController ? "B - No" : "N - No";
        }

        private static string GetYesQuestionString()
        {
            return BaseGame.LastUsedController ? "A - Yes" : "Y - Yes";
        }

        public override void Update()
        {
            // The yes and no checks are independent, so if both fire in one update, both reactions
            // run.
            if ((inYesBox && BaseGame.mouseInput.mouseLeftClicked) || BaseGame.IsButtonJustDown_Old(Buttons.A) || BaseGame.WasKeyPressed_Old(Keys.Y))
            {
                YesReaction?.Invoke();
                Finished = true;
            }

            if ((inNoBox && BaseGame.mouseInput.mouseLeftClicked) || BaseGame.IsButtonJustDown_Old(Buttons.B) || BaseGame.WasKeyPressed_Old(Keys.N))
            {
                EscapeReaction();
                Finished = true;
            }
        }

        /// <summary>
        /// Runs NoReaction if one was given. A null action is skipped.
        /// </summary>
        public void EscapeReaction()
        {
            NoReaction?.Invoke();
        }

        internal override void Draw(BaseGame game)
        {
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // The box spans from 1/6 to 5/6 of the width and sits in the middle third of the
            // height. A 1200x900 window gives a box at (200,300) sized 800x300.
            Rectangle questionsBox = new Rectangle(BaseGame.GameWindowWidth / 6, BaseGame.GameWindowHeight / 3,
                BaseGame.GameWindowWidth / 3 * 2, BaseGame.GameWindowHeight / 3);
            game.DrawColoredRectangle(questionsBox, Color.Black * 0.8f);
            UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER,
                questionsBox.Location - new Point(0, 4), questionsBox.Width);
            UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER,
                new Point(questionsBox.X, questionsBox.Bottom - 4), questionsBox.Width);
            game.DrawStyledString(YesNoQuestion, new Vector2(BaseGame.GameWindowWidth / 2,
                BaseGame.GameWindowHeight / 2), TextStyleEnum.HEADING3, TextAlignment.CENTERED,
                GlobalFonts.HeadingsFont, questionsBox.Width);
            inYesBox = game.DrawStringInBox(GetYesQuestionString(), new Vector2(BaseGame.GameWindowWidth / 3,
                BaseGame.GameWindowHeight / 3 * 2 - 50), Color.White, Color.Black, QUESTION_BOX_MARGIN, null);
            inNoBox = game.DrawStringInBox(GetNoQuestionString(), new Vector2(BaseGame.GameWindowWidth / 3 * 2 - 40,
                BaseGame.GameWindowHeight / 3 * 2 - 50), Color.White, Color.Black, QUESTION_BOX_MARGIN, null);
            GameStatePlayGame.player.DrawMouseCursor(game);
        }
    }
}
