/*
 * Editor mode for editing the water-zone polygon of a prefab object. Setup stores the object's
 * location, moves it to the origin, begins the polygon edit, hides the main view and turns off
 * debug info. Cleanup restores the location and the debug flag, ends the edit and resets the
 * cursor. Setup must therefore run before Update or DrawOverlay, and Cleanup after them. Escape
 * sets Finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    class EditPrefabWater : EditorMode
    {
        ScriptableGameObject objectToEdit;
        Point ObjectLocation = new Point(320, 160);
        /// <summary>
        /// Saved by Setup and written back by Cleanup.
        /// </summary>
        Point originalObjectLocation;
        Point relativeMousePosition;
        Component_WaterZone waterComp;
        bool lastgameinfomode;


        internal void Setup(ScriptableGameObject prefabGameObject)
        {
            this.objectToEdit = prefabGameObject;
            this.originalObjectLocation = objectToEdit.Location.Location;
            objectToEdit.Location.Location = new Point(0, 0);
            waterComp = objectToEdit.water;
            waterComp.polygon.BeginEdit();
            Finished = false;
            IsMainViewVisible = false;
            // The current debug flag is remembered so that Cleanup can restore it.
            this.lastgameinfomode = GameStateGameModeEditor.ShowDebugGameInfoStuff;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = false;

            BindKeys();
        }

        private void BindKeys()
        {
        }

        internal override void Cleanup()
        {
            // The object must be restored before the reference is set to null just below.
            objectToEdit.UpdateLocation(originalObjectLocation);
            Finished = false;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = lastgameinfomode;
            this.objectToEdit = null;

            waterComp.polygon.EndEdit();
            waterComp = null;
            BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
        }

        private void TryMoveSelectedUp()
        {
            // Lowering Y by 1 moves the light centre one pixel up on screen.
            objectToEdit.light.lightCentre.Y -= 1;
        }

        public override void Update()
        {
            // The polygon is updated before the flip check, so editing still works on a flipped
            // object.
            waterComp.polygon.Update(false, false);

            if (BaseGame.WasKeyPressed(Keys.Escape, false))
            {
                this.Finished = true;
            }

            // A flipped object returns here, before the relative mouse position is recorded.
            if (this.objectToEdit.Flip != (byte)ScriptableGameObject.SpriteFlip.NONE)
            {
                return;
            }

            // The mouse position is measured relative to ObjectLocation, (320, 160).
            relativeMousePosition = BaseGame.mouseInput.MousePosition.Center - this.ObjectLocation;
        }

        internal override void DrawOverlay(BaseGame game)
        {
            this.objectToEdit.Draw(game);
            waterComp.polygon.Draw(game, false, true, false);
        }
    }
}
