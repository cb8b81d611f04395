/*
 * A resizable area whose behaviour depends on the current map. On three named maps, every update
 * that finds the player overlapping the area calls Climb with fixed coordinates for that map. On
 * any other map it is a music zone: entering the area switches in the temporary track named by
 * MusicName once that track is cached and ready, and leaving fades it out and resumes the level
 * music. InTrigger tracks whether the player is inside, so each switch happens once per visit.
 * ResetTrigger clears it, and SetMusicName caches the new track before use.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Audio;
using System;

namespace TopDownEditor
{
    public class TriggerObject : ScriptableGameObject
    {
        bool InTrigger = false;
        /// <summary>
        /// The temporary track to play, used as the key into the music manager's cached audio.
        /// </summary>
        String MusicName = "Apothecary(loop)";

        public TriggerObject()
        {
            Updateable = true;
        }

        /// <summary>
        /// Builds an instance from a prefab. Only Copy runs here, so MusicName keeps its default.
        /// </summary>
        public TriggerObject(TriggerObject fabbedObject)
        {
            Copy(fabbedObject);
        }

        internal override bool IsInstanceResizable()
        {
            return true;
        }

        public override void Draw(BaseGame game)
        {
            if (GameStateGameModeEditor.ShowGameObjectDetails)
                game.DrawColoredRectangle(Location, Color.Red * 0.5f);
        }

        /// <summary>
        /// Two triggers are equivalent only when both are TriggerObjects naming the same music.
        /// </summary>
        public override bool EquivalentTo(object obj)
        {
            TriggerObject to = obj as TriggerObject;
            if (to != null)
                return to.MusicName == MusicName;
            return false;
        }

        /// <summary>
        /// Clearing InTrigger makes the next overlap start the temporary music again, even if the
        /// player is already inside.
        /// </summary>
        internal void ResetTrigger()
        {
            InTrigger = false;
        }

        /// <summary>
        /// Loads the track at the configured music volume with trimmed looping, so it can be ready
        /// before the player enters.
        /// </summary>
        internal void SetMusicName(string name)
        {
            MusicName = name;
            NAudioMusicManager.SetupCachedMusic(MusicName, ConfigSetup.GetMusicVolume(), LoopingState.LoopedWithTrim);
        }

        public override void Update()
        {
            if (GameStatePlayGame.IsCurrentMap(LevelLookup.Dreamers_Nook))
            {
                if (GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp.Location.Intersects(Location))
                {
                    GameStatePlayGame.player.Climb(5806, 1898);
                }
            }
            else if (GameStatePlayGame.IsCurrentMap(LevelLookup.Mosswhisper_Ruin))
            {
                if (GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp.Location.Intersects(Location))
                {
                    GameStatePlayGame.player.Climb(2099, 5322);
                }
            }
            else if (GameStatePlayGame.IsCurrentMap(LevelLookup.The_Circle))
            {
                if (GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp.Location.Intersects(Location))
                {
                    GameStatePlayGame.player.Climb(7390, 2770);
                }
            }
            else
            {
                //old music trigger
                if (!InTrigger)
                {
                    // If the track is not ready yet, InTrigger stays false and the check repeats
                    // on each update while the player is inside.
                    if (GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp.Location.Intersects(Location))
                    {
                        if (NAudioMusicManager.IsMusicReadyToPlay(MusicName))
                        {
                            GameStatePlayGame.SwitchInTempMusic(NAudioMusicManager.CachedAudioMusic[MusicName], false, true);
                            InTrigger = true;
                        }
                    }
                }
                else
                {
                    // Leaving the area, while a player exists, fades the temporary track and
                    // restores the level music, ready for the next entry.
                    if (GameStatePlayGame.player != null && !GameStatePlayGame.player.MovementComp.Location.Intersects(Location))
                    {
                        GameStatePlayGame.FadeTempMusicAndResumeLevelMusic();
                        InTrigger = false;
                    }
                }
            }
        }

        internal override string GetObjectInfo()
        {
            return "Collision";
        }

        internal override bool HasSecondThing()
        {
            return false;
        }
    }
}
