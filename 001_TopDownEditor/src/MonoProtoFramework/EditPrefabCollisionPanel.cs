/*
 * Full-screen editor that lets the user drag or resize one object's collision rectangle or, in
 * tree-shake mode, its tree-shake area. Setup picks the object and the mode, then Update and
 * DrawOverlay run each frame until Escape sets Finished, after which Cleanup clears the object and
 * restores the pointer cursor. DrawOverlay moves the object to imageOffset before drawing, and
 * Update passes the object's location to the collision component, so the edited area stays around
 * the same on-screen spot. A drag started inside an area moves it, one started outside resizes it,
 * and mouseMode holds that choice until the button is released.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TopDownEditor;

namespace MonoProtoFramework
{
    class EditPrefabCollisionPanel
    {
        internal bool Finished;

        private ScriptableGameObject objectToEdit;
        private InteractableObject interactableObjectToEdit;
        /// <summary>
        /// Locks the current drag to move or resize so the action does not switch when the cursor
        /// crosses the area's edge mid-drag.
        /// </summary>
        private LockMouseMode mouseMode = LockMouseMode.NONE;
        /// <summary>
        /// Non-null only for a PlaceableObject, which DrawOverlay draws as its sprite instead of
        /// calling Draw.
        /// </summary>
        PlaceableObject objectToPlace;

        bool editTreeShake;

        /// <summary>
        /// Top-left screen position where DrawOverlay places the object being edited.
        /// </summary>
        Point imageOffset = new Point(100, 100);

        public EditPrefabCollisionPanel()
        {

        }

        /// <summary>
        /// In tree-shake mode the object must be an InteractableObject, because Update and
        /// DrawOverlay use the cast result without a null check.
        /// </summary>
        internal void Setup(ScriptableGameObject prefabGameObject, bool inEditTreeShake)
        {
            objectToEdit = prefabGameObject;
            editTreeShake = inEditTreeShake;
            objectToPlace = objectToEdit as PlaceableObject;
            interactableObjectToEdit = objectToEdit as InteractableObject;
        }

        internal void Update()
        {
            if (BaseGame.WasKeyPressed(Keys.Escape))
            {
                Finished = true;
            }
            if (objectToEdit.collisionComp != null)
            {

                objectToEdit.collisionComp.UpdatePosition(objectToEdit.Location);
            }
            if (editTreeShake)
            {
                // treeShakeArea is stored relative to the object, so the object's location is
                // added to it before hit-testing the mouse in screen space.
                Rectangle absoluteTreeShakeArea = new Rectangle(interactableObjectToEdit.treeShakeArea.Location + interactableObjectToEdit.Location.Location, interactableObjectToEdit.treeShakeArea.Size);
                // Moves if the cursor is inside and no resize is under way, or if a move is
                // already locked; otherwise it resizes, unless a move is locked.
                if ((absoluteTreeShakeArea.Intersects(BaseGame.mouseInput.MousePosition) && mouseMode != LockMouseMode.RESIZE) || mouseMode == LockMouseMode.MOVE)
                {
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                    if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                    {
                        mouseMode = LockMouseMode.MOVE;

                        Vector2 changeAmount = BaseGame.mouseInput.GetPositionChange();
                        interactableObjectToEdit.treeShakeArea.X += (int)changeAmount.X;
                        interactableObjectToEdit.treeShakeArea.Y += (int)changeAmount.Y;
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

                        Vector2 changeAmount = BaseGame.mouseInput.GetPositionChange();
                        interactableObjectToEdit.treeShakeArea.Width += (int)changeAmount.X;
                        interactableObjectToEdit.treeShakeArea.Height += (int)changeAmount.Y;
                        // A negative delta can push a size below zero: width 10 with a change of
                        // -15 gives -5, which is clamped to 0.
                        if (interactableObjectToEdit.treeShakeArea.Width < 0)
                        {
                            interactableObjectToEdit.treeShakeArea.Width = 0;
                        }
                        if (interactableObjectToEdit.treeShakeArea.Height < 0)
                        {
                            interactableObjectToEdit.treeShakeArea.Height = 0;
                        }
                    }
                    else
                    {
                        mouseMode = LockMouseMode.NONE;
                    }
                }
            }
            else
            {
                // R sets the collision offset back to 0,0 relative to the object and leaves its
                // size unchanged.
                if(BaseGame.WasKeyPressed(Keys.R))
                {
                    objectToEdit.collisionComp.relativeCollision.X = 0;
                    objectToEdit.collisionComp.relativeCollision.Y = 0;
                }

                // This branch reads collisionComp without the null check at the top of Update, so
                // the object must have one.
                if ((objectToEdit.collisionComp.collision.Intersects(BaseGame.mouseInput.MousePosition) && mouseMode != LockMouseMode.RESIZE) || mouseMode == LockMouseMode.MOVE)
                {
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                    if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                    {
                        mouseMode = LockMouseMode.MOVE;

                        Vector2 changeAmount = BaseGame.mouseInput.GetPositionChange();
                        // Moving changes only the relative offset; the collision rectangle itself
                        // is not touched here.
                        objectToEdit.collisionComp.relativeCollision.X += (int)changeAmount.X;
                        objectToEdit.collisionComp.relativeCollision.Y += (int)changeAmount.Y;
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

                        Vector2 changeAmount = BaseGame.mouseInput.GetPositionChange();
                        objectToEdit.collisionComp.relativeCollision.Width += (int)changeAmount.X;
                        objectToEdit.collisionComp.relativeCollision.Height += (int)changeAmount.Y;
                        if (objectToEdit.collisionComp.relativeCollision.Width < 0)
                        {
                            objectToEdit.collisionComp.relativeCollision.Width = 0;
                        }
                        if (objectToEdit.collisionComp.relativeCollision.Height < 0)
                        {
                            objectToEdit.collisionComp.relativeCollision.Height = 0;
                        }
                        // Copies the new size into the collision rectangle so the overlay shows it
                        // in the same frame.
                        objectToEdit.collisionComp.collision.Size = objectToEdit.collisionComp.relativeCollision.Size;
                    }
                    else
                    {
                        mouseMode = LockMouseMode.NONE;
                    }
                }
            }
        }

        /// <summary>
        /// Resets state so a later Setup call can reuse the panel.
        /// </summary>
        internal void Cleanup()
        {
            Finished = false;
            objectToEdit = null;
            BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
        }

        internal void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);
            objectToEdit.UpdateLocation(imageOffset);
            if (objectToPlace == null)
            {
                objectToEdit.Draw(game);
            }
            else
            {
                int idx = objectToPlace.SpriteIdx;
                // Sprites with an out-of-range index are skipped; valid ones are drawn at twice
                // their source size, so a 16x24 source fills 32x48.
                if (idx >= 0 && idx < BaseGame.allSprites.sprites.Count)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[idx], new Rectangle(imageOffset.X, imageOffset.Y, BaseGame.allSprites.sprites[idx].sourcerect.Width * 2, BaseGame.allSprites.sprites[idx].sourcerect.Height * 2), Color.White);
                }
            }
            if (editTreeShake)
            {
                Rectangle absoluteTreeShakeArea = new Rectangle(interactableObjectToEdit.treeShakeArea.Location + interactableObjectToEdit.Location.Location, interactableObjectToEdit.treeShakeArea.Size);
                // A 40% red tint keeps the object visible under the edited area.
                game.DrawColoredRectangle(absoluteTreeShakeArea, Color.Red * 0.4f);
            }
            else
            {
                game.DrawColoredRectangle(objectToEdit.collisionComp.collision, Color.Red * 0.4f);
                // Prints the collision rectangle's coordinates in the top-left corner so exact
                // values can be read.
                game.DrawString(objectToEdit.collisionComp.collision.ToString(), new Vector2(20, 20), Color.Black);
            }
        }
    }
}
