/*
 * Shows an int book index as a button titled with that book's title. Clicking starts a book
 * preview mode seeded with the current index; its callback stores the picked index in Field.Value
 * and retitles the button. Value must index BookManager.Books when constructed.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;

using Microsoft.Xna.Framework;
using Point = Microsoft.Xna.Framework.Point;

namespace TopDownEditor.AIEditor
{
	class AIEditorControlBookLookup<T> : AIEditorControl
	{
		public new GUIControlButton Control { get { return (GUIControlButton) _control; } }

		public AIEditorControlBookLookup(BehaviourTreeEditorField field, AIEditorEditingBehavioursManager editingBehavioursManager) : base(field, editingBehavioursManager)
		{
			_control = new GUIControlButton(new Rectangle(0, 0, 250, 30), BookManager.Books[(int)field.Value].Title, TextAlignment.Center);

			Control.LeftClicked = () =>
			{
				Editor_AI.specialEditInProgress = new BookPreviewMode((int)field.Value, (int value) =>
				{
					field.Value = value;
					Control.SetName(BookManager.Books[value].Title);
				});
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
