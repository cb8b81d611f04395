/*
 * Passes the configured Value flag to SetStopByPlayerTarget on a sim held in a tree variable, then
 * always reports Success.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class SetSimStopByPlayerTarget : Behaviour
	{
		public SetSimStopByPlayerTarget.BehaviourData Data;

		public SetSimStopByPlayerTarget(BehaviourTree tree, SetSimStopByPlayerTarget.BehaviourData data) : base(tree, BehaviourType.SetSimStopByPlayerTarget, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			// VariableName and SharedVariable together select which tree variable holds the target
			// sim.
			ScriptSimBase variable = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable, false, false);
			variable.SetStopByPlayerTarget(Data.Value);
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			/// <summary>
			/// Handed unchanged to SetStopByPlayerTarget on every run.
			/// </summary>
			[EditorTooltip("MISSING.")]
			public bool Value;

			[EditorTooltip("MISSING.")]
			public string VariableName;

			[EditorTooltip("MISSING.")]
			public bool SharedVariable;

			public BehaviourData() : base(BehaviourType.SetSimStopByPlayerTarget)
			{
			}
		}
	}
}
