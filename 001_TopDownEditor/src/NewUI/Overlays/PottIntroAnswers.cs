/*
 * Builds four answer cards for one intro question and reveals them one at a time. For each index,
 * the constructor creates a hidden card holding a three-slice panel with the localized answer text
 * and a reward line chosen by questionTag. The reward is a stat name with +2 for Q1 and Q2V1 to
 * Q2V4, or an item's display name for Q3. RevealAnswer animates the next card in, in index order,
 * and Update destroys Root once the renderer's transition-out has completed.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Overlays
{
    public class PottIntroAnswers : UIElementBase
    {
        /// <summary>
        /// Card roots by index; RevealAnswer shows them starting from 0.
        /// </summary>
        public UIElementBase[] answers;

        /// <summary>
        /// How many cards RevealAnswer has shown, which is also the index of the next card to show.
        /// </summary>
        private int answersRevealed;

        private float counter;

        private int questionId;

        public PottIntroAnswers(UIElementBase parent, int question, string questionTag) : base(parent, new Rectangle(0, 0, 1, 1), false)
        {
            questionId = question;
            Align((Aligns)1);
            answers = new UIElementBase[4];
            for (int i = 0; i < 4; i++)
            {
                // The cards form a shallow arch: the outer cards at x ±210 sit 46 pixels lower
                // than the inner ones at ±80, and index 0 is leftmost, so cards are revealed left
                // to right.
                Point cardPosition = new Point(-210, 56);
                if (i == 1)
                {
                    cardPosition = new Point(-80, 10);
                }
                if (i == 2)
                {
                    cardPosition = new Point(80, 10);
                }
                if (i == 3)
                {
                    cardPosition = new Point(210, 56);
                }
                // Each card starts hidden so RevealAnswer can animate it in.
                answers[i] = ((UIElementBase)new UIEmpty(this, new Rectangle(cardPosition.X, cardPosition.Y, 128, 32))
                {
                    Visible = false
                }).Align((Aligns)1);
                ThreeSlice threeSlice = ((UIElementBase)new ThreeSlice(answers[i], "UI/ThreeSlice", "PottIntro", Point.Zero, 40, null, 0, false, true, TextStyleEnum.MiniInfoBold, true, false, null)).Align((Aligns)1) as ThreeSlice;
                // The answer text key joins questionTag, 'A' and the one-based index, so Q1 with
                // index 0 gives Q1A1.
                UILabel answerLabel = ((UIElementBase)new UILabel(threeSlice, TextManager.GiveMeTextFromSingleLineGroup(string.Format("{0}A{1}", questionTag, i + 1), null, true, ""), new Point(0, 16), (UILabel.TextHAlignments)1, (UILabel.TextVAlignments)0, int.MaxValue, (UILabel.WriteStyles)0, TextStyleEnum.Name, true, null, true)).Align((Aligns)1) as UILabel;
                string newText = "";
                string rewardName;
                // Each known tag maps the four indices to a reward. An unknown tag leaves
                // rewardName empty, and since no branch below matches it, the reward line is empty
                // too.
                switch (questionTag)
                {
                    case "Q1":
                        rewardName = i switch
                        {
                            0 => "Barter", 
                            1 => "Virility", 
                            2 => "Toughness", 
                            3 => "Stamina", 
                            _ => "", 
                        };
                        break;
                    case "Q2V1":
                        rewardName = i switch
                        {
                            0 => "Speed", 
                            1 => "Constitution", 
                            2 => "Stamina", 
                            3 => "Strength", 
                            _ => "", 
                        };
                        break;
                    case "Q2V2":
                        rewardName = i switch
                        {
                            0 => "Intelligence", 
                            1 => "Speed", 
                            2 => "Toughness", 
                            3 => "Charm", 
                            _ => "", 
                        };
                        break;
                    case "Q2V3":
                        rewardName = i switch
                        {
                            0 => "Accuracy", 
                            1 => "Intelligence", 
                            2 => "Virility", 
                            3 => "Strength", 
                            _ => "", 
                        };
                        break;
                    case "Q2V4":
                        rewardName = i switch
                        {
                            0 => "Barter", 
                            1 => "Intelligence", 
                            2 => "Constitution", 
                            3 => "Charm", 
                            _ => "", 
                        };
                        break;
                    case "Q3":
                        // Q3 rewards are items, looked up by id in LootManager.FullItemLookup to
                        // get their display names.
                        rewardName = i switch
                        {
                            0 => LootManager.FullItemLookup[847].DisplayName, 
                            1 => LootManager.FullItemLookup[850].DisplayName, 
                            2 => LootManager.FullItemLookup[852].DisplayName, 
                            3 => LootManager.FullItemLookup[851].DisplayName, 
                            _ => "", 
                        };
                        break;
                    default:
                        rewardName = "";
                        break;
                }
                if (questionTag == "Q1")
                {
                    // Stat rewards are shown as the text for the UI_Stats_ key plus a fixed +2;
                    // for example, Q1 index 0 uses UI_Stats_Barter.
                    newText = $"{TextManager.Get($"UI_Stats_{rewardName}")} +2";
                }
                else if (questionTag == "Q2V1")
                {
                    newText = $"{TextManager.Get($"UI_Stats_{rewardName}")} +2";
                }
                else if (questionTag == "Q2V2")
                {
                    newText = $"{TextManager.Get($"UI_Stats_{rewardName}")} +2";
                }
                else if (questionTag == "Q2V3")
                {
                    newText = $"{TextManager.Get($"UI_Stats_{rewardName}")} +2";
                }
                else if (questionTag == "Q2V4")
                {
                    newText = $"{TextManager.Get($"UI_Stats_{rewardName}")} +2";
                }
                else if (questionTag == "Q3")
                {
                    // Item rewards show only the display name, with no bonus suffix.
                    newText = rewardName;
                }
                UILabel rewardLabel = ((UIElementBase)new UILabel(threeSlice, newText, new Point(0, 37), (UILabel.TextHAlignments)1, (UILabel.TextVAlignments)0, int.MaxValue, (UILabel.WriteStyles)0, TextStyleEnum.Name, false, null, true)).Align((Aligns)1) as UILabel;
                // The panel is at least 156 wide and wide enough for both lines with their
                // padding: an answer 100 wide and a reward 120 wide give max(156, 128, 184) = 184.
                threeSlice.Offset.Width = Math.Max(156, Math.Max(answerLabel.RenderedWidth + 28, rewardLabel.RenderedWidth + 64));
            }
        }

        protected override void Update()
        {
            // Destroys Root, not just this element, once a transition is running and its out-phase
            // is complete.
            if (Renderer.Instance.Transitioning && Renderer.Instance.TransitionOutComplete)
            {
                ((UIElementBase)Root).Destroy();
            }
        }

        public void RevealAnswer()
        {
            // Calls after the fourth card has been shown do nothing.
            if (answersRevealed >= 4)
            {
                return;
            }
            // Animates the next card in, then advances the count so the following call moves on to
            // the next index.
            answers[answersRevealed].AnimateIn((AnimationTypes)2, 1f, 1f, 0f, false, null, null);
            answersRevealed++;
        }
    }
}
