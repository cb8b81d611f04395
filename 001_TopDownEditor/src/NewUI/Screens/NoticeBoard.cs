/*
 * Builds the notice board screen and the witch hunter's route to it. OpenWitchHunter plays an
 * intro or a normal dialogue depending on whether the player knows the hunter's name. When the
 * dialogue ends, its root closes and the board opens in witch hunter mode. Open lays the board's
 * tasks out in eight slots whose order is shuffled with a seed derived from the tasks. As a
 * result, the same set of tasks gives the same layout each time.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor;

namespace TopDownEditor.NewUI.Screens
{
    static class NoticeBoard
    {
        #region Static
        /// <summary>
        /// Scratch list reused by Open. Open fills it, pads it with nulls to eight slots and clears
        /// it again at the end.
        /// </summary>
        static List<NoticeboardTask> tasks = new List<NoticeboardTask>(8);
        #endregion
        #region Modes
        public static void OpenWitchHunter(ScriptSimBase hunter)
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
            root.BlurGameWorld = Blurer.Modes.Standard;
            // The name is added to the player's known info only after the dialogue is built. So
            // the first visit gets the intro and later visits get the normal dialogue.
            if (!GameStatePlayGame.player.KnowsInfo(InfoType.NAME, hunter.UniqueID))
            {
                var dialogue = new DialogueConversation(root, hunter, DialogueConversation.Modes.CustomGroup, "WitchHunterIntro");
                dialogue.SetEndAction(() =>
                {
                    root.Manager.RequestCloseRoot();
                    Open(UI_Noticeboard.NoticeboardMode.Witchhunter);
                });
            }
            else
            {
                var dialogue = new DialogueConversation(root, hunter, DialogueConversation.Modes.CustomSingle, "WitchHunterNormal");
                dialogue.SetEndAction(() =>
                {
                    root.Manager.RequestCloseRoot();
                    Open(UI_Noticeboard.NoticeboardMode.Witchhunter);
                });
            }

            GameStatePlayGame.player.AddKnownInfo(hunter as ScriptSim_NPC, InfoType.NAME);
        }

        public static void Open(UI_Noticeboard.NoticeboardMode mode)
        {
            GameStatePlayGame.player.ui_Noticeboard.Mode = mode;
            GameStatePlayGame.player.ui_Noticeboard.CalculateNoticeboardContents();
            tasks.AddRange(GameStatePlayGame.player.ui_Noticeboard.tasks);
            while (tasks.Count < 8) tasks.Add(null);

            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
            UINineSlice panel = new UINineSlice(root, UINineSlice.Types.NoticeBoard, new Rectangle(16, 40, 608, 304));
            new UISprite(panel, "UI/Misc", "noticeboard_leg", new Point(-256, 58)).Align(UIElementBase.Aligns.Bottom);
            new UISprite(panel, "UI/Misc", "noticeboard_leg", new Point(256, 58)).Align(UIElementBase.Aligns.Bottom);

            // The seed sums the IDs of each task, so it does not depend on list order. The shuffle
            // and each note's use of r repeat for the same tasks.
            int seed = 0;
            foreach (var item in tasks)
            {
                if (item != null) seed += item.NoticeID + item.TaskGiverID + item.TextID;
            }

            Random r = new Random(seed);
            tasks.Shuffle(r);

            int i = 0;
            foreach (var item in tasks)
            {
                if (item != null)
                    new NoticeBoardNote(panel, new Point(i % 4 * 145, 16 + (int)(i / 4f) * 140), item, r, false);
                i++;
            }

            UI_ControlHint close = new UI_ControlHint(root, UIRoot.Corners.TopRight, "UI_Close", UIManagerBase.Actions.Cancel);
            close.Activated += UIManagerBase.Instance.RequestCloseRoot;

            // Empties the static list so the next Open starts from the board's fresh contents.
            tasks.Clear();
        }
        #endregion
    }
}
