/*
 * Base for combat editor tabs, holding a tab name and a control container anchored at (25, 75).
 * Update moves the tab's own camera from mouse drag and keys, then updates the controls. Draw
 * renders only the container.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
	public abstract class CombatEditorTab
	{
		public readonly string TabName;
		public GUIControlContainer ControlContainer;

		EditorCamera _camera = new EditorCamera();

		protected Point _controlStartPosition = new Point(25, 75);

		public CombatEditorTab(string tabName)
		{
			TabName = tabName;
			ControlContainer = new GUIControlContainer(_controlStartPosition);
		}

		public virtual void Update()
		{
			Point mousePosition = BaseGame.mouseInput.MousePosition.Location;

			_camera.CheckDragging(mousePosition);
			_camera.CheckKeyCameraMove();

			ControlContainer.Update();
		}

		public virtual void Draw(BaseGame game)
		{
			ControlContainer.Draw(game);
		}
	}
}
