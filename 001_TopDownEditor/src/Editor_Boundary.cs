/*
 * An editor mode for one polygon: each Update runs the polygon's own Update with the read-only
 * flag, calls CanEdit when that returns true, then handles camera and zoom input and the exit
 * check, while DrawOverlay draws the polygon with the same flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    class Editor_Boundary : EditorMode
    {
        Polygon boundary;

        public Editor_Boundary(Polygon boundary)
        {
            this.boundary = boundary;
            // Edit state starts here, and this class never calls EndEdit.
            boundary.BeginEdit();
            IsMainViewVisible = true;
            ShowObjectHighlight = false;
        }

        public override void Update()
        {
            if (boundary.Update(GameStateGameModeEditor.ReadOnlyMode))
            {
                GameStateGameModeEditor.CanEdit();
            }

            BaseGame.CheckCameraAndZoomInput();

            ExitModeCheck();
        }

        internal override void DrawOverlay(BaseGame game)
        {
            boundary.Draw(game, GameStateGameModeEditor.ReadOnlyMode);
        }
    }
}
