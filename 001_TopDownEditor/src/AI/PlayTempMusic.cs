/*
 * Switches the game to a temporary music track named by MusicName. Run first sets the track up in
 * NAudioMusicManager's cache, with the configured music volume and delayed looping. It then hands
 * the cached entry to GameStatePlayGame.SwitchInTempMusic and succeeds in one call.
 */
using System;
using TopDownEditor.Editor;
using MonoProtoFramework.Audio;
using MonoProtoFramework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class PlayTempMusic : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.PlayTempMusic) { }
            /// <summary>
            /// EditorTooltip:The name of the music to play.
            /// </summary>
            [EditorTooltip("The name of the music to play.")]
            public string MusicName;
        }
        #endregion

        public BehaviourData Data;

        public PlayTempMusic(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.PlayTempMusic, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            NAudioMusicManager.SetupCachedMusic(Data.MusicName, ConfigSetup.GetMusicVolume(), LoopingState.LoopWithDelay, OnEndVolumeZero.Stop, true);
            // The CachedAudioMusic lookup relies on the setup call above having stored an entry
            // under the same MusicName, so the two lines must keep this order.
            GameStatePlayGame.SwitchInTempMusic(NAudioMusicManager.CachedAudioMusic[Data.MusicName], false, true);

            return BehaviourStatus.Success;
        }
    }
}
