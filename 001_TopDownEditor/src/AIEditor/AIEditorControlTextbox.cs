/*
 * Edits string, int, float, Point and Rectangle fields as text. Points and Rectangles are shown
 * and typed as comma-separated numbers, so the point (3,4) appears as "3,4" and a 32 by 16
 * rectangle at 0,0 as "0,0,32,16". Each text change re-parses and stores the value. For string
 * fields a right click opens the text editor filtered to the current value, first asking whether
 * to create the key when no full or partial key matches it.
 */
using System;

using MonoProtoFramework;
using MonoProtoFramework.GUI;

using Microsoft.Xna.Framework;

namespace TopDownEditor.AIEditor
{
	class AIEditorControlTextbox<T> : AIEditorControl
	{
		public new GUIControlTextBox Control { get { return (GUIControlTextBox) _control; } }

		public AIEditorControlTextbox(BehaviourTreeEditorField field, AIEditorEditingBehavioursManager editingBehavioursManager) : base(field, editingBehavioursManager)
		{
			string val = field.Value.ToString();

			if (field.Value is Point)
			{
				Point p = (Point)field.Value;
				
				val = string.Format("{0},{1}", p.X, p.Y);
			} 
			else if (field.Value is Rectangle)
			{
				Rectangle r = (Rectangle)field.Value;
				
				val = string.Format("{0},{1},{2},{3}", r.X, r.Y, r.Width, r.Height);
			}
			
			_control = new GUIControlTextBox(new Rectangle(0, 0, 300, 30), val, false, typeof(T) == typeof(int), true);

			if (typeof(T) == typeof(string))
			{
				Control.RightClicked = () =>
				{
					// Re-reads the field at click time, so text typed since construction is used.
					val = field.Value.ToString();
					
					if (TextManager.DoesTextExist(val) || TextManager.DoesPartialTextKeyExist(val))
					{
						SetupTextEditor(val, false);
					}
					else
					{
						Editor_AI.specialEditInProgress = new AskYesNoQuestionEditorMode("Create new tag called " + val + "?", delegate
						{
							SetupTextEditor(val, true);
						}, null);
					}
				};
			}

			Control.NameChanged = NameChanged;
		}

		private static void SetupTextEditor(string text, bool createtext)
		{
			if (createtext)
			{
				// A new key is added with empty text under "Text_EN_Events" before the editor
				// opens.
				TextManager.AddText("Text_EN_Events", text, "");
			}
			
			TextEditor te = new TextEditor();
			
			te.SetFilter(text);
			
			Editor_AI.specialEditInProgress = te;
		}

		public void NameChanged(string val)
		{
			UpdateField();
		}

		public override void UpdateField()
		{
			if (typeof(T) == typeof(Point))
			{
				// Text like "3" gives one part, so parts[1] throws and the catch shows the banner.
				string[] parts = Control.Name.Split(',');

				// Text that is not valid "x,y" leaves the field with its old value.
				try
				{
					Field.Value = new Point() { X = int.Parse(parts[0]), Y = int.Parse(parts[1]) };
				}
				catch
				{
					BaseGame.AddBanner("Cannot create valid point with text");
				}
			}
			else if (typeof(T) == typeof(Rectangle))
			{
				string[] parts = Control.Name.Split(',');

				try
				{
					Field.Value = new Rectangle() { X = int.Parse(parts[0]), Y = int.Parse(parts[1]), Width = int.Parse(parts[2]), Height = int.Parse(parts[3]) };
				} 
				catch
				{
					BaseGame.AddBanner("Cannot create valid rectangle with text");
				}
			}
			else
			{
				Field.Value = Control.Name.ConvertTo<T>();
			}

			base.UpdateField();
		}
	}
}
