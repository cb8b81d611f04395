/*
 * Provides an editor mode for placing and tuning the rain drip points of one prefab object's drip
 * component. Setup stores the object, its original location and the debug-info flag. DrawOverlay
 * then draws the object at a fixed screen point every frame, and Update turns mouse and key input
 * into changes to the drips list, with positions measured relative to that point. Cleanup restores
 * the location and the flag, so Setup must run before the first Update or draw, and Cleanup after
 * Finished is set. Flipped objects are drawn with a notice but cannot be edited.
 */
using System;
using System.Linq;
using MonoProtoFramework;
using Microsoft.Xna.Framework;



namespace TopDownEditor;

internal class EditPrefabDripPanel: EditorMode
{
    /// <summary>
    /// Fixed screen point where the object is drawn while editing. Drip X/Y values are offsets from
    /// it, so mouse positions are converted by subtracting it.
    /// </summary>
    Point ObjectLocation = new Point(320, 160);
    ScriptableGameObject objectToEdit;
    Component_RainDrip dripComp;
    /// <summary>
    /// Index into dripComp.drips, or -1 when nothing is selected, either because the list is empty
    /// or because a left click landed away from every drip.
    /// </summary>
    int selectedDrip;
    /// <summary>
    /// Nearest unselected drip within range of the mouse, recomputed each Update by SetMouseOver;
    /// -1 when there is none.
    /// </summary>
    int mouseOverDrip;
    Point originalObjectLocation;
    Point relativeMousePosition;
    bool lastgameinfomode;

    internal void Setup(ScriptableGameObject prefabGameObject)
    {
        objectToEdit = prefabGameObject;
        // Kept so Cleanup can put the object back, because DrawOverlay moves it to ObjectLocation
        // every frame.
        originalObjectLocation = objectToEdit.Location.Location;
        dripComp = objectToEdit.dripComp;

        Finished = false;
        IsMainViewVisible = false;
        selectedDrip = 0;
        // The current setting is saved before being turned off, so Cleanup can restore the user's
        // choice.
        lastgameinfomode = GameStateGameModeEditor.ShowDebugGameInfoStuff;
        GameStateGameModeEditor.ShowDebugGameInfoStuff = false;
        BindKeys();
    }

    void BindKeys() 
    {

    }


    internal override void Cleanup()
    {
        objectToEdit.UpdateLocation(originalObjectLocation);
        Finished = false;
        GameStateGameModeEditor.ShowDebugGameInfoStuff = lastgameinfomode;
        // References are dropped here, so Setup must be called again before the next Update or
        // draw.
        objectToEdit = null;
        dripComp = null;
        BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
    }

    void TryMoveSelectedUp()
    {
        objectToEdit.light.lightCentre.Y--;
    }


