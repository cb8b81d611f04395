/*
 * Halts the movement of a sim held in a tree variable by calling StopMovement on its state
 * machine, and always reports Success.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class StopSimMovement : Behaviour
	{
		public StopSimMovement.BehaviourData Data;

		public StopSimMovement(BehaviourTree tree, StopSimMovement.BehaviourData data) : base(tree, BehaviourType.StopSimMovement, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			// VariableName and SharedVariable together select the tree variable that holds the
			// sim.
			ScriptSimBase variable = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable, false, false);
			variable.SimStateMachine.StopMovement();
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			public string VariableName;

			[EditorTooltip("MISSING.")]
			public bool SharedVariable;

			public BehaviourData() : base(BehaviourType.StopSimMovement)
			{
			}
		}
	}
}
