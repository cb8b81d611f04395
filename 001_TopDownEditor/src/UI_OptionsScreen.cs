/*
 * Builds and runs the in-game pause menu: a main page of buttons that opens sub-pages for options,
 * credits, controls, keybindings, stats, log and changelog. The page being shown is held in
 * currentPage, which Update, Draw and HandleEscape all use to choose what to run. The constructor
 * attaches a handler to each control's event, fills the controls list for the main page and the
 * options list for the options page, then lays everything out through ResolutionChange. The option
 * handlers push checkbox, toggle and slider values into game-wide settings such as ConfigSetup,
 * SoundEffect.MasterVolume and the GameStatePlayGame audio objects. Getters and setters let other
 * code read and restore those settings, and the per-frame update loops stop early when a handler
 * clears ProcessMoreControls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TopDownEditor
{
    /// <summary>
    /// Derives from UI_ScreenBase, which supplies CommonUpdate, buttonDownOnUI, IsExitKeyPressed
    /// and VERSION_NUMBER as used below; null is passed to the base constructor.
    /// </summary>
    public class UI_OptionsScreen : UI_ScreenBase
    {
        /// <summary>
        /// Static, so one music level is shared by every instance of this screen. The change
        /// handlers and getters divide its Value by 100, so 20 becomes 0.2.
        /// </summary>
        public static IntVariable musicvolumeVariable = new IntVariable(20, 0, 100, 1, "Music {0}");
        /// <summary>
        /// Shared in the same way as the music level. AmbientVolume_Changed divides it by 100 for
        /// the day and night loops and scales it by a further 0.1 for the mine loop.
        /// </summary>
        public static IntVariable ambientvolumeVariable = new IntVariable(20, 0, 100, 1, "Ambient {0}");
        /// <summary>
        /// Chooses which page Update, Draw and HandleEscape serve. It starts as MAIN, which is the
        /// enum's first value and so the field's default.
        /// </summary>
        private UI_OptionsScreen.OptionsScreenPage currentPage;
        /// <summary>
        /// The three sliders are created in the constructor body, after the field initializers have
        /// run; ResolutionChange checks volumeSlider for null before it positions all three.
        /// </summary>
        private GUIControlSlider volumeSlider;
        private GUIControlSlider musicVolumeSlider;
        private GUIControlSlider ambientvolumeSlider;
        /// <summary>
        /// Invoked by the restart button when it is set; if it is left null, the button only plays
        /// the tick sound.
        /// </summary>
        public Action RestartAction;
        /// <summary>
        /// Option 0 of the toggle is Click and option 1 is Hold, so true selects Click. If
        /// SetSelected raises selectedChanged, ChangedGamepadClickHoldToggle writes the same value
        /// back to ConfigSetup.
        /// </summary>
        internal void SetClickForGamepad(bool useClickForGamepad)
        {
            gamepadInteractClickHoldToggle.SetSelected(useClickForGamepad ? 0 : 1);
        }

        /// <summary>
        /// Same Click/Hold mapping as the gamepad setter, applied to the keyboard-and-mouse toggle.
        /// </summary>
        internal void SetClickForKBM(bool useClickForKBM)
        {
            kbmInteractClickHoldToggle.SetSelected(useClickForKBM ? 0 : 1);
        }

        /// <summary>
        /// Reads and writes the checkbox directly, so a loaded setting and the player clicking the
        /// box change the same state.
        /// </summary>
        public bool SmoothCameraFollow
        {
            get
            {
                return this.smoothCameraCB.Checked;
            }
            set
            {
                this.smoothCameraCB.Checked = value;
            }
        }

        /// <summary>
        /// Setting this only ticks the box. VSyncChanged, which is subscribed to the checkbox's
        /// EnabledChanged, is what calls SetVsyncMode on the game.
        /// </summary>
        public bool VSync
        {
            get
            {
                return this.vsyncCB.Checked;
            }
            set
            {
                this.vsyncCB.Checked = value;
            }
        }

        /// <summary>
        /// The invert flags are read-only here and are set through SetInverseX, SetInverseY and
        /// SetInverseHotbar further down; ShowTooltips has no setter in this class.
        /// </summary>
        public bool InvertX
        {
            get
            {
                return this.inverseXCheckbox.Checked;
            }
        }

        public bool InvertY
        {
            get
            {
                return this.inverseYCheckbox.Checked;
            }
        }

        public bool InvertHotbarScroll
        {
            get
            {
                return this.inverseHotbarScrollCheckbox.Checked;
            }
        }

        public bool ShowTooltips
        {
            get
            {
                return this.tooltipsCheckbox.Checked;
            }
        }

        /// <summary>
        /// Recomputed on every read, so it follows the current window height, 30 pixels up from the
        /// bottom. SetTooltip receives a copy of the Vector2 struct, so each tooltip keeps the
        /// position taken when the constructor ran.
        /// </summary>
        private Vector2 tipLocation
        {
            get
            {
                return new Vector2(150f, BaseGame.GameWindowHeight - 30);
            }
        }

        /// <summary>
        /// Order matters here. Handlers are attached before the initial Checked values are written,
        /// the order of the options list is the top-to-bottom order that RefreshOptionList lays
        /// out, and ResolutionChange runs last.
        /// </summary>
        public UI_OptionsScreen() : base(null)
        {
            changelogButton.Clicked += new GUIControlButton.EventHandler(Log_Clicked);
            logButton.Clicked += new GUIControlButton.EventHandler(LogButton_Clicked);
            resumeButton.Clicked += new GUIControlButton.EventHandler(ResumeButton_Clicked);
            restartButton.Clicked += new GUIControlButton.EventHandler(RestartButton_Clicked);
            quitButton.Clicked += new GUIControlButton.EventHandler(QuitButton_Clicked);
            unstuckButton.Clicked += new GUIControlButton.EventHandler(UnstuckButton_Clicked);
            discordButton.Clicked += new GUIControlButton.EventHandler(DiscordButton_Clicked);
            twitterButton.Clicked += new GUIControlButton.EventHandler(TwitterButton_Clicked);
            ailogButton.Clicked += new GUIControlButton.EventHandler(AILogButton_Clicked);
            backButton.Clicked += new GUIControlButton.EventHandler(Back_Clicked);
            prevButton.Clicked += new GUIControlButton.EventHandler(Prev_Clicked);
            nextButton.Clicked += new GUIControlButton.EventHandler(Next_Clicked);
            // Subscribed before Checked is seeded from the real window state. FullScreen_Changed
            // only toggles when the box and the window disagree, so seeding the box cannot flip
            // the window.
            fullscreenCheckbox.EnabledChanged += new Action(FullScreen_Changed);
            fullscreenCheckbox.Checked = BaseGame.IsFullScreen();
            defaultRunCheckbox.EnabledChanged += new Action(DefaultRun_Changed);
            // Seeded from PlayerEntity.DefaultToRun; if this raises DefaultRun_Changed, the
            // handler writes the same value back.
            defaultRunCheckbox.Checked = PlayerEntity.DefaultToRun;
            defaultRunCheckbox.SetTooltip("Holding the run key will walk when on", tipLocation);
            toolbarToggleCheckbox.EnabledChanged += new Action(Toolbar_Changed);
            toolbarToggleCheckbox.SetTooltip("Only usable with mouse and keyboard controls", tipLocation);
            vsyncCB.EnabledChanged += new Action(VSyncChanged);
            vsyncCB.SetTooltip("Toggles VSync (note local PC settings may override this)", tipLocation);
            smoothCameraCB.SetTooltip("Toggles the camera smoothly following the player with a little delay", tipLocation);
            inverseXCheckbox.SetTooltip("Switches X axis in gifting and radial menus", tipLocation);
            inverseYCheckbox.SetTooltip("Switches Y axis in radial menus", tipLocation);
            inverseHotbarScrollCheckbox.SetTooltip("Switches hotbar scrolling direction for mousewheel", tipLocation);
            tooltipsCheckbox.SetTooltip("Switches the HUD tooltips for the current active item on or off", tipLocation);
            musicToggleCheckbox.EnabledChanged += new Action(ToggleMusic_Changed);
            musicToggleCheckbox.SetTooltip("Switches music on or off", tipLocation);
            feedbackNoteButton.Clicked += new GUIControlButton.EventHandler(FeedbackNote_Clicked);
            creditsButton.Clicked += new GUIControlButton.EventHandler(Credits_Clicked);
            keysButton.Clicked += new GUIControlButton.EventHandler(Keys_Clicked);
            optionsButton.Clicked += new GUIControlButton.EventHandler(Options_Clicked);
            keybindingsButton.Clicked += new GUIControlButton.EventHandler(Keybindings_Clicked);
            statsButton.Clicked += new GUIControlButton.EventHandler(Stats_Clicked);
            // All three sliders start with the same placeholder rectangle. ResolutionChange and
            // RefreshOptionList then give each one its real place and slider area.
            volumeSlider = new GUIControlSlider(new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), 50, "Volume", volumeVariable, true);
            volumeSlider.ValueChanged += new Action(Volume_Changed);
            // Only the SFX slider has a click handler, and that handler plays the tick sound.
            volumeSlider.Clicked += new GUIControlSlider.EventHandler(VolumeSlider_Clicked);
            volumeSlider.SetSprite(552, false);
            musicVolumeSlider = new GUIControlSlider(new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), 50, "Music Volume", musicvolumeVariable, true);
            musicVolumeSlider.ValueChanged += new Action(MusicVolume_Changed);
            musicVolumeSlider.SetSprite(552, false);
            ambientvolumeSlider = new GUIControlSlider(new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), 50, "Ambient Volume", ambientvolumeVariable, true);
            ambientvolumeSlider.ValueChanged += new Action(AmbientVolume_Changed);
            ambientvolumeSlider.SetSprite(552, false);
            hideUICheckbox.EnabledChanged += new Action(HideUI_Changed);
            hideUICheckbox.SetTooltip("Hides the UI for a tougher challenge or maybe just for screenshots.", tipLocation);
            pixelFontCheckbox.EnabledChanged += new Action(PixelFont_Changed);
            pixelFontCheckbox.SetTooltip("Sets a pixel font for a clearer font.  In testing so might not affect all text", tipLocation);
            flipPrimaryActionCheckbox.EnabledChanged += new Action(FlipPrimaryAction_Changed);
            flipPrimaryActionCheckbox.SetTooltip("Flipped makes Right the primary mouse button instead of Left", tipLocation);
            // Assigned with = rather than +=, so this replaces any handler already set on
            // selectedChanged.
            kbmInteractClickHoldToggle.selectedChanged = new Action(ChangedKBMClickHoldToggle);
            kbmInteractClickHoldToggle.SetTooltip("Set whether interact requires click or hold to activate on KBM", tipLocation);
            gamepadInteractClickHoldToggle.selectedChanged = new Action(ChangedGamepadClickHoldToggle);
            gamepadInteractClickHoldToggle.SetTooltip("Set whether interact requires click or hold to activate on Gamepad", tipLocation);
            // When debug is enabled, the feedback note button is added to controls before any
            // other button, so it is updated and drawn first on the main page.
            if (BaseGame.IsDebugEnabled)
            {
                controls.Add(feedbackNoteButton);
            }
            // Heading labels are part of options, so each takes a row in RefreshOptionList and is
            // updated and drawn like the other entries.
            options.Add(new GUIControlLabel(new Rectangle(0, 0, 100, 100), "Graphics", TextStyleEnum.HEADING));
            options.Add(fullscreenCheckbox);
            options.Add(pixelFontCheckbox);
            options.Add(new GUIControlLabel(new Rectangle(0, 0, 100, 100), "Gameplay", TextStyleEnum.HEADING));
            options.Add(defaultRunCheckbox);
            options.Add(toolbarToggleCheckbox);
            options.Add(smoothCameraCB);
            options.Add(vsyncCB);
            options.Add(inverseXCheckbox);
            options.Add(inverseYCheckbox);
            options.Add(inverseHotbarScrollCheckbox);
            options.Add(tooltipsCheckbox);
            options.Add(flipPrimaryActionCheckbox);
            // backButton is in options so that it is updated with the page, but RefreshOptionList
            // skips it when stacking rows and pins it to the bottom right.
            options.Add(backButton);
            options.Add(kbmInteractClickHoldToggle);
            options.Add(gamepadInteractClickHoldToggle);
            options.Add(hideUICheckbox);
            options.Add(new GUIControlLabel(new Rectangle(0, 0, 100, 100), "Audio", TextStyleEnum.HEADING));
            options.Add(musicToggleCheckbox);
            options.Add(musicVolumeSlider);
            options.Add(ambientvolumeSlider);
            options.Add(volumeSlider);
            // The main page has no back entry; gamepad Back or B resumes the game instead (see
            // MainPageUpdate).
            controls.Add(logButton);
            controls.Add(changelogButton);
            controls.Add(discordButton);
            controls.Add(twitterButton);
            controls.Add(unstuckButton);
            controls.Add(optionsButton);
            controls.Add(keysButton);
            controls.Add(keybindingsButton);
            controls.Add(statsButton);
            controls.Add(creditsButton);
            controls.Add(resumeButton);
            controls.Add(quitButton);
            controls.Add(restartButton);
            // Runs last, once every control exists and both lists are filled, so RefreshOptionList
            // can lay out the option rows and the slider areas.
            ResolutionChange();
        }

        private void VSyncChanged()
        {
            // Passes the box's state, read through the VSync property, to the game each time the
            // box changes.
            Program.ActiveGame.SetVsyncMode(VSync);
        }

        private void VolumeSlider_Clicked(object sender, EventArgs e)
        {
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Both link buttons hand a fixed link to Process.Start and leave the current page
        /// unchanged.
        /// </summary>
        private void TwitterButton_Clicked(object sender)
        {
            Process.Start("https://social.example/game");
        }

        private void DiscordButton_Clicked(object sender)
        {
            Process.Start("https://chat.example/community");
        }

        /// <summary>
        /// Switches to the keybindings page; Setup runs each time the page is entered, before that
        /// page's first Update.
        /// </summary>
        private void Keybindings_Clicked(object sender)
        {
            currentPage = OptionsScreenPage.KEYBINDINGS;
            ui_Keybindings.Setup();
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// InitForUse runs each time the page is entered, as it does for the log and changelog
        /// pages.
        /// </summary>
        private void Stats_Clicked(object sender)
        {
            currentPage = OptionsScreenPage.STATS;
            ui_Stats.InitForUse();
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        private void Log_Clicked(object sender)
        {
            currentPage = OptionsScreenPage.CHANGELOG;
            ui_Changelog.InitForUse();
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Moves the player to the level link flagged ValidNPCExit that is closest, by
        /// straight-line distance, to the player's centre. Nothing happens when there is no such
        /// link or when the player is not in FreeMove.
        /// </summary>
        private void UnstuckButton_Clicked(object sender)
        {
            ScriptObject_LevelExit scriptObject_LevelExit = null;
            for (int i = 0; i < GameStatePlayGame.Overview.mouseoverMap.LevelLinks.Count; i++)
            {
                // The comparison is strict, so when two exits are the same distance away, the one
                // earlier in LevelLinks is kept. For example, exits at distances 300, 120 and 120
                // pick the second one.
                if (GameStatePlayGame.Overview.mouseoverMap.LevelLinks[i].ValidNPCExit && (scriptObject_LevelExit == null || Vector2.Distance(GameStatePlayGame.Overview.mouseoverMap.LevelLinks[i].StartPoint.ToVector2(), GameStatePlayGame.player.MovementComp.Centre) < Vector2.Distance(scriptObject_LevelExit.StartPoint.ToVector2(), GameStatePlayGame.player.MovementComp.Centre)))
                {
                    scriptObject_LevelExit = GameStatePlayGame.Overview.mouseoverMap.LevelLinks[i];
                }
            }
            if (scriptObject_LevelExit != null && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
            {
                // The player is placed at the exit's StartPoint; setting CameraOffset to zero then
                // clears any camera offset at the new spot.
                GameStatePlayGame.player.MovementComp.SetPosition(scriptObject_LevelExit.StartPoint.X, scriptObject_LevelExit.StartPoint.Y, false, true, false);
                GameStatePlayGame.player.MovementComp.CameraOffset = Point.Zero;
            }
        }

        internal bool GetSmoothCameraFollowState()
        {
            return SmoothCameraFollow;
        }

        /// <summary>
        /// Cleanup on the player's controls panel runs each time the page is entered; KeysUpdate
        /// returns to MAIN once that panel reports Finished.
        /// </summary>
        private void Keys_Clicked(object sender)
        {
            currentPage = OptionsScreenPage.CONTROLS;
            GameStatePlayGame.player.ui_Controls.Cleanup();
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        private void LogButton_Clicked(object sender)
        {
            currentPage = OptionsScreenPage.LOG;
            ui_Log.InitForUse();
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Each save is named from the local time down to the second, so saves made at least a
        /// second apart get different names and sort by time.
        /// </summary>
        private void AILogButton_Clicked(object sender)
        {
            AILogManager.Save("AILog_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Option 0 is Click, so choosing Hold (option 1) stores false.
        /// </summary>
        private void ChangedKBMClickHoldToggle()
        {
            ConfigSetup.UseClickForKBM = kbmInteractClickHoldToggle.GetCurrentOption() == 0;
        }

        private void ChangedGamepadClickHoldToggle()
        {
            ConfigSetup.UseClickForGamepad = gamepadInteractClickHoldToggle.GetCurrentOption() == 0;
        }

        /// <summary>
        /// Sets the checkbox on the log page; this class never reads it back.
        /// </summary>
        internal void AutosaveLog(bool autosaveLogOnExit)
        {
            ui_Log.logAutosaveToggleCheckbox.Checked = autosaveLogOnExit;
        }

        /// <summary>
        /// The checkbox is inverted: when it is checked, the game's UI is not drawn.
        /// </summary>
        private void HideUI_Changed()
        {
            GameStatePlayGame.DrawUI = !hideUICheckbox.Checked;
        }

        /// <summary>
        /// Swaps only the styles that use one of the two fonts. When checked, GUIFont styles become
        /// CleanPixelFont; when unchecked, CleanPixelFont styles go back to GUIFont. Styles in any
        /// other font are left alone, and running this twice gives the same result.
        /// </summary>
        private void PixelFont_Changed()
        {
            for (int i = 0; i < TextStyleManager.NormalStyles.Count; i++)
            {
                if (TextStyleManager.NormalStyles[i].Font == GlobalFonts.CleanPixelFont && !pixelFontCheckbox.Checked)
                {
                    TextStyleManager.NormalStyles[i].SetFont(GlobalFonts.GUIFont);
                }
                else if (TextStyleManager.NormalStyles[i].Font == GlobalFonts.GUIFont && pixelFontCheckbox.Checked)
                {
                    TextStyleManager.NormalStyles[i].SetFont(GlobalFonts.CleanPixelFont);
                }
            }
            ConfigSetup.PixelFont = pixelFontCheckbox.Checked;
        }

        private void FlipPrimaryAction_Changed()
        {
            // Inverted: a checked box stores false for IsLeftPrimary.
            ConfigSetup.IsLeftPrimary = !flipPrimaryActionCheckbox.Checked;
        }

        private void FeedbackNote_Clicked(object sender)
        {
            GameStatePlayGame.SwitchToFeedbackMode();
        }

        /// <summary>
        /// Writes a static flag on ButtonSlots, so the choice applies everywhere ButtonSlots reads
        /// it.
        /// </summary>
        private void Toolbar_Changed()
        {
            ButtonSlots.USE_PC_MAPPINGS = toolbarToggleCheckbox.Checked;
        }

        /// <summary>
        /// There are two credit pages, and Next and Prev both flip creditPage between 1 and 2, so
        /// from either page each button leads to the other.
        /// </summary>
        private void Next_Clicked(object sender)
        {
            creditPage = ((creditPage == 1) ? 2 : 1);
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        private void Prev_Clicked(object sender)
        {
            creditPage = ((creditPage == 1) ? 2 : 1);
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        private void Back_Clicked(object sender)
        {
            SoundManager.PlaySound("UITick", 1f, 0f, false);
            currentPage = OptionsScreenPage.MAIN;
        }

        /// <summary>
        /// Acts only when main music exists. When the box is checked, the slider level is applied,
        /// so 40 gives 0.4. When unchecked, the volume is set to 0 and the music variable is also
        /// zeroed, so ticking the box again applies a level of 0 until the slider is raised.
        /// </summary>
        private void ToggleMusic_Changed()
        {
            if (GameStatePlayGame.music != null)
            {
                GameStatePlayGame.music.SetVolume(musicToggleCheckbox.Checked ? (musicvolumeVariable.Value / 100f) : 0f);
                if (!musicToggleCheckbox.Checked)
                {
                    musicvolumeVariable.Value = 0;
                }
            }
        }

        /// <summary>
        /// Writes the static PlayerEntity.DefaultToRun; per the tooltip, when this is on, holding
        /// the run key walks instead.
        /// </summary>
        private void DefaultRun_Changed()
        {
            PlayerEntity.DefaultToRun = defaultRunCheckbox.Checked;
        }

        private void Credits_Clicked(object sender)
        {
            currentPage = OptionsScreenPage.CREDITS;
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Lays out the option rows again each time the page is entered, so they match the current
        /// window.
        /// </summary>
        private void Options_Clicked(object sender)
        {
            currentPage = OptionsScreenPage.OPTIONS;
            RefreshOptionList();
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Applies the medium preset and the 16:9 layout, then clears ProcessMoreControls so the
        /// control loop stops for this frame once the layout has changed.
        /// </summary>
        private void Ratio169_Clicked(object sender)
        {
            Program.ActiveGame.SetResolution(ResolutionPresets.Medium, false, false, false);
            UIPositionManager.ChangeRatio(Ratio.R16_9);
            ProcessMoreControls = false;
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Counterpart to Ratio169_Clicked, for the low preset and the 4:3 layout.
        /// </summary>
        private void Ratio43_Clicked(object sender)
        {
            Program.ActiveGame.SetResolution(ResolutionPresets.Low, false, false, false);
            ProcessMoreControls = false;
            UIPositionManager.ChangeRatio(Ratio.R4_3);
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Maps the 0 to 100 level onto SoundEffect.MasterVolume, which scales every SoundEffect;
        /// 80 gives 0.8 and 0 gives silence.
        /// </summary>
        private void Volume_Changed()
        {
            if (volumeVariable.Value == 0)
            {
                SoundEffect.MasterVolume = 0f;
                return;
            }
            SoundEffect.MasterVolume = volumeVariable.Value / 100f;
        }

        /// <summary>
        /// Each ambient object is set only if it exists. The day and night loops get value/100, and
        /// the mine loop gets a tenth of that, so a level of 50 gives 0.5 and 0.05.
        /// </summary>
        private void AmbientVolume_Changed()
        {
            if (GameStatePlayGame.ambient != null)
            {
                GameStatePlayGame.ambient.Volume = ambientvolumeVariable.Value / 100f;
            }
            if (GameStatePlayGame.nightAmbient != null)
            {
                GameStatePlayGame.nightAmbient.Volume = ambientvolumeVariable.Value / 100f;
            }
            if (GameStatePlayGame.mineAmbient != null)
            {
                GameStatePlayGame.mineAmbient.SetVolume(ambientvolumeVariable.Value / 100f * 0.1f);
            }
        }

        /// <summary>
        /// A non-zero level ticks the music box again through SilentSet, but only when main music
        /// exists. The temporary and title tracks then get the same value/100, each only if
        /// present.
        /// </summary>
        private void MusicVolume_Changed()
        {
            if (GameStatePlayGame.music != null)
            {
                if (musicvolumeVariable.Value != 0)
                {
                    musicToggleCheckbox.SilentSet(true, false);
                }
                GameStatePlayGame.music.SetVolume(musicvolumeVariable.Value / 100f);
            }
            if (GameStatePlayGame.tempMusic != null)
            {
                GameStatePlayGame.tempMusic.SetVolume(musicvolumeVariable.Value / 100f);
            }
            if (GameStatePlayGame.TitleSound != null)
            {
                GameStatePlayGame.TitleSound.SetVolume(musicvolumeVariable.Value / 100f);
            }
        }

        /// <summary>
        /// Returns the level as a fraction from 0 to 1, so 20 gives 0.2; the zero branch returns
        /// the same 0 the division would give.
        /// </summary>
        internal float GetMusicVolume()
        {
            if (musicvolumeVariable.Value == 0)
            {
                return 0f;
            }
            return musicvolumeVariable.Value / 100f;
        }

        /// <summary>
        /// Same conversion for the SFX level, for example 80 gives 0.8.
        /// </summary>
        internal float GetVolume()
        {
            if (volumeVariable.Value == 0)
            {
                return 0f;
            }
            return volumeVariable.Value / 100f;
        }

        /// <summary>
        /// Same conversion for the shared ambient level.
        /// </summary>
        internal float GetAmbientVolume()
        {
            if (ambientvolumeVariable.Value == 0)
            {
                return 0f;
            }
            return ambientvolumeVariable.Value / 100f;
        }

        /// <summary>
        /// Acts only when the box and the real window state differ. After the toggle, Checked is
        /// read back from the window, so the box always ends up showing the real state. Clearing
        /// ProcessMoreControls then stops the options loop after this control for the frame,
        /// because the window may have changed size.
        /// </summary>
        private void FullScreen_Changed()
        {
            if ((BaseGame.IsFullScreen() && !fullscreenCheckbox.Checked) || (!BaseGame.IsFullScreen() && fullscreenCheckbox.Checked))
            {
                Program.ActiveGame.ToggleFullscreen();
                fullscreenCheckbox.Checked = BaseGame.IsFullScreen();
                ProcessMoreControls = false;
                SoundManager.PlaySound("UITick", 1f, 0f, false);
            }
        }

        /// <summary>
        /// QuitGame runs only if the answer is yes, and the no action is null. The tick plays as
        /// soon as the question is asked, before any answer is given.
        /// </summary>
        private void QuitButton_Clicked(object sender)
        {
            AskYesNoQuestion.AskQuestion("QUIT_QUESTION", new Action(GameStatePlayGame.QuitGame), null);
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        private void RestartButton_Clicked(object sender)
        {
            if (RestartAction != null)
            {
                RestartAction();
            }
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// The tick plays after the game has been resumed.
        /// </summary>
        private void ResumeButton_Clicked(object sender)
        {
            GameStatePlayGame.ResumeGame();
            SoundManager.PlaySound("UITick", 1f, 0f, false);
        }

        /// <summary>
        /// Runs once per frame while the screen is active: the base's common update, a visible
        /// cursor and a blurred background, then the current page's own update. The log,
        /// keybindings, stats and changelog pages use BackButtonCheck; the main, options and
        /// credits pages handle leaving in their own update methods.
        /// </summary>
        internal override void Update()
        {
            base.CommonUpdate();
            BaseGame.ShowMouseCursor = true;
            BaseGame.EnableBlur = true;
            // Highlights the ratio button that matches the camera width, 800 for 4:3 and 960 for
            // 16:9; at any other width both buttons stay brown.
            ratio43Button.SetColor(BaseGame.CameraWindowRect.Width == 800 ? Color.White : Color.SaddleBrown);
            ratio169Button.SetColor(BaseGame.CameraWindowRect.Width == 960 ? Color.White : Color.SaddleBrown);
            switch (currentPage)
            {
                case OptionsScreenPage.MAIN:
                    MainPageUpdate();
                    return;
                case OptionsScreenPage.CREDITS:
                    CreditPageUpdate();
                    return;
                case OptionsScreenPage.OPTIONS:
                    OptionPageUpdate();
                    return;
                case OptionsScreenPage.LOG:
                    ui_Log.Update();
                    BackButtonCheck();
                    return;
                case OptionsScreenPage.CONTROLS:
                    KeysUpdate();
                    return;
                case OptionsScreenPage.KEYBINDINGS:
                    ui_Keybindings.Update();
                    BackButtonCheck();
                    return;
                case OptionsScreenPage.STATS:
                    ui_Stats.Update();
                    BackButtonCheck();
                    return;
                case OptionsScreenPage.CHANGELOG:
                    ui_Changelog.Update();
                    BackButtonCheck();
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Gamepad Back or B takes a sub-page back to MAIN with a tick sound.
        /// </summary>
        private void BackButtonCheck()
        {
            if (BaseGame.WasButtonPressed(Buttons.Back) || BaseGame.WasButtonPressed(Buttons.B))
            {
                currentPage = OptionsScreenPage.MAIN;
                SoundManager.PlaySound("UITick", 1f, 0f, false);
            }
        }

        /// <summary>
        /// The controls panel decides when it is finished; this method checks Finished right after
        /// that panel's update, in the same frame.
        /// </summary>
        private void KeysUpdate()
        {
            GameStatePlayGame.player.ui_Controls.Update();
            if (GameStatePlayGame.player.ui_Controls.Finished)
            {
                currentPage = OptionsScreenPage.MAIN;
            }
        }

        /// <summary>
        /// Updates the option entries in list order. If a control's handler clears
        /// ProcessMoreControls, the loop sets it back to true and breaks, so the later controls are
        /// skipped this frame. For example, toggling fullscreen stops the loop before pixel font
        /// and every entry below it.
        /// </summary>
        private void OptionPageUpdate()
        {
            foreach (GUIControlBase guicontrolBase in options)
            {
                guicontrolBase.Update();
                if (ProcessMoreControls)
                {
                    continue;
                }
                ProcessMoreControls = true;
                break;
            }
            // Leaves the page only when buttonDownOnUI and the base's exit-key test both hold.
            if (buttonDownOnUI && IsExitKeyPressed())
            {
                currentPage = OptionsScreenPage.MAIN;
                SoundManager.PlaySound("UITick", 1f, 0f, false);
            }
        }

        /// <summary>
        /// Uses the same early stop as OptionPageUpdate, over the main-page buttons. Here, gamepad
        /// Back or B resumes the game instead of changing page.
        /// </summary>
        private void MainPageUpdate()
        {
            foreach (GUIControlBase guicontrolBase in controls)
            {
                guicontrolBase.Update();
                if (ProcessMoreControls)
                {
                    continue;
                }
                ProcessMoreControls = true;
                break;
            }
            if (BaseGame.WasButtonPressed(Buttons.Back) || BaseGame.WasButtonPressed(Buttons.B))
            {
                GameStatePlayGame.ResumeGame();
                SoundManager.PlaySound("UITick", 1f, 0f, false);
            }
        }

        /// <summary>
        /// On MAIN this resumes the game, with the tick sound. On the keybindings page, the panel
        /// sees escape first: if it returns true the page stays, and if false the screen returns to
        /// MAIN. Any other page goes straight to MAIN without a sound.
        /// </summary>
        internal void HandleEscape()
        {
            switch (currentPage)
            {
                case OptionsScreenPage.MAIN:
                    ResumeButton_Clicked(null);
                    return;
                case OptionsScreenPage.KEYBINDINGS:
                    if (!ui_Keybindings.HandleEscape())
                    {
                        currentPage = OptionsScreenPage.MAIN;
                        return;
                    }
                    break;
                default:
                    currentPage = OptionsScreenPage.MAIN;
                    break;
            }
        }

        /// <summary>
        /// The exit test runs before the buttons update, so a press that leaves the page still lets
        /// all three buttons update this frame.
        /// </summary>
        private void CreditPageUpdate()
        {
            if (buttonDownOnUI && IsExitKeyPressed())
            {
                SoundManager.PlaySound("UITick", 1f, 0f, false);
                currentPage = OptionsScreenPage.MAIN;
            }
            backButton.Update();
            prevButton.Update();
            nextButton.Update();
        }

        /// <summary>
        /// Recomputes sizes from the window. For a window 720 pixels high, BUTTON_HEIGHT is 72 and
        /// a row is 72 + 7 = 79, so the restart button sits at y 5 + 79 * 6 = 479, centred
        /// horizontally using its quarter-window width.
        /// </summary>
        internal override void ResolutionChange()
        {
            BUTTON_HEIGHT = BaseGame.GameWindowHeight / 10;
            int rowHeight = BUTTON_HEIGHT + BaseGame.GameWindowHeight / 100;
            // Skips the three sliders while they are still null, then positions each from its
            // UIPositionManager rect.
            if (volumeSlider != null)
            {
                volumeSlider.UpdatePosition(UIPositionManager.OptionsScreenVolume.OnScreenRect);
                musicVolumeSlider.UpdatePosition(UIPositionManager.OptionsScreenMusicVolume.OnScreenRect);
                ambientvolumeSlider.UpdatePosition(UIPositionManager.OptionsScreenAmbientVolume.OnScreenRect);
            }
            resumeButton.UpdatePosition(UIPositionManager.OptionsScreenResume.OnScreenRect);
            creditsButton.UpdatePosition(UIPositionManager.OptionsScreenCredits.OnScreenRect);
            optionsButton.UpdatePosition(UIPositionManager.OptionsScreenOptions.OnScreenRect);
            keysButton.UpdatePosition(UIPositionManager.OptionsScreenKeys.OnScreenRect);
            keybindingsButton.UpdatePosition(UIPositionManager.OptionsScreenKeybindings.OnScreenRect);
            statsButton.UpdatePosition(UIPositionManager.OptionsScreenStats.OnScreenRect);
            logButton.UpdatePosition(UIPositionManager.OptionsScreenLog.OnScreenRect);
            discordButton.UpdatePosition(UIPositionManager.OptionsScreenDiscord.OnScreenRect);
            twitterButton.UpdatePosition(UIPositionManager.OptionsScreenTwitter.OnScreenRect);
            changelogButton.UpdatePosition(UIPositionManager.OptionsScreenChangelog.OnScreenRect);
            unstuckButton.UpdatePosition(UIPositionManager.OptionsScreenUnstuck.OnScreenRect);
            quitButton.UpdatePosition(UIPositionManager.OptionsScreenQuit.OnScreenRect);
            inverseXCheckbox.UpdatePosition(UIPositionManager.OptionsScreenInverseXCheck.OnScreenRect);
            inverseYCheckbox.UpdatePosition(UIPositionManager.OptionsScreenInverseYCheck.OnScreenRect);
            inverseHotbarScrollCheckbox.UpdatePosition(UIPositionManager.OptionsScreenInverseHotbar.OnScreenRect);
            tooltipsCheckbox.UpdatePosition(UIPositionManager.OptionsScreenTooltip.OnScreenRect);
            defaultRunCheckbox.UpdatePosition(UIPositionManager.OptionsScreenDefaultRunOption.OnScreenRect);
            pixelFontCheckbox.UpdatePosition(UIPositionManager.OptionsScreenPixelFontOption.OnScreenRect);
            ailogButton.UpdatePosition(UIPositionManager.OptionsScreenAILog.OnScreenRect);
            // The restart and feedback buttons are sized from the window width and BUTTON_HEIGHT,
            // not from UIPositionManager rects.
            restartButton.UpdateLocationSize(BaseGame.GameWindowWidth / 4, BUTTON_HEIGHT);
            feedbackNoteButton.UpdateLocationSize(BaseGame.GameWindowWidth / 10, BUTTON_HEIGHT);
            int topY = 5;
            feedbackNoteButton.UpdateLocation(50, topY);
            restartButton.UpdateLocation(BaseGame.GameWindowWidth / 2 - restartButton.Location.Size.X / 2, topY + rowHeight * 6);
            backButton.UpdateLocationSize(BaseGame.GameWindowWidth / 8, 30);
            prevButton.UpdateLocationSize(BaseGame.GameWindowWidth / 8, 30);
            nextButton.UpdateLocationSize(BaseGame.GameWindowWidth / 8, 30);
            // The position given to backButton here is replaced by RefreshOptionList at the end of
            // this method.
            backButton.UpdateLocation(100, BaseGame.GameWindowHeight - 25);
            prevButton.UpdateLocation(300, BaseGame.GameWindowHeight - 25);
            nextButton.UpdateLocation(500, BaseGame.GameWindowHeight - 25);
            // Runs after every rect is set, so the option rows and slider areas use the new size;
            // the keybinding panel then updates its own layout.
            RefreshOptionList();
            ui_Keybindings.ResolutionChange();
        }

        /// <summary>
        /// Stacks every options entry except backButton, starting from the top of the
        /// OptionsScreen_Option rect. Each entry gets that rect's X, width and height, followed by
        /// a 5-pixel gap. If the rect starts at y 100 and each row ends up 40 high, the rows sit at
        /// 100, 145 and 190.
        /// </summary>
        private void RefreshOptionList()
        {
            int y = UIPositionManager.OptionsScreen_Option.OnScreenRect.Y;
            for (int i = 0; i < options.Count; i++)
            {
                if (backButton != options[i])
                {
                    options[i].UpdateLocation(UIPositionManager.OptionsScreen_Option.OnScreenRect.X, y);
                    options[i].UpdateLocationSize(UIPositionManager.OptionsScreen_Option.OnScreenRect.Width, UIPositionManager.OptionsScreen_Option.OnScreenRect.Height);
                    y += options[i].Location.Height + 5;
                }
            }
            // Each slider's draggable area is inset 25 pixels from both sides of its row, so a
            // 600-pixel row gives an area that starts 25 pixels in and is 550 wide. This runs
            // after the rows are placed, because it reads each slider's new Location.
            int sliderInset = 25;
            if (options.Count > 0)
            {
                volumeSlider.SliderArea.X = volumeSlider.Location.X + sliderInset;
                volumeSlider.SliderArea.Width = volumeSlider.Location.Width - sliderInset * 2;
                musicVolumeSlider.SliderArea.X = musicVolumeSlider.Location.X + sliderInset;
                musicVolumeSlider.SliderArea.Width = musicVolumeSlider.Location.Width - sliderInset * 2;
                ambientvolumeSlider.SliderArea.X = ambientvolumeSlider.Location.X + sliderInset;
                ambientvolumeSlider.SliderArea.Width = ambientvolumeSlider.Location.Width - sliderInset * 2;
            }
            // Pinned 200 pixels from the right edge and 80 up from the bottom, outside the stacked
            // rows.
            backButton.UpdateLocation(BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight - 80);
        }

        /// <summary>
        /// Draws the current page. The version appears only on MAIN, while DebugTrackMode's state
        /// labels are drawn on every page.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            switch (currentPage)
            {
                case OptionsScreenPage.MAIN:
                    DrawMain(game);
                    break;
                case OptionsScreenPage.CREDITS:
                    DrawCredits(game);
                    break;
                case OptionsScreenPage.OPTIONS:
                    DrawOptions(game);
                    break;
                case OptionsScreenPage.LOG:
                    ui_Log.Draw(game);
                    break;
                case OptionsScreenPage.CONTROLS:
                    DrawKeys(game);
                    break;
                case OptionsScreenPage.KEYBINDINGS:
                    ui_Keybindings.Draw(game);
                    break;
                case OptionsScreenPage.STATS:
                    ui_Stats.Draw(game);
                    break;
                case OptionsScreenPage.CHANGELOG:
                    ui_Changelog.Draw(game);
                    break;
            }
            if (currentPage == OptionsScreenPage.MAIN)
            {
                DrawVersion(game);
            }
            UI_OptionsScreen.DebugTrackMode(game);
        }

        /// <summary>The build's version, in the bottom right corner of the main page.</summary>
        private void DrawVersion(BaseGame game)
        {
            game.DrawStyledString("v" + VERSION_NUMBER, new Vector2(BaseGame.GameWindowWidth - 10, BaseGame.GameWindowHeight - 30), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
        }

        /// <summary>
        /// Draws one label for each game-state flag that is set, each in a fixed slot at x 10, from
        /// y 10 down to y 310, so a given flag always appears at the same height whatever else is
        /// set.
        /// </summary>
        private static void DebugTrackMode(BaseGame game)
        {
            if (GameStatePlayGame.levelTransitioning)
            {
                game.DrawStyledString("Level Transitioning", new Vector2(10f, 10f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.FeedbackMode)
            {
                game.DrawStyledString("Feedbackmode", new Vector2(10f, 30f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.EndScreen)
            {
                game.DrawStyledString("Feedbackmode", new Vector2(10f, 50f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.StartFairweatherChoices)
            {
                game.DrawStyledString("Fairweather choices", new Vector2(10f, 70f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.FairWeatherIntro)
            {
                game.DrawStyledString("Fairweather intro", new Vector2(10f, 90f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.FairweatherEndOfYear)
            {
                game.DrawStyledString("Fairweather end of year", new Vector2(10f, 110f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.GameScreenEntry)
            {
                game.DrawStyledString("game screen entry", new Vector2(10f, 130f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.GameRestart)
            {
                game.DrawStyledString("game restart", new Vector2(10f, 150f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.GameRestart)
            {
                game.DrawStyledString("game restart", new Vector2(10f, 170f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.TimeOfDaySlider)
            {
                game.DrawStyledString("time of day slider", new Vector2(10f, 190f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.EditUIPositions)
            {
                game.DrawStyledString("edit ui positions", new Vector2(10f, 210f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (GameStatePlayGame.CutsceneMode)
            {
                game.DrawStyledString("cutscene mode", new Vector2(10f, 230f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            // This label also appears while the renderer is drawing the entire map, not only when
            // the dev flag is on.
            if (GameStatePlayGame.ScreenshotDevMode || Program.ActiveGame.renderer.RenderingEntireMap)
            {
                game.DrawStyledString("screenshot mode", new Vector2(10f, 270f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (AskYesNoQuestion.HasQuestion())
            {
                game.DrawStyledString("asking question", new Vector2(10f, 290f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
            if (Command.Active)
            {
                game.DrawStyledString("command active", new Vector2(10f, 310f), TextStyleEnum.BIG_TEXT, TextAlignment.RIGHT, null, 0, 1f);
            }
        }

        private void DrawKeys(BaseGame game)
        {
            GameStatePlayGame.player.ui_Controls.Draw(game);
        }

        /// <summary>
        /// Rows that would sit lower than 10 pixels above the tooltip line are not drawn, which
        /// keeps the tooltip strip clear; with a 720-pixel window the cutoff is y 680. Those rows
        /// are still updated by OptionPageUpdate.
        /// </summary>
        private void DrawOptions(BaseGame game)
        {
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i].Location.Y < tipLocation.Y - 10f)
                {
                    options[i].Draw(game, TextStyleEnum.NORMAL, null);
                }
            }
        }

        /// <summary>
        /// Main-page buttons are drawn in HeadingsFont. While the mouse is over the quit button, a
        /// line about autosaves is drawn centred 20 pixels below it.
        /// </summary>
        private void DrawMain(BaseGame game)
        {
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Draw(game, TextStyleEnum.NORMAL, GlobalFonts.HeadingsFont);
            }
            if (quitButton.Location.Intersects(BaseGame.mouseInput.MousePosition))
            {
                game.DrawStyledString("The game autosaves every morning at 6am.  You will lose any unsaved progess by quitting.", new Vector2(BaseGame.GameWindowWidth / 2, quitButton.Location.Bottom + 20), TextStyleEnum.BIG_TEXT, TextAlignment.CENTRE, null, 0, 1f);
            }
            GameStatePlayGame.DrawTickerTapeStats(game);
        }

        /// <summary>
        /// Fills the window with the dark tile box, then lays out the current credits page from
        /// BookManager.UIText, using entry 2 for page 1 and entry 3 for page 2.
        /// </summary>
        private void DrawCredits(BaseGame game)
        {
            new UI_TileBox(BaseGame.GameWindowRect, GameStatePlayGame.CompleteDarkTileBoxSource).Draw(game);
            game.DrawStyledString("Kynseed Credits", new Vector2(90f, (creditPage == 1) ? 30 : 10), TextStyleEnum.NORMAL, TextAlignment.RIGHT, GlobalFonts.HeadingsFont, 0, 1f);
            int leftX = 70;
            // Page 1 text starts at y 70, below its title at 30; page 2 starts at 32, with its
            // title at 10.
            int currentY = (creditPage == 1) ? 70 : 32;
            int wrapWidth = BaseGame.GameWindowWidth - leftX * 2;
            foreach (string textToDraw in BookManager.UIText[(creditPage == 1) ? 2 : 3].Paragraphs)
            {
                if (creditPage == 1)
                {
                    // Page 1 wraps each paragraph at wrapWidth, then measures the same text to
                    // find how far to move down for the next one.
                    game.DrawStyledString(textToDraw, new Vector2(leftX, currentY), TextStyleEnum.HEADING, TextAlignment.RIGHT, null, wrapWidth, 1f);
                    Vector2 cursorPos = default(Vector2);
                    // The wrap is measured with GUIFont at width wrapWidth, the window width minus
                    // 140 pixels. Blank paragraphs advance 24 pixels plus their height, and others
                    // advance 36 pixels plus their height.
                    BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, textToDraw, wrapWidth, out cursorPos);
                    if (string.IsNullOrWhiteSpace(textToDraw))
                    {
                        currentY += (int)cursorPos.Y + 24;
                    }
                    else
                    {
                        currentY += (int)cursorPos.Y + 36;
                    }
                }
                else
                {
                    // Page 2 draws each entry unwrapped in the small font and moves down a fixed
                    // 18 pixels per entry.
                    game.DrawStyledString(textToDraw, new Vector2(leftX, currentY), TextStyleEnum.HEADING, TextAlignment.RIGHT, GlobalFonts.GUIFontSmall, 0, 1f);
                    currentY += 18;
                }
            }
            // The buttons are drawn after the text, so they sit on top of it.
            backButton.Draw(game, TextStyleEnum.NORMAL, GlobalFonts.HeadingsFont);
            prevButton.Draw(game, TextStyleEnum.NORMAL, GlobalFonts.HeadingsFont);
            nextButton.Draw(game, TextStyleEnum.NORMAL, GlobalFonts.HeadingsFont);
        }

        /// <summary>
        /// Applies the new level at once through Volume_Changed. SetMusicVolume and
        /// SetAmbientVolume, by contrast, only store the value.
        /// </summary>
        internal void SetVolume(int newVal)
        {
            volumeVariable.Value = newVal;
            Volume_Changed();
        }

        /// <summary>
        /// Stores the level only; this method does not call MusicVolume_Changed.
        /// </summary>
        internal void SetMusicVolume(int newVal)
        {
            musicvolumeVariable.Value = newVal;
        }

        internal int GetMusicVolumeInt()
        {
            return musicvolumeVariable.Value;
        }

        internal int GetAmbientVolumeInt()
        {
            return ambientvolumeVariable.Value;
        }

        /// <summary>
        /// Stores the level only; this method does not call AmbientVolume_Changed.
        /// </summary>
        internal void SetAmbientVolume(int newVal)
        {
            ambientvolumeVariable.Value = newVal;
        }

        internal int GetVolumeInt()
        {
            return volumeVariable.Value;
        }

        /// <summary>
        /// Only ticks the box; PlayerEntity.DefaultToRun changes only through DefaultRun_Changed.
        /// </summary>
        internal void SetDefaultToRunOption(bool defaultToRun)
        {
            defaultRunCheckbox.Checked = defaultToRun;
        }

        internal void SetInverseY(bool newState)
        {
            inverseYCheckbox.Checked = newState;
        }

        internal void SetInverseHotbar(bool newState)
        {
            inverseHotbarScrollCheckbox.Checked = newState;
        }

        internal void SetInverseX(bool newState)
        {
            inverseXCheckbox.Checked = newState;
        }

        /// <summary>
        /// All option checkboxes start with a placeholder rectangle based on the window width at
        /// construction; RefreshOptionList later gives each its row.
        /// </summary>
        private GUIControlCheckbox fullscreenCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Fullscreen", true, true, Color.DarkGray, null);

        private GUIControlCheckbox defaultRunCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Default to Run", true, true, Color.DarkGray, null);

        private GUIControlCheckbox hideUICheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Hide UI", false, true, Color.DarkGray, null);

        public GUIControlCheckbox pixelFontCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Pixel Font", false, true, Color.DarkGray, null);

        private GUIControlCheckbox flipPrimaryActionCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Flip Primary Action", false, true, Color.DarkGray, null);

        private GUIControlCheckbox smoothCameraCB = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Smooth Camera Follow", true, true, Color.DarkGray, null);

        private GUIControlCheckbox vsyncCB = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "VSync", true, true, Color.DarkGray, null);

        private GUIControlCheckbox inverseXCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Inverse X axis", false, true, Color.DarkGray, null);

        private GUIControlCheckbox inverseYCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Inverse Y axis", false, true, Color.DarkGray, null);

        private GUIControlCheckbox inverseHotbarScrollCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Inverse Hotbar Scroll", false, true, Color.DarkGray, null);

        private GUIControlCheckbox tooltipsCheckbox = new GUIControlCheckbox(new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Show Active Item Tooltips", true, true, Color.DarkGray, null);

        private GUIControlButton feedbackNoteButton = new GUIControlButton(552, false, new Rectangle(100, 100, BaseGame.GameWindowWidth - 200, 100), "Add Note");

        private GUIControlButton ratio43Button = new GUIControlButton(552, false, new Rectangle(100, 100, BaseGame.GameWindowWidth - 200, 100), "4:3");

        private GUIControlButton ratio169Button = new GUIControlButton(552, false, new Rectangle(100, 100, BaseGame.GameWindowWidth - 200, 100), "16:9");

        private GUIControlButton restartButton = new GUIControlButton(552, false, new Rectangle(100, 300, BaseGame.GameWindowWidth - 200, 100), "Return To Title Screen");

        private GUIControlButton discordButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Discord");

        private GUIControlButton twitterButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Twitter");

        private GUIControlButton logButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Log");

        private GUIControlButton changelogButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Changelog");

        private GUIControlButton unstuckButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Unstick!");

        private GUIControlButton optionsButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Options");

        private GUIControlButton keysButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Controls");

        private GUIControlButton keybindingsButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Keybindings");

        private GUIControlButton statsButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Stats");

        private GUIControlButton creditsButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Credits");

        private GUIControlButton resumeButton = new GUIControlButton(552, false, new Rectangle(100, 100, BaseGame.GameWindowWidth - 200, 100), "Resume");

        private GUIControlButton quitButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Quit");

        private GUIControlButton ailogButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "AI Log");

        /// <summary>
        /// Unlike the static music and ambient levels, this is a per-instance field; Volume_Changed
        /// turns its Value into SoundEffect.MasterVolume.
        /// </summary>
        private IntVariable volumeVariable = new IntVariable(80, 0, 100, 1, "SFX {0}");

        private GUIControlCheckbox toolbarToggleCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "PC Toolbar", true, true, Color.DarkGray, null);

        private GUIControlCheckbox musicToggleCheckbox = new GUIControlCheckbox(new Rectangle(100, 50, BaseGame.GameWindowWidth - 200, 100), "Music", true, true, Color.DarkGray, null);

        /// <summary>
        /// Shared by the options and credits pages, and updated and drawn by each of them.
        /// </summary>
        private GUIControlButton backButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Back");

        private GUIControlButton prevButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Previous");

        private GUIControlButton nextButton = new GUIControlButton(552, false, new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Next");

        /// <summary>
        /// Sub-page panels owned by this screen, each driven from Update and Draw while its page is
        /// current; the controls panel belongs to the player instead.
        /// </summary>
        private UI_Keybinding ui_Keybindings = new UI_Keybinding();

        private UI_Stats ui_Stats = new UI_Stats(null);

        private UI_Log ui_Log = new UI_Log(null);

        private UI_Changelog ui_Changelog = new UI_Changelog(null);

        /// <summary>
        /// Only 1 and 2 ever occur: Next and Prev flip between them, and DrawCredits reads the
        /// value.
        /// </summary>
        private int creditPage = 1;

        /// <summary>
        /// Index 0 is Click and index 1 is Hold, the mapping that ChangedKBMClickHoldToggle and
        /// SetClickForKBM rely on.
        /// </summary>
        private GUIControlToggle kbmInteractClickHoldToggle = new GUIControlToggle(new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "KBM Interact", new List<string>
        {
            "Click",
            "Hold"
        }, 250);

        private GUIControlToggle gamepadInteractClickHoldToggle = new GUIControlToggle(new Rectangle(100, 600, BaseGame.GameWindowWidth - 200, 100), "Gamepad Interact", new List<string>
        {
            "Click",
            "Hold"
        }, 250);

        /// <summary>
        /// Main-page buttons, updated and drawn in the order they were added.
        /// </summary>
        private List<GUIControlBase> controls = new List<GUIControlBase>();

        /// <summary>
        /// Options-page entries in display order, including the headings and backButton.
        /// </summary>
        private List<GUIControlBase> options = new List<GUIControlBase>();

        /// <summary>
        /// Cleared by a handler that changes the window or layout; the update loops then set it
        /// back to true and stop for the frame.
        /// </summary>
        private bool ProcessMoreControls = true;

        /// <summary>
        /// Replaced by a tenth of the window height on each ResolutionChange.
        /// </summary>
        private int BUTTON_HEIGHT = 100;

        /// <summary>
        /// The pages the screen can show; MAIN, the first value, is the default.
        /// </summary>
        private enum OptionsScreenPage
        {
            MAIN,
            CREDITS,
            OPTIONS,
            LOG,
            CONTROLS,
            KEYBINDINGS,
            STATS,
            CHANGELOG
        }
    }
}
