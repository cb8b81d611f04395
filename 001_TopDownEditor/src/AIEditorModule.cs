/*
 * Editor states, choosing or editing a tree, and modes that pick the save folder.
 */
namespace TopDownEditor
{
	public enum AIEditorStateType
	{
		ChooseTree, EditTree,
	}

	public enum AIEditorMode
	{
		AI, ScriptedEvents,
	}
}
