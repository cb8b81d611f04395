/*
 * Settings panel for painting game objects, with checkboxes, a place counter, sliders bound to
 * number variables, a tag dropdown and a sprite picker stacked down a purple column. The
 * constructor places each control under the previous one's bottom edge and registers it in
 * UIControls, whose order drives both Update and DrawOverlay. The sprite picker sits below the
 * last registered control, both at construction and after a resolution change, and is also exposed
 * through the static comboSpritePicker. Clicking the close button sets Finished, and Cleanup
 * clears it again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System.Collections.Generic;

namespace MonoProtoFramework
{
    public class GameObjectBrushPanel
    {
        public bool Finished;

        public GUIControlCheckbox avoidSameObjectsOnlyCheckbox = new GUIControlCheckbox(new Rectangle(100, 100, 180, 25), "Avoid same objects only", true, false);
        public GUIControlCheckbox avoidOverlapCheckbox = new GUIControlCheckbox(new Rectangle(100, 125, 180, 25), "Avoid overlap", true, false);
        public GUIControlCheckbox placeAfterMoveCheckbox = new GUIControlCheckbox(new Rectangle(100, 150, 180, 25), "Place After Move", false, false);
        public GUIControlCheckbox horiFlipCheckbox = new GUIControlCheckbox(new Rectangle(100, 175, 180, 25), "Horizontal Flip", false, false);
        public GUIControlCheckbox showTestPlayersCheckbox;

        public GUIControlCounter placeCountCounter = new GUIControlCounter(new Rectangle(100, 200, 180, 25), "Place count", 1, 1, 50);

        public GUIControlSlider brushRadiusSlider;
        public IntVariable brushRadiusVar;

        public GUIControlSlider closenessRadiusSlider;
        public IntVariable closenessRadiusVar;

        public GUIControlSlider placementSpeedSlider;
        public DoubleVariable placementSpeedVar;

        public GUIControlSlider placeMoveDistanceSlider;
        public IntVariable placeMoveDistanceVar;

        public GUIControlDropdown tagFilterDropdown;

        /// <summary>
        /// Saved brush templates, sprite brush columns (SPRITE_BRUSH_WIDTH apart, as many as the
        /// counter says) and the picker the combo brush maker refreshes (this panel's picker).
        /// </summary>
        public const int SPRITE_BRUSH_WIDTH = 200;
        public GUIControlDropdown brushTemplateChoice = new GUIControlDropdown(new Rectangle(100, 50, 180, 25), "Brush", new string[0]);
        /// <summary>
        /// Like brushTemplateChoice and spriteBrushCounter, these columns are not in UIControls, so
        /// this panel neither updates nor draws them.
        /// </summary>
        public List<GameObjectSpriteBrushPanel> SpriteBrushes = new List<GameObjectSpriteBrushPanel>();
        public GUIControlCounter spriteBrushCounter = new GUIControlCounter(new Rectangle(100, 75, 180, 25), "Sprite brushes", 1, 1, 10);
        /// <summary>
        /// Static, so it points at the picker of the most recently constructed panel.
        /// </summary>
        public static SpritePicker comboSpritePicker;

        /// <summary>
        /// Updated and drawn in insertion order; the last entry also anchors the sprite picker's
        /// position.
        /// </summary>
        private List<GUIControlBase> UIControls = new List<GUIControlBase>();

        /// <summary>
        /// The height is taken from the window height when the panel is built and is not recomputed
        /// in ChangedResolution; the right edge, 380, is where sprite brush columns start.
        /// </summary>
        private Rectangle panelRect = new Rectangle(80, 100, 300, BaseGame.GameWindowHeight - 200);

        public int CurrentSpriteIdx = 51;

        public SpritePicker spritePicker = new SpritePicker();

        /// <summary>
        /// Sits inside the panel's top-right corner, spanning x 330 to 350.
        /// </summary>
        Rectangle closeButtonRect = new Rectangle(330, 100, 20, 20);

        public GameObjectBrushPanel()
        {
            brushRadiusVar = new IntVariable(5, 1, 500, 1, "Brush Radius {0}");
            // Each slider's top is the previous control's bottom, so inserting a control shifts
            // every control built after it.
            brushRadiusSlider = new GUIControlSlider(new Rectangle(100, placeCountCounter.Location.Bottom, 130, 25), 20, "Brush Radius", brushRadiusVar);

            closenessRadiusVar = new IntVariable(5, 1, 500, 1, "Closeness Radius {0}");
            closenessRadiusSlider = new GUIControlSlider(new Rectangle(100, brushRadiusSlider.Location.Bottom, 130, 25), 20, "Closeness Radius", closenessRadiusVar);

            placementSpeedVar = new DoubleVariable(0.2, 0.01, 2, 0.01, 2, "Placement Speed {0}");
            placementSpeedSlider = new GUIControlSlider(new Rectangle(100, closenessRadiusSlider.Location.Bottom, 130, 25), 20, "Placement Speed", placementSpeedVar);

            placeMoveDistanceVar = new IntVariable(5, 1, 500, 1, "Place move distance {0}");
            placeMoveDistanceSlider = new GUIControlSlider(new Rectangle(100, placementSpeedSlider.Location.Bottom, 130, 25), 20, "Place move distance", placeMoveDistanceVar);

            showTestPlayersCheckbox = new GUIControlCheckbox(new Rectangle(100, placeMoveDistanceSlider.Location.Bottom, 180, 25), "Show Test Players", false, false);

            tagFilterDropdown = new GUIControlDropdown(new Rectangle(100, showTestPlayersCheckbox.Location.Bottom, 130, 25), "Tag", BaseGame.allSprites.GetTagNamesForDropdown(), 0);

            UIControls.Add(avoidSameObjectsOnlyCheckbox);
            UIControls.Add(avoidOverlapCheckbox);
            UIControls.Add(placeAfterMoveCheckbox);
            UIControls.Add(horiFlipCheckbox);
            UIControls.Add(placeCountCounter);
            UIControls.Add(brushRadiusSlider);
            UIControls.Add(closenessRadiusSlider);
            UIControls.Add(placementSpeedSlider);
            UIControls.Add(placeMoveDistanceSlider);
            UIControls.Add(showTestPlayersCheckbox);
            UIControls.Add(tagFilterDropdown);

            // Placed 5 pixels below whichever control was added last, so it stays under any
            // control appended to UIControls.
            spritePicker.Setup(new Point(100, UIControls[UIControls.Count - 1].Location.Bottom + 5));
            comboSpritePicker = spritePicker;

            // Called once directly so the columns match the counter's starting value before any
            // change event fires.
            spriteBrushCounter.ChangedIndex += SpriteBrushCountChanged;
            SpriteBrushCountChanged();
        }

        /// <summary>
        /// SpriteBrushes grows or shrinks to the counter's value, each new column to the right of
        /// the panel.
        /// </summary>
        private void SpriteBrushCountChanged()
        {
            // With panelRect.Right at 380, three brushes sit at x 380, 580 and 780; shrinking
            // removes from the end, so the remaining columns keep their positions.
            while (SpriteBrushes.Count < spriteBrushCounter.CounterValue)
                SpriteBrushes.Add(new GameObjectSpriteBrushPanel(panelRect.Right + SpriteBrushes.Count * SPRITE_BRUSH_WIDTH, panelRect.Y));
            while (SpriteBrushes.Count > spriteBrushCounter.CounterValue)
                SpriteBrushes.RemoveAt(SpriteBrushes.Count - 1);
        }

        internal void DrawOverlay(BaseGame game)
        {
            // Background first, then the close button, the controls and the picker, so later items
            // draw on top.
            game.DrawColoredRectangle(panelRect, Color.Purple);

            // The close button turns bright red while hovered.
            game.DrawColoredRectangle(closeButtonRect, closeButtonRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Red : Color.PaleVioletRed);

            for (int i = 0; i < UIControls.Count; i++)
            {
                UIControls[i].Draw(game, null);
            }

            spritePicker.Draw(game);
        }

        internal void Update()
        {
            for (int i = 0; i < UIControls.Count; i++)
            {
                UIControls[i].Update();
            }

            spritePicker.Update();

            // Finished is set only when a left click lands on the close button.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen && closeButtonRect.Intersects(BaseGame.mouseInput.MousePosition))
            {
                Finished = true;
            }
        }

        /// <summary>
        /// True whenever the cursor is inside panelRect, whether or not a control is under it.
        /// </summary>
        public bool MouseInUse
        {
            get
            {
                return BaseGame.mouseInput.MousePosition.Intersects(panelRect);
            }
        }

        internal void Cleanup()
        {
            Finished = false;
        }

        /// <summary>
        /// Moves only the picker, using the same anchor as the constructor.
        /// </summary>
        internal void ChangedResolution()
        {
            spritePicker.ChangedResolution(100, UIControls[UIControls.Count - 1].Location.Bottom + 5);
        }
    }
}
