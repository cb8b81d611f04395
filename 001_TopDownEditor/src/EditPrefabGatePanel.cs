/*
 * Shows an edited prefab object alone on a white screen so its gate's offset and its open and
 * closed sprites can be set. Setup takes the gate from an InteractableObject, stores the object's
 * location and the debug info flag, and hides the main view; Cleanup puts both back. Update moves
 * the offset by keys or by dragging. The two buttons hand control to the sprite list editor, whose
 * picked index comes back through returnFromSpriteEditorAction to set a sprite and re-run the
 * gate's Init.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Linq;

namespace TopDownEditor
{
    class EditPrefabGatePanel : EditorMode
    {
        ScriptableGameObject objectToEdit;
        /// <summary>
        /// Set only when the edited object is an InteractableObject; Update, the button handlers
        /// and the sprite callbacks all read it.
        /// </summary>
        Component_Gate gate;
        LockMouseMode mouseMode = LockMouseMode.NONE;
        bool lastgameinfomode;
        /// <summary>
        /// Location the object had before DrawOverlay pins it to (100, 100); Cleanup writes it
        /// back.
        /// </summary>
        Point originalLocation;
        GUIControlButton setOpenSprite = new GUIControlButton(new Rectangle(10,10,150,30),"Set Open Sprite",TextAlignment.Center);
        GUIControlButton setClosedSprite = new GUIControlButton(new Rectangle(200,10, 150, 30), "Set Closed Sprite", TextAlignment.Center);

        internal void Setup(ScriptableGameObject prefabGameObject)
        {
            if(prefabGameObject is InteractableObject io)
            {
                gate = io.gate;
            }
            
            objectToEdit = prefabGameObject;
            originalLocation = prefabGameObject.Location.Location;
            IsMainViewVisible = false;
            lastgameinfomode = GameStateGameModeEditor.ShowDebugGameInfoStuff;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = false;

            // The buttons are fields and outlive a single Setup, so this check keeps a repeated
            // Setup from adding the same handler a second time.
            if(!setOpenSprite.HasClickedEvent)
                setOpenSprite.Clicked += SetOpenSprite_Clicked;
            
            if (!setClosedSprite.HasClickedEvent)
                setClosedSprite.Clicked += SetClosedSprite_Clicked;

            // Assigned rather than added, so repeated Setup calls still leave one right-click
            // action, which clears the open sprite.
            setOpenSprite.RightClicked = ResetOpenSprite;
        }

        void ResetOpenSprite()
        {
            ChosenSpriteForOpen(-1);
        }


        /// <summary>
        /// Opens the sprite list editor and preselects the current closed sprite in GENERATED mode
        /// when one is set (-1 means none). It then leaves ChosenSpriteForClosed as the action that
        /// receives the picked index.
        /// </summary>
        private void SetClosedSprite_Clicked(object sender)
        {
            BaseGame.ToggleSpriteListEditorMode();
            if(gate.ClosedSprite != -1)
            {
                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                BaseGame.spriteListEditor.SetSelectedSpriteIndex(gate.ClosedSprite);
            }

            GameStateGameModeEditor.returnFromSpriteEditorAction = ChosenSpriteForClosed;
        }

        /// <summary>
        /// Runs as the sprite editor's return action; Init is called again after each index change.
        /// </summary>
        void ChosenSpriteForClosed(int newSprite)
        {

            gate.ClosedSprite = newSprite;
            gate.Init();
        }

        private void SetOpenSprite_Clicked(object sender)
        {
            BaseGame.ToggleSpriteListEditorMode();
            if (gate.OpenSprite != -1)
            {
                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                BaseGame.spriteListEditor.SetSelectedSpriteIndex(gate.OpenSprite);
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction = ChosenSpriteForOpen;
        }

        void ChosenSpriteForOpen(int newSprite)
        {
            gate.OpenSprite = newSprite;
            gate.Init();
        }

        internal override void Cleanup()
        {
            Finished = false;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = lastgameinfomode;
            if (objectToEdit != null)
                objectToEdit.Location.Location = originalLocation;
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
                gate.Offset.X -= 2;

            }
            if (BaseGame.WasKeyPressed_Old(Keys.Right) || BaseGame.WasKeyPressed_Old(Keys.D))
            {
                gate.Offset.X += 2;

            }
            if (BaseGame.WasKeyPressed_Old(Keys.Up) || BaseGame.WasKeyPressed_Old(Keys.W))
            {
                gate.Offset.Y -= 2;

            }
            if (BaseGame.WasKeyPressed_Old(Keys.Down) || BaseGame.WasKeyPressed_Old(Keys.S))
            {
                gate.Offset.Y += 2;

            }
            // Keys move the offset by 2, but dragging can leave it odd, so any odd part is trimmed
            // toward zero. For example, X = 5 gives 5 % 2 = 1 and becomes 4, and X = -5 gives -1
            // and becomes -4.
            if(gate.Offset.X % 2 != 0 || gate.Offset.Y % 2 != 0)
            {
                gate.Offset.X -= gate.Offset.X % 2;
                gate.Offset.Y -= gate.Offset.Y % 2;
            }

            setOpenSprite.Update();
            setClosedSprite.Update();

            // && binds tighter than ||, so a drag starts only while the cursor is over the object
            // and not in RESIZE. Once MOVE is set, the drag goes on even after the cursor leaves
            // the object, until the button is released.
            if (objectToEdit.Location.Intersects(BaseGame.mouseInput.MousePosition) && mouseMode != LockMouseMode.RESIZE || mouseMode == LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.MOVE;
                    Vector2 mouseMove = BaseGame.mouseInput.GetPositionChange();
                    // Each axis is clamped to no less than minus the object's width or height.
                    gate.Offset.X = Math.Max(-objectToEdit.Location.Width, gate.Offset.X + (int)mouseMove.X);
                    gate.Offset.Y = Math.Max(-objectToEdit.Location.Height, gate.Offset.Y + (int)mouseMove.Y);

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
            setOpenSprite.Draw(game, TextStyleEnum.Overlay);
            setClosedSprite.Draw(game, TextStyleEnum.Overlay);

            if (objectToEdit != null)
            {
                // Overwrites the object's location every frame, which is why Setup stores
                // originalLocation.
                objectToEdit.Location.Location = new Point(100, 100);
                objectToEdit.DrawEditor(game);
            }

            if(gate != null)
            {
                game.DrawString(""+gate.Offset, new Vector2(500, 10), Color.Black);
            }
        }
    }
}
