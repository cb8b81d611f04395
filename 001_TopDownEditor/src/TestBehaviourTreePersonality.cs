using MonoProtoFramework;
using System;
using TopDownEditor.AI;

namespace TopDownEditor
{
    /// <summary>
    /// Personality that hands the sim's decisions to a named behaviour tree instead of the hour
    /// routine.
    /// </summary>
    public class TestBehaviourTreePersonality : SimPersonality
    {
        public string TreeName;
        public BehaviourTree Tree;

        public TestBehaviourTreePersonality(string treeName)
        {
            this.TreeName = treeName;
        }

        internal override void Setup()
        {
            // A tree whose data is disabled is dropped, and Update then does nothing for this sim.
            Tree = BehaviourTreeBuilder.Build(TreeName, this.sim);

            //If the tree is turned off then scrub it
            if (Tree.BaseData.IsEnabled == false)
            {
                Tree = null;
                return;
            }

            Tree.Start();

            //This AIEvent has no concerns so we can post it immediately
            Tree.State.Events.Add(new AIEvent { Type = AIEventType.OnTreeBegin, Data = Tree });
        }

        internal override void Update()
        {
            if (Tree == null)
            {
                return;
            }

            // The brain orders are emptied every frame, so the tree alone decides what the sim
            // does and no routine order can build up.
            sim.BrainOrders.orders.Clear();
            Tree.Update();
        }
    }
}
