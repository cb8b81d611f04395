/*
 * Abstract base for one AI editor state. It keeps its GUI controls in a dictionary keyed by name
 * and passes Draw and Update to each of them. Subclasses supply Load and CanExit. Reset empties
 * the dictionary, so controls must be added again after it.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework.GUI;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace TopDownEditor
{
	abstract class AIEditorState
	{
		public AIEditorStateType Type;
		public Dictionary<string, GUIControlBase> Controls = new Dictionary<string, GUIControlBase>();
		public Editor_AI Editor;
		public bool IsActive;
		public AIEditorState(AIEditorStateType type, Editor_AI editor)
		{
			this.Type = type;
			this.Editor = editor;
		}

		internal abstract bool CanExit();

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so each name can be added only once until
		/// Reset.
		/// </summary>
		public void AddControl(string name, GUIControlBase control)
		{
			Controls.Add(name, control);
		}

		public T GetControl<T>(string name) where T : GUIControlBase
		{
			return (T)Controls[name];
		}

		public abstract void Load();
		public virtual void Reset()
		{
			Controls.Clear();
		}

		public virtual void Draw(BaseGame game)
		{
			foreach (var control in Controls)
			{
				control.Value.Draw(game);
			}
		}

		public virtual void Update()
		{
			foreach (var control in Controls)
			{
				control.Value.Update();
			}
		}

		public virtual void WindowResized()
		{
		}
		/// <summary>
		/// A control counts as focused if it has focus, if it is a dropdown whose mouse is in use,
		/// or if it is a text box in EnterNameMode.
		/// </summary>
		public bool ControlIsFocused(GUIControlBase control)
		{
			if (control.IsFocused)
				return true;
			GUIControlDropdown dropdown = control as GUIControlDropdown;
			if (dropdown != null && dropdown.IsMouseInUse())
				return true;
			GUIControlTextBox textbox = control as GUIControlTextBox;
			if (textbox != null && textbox.EnterNameMode)
				return true;
			return false;
		}

		public virtual bool AnyControlFocused()
		{
			foreach (var control in Controls)
			{
				if (ControlIsFocused(control.Value))
					return true;
			}
			return false;
		}
	}
}
