/*
 * Implements a date task that finishes after the player plays music for the NPC. While music is
 * playing, each Update call raises a counter that triggers three chat lines at set counts. At 250
 * counted calls the NPC adds an adoring opinion reaction and the step is marked finished.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Steamworks;
using System.Xml.Serialization;
using TopDownEditor.NewUI;


namespace TopDownEditor
{
    public class PlayMusicDateStep : DateStep
    {
        public PlayMusicDateStep()
        {

        }

        /// <summary>
        /// Counts only the Update calls during which music is playing. It is never reset, so
        /// stopping and restarting the music resumes the count rather than starting over.
        /// </summary>
        int count;

        public PlayMusicDateStep(ScriptSim_NPC npc) : base(npc)
        {

        }

        public PlayMusicDateStep(ScriptSim_NPC npc, DateStep step) : base(npc, step)
        {

        }

        internal override string GetShortDescription()
        {
            return TextManager.Get("DateTaskMusic");

            
        }

        internal override void Update()
        {
            if(GameStatePlayGame.player.PlayingMusic != MusicPlayingType.None)
            {
                count++;
            // Each line fires once, because count passes each exact value only once: at 10, 80 and
            // 200 counted calls.
            if (count == 10)
                NPC.talkComponent.AddDialogue(TextManager.Get("DateChatMusicPlaying1"), 2);
            if (count == 80)
                NPC.talkComponent.AddDialogue(TextManager.Get("DateChatMusicPlaying2"), 2);
            if (count == 200)
                NPC.talkComponent.AddDialogue(TextManager.Get("DateChatMusicPlaying3"), 2);
                if (count == 250)
                {
                    NPC.Opinion.AddReaction(OpinionType.ADORING, 1, false, false);
                    Finished = true;
                }
            }
        else
            {
                // Once at least two calls have been counted, every Update without music queues the
                // stopped line.
                if(count > 1) NPC.talkComponent.AddDialogue(TextManager.Get("DateChatMusicStopped"), 2);
            }
            
        }

        internal override bool ShouldFollow()
        {
            return true;
        }
    }
}
