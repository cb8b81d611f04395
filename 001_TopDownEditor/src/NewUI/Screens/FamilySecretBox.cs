/*
 * Shows a three-digit combination box tied to a home. The static Open creates a UI root, and the
 * constructor builds the box, lid and button sprites, then either a number entry or, if the save
 * marks the box as taken, a lid that opens by itself. ScrambleCode makes the unlock code and seeds
 * it with any digits the save records as found. Accepting calls AttemptUnlock, which freezes input
 * and starts a frame counter. Update then runs a timed check of each digit, and either rescrambles
 * the code and re-enables input or raises the lid and calls ClaimContents, which marks the
 * per-home save entry and builds the reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
    /// <summary>
    /// Each construction makes a fresh unlock code, so only the digits stored in the save as found
    /// carry over between openings.
    /// </summary>
    internal class FamilySecretBox : UIElementBase
    {
        public static void Open(int homeId, int boxId)
        {
            UIRoot uiroot = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.None, null);
            uiroot.CentralBottomControlHintOffset = -72;
            uiroot.Cursor.CanBeVisible = false;
            uiroot.ClickOutsideAction = UIRoot.ClickOutsideActions.OpenClose;
            new FamilySecretBox(uiroot, homeId, boxId).Align(UIElementBase.Aligns.Full);
        }

        public FamilySecretBox(UIElementBase parent, int homeId, int boxId) : base(parent)
        {
            this.homeId = homeId;
            this.boxId = boxId;
            UIElementBase box = new ThreeSlice(this, "UI/SecretBox", "box",
                    Point.Zero, 192).Align(UIElementBase.Aligns.Full);
            this.lid = new ThreeSlice(this, "UI/SecretBox", "box_lid",
                    Point.Zero, 192).Align(UIElementBase.Aligns.Full);
            UIElementBase panel = new ThreeSlice(box, "UI/SecretBox", "panel",
                    new Point(0, 32), 65).Align(UIElementBase.Aligns.Full);
            // This default label is replaced when the box is already taken, and the banner built
            // at the end is sized to whichever text is left.
            string text = TextManager.GetSub("UI_SecretBox_Property", GameStatePlayGame.Overview.HomeLookup[homeId].DisplayName, null);

            this.buttons = new UISprite[3];
            for (int i = 0; i < 3; i++)
            {
                // The x offsets -27, 0 and 27 put one button over each digit. The buttons are
                // children of the lid, so they move when the lid is offset.
                this.buttons[i] = new UISprite(this.lid, "UI/SecretBox", "normalbutton", new Point(-27 + i * 27, -28)).Align(UIElementBase.Aligns.Full) as UISprite;
            }
            // Both lists start as zeros, so the first scramble gives a nonzero digit wherever no
            // number has been found yet.
            this.unlockCode = new List<int>
            {
                0,
                0,
                0
            };
            this.currentCode = new List<int>
            {
                0,
                0,
                0
            };
            // This runs before the save entry is ensured below; ScrambleCode checks for the key
            // itself, so on a first visit the whole code stays random.
            FamilySecretBox.ScrambleCode(homeId, this.currentCode, this.unlockCode);
            if (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeId))
            {
                GameStatePlayGame.saveData.SavedSecretBoxes.Add(homeId, new SecretBoxData());
            }
            this.alreadyTaken = GameStatePlayGame.saveData.SavedSecretBoxes[homeId].BoxContentsTakenForGeneration;            

            if (this.alreadyTaken)
            {
                for (int j = 0; j < 3; j++)
                {
                    this.buttons[j].SetSprite("UI/SecretBox", "button_2");
                }                
                // Update raises the lid from this value while alreadyTaken holds.
                this.openLid = 0f;
                text = TextManager.Get("UI_SecretBox_Taken", null);
                SoundManager.Play("UI_SecretBox_Open", 0.25f, 0.25f, 0, SoundManager.Types.Normal);
                base.Root.CloseOnAnyInput();
            }
            else
            {
                // The 0–999 range covers exactly the three-digit codes that are read out with
                // Digit in AttemptUnlock.
                this.numberInput = new UINumberInput(panel, 1, -1, 0, 999, false, true, UINumberInput.Themes.GoldBlack, new Color?(Color.Lerp(Color.White, TextStyleManager.COLOR_UI_GOLD, 0.5f)), new Color?(Color.White), 0).Align(UIElementBase.Aligns.Full) as UINumberInput;                
                this.unlockHint = new UI_ControlHint(base.Root, UIRoot.Corners.BottomRight, "UI_SecretBox_Unlock", UIManagerBase.Actions.Accept, default(Buttons?), false, false, false, UIControlHintBase.Modes.Normal, default(Keys?), null);
                this.unlockHint.Activated += this.AttemptUnlock;
                UIElementBase rewardPaper = new UINineSlice(this, UINineSlice.Types.Paper_Reward, new Rectangle(210, 0, 96, 48), UINineSliceBase.Modes.Normal, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Full);
                SecretBoxData secretBoxData = GameStatePlayGame.saveData.SavedSecretBoxes[homeId];
                for (int k = 0; k < 3; k++)
                {
                    // Each slot shows the digit found for that position, or "?" if fewer digits
                    // than that have been recorded.
                    new UILabel(rewardPaper, (k < secretBoxData.NumbersFound.Count) ? StringCache.Get(secretBoxData.NumbersFound[k]) : "?", new Point(-20 + k * 20, 16), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.PrintFull, TextStyleEnum.NarrIndentStandard, false, null, true).Align(UIElementBase.Aligns.Top);
                }
            }
            this.closeHint = new UI_ControlHint(base.Root, UIRoot.Corners.BottomRight, "UI_Cancel", UIManagerBase.Actions.Cancel, default(Buttons?), false, false, false, UIControlHintBase.Modes.Normal, default(Keys?), null);
            // The cancel hint is created in both branches, so a taken box can still be closed this
            // way.
            this.closeHint.Activated += base.Root.Manager.RequestCloseRoot;
            // The banner width is the rendered text width plus 48 pixels of padding.
            new ThreeSlice(base.Root, "UI/ThreeSlice", "banner_generic",
                    new Point(0, -112), (int)GlobalFonts.CleanPixelFontNativeBold.MeasureString(text).X + 48, text, 10).Align(UIElementBase.Aligns.Full).AnimateIn(UIElementBase.AnimationTypes.FadeAndSlideInFromUp, 1f, 1f, 0f, false, null, null);
        }        

        /// <summary>
        /// Starts the timed check that Update drives; this method only freezes the controls and
        /// copies the entered digits into currentCode.
        /// </summary>
        private void AttemptUnlock()
        {
            this.unlocking = true;
            // The counter starts at 10, so the first mechanism sound in Update comes at 20 and the
            // first digit check at 50.
            this.unlockFrames = 10;
            this.closeHint.Disabled = UIElementBase.DisabledValues.Input;
            this.unlockHint.Disabled = UIElementBase.DisabledValues.Input;
            // The number input keeps showing its digits but stops taking input until Update
            // re-enables it after a failed attempt.
            this.numberInput.Disabled = UIElementBase.DisabledValues.NoText;
            for (int i = 0; i < 3; i++)
            {
                this.currentCode[i] = this.numberInput.Digit(i);
            }
        }

        /// <summary>
        /// Called from Update once the lid has reached full open. It closes the root first, then
        /// records the take and fills the reward from the box contents for boxId.
        /// </summary>
        private void ClaimContents()
        {
            // The root closes without an animation, so the window disappears as soon as the lid
            // finishes opening.
            base.Root.SetCloseAnimation(UIElementBase.AnimationTypes.None, 1f, 1f, null);
            base.Manager.RequestCloseRoot();
            if (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(this.homeId))
            {
                BaseGame.AddBanner("Unknown id for secret box found " + this.homeId, Color.Red);
                return;
            }
            GameStatePlayGame.saveData.SavedSecretBoxes[this.homeId].BoxContentsTakenForGeneration = true;
            SecretBoxContents secretBox = LootManager.GetSecretBox(this.boxId);
            // Clearing this stops Update from reaching the open-lid branch and calling this method
            // again.
            this.unlocking = false;
            GenericReward genericReward = GenericReward.Create(false, null);
            BoxContentType boxContentType = secretBox.boxContentType;
            switch (boxContentType)
            {
            case BoxContentType.BRASS:
                // Brass is given as a fixed item id at star rating 0, with count taken from the
                // box data.
                genericReward.AddItem(842, 0, secretBox.count);
                break;
            case BoxContentType.ITEMS:
                genericReward.AddItem(secretBox.itemID, secretBox.starrating, secretBox.count);
                break;
            case BoxContentType.TOOLXP:
                genericReward.AddToolExperience(secretBox.count);
                break;
            case BoxContentType.LOOTTABLERECIPE:
            {
                int lootTableRecipe = secretBox.GetLootTableRecipe();
                // -1 from GetLootTableRecipe means no recipe, and then nothing is added.
                if (lootTableRecipe != -1)
                {
                    genericReward.AddItem(lootTableRecipe, 1, 1);
                }
                break;
            }
            }
        }

        /// <summary>
        /// Frame timeline after AttemptUnlock: mechanism sounds at 20, 70 and 120; digit checks at
        /// 50, 100 and 150; the verdict at 180; a shake at 190 if correct; a reset at 230 if wrong;
        /// the open sound at 260; then the lid lifts and the contents are claimed.
        /// </summary>
        protected override void Update()
        {
            if (this.alreadyTaken)
            {
                // At 0.03 per frame the lid reaches 0.9 after 30 frames and eases up by about 14
                // pixels.
                this.openLid = Math.Min(this.openLid + 0.03f, 0.9f);
                this.lid.Offset.Y = this.lid.OriginalOffset.Y + (int)PennerDoubleAnimation.BackEaseOut(this.openLid, 0.0, -14.0, 1.0);
            }
            // The counter is paused while the root plays its open or close animation, so the
            // sequence does not run during transitions.
            if (!this.unlocking || base.Root.Animating)
            {
                return;
            }
            // This test uses the value before the increment, so each sound comes 30 frames before
            // the digit check that follows it.
            if (this.unlockFrames < 150 && this.unlockFrames % 50 == 20)
            {
                SoundManager.PlaySound("UI_SecretBox_Mechanism", 1f, 0f, false, 0);
            }
            this.unlockFrames++;
            if (this.unlockFrames == 190 && this.currentCode.SequenceEqual(this.unlockCode))
            {
                base.Shake(0.5f, UIElementBase.ShakeModes.Normal);
            }
            // At 0.025 per frame the lid takes 36 frames to reach 0.9, moving up by about 32
            // pixels, and then the contents are claimed.
            if (this.unlockFrames > 260 && this.currentCode.SequenceEqual(this.unlockCode))
            {
                this.openLid = Math.Min(this.openLid + 0.025f, 0.9f);
                this.lid.Offset.Y = this.lid.OriginalOffset.Y + (int)PennerDoubleAnimation.BackEaseIn(this.openLid, 0.0, -32.0, 1.0);
                if (this.openLid >= 0.9f)
                {
                    this.ClaimContents();
                }
            }
            else if (this.unlockFrames == 180)
            {
                // The verdict comes after all three digit checks: a heavy shake and the reset
                // sound for a wrong code, the unlock sound for a right one.
                if (!this.currentCode.SequenceEqual(this.unlockCode))
                {
                    base.Shake(1f, UIElementBase.ShakeModes.Normal);
                    SoundManager.PlaySound("UI_SecretBox_Reset", 1f, 0f, false, 0);
                }
                else
                {
                    SoundManager.PlaySound("UI_SecretBox_Unlock", 1f, 0f, false, 0);
                }
            }
            else if (this.unlockFrames == 230)
            {
                if (!this.currentCode.SequenceEqual(this.unlockCode))
                {
                    // The new code is made against the digits just entered, so an unfound position
                    // cannot repeat a digit the player typed there.
                    FamilySecretBox.ScrambleCode(this.homeId, this.currentCode, this.unlockCode);
                    this.unlockFrames = 0;
                    this.unlocking = false;
                    this.closeHint.Disabled = UIElementBase.DisabledValues.Normal;
                    this.unlockHint.Disabled = UIElementBase.DisabledValues.Normal;
                    this.numberInput.Disabled = UIElementBase.DisabledValues.Normal;
                    bool anyReversed = false;
                    // Only buttons left on the pressed "button" animation from a correct digit
                    // check are played in reverse.
                    foreach (UISprite buttonSprite in this.buttons)
                    {
                        if (buttonSprite.Sprite.Animation != null && buttonSprite.Sprite.Animation.Name == "button")
                        {
                            buttonSprite.SetAnimation("UI/SecretBox", "reversebutton", false, new int?(6), false);
                            anyReversed = true;
                        }
                    }
                    if (anyReversed)
                    {
                        SoundManager.PlaySound("UI_SecretBox_Button", 1f, 0.5f, false, 0);
                    }
                    PopUpBoxPrefab.PopUpSimpleText("FamilySecretScrambled", null, null, 0, UIRoot.ClickOutsideActions.Close, 180, null, null, true, null);
                }
            }
            else if (this.unlockFrames == 260)
            {
                // Only a correct code gets this far, since a wrong one resets the counter to 0 at
                // 230.
                SoundManager.PlaySound("UI_SecretBox_Open", 1f, 0f, false, 0);
            }
            else if (this.unlockFrames <= 150 && this.unlockFrames % 50 == 0)
            {
                // Frames 50, 100 and 150 give indices 0, 1 and 2. For example, at 100 the second
                // entered digit is compared with the second unlock digit.
                int digitIndex = this.unlockFrames / 50 - 1;
                if (this.currentCode[digitIndex] == this.unlockCode[digitIndex])
                {
                    this.buttons[digitIndex].SetAnimation("UI/SecretBox", "button", false, new int?(6), false);
                    SoundManager.PlaySound("UI_SecretBox_Button", 1f, 0f, false, 0);
                }
                else
                {
                    this.buttons[digitIndex].Shake(0.5f, UIElementBase.ShakeModes.Normal);
                    SoundManager.PlaySound("UI_SecretBox_Fail", 1f, 0f, false, 0);
                }
            }
        }

        /// <summary>
        /// Fills unlockKeyCode with three random digits 0–9. Each digit is redrawn until it differs
        /// from currentKeyCode at the same position, and then the first positions are overwritten
        /// with the save's found numbers.
        /// </summary>
        public static void ScrambleCode(int homeid, List<int> currentKeyCode, List<int> unlockKeyCode)
        {
            unlockKeyCode.Clear();
            for (int i = 0; i < 3; i++)
            {
                unlockKeyCode.Add(BaseGame.randgenerator.Next(10));
            }
            for (int j = 0; j < unlockKeyCode.Count; j++)
            {
                // Redraws while the digit matches. For example, current [4, 7, 1] never gives an
                // unlock code with a 7 in the middle.
                while (unlockKeyCode[j] == currentKeyCode[j])
                {
                    unlockKeyCode[j] = BaseGame.randgenerator.Next(10);
                }
            }
            if (GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(homeid))
            {
                // Found numbers override the rule above. With found [2] and current [2, 7, 1], the
                // first digit is 2 even though it matches the entered digit.
                for (int k = 0; k < GameStatePlayGame.saveData.SavedSecretBoxes[homeid].NumbersFound.Count; k++)
                {
                    unlockKeyCode[k] = GameStatePlayGame.saveData.SavedSecretBoxes[homeid].NumbersFound[k];
                }
            }
        }

        /// <summary>
        /// One sprite per code digit; the digit checks in Update animate or shake the sprite at the
        /// same index.
        /// </summary>
        private UISprite[] buttons;

        /// <summary>
        /// True from AttemptUnlock until a reset or the claim; Update runs the sequence only while
        /// it is set.
        /// </summary>
        private bool unlocking;

        private int homeId;

        private int boxId;

        /// <summary>
        /// Frames elapsed since the unlock attempt started; the Update timeline is keyed on its
        /// value.
        /// </summary>
        private int unlockFrames;

        /// <summary>
        /// Moved vertically in Update to show the lid opening.
        /// </summary>
        private UIElementBase lid;

        /// <summary>
        /// Easing progress from 0 up to a cap of 0.9; reaching 0.9 in the unlock path triggers the
        /// claim.
        /// </summary>
        private float openLid;

        /// <summary>
        /// Read from the save when the box is built; it selects the already-open display and lid
        /// motion.
        /// </summary>
        private bool alreadyTaken;

        private UI_ControlHint closeHint;

        private UI_ControlHint unlockHint;

        private UINumberInput numberInput;

        /// <summary>
        /// The digits entered at the last attempt, compared position by position with unlockCode.
        /// </summary>
        private List<int> currentCode;

        private List<int> unlockCode;
    }
}
