/*
 * Opens a named level exit through the play-game state as a single-step tree action. Run passes on
 * the authored exit name and reports Success at once.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class OpenLevelExit : Behaviour
    {
        public BehaviourData Data;

        public OpenLevelExit(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.OpenLevelExit, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The outcome of this call is not read, so the node succeeds whatever name LevelExit
            // holds.
            GameStatePlayGame.OpenLevelExit(Data.LevelExit);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// LevelExit is the name handed to GameStatePlayGame.OpenLevelExit.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string LevelExit;

            public BehaviourData() : base(BehaviourType.OpenLevelExit)
            {
            }
        }
    }
}
