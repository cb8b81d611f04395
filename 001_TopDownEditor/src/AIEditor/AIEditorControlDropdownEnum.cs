/*
 * Lists the names of an enum in a dropdown for either an enum field or an int field. In enum mode
 * the starting entry is the one whose name matches the value, falling back to 0 when none does; in
 * int mode the int itself is the index. Each selection writes back either CurrentIndex or the enum
 * parsed from the chosen name, then notifies the manager.
 */
using System;

using MonoProtoFramework;
using MonoProtoFramework.GUI;

using Microsoft.Xna.Framework;

namespace TopDownEditor.AIEditor
{
	class AIEditorControlDropdownEnum : AIEditorControl
	{
		public new GUIControlDropdown Control { get { return (GUIControlDropdown) _control; } }

		public Type EnumType;

		public AIEditorControlDropdownEnum(BehaviourTreeEditorField field, Type enumType, AIEditorEditingBehavioursManager editingBehavioursManager, bool fieldAsInt) : base(field, editingBehavioursManager)
		{
			EnumType = enumType;
			FieldAsInt = fieldAsInt;

			string[] types = Enum.GetNames(EnumType);
			int activeIndex = 0;

			if (!FieldAsInt)
			{
				activeIndex = Array.IndexOf(types, field.Value.ToString());
				
				if (activeIndex == -1)
				{
					activeIndex = 0;
				}
			}
			else
			{
				activeIndex = UtilityFunctions.ParseInt(field.Value.ToString());
			}
			
			_control = new GUIControlDropdown(new Rectangle(0, 0, 250, 25), field.Name, types, activeIndex, -1, true);

			Control.ChangedIndex = ChangedIndex;
		}

		public void ChangedIndex(int val)
		{
			UpdateField();
        }

        private bool FieldAsInt;

        public override void UpdateField()
		{
			if (FieldAsInt)
			{
				Field.Value = Control.CurrentIndex;
			}
			else
			{
				Field.Value = Enum.Parse(EnumType, Control.CurrentOption);
			}

			base.UpdateField();
		}
	}
}
