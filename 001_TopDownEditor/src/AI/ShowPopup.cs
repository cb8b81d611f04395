/*
 * Shows a simple closable popup containing either a fixed message or text taken from a tree
 * variable, and always reports Success.
 */
using MonoProtoFramework.NewUI;
using TopDownEditor.Editor;
using TopDownEditor.NewUI;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class ShowPopup : Behaviour
	{
		public ShowPopup.BehaviourData Data;

		public ShowPopup(BehaviourTree tree, ShowPopup.BehaviourData data) : base(tree, BehaviourType.ShowPopup, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			string text = Data.Message;
			// Message wins whenever it is non-empty. Only a null or empty Message lets the tree
			// variable named by VariableName supply the text.
			if (string.IsNullOrEmpty(text))
			{
				text = TreeVariableManager.GetVariable<string>(Tree, Data.VariableName, Data.SharedVariable, false, false);
			}
			PopUpBoxPrefab.PopUpSimpleText(text, null, null, 0, UIRoot.ClickOutsideActions.CLOSE, 180, null, null, true, null);
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			public string Message;

			[EditorTooltip("MISSING.")]
			public string VariableName;

			[EditorTooltip("MISSING.")]
			public bool SharedVariable;

			public BehaviourData() : base(BehaviourType.ShowPopup)
			{
			}
		}
	}
}
