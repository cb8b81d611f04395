/*
 * Builds and lays out the editor's general tool panel: a column of multi-choice selectors for edit
 * mode, paint mode or object type, and collision shape, followed by one row of icon buttons. The
 * paint-mode and object-type selectors share the same slot, and only one of them is kept in
 * UIControls at a time. The Show/Hide methods swap those two and add or drop the collision
 * selector. When the panel moves or the collision selector comes or goes, ChangeYStart must run to
 * place every control below the header again, because the button row moves down one row while the
 * collision selector is present.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class PanelGeneral : PanelBase
    {
        /// <summary>
        /// Height of each selector row and side of each square icon button (24 px); unlike the
        /// constants below it is internal and not private.
        /// </summary>
        internal static int CONTROL_HEIGHT = 24;
        /// <summary>
        /// Vertical step between rows: a 24 px control plus a 6 px gap, so the third row starts 60
        /// px below the first.
        /// </summary>
        private static int CONTROL_HEIGHT_WITH_MARGIN = 30;
        /// <summary>
        /// Horizontal step between icon buttons used by ChangeYStart, two pixels wider than a
        /// button.
        /// </summary>
        private static int CONTROL_WIDTH_WITH_MARGIN = 26;
        /// <summary>
        /// Icon size for the object-type options, smaller than the 24 px used by the other
        /// selectors.
        /// </summary>
        private static int OPTION_SIZE = 20;

        public GUIControlMultiChoiceLarge editModeChoice;
        public GUIControlMultiChoiceLarge paintModeChoice;
        /// <summary>
        /// Not added to UIControls by the constructor; it shares the second row with
        /// paintModeChoice and is swapped in by ShowGameObjectChoice.
        /// </summary>
        public GUIControlMultiChoiceLarge objectModeChoice;
        public GUIControlMultiChoiceLarge collisionChoice;

        public GUIControlButton resetZoomButton;
        public GUIControlButton toggleGridButton;
        public GUIControlButton saveButton;
        public GUIControlButton returnToOverviewButton;
        public GUIControlButton sequenceButton;
        public GUIControlButton settingsButton;

        public GUIControlButton toggleNotesButton;
        public GUIControlButton toggleGameObjectsButton;
        public GUIControlButton toggleCollisionButton;

        public PanelGeneral(int x, int y)
            : base(x, y, "General")
        {
            // Each selector takes parallel lists: option label i pairs with icon i, so both lists
            // must keep the same length and order when options are added.
            editModeChoice = new GUIControlMultiChoiceLarge(new Rectangle(x, y,
                EditorPanel.PANEL_WIDTH, CONTROL_HEIGHT), "Edit Mode", new string[] { "Place Tiles", "Remove Tiles", "Edit Collision",
                    "Game Objects", "AI", "Notes", "Preview" }, new List<Rectangle> { GUIControlBase.LAYERS, GUIControlBase.LAYERS_2,
                GUIControlBase.COLLISION, GUIControlBase.GAMEPAD, GUIControlBase.GAMEPAD, GUIControlBase.NOTES, GUIControlBase.STAR }, 0, CONTROL_HEIGHT, CONTROL_HEIGHT, false, Color.Aqua);
            paintModeChoice = new GUIControlMultiChoiceLarge(new Rectangle(x, y + CONTROL_HEIGHT_WITH_MARGIN,
                EditorPanel.PANEL_WIDTH, CONTROL_HEIGHT), "Paint Mode", new string[] { "Freedraw", "Drag Rectangle", "Brush", "Fill", "Stamp",
                    "RandomStamp", "Select" }, new List<Rectangle> { GUIControlBase.PENCIL, GUIControlBase.RECTANGLE, GUIControlBase.BRUSH,
                GUIControlBase.FILL_BUCKET, GUIControlBase.SHOPPING, GUIControlBase.SHOPPING, GUIControlBase.UP_CIRCLE }, 0, CONTROL_HEIGHT, CONTROL_HEIGHT, false, Color.Yellow);
            // Given the same rectangle as paintModeChoice because the two are never in UIControls
            // together.
            objectModeChoice = new GUIControlMultiChoiceLarge(new Rectangle(x, y + CONTROL_HEIGHT_WITH_MARGIN,
                EditorPanel.PANEL_WIDTH, CONTROL_HEIGHT), "Object Type", new string[] { "LevelExit", "Marker", "PickupableObject",
                    "InteractableObject", "Interior", "Destructible", "Placeable", "Collision", "Combo", "Animated" }, new List<Rectangle> { GUIControlBase.REFRESH,
                GUIControlBase.BLANK_TEXT, GUIControlBase.HAND_GRAB, GUIControlBase.INFO_SIGN, GUIControlBase.WORLD, GUIControlBase.BIN,
                GUIControlBase.BOOKMARK, GUIControlBase.COLLISION, GUIControlBase.CIRCLE, GUIControlBase.LOOP }, 6, OPTION_SIZE, OPTION_SIZE, false, Color.Firebrick);
            // Options here are paired with a list of integers rather than icon rectangles; Full
            // and PlayerBlock share the same value.
            collisionChoice = new GUIControlMultiChoiceLarge(new Rectangle(x, y + 2 * CONTROL_HEIGHT_WITH_MARGIN,
                EditorPanel.PANEL_WIDTH, CONTROL_HEIGHT), "Collision", new string[] { "Full", "TopLeft", "TopRight", "BottomLeft", "BottomRight",
                "PlayerBlock" }, new List<int> { 21121, 21127, 21126,
                21125, 21128, 21121 }, 0, CONTROL_HEIGHT, CONTROL_HEIGHT, false, Color.Firebrick);

            // The button row sits below three selector rows, at y + 90.
            int thirdLine = y + 3 * CONTROL_HEIGHT_WITH_MARGIN;

            resetZoomButton = new GUIControlButton(GUIControlBase.ZOOM, new
                Rectangle(x, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Reset Zoom");
            saveButton = new GUIControlButton(GUIControlBase.SAVE, new
                Rectangle(x + CONTROL_HEIGHT, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Save");

            // Reset Zoom and Save sit flush at x and x + 24, while later buttons are shifted 10 px
            // right, leaving a gap. Here buttons step by 24 px, so Toggle Grid starts at x + 58;
            // ChangeYStart steps by 26 px instead.
            int xoffset = x + 10;
            toggleGridButton = new GUIControlButton(GUIControlBase.GRID, new
                Rectangle(xoffset + 2 * CONTROL_HEIGHT, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Toggle Grid");
            toggleNotesButton = new GUIControlButton(GUIControlBase.NOTES, new
                Rectangle(xoffset + 3 * CONTROL_HEIGHT, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Toggle Notes");
            toggleGameObjectsButton = new GUIControlButton(GUIControlBase.GAMEPAD, new
                Rectangle(xoffset + 4 * CONTROL_HEIGHT, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Toggle Objects");
            toggleCollisionButton = new GUIControlButton(GUIControlBase.COLLISION, new
                Rectangle(xoffset + 5 * CONTROL_HEIGHT, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Toggle Collision");
            returnToOverviewButton = new GUIControlButton(GUIControlBase.WORLD, new
                Rectangle(xoffset + 6 * CONTROL_HEIGHT, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Back to Overview");
            sequenceButton = new GUIControlButton(GUIControlBase.LOOP, new
                Rectangle(xoffset + 7 * CONTROL_HEIGHT, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Sequences");
            settingsButton = new GUIControlButton(GUIControlBase.SETTINGS, new
                Rectangle(xoffset + 8 * CONTROL_HEIGHT, thirdLine, CONTROL_HEIGHT, CONTROL_HEIGHT), "Play Settings");

            // The swap methods insert selectors at index 2 of this list, so the order of these Add
            // calls matters to them.
            UIControls.Add(editModeChoice);
            UIControls.Add(paintModeChoice);
            UIControls.Add(collisionChoice);

            UIControls.Add(resetZoomButton);
            UIControls.Add(toggleGridButton);
            UIControls.Add(toggleNotesButton);
            UIControls.Add(toggleGameObjectsButton);
            UIControls.Add(toggleCollisionButton);
            UIControls.Add(saveButton);
            UIControls.Add(returnToOverviewButton);
            UIControls.Add(sequenceButton);
            UIControls.Add(settingsButton);
        }

        internal override void ChangeYStart()
        {
            // Re-anchors every control to the header's current position. It is called after the
            // panel moves or the collision selector is shown or hidden.
            editModeChoice.UpdateLocation(HeaderButton.Location.X, HeaderButton.Location.Bottom);
            paintModeChoice.UpdateLocation(HeaderButton.Location.X, HeaderButton.Location.Bottom + CONTROL_HEIGHT_WITH_MARGIN);
            objectModeChoice.UpdateLocation(HeaderButton.Location.X, HeaderButton.Location.Bottom + CONTROL_HEIGHT_WITH_MARGIN);

            collisionChoice.UpdateLocation(HeaderButton.Location.X, HeaderButton.Location.Bottom + 2 * CONTROL_HEIGHT_WITH_MARGIN);
            // The button row starts two rows below the header, or three when the collision
            // selector is in the list. Example: a header bottom of 100 gives 160 without it and
            // 190 with it.
            int bottom = HeaderButton.Location.Bottom + 2 * CONTROL_HEIGHT_WITH_MARGIN;
            if (UIControls.Contains(collisionChoice))
            {
                bottom += CONTROL_HEIGHT_WITH_MARGIN;
            }

            // Here the step is CONTROL_WIDTH_WITH_MARGIN (26), so Toggle Grid lands at X + 62 and
            // Play Settings at X + 218.
            int xoffset = HeaderButton.Location.X + 10;
            resetZoomButton.UpdateLocation(HeaderButton.Location.X, bottom);
            saveButton.UpdateLocation(HeaderButton.Location.X + CONTROL_HEIGHT, bottom);
            toggleGridButton.UpdateLocation(xoffset + 2 * CONTROL_WIDTH_WITH_MARGIN, bottom);
            toggleNotesButton.UpdateLocation(xoffset + 3 * CONTROL_WIDTH_WITH_MARGIN, bottom);
            toggleGameObjectsButton.UpdateLocation(xoffset + 4 * CONTROL_WIDTH_WITH_MARGIN, bottom);
            toggleCollisionButton.UpdateLocation(xoffset + 5 * CONTROL_WIDTH_WITH_MARGIN, bottom);
            returnToOverviewButton.UpdateLocation(xoffset + 6 * CONTROL_WIDTH_WITH_MARGIN, bottom);
            sequenceButton.UpdateLocation(xoffset + 7 * CONTROL_WIDTH_WITH_MARGIN, bottom);
            settingsButton.UpdateLocation(xoffset + 8 * CONTROL_WIDTH_WITH_MARGIN, bottom);
        }

        public override int GetPanelContentsHeight()
        {
            // A collapsed panel reports only the header height.
            if (!IsExpanded)
            {
                return HeaderButton.GetHeight();
            }
            // All buttons share one row, so the bottom of this one marks the panel's end. Example:
            // a header at Y 80 with bottom 100 and no collision selector puts the row at 160,
            // giving 184 - 80 = 104.
            return returnToOverviewButton.Location.Bottom - HeaderButton.Location.Y;
        }

        internal void ShowGameObjectChoice()
        {
            // Whether paintModeChoice is in the list shows which selector is active, so repeated
            // calls do nothing. This does not call ChangeYStart; the swapped-in selector already
            // has the same position.
            if (UIControls.Contains(paintModeChoice))
            {
                UIControls.Remove(paintModeChoice);
                UIControls.Insert(2, objectModeChoice);
            }
        }

        internal void HideGameObjectChoice()
        {
            // Reverse swap, guarded the same way: it runs only while the object-type selector is
            // showing.
            if (!UIControls.Contains(paintModeChoice))
            {
                UIControls.Remove(objectModeChoice);
                UIControls.Insert(2, paintModeChoice);
            }
        }

        /// <summary>
        /// Skips the insert when collisionChoice is already in the list, so it is added at most once.
        /// ChangeYStart then pushes the button row down one row.
        /// </summary>
        internal void ShowCollisionChoice()
        {
            if (!UIControls.Contains(collisionChoice))
            {
                UIControls.Insert(2, collisionChoice);
            }
            ChangeYStart();
        }

        internal void HideCollisionChoice()
        {
            // Removing an absent control leaves the list unchanged; ChangeYStart then moves the
            // button row back up one row.
            UIControls.Remove(collisionChoice);
            ChangeYStart();
        }
    }
}