    public override void Update()
    {
        if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
        {
            Finished = true;
        }

        // Escape is checked before this, so a flipped object can still be left even though all
        // editing is skipped for it.
        if (objectToEdit.Flip != (byte)ScriptableGameObject.SpriteFlip.NONE) // we live in the land of flip bad 
            return;

        // Keeps the selection inside the list after an add or delete. With an empty list this
        // gives -1, which disables the editing branch below.
        if (selectedDrip >= dripComp.drips.Count)
            selectedDrip = dripComp.drips.Count - 1;
        relativeMousePosition = BaseGame.mouseInput.MousePosition.Center - ObjectLocation;

        SetMouseOver();

        bool isShiftDown = BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.LeftShift) || BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.RightShift);
        int nudgeAmount = isShiftDown ? 16 : 2;

        // Selects the hovered drip. SetMouseOver gives -1 when no drip is near and also skips the
        // drip already selected, so clicking empty space or the selected drip clears the
        // selection.
        if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
        {
            selectedDrip = mouseOverDrip;
        }
        else if (BaseGame.mouseInput.MouseRightButtonJustPressed)
        {
            // add a new drip
            dripComp.AddDrip(relativeMousePosition.ToVector2(), 64, 16);
            // Count is one past the last index. The clamp at the start of the next Update brings
            // it back to the new drip, and until then no drip is drawn as selected.
            selectedDrip = dripComp.drips.Count;
        }
        else if (selectedDrip >= 0)
        {
            // Wheel differences are scaled by 4 and then clamped. For example, a Z of 28 with a
            // difference of -2 becomes 20 and is then raised to 24.
            if (BaseGame.mouseInput.GetScrollWheelDifference() != 0)
            {
                if (isShiftDown)
                {
                    // adjust max x offset of drip

                    dripComp.drips[selectedDrip] += new Vector4(0, 0, 0, BaseGame.mouseInput.GetScrollWheelDifference() * 4);
                }
                else
                {
                    // adjust height of drip
                    dripComp.drips[selectedDrip] += new Vector4(0, 0, BaseGame.mouseInput.GetScrollWheelDifference() * 4, 0);
                }

                // Height (Z) never stays below 24, and max X offset (W) never stays below 0.
                if (dripComp.drips[selectedDrip].Z < 24)
                {
                    dripComp.drips[selectedDrip] = new Vector4(dripComp.drips[selectedDrip].X, dripComp.drips[selectedDrip].Y, 24, dripComp.drips[selectedDrip].W);
                }

                if (dripComp.drips[selectedDrip].W < 0)
                {
                    dripComp.drips[selectedDrip] = new Vector4(dripComp.drips[selectedDrip].X, dripComp.drips[selectedDrip].Y, dripComp.drips[selectedDrip].Z, 0);
                }

            }
            else if (BaseGame.IsKeyJustDown_Old(Microsoft.Xna.Framework.Input.Keys.Up))
            {
                // Screen Y grows downward, so Up subtracts. Shift makes the step 16 instead of 2.
                dripComp.drips[selectedDrip] += new Vector4(0, -nudgeAmount, 0, 0);
            }
            else if (BaseGame.IsKeyJustDown_Old(Microsoft.Xna.Framework.Input.Keys.Down))
            {
                dripComp.drips[selectedDrip] += new Vector4(0, nudgeAmount, 0, 0);
            }
            else if (BaseGame.IsKeyJustDown_Old(Microsoft.Xna.Framework.Input.Keys.Left))
            {
                dripComp.drips[selectedDrip] += new Vector4(-nudgeAmount, 0, 0, 0);
            }
            else if (BaseGame.IsKeyJustDown_Old(Microsoft.Xna.Framework.Input.Keys.Right))
            {
                dripComp.drips[selectedDrip] += new Vector4(nudgeAmount, 0, 0, 0);
            }
            else if (BaseGame.IsKeyJustDown_Old(Microsoft.Xna.Framework.Input.Keys.Delete))
            {
                // After removal, selectedDrip may equal Count. The clamp at the next Update moves
                // it to the last remaining drip, or to -1 if none are left.
                dripComp.DeleteDrip(selectedDrip);
            }
        }
    }


    void SetMouseOver()
    {
        // Starts at a 48-pixel pick radius and shrinks to each closer match, so the loop ends on
        // the nearest drip. For example, drips at 30 and 20 pixels give the one at 20.
        float distanceToRemember = 48;
        mouseOverDrip = -1;
        for (int i = 0; i < dripComp.drips.Count; ++i)
        {
            Vector2 dripLoc = new Vector2(dripComp.drips[i].X, dripComp.drips[i].Y);
            float dist = Vector2.Distance(dripLoc, relativeMousePosition.ToVector2());
            if (i != selectedDrip && dist < distanceToRemember)
            {
                mouseOverDrip = i;
                distanceToRemember = dist;
            }
        }
    }

    internal override void DrawOverlay(BaseGame game)
    {
        game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.CornflowerBlue);
        // The object is moved here every frame for drawing; Cleanup restores its original
        // location.
        objectToEdit.UpdateLocation(ObjectLocation);
        objectToEdit.Draw(game);
        if (objectToEdit.Flip != (byte)ScriptableGameObject.SpriteFlip.NONE) // we live in the land of flip bad 
        {
            game.DrawString("Please edit non-flipped object instead.", new Vector2(10, 10), Color.Black);
            return;
        }

        for (int i = 0; i < dripComp.drips.Count; ++i)
        {
            // The selected drip is drawn lime, the hovered drip orange and all others white.
            Color col = selectedDrip == i ? Color.Lime : mouseOverDrip == i ? Color.Orange : Color.White;
            dripComp.DrawOverlay(i, ObjectLocation, col, game);
            if (selectedDrip == i)
            {
                // Labels the selected drip with its Z value at Y+Z and its W value at Y+8, both 16
                // pixels to the right of its X.
                game.DrawString(dripComp.drips[i].Z.ToString(), ObjectLocation.ToVector2() + new Vector2(dripComp.drips[i].X + 16, dripComp.drips[i].Y + dripComp.drips[i].Z), Color.Lime);
                game.DrawString(dripComp.drips[i].W.ToString(), ObjectLocation.ToVector2() + new Vector2(dripComp.drips[i].X + 16, dripComp.drips[i].Y + 8), Color.Lime);
            }
        }

        game.DrawString("Right click to add", new Vector2(10, 10), Color.Black);
        game.DrawString("Left click to select", new Vector2(10, 30), Color.Black);
        game.DrawString("Arrow keys to nudge selected, Shift for big nudge", new Vector2(10, 50), Color.Black);
        game.DrawString("Mouse wheel to set selected drip's height", new Vector2(10, 70), Color.Black);
        game.DrawString("Shift mouse wheel to set selected drip's max X offset", new Vector2(10, 90), Color.Black);
        game.DrawString("Delete to remove selected", new Vector2(10, 110), Color.Black);
    }
}
