/*
 * Reveals the answers to an intro question one at a time. SetQuestion opens a dialogue overlay
 * holding PottIntroAnswers and has the sim speak the question. Update is then called each frame to
 * count frames and reveal the next answer after each delay, while holding the player in place.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor
{
    internal class UI_IntroQuestion
    {
        private string question;
        private int animProgress;
        private int showingAnswers;
        private int shownAnswer;

        PottIntroAnswers ui;

        public UI_IntroQuestion()
        {
        }

        public void SetQuestion(int questionId, string questiontag, ScriptSimBase sim)
        {
            question = questiontag;

            UIRoot root = UIManagerBase.Instance.AddNewOverlayRoot(UIRoot.OverlayLayers.Dialogue);

            ui = new PottIntroAnswers(root, questionId, question);

            animProgress = 0;
            showingAnswers = 0;

            GameStatePlayGame.player.TalkToPlayer(sim, questiontag, true, false, false, false, DialogueBox.Colors.Neutral);
        }

        /// <summary>
        /// Counting runs only while the UI manager has no current root and none waiting to be
        /// added. On the 41st counted Update the next answer is revealed, six reveals in all. The
        /// first four play a sound whose third argument rises by 0.1 each time, and the player is
        /// freed after the fifth.
        /// </summary>
        internal void Update()
        {
            if (UIManagerBase.Instance.HasCurrentRootOrRootToAdd == false)
            {
                if (showingAnswers < 5)
                {
                    GameStatePlayGame.player.SetPlayerMode(PlayerMode.StuckOnSpot, false);
                }
                else
                {
                    GameStatePlayGame.player.SetPlayerMode(PlayerMode.FreeMove, true);
                }
                if (showingAnswers >= 6)
                {
                    return;
                }
                animProgress++;
                if (BaseGame.IsDebugEnabled && BaseGame.IsKeyDown(Keys.OemPlus, false))
                {
                    // Debug shortcut: holding plus forces the next reveal on this frame.
                    animProgress = 41;
                }
                if (animProgress > 40)
                {
                    if (showingAnswers < 4)
                    {
                        SoundManager.Play("UI_Accept", 1f, (float)showingAnswers * 0.1f, 0, SoundManager.Types.SFX);
                    }
                    showingAnswers++;

                    ui.RevealAnswer();
                    animProgress = 0;
                }
            }
        }

        internal void DrawUI(BaseGame game)
        {
        }

        private void DrawQuestion(BaseGame game, int boxmargin, string question, Point position, float inalpha)
        {
        }
    }
}
