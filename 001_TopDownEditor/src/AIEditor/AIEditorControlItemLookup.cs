/*
 * Shows an item index as a button with that item's name from LootManager.FullItemLookup. Clicking
 * opens an ItemPicker seeded with the current index and PickupType.MAX; its callback stores the
 * picked index and renames the button. CreateFromField also uses it for enum fields marked with
 * ItemAttribute, so Value is cast to int.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;

using Microsoft.Xna.Framework;
using Point = Microsoft.Xna.Framework.Point;
using TopDownEditor.Editor;

namespace TopDownEditor.AIEditor
{
	class AIEditorControlItemLookup<T> : AIEditorControl
	{
		public new GUIControlButton Control { get { return (GUIControlButton) _control; } }

		public AIEditorControlItemLookup(BehaviourTreeEditorField field, AIEditorEditingBehavioursManager editingBehavioursManager) : base(field, editingBehavioursManager)
		{
			_control = new GUIControlButton(new Rectangle(0, 0, 250, 30), LootManager.FullItemLookup[(int)field.Value].Name, TextAlignment.Center);

			Control.LeftClicked = () =>
			{
				Editor_AI.specialEditInProgress = new ItemPicker((int)field.Value, (int value) =>
				{
					field.Value = value;
					Control.SetName(LootManager.FullItemLookup[value].Name);
				}, PickupType.MAX);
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
