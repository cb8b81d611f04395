/*
 * Edits a bool field with a checkbox labelled with the field name. Each toggle fires
 * EnabledChanged, which stores Checked in Field.Value and then notifies the manager; construction
 * needs Value to be a boxed bool.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;

using Microsoft.Xna.Framework;

namespace TopDownEditor.AIEditor
{
	class AIEditorControlCheckbox : AIEditorControl
	{
		public new GUIControlCheckbox Control { get { return (GUIControlCheckbox) _control; } }

		public AIEditorControlCheckbox(BehaviourTreeEditorField field, AIEditorEditingBehavioursManager editingBehavioursManager) : base(field, editingBehavioursManager)
		{
			_control = new GUIControlCheckbox(new Rectangle(0, 0, 200, 25), field.Name, (bool)field.Value, false, Color.DarkGray, null);

			Control.EnabledChanged = EnabledChanged;
		}

		public void EnabledChanged()
        {
            UpdateField();
		}

		public override void UpdateField()
		{
			Field.Value = Control.Checked;

			base.UpdateField();
		}
	}
}
