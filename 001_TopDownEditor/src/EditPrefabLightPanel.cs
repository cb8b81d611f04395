/*
 * Runs an editor screen for a prefab's light. Setup stores the object and its location, saves and
 * turns off the editor's debug-info flag, and binds arrow and WASD keys to moving the light centre
 * and numpad keys to changing its radius. Update applies single-key toggles and steps and lets the
 * mouse drag the light centre when over the light's square, or change the radius when elsewhere.
 * DrawOverlay draws the settings on a white screen and a preview at a fixed point with crosshair
 * lines through the centre. Cleanup undoes Setup: it removes the same bindings, restores the debug
 * flag, drops the sprite-editor callback and returns the object to its saved location.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    class EditPrefabLightPanel : EditorMode
    {
        /// <summary>
        /// Set by Setup and nulled by Cleanup, so Update, DrawOverlay and the key handlers are only
        /// usable between those two calls.
        /// </summary>
        ScriptableGameObject objectToEdit;
        /// <summary>
        /// DrawOverlay moves the object to ObjectLocation on every draw; this holds the position
        /// Cleanup puts back.
        /// </summary>
        Point originalObjectLocation;

        internal void Setup(ScriptableGameObject prefabGameObject)
        {
            objectToEdit = prefabGameObject;
            originalObjectLocation = prefabGameObject.Location.Location;
            // Cleared here as well as in Cleanup so an instance set up again does not end at once.
            Finished = false;
            IsMainViewVisible = false;
            // The flag is saved before being turned off, and Cleanup writes the saved value back.
            lastgameinfomode = GameStateGameModeEditor.ShowDebugGameInfoStuff;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = false;
            BindKeys();
        }

        private void BindKeys()
        {
            // Arrow keys and WASD share the same four move handlers; NumPad8 and NumPad6 grow the
            // radius by 1, NumPad2 and NumPad4 shrink it by 1.
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.Up), new Action(TryMoveSelectedUp));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.Down), new Action(TryMoveSelectedDown));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.Left), new Action(TryMoveSelectedLeft));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.Right), new Action(TryMoveSelectedRight));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.W), new Action(TryMoveSelectedUp));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.S), new Action(TryMoveSelectedDown));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.A), new Action(TryMoveSelectedLeft));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.D), new Action(TryMoveSelectedRight));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.NumPad8), new Action(TryResizeSelectedUp));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.NumPad2), new Action(TryResizeSelectedDown));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.NumPad4), new Action(TryResizeSelectedDown));
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Microsoft.Xna.Framework.Input.Keys.NumPad6), new Action(TryResizeSelectedUp));
        }

        /// <summary>
        /// Each removal pairs with one AddKeyAction in BindKeys, using the same key and a new
        /// delegate for the same method on this instance; in .NET such delegates compare equal.
        /// </summary>
        internal override void Cleanup()
        {
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.Up, new Action(TryMoveSelectedUp));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.Down, new Action(TryMoveSelectedDown));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.Left, new Action(TryMoveSelectedLeft));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.Right, new Action(TryMoveSelectedRight));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.W, new Action(TryMoveSelectedUp));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.S, new Action(TryMoveSelectedDown));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.A, new Action(TryMoveSelectedLeft));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.D, new Action(TryMoveSelectedRight));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.NumPad8, new Action(TryResizeSelectedUp));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.NumPad2, new Action(TryResizeSelectedDown));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.NumPad4, new Action(TryResizeSelectedDown));
            BaseGame.inputManager.RemoveKeyAction(0, Microsoft.Xna.Framework.Input.Keys.NumPad6, new Action(TryResizeSelectedUp));
            Finished = false;
            GameStateGameModeEditor.ShowDebugGameInfoStuff = lastgameinfomode;
            // Drops the callback in case F3 opened the sprite editor and no sprite was chosen
            // before leaving.
            GameStateGameModeEditor.returnFromSpriteEditorAction -= ChosenSpriteForLight;
            // Puts the object back where it was before DrawOverlay moved it to the preview point.
            objectToEdit.UpdateLocation(originalObjectLocation);
            objectToEdit = null;
            BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
        }

        /// <summary>
        /// Keyboard resizing steps the radius by 1 with no clamp here; only the mouse path keeps it
        /// at least 1.
        /// </summary>
        private void TryResizeSelectedDown()
        {
            objectToEdit.light.startRadius--;
        }

        private void TryResizeSelectedUp()
        {
            objectToEdit.light.startRadius++;
        }

        /// <summary>
        /// The move handlers shift the light centre, an offset from the object's top-left, by 1 px;
        /// screen y grows downward, so Down adds to Y.
        /// </summary>
        private void TryMoveSelectedRight()
        {
            objectToEdit.light.lightCentre.X++;
        }

        private void TryMoveSelectedLeft()
        {
            objectToEdit.light.lightCentre.X--;
        }

        private void TryMoveSelectedDown()
        {
            objectToEdit.light.lightCentre.Y++;
        }

        private void TryMoveSelectedUp()
        {
            objectToEdit.light.lightCentre.Y--;
        }

        /// <summary>
        /// Fixed screen point where the preview object is drawn; the light centre, hit box and
        /// crosshair are all placed relative to it.
        /// </summary>
        Point ObjectLocation = new Point(1000, 500);
        public override void Update()
        {
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                Finished = true;
            }
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.L))
            {
                objectToEdit.light.AlwaysOn = !objectToEdit.light.AlwaysOn;
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.R))
            {
                // R raises red by 34 and Shift+R lowers it, clamped to 0 to 255 before the byte
                // cast so it cannot wrap; from 0, seven presses reach 238 and the eighth gives
                // 272, clamped to 255.
                objectToEdit.light.lightColor.R = BaseGame.IsShiftDown(false) ? (byte)Math.Max(0, (objectToEdit.light.lightColor.R - 34)) : (byte)Math.Min(255, (objectToEdit.light.lightColor.R + 34));
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.G))
            {
                objectToEdit.light.lightColor.G = BaseGame.IsShiftDown(false) ? (byte)Math.Max(0, (objectToEdit.light.lightColor.G - 34)) : (byte)Math.Min(255, (objectToEdit.light.lightColor.G + 34));
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.B))
            {
                objectToEdit.light.lightColor.B = BaseGame.IsShiftDown(false) ? (byte)Math.Max(0, (objectToEdit.light.lightColor.B - 34)) : (byte)Math.Min(255, (objectToEdit.light.lightColor.B + 34));
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets))
            {
                // Intensity moves in 0.05 steps, rounded to two decimals so float error does not
                // build up, and kept within 0.0 to 1.0; 0.95 plus one step gives 1.0.
                objectToEdit.light.intensity = (float)Math.Min(1.0f, Math.Round(objectToEdit.light.intensity+0.05f, 2));
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets))
            {
                objectToEdit.light.intensity = (float)Math.Max(0.0f, Math.Round(objectToEdit.light.intensity-0.05f, 2));
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemPlus))
            {
                objectToEdit.light.spriteAnimFrames++;
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemMinus))
            {
                // Animation frame count never goes below 0.
                objectToEdit.light.spriteAnimFrames--;
                if(objectToEdit.light.spriteAnimFrames < 0)
                {
                    objectToEdit.light.spriteAnimFrames = 0;
                }
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.T))
            {
                objectToEdit.light.SpriteWhenNoLight = !objectToEdit.light.SpriteWhenNoLight;
            }
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.N))
            {
                objectToEdit.light.StayOnDuringNight = !objectToEdit.light.StayOnDuringNight;
            }
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Tab))
            {
                // Tab steps to the next shape, and reaching Max wraps back to Circle.
                objectToEdit.light.shape++;
                if(objectToEdit.light.shape == LightSource.Shapes.Max)
                {
                    objectToEdit.light.shape = LightSource.Shapes.Circle;
                }
            }
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.D1))
            {
                // Key 1 steps through the light sounds, and reaching Max wraps back to None.
                objectToEdit.light.sound++;
                if (objectToEdit.light.sound == Component_Light.Sounds.Max)
                {
                    objectToEdit.light.sound = Component_Light.Sounds.None;
                }
            }
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.F3))
            {
                // Opens the sprite list editor; a value of -1 means no sprite is set, otherwise
                // the current one is preselected in GENERATED mode.
                BaseGame.ToggleSpriteListEditorMode();
                if(objectToEdit.light.spriteWhenLightIsOn != -1)
                {
                    BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED, true);
                    BaseGame.spriteListEditor.SetSelectedSpriteIndex(objectToEdit.light.spriteWhenLightIsOn);
                }
                    

                // Any earlier subscription of this handler is removed before it is added again.
                // ChosenSpriteForLight clears every one of them by assigning null.
                GameStateGameModeEditor.returnFromSpriteEditorAction -= ChosenSpriteForLight;
                GameStateGameModeEditor.returnFromSpriteEditorAction += ChosenSpriteForLight;
            }
            // The hit box is a square of side startRadius centred on ObjectLocation plus
            // lightCentre; with centre (10,20) and radius 40 it is (990,500,40,40). Being over it
            // (unless a resize drag is in progress), or already dragging to move, selects the move
            // branch, so a drag keeps its mode when the cursor leaves the box.
            if((BaseGame.mouseInput.MousePosition.Intersects(new Rectangle(ObjectLocation.X + objectToEdit.light.lightCentre.X - objectToEdit.light.startRadius / 2, ObjectLocation.Y + objectToEdit.light.lightCentre.Y - objectToEdit.light.startRadius / 2, objectToEdit.light.startRadius, objectToEdit.light.startRadius)) && mouseMode != LockMouseMode.RESIZE)
                || mouseMode == LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                if(BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Microsoft.Xna.Framework.Input.Buttons.A))
                {
                    mouseMode = LockMouseMode.MOVE;
                    // The mouse movement is added to the centre, which cannot go further left or
                    // up than minus the object's width or height; there is no upper limit.
                    Vector2 change = BaseGame.mouseInput.GetPositionChange();
                    objectToEdit.light.lightCentre.X = Math.Max(-objectToEdit.Location.Width, objectToEdit.light.lightCentre.X + (int)change.X);
                    objectToEdit.light.lightCentre.Y = Math.Max(-objectToEdit.Location.Height, objectToEdit.light.lightCentre.Y + (int)change.Y);
                }
                else
                {
                    // Releasing the button or gamepad A ends the drag lock.
                    mouseMode = LockMouseMode.NONE;
                }
            }
            else
            {
                // Away from the box, a drag changes the radius by twice the horizontal movement,
                // minimum 1. The drawn circle uses startRadius / 2, so moving 3 px right adds 6
                // and the circle's edge follows the cursor.
                if(mouseMode != LockMouseMode.MOVE)
                {
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);
                    if(BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Microsoft.Xna.Framework.Input.Buttons.A))
                    {
                        mouseMode = LockMouseMode.RESIZE;
                        Vector2 change = BaseGame.mouseInput.GetPositionChange();
                        objectToEdit.light.startRadius = Math.Max(objectToEdit.light.startRadius+ (int)change.X*2, 1);
                    }
                    else
                    {
                        mouseMode = LockMouseMode.NONE;
                    }
                }
            }

        }

        /// <summary>
        /// Keeps a drag in move or resize mode across frames until the button is released.
        /// </summary>
        LockMouseMode mouseMode = LockMouseMode.NONE;
        /// <summary>
        /// Debug-info flag value saved by Setup for Cleanup to restore.
        /// </summary>
        bool lastgameinfomode;

        private void ChosenSpriteForLight(int spriteIdx)
        {
            // The index picked in the sprite editor becomes the sprite shown while the light is
            // on.
            objectToEdit.light.spriteWhenLightIsOn = spriteIdx;
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // The main view is hidden, so the whole window is first filled white as the
            // background.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);
            game.DrawString("Light always on is " + (objectToEdit.light.AlwaysOn ? "ON" : "OFF"), new Vector2(10, 10), Color.Black);
            game.DrawString("Stay on during night is " + (objectToEdit.light.StayOnDuringNight ? "ON" : "OFF"), new Vector2(10, 40), Color.Black);
            game.DrawString("Sprite when no light is " + (objectToEdit.light.SpriteWhenNoLight ? "ON" : "OFF"), new Vector2(10, 70), Color.Black);
            game.DrawString("Light anim frames +- " + objectToEdit.light.spriteAnimFrames, new Vector2(10, 110), Color.Black);
            game.DrawString("Shape Tab " + objectToEdit.light.shape, new Vector2(10, 150), Color.Black);
            game.DrawString("Intensity [] " + objectToEdit.light.intensity, new Vector2(10, 190), Color.Black);
            game.DrawString("Radius " + objectToEdit.light.startRadius, new Vector2(10, 230), Color.Black);
            string rgb = string.Format("RGB {0} {1} {2}", objectToEdit.light.lightColor.R, objectToEdit.light.lightColor.G, objectToEdit.light.lightColor.B);
            game.DrawStringInBox(rgb, new Vector2(10, 270), objectToEdit.light.lightColor, Color.Black, 0);
            game.DrawString("Sound (1):" + objectToEdit.light.sound, new Vector2(10, 270), Color.Black);

            // Moves the object to the preview point so its own Draw call renders it there; Cleanup
            // restores the saved location.
            objectToEdit.UpdateLocation(ObjectLocation);
            // The circle is drawn with radius startRadius / 2, so startRadius acts as the light's
            // diameter.
            game.DrawCircle(new Vector2(ObjectLocation.X+ objectToEdit.light.lightCentre.X, ObjectLocation.Y + objectToEdit.light.lightCentre.Y), objectToEdit.light.startRadius/2, Color.Black, 2, 24);
            if(objectToEdit.light.spriteWhenLightIsOn != -1)
            {
                // A chosen sprite is drawn at twice its source size with its top-left at
                // ObjectLocation; otherwise the object draws itself.
                game.DrawSprite(BaseGame.allSprites.sprites[objectToEdit.light.spriteWhenLightIsOn], new Rectangle(ObjectLocation, BaseGame.allSprites.sprites[objectToEdit.light.spriteWhenLightIsOn].sourcerect.Size*new Point(2)), Color.White);
            }
            else
            {
                objectToEdit.Draw(game);
            }

            // Vertical crosshair through the light centre: a 4 px black line with a 2 px white
            // line inside it, so it shows on both light and dark pixels.
            game.DrawColoredRectangle(new Rectangle(ObjectLocation.X + objectToEdit.light.lightCentre.X, 0, 4, BaseGame.GameWindowHeight), Color.Black);
            game.DrawColoredRectangle(new Rectangle(ObjectLocation.X + objectToEdit.light.lightCentre.X+1, 0, 2, BaseGame.GameWindowHeight), Color.White);

            // Horizontal crosshair through the light centre, built the same way from a black and a
            // white line.
            game.DrawLine(Color.Black, new Vector2(0, ObjectLocation.Y + objectToEdit.light.lightCentre.Y), new Vector2(BaseGame.GameWindowWidth, ObjectLocation.Y + objectToEdit.light.lightCentre.Y), 4);
            game.DrawLine(Color.White, new Vector2(0, ObjectLocation.Y + objectToEdit.light.lightCentre.Y+1), new Vector2(BaseGame.GameWindowWidth, ObjectLocation.Y + objectToEdit.light.lightCentre.Y+1), 2);

        }
    }
}
