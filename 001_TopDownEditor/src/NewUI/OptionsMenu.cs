/*
 * Builds the pause and title menus, the settings screen and the key remapping screen as stacked UI
 * roots, each added through UIManagerBase.Instance.AddNewRoot and closed through the manager's
 * close requests. Open lays out the main button list and a corner list whose entries depend on
 * titleMode and on whether the bottom root is tagged "TitleScreen". Its Options button calls
 * Options, which builds five tabbed panels whose controls write straight into ConfigSetup,
 * Renderer, UILabel and other static settings, and which saves the config when its root closes.
 * The Control tab opens OpenRemapScreen, which fills three tabs of rows through AddKeybinding and
 * restores defaults through the recursive SetDefaults. DialogueTester loops a sample line so that
 * dialogue speed and text background changes can be seen, and UnstuckButton_Clicked moves the
 * player to the nearest valid level exit.
 */
namespace TopDownEditor.NewUI
{
    using MonoProtoFramework;
    using MonoProtoFramework.Debug;
    using MonoProtoFramework.NewUI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Input;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal static class OptionsMenu
    {
        /// <summary>
        /// Adds a root over the current screen that holds the menu. In titleMode the first button
        /// reads Return instead of Resume, and the Progress, ToTitle, ToDesktop and Unstick entries
        /// are left out.
        /// </summary>
        public static void Open(GameStateBase gameState, bool titleMode)
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true, (UIRoot.SoundSets)0, null);
            root.DimLowerRoots = false;
            // CloseStyles.CloseAll is chosen for cancel, so backing out of this menu asks the
            // manager to close every root rather than only the top one.
            root.CloseOnCancel = UIRoot.CloseStyles.CloseAll;

            // Read once, when the menu opens. The changelog entry is added only when the bottom
            // root's Tag is not "TitleScreen", and this check is separate from the titleMode
            // argument.
            bool titleScreenRoot = root.Manager.BottomRoot.Tag == "TitleScreen";

            // Rows stack in the order of the AddButton calls that follow, so reordering those
            // calls reorders the menu.
            ElementList mainListbox = new ElementList(new UINineSlice(root, UINineSlice.Types.Inventory, UINineSlice.Modes.OuterSizeIsOffset, false, ScrollBar.Styles.Inventory).Align((UIElementBase.Aligns)4), Point.Zero, 192, 4);
            // Resume, or Return on the title, only closes this root through RequestCloseRoot.
            UIButton button = mainListbox.AddButton(TextManager.Get(titleMode ? "UI_Pause_Return" : "UI_Pause_Resume"), new Action(UIManagerBase.Instance.RequestCloseRoot));
            mainListbox.AddButton(TextManager.Get("UI_Pause_HowToPlay"), new Action(Screens.HowToPlay.Open));
            if (!titleMode)
            {
                // Progress requests the close of the pause root before opening the progress
                // screen.
                mainListbox.AddButton(TextManager.Get("UI_Pause_Progress"), delegate
                {
                    UIManagerBase.Instance.RequestCloseRoot();
                    Screens.PlayerProgress.Open();
                });
            }
            mainListbox.AddButton(TextManager.Get("UI_Pause_Options"), delegate
            {
                // Opens the settings root on top of this menu, without the version label.
                Options(false);
            });
            mainListbox.AddButton(TextManager.Get("UI_Pause_Credits"), delegate
            {
                // The credits text comes from BookManager.UIText[2] and is shown in a 320 by 256
                // scrolling pop-up.
                PopUpBoxPrefab.PopUpScrollingText(BookManager.UIText[2].GetWholeText(), null, null, (UIRoot.ClickOutsideActions)2, 320, 256, false, null);
            });
            if (!titleMode)
            {
                mainListbox.AddButton(TextManager.Get("UI_Pause_ToTitle"), delegate
                {
                    // The confirmation gets its own root. Exit closes every root and only then
                    // restarts the game. Cancel closes only the top root, which is the pop-up, so
                    // the pause menu stays open.
                    PopUpBoxPrefab popUpBoxPrefab = new PopUpBoxPrefab(UIManagerBase.Instance.AddNewRoot(false, true, true, (UIRoot.SoundSets)0, null), "UI_Pause_ToTitle_Ask", "UI_Exit", delegate
                    {
                        UIManagerBase.Instance.RequestCloseAllRoots();
                        GameStatePlayGame.RestartGame();
                    }, "UI_Cancel", new Action(UIManagerBase.Instance.RequestCloseRoot), (UIRoot.ClickOutsideActions)1, true, UINineSlice.Types.Message_Generic, null, null);
                });
                mainListbox.AddButton(TextManager.Get("UI_Pause_ToDesktop"), delegate
                {
                    // Same confirmation flow as ToTitle, but Exit ends with
                    // GameStatePlayGame.QuitGame.
                    new PopUpBoxPrefab(UIManagerBase.Instance.AddNewRoot(false, true, true, (UIRoot.SoundSets)0, null), "UI_Pause_ToDesktop_Ask", "UI_Exit", delegate
                    {
                        UIManagerBase.Instance.RequestCloseAllRoots();
                        GameStatePlayGame.QuitGame();
                    }, "UI_Cancel", new Action(UIManagerBase.Instance.RequestCloseRoot), (UIRoot.ClickOutsideActions)1, true, UINineSlice.Types.Message_Generic, null, null);
                 });
            }
            
