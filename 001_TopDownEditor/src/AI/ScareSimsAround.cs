/*
 * Scares the sims within Radius of the tree's own sim through SimManager.ScareAllSimsAroundPoint,
 * centred on that sim's location, and succeeds in one call.
 */
using System;
using TopDownEditor.Editor;
using Microsoft.Xna.Framework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class ScareSimsAround : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.ScareSimsAround) { }
            /// <summary>
            /// EditorTooltip:The radius for the circle to scare npcs within.
            /// </summary>
            [EditorTooltip("The radius for the circle to scare npcs within.")]
            public int Radius;
        }
        #endregion

        public BehaviourData Data;

        public ScareSimsAround(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.ScareSimsAround, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // A tree without a sim has no centre to scare around, so it fails instead.
            if(Tree.Sim == null)
                return BehaviourStatus.Failure;

            // The tree's sim supplies the centre and is also passed as the last argument; Radius
            // is forwarded unchanged.
            SimManager.ScareAllSimsAroundPoint(Tree.Sim.moveComp.Location.Center, Data.Radius, Tree.Sim);
            return BehaviourStatus.Success;
        }

    }
}
