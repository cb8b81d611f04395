/*
 * Runs the sleep screen. The player picks from 1 to 12 hours, and confirming passes that count to
 * GameStatePlayGame.ChangeTime at once. A full-screen black cover then fades out over
 * BLACK_SCREEN_TIME seconds before Finished is set, while cancelling sets Finished without
 * changing the time. ChosenSleepTime splits both Update and Draw into the picking and fading
 * phases. ResetState must run before the screen is used again, because both flags otherwise stay
 * set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using MonoProtoFramework;

namespace TopDownEditor
{
    #region USER_INTERFACE
    public class UI_Sleeping : UI_ScreenBase
    {
        /// <summary>
        /// Hours to sleep, kept between 1 and 12 by Left and Right. It survives ResetState, so the
        /// last choice shows again.
        /// </summary>
        int hours = 1;
        bool ChosenSleepTime = false;
        /// <summary>
        /// Game-time seconds at confirmation; it is -1 until then and is read only once
        /// ChosenSleepTime is set.
        /// </summary>
        double SleepTimeStart = -1.0;
        static double BLACK_SCREEN_TIME = 1.0;

        /// <summary>
        /// Counts the updates the left stick has been held. Both directions share it, so turning
        /// straight from left to right keeps the count.
        /// </summary>
        int heldCount = 0;

        public UI_Sleeping(PlayerEntity parent)
            : base(parent)
        { }

        #region UPDATE
        internal override void Update()
        {
            CommonUpdate();

            BaseGame.EnableBlur = true;

            if (!ChosenSleepTime)
            {
                if (buttonDownOnUI)
                {
                    if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasKeyPressed(Keys.E) || BaseGame.mouseInput.mouseRightClickedOnScreen)
                    {
                        // Setting ChosenSleepTime right after ChangeTime leaves this branch for
                        // good, so the time changes only once.
                        GameStatePlayGame.ChangeTime(hours);

                        ChosenSleepTime = true;
                        SleepTimeStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    }
                }

                if (BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.B) || BaseGame.WasKeyPressed(Keys.Escape))
                {
                    Finished = true;
                }

                if (BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasKeyPressed(Keys.Left) || BaseGame.WasKeyPressed(Keys.A))
                {
                    Left();
                }

                // Holding the stick steps on every fifth update. Held left for 12 updates, hours
                // drops at the 5th and the 10th, leaving the count at 2.
                StickDirection dir = BaseGame.GetLeftStickAsDirection();
                if (dir == StickDirection.LEFT)
                {
                    heldCount++;

                    if (heldCount == 5)
                    {
                        heldCount = 0;
                        Left();
                    }
                }
                else if (dir == StickDirection.RIGHT)
                {
                    heldCount++;

                    if (heldCount == 5)
                    {
                        heldCount = 0;
                        Right();
                    }
                }
                else
                {
                    heldCount = 0;
                }

                if (BaseGame.WasButtonPressed(Buttons.DPadRight) || BaseGame.WasKeyPressed(Keys.Right) || BaseGame.WasKeyPressed(Keys.D))
                {
                    Right();
                }
            }
            else if(BaseGame.gametime.TotalGameTime.TotalSeconds > SleepTimeStart + BLACK_SCREEN_TIME)
            {
                Finished = true;
                return;
            }
        }

        private void Right()
        {
            hours++;

            if (hours > 12)
            {
                hours = 12;
            }
        }

        private void Left()
        {
            hours--;

            if (hours < 1)
            {
                hours = 1;
            }
        }
        #endregion

        #region DRAW
        internal override void Draw(BaseGame game)
        {
            if (!ChosenSleepTime)
            {
                game.DrawColoredRectangle(new Rectangle(0, BaseGame.GameWindowHeight / 2 - 100, BaseGame.GameWindowWidth, 200), Color.Black);

                // Shows the clock hour after sleeping. One subtraction is enough when TimeOfDay is
                // below 24, since hours is at most 12: 20 plus 6 gives 26, shown as 2.
                int displayHours = GameStatePlayGame.TimeOfDay + hours;
                if (displayHours >= 24)
                {
                    displayHours -= 24;
                }

                GameStatePlayGame.DrawTimeOfDay(game, displayHours, BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 - 50);

                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25122), new Rectangle(375, BaseGame.GameWindowHeight / 2 - 90, 16, 16), Color.White * 0.5f);
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25121), new Rectangle(475, BaseGame.GameWindowHeight / 2 - 90, 16, 16), Color.White * 0.5f);

                game.DrawString("Set time to sleep: ", new Vector2(200, BaseGame.GameWindowHeight / 2 - 90), Color.White);
                game.DrawString("" + hours + " Hours", new Vector2(400, BaseGame.GameWindowHeight / 2 - 90), Color.White);
                // The prompt names controller buttons only when a controller was used last and
                // MouseOverride is off.
                game.DrawString(BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride ? "A to Accept, B to Cancel" : "RMB to Accept, B to Cancel", new Vector2(200, BaseGame.GameWindowHeight / 2 + 70), Color.White);
            }
            else
            {
                game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Color.Black * GetFadeInPercent());
            }
        }

        private float GetFadeInPercent()
        {
            // Opacity falls from 1 at confirmation toward 0 at BLACK_SCREEN_TIME. With 1 second,
            // 0.25 seconds in gives 0.75, so the black cover fades out.
            return 1.0f - (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - SleepTimeStart) / BLACK_SCREEN_TIME);
        }

        #endregion

        /// <summary>
        /// Returns to the picking phase; hours and heldCount are left as they were.
        /// </summary>
        internal void ResetState()
        {
            ChosenSleepTime = false;
            Finished = false;
        }

        internal override void ResolutionChange()
        {
        }
    }
    #endregion

}
