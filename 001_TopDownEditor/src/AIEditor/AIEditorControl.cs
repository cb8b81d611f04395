/*
 * Wraps one reflected behaviour-tree field in a GUI widget for the AI editor. CreateFromField
 * chooses the subclass from the field's declared type and, for ints and enums, from marker
 * attributes, returning null for any other type. Each subclass builds its widget into _control in
 * its constructor. Load then adds the label and tooltip and reads Control, so it has to run after
 * construction. On each widget change a subclass writes the converted value to Field.Value and
 * then calls base UpdateField, which passes this control to the editing-behaviours manager.
 */
using System;

using MonoProtoFramework;
using MonoProtoFramework.GUI;

using Microsoft.Xna.Framework;

using TopDownEditor.Editor;

namespace TopDownEditor.AIEditor
{
	abstract class AIEditorControl
	{
		/// <summary>
		/// Set only by subclass constructors; Size and Load dereference it.
		/// </summary>
		protected GUIControlBase _control;
		public GUIControlBase Control { get { return _control; } }
		public GUIControlLabel LabelControl;

		public BehaviourTreeEditorField Field;
		public Point LabelPosition;
		public Point Size { get { return new Point(_control.GetWidth(), _control.GetHeight()); } }

		public AIEditorEditingBehavioursManager EditingBehavioursManager;
		
		public AIEditorControl(BehaviourTreeEditorField field, AIEditorEditingBehavioursManager editingBehavioursManager)
		{
			Field = field;

			EditingBehavioursManager = editingBehavioursManager;
		}

		public static AIEditorControl CreateFromField(BehaviourTreeEditorField field, AIEditorEditingBehavioursManager editingBehavioursManager)
		{
			// Switches on the declared type, not the runtime value, so a null string field still
			// reaches the string branch.
			Type type = field.FieldInfo.FieldType;

			if (type == typeof(string))
			{
				// The textbox constructor calls Value.ToString(), so a null string is replaced
				// with an empty one first.
				if (field.Value == null)
				{
					field.Value = "";
				}
				
				return new AIEditorControlTextbox<string>(field, editingBehavioursManager);
			}
			else if (type == typeof(int))
			{
				// Attributes are checked in a fixed order and the first match wins; an int with
				// none of them becomes a numeric textbox.
				ItemAttribute itemAtt = UtilityFunctions.TryGetAttribute<ItemAttribute>(field.FieldInfo, true);
				
				if (itemAtt != null)
				{
					return new AIEditorControlItemLookup<int>(field, editingBehavioursManager);
				}
				
				NPCAttribute npcAtt = UtilityFunctions.TryGetAttribute<NPCAttribute>(field.FieldInfo, true);
				
				if (npcAtt != null)
				{
					return new AIEditorControlCharacterLookup<int>(field, editingBehavioursManager, false);
				}
				
				AllSimsAttribute allSimsAtt = UtilityFunctions.TryGetAttribute<AllSimsAttribute>(field.FieldInfo, true);
				
				if (allSimsAtt != null)
				{
					return new AIEditorControlCharacterLookup<int>(field, editingBehavioursManager, true);
				}

				BookAttribute bookAtt = UtilityFunctions.TryGetAttribute<BookAttribute>(field.FieldInfo, true);

				if (bookAtt != null)
				{
					return new AIEditorControlBookLookup<int>(field, editingBehavioursManager);
				}
				
				LevelAttribute lvlAtt = UtilityFunctions.TryGetAttribute<LevelAttribute>(field.FieldInfo, true);
				
				if (lvlAtt != null)
				{
					// Level and letter ints use an enum dropdown with fieldAsInt true, so the
					// selected index is stored as the int.
					return new AIEditorControlDropdownEnum(field, typeof(LevelLookup), editingBehavioursManager, true);
				}
				
				LetterAttribute letterAtt = UtilityFunctions.TryGetAttribute<LetterAttribute>(field.FieldInfo, true);
				
				if (letterAtt != null)
				{
					return new AIEditorControlDropdownEnum(field, typeof(PlayerLetterType), editingBehavioursManager, true);
				}
				
				return new AIEditorControlTextbox<int>(field, editingBehavioursManager);
			}
			else if (type == typeof(float))
			{
				return new AIEditorControlTextbox<float>(field, editingBehavioursManager);
			}
			else if (type == typeof(bool))
			{
				return new AIEditorControlCheckbox(field, editingBehavioursManager);
			}
			else if (type == typeof(Point))
			{
				return new AIEditorControlTextbox<Point>(field, editingBehavioursManager);
			}
			else if (type == typeof(Rectangle))
			{
				return new AIEditorControlTextbox<Rectangle>(field, editingBehavioursManager);
			}
			else if (type.IsEnum)
			{
				ItemAttribute itemAtt = UtilityFunctions.TryGetAttribute<ItemAttribute>(field.FieldInfo, true);
				
				if (itemAtt != null)
				{
					return new AIEditorControlItemLookup<int>(field, editingBehavioursManager);
				}
				
				return new AIEditorControlDropdownEnum(field, type, editingBehavioursManager, false);
			}

			return null;
		}

		public virtual void UpdateField()
		{
			EditingBehavioursManager.UpdateField(this);
		}

		/// <summary>
		/// Writes the field only: the widget is not refreshed and the manager is not told.
		/// </summary>
		public virtual void SetValue(object val)
		{
			Field.Value = val;
		}
		
		public virtual void Load()
		{
			LabelControl = new GUIControlLabel(new Rectangle(0, 0, 100, 100), Field.Name, TextStyleEnum.EditorControlLabel);
			
			object[] attList = Field.FieldInfo.GetCustomAttributes(typeof(EditorTooltipAttribute), false);
			
			if (attList.Length > 0)
			{
				EditorTooltipAttribute tooltipAtt = attList[0] as EditorTooltipAttribute;
				
				// A tooltip whose text is "MISSING." is not shown.
				if (tooltipAtt.Text != "MISSING.")
				{
					LabelControl.SetTooltip(tooltipAtt.Text, Vector2.Zero);
					Control.SetTooltip(tooltipAtt.Text, Vector2.Zero);
				}
			}
		}
	}
}
