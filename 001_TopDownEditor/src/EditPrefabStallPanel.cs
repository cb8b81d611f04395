/*
 * Sets where a stall places its item relative to the stall object. Setup takes the stall from an
 * InteractableObject, stores and clears the debug info flag and hides the main view; Cleanup
 * restores the flag. Update shifts ItemOffset one pixel per key press or by dragging over the
 * object. DrawOverlay draws the object at (100, 100) with a fixed sample sprite placed by
 * ItemOffset, so the effect of each change shows at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Linq;

namespace TopDownEditor
{
    class EditPrefabStallPanel : EditorMode
    {
        ScriptableGameObject objectToEdit;
        /// <summary>
        /// Assigned only when the edited object is an InteractableObject; Update and DrawOverlay
        /// read it.
        /// </summary>
        Component_Stall stall;
        LockMouseMode mouseMode = LockMouseMode.NONE;
        bool lastgameinfomode;

        internal void Setup(ScriptableGameObject prefabGameObject)
        {
            if(prefabGameObject is InteractableObject io)
            {
                stall = io.Stall;
            }
            objectToEdit = prefabGameObject;
            IsMainViewVisible = false;
            lastgameinfomode = GameStateGameModeEditor.ShowDebugGameInfoStuff;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = false;
        }

        internal override void Cleanup()
        {
            Finished = false;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = lastgameinfomode;
            objectToEdit = null;
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Left) || BaseGame.WasKeyPressed_Old(Keys.A))
            {
                stall.ItemOffset.X -= 1;

            }
            if (BaseGame.WasKeyPressed_Old(Keys.Right) || BaseGame.WasKeyPressed_Old(Keys.D))
            {
                stall.ItemOffset.X += 1;

            }
            if (BaseGame.WasKeyPressed_Old(Keys.Up) || BaseGame.WasKeyPressed_Old(Keys.W))
            {
                stall.ItemOffset.Y -= 1;

            }
            if (BaseGame.WasKeyPressed_Old(Keys.Down) || BaseGame.WasKeyPressed_Old(Keys.S))
            {
                stall.ItemOffset.Y += 1;

            }


            // && binds before ||, so a drag starts over the object and, once MOVE is set,
            // continues off it until release.
            if (objectToEdit.Location.Intersects(BaseGame.mouseInput.MousePosition) && mouseMode != LockMouseMode.RESIZE || mouseMode == LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.MOVE;
                    Vector2 mouseMove = BaseGame.mouseInput.GetPositionChange();
                    // Each axis is clamped to no less than minus the object's width or height.
                    stall.ItemOffset.X = Math.Max(-objectToEdit.Location.Width, stall.ItemOffset.X + (int)mouseMove.X);
                    stall.ItemOffset.Y = Math.Max(-objectToEdit.Location.Height, stall.ItemOffset.Y + (int)mouseMove.Y);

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

            if (objectToEdit != null)
            {
                objectToEdit.Location.Location = new Point(100, 100);
                objectToEdit.DrawEditor(game);
                int baseSprite = 1579;
                // The target rectangle starts at location + ItemOffset - sourceSize and is twice
                // sourceSize in size, so its centre lands on location + ItemOffset. For example,
                // with a 16x16 source and a zero offset it covers (84, 84) to (116, 116) around
                // (100, 100).
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(baseSprite), new Rectangle(objectToEdit.Location.Location + stall.ItemOffset - BaseGame.allSprites.GetExpandedSprite(baseSprite).sourceSize, BaseGame.allSprites.GetExpandedSprite(baseSprite).sourceSize * new Point(2)), Color.White);
            }
        }
    }
}
