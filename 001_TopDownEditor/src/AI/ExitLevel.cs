/*
 * Sends the tree's sim to an exit of its current level and moves it to level LevelID on arrival.
 * Load picks the exit and starts the walk. Run succeeds once the sim's location overlaps the exit,
 * fails when routing has failed, and otherwise keeps reporting InProgress.
 */
using System;
using TopDownEditor.Editor;
using MonoProtoFramework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class ExitLevel : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.ExitLevel) { }
            /// <summary>
            /// EditorTooltip:Go to the exit to this level.
            /// </summary>
            [EditorTooltip("Go to the exit to this level.")]
            [Level]
            public int LevelID;
        }
        #endregion

        public ScriptObject_LevelExit Exit;
        public BehaviourData Data;

        public ExitLevel(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.ExitLevel, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            // Prefers the exit that links the current level to LevelID. When there is none, a
            // random exit of the current level is used instead, yet SetSimToLevel still sends the
            // sim to LevelID.
            Exit = GameStatePlayGame.Overview.GetLinkToLevel(Tree.Sim.CurrentLevel, Data.LevelID);

            if(Exit == null)
            {
                OverviewMap link;
                // Fails when the current level has no overview entry or that entry lists no exits
                // at all.
                if (!GameStatePlayGame.Overview.MapLookup.TryGetValue(Tree.Sim.CurrentLevel, out link))
                    return BehaviourStatus.Failure;

                if (link.LevelLinks.Count == 0)
                    return BehaviourStatus.Failure;

                Exit = link.LevelLinks.GetRandomItem();
            }

            Tree.Sim.Move(Exit.Location.Center);
            return BehaviourStatus.Success;
        }

        public override BehaviourStatus Run()
        {
            // Overlapping the exit rectangle counts as arrival; the sim does not need to reach its
            // centre.
            if(Exit.Location.Intersects(Tree.Sim.moveComp.Location))
            {
                SimManager.SetSimToLevel(Tree.Sim, Data.LevelID);
                return BehaviourStatus.Success;
            }

            if (Tree.Sim.moveComp.FailedRoute)
                return BehaviourStatus.Failure;

            return BehaviourStatus.InProgress;
        }
    }
}
