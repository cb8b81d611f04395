/*
 * Shows a bottom-centred dialogue panel with a speaker name, an optional big avatar with a heart
 * bar, and a typewritten text label. Each public constructor works out a display name and an
 * avatar source from a name key, a sim id or a sim object, then calls Init, which builds the
 * nine-slice frame, the top bar, a clipped label area and the "next" indicator. SetText only
 * stores pending text, and Update copies it into the label once the box has stopped animating.
 * When the typewriter finishes and BlockEnding is off, Update runs the end action or asks the
 * manager to close the root. While the root pauses time, Update also keeps the speaker's and the
 * player's animations and the camera running.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI
{
    public class DialogueBox : UIElementBase
    {
        private bool testMode;
        private bool playedEndSound;
        private UISim uiSim;
        private ScriptSimBase sim;
        private UISprite icon;
        private UILabel label;
        private UILabel simName;
        private UISprite nextSprite;
        /// <summary>
        /// Pending text, or null when nothing is waiting. SetLabel consumes it, either from Update
        /// on the first frame the box is not animating or from SetText when it is asked to apply
        /// the text at once.
        /// </summary>
        private string nextText;
        /// <summary>
        /// This is a multicast delegate: SetEndAction appends to it, so repeated calls chain
        /// handlers. While it is null, a finished typewriter closes the root instead.
        /// </summary>
        private Action endAction;
        /// <summary>
        /// Sine phase for the bobbing "next" indicator. It grows by 0.2 per frame while the
        /// indicator shows and returns to zero when it hides.
        /// </summary>
        private float bounceNextSprite;
        private UINineSlice nineSlice;
        private ThreeSlice topBar;

        /// <summary>
        /// SetColor indexes both arrays with (int)Colors, so each must keep the enum's order:
        /// Neutral, Gossip, NPCStory, Story.
        /// </summary>
        private static readonly string[] HorizontalBars = new string[] { "dialogue_top", "dialogue_top_green", "dialogue_top_blue", "dialogue_top_orange" };
        private static readonly UINineSlice.Types[] BoxTypes = new UINineSlice.Types[] { UINineSlice.Types.Dialogue_Square, UINineSlice.Types.Dialogue_Square_Green, UINineSlice.Types.Dialogue_Square_Blue, UINineSlice.Types.Dialogue_Square_Orange };

        /// <summary>
        /// While true, finishing the typewriter neither closes the root nor runs the end action,
        /// and no indicator is shown at the final end of the text.
        /// </summary>
        public bool BlockEnding { get; set; }
        public float? OverridePitch { get; set; }
        /// <summary>
        /// OverridePitch wins when it is set. Otherwise the age band of the sim gives 0.7, 0.4 or
        /// 0.1, and a female sim adds 0.3, so a female below AdultChange gets 1.0. Without a sim
        /// the pitch is 0.5.
        /// </summary>
        private float Pitch
        {
            get
            {
                if (OverridePitch != null)
                {
                    return (float)OverridePitch;
                }
                else
                {
                    if (sim != null)
                    {
                        float genderPitch = sim.SimGender != Gender.Female ? 0 : .3f;
                        if (sim.GetCurrentAge() < ScriptSim_NPC.AdultChange)
                        {
                            return .7f + genderPitch;
                        }
                        else if (sim.GetCurrentAge() < ScriptSim_NPC.ElderChange)
                        {
                            return .4f + genderPitch;
                        }
                        else
                        {
                            return .1f + genderPitch;
                        }
                    }
                }
                return .5f;
            }
        }

        /// <summary>
        /// Name keys given to the name-key constructor map to avatar ids for UISim. A key that is
        /// not listed yields -1, which Init treats as no avatar.
        /// </summary>
        private static readonly Dictionary<string, int> NameKeyAvatars = new Dictionary<string, int>()
        {
            { "Sibling", 43 },
            { "HighPriest", 85 },
            { "Pott", 110 },
            { "HagSally", 10000000 },
            { "HagAlice", 10000001 },
            { "HagBetty", 10000002 },
            { "HubbardDog", 10000003 },
            { "SiblingYoung", 20000000 },
            { "Fairweather", 44 },
            { "Wright", 117 },
            { "Healer", 118 },
            { "Merchant", 119 },
        };

        public UILabel Label
        {
            get
            {
                return label;
            }
        }

        public enum Colors { Neutral, Gossip, NPCStory, Story }
        /// <summary>
        /// Holds when the visible label has reached its end and is waiting for a press while ending
        /// is blocked, so the caller must decide what happens next.
        /// </summary>
        public bool BlockedWaitingAtEnd
        {
            get
            {
                return label.Visible && BlockEnding && label.TypeWriterAtEnd && label.WaitForButtonPress;
            }
        }
        public bool WaitForButtonPress
        {
            get
            {
                return label.WaitForButtonPress;
            }
        }
        public bool TypeWrittenAllText
        {
            get
            {
                return label.TypeWrittenAllText;
            }
        }

        public bool TypeWrittenAllTextAndWaitingForButton
        {
            get
            {
                return label.Visible && label.TypeWrittenAllText && label.WaitForButtonPress;
            }
        }

        public void SetWriteStyle(UILabel.WriteStyles style)
        {
            label.writeStyle = style;
        }

        public UILabel.WriteStyles GetWriteStyle()
        {
            return label.writeStyle;
        }

        /// <summary>
        /// The height is 32 plus 16 per line, so 2 lines give 64. The name is looked up from
        /// "Name_" plus the key. The sim is not passed on to Init, so no heart bar is built and the
        /// pitch stays at its default unless it is overridden.
        /// </summary>
        public DialogueBox(UIElementBase parent, string nameKey, ScriptSim_NPC sim, string text = null, int lines = 2, PaletteSwapInstance forcePaletteSwap = null)
            : base(parent, new Rectangle(0, -16, 360, 32 + (16 * lines)))
        {
            var name = TextManager.GiveMeTextFromSingleLineGroup("Name_" + nameKey, sim, true);
            Init(name, NameKeyAvatars.ContainsKey(nameKey) ? NameKeyAvatars[nameKey] : -1, null, text, lines, forcePaletteSwap);
        }
        /// <summary>
        /// An unresolved id gives the name "Unknown" with avatar id 0, which still counts as an
        /// avatar because it is &gt;= 0. A resolved sim supplies only its name and id, so there is
        /// no heart bar and the default pitch applies.
        /// </summary>
        public DialogueBox(UIElementBase parent, int simID, string text = null, int lines = 2, int width = 360)
            : base(parent, new Rectangle(0, -16, width, 32 + (16 * lines)))
        {
            ScriptSimBase sim = SimManager.GetSimFromPermOrTempLists(simID);
            if (sim == null)
            {
                Init("Unknown", 0, null, text, lines, null, width);
                return;
            }
            Init(sim.DisplayName, sim.UniqueID, null, text, lines, null, width);
        }
        /// <summary>
        /// A null sim gives the custom name or an empty one and no avatar. A sim with UniqueID 0
        /// gets no avatar, but it still drives the pitch, and a DisplayName of "NPC" is replaced by
        /// GetDialogueBoxName.
        /// </summary>
        public DialogueBox(UIElementBase parent, ScriptSimBase sim, string text = null, int lines = 2, int width = 360, bool typeWriteSound = true, string customName = null)
            : base(parent, new Rectangle(0, -16, width, 32 + (16 * lines)))
        {
            if (sim == null)
            {
                Init(customName == null ? "" : customName, -1, null, text, lines, null, width, typeWriteSound);
                return;
            }
            if (sim.UniqueID == 0)
            {
                Init(sim.DisplayName == "NPC" ? sim.GetDialogueBoxName() : sim.DisplayName, null, sim, text, lines, null, width, typeWriteSound);
                return;
            }
            Init(sim.DisplayName, null, sim, text, lines, null, width, typeWriteSound);
        }
        /// <summary>
        /// The avatar flag drives the layout. Without an avatar the text area moves 48 left and
        /// widens by 48, the name moves from x 65 to x 24, and the top bar is 64 narrower: 284
        /// instead of 348 at width 360.
        /// </summary>
        private void Init(string name, int? avatarId, ScriptSimBase sim, string text, int lines = 2, PaletteSwapInstance forcePaletteSwap = null, int width = 360, bool typeWriteSound = true)
        {
            this.sim = sim;
            bool avatar = (sim != null && sim.UniqueID != 0) || (avatarId != null && avatarId >= 0);
            Align(Aligns.BottomCenter);
            nineSlice = new UINineSlice(this, UINineSlice.Types.Dialogue_Square, new Rectangle(0, 0, width, 32 + (16 * lines)), UINineSlice.Modes.Three, true, ScrollBar.Styles.Inventory);

            topBar = new ThreeSlice(nineSlice, "UI/ThreeSlice", "dialogue_top", new Point(6, 8), avatar ? Offset.Width - 12 : Offset.Width - 12 - 64);

            int withoutAvatarWidth = !avatar ? 48 : 0;
            // ScissorChildren clips the label to lines*16+3 pixels, so text beyond the visible
            // lines is hidden rather than overflowing.
            UIEmpty uie = new UIEmpty(nineSlice, new Rectangle(63 - withoutAvatarWidth, 19, 300 + withoutAvatarWidth, (16 * lines) + 3)) { ScissorChildren = true };
            // The label width is the box width minus 70 plus the no-avatar gain. At width 360 that
            // is 290 with an avatar and 338 without.
            label = new UILabel(uie, null, new Rectangle(2, 3, Offset.Width - 70 + withoutAvatarWidth, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, lines, UILabel.WriteStyles.Auto, TextStyleEnum.BlackHaeretReduced, false, true) { LineHeight = 16, SpaceParagraphs = false }.Align(Aligns.TopLeft) as UILabel;
            label.TypeWriteSound = typeWriteSound ? "UI_Dialogue_Type" : null;
            simName = new UILabel(nineSlice, name, new Point(avatar ? 65 : 24, 4), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.NoTypeWrite, TextStyleEnum.GreyLock, true, null, true) { SolidBackground = new Color(243, 234, 216) };
            simName.DoNotQueue = true;
            if (avatarId != null && avatarId >= 0)
            {
                // The avatar container's vertical position depends on the line count: 22 for more
                // than 3 lines, 21 for 3, and 6 otherwise.
                var avatarEmpty = (new UIEmpty(this, new Point(6, lines > 3 ? 22 : lines > 2 ? 21 : 6))).Align(Aligns.TopLeft);
                uiSim = new UISim(avatarEmpty, (int)avatarId, new Point(2, 2), false, UISim.Types.BigAvatar, UISim.Outlines.None, new Color(243, 234, 216), false, forcePaletteSwap: forcePaletteSwap).Align(Aligns.BottomLeft) as UISim;
                new UISprite(avatarEmpty, "UI/Misc", "dialogue_avatar_bigbox");
            }
            else if (sim != null && sim.UniqueID != 0)
            {
                if (sim != null)
                {
                    var avatarEmpty = (new UIEmpty(this, new Point(6, lines > 3 ? 22 : lines > 2 ? 21 : 6))).Align(Aligns.TopLeft);
                    uiSim = new UISim(avatarEmpty, sim, new Point(2, 2), false, UISim.Types.BigAvatar, UISim.Outlines.None, new Color(243, 234, 216), false).Align(Aligns.BottomLeft) as UISim;
                    new UISprite(avatarEmpty, "UI/Misc", "dialogue_avatar_bigbox");
                }
            }
            // A heart bar appears only for a sim with a positive id, a shown avatar, and an id
            // outside UI_NPCOverview.SpecialSecretCharacter.
            if ((sim != null ? sim.UniqueID : 0) > 0 && avatar && !UI_NPCOverview.SpecialSecretCharacter.Contains(sim.UniqueID))
            {
                new HeartBar(this, new Point(6, 75), sim, TopDownEditor.NewUI.Screens.UISimRow.Styles.Paper, false);
            }

            if (text != null)
            {
                SetText(text);
            }
            nextSprite = new UISprite(this, "UI/Misc", "dialogue_next", new Point(-4, -5)).Align(Aligns.BottomRight) as UISprite;
        }
        /// <summary>
        /// uiSim exists only when Init built an avatar, so this needs a box that has one.
        /// </summary>
        private void SetSim(ScriptSimBase sim)
        {
            uiSim.SetSim(sim.UniqueID, UISim.Specials.None, NewSprite.Origins.BottomLeft);
        }
        public void SetEndAction(Action action)
        {
            endAction += action;
        }
        public void ClearEndAction()
        {
            endAction = null;
        }

        /// <summary>
        /// The text is only queued. instantlySetLabel pushes it into the label right away instead
        /// of on a later Update, and newSim swaps the avatar through SetSim, so it needs an avatar.
        /// </summary>
        public void SetText(string text, bool instantlySetLabel = false, ScriptSimBase newSim = null)
        {
            nextText = text;
            playedEndSound = false;

            if (instantlySetLabel)
            {
                SetLabel();
            }
            if (newSim != null)
            {
                SetSim(newSim);
            }
        }

        /// <summary>
        /// Sets BlockEnding so that completion cannot close the root, then advances the typewriter
        /// up to skipLines times. It returns true as soon as all text is written, and false if
        /// skipLines is 0 or the text outlasts the steps.
        /// </summary>
        public bool TestMode(int skipLines)
        {
            testMode = true;
            BlockEnding = true;
            label.InstantlyCompleteTypewriterDebugMode = true;
            for (int i = 0; i < skipLines; i++)
            {
                label.ProgressTypewriter();
                if (label.TypeWrittenAllText)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The top bar width comes from label.DisplayLines: Offset.Width-12 for more than 2 lines,
        /// otherwise 64 less. Non-neutral colours then subtract the icon's frame width. The icon is
        /// created once and reused.
        /// </summary>
        public void SetColor(Colors color)
        {
            nineSlice.SetType((int)BoxTypes[(int)color]);
            topBar.SetSpriteFrame(HorizontalBars[(int)color]);
            if (color == Colors.Neutral)
            {
                if (icon != null)
                {
                    icon.Visible = false;
                }
                topBar.Offset.Width = label.DisplayLines > 2 ? Offset.Width - 12 : Offset.Width - 12 - 64;
            }
            else
            {
                if (icon == null)
                {
                    icon = new UISprite(nineSlice, "UI/Misc", "dialogue_gossip", new Point(-4, -8));
                }
                switch (color)
                {
                    case Colors.Gossip:
                        icon.SetSprite("UI/Misc", "dialogue_gossip");
                        break;
                    case Colors.Story:
                        icon.SetSprite("UI/Misc", "dialogue_story");
                        break;
                    case Colors.NPCStory:
                        icon.SetSprite("UI/Misc", "dialogue_npcstory");
                        break;
                }
                icon.Visible = true;
                icon.Align(Aligns.TopRight);

                topBar.Offset.Width = label.DisplayLines > 2 ? Offset.Width - 12 : Offset.Width - 12 - 64;
                topBar.Offset.Width -= icon.Sprite.SpriteFrame.SourceSize.X;
                topBar.UpdatePosition(true);
            }
        }
        /// <summary>
        /// Only hides the label. A text still pending is later applied by Update, which makes the
        /// label visible again.
        /// </summary>
        public void ClearText()
        {
            label.Visible = false;
        }
        private void SetLabel()
        {
            label.SetText(nextText, true);
            label.Visible = true;
            nextText = null;
        }
        /// <summary>
        /// The whole update is skipped while the root is neither the current root nor an overlay,
        /// so a covered dialogue does not advance or play sounds.
        /// </summary>
        protected override void Update()
        {
            if (Root != null && !Root.IsCurrentRootOrOverlay)
            {
                return;
            }
            // The pitch is reassigned every frame, so a change to OverridePitch or to the sim's
            // age applies at once.
            label.Pitch = Pitch;
            if (!Animating && nextText != null)
            {
                SetLabel();
            }

            if (label.FinishedTypewriter && !BlockEnding)
            {
                // The progress sound is suppressed during transitions, during root or parent
                // animation, and while anything is hidden. Closing or running the end action still
                // happens.
                if (!Renderer.Instance.Transitioning && !Root.Animating && !Parent.Animating && Root.Visible && label.Visible)
                {
                    SoundManager.Play("UI_Dialogue_Progress");
                }
                if (endAction == null)
                {
                    Manager.RequestCloseRoot();
                }
                else
                {
                    endAction.Invoke();
                }
            }
            else if (!label.FinishedTypewriter && label.ActionedButtonPress)
            {
                // Pitch is 0.5 + Pitch/2, so a speaker pitch of 0.7 plays the slide at 0.85.
                SoundManager.Play("UI_Paper_Slide", .5f, .5f + Pitch / 2f);
                SoundManager.Play("UI_Dialogue_Progress", 1f, .5f);
            }

            // The indicator is shown only while the label waits for a press and the root is not
            // animating. Otherwise the else branch hides it and resets its bob.
            if (label.WaitForButtonPress && label.Visible && !Root.Animating)
            {
                if (!nextSprite.Visible && !BlockEnding)
                {
                    // Plays while the indicator is not yet visible, choosing the end sound at the
                    // final end and the part-end sound at a mid-text pause.
                    SoundManager.Play(label.TypeWriterAtEnd ? "UI_Dialogue_End" : "UI_Dialogue_PartEnd");
                }

                // With BlockEnding set, the indicator still appears at intermediate pauses but not
                // at the final end.
                if (!BlockEnding || !label.TypeWriterAtEnd)
                {
                    nextSprite.AnimateIn(AnimationTypes.Fade, 2f, .5f, 0f, true);
                    if (!nextSprite.Animating)
                    {
                        bounceNextSprite += .2f;
                        // The rounded sine gives a bob of at most one pixel above or below the
                        // original Y.
                        nextSprite.Offset.Y = nextSprite.OriginalOffset.Y - (int)Math.Round(Math.Sin(bounceNextSprite));
                    }

                    nextSprite.SetSprite("UI/Misc", label.TypeWriterAtEnd ? "dialogue_end" : "dialogue_next");
                }
            }
            else
            {
                nextSprite.Offset.Y = nextSprite.OriginalOffset.Y;
                nextSprite.Visible = false;
                bounceNextSprite = 0;
            }

            // While time is paused, the sim, the player's animation (unless riding) and the camera
            // are updated here by hand. On the root's first frame the player's moved-this-frame
            // flag is cleared.
            if (Root.IsPausingTime && sim != null)
            {
                if (Root.Frames == 1)
                {
                    GameStatePlayGame.player.MovementComp.ClearMovedThisFrame();
                }

                if (sim.AnimComp != null)
                {
                    sim.AnimComp.Update(sim);
                }
                if (!GameStatePlayGame.player.IsRiding())
                {
                    GameStatePlayGame.player.animComponent.Update(GameStatePlayGame.player);
                }
                BaseGame.camera.Update();
            }
        }
    }
}
