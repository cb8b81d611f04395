using System;

namespace TopDownEditor.Editor
{
	/// <summary>
	/// Tooltip text shown on a field's label and control in the AI editor.
	/// </summary>
	public class EditorTooltipAttribute : Attribute
	{
		public string Text;

		public EditorTooltipAttribute(string text)
		{
			Text = text;
		}
	}
	
	/// <summary>
	/// Tags a behaviour with its editor category.
	/// </summary>
	public class BehaviourCategoryAttribute : Attribute
	{
		public TopDownEditor.AI.BehaviourCategoryType Category;
		
		public BehaviourCategoryAttribute(TopDownEditor.AI.BehaviourCategoryType category)
		{
			Category = category;
		}
	}
}
