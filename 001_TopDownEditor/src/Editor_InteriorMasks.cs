/*
 * Edits a shared list of typed polygon masks, switching between two states held in editMask. With
 * no mask open, UpdateSelect colors hovered masks, opens one on click, or creates a new mask from
 * a letter key. With one open, UpdateMask retypes, closes or deletes it. After either, every
 * mask's own Update runs each frame, and DrawOverlay draws all masks and labels each highlighted
 * one with its type name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class Editor_InteriorMasks : EditorMode
    {
        /// <summary>
        /// This is the caller's list itself, so adds and removes here change the caller's data.
        /// </summary>
        List<Polygon> masks;
        /// <summary>
        /// The mask being edited, or null while selecting; Update picks UpdateSelect or UpdateMask
        /// from this.
        /// </summary>
        Polygon editMask;

        public enum MaskFilter
        {
            All, OnScreen, NearScreen
        };

        /// <summary>
        /// Each single type is its own bit, so types combine with |; Any is -1, which has every bit
        /// set.
        /// </summary>
        [Flags]
        public enum MaskTypes
        {
            None = 0,
            Shelter = 1,
            AntiWater = 2,
            ForceDarkness = 4,
            Interior = 8,
            Glass = 16,
            CameraLock = 32,
            Voide = 64,
            AnimalGlade = 128,
            InstantSink = 256,
            InteriorOrShelter = Interior | Shelter | Glass,
            InteriorOrGlass = Interior | Glass,
            Any = -1
        }

        public Editor_InteriorMasks(List<Polygon> masks)
        {
            this.masks = masks;
            IsMainViewVisible = true;
            ShowObjectHighlight = false;
        }

        public override void Update()
        {
            if (editMask == null)
            {
                UpdateSelect();
            }
            else
            {
                UpdateMask();
            }

            // Runs for every mask whatever the state, after selection or editing, so a mask
            // removed by Delete this frame is already out of the list.
            foreach (Polygon mask in masks)
            {
                if (mask.Update(GameStateGameModeEditor.ReadOnlyMode))
                {
                    GameStateGameModeEditor.CanEdit();
                }
            }

            BaseGame.CheckCameraAndZoomInput();

            ExitModeCheck();
        }

        void UpdateSelect()
        {
            // Hover turns a mask Lime and anything else turns it White; a click on a hovered mask
            // opens it and returns at once, skipping the coloring of later masks and the key
            // checks below.
            foreach (Polygon mask in masks)
            {
                if (mask.PointInside(BaseGame.MouseRelativePosition.Location.ToVector2()))
                {
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                    {
                        OpenMask(mask);
                        return;
                    }
                    else
                    {
                        mask.Color = Color.Lime;
                    }
                }
                else
                {
                    mask.Color = Color.White;
                }
            }
            // Letter keys create a mask of the matching type; the else-if chain lets at most one
            // key act per frame.
            if (BaseGame.IsKeyJustDown_Old(Keys.I))
            {
                NewMask(MaskTypes.Interior);
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.S))
            {
                NewMask(MaskTypes.Shelter);
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.W))
            {
                NewMask(MaskTypes.AntiWater);
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.D))
            {
                NewMask(MaskTypes.ForceDarkness);
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.G))
            {
                NewMask(MaskTypes.Glass);
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.C))
            {
                NewMask(MaskTypes.CameraLock);
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.V))
            {
                NewMask(MaskTypes.Voide);
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.A))
            {
                NewMask(MaskTypes.AnimalGlade);
            }
        }

        void NewMask(MaskTypes type)
        {
            var newMaskLocation = BaseGame.camera.MidPoint.ToPoint();
            // The new mask is a 32 by 32 square centered on the camera midpoint: for a midpoint of
            // (100, 200) the rectangle runs from (84, 184) to (116, 216). It is opened straight
            // away, so the next frame is spent in UpdateMask.
            Polygon polygon = new Polygon(new Rectangle(newMaskLocation.X - 16, newMaskLocation.Y - 16, 32, 32), (int)type);
            masks.Add(polygon);
            OpenMask(polygon);
        }

        void UpdateMask()
        {
            // Only one key acts per frame; among the type keys only I, S, W, D, G and V retype the
            // open mask here.
            if (BaseGame.IsKeyJustDown_Old(Keys.Enter))
            {
                CloseMask();
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.Delete))
            {
                // The mask leaves the list before CloseMask, which still ends its edit through
                // editMask.
                masks.Remove(editMask);
                CloseMask();
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.I))
            {
                editMask.Type = (int)MaskTypes.Interior;
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.S))
            {
                editMask.Type = (int)MaskTypes.Shelter;
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.W))
            {
                editMask.Type = (int)MaskTypes.AntiWater;
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.D))
            {
                editMask.Type = (int)MaskTypes.ForceDarkness;
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.G))
            {
                editMask.Type = (int)MaskTypes.Glass;
            }
            else if (BaseGame.IsKeyJustDown_Old(Keys.V))
            {
                editMask.Type = (int)MaskTypes.Voide;
            }
        }

        void OpenMask(Polygon mask)
        {
            mask.SnapTo(8);
            // Fuchsia marks the open mask and is neither White nor Red, so DrawOverlay labels it;
            // assigning editMask last switches Update into UpdateMask from the next frame.
            mask.Color = Color.Fuchsia;
            mask.BeginEdit();
            editMask = mask;
        }

        void CloseMask()
        {
            if (editMask != null)
            {
                editMask.EndEdit();
            }
            // The closed mask keeps its Fuchsia color until the next UpdateSelect pass sets it to
            // White or Lime.
            editMask = null;
        }

        internal override void DrawOverlay(BaseGame game)
        {
            foreach (Polygon mask in masks)
            {
                mask.Draw(game, GameStateGameModeEditor.ReadOnlyMode);
                // Only masks whose color is neither White nor Red get a label, which among the
                // colors set in this class means hovered (Lime) or open (Fuchsia) ones.
                if (mask.Color != Color.White && mask.Color != Color.Red)
                {
                    // The label is the mask's Type cast back to MaskTypes, drawn 48 pixels below
                    // the mouse, so every labelled mask draws at the same spot.
                    game.DrawStringInBox(((MaskTypes)mask.Type).ToString(), BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(0, 48), Color.White, Color.Black, 2, null);
                }
            }
        }
    }
}
