/*
 * Stores the center of a sim's movement location as a Point tree variable and succeeds. The sim
 * comes from the variable named by SimVariableName. The Point is written straight into the tree's
 * own Variables, with no shared option.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Sets a variable to be the center position of the sim held in the sim variable.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetSimPositionVariable : Behaviour
    {
        public BehaviourData Data;

        public SetSimPositionVariable(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetSimPositionVariable, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // This check reads the tree's own Variables directly, which is where the Point is
            // written. A name set only in the shared table does not count.
            if (this.Data.CheckIfAlreadySet && this.Tree.State.Variables.ContainsKey(this.Data.PositionVariableName))
            {
                return BehaviourStatus.Success;
            }

            // The sim is read through BehaviourTreeUtility.GetTreeVariable. The X and Y of its
            // Location.Center are then copied into a new Point, which is a struct, so the variable
            // keeps this run's position and does not follow the sim afterwards.
            ScriptSimBase sim = BehaviourTreeUtility.GetTreeVariable<ScriptSimBase>(this.Data.SimVariableName, this.Tree);

            //Success.
            this.Tree.State.Variables[this.Data.PositionVariableName] = new Point()
            {
                X = sim.moveComp.Location.Center.X,
                Y = sim.moveComp.Location.Center.Y
            };
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string SimVariableName;

            [EditorTooltip("MISSING.")]
            public string PositionVariableName;

            [EditorTooltip("MISSING.")]
            public bool CheckIfAlreadySet;


            public BehaviourData() : base(BehaviourType.SetSimPositionVariable)
            {
            }
        }
    }
}
