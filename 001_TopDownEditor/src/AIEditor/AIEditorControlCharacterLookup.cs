/*
 * Shows an int sim ID as a button with that sim's name from SimManager.PermanentSimLookup.
 * Clicking opens a CharacterPicker seeded with the current ID and given includeallsims; its
 * callback stores the chosen ID and renames the button. The constructor needs the lookup to hold
 * an entry for Value.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;

using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AIEditor
{
	class AIEditorControlCharacterLookup<T> : AIEditorControl
	{
		public new GUIControlButton Control { get { return (GUIControlButton) _control; } }

		public AIEditorControlCharacterLookup(BehaviourTreeEditorField field, AIEditorEditingBehavioursManager editingBehavioursManager, bool includeallsims) : base(field, editingBehavioursManager)
		{
			_control = new GUIControlButton(new Rectangle(0, 0, 250, 30), SimManager.PermanentSimLookup[(int)field.Value].Name, TextAlignment.Center);

			Control.LeftClicked = () =>
			{
				Editor_AI.specialEditInProgress = new CharacterPicker((int)field.Value, (int value) =>
				{
					field.Value = value;
					Control.SetName(SimManager.PermanentSimLookup[value].Name);
				})
				{
					includeAllSims = includeallsims
				};
			};
		}

		public void NameChanged(string val)
		{
			UpdateField();
		}

		public override void UpdateField()
		{
			Field.Value = Control.Name.ConvertTo<T>();

			base.UpdateField();
		}
	}
}
