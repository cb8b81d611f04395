/*
 * Plays an animation on a sim held in a tree variable and waits for it to end. Load resolves the
 * sim and asks its animation component for a temporary state. Run resolves the same variable again
 * on each tick and reports InProgress until the active animation has finished, then Success. Load
 * has to run first, or Run polls whatever animation was already playing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class PlaySimAnimation : Behaviour
    {
        public ScriptObject_LevelExit Exit;
        public BehaviourData Data;

        public PlaySimAnimation(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.PlaySimAnimation, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            ScriptSimBase sim = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable);

            // If the component refuses the temporary state, the node fails during Load.
            if (!sim.AnimComp.TrySettingTempState(Data.Animation, false))
            {
                return BehaviourStatus.Failure;
            }

            return BehaviourStatus.Success;
        }

        public override BehaviourStatus Run()
        {
            ScriptSimBase sim = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable);

            // Finished is read from whichever animation is active now, which is not necessarily
            // the one requested in Load.
            if (sim.AnimComp.activeAnim.Finished)
            {
                return BehaviourStatus.Success;
            }

            return BehaviourStatus.InProgress;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The animation to play.")]
            public AnimationState Animation;

            /// <summary>
            /// VariableName and SharedVariable together pick the tree variable that holds the sim,
            /// in both Load and Run.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.PlaySimAnimation)
            {
            }
        }
    }
}
