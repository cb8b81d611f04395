/*
 * Edits an object's shadow rectangle, relativeShadow, on a plain white screen. Setup stores the
 * debug info flag, hides the main view and registers twelve key actions with the shared input
 * manager: arrows and WASD move the shadow, numpad 8, 2, 4 and 6 resize it. Cleanup removes those
 * same twelve, restores the flag and resets the cursor. Update handles Escape, toggles ShadowIdx
 * with X, and turns mouse or gamepad A drags into a move when the cursor is inside the shadow or a
 * resize when it is outside. DrawOverlay places the object and outlines its shadow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor
{
    class EditPrefabShadowPanel : EditorMode
    {
        ScriptableGameObject objectToEdit;
        LockMouseMode mouseMode = LockMouseMode.NONE;
        /// <summary>
        /// Debug info flag as it was at Setup, restored in Cleanup.
        /// </summary>
        bool lastgameinfomode;

        internal void Setup(ScriptableGameObject prefabGameObject)
        {
            objectToEdit = prefabGameObject;
            Finished = false;
            IsMainViewVisible = false;
            lastgameinfomode = GameStateGameModeEditor.ShowDebugGameInfoStuff;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = false;
            BindKeys();
        }

        private void BindKeys()
        {

            // Every key, binding id and handler added here has a matching RemoveKeyAction in
            // Cleanup. A binding left out there would stay with the input manager after the panel
            // closes.
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.Up, KeyBindingType.DOWN,0.1), TryMoveSelectedUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.Down, KeyBindingType.DOWN, 0.1), TryMoveSelectedDown);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.Left, KeyBindingType.DOWN, 0.1), TryMoveSelectedLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.Right, KeyBindingType.DOWN, 0.1), TryMoveSelectedRight);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.W, KeyBindingType.DOWN, 0.1), TryMoveSelectedUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.S, KeyBindingType.DOWN, 0.1), TryMoveSelectedDown);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.A, KeyBindingType.DOWN, 0.1), TryMoveSelectedLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.D, KeyBindingType.DOWN, 0.1), TryMoveSelectedRight);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.NumPad8, KeyBindingType.DOWN, 0.1), TryResizeSelectedUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.NumPad2, KeyBindingType.DOWN, 0.1), TryResizeSelectedDown);

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.NumPad4, KeyBindingType.DOWN, 0.1), TryResizeSelectedLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)EditorControllerActions.StartOnlyButton, Keys.NumPad6, KeyBindingType.DOWN, 0.1), TryResizeSelectedRight);

        }

        internal override void Cleanup()
        {
            // Removed with the same key and handler pairs BindKeys used, before objectToEdit is
            // cleared below.
            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.Up, TryMoveSelectedUp);
            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.Down, TryMoveSelectedDown);

            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.Left, TryMoveSelectedLeft);
            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.Right, TryMoveSelectedRight);

            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.W, TryMoveSelectedUp);
            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.S, TryMoveSelectedDown);

            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.A, TryMoveSelectedLeft);
            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.D, TryMoveSelectedRight);

            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.NumPad8, TryResizeSelectedUp);
            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.NumPad2, TryResizeSelectedDown);

            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.NumPad4, TryResizeSelectedLeft);
            BaseGame.inputManager.RemoveKeyAction((int)EditorControllerActions.StartOnlyButton, Keys.NumPad6, TryResizeSelectedRight);

            Finished = false;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = lastgameinfomode;
            objectToEdit = null;
            BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
        }

        /// <summary>
        /// The Right and Down resizes grow without limit. The Left and Up resizes shrink but are
        /// clamped at 1, so NumPad8 lowers the height and NumPad2 raises it.
        /// </summary>
        private void TryResizeSelectedRight()
        {

            objectToEdit.shadowComponent.relativeShadow.Width += 1;
        }

        private void TryResizeSelectedLeft()
        {

            objectToEdit.shadowComponent.relativeShadow.Width = Math.Max(1, objectToEdit.shadowComponent.relativeShadow.Width - 1);
        }

        private void TryResizeSelectedDown()
        {

            objectToEdit.shadowComponent.relativeShadow.Height += 1;
        }

        private void TryResizeSelectedUp()
        {

            objectToEdit.shadowComponent.relativeShadow.Height = Math.Max(1, objectToEdit.shadowComponent.relativeShadow.Height - 1);
        }

        /// <summary>
        /// The Move handlers shift the shadow by one pixel per triggered action and, unlike
        /// dragging, apply no lower clamp.
        /// </summary>
        private void TryMoveSelectedRight()
        {

            objectToEdit.shadowComponent.relativeShadow.X += 1;
        }

        private void TryMoveSelectedLeft()
        {

            objectToEdit.shadowComponent.relativeShadow.X -= 1;

        }

        private void TryMoveSelectedDown()
        {

            objectToEdit.shadowComponent.relativeShadow.Y += 1;

        }

        private void TryMoveSelectedUp()
        {

            objectToEdit.shadowComponent.relativeShadow.Y -= 1;

        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }

            // Toggles between 0 and 1; any value other than 1 becomes 1, e.g. 0 gives 1, 1 gives
            // 0, 2 gives 1.
            if (BaseGame.WasKeyPressed_Old(Keys.X))
            {
                if(objectToEdit.shadowComponent.ShadowIdx == 1)
                {
                    objectToEdit.shadowComponent.ShadowIdx = 0;
                }
                else
                {
                    objectToEdit.shadowComponent.ShadowIdx = 1;
                }
            }


            // Hit-tests against shadow, not relativeShadow. Because && binds tighter than ||, a
            // move starts only over the shadow and not in RESIZE, but continues off it once MOVE
            // is set.
            if (objectToEdit.shadowComponent.shadow.Intersects(BaseGame.mouseInput.MousePosition) && mouseMode != LockMouseMode.RESIZE || mouseMode == LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.MOVE;
                    Vector2 mouseMove = BaseGame.mouseInput.GetPositionChange();
                    // Dragging clamps the shadow's position to no less than minus the object's
                    // width or height.
                    objectToEdit.shadowComponent.relativeShadow.X = Math.Max(-objectToEdit.Location.Width, objectToEdit.shadowComponent.relativeShadow.X + (int)mouseMove.X);
                    objectToEdit.shadowComponent.relativeShadow.Y = Math.Max(-objectToEdit.Location.Height, objectToEdit.shadowComponent.relativeShadow.Y + (int)mouseMove.Y);
                }
                else
                {
                    mouseMode = LockMouseMode.NONE;
                }
            }
            else if (mouseMode != LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);

                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.RESIZE;
                    Vector2 mouseMove = BaseGame.mouseInput.GetPositionChange();
                    // Size grows by twice the mouse change while the location moves back by it
                    // once, so both edges move apart. For example, X = 10, Width = 20 and dx = 3
                    // give Width 26 and X 7, with the left edge going from 10 to 7 and the right
                    // edge from 30 to 33.
                    objectToEdit.shadowComponent.relativeShadow.Width = Math.Max(objectToEdit.shadowComponent.relativeShadow.Width + ((int)mouseMove.X * 2),1);
                    objectToEdit.shadowComponent.relativeShadow.Height = Math.Max(objectToEdit.shadowComponent.relativeShadow.Height + ((int)mouseMove.Y * 2),1);
                    objectToEdit.shadowComponent.relativeShadow.Location-= mouseMove.ToPoint();

                }
                else
                {
                    mouseMode = LockMouseMode.NONE;
                }
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            // The second call leaves the object at (100, 100) before the shadow is outlined and
            // drawn.
            objectToEdit.UpdateLocation(new Point(100, 105));
            objectToEdit.UpdateLocation(new Point(100, 100));
            // Outlines shadow, the same rectangle Update hit-tests, one pixel wide in black.
            game.DrawRectOutline(Color.Black, objectToEdit.shadowComponent.shadow, 1);
            objectToEdit.Draw(game);
        }
    }
}
