/*
 * Walks the tree's sim to a level marker held in a tree variable. Load checks that the variable
 * exists, caches the marker, starts the walk and stops the player from halting the sim; Unload
 * turns that back on. Run fails once the marker is no longer among the current map's GameObjects.
 * Otherwise it re-issues the walk whenever the sim's destination differs from the marker centre,
 * and succeeds on arrival.
 */
using System;
using System.Linq;
using TopDownEditor.Editor;
using Microsoft.Xna.Framework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class GoToLevelMarker : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.GoToLevelMarker) { }
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string VariableName;
        }
        #endregion

        public BehaviourData Data;

        public ScriptObject_LevelMarker TargetMarker;

        public GoToLevelMarker(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.GoToLevelMarker, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            object value;
            // A missing variable throws ArgumentException rather than returning Failure, so a
            // misnamed VariableName shows up as an exception during Load.
            if (!Tree.State.Variables.TryGetValue(Data.VariableName, out value))
                throw new ArgumentException("Tree state variable doesn't exist " + Data.VariableName, "variable");

            TargetMarker = BehaviourTreeUtility.GetTreeVariable<ScriptObject_LevelMarker>(Data.VariableName, Tree);
            Tree.Sim.Move(TargetMarker.Location.Center);
            Tree.Sim.SetStopByPlayerTarget(false);
            return BehaviourStatus.Success;
        }

        public override void Unload()
        {
            Tree.Sim.SetStopByPlayerTarget(true);
        }

        public override BehaviourStatus Run()
        {
            if (!GameStatePlayGame.currentMap.GameObjects.Contains(TargetMarker))
                return BehaviourStatus.Failure;

            // Re-issuing the move undoes anything that changed the sim's destination since Load.
            if (Tree.Sim.Destination != TargetMarker.Location.Center)
                Tree.Sim.Move(TargetMarker.Location.Center);


            if (Tree.Sim.HasReachedDestination())
                return BehaviourStatus.Success;

            return BehaviourStatus.InProgress;
        }
    }
}
