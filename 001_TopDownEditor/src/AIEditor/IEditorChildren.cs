namespace TopDownEditor.AIEditor
{
	/// <summary>
	/// Marks behaviour data whose node takes children: the AI editor offers Add Child for it and
	/// lists its Children.
	/// </summary>
	public interface IEditorChildren
	{
	}
}
