/*
 * Writes a special dialogue key onto the behaviour tree owned by a sim's personality, where the
 * sim comes from a tree variable. Only a TestBehaviourTreePersonality is accepted; any other
 * personality reports Failure and nothing is written. The key is the literal Key field unless
 * KeyVariableName names a string variable, which then takes precedence.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class SetSpecialDialogueKey : Behaviour
	{
		public SetSpecialDialogueKey.BehaviourData Data;

		public SetSpecialDialogueKey(BehaviourTree tree, SetSpecialDialogueKey.BehaviourData data) : base(tree, BehaviourType.SetSpecialDialogueKey, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			ScriptSimBase variable = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable, false, false);
			TestBehaviourTreePersonality personality = variable.Personality as TestBehaviourTreePersonality;
			if (personality != null)
			{
				string key = Data.Key;
				// Example: with Key "A" and KeyVariableName empty, "A" is written; with
				// KeyVariableName set, that variable's value replaces "A" even though Key is
				// filled.
				if (!string.IsNullOrEmpty(Data.KeyVariableName))
				{
					key = TreeVariableManager.GetVariable<string>(Tree, Data.KeyVariableName, Data.KeySharedVariable, false, false);
				}
				personality.Tree.SpecialDialogueKey = key;
				return BehaviourStatus.Success;
			}
			return BehaviourStatus.Failure;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			public string VariableName;

			[EditorTooltip("MISSING.")]
			public bool SharedVariable;

			[EditorTooltip("MISSING.")]
			public string Key;

			[EditorTooltip("MISSING.")]
			public string KeyVariableName;

			[EditorTooltip("MISSING.")]
			public bool KeySharedVariable;

			public BehaviourData() : base(BehaviourType.SetSpecialDialogueKey)
			{
			}
		}
	}
}
