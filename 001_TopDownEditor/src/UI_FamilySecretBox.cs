/*
 * Runs a three-digit combination lock screen for one home's secret box. Setup seeds the current
 * and unlock codes through FamilySecretBox.ScrambleCode and makes sure the save data has an entry
 * for the home. InitForUse registers navigation and accept bindings under input ID 17, and Cleanup
 * removes them. Arrow, stick, wheel and mouse input move the selected slot or change its digit.
 * Accept either opens the reward claim screen on a match, or clears the found numbers and
 * rescrambles on a miss. Draw records which elements the cursor is over and Update acts on those
 * flags, and claiming marks the box as taken for the generation, which locks further code changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    internal class UI_FamilySecretBox : UI_ScreenBase
    {
        /// <summary>
        /// Hover flags are written in Draw and read in Update, so a click is tested against the
        /// layout of the most recently drawn frame.
        /// </summary>
        private bool mouseOverUnlock;
        private bool mouseOverHelp;
        private bool mouseOverExit;
        private bool mouseOverNext;
        private bool mouseOverPrevious;
        /// <summary>
        /// Set only around the PressA call that Update makes for a mouse click, so that PressA's
        /// just-pressed check also lets clicks through.
        /// </summary>
        private bool acceptFromMouse;

        /// <summary>
        /// After Setup both lists hold three digits from 0 to 9, and IsMatchingKeyCode compares
        /// them slot by slot.
        /// </summary>
        private List<int> unlockKeyCode;
        private List<int> currentKeyCode;
        /// <summary>
        /// Index into currentKeyCode that PressLeft and PressRight keep between 0 and Count - 1.
        /// </summary>
        private int SelectedSlot;
        /// <summary>
        /// Index into LootManager.SecretBoxes for the reward that is shown and acquired.
        /// </summary>
        private int customdata;
        /// <summary>
        /// Key into SavedSecretBoxes and into HomeLookup, whose Name is shown as the box owner.
        /// </summary>
        private int homeid;

        /// <summary>
        /// Modal states; while any of them is set, IsCodeChangeDisabled blocks slot and digit
        /// changes.
        /// </summary>
        private bool rewardClaimScreen;
        private bool showingHelpInfo;
        private bool codeScrambledMessage;

        /// <summary>
        /// True when the cursor was over any digit slot in the last Draw, and gates scroll-wheel
        /// digit changes in Update.
        /// </summary>
        private bool mouseoverSlot;

        public UI_FamilySecretBox(PlayerEntity parent)
          : base(parent)
        {
        }

        /// <summary>
        /// Must run before Draw, Update or any key handler, since they all read the lists and
        /// homeid. The lists are built with three zeros first because ScrambleCode receives them as
        /// arguments to fill. Always returns true.
        /// </summary>
        internal bool Setup(int homeID, int customData)
        {
            currentKeyCode = new List<int>() { 0, 0, 0 };
            unlockKeyCode = new List<int>() { 0, 0, 0 };

            FamilySecretBox.ScrambleCode(homeID, currentKeyCode, unlockKeyCode);

            SelectedSlot = 0;
            customdata = customData;
            homeid = homeID;
            // An existing entry is kept, so found numbers and the taken flag persist each time the
            // box is opened again.
            if (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid))
            {
                GameStatePlayGame.saveData.SavedSecretBoxes.Add(homeid, new SecretBoxData());
            }
            return true;
        }

        public override bool InitForUse()
        {
            base.InitForUse();

            InitKeys();

            return true;
        }

        internal void InitKeys()
        {
            // Every binding uses ID 17 so that Cleanup can drop them all with one call. Raw pad
            // and stick bindings and remapped UI mappings can call the same handler, which is why
            // PressA checks for a just-pressed accept.
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, Buttons.DPadDown, KeyBindingType.JUST_DOWN, 0.2), new Action(PressDown));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, Buttons.DPadUp, KeyBindingType.JUST_DOWN, 0.2), new Action(PressUp));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, StickDirection.DOWN, KeyBindingType.JUST_DOWN, 0.2), new Action(PressDown));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, StickDirection.UP, KeyBindingType.JUST_DOWN, 0.2), new Action(PressUp));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, Buttons.DPadLeft, KeyBindingType.JUST_DOWN, 0.2), new Action(PressLeft));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, Buttons.DPadRight, KeyBindingType.JUST_DOWN, 0.2), new Action(PressRight));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, StickDirection.LEFT, KeyBindingType.JUST_DOWN, 0.2), new Action(PressLeft));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, StickDirection.RIGHT, KeyBindingType.JUST_DOWN, 0.2), new Action(PressRight));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(17, Buttons.A, KeyBindingType.JUST_DOWN, 0.2), new Action(PressA));
            GameStatePlayGame.keybindings.SetInputManagerAction(17, MappingLookup.UI_DOWN, KeyBindingType.JUST_DOWN, new Action(PressDown), 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(17, MappingLookup.UI_UP, KeyBindingType.JUST_DOWN, new Action(PressUp), 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(17, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, new Action(PressLeft), 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(17, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, new Action(PressRight), 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(17, MappingLookup.UI_ACCEPT, KeyBindingType.JUST_DOWN, new Action(PressA), 0.2);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Removes every action InitKeys registered under ID 17.
            BaseGame.inputManager.RemoveAllKeyActionsForID(17);
        }

        private void PressA()
        {
            // Ignores every call unless accept went down this frame or the unlock hint was clicked,
            // so duplicate bindings or held keys can't claim or scramble twice.
            if (!acceptFromMouse && !GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT))
            {
                return;
            }
            // Each accept closes one layer at a time, first help, then the scrambled message, then
            // a claim, so one press never both dismisses a message and tries the code.
            if (showingHelpInfo)
            {
                showingHelpInfo = false;
                return;
            }
            if (codeScrambledMessage)
            {
                codeScrambledMessage = false;
                return;
            }
            // The entry is recreated if missing so the taken flag can be set, and the flag is
            // written before the contents are acquired.
            if (rewardClaimScreen)
            {
                if (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid))
                {
                    GameStatePlayGame.saveData.SavedSecretBoxes.Add(homeid, new SecretBoxData());
                }
                GameStatePlayGame.saveData.SavedSecretBoxes[homeid].BoxContentsTakenForGeneration = true;
                LootManager.SecretBoxes[customdata].AcquireContents();
                rewardClaimScreen = false;
                return;
            }
            // Once the box is taken for this generation, accept does nothing past the layers
            // above.
            if (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid) || !GameStatePlayGame.saveData.SavedSecretBoxes[homeid].BoxContentsTakenForGeneration)
            {
                // A match only opens the claim screen; the contents are acquired by the next
                // accept, in the claim branch above.
                if (IsMatchingKeyCode())
                {
                    if (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid) || !GameStatePlayGame.saveData.SavedSecretBoxes[homeid].BoxContentsTakenForGeneration)
                    {
                        SoundManager.Play("MineUnlock", 1f, 0f, 0, SoundManager.Types.SFX);
                        rewardClaimScreen = true;
                        return;
                    }
                }
                else
                {
                    // A wrong code clears the collected hint digits and rescrambles with -1
                    // instead of homeID. It then shows a message that blocks edits until it is
                    // dismissed.
                    if (GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid))
                    {
                        GameStatePlayGame.saveData.SavedSecretBoxes[homeid].NumbersFound.Clear();
                    }
                    FamilySecretBox.ScrambleCode(-1, currentKeyCode, unlockKeyCode);
                    codeScrambledMessage = true;
                }
            }
        }

        /// <summary>
        /// Loops over currentKeyCode.Count, so unlockKeyCode must be at least as long. For example,
        /// current 4-1-7 against unlock 4-1-8 fails at slot 2.
        /// </summary>
        private bool IsMatchingKeyCode()
        {
            for (int i = 0; i < currentKeyCode.Count; i++)
            {
                if (unlockKeyCode[i] != currentKeyCode[i])
                {
                    return false;
                }
            }
            return true;
        }

        private void PressRight()
        {
            if (IsCodeChangeDisabled())
            {
                return;
            }
            // Stops at the last slot instead of wrapping, and plays the switch sound only when the
            // selection actually moves.
            if (SelectedSlot < currentKeyCode.Count - 1)
            {
                SoundManager.PlaySound("switch", 1f, 0f, false, 0);
                SelectedSlot++;
            }
        }

        private bool IsCodeChangeDisabled()
        {
            // Blocks editing while any overlay is open or once the contents are taken; in the
            // taken case Draw also hides the digit slots.
            return rewardClaimScreen || showingHelpInfo || codeScrambledMessage || (GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid) && GameStatePlayGame.saveData.SavedSecretBoxes[homeid].BoxContentsTakenForGeneration);
        }

        private void PressLeft()
        {
            if (IsCodeChangeDisabled())
            {
                return;
            }
            // Stops at slot 0 without wrapping.
            if (SelectedSlot > 0)
            {
                SoundManager.PlaySound("switch", 1f, 0f, false, 0);
                SelectedSlot--;
            }
        }

        private void PressDown()
        {
            if (IsCodeChangeDisabled())
            {
                return;
            }
            // Digits wrap downward: 3 becomes 2, and 0 becomes 9.
            if (currentKeyCode[SelectedSlot] > 0)
            {
                currentKeyCode[SelectedSlot]--;
                SoundManager.PlaySound("UITick", 1f, 0f, false, 0);
                return;
            }
            currentKeyCode[SelectedSlot] = 9;
            SoundManager.PlaySound("UITick", 1f, 0f, false, 0);
        }

        private void PressUp()
        {
            if (IsCodeChangeDisabled())
            {
                return;
            }
            // Digits wrap upward: 8 becomes 9, and 9 becomes 0.
            if (currentKeyCode[SelectedSlot] < 9)
            {
                currentKeyCode[SelectedSlot]++;
                SoundManager.PlaySound("UITick", 1f, 0f, false, 0);
                return;
            }
            currentKeyCode[SelectedSlot] = 0;
            SoundManager.PlaySound("UITick", 1f, 0f, false, 0);
        }

        internal override void Update()
        {
            // While the scrambled message is up, only help, a help click or exit closes it. The
            // early return skips CommonUpdate and all other input.
            if (codeScrambledMessage)
            {
                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP) || (mouseOverHelp && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || IsExitKeyPressed())
                {
                    codeScrambledMessage = false;
                }
                return;
            }

            CommonUpdate();

            // Help toggles, so the same key opens and closes it, and the return keeps that press
            // from also counting as exit or unlock.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP) || (mouseOverHelp && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                showingHelpInfo = !showingHelpInfo;
                return;
            }
            if (showingHelpInfo)
            {
                return;
            }
            // Exit first backs out of the claim screen without claiming; only a second exit
            // finishes the screen.
            if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonJustPressed()))
            {
                if (rewardClaimScreen)
                    rewardClaimScreen = false;
                else
                    Finished = true;
            }
            // Mouse clicks are ignored when a controller was used last, which matches Draw
            // tracking slot hover only for the mouse.
            if (mouseOverUnlock && !BaseGame.LastUsedController && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                acceptFromMouse = true;
                PressA();
                acceptFromMouse = false;
            }
            if (!rewardClaimScreen)
            {
                // Arrow clicks and scrolling over a slot step the selected digit through the same
                // wrapping handlers as the keys. They are skipped on the claim screen.
                if (mouseOverNext && !BaseGame.LastUsedController && GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    PressUp();
                }
                if (mouseOverPrevious && !BaseGame.LastUsedController && GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    PressDown();
                }
                if (mouseoverSlot && !BaseGame.LastUsedController && BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    PressUp();
                }
                if (mouseoverSlot && !BaseGame.LastUsedController && BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    PressDown();
                }
            }
        }

        internal override void Draw(BaseGame game)
        {
            UI_TileBox uI_TileBox = new UI_TileBox(UIPositionManager.FamilySecretSurroundBox.OnScreenRect, GameStatePlayGame.PaperTileBoxSource);
            uI_TileBox.Draw(game);
            game.DrawStyledString("This box is property of " + GameStatePlayGame.Overview.HomeLookup[homeid].Name, UIPositionManager.FamilySecretCodeProperty.OnScreenPosition.ToVector2(), TextStyleEnum.ButtonText, TextAlignment.Center, null, 0, 1f);
            UI_Helpers.DrawSprite(game, 7518, UIPositionManager.FamilySecretBox.OnScreenPosition, Color.White);

            // Reset every frame and set again only when a slot is hovered below, so Update sees
            // slot hover from this frame alone.
            mouseoverSlot = false;
            if (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid) || !GameStatePlayGame.saveData.SavedSecretBoxes[homeid].BoxContentsTakenForGeneration)
            {
                // Slots are laid out left to right, each shifted by its index times the
                // FamilySecretCode width.
                for (int i = 0; i < currentKeyCode.Count; i++)
                {
                    if (UI_Helpers.DrawSpriteIsMouseOver(game, 7520, UIPositionManager.FamilySecretCode.OnScreenPosition + new Point(i * UIPositionManager.FamilySecretCode.OnScreenRect.Width, 0)) && !BaseGame.LastUsedController)
                    {
                        mouseoverSlot = true;
                        // Hover moves the selection only when the mouse has moved, so a resting
                        // cursor does not override a slot chosen with keys or the pad.
                        if (SelectedSlot != i && BaseGame.mouseInput.HasMouseLocationChanged(false) && !rewardClaimScreen)
                        {
                            SelectedSlot = i;
                            SoundManager.PlaySound("switch", 1f, 0f, false, 0);
                        }
                    }
                    // The sprite is an offset of the digit from 6638, so digits 0 to 9 use ten
                    // consecutive sprite ids.
                    UI_Helpers.DrawSprite(game, 6638 + currentKeyCode[i], UIPositionManager.FamilySecretCodeNumber.OnScreenPosition + new Point(i * UIPositionManager.FamilySecretCode.OnScreenRect.Width, 0), Color.White);
                }
                // The arrows follow the selected slot's column, and the one that lowers the digit
                // sits one arrow height below the one that raises it.
                if (currentKeyCode.Count > SelectedSlot && SelectedSlot != -1)
                {
                    mouseOverNext = UI_Helpers.DrawSpriteIsMouseOver(game, 7519, UIPositionManager.FamilySecretArrows.OnScreenPosition + new Point(SelectedSlot * UIPositionManager.FamilySecretCode.OnScreenRect.Width, 0), Color.White);
                    mouseOverPrevious = UI_Helpers.DrawSpriteIsMouseOver(game, 7521, UIPositionManager.FamilySecretArrows.OnScreenPosition + new Point(SelectedSlot * UIPositionManager.FamilySecretCode.OnScreenRect.Width, UIPositionManager.FamilySecretArrows.OnScreenRect.Height), Color.White);
                }
            }

            #region foundNums
            if (GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid))
            {
                // Collected hint digits are listed only while the box can still be unlocked; after
                // claiming, a taken notice replaces them.
                if (GameStatePlayGame.saveData.SavedSecretBoxes[homeid].NumbersFound.Count > 0 && !GameStatePlayGame.saveData.SavedSecretBoxes[homeid].BoxContentsTakenForGeneration)
                {
                    UI_TileBox uI_TileBox2 = new UI_TileBox(UIPositionManager.FamilySecretCodeFound.OnScreenRect, GameStatePlayGame.PaperTileBoxSource);
                    uI_TileBox2.Draw(game);
                    game.DrawStyledString("Code Numbers found", UIPositionManager.FamilySecretCodeFoundText.OnScreenPosition.ToVector2(), TextStyleEnum.ButtonText, TextAlignment.Right, null, 0, 1f);
                    for (int j = 0; j < GameStatePlayGame.saveData.SavedSecretBoxes[homeid].NumbersFound.Count; j++)
                    {
                        UI_Helpers.DrawSprite(game, 6638 + GameStatePlayGame.saveData.SavedSecretBoxes[homeid].NumbersFound[j], UIPositionManager.FamilySecretCodeNumberFound.OnScreenPosition + new Point(10 + j * UIPositionManager.FamilySecretCodeNumberFound.OnScreenRect.Width, 10), Color.White);
                    }
                }
                else if (GameStatePlayGame.saveData.SavedSecretBoxes[homeid].BoxContentsTakenForGeneration)
                {
                    UI_TileBox uI_TileBox2 = new UI_TileBox(UIPositionManager.FamilySecretCodeFound.OnScreenRect, GameStatePlayGame.PaperTileBoxSource);
                    uI_TileBox2.Draw(game);
                    game.DrawStyledString("Box contents already\ntaken for this generation!", UIPositionManager.FamilySecretCodeFoundText.OnScreenPosition.ToVector2() - new Vector2(20, 0), TextStyleEnum.ButtonText, TextAlignment.Right, null, 0, 1f);
                }
            }
            #endregion

            // With a controller the help hint is drawn without a key label, and its icon swaps
            // between two sprites depending on whether Counter is below 50.
            if (BaseGame.LastUsedController)
            {
                UI_Helpers.DrawControlIndicatorIsMouseOver(game, "", ((showingHelpInfo || codeScrambledMessage) ? "Close" : "Help"), new Point(BaseGame.GameWindowWidth - 250, BaseGame.GameWindowHeight - 80), 0, 1f);
                UI_Helpers.DrawSprite(game, (GameStatePlayGame.Counter < 50) ? 8049 : 8050, new Point(BaseGame.GameWindowWidth - 247, BaseGame.GameWindowHeight - 74));
            }
            else
            {
                mouseOverHelp = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "F1", ((showingHelpInfo || codeScrambledMessage) ? "Close" : "Help"), new Point(BaseGame.GameWindowWidth - 250, BaseGame.GameWindowHeight - 80), 0, 1f);
            }
            // The help and scrambled overlays return early, so the unlock, claim and exit hints
            // are not drawn under them.
            if (showingHelpInfo)
            {
                UI_Helpers.DrawWordsInBox(game, TextManager.GiveMeTextFromSingleLineGroup("FamilySecretHELP", null, true, ""), UIPositionManager.Ledger_TipRect.OnScreenRect, TextStyleEnum.ButtonText, GameStatePlayGame.SimpleTileBoxSource, 100);
                return;
            }
            if (codeScrambledMessage)
            {
                UI_Helpers.DrawWordsInBox(game, TextManager.GiveMeTextFromSingleLineGroup("FamilySecretScrambled", null, true, ""), new Rectangle(300, 200, 700, 200), TextStyleEnum.ButtonText, GameStatePlayGame.SimpleTileBoxSource, 100);
                return;
            }
            // Cleared before choosing which hint to draw, so once the box is taken no unlock hover
            // remains.
            mouseOverUnlock = false;
            if (rewardClaimScreen)
            {
                UI_TileBox uI_TileBox3 = new UI_TileBox(UIPositionManager.FamilySecretRewardBox.OnScreenRect, GameStatePlayGame.PaperTileBoxSource);
                uI_TileBox3.Draw(game);
                game.DrawStyledString("The reward is \n" + LootManager.SecretBoxes[customdata].ToString(), UIPositionManager.FamilySecretRewardText.OnScreenPosition.ToVector2(), TextStyleEnum.ButtonText, TextAlignment.Right, null, UIPositionManager.FamilySecretRewardBox.OnScreenRect.Width, 1f);
                // The claim hint also reports hover into mouseOverUnlock, so clicking it goes
                // through PressA and reaches the claim branch.
                mouseOverUnlock = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.FamilySecretClaim, MappingLookup.UI_ACCEPT);
            }
            else if (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid) || !GameStatePlayGame.saveData.SavedSecretBoxes[homeid].BoxContentsTakenForGeneration)
            {
                mouseOverUnlock = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.FamilySecretUnlock, MappingLookup.UI_ACCEPT);
            }
            // Exit is drawn on both the claim and code screens, and Update treats it as leaving
            // the claim screen first.
            mouseOverExit = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.FamilySecretExit, MappingLookup.UI_CANCEL);
        }

        /// <summary>
        /// Left empty; positions are read from UIPositionManager on every Draw.
        /// </summary>
        internal override void ResolutionChange()
        {
        }

        internal void DebugShowCode()
        {
        }
    }
}
