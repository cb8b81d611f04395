/*
 * Editor metadata attributes: a tooltip subclass passing its text to the framework tooltip
 * attribute, and one holding a BehaviourCategoryType value.
 */
using System;

namespace TopDownEditor.Editor
{
	public class EditorTooltipAttribute : MonoProtoFramework.TooltipAttribute
	{
		public EditorTooltipAttribute(string text) : base(text)
		{
		}
	}
	
	public class BehaviourCategoryAttribute : Attribute
	{
		public TopDownEditor.AI.BehaviourCategoryType Category;
		
		public BehaviourCategoryAttribute(TopDownEditor.AI.BehaviourCategoryType category)
		{
			Category = category;
		}
	}
}
