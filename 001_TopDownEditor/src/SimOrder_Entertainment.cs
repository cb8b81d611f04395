/*
 * Plays a performer's set. The constructor loads the songs of a numbered list, and Init puts the
 * sim in an excited pose with random and event chatter switched off. Each update drives the
 * current song and moves to the next one when it finishes. When the last song finishes, the order
 * is cleaned up and HasFinishedSet is set.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class SimOrder_Entertainment : SimOrder
    {
        /// <summary>
        /// Song names keyed by set id, passed to Song.Load in order.
        /// </summary>
        private static Dictionary<int, List<string>> SongLists = new Dictionary<int, List<string>>() { { 1, new List<string> { "Bard draft 1", "Bard draft 2" } },
                                                                                                                    { 2, new List<string> { "Juggler jokes 1" } },
                                                                                                                    { 3, new List<string> { "Mummer Dance", "Mummer Dance" } },
                                                                                                                    { 4, new List<string> { "Bard draft 1", "Bard draft 3" } },
                                                                                                                    { 5, new List<string> { "Juggler jokes 2"} } };
        private List<Song> songs = new List<Song>();
        private Song currentSong = new Song();
        public bool HasFinishedSet = false;

        public SimOrder_Entertainment(int songListID)
        {
            // Unknown ids fall back to set 3.
            if (!SongLists.ContainsKey(songListID))
                songListID = 3;

            for (int i = 0; i < SongLists[songListID].Count; i++)
                songs.Add(Song.Load(SongLists[songListID][i]));

           
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            sim.AnimComp.TrySettingTempState(AnimationState.LEFT_EXCITED, true);
            sim.talkComponent.AllowRandomLines = false;
            sim.talkComponent.relativePosition = new Point(70,5);
            if(sim as ScriptSim_NPC != null)
            {
                (sim as ScriptSim_NPC).CanSayEventLines = false;
            }

            // Every list has at least one entry, so the set starts on its first song.
            currentSong = songs[0];
        }

        public override void Update()
        {
           
            if(currentSong != null)
            {
                currentSong.Update(sim);

                if (currentSong.Finished)
                {
                    currentSong.Cleanup();
                    // Progress is found by the song's position in the list. The last position
                    // cleans up the order instead of advancing.
                    if (songs.IndexOf(currentSong) == songs.Count - 1)
                    {
                        this.Cleanup();
                        HasFinishedSet = true;
                    }
                    else
                         currentSong = songs[songs.IndexOf(currentSong) + 1];
                }
            }
        }

        protected override void InternalCleanup()
        {
            // Stops the active music and nulls the song, after which Update does nothing.
            if(currentSong != null)
            {
                currentSong.StopMusic(currentSong.ActiveMusicName);

                currentSong = null;
            }
        }
    }
}
