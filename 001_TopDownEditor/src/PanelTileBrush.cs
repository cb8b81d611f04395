/*
 * An editor panel that steps through the tile rectangles in BaseGame.allSprites.tileRects with two
 * arrow buttons, draws a preview of the selected one under its header, and opens the sprite list
 * editor on that brush on a right click or the Y button. All of it works through selectedBrushIdx,
 * an index into tileRects, with -1 for no selection. The arrow handlers wrap the index at both
 * ends, and every change rewrites the header so it shows the position, the count and whether the
 * brush is complete.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class PanelTileBrush : PanelBase
    {
        GUIControlButton leftButton;
        GUIControlButton rightButton;
        /// <summary>
        /// -1 until a brush is chosen; UpdateHeaderText indexes tileRects with this value, so it
        /// must be in range before that call.
        /// </summary>
        public int selectedBrushIdx = -1;

        public PanelTileBrush(int x, int y) : base(x, y, "Brush")
        {
            leftButton = new GUIControlButton(GUIControlBase.LEFT_ARROW, new Rectangle(0, 0, 30, 96), "Previous");
            leftButton.Clicked += new GUIControlButton.EventHandler(LeftButton_Clicked);
            rightButton = new GUIControlButton(GUIControlBase.RIGHT_ARROW, new Rectangle(0, 0, 30, 96), "Next");
            rightButton.Clicked += new GUIControlButton.EventHandler(RightButton_Clicked);

            UIControls.Add(leftButton);
            UIControls.Add(rightButton);

            // The buttons are made at (0,0), so they are placed under the header before the panel
            // is first drawn.
            ChangeYStart();
            // With no tiles the index stays -1 and the header keeps its plain name, because
            // UpdateHeaderText would index an empty list.
            if (BaseGame.allSprites.tileRects.Count > 0)
            {
                selectedBrushIdx = 0;
                UpdateHeaderText();
            }
        }

        public void RightButton_Clicked(object sender)
        {
            if (BaseGame.allSprites.tileRects.Count == 0)
                return;
            // Wraps past the end: with 3 brushes, index 2 becomes 3 and then 0.
            selectedBrushIdx++;
            if (selectedBrushIdx >= BaseGame.allSprites.tileRects.Count)
                selectedBrushIdx = 0;
            UpdateHeaderText();
        }

        public void UpdateHeaderText()
        {
            // Shows a one-based position, e.g. index 0 of 5 incomplete rects gives "Brush 1 of 5
            // INCOMPLETE"; a complete one ends with a trailing space.
            HeaderButton.SetName("Brush " + (selectedBrushIdx + 1) + " of " + BaseGame.allSprites.tileRects.Count + " " + (!BaseGame.allSprites.tileRects[selectedBrushIdx].Complete ?
                "INCOMPLETE" : ""));
        }

        public void LeftButton_Clicked(object sender)
        {
            if (BaseGame.allSprites.tileRects.Count == 0)
                return;
            // Wraps below zero to the last brush: with 5 brushes, index 0 becomes 4.
            selectedBrushIdx--;
            if (selectedBrushIdx < 0)
                selectedBrushIdx = BaseGame.allSprites.tileRects.Count - 1;
            UpdateHeaderText();
        }

        /// <summary>
        /// Gets the height of the panel
        /// </summary>
        /// <returns>Gets the height of the panel.</returns>
        public override int GetPanelContentsHeight()
        {
            if (!IsExpanded)
                return HeaderButton.GetHeight();

            // 8 * 12 is 96, the height of the arrow buttons, so the expanded panel is just tall
            // enough for them.
            return 8 * 12 + HeaderButton.GetHeight();
        }

        internal override void ChangeYStart()
        {
            leftButton.UpdateLocation(HeaderButton.Location.X, HeaderButton.Location.Y + HeaderButton.Location.Height);
            // The right arrow sits 40 px in from the panel's left edge plus its width, and both
            // arrows sit directly under the header.
            rightButton.UpdateLocation(HeaderButton.Location.X + EditorPanel.PANEL_WIDTH - 40, HeaderButton.Location.Y + HeaderButton.Location.Height);
        }

        /// <summary>
        /// Draws the panel.
        /// </summary>
        /// <param name="game">The game to draw with.</param>
        public override void Draw(BaseGame game)
        {
            base.Draw(game);
            // The preview is drawn only while expanded and only for an index that is inside
            // tileRects.
            if (IsExpanded && selectedBrushIdx != -1 && BaseGame.allSprites.tileRects.Count > selectedBrushIdx)
            {
                BaseGame.allSprites.tileRects[selectedBrushIdx].Draw(game, HeaderButton.Location.X + 50, HeaderButton.Location.Y + HeaderButton.Location.Height);
            }
        }

        public override void Update(int startY)
        {
            base.Update(startY);
            // The 90 x 90 area starts where Draw places the preview, 50 px right of the header and
            // just below it.
            Rectangle tileRectLoc = new Rectangle(HeaderButton.Location.X + 50, HeaderButton.Location.Y + HeaderButton.Location.Height, 90, 90);
            if (tileRectLoc.Intersects(BaseGame.mouseInput.MousePosition))
            {
                if (BaseGame.mouseInput.mouseRightClicked || BaseGame.WasButtonPressed(Buttons.Y))
                {
                    // The editor mode is switched first, then the editor is told which brush to
                    // edit.
                    BaseGame.ToggleSpriteListEditorMode();
                    BaseGame.spriteListEditor.SwitchToEditBrush(selectedBrushIdx);
                }
            }
        }

        /// <summary>
        /// -1 means no tile and is ignored; a tile found in no brush also leaves the selection
        /// unchanged.
        /// </summary>
        internal void SelectBrushFromTileIfFound(int tileID)
        {
            if (tileID != -1)
            {
                int idxOfBrush = BaseGame.allSprites.FindTileIdInTileRects(tileID);
                if (idxOfBrush != -1)
                {
                    selectedBrushIdx = idxOfBrush;
                    UpdateHeaderText();
                }
            }
        }

        /// <summary>
        /// The value is not checked, so callers must pass a valid index into tileRects, since the
        /// header update reads that entry.
        /// </summary>
        public void SelectBrushIdx(int newidx)
        {
            selectedBrushIdx = newidx;
            UpdateHeaderText();
        }
    }
}
