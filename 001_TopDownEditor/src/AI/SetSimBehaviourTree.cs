/*
 * Gives an NPC held in a tree variable a new personality driven by a named behaviour tree. Run
 * resolves the sim, wraps the tree name in a TestBehaviourTreePersonality, assigns it and
 * initialises it with the sim.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetSimBehaviourTree : Behaviour
    {
        public BehaviourData Data;

        public SetSimBehaviourTree(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetSimBehaviourTree, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The variable must hold a ScriptSim_NPC. The lookup gets true as its fourth argument,
            // and a null result fails the node.
            ScriptSim_NPC sim = TreeVariableManager.GetVariable<ScriptSim_NPC>(Tree, Data.VariableName, Data.SharedVariable, true);

            if (sim == null)
            {
                return BehaviourStatus.Failure;
            }

            // Emulate a personality so I can use behaviour trees on the test soon to be obsolete npcs.
            sim.Personality = new TestBehaviourTreePersonality(Data.BehaviourTree);
            // Init runs after the assignment, so the sim already holds the new personality when
            // Init receives it.
            sim.Personality.Init(sim);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// The tree name is passed as is to the TestBehaviourTreePersonality constructor.
            /// </summary>
            [EditorTooltip("Set the sim to use this behaviour tree.")]
            public string BehaviourTree;
            [EditorTooltip("The variable containing the sim.")]
            public string VariableName;
            [EditorTooltip("Is the sim variable a shared one?")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.SetSimBehaviourTree)
            {
            }
        }
    }
}
