/*
 * Runs an in-game options menu built from checkboxes, buttons and a volume slider whose events are
 * wired in the constructor and which sit in one list that both Update and Draw walk in order.
 * Update either passes input to each control or, while credits are shown, reads key and pad
 * presses to close the credits or flip between two pages. Handlers that change resolution or
 * fullscreen clear a flag so Update stops walking the list for that frame. ResolutionChange
 * derives every size and row from the current window size, and Draw renders either the credits
 * text or the controls with ticker stats.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class OptionsScreen
    {
        GUIControlCheckbox soundCheckbox = new GUIControlCheckbox(new Rectangle(100, 100, BaseGame.GameWindowWidth - 200, 100), "Sound", true, true);
        GUIControlCheckbox fullscreenCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Fullscreen", true, true);
        GUIControlCheckbox useMouseLookCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "EXPERIMENTAL Mouselook", false, true);
        GUIControlButton ratio43Button = new GUIControlButton(-2, new Rectangle(100, 100, BaseGame.GameWindowWidth - 200, 100), "4:3");
        GUIControlButton ratio169Button = new GUIControlButton(-2, new Rectangle(100, 100, BaseGame.GameWindowWidth - 200, 100), "16:9");
        GUIControlButton resumeButton = new GUIControlButton(-2, new Rectangle(100, 100, BaseGame.GameWindowWidth - 200, 100), "Resume");
        GUIControlButton restartButton = new GUIControlButton(-2, new Rectangle(100, 300, BaseGame.GameWindowWidth - 200, 100), "Restart");
        GUIControlButton quitButton = new GUIControlButton(-2, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Quit");
        GUIControlButton creditsButton = new GUIControlButton(-2, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Credits");
        GUIControlSlider volumeSlider;
        bool ShowCredits;
        /// <summary>
        /// Volume_Changed divides Value by 100f to set the master volume, so the starting value of
        /// 80 corresponds to 0.8.
        /// </summary>
        IntVariable volumeVariable = new IntVariable(80, 0, 100, 1, "Volume {0}");
        /// <summary>
        /// List order is both update order and draw order; a handler that clears
        /// processMoreControls stops the controls after it from being updated that frame.
        /// </summary>
        List<GUIControlBase> controls = new List<GUIControlBase>();
        /// <summary>
        /// Only ever 1 or 2; Draw reads UIText[2] for page 1 and UIText[3] for page 2.
        /// </summary>
        int creditPage = 1;

        /// <summary>
        /// Overwritten by ResolutionChange with a tenth of the window height.
        /// </summary>
        int BUTTON_HEIGHT = 100;
        int selected;
        /// <summary>
        /// Cleared by the resolution and fullscreen handlers; Update sets it back to true and
        /// returns before reaching the remaining controls.
        /// </summary>
        bool processMoreControls = true;

        public OptionsScreen()
        {
            this.resumeButton.Clicked += ResumeButton_Clicked;
            this.restartButton.Clicked += RestartButton_Clicked;
            this.quitButton.Clicked += QuitButton_Clicked;

            // FullScreen_Changed toggles only when the checkbox and the real state differ, so
            // syncing Checked to IsFullScreen right after wiring leaves the display unchanged even
            // if the assignment raises the event.
            this.fullscreenCheckbox.EnabledChanged += FullScreen_Changed;
            this.fullscreenCheckbox.Checked = BaseGame.IsFullScreen();

            this.useMouseLookCheckbox.EnabledChanged += UseMouseLook_Changed;
            // The mouselook handler just copies Checked back into MouseOverride, so this initial
            // sync cannot change the setting.
            this.useMouseLookCheckbox.Checked = GameStatePlayGame.MouseOverride;


            this.ratio43Button.Clicked += Ratio43_Clicked;
            this.ratio169Button.Clicked += Ratio169_Clicked;
            this.creditsButton.Clicked += Credits_Clicked;

            // Built here rather than as a field initializer because it takes volumeVariable, an
            // instance field that C# field initializers cannot reference.
            this.volumeSlider = new GUIControlSlider(new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), 50, "Volume", volumeVariable, true);
            this.volumeSlider.ValueChanged += Volume_Changed;

            this.controls.Add(this.ratio43Button);
            this.controls.Add(this.ratio169Button);
            this.controls.Add(this.fullscreenCheckbox);
            this.controls.Add(this.useMouseLookCheckbox);
            this.controls.Add(this.volumeSlider);
            this.controls.Add(this.creditsButton);
            this.controls.Add(this.resumeButton);
            this.controls.Add(this.restartButton);
            this.controls.Add(this.quitButton);
            // Must run after the slider exists, since ResolutionChange sizes and places
            // volumeSlider.
            this.ResolutionChange();
        }

        /// <summary>
        /// MouseOverride is also read by Draw to choose which return prompt the credits page shows.
        /// </summary>
        void UseMouseLook_Changed()
        {
            GameStatePlayGame.MouseOverride = this.useMouseLookCheckbox.Checked;
        }

        /// <summary>
        /// Flipping ShowCredits switches Update to the credits input branch and Draw to the credits
        /// view from the next call on.
        /// </summary>
        private void Credits_Clicked(object sender)
        {
            this.ShowCredits = !ShowCredits;
            SoundManager.PlaySound("UITick");
        }
        /// <summary>
        /// Clearing processMoreControls ends Update's walk over the list right after this click.
        /// </summary>
        private void Ratio169_Clicked(object sender)
        {
            Program.ActiveGame.SetResolution(2, false);
            this.processMoreControls = false;
            SoundManager.PlaySound("UITick");
        }

        private void Ratio43_Clicked(object sender)
        {
            Program.ActiveGame.SetResolution(1, false);
            this.processMoreControls = false;
            SoundManager.PlaySound("UITick");
        }

        /// <summary>
        /// The float divisor avoids integer division: 45 gives 0.45f, and 0 would give 0f through
        /// the general formula as well.
        /// </summary>
        private void Volume_Changed()
        {
            if (this.volumeVariable.Value == 0)
            {
                Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume = 0f;
                return;
            }
            Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume = this.volumeVariable.Value / 100f;
        }

        /// <summary>
        /// Acts as an exclusive-or of the real and the checked state; for example, windowed with
        /// the box checked toggles to fullscreen, while matching states do nothing and play no
        /// sound.
        /// </summary>
        private void FullScreen_Changed()
        {
            if ((BaseGame.IsFullScreen() && !this.fullscreenCheckbox.Checked) || (!BaseGame.IsFullScreen() && this.fullscreenCheckbox.Checked))
            {
                Program.ActiveGame.ToggleFullscreen();
                processMoreControls = false;
                SoundManager.PlaySound("UITick");
            }
        }

        /// <summary>
        /// Only raises the static flag and plays no sound.
        /// </summary>
        private void QuitButton_Clicked(object sender)
        {
            GameStatePlayGame.DemoEndScreen = true;
        }

        private void RestartButton_Clicked(object sender)
        {
            GameStatePlayGame.RestartGame();
            SoundManager.PlaySound("UITick");
        }
        private void ResumeButton_Clicked(object sender)
        {
            GameStatePlayGame.ResumeGame();
            SoundManager.PlaySound("UITick");
        }

        /// <summary>
        /// Cursor and blur are forced on every frame while this screen is updated.
        /// </summary>
        internal void Update(BaseGame game)
        {
            BaseGame.ShowMouseCursor = true;
            BaseGame.EnableBlur = true;
            if (!this.ShowCredits)
            {
                foreach (var control in controls)
                {
                    control.Update();

                    if (!processMoreControls)
                    {
                        // Resetting before returning lets the next frame walk the whole list again
                        // from the first control.
                        processMoreControls = true;
                        return;
                    }
                }
            }
            else
            {
                // Keyboard E or B, or pad A, B, Y or any D-pad direction closes the credits; X is
                // handled separately below.
                if (BaseGame.IsKeyJustDown(Keys.E) || BaseGame.IsButtonJustDown(Buttons.A) ||
                    BaseGame.IsKeyJustDown(Keys.B) || BaseGame.IsButtonJustDown(Buttons.B) ||
                    BaseGame.IsButtonJustDown(Buttons.Y) ||
                    BaseGame.IsButtonJustDown(Buttons.DPadLeft) || BaseGame.IsButtonJustDown(Buttons.DPadRight)|| BaseGame.IsButtonJustDown(Buttons.DPadUp)|| BaseGame.IsButtonJustDown(Buttons.DPadDown))
                {
                    this.ShowCredits = false;
                    SoundManager.PlaySound("UITick");
                }
                // Checked independently of the close test, so X pressed in the same frame as a
                // close key still flips the page.
                if (BaseGame.IsButtonJustDown(Buttons.X) || BaseGame.IsKeyJustDown(Keys.X))
                {
                    this.creditPage = this.creditPage == 1 ? 2 : 1;
                    SoundManager.PlaySound("UITick");
                }
            }
        }
        /// <summary>
        /// Sizes are set before positions because the centring math reads each control's new width.
        /// With a 1280x720 window, BUTTON_HEIGHT is 72 and buffer 82, so rows fall at y 50, 132,
        /// 214, 296, 378, 460 and 542; most controls are 320 wide and each ratio button is 106.
        /// </summary>
        public void ResolutionChange()
        {
            BUTTON_HEIGHT = BaseGame.GameWindowHeight / 10;
            int buffer = BUTTON_HEIGHT + 10;
            soundCheckbox.UpdateLocationSize(BaseGame.GameWindowWidth / 4, BUTTON_HEIGHT);
            useMouseLookCheckbox.UpdateLocationSize(BaseGame.GameWindowWidth / 3, BUTTON_HEIGHT);
            fullscreenCheckbox.UpdateLocationSize(BaseGame.GameWindowWidth / 4, BUTTON_HEIGHT);
            resumeButton.UpdateLocationSize(BaseGame.GameWindowWidth / 4, BUTTON_HEIGHT);
            restartButton.UpdateLocationSize(BaseGame.GameWindowWidth / 4, BUTTON_HEIGHT);
            quitButton.UpdateLocationSize(BaseGame.GameWindowWidth / 4, BUTTON_HEIGHT);
            volumeSlider.UpdateLocationSize(BaseGame.GameWindowWidth/4, BUTTON_HEIGHT);
            ratio43Button.UpdateLocationSize(BaseGame.GameWindowWidth / 12, BUTTON_HEIGHT);
            ratio169Button.UpdateLocationSize(BaseGame.GameWindowWidth / 12, BUTTON_HEIGHT);
            creditsButton.UpdateLocationSize(BaseGame.GameWindowWidth / 4, BUTTON_HEIGHT);

            int position = 50;

            // Places the two ratio buttons 10 pixels either side of the centre; at width 1280 they
            // start at x 524 and 650.
            ratio43Button.UpdateLocation(BaseGame.GameWindowWidth / 2 - ratio43Button.Location.Width - 10, position);
            ratio169Button.UpdateLocation(BaseGame.GameWindowWidth / 2 + 10, position);

            position += buffer;
            // The mouselook checkbox sits at the left edge and fullscreen starts at mid-window on
            // the same row.
            useMouseLookCheckbox.UpdateLocation(40, position);
            fullscreenCheckbox.UpdateLocation(BaseGame.GameWindowWidth / 2, position);

            position += buffer;
            // Centres the slider by subtracting half its width from the window's midpoint.
            volumeSlider.UpdateLocation(BaseGame.GameWindowWidth / 2 - volumeSlider.Location.Size.X/2, position);

            position += buffer;
            creditsButton.UpdateLocation(BaseGame.GameWindowWidth / 2 - creditsButton.Location.Size.X / 2, position);

            position += buffer;
            resumeButton.UpdateLocation(BaseGame.GameWindowWidth / 2 - resumeButton.Location.Size.X / 2, position);

            position += buffer;
            restartButton.UpdateLocation(BaseGame.GameWindowWidth / 2 - restartButton.Location.Size.X / 2, position);

            position += buffer;
            quitButton.UpdateLocation(BaseGame.GameWindowWidth / 2 - quitButton.Location.Size.X / 2, position);
        }

        internal void Draw(BaseGame game)
        {
            if (this.ShowCredits)
            {
                UI_Border border = new UI_Border(BaseGame.GameWindowRect, Color.SaddleBrown);
                border.Draw(game);

                game.DrawOutlinedString("Kynseed Credits", new Vector2(30, 30), Color.Gold, Color.Black, GlobalFonts.HeadingsFont);
                int indent = 70;
                // Page 1 starts lower, at 70, than page 2 at 50, leaving room below the heading.
                int loc = this.creditPage == 1? 70: 50;

                int width = BaseGame.GameWindowWidth - indent * 2;
                // Paragraph set 2 holds page 1 and set 3 holds page 2.
                foreach (var line in BookManager.UIText[creditPage == 1 ? 2 : 3].Paragraphs)
                {
                    if (creditPage == 1)
                    {
                        game.DrawOutlinedWrappedString(line, new Vector2(indent, loc), Color.White, Color.Black, width);
                        // calc loc based on length of wrapped string
                        Vector2 RealDim;
                        // Measures the wrapped height with GUIFont so the next paragraph starts
                        // below it; blank paragraphs add a 24-pixel gap and others 36.
                        BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, line, width, out RealDim);
                        if (string.IsNullOrWhiteSpace(line))
                        {
                            loc += (int)RealDim.Y + 24;
                        }
                        else
                        {
                            loc += (int)RealDim.Y + 36;
                        }
                    }
                    else
                    {
                        // Page 2 draws each line unwrapped in the small font at a fixed 18-pixel
                        // step.
                        game.DrawOutlinedString(line, new Vector2(indent, loc), Color.White, Color.Black, GlobalFonts.GUIFontSmall);
                        loc += 18;
                    }
                }

                game.DrawOutlinedString("X for page " + (this.creditPage == 1? "2 (Audio credits)" : "1"),
                    new Vector2(100, BaseGame.GameWindowHeight - 30), Color.DarkGreen, Color.Black);
                
                // The prompt names A when a controller was used last and mouselook is off,
                // otherwise B; Update accepts either to close.
                if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                {
                    game.DrawOutlinedString("A to return to Options", new Vector2(550, BaseGame.GameWindowHeight - 40), Color.DarkGreen, Color.Black);
                }
                else
                {
                    game.DrawOutlinedString("B to return to Options", new Vector2(550, BaseGame.GameWindowHeight - 40), Color.DarkGreen, Color.Black);
                }
            }
            else
            {
                // Controls are drawn in list order with the headings font.
                for (int i = 0; i < this.controls.Count; ++i)
                {
                    this.controls[i].Draw(game, GlobalFonts.HeadingsFont);
                }

                GameStatePlayGame.DrawTickerTapeStats(game);
            }
        }
    }
}
