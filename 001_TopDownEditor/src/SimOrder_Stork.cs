/*
 * Scripts a delivery sim. It plays a downward walk until the player has no baby left to deliver,
 * then switches to a downward run. Once off screen it is removed as a temporary sim.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    class SimOrder_Stork : SimOrder
    {
        public enum ScriptProgress { AWAITING_APPROACH, AFTER_DELIVERY }
        /// <summary>
        /// An instance field, so each stork sim tracks its own stage.
        /// </summary>
        public ScriptProgress scriptprogress = ScriptProgress.AWAITING_APPROACH;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            sim.AnimComp.SetPermanentOverrideState(AnimationState.DOWN_WALK, true, false, false);
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            switch (scriptprogress)
            {
                case ScriptProgress.AWAITING_APPROACH:

                    // The delivery counts as done once HasBabyToDeliver reports false.
                    if (GameStatePlayGame.saveData.PlayerData.HasBabyToDeliver() == false)
                    {
                        sim.AnimComp.SetPermanentOverrideState(AnimationState.DOWN_RUN, true, false, false);
                        scriptprogress = ScriptProgress.AFTER_DELIVERY;
                    }
                    break;
                case ScriptProgress.AFTER_DELIVERY:
                    if (sim.IsOnScreen() == false)
                    {
                        // Removal waits until the sim is off screen, so it never vanishes in view.
                        SimManager.RemoveTemporarySim(sim);
                    }
                    break;
            }
        }

        /// <summary>
        /// True when dialogue has closed: no active UI with MainDialogue on, or FreeMove with it
        /// off.
        /// </summary>
        static bool HasEndedTalking()
        {
            return (Settings.MainDialogue && BaseGame.uiManager.IsUIActive == false) ||
             (Settings.MainDialogue == false && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove));
        }

        internal override void AdjustToLevelLoad()
        {
        }

        internal override void Draw(BaseGame game)
        {
        }
    }
}