            // The corner list ignores its parent's position and is placed against the root at
            // offset (-8, 8), with a width of 112.
            ElementList cornerElementList = new ElementList(root, new Point(-8, 8), 112, -1)
            {
                IgnoreParentPosition = true
            }.Align((UIElementBase.Aligns)2) as ElementList;
            if (!titleMode)
            {
                // Unstick moves the player to the nearest valid exit first and then closes the top
                // root.
                cornerElementList.AddButton("Unstick!", delegate
                {
                    UnstuckButton_Clicked(null);
                    root.Manager.RequestCloseRoot();
                });
            }
            // These two entries hand an external link to Process.Start.
            cornerElementList.AddButton("Discord", delegate
            {
                Process.Start("https://www.discord.gg/example-invite");
            });
            cornerElementList.AddButton("Twitter", delegate
            {
                Process.Start("https://twitter.com/ExampleStudio");
            });
            if (!titleScreenRoot)
            {
                cornerElementList.AddButton(TextManager.Get("UI_Pause_Changelog"), delegate
                {
                    Screens.ChangeLog.Open();
                });
            }

            // Shows "v" followed by UI_ScreenBase.VERSION_NUMBER, positioned against the root
            // rather than its parent.
            new UILabel(root, "v" + UI_ScreenBase.VERSION_NUMBER, new Point(-8), (UILabel.TextHAlignments)2, (UILabel.TextVAlignments)0, int.MaxValue, (UILabel.WriteStyles)0, TextStyleEnum.NORMAL, true, null, true)
            {
                IgnoreParentPosition = true
            }.Align((UIElementBase.Aligns)8);
        }
        /// <summary>
        /// Builds the settings root. showVersion only adds the version label. Each checkbox, side
        /// list and slider reads its start value from the current setting and writes back through
        /// its callback as soon as it changes.
        /// </summary>
        public static void Options(bool showVersion)
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true, (UIRoot.SoundSets)0, null);
            // A click outside the panel cancels the root.
            root.ClickOutsideAction = UIRoot.ClickOutsideActions.CancelRoot;
            // Settings change in memory at once, but ConfigSetup.SaveConfig runs only here, when
            // the root closes, so saving happens once per visit rather than on every change.
            root.OnClose += delegate
            {
                ConfigSetup.SaveConfig();
            }; 
            if (showVersion)
            {
                new UILabel(root, "v" + UI_ScreenBase.VERSION_NUMBER, new Point(-8), (UILabel.TextHAlignments)2, (UILabel.TextVAlignments)0, int.MaxValue, (UILabel.WriteStyles)0, TextStyleEnum.NORMAL, true, null, true)
                {
                    IgnoreParentPosition = true
                }.Align((UIElementBase.Aligns)8);
            }

            // The control hint acts as the back button. Activating it closes this root, which also
            // triggers the save above.
            new UI_ControlHint(root).Activated += new Action(root.Manager.RequestCloseRoot);
            // The panel's inner width is listWidth + 32 = 352, which leaves 16 pixels on each side
            // of the 320-wide lists placed at x 16.
            int listWidth = 320;
            UIElementBase parent = new UINineSlice(root, UINineSlice.Types.Inventory, new Rectangle(0, 16, listWidth + 32, 296), UINineSlice.Modes.InnerSizeIsOffset, false, ScrollBar.Styles.Inventory).Align((UIElementBase.Aligns)4);
            // Tabs appear in the order AddPanel is called: Display, Audio, Control, UI,
            // Accessibility. The p-numbers do not follow that order.
            TabbedPanels panels = new TabbedPanels(parent, new Point(0, -15), TabbedPanels.Styles.Top);

            UIElementBase p4 = panels.AddPanel("Display", "display", "UI_Settings_Display", null, 0, 0, true, TabbedPanels.SideColors.Green);
            UIElementBase p1 = panels.AddPanel("Audio", "audio", "UI_Settings_Audio", null, 0, 0, true, TabbedPanels.SideColors.Green);
            UIElementBase p2 = panels.AddPanel("Control", "controls", "UI_Settings_Control", null, 0, 0, true, TabbedPanels.SideColors.Green);
            UIElementBase p3 = panels.AddPanel("UI", "ui", "UI_Settings_UI", null, 0, 0, true, TabbedPanels.SideColors.Green);
            UIElementBase p5 = panels.AddPanel("Accessibility", "accessibility", "UI_Settings_Accessibility", null, 0, 0, true, TabbedPanels.SideColors.Green);


            ElementList displayOptions = new ElementList(p4, new Point(16, 16), listWidth, 4);
            ElementList uiOptions = new ElementList(p3, new Point(16, 16), listWidth, 4);
            ElementList accessibilityOptions = new ElementList(p5, new Point(16, 16), listWidth, 4);
            ElementList genericControlsOptions = new ElementList(p2, new Point(16, 16), listWidth, 4);
            ElementList audioOptions = new ElementList(p1, new Point(16, 16), listWidth, 4);

            // Fullscreen starts from the graphics device's current state, and changes go to the
            // active game's SetFullScreen.
            displayOptions.AddCheckBox("UI_Settings_Fullscreen", BaseGame.graphics.IsFullScreen, new Action<bool>(TopDownEditor.Program.ActiveGame.SetFullScreen));
            // VSync is both stored in ConfigSetup and applied to the running game.
            displayOptions.AddCheckBox("UI_Settings_Vsync", ConfigSetup.VSync, delegate (bool value)
            {
                ConfigSetup.VSync = value;
                TopDownEditor.Program.ActiveGame.SetVsyncMode(value);
            });
            displayOptions.AddSpace();
            // Side lists pass the chosen index. For Emission and Bloom it is stored as it is: 0
            // for Off, 1 for Low, 2 for High.
            displayOptions.AddSideList(TextManager.Get("UI_Settings_Emission"), new List<string>
            {
                StrOff,
                StrLow,
                StrHigh
            }, Renderer.EmissionQuality, delegate (int value)
            {
                Renderer.EmissionQuality = value;
            });
            displayOptions.AddSideList(TextManager.Get("UI_Settings_Bloom"), new List<string>
            {
                StrOff,
                StrLow,
                StrHigh
            }, Renderer.BloomQuality, delegate (int value)
            {
                Renderer.BloomQuality = value;
            });
            // Water offers only Low and High, mapped onto the FlowingWater flag: index 1 turns it
            // on and index 0 turns it off.
            displayOptions.AddSideList(TextManager.Get("UI_Settings_Water"), new List<string>
            {
                StrLow,
                StrHigh
            }, Renderer.FlowingWater ? 1 : 0, delegate (int value)
            {
                Renderer.FlowingWater = value > 0;
            });
            displayOptions.AddSpace();
            // The chosen index goes straight into the save data's PlayerOuthouse, so the list
            // order fixes the stored number, with OuthouseBasic at 0.
            displayOptions.AddSideList(TextManager.Get("UI_Settings_PlayerOuthouse"), new List<string>
            {
                TextManager.Get("OuthouseBasic"),
                TextManager.Get("OuthouseMonster"),
                TextManager.Get("OuthouseNature"),
                TextManager.Get("OuthouseKid")
            }, GameStatePlayGame.saveData.PlayerData.PlayerOuthouse, delegate (int value)
            {
                GameStatePlayGame.saveData.PlayerData.PlayerOuthouse = value;
            });

            // When SteamManager.IsSteamDeck is true, the input mode row is left out and UIMode is
            // set to 1, the Gamepad index of that list, each time the menu opens.
            if (!SteamManager.IsSteamDeck)
            {
                uiOptions.AddSideList(TextManager.Get("UI_Settings_InputMode"), new List<string>
                {
                    TextManager.Get("UI_Settings_AutoDetect"),
                    TextManager.Get("UI_Settings_Gamepad"),
                    TextManager.Get("UI_Settings_KeyboardMouse")
                }, UserSettings.UIMode, delegate (int value)
                {
                    UserSettings.UIMode = value;
                });
            } else
            {
                UserSettings.UIMode = 1;
            }


            // The hide checkboxes invert their setting: checked means DrawUI is false.
            // USE_PC_MAPPINGS and ShowTooltips below are inverted in the same way.
            uiOptions.AddCheckBox("UI_Settings_HideHUD", !GameStatePlayGame.DrawUI, delegate (bool value)
            {
                GameStatePlayGame.DrawUI = !value;
            });
            uiOptions.AddSpace();
            uiOptions.AddCheckBox("UI_Settings_HidePCToolbar", !ButtonSlots.USE_PC_MAPPINGS, delegate (bool value)
            {
                ButtonSlots.USE_PC_MAPPINGS = !value;
            });
            uiOptions.AddCheckBox("UI_Settings_HideItemTooltips", !ConfigSetup.ShowTooltips, delegate (bool value)
            {
                ConfigSetup.ShowTooltips = !value;
            });
            uiOptions.AddSpace();
            // Slider steps 0 to 4 map to 0 to 75 percent. Step 2 stores (int)Lerp(0, 75, 0.5) =
            // 37. Reading back gives 37 / 75 × 4 ≈ 1.97, which Math.Round turns into 2; plain
            // truncation would show 1.
            uiOptions.AddSlider(TextManager.Get("UI_Settings_TextAntiAliasing"), 4, (int)Math.Round(MathHelper.Lerp(0, 4f, UILabel.TextAntiAliasingPercent / 75f)), delegate (int value)
            {
                UILabel.TextAntiAliasingPercent = (int)MathHelper.Lerp(0f, 75f, value / 4f);
            });
            // The preview dialogue box sits on the UI tab with width listWidth. BlockEnding is set
            // on it, and DialogueTester restarts the sample once the box reports
            // BlockedWaitingAtEnd.
            DialogueBox testBox = new DialogueBox(p3, SimManager.PermanentSimLookup[33], null, 2, listWidth, false, null);
            testBox.BlockEnding = true;
            // The label is placed to the right of the preview box and below uiOptions. It uses the
            // height uiOptions has at this moment, so only the rows added before this line move it.
            UILabel contextLabel = new UILabel(p3, TextManager.Get("UI_Settings_ContextDialogue"), new Point(testBox.Offset.Width + 36, uiOptions.Offset.Height + 16), (UILabel.TextHAlignments)0, (UILabel.TextVAlignments)0, int.MaxValue, (UILabel.WriteStyles)0, TextStyleEnum.BIG_TEXT, false, null, true)
            {
                AutoSetWidth = true
            };
            // Starts the label background at the current strength so that it matches the slider
            // before any change.
            contextLabel.SolidBackground = Color.Black * UILabel.TextBackgroundStrengthNormalized;

            // Slider steps 0 to 4 store a strength of 0, 25, 50, 75 or 100. The start step is the
            // normalized strength scaled to 4 and rounded. The callback also repaints the label so
            // the change shows at once.
            uiOptions.AddSlider(TextManager.Get("UI_Settings_TextBackground"), 4, (int)Math.Round(MathHelper.Lerp(0f, 4f, UILabel.TextBackgroundStrengthNormalized)), delegate (int value)
            {
                UILabel.TextBackgroundStrength = value * 25;
                contextLabel.SolidBackground = Color.Black * UILabel.TextBackgroundStrengthNormalized;
            });

            uiOptions.AddSideList(TextManager.Get("UI_Settings_DialogueSpeed"), new List<string>
            {
                TextManager.Get("UI_Settings_DialogueNormal"),
                TextManager.Get("UI_Settings_DialogueFast"),
                TextManager.Get("UI_Settings_DialogueInstant")
            }, UILabel.SpeedSetting, delegate (int value)
            {
                // Indices 0 and 1 are stored as they are, and any other index is stored as 2. The
                // preview box switches to WriteStyles 2 only for index 2, and to WriteStyles 1
                // otherwise.
                UILabel.SpeedSetting = ((value != 1) ? ((value != 0) ? 2 : 0) : 1);
                testBox.SetWriteStyle(value == 2 ? (UILabel.WriteStyles)2 : (UILabel.WriteStyles)1);
            });
            // Adding the tester as a list element gives it the update calls that loop the preview
            // text.
            uiOptions.AddElement(new DialogueTester(uiOptions, testBox));


            // The Disable and Rigid checkboxes invert Screenshake and SmoothCameraFollow.
            // ReduceFlashing and NoWarping below are stored directly.
            accessibilityOptions.AddCheckBox("UI_Settings_DisableScreenshake", !ConfigSetup.Screenshake, delegate (bool value)
            {
                ConfigSetup.Screenshake = !value;
            });
            accessibilityOptions.AddCheckBox("UI_Settings_RigidCamera", !ConfigSetup.SmoothCameraFollow, delegate (bool value)
            {
                ConfigSetup.SmoothCameraFollow = !value;
            });
            accessibilityOptions.AddCheckBox("UI_Settings_ReduceFlashing", ConfigSetup.Accessibility_ReduceFlashing, delegate (bool value)
            {
                ConfigSetup.Accessibility_ReduceFlashing = value;
            });
            accessibilityOptions.AddCheckBox("UI_Settings_NoWarping", Renderer.NoWarping, delegate (bool value)
            {
                Renderer.NoWarping = value;
            });
            // Slider steps 0 to 5 map to a combat speed of (v + 5) × 10, that is 50 to 100. A
            // stored 80 opens at step 80 / 10 - 5 = 3.
            accessibilityOptions.AddSlider(TextManager.Get("UI_Settings_CombatSpeed"), 5, (ConfigSetup.Accessibility_CombatSpeed / 10) - 5, delegate (int v)
            {
                ConfigSetup.Accessibility_CombatSpeed = (v + 5) * 10;
            });
            // When SteamManager.IsSteamDeck is true, this row is left out and DisableGamepad is
            // forced to false.
            if (!SteamManager.IsSteamDeck)
            {
                accessibilityOptions.AddCheckBox("UI_Settings_DisableGamepad", ConfigSetup.DisableGamepad, delegate (bool value)
                {
                    ConfigSetup.DisableGamepad = value;
                });
            } else
            {
                ConfigSetup.DisableGamepad = false;
            }


            // Index 1, Run, sets DefaultToRun to true.
            genericControlsOptions.AddSideList(TextManager.Get("UI_Settings_DefaultRun"), new List<string>
            {
                TextManager.Get("UI_Settings_SpeedWalk"),
                TextManager.Get("UI_Settings_SpeedRun")
            }, PlayerEntity.DefaultToRun ? 1 : 0, delegate (int v)
            {
                PlayerEntity.DefaultToRun = (v == 1);
            });
            genericControlsOptions.AddSpace();

            // Click is index 0, so UseClickForGamepad is true at index 0. When the setting is
            // false, the list opens on Hold at index 1.
            genericControlsOptions.AddSideList(TextManager.Get("UI_Settings_GamepadInteract"), new List<string>
            {
                StrClick,
                StrHold
            }, ConfigSetup.UseClickForGamepad ? 0 : 1, delegate (int value)
            {
                ConfigSetup.UseClickForGamepad = value == 0;
            });

            // Index 1, right, sets SwitchThumbsticks to true.
            genericControlsOptions.AddSideList(TextManager.Get("UI_Settings_PrimaryThumbstick"), new List<string>
            {
                TextManager.Get("UI_DirLeft"),
                TextManager.Get("UI_DirRight")
            }, ConfigSetup.SwitchThumbsticks ? 1 : 0, delegate (int v)
            {
                ConfigSetup.SwitchThumbsticks = v == 1;
            });
            genericControlsOptions.AddCheckBox("UI_Settings_InvertX", ConfigSetup.InvertX, delegate (bool value)
            {
                ConfigSetup.InvertX = value;
            });
            genericControlsOptions.AddCheckBox("UI_Settings_InvertY", ConfigSetup.InvertY, delegate (bool value)
            {
                ConfigSetup.InvertY = value;
            });
            // Opens the remap screen for the gamepad. The keyboard button below passes false.
            genericControlsOptions.AddButton(TextManager.Get("UI_Settings_MapGamepad"), delegate
            {
                OpenRemapScreen(true);
            });


            genericControlsOptions.AddSpace();
            // Same Click/Hold mapping as the gamepad row, stored in UseClickForKBM.
            genericControlsOptions.AddSideList(TextManager.Get("UI_Settings_KBMInteract"), new List<string>
            {
                StrClick,
                StrHold
            }, ConfigSetup.UseClickForKBM ? 0 : 1, delegate (int value)
            {
                ConfigSetup.UseClickForKBM = value == 0;
            });

            genericControlsOptions.AddButton(TextManager.Get("UI_Settings_MapKeyboard"), delegate
            {
                OpenRemapScreen(false);
            });

            // Slider steps 0 to 20 map to SetPercent(value / 20), so step 10 gives 0.5. The start
            // step truncates: a Value of 57 gives 0.57 × 20 = 11.4, which opens at step 11.
            // MusicVolume_Changed is called after every change.
            audioOptions.AddSlider(TextManager.Get("UI_Settings_Music"), 20, (int)MathHelper.Lerp(0f, 20f, ConfigSetup.musicvolumeVariable.Value / 100f), delegate (int value)
            {
                ConfigSetup.musicvolumeVariable.SetPercent(value / 20f);
                ConfigSetup.MusicVolume_Changed();
            });

            // Sound effects use the same 0 to 20 mapping with volumeVariable, followed by
            // Volume_Changed.
            audioOptions.AddSlider(TextManager.Get("UI_Settings_SoundEffects"), 20, (int)MathHelper.Lerp(0f, 20f, ConfigSetup.volumeVariable.Value / 100f), delegate (int value)
            {
                ConfigSetup.volumeVariable.SetPercent(value / 20f);
                ConfigSetup.Volume_Changed();
            });

            audioOptions.AddSpace();
            audioOptions.AddButton(TextManager.Get("UI_Settings_Pronounce"), PronounceKynseed);
        }

        /// <summary>
        /// Loops the sample dialogue in the preview box. It counts update frames while the box
        /// waits at its end, before the first sample, or once counting has begun. At 115 frames it
        /// clears the box, and at 120 it restarts the sample with Line writing and resets the
        /// count.
        /// </summary>
        private class DialogueTester : UIElementBase
        {
            public DialogueTester(UIElementBase parent, DialogueBox box) : base(parent, false)
            {
                this.box = box;
            }
            /// <summary>
            /// Whenever DisabledUpdate runs instead of Update, the count restarts from 0, so a
            /// partly finished wait starts over.
            /// </summary>
            protected override void DisabledUpdate()
            {
                this.frames = 0;
            }
            protected override void Update()
            {
                // frames > 0 keeps the count running once it has started, even after the clear at
                // 115 empties the box. Before the first sample setOnce is false, so the first text
                // appears after 120 updates.
                if (this.box.BlockedWaitingAtEnd || !this.setOnce || this.frames > 0)
                {
                    this.frames++;
                }
                if (this.frames == 115)
                {
                    this.box.SetText("", true, null);
                }
                if (this.frames == 120)
                {
                    this.box.SetWriteStyle(UILabel.WriteStyles.Line);
                    this.box.SetText(TextManager.GiveMeTextFromSingleLineGroup("UI_Settings_TestDialogue", null, true, ""), true, null);
                    this.frames = 0;
                    this.setOnce = true;
                }
            }
            private int frames;
            private DialogueBox box;
            /// <summary>
            /// Becomes true after the first sample. From then on the counter starts again only when
            /// the box waits at its end.
            /// </summary>
            private bool setOnce;
        }



        /// <summary>
        /// These labels are fetched from TextManager on each read rather than cached.
        /// </summary>
        private static string StrHigh
        {
            get
            {
                return TextManager.Get("UI_Settings_High");
            }
        }

        private static string StrLow
        {
            get
            {
                return TextManager.Get("UI_Settings_Low");
            }
        }

        private static string StrOff
        {
            get
            {
                return TextManager.Get("UI_Settings_Off");
            }
        }

        private static string StrClick
        {
            get
            {
                return TextManager.Get("UI_Settings_Click");
            }
        }

        private static string StrHold
        {
            get
            {
                return TextManager.Get("UI_Settings_Hold");
            }
        }

        /// <summary>
        /// Holds the last clip started, so that the next press can stop it.
        /// </summary>
        private static SoundEffectInstance pronounciation;

        /// <summary>
        /// Stops the earlier instance before playing again, so repeated presses do not overlap. On
        /// the first press the field is null and only Play runs.
        /// </summary>
        private static void PronounceKynseed()
        {
            if (OptionsMenu.pronounciation != null)
            {
                OptionsMenu.pronounciation.Stop();
            }
            OptionsMenu.pronounciation = SoundManager.Play("KynseedVocal", 1f, 0f, 0, SoundManager.Types.Normal);
        }

        /// <summary>
        /// Opens the remapping screen for one device, the gamepad when gamepad is true. Pressing
        /// back is refused while any binding other than COMBAT_BOW has neither a primary nor an
        /// alternative key.
        /// </summary>
        private static void OpenRemapScreen(bool gamepad)
        {
            // The outer panel is 200 × 3 + 32 = 632 wide, sized before listItemWidth is reduced
            // for the columns.
            int listItemWidth = 200;

            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true, (UIRoot.SoundSets)0, null);
            root.AlwaysLenientScrollToElement = true;
            UIElementBase parent = new UINineSlice(root, UINineSlice.Types.Inventory, new Rectangle(0, 16, listItemWidth * 3 + 32, 296), UINineSlice.Modes.InnerSizeIsOffset, false, ScrollBar.Styles.Inventory).Align((UIElementBase.Aligns)4);
            TabbedPanels panels = new TabbedPanels(parent, new Point(0, -15), TabbedPanels.Styles.Top);
            // Each tab holds a scroll box that starts 8 pixels down and is 8 pixels narrower and
            // 16 pixels shorter than the panel.
            UIScrollableBox gameplayBox = new UIScrollableBox(panels.AddPanel("gameplay", "family", "UI_Settings_Remap_Gameplay", null, 0, 0, true, TabbedPanels.SideColors.Green), new Rectangle(0, 8, parent.Offset.Width - 8, parent.Offset.Height - 16), UINineSlice.Types.Invisible, true, false, 16, false, ScrollBar.Styles.Inventory);
            UIScrollableBox combatBox = new UIScrollableBox(panels.AddPanel("combat", "skill_melee", "UI_Settings_Remap_Combat", null, 0, 0, true, TabbedPanels.SideColors.Green), new Rectangle(0, 8, parent.Offset.Width - 8, parent.Offset.Height - 16), UINineSlice.Types.Invisible, true, false, 16, false, ScrollBar.Styles.Inventory);
            UIScrollableBox uiBox = new UIScrollableBox(panels.AddPanel("ui", "ui", "UI_Settings_Remap_UI", null, 0, 0, true, TabbedPanels.SideColors.Green), new Rectangle(0, 8, parent.Offset.Width - 8, parent.Offset.Height - 16), UINineSlice.Types.Invisible, true, false, 16, false, ScrollBar.Styles.Inventory);

            // The columns use 184: they sit at x 16, 32 + 184 = 216 and 48 + 368 = 416, each 184
            // wide.
            listItemWidth -= 16;

            ElementList gameplayMaplist1 = new ElementList(gameplayBox, new Point(16, 8), listItemWidth, 4);
            ElementList gameplayMaplist2 = new ElementList(gameplayBox, new Point(32 + listItemWidth, 8), listItemWidth, 4);
            ElementList gameplayMaplist3 = new ElementList(gameplayBox, new Point(48 + listItemWidth * 2, 8), listItemWidth, 4);
            ElementList combatMaplist = new ElementList(combatBox, new Point(16, 8), listItemWidth, 4);
            ElementList uiMaplist = new ElementList(uiBox, new Point(16, 8), listItemWidth, 4);

            UI_ControlHint elem = new UI_ControlHint(root);
            // Stops at the first unmapped binding in BindingLookup order and shows its UI_Mapping_
            // text in the pop-up. Only when none is found is the remap root closed. mappedkey and
            // alternativeMappedKey are compared with Keys.None on both the gamepad and the
            // keyboard screen.
            elem.Activated += new Action(delegate ()
            {
                foreach (KeyValuePair<MappingLookup, Mapping> binding in GameStatePlayGame.keybindings.BindingLookup)
                {
                    if (binding.Key != MappingLookup.COMBAT_BOW && binding.Value.mappedkey == Keys.None && binding.Value.alternativeMappedKey == Keys.None)
                    {
                        PopUpBoxPrefab.PopUpSimpleText("UI_Settings_Remap_NotMapped", null, null, 0, UIRoot.ClickOutsideActions.CloseRoot, 180, TextManager.Get(string.Format("UI_Mapping_{0}", binding.Value.lookup)), null, true, null);
                        return;
                    }
                }
                UIManagerBase.Instance.RequestCloseRoot();
            });

            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_UP, elem, gamepad);
            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_DOWN, elem, gamepad);
            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_LEFT, elem, gamepad);
            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_RIGHT, elem, gamepad);
            gameplayMaplist1.AddSpace();
            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_INTERACT, elem, gamepad);
            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_ACTION, elem, gamepad);
            // On the keyboard screen this call adds no row, because AddKeybinding names
            // GAME_SPEED_CHANGE only for the gamepad.
            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_SPEED_CHANGE, elem, gamepad);
            // GAME_ALT_USE is listed only on the keyboard screen.
            if (!gamepad)
            {
                AddKeybinding(gameplayMaplist1, MappingLookup.GAME_ALT_USE, elem, gamepad);
            }
            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_DISMOUNT, elem, gamepad);
            AddKeybinding(gameplayMaplist1, MappingLookup.GAME_PAUSE, elem, gamepad);
            AddKeybinding(gameplayMaplist2, MappingLookup.GAME_STATUS, elem, gamepad);
            AddKeybinding(gameplayMaplist2, MappingLookup.GAME_INVENTORY, elem, gamepad);
            AddKeybinding(gameplayMaplist2, MappingLookup.GAME_PLAYER_INFO, elem, gamepad);
            AddKeybinding(gameplayMaplist2, MappingLookup.GAME_MAP, elem, gamepad);
            AddKeybinding(gameplayMaplist2, MappingLookup.GAME_CALENDAR, elem, gamepad);
            AddKeybinding(gameplayMaplist2, MappingLookup.GAME_SKILLS, elem, gamepad);
            gameplayMaplist2.AddSpace();
            AddKeybinding(gameplayMaplist2, MappingLookup.GAME_THATTERWAY, elem, gamepad);
            AddKeybinding(gameplayMaplist2, MappingLookup.GAME_BUBBLEHELP, elem, gamepad);

            // The gamepad screen lists hotbar slots 1 to 3, and the keyboard screen lists slots 1
            // to 10.
            if (gamepad)
            {
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_1, elem, gamepad);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_2, elem, gamepad);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_3, elem, gamepad);
            }
            if (!gamepad)
            {
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_1, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_2, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_3, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_4, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_5, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_6, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_7, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_8, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_9, elem, false);
                AddKeybinding(gameplayMaplist3, MappingLookup.HOTBAR_10, elem, false);
            }
            AddKeybinding(uiMaplist, MappingLookup.UI_UP, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_DOWN, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_LEFT, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_RIGHT, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_ACCEPT, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_CANCEL, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_ALT, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_ALT2, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_TAB_NEXT, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_TAB_PREV, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_SECONDARYTAB_NEXT, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_SECONDARYTAB_PREV, elem, gamepad);
            AddKeybinding(uiMaplist, MappingLookup.UI_HELP, elem, gamepad);
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_UP, elem, gamepad);
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_DOWN, elem, gamepad);
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_ENEMY_TOP, elem, gamepad);
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_ENEMY_LEFT, elem, gamepad);
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_ENEMY_BOTTOM, elem, gamepad);
            // COMBAT_BOW is listed only for the gamepad, and the back check above also skips it.
            if (gamepad)
            {
                AddKeybinding(combatMaplist, MappingLookup.COMBAT_BOW, elem, gamepad);
            }
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_BLOCK, elem, gamepad);
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_EFFIGY, elem, gamepad);
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_ITEM, elem, gamepad);
            AddKeybinding(combatMaplist, MappingLookup.COMBAT_TOGGLE_WEAPON, elem, gamepad);

            // Each tab gets a Restore Default button at offset (-8, -8), as wide as one column.
            UIButton gameplayDefaultsButton = new UIButton(gameplayBox, -8, -8, listItemWidth, TextManager.Get("UI_Settings_RestoreDefault"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press, false, (UIFeature_Pressable.ActiveModes)0, null).Align((UIElementBase.Aligns)8) as UIButton;
            gameplayDefaultsButton.Activated += new Action(delegate ()
            {
                // The three gameplay columns were all created under gameplayBox, so walking from
                // the first column's parent restores every one of them.
                SetDefaults(gameplayMaplist1.Parent, gamepad, true);
            });

            UIButton combatDefaultsButton = new UIButton(combatBox, -8, -8, listItemWidth, TextManager.Get("UI_Settings_RestoreDefault"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press, false, (UIFeature_Pressable.ActiveModes)0, null).Align((UIElementBase.Aligns)8) as UIButton;
            combatDefaultsButton.Activated += new Action(delegate ()
            {
                SetDefaults(combatMaplist.Parent, gamepad, true);
            });

            UIButton uiDefaultsButton = new UIButton(uiBox, -8, -8, listItemWidth, TextManager.Get("UI_Settings_RestoreDefault"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press, false, (UIFeature_Pressable.ActiveModes)0, null).Align((UIElementBase.Aligns)8) as UIButton;
            uiDefaultsButton.Activated += new Action(delegate ()
            {
                SetDefaults(uiMaplist.Parent, gamepad, true);
            });
        }

        /// <summary>
        /// Walks the element tree depth first and restores the default binding of each UIRemapper
        /// found for the given device. Nested calls pass initialLayer as false, so only the outer
        /// call saves.
        /// </summary>
        private static void SetDefaults(UIElementBase parent, bool gamepad, bool initialLayer = true)
        {
            foreach (UIElementBase child in parent.children)
            {
                UIRemapper remapper;
                if ((remapper = child as UIRemapper) != null)
                {
                    GameStatePlayGame.keybindings.RestoreDefaultBinding(remapper.Lookup, gamepad);
                }
                // Recurses into every child, remappers included, so rows nested at any depth are
                // reached.
                SetDefaults(child, gamepad, false);
            }
            // Saves once, after the whole walk has finished.
            if (initialLayer)
            {
                GameStatePlayGame.keybindings.SaveMappings();
            }
        }

        /// <summary>
        /// Adds one remap row named by the text key UI_Mapping_ followed by the enum name, so
        /// GAME_UP looks up "UI_Mapping_GAME_UP". GAME_SPEED_CHANGE uses the key with a _GAMEPAD
        /// suffix on the gamepad. On the keyboard its name stays null, so no row is added.
        /// </summary>
        private static void AddKeybinding(ElementList list, MappingLookup binding, UI_ControlHint back, bool gamepad)
        {
            string name = null;

            if (binding == MappingLookup.GAME_SPEED_CHANGE)
            {
                if (gamepad)
                {
                    name = TextManager.Get(string.Format("UI_Mapping_{0}_GAMEPAD", binding), null);
                }
            }
            else
            {
                name = TextManager.Get(string.Format("UI_Mapping_{0}", binding));
            }

            if (name != null)
            {
                list.AddKeyMap(name, binding, gamepad);
            }
        }

        /// <summary>
        /// Searches the current map's LevelLinks for the link flagged ValidNPCExit whose StartPoint
        /// lies closest to the player's movement centre by straight-line distance. It then moves
        /// the player there. With no links, nothing happens.
        /// </summary>
        private static void UnstuckButton_Clicked(object sender)
        {
            ScriptObject_LevelExit nearestExit = null;
            for (int i = 0; i < GameStatePlayGame.Overview.mouseoverMap.LevelLinks.Count; i++)
            {
                if (GameStatePlayGame.Overview.mouseoverMap.LevelLinks[i].ValidNPCExit)
                {
                    // Skips any link that is not strictly closer than the current best, so on
                    // equal distance the earlier link wins.
                    if (nearestExit != null && Vector2.Distance(GameStatePlayGame.Overview.mouseoverMap.LevelLinks[i].StartPoint.ToVector2(), GameStatePlayGame.player.MovementComp.Centre) >= Vector2.Distance(nearestExit.StartPoint.ToVector2(), GameStatePlayGame.player.MovementComp.Centre))
                    {
                        continue;
                    }
                    nearestExit = GameStatePlayGame.Overview.mouseoverMap.LevelLinks[i];
                }
            }
            // Nothing moves when no link is a valid NPC exit or the player is not in FreeMove. The
            // caller in Open still closes the menu in that case.
            if (nearestExit != null && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
            {
                GameStatePlayGame.player.MovementComp.SetPosition(nearestExit.StartPoint.X, nearestExit.StartPoint.Y, false, true, false);
                // CameraOffset is reset to zero after the jump.
                GameStatePlayGame.player.MovementComp.CameraOffset = Point.Zero;
            }
        }
    }
}
