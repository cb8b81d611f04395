/*
 * Builds the editor panel for one sprite brush and copies its settings into plain template objects
 * that can later be written back. GameObjectSpriteBrushPanel lays out checkboxes, counters, a
 * slider and a Pick button inside one collection and previews the selected sprite below them.
 * SpriteBrushTemplate snapshots one panel's flips, place count, radius and sprite index.
 * BrushTemplate snapshots a GameObjectBrushPanel with all its sprite panels, names itself with an
 * unused "BrushN", and restores the settings by setting the sprite brush counter and calling
 * IndexChangeEvent before copying values in.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework {
    public class GameObjectSpriteBrushPanel 
    {
        public GUIControlCheckbox avoidSameObjectsOnlyCheckbox = new GUIControlCheckbox(new Rectangle(30, 10, 180, 25), "Avoid same objects only", true);
        public GUIControlCheckbox avoidOverlapCheckbox = new GUIControlCheckbox(new Rectangle(30, 35, 180, 25), "Avoid overlap", true);
        public GUIControlCheckbox horiFlipCheckbox = new GUIControlCheckbox(new Rectangle(30, 85, 180, 25), "Horizontal Flip", false);
        public GUIControlCheckbox vertFlipCheckbox = new GUIControlCheckbox(new Rectangle(30, 110, 180, 25), "Vertical Flip", false);
        public GUIControlCounter placeCountCounter = new GUIControlCounter(new Rectangle(30, 135, 180, 25), "Place count", 1, 1, 50);
        public GUIControlCounter layerCounter = new GUIControlCounter(new Rectangle(30, 160, 180, 25), "Layer", 1, 0, 4);
        public GUIControlButton pickButton = new GUIControlButton(new Rectangle(30, 270, 110, 40), "Pick");
        public IntVariable closenessRadiusVar;
        public GUIControlSlider closenessRadiusSlider;
        public GUIControlCollection collection = new GUIControlCollection("Sprite settings");
        /// <summary>
        /// Draw skips the preview when this is -1 or past the end of BaseGame.allSprites.sprites.
        /// GetBottomOfDisplayArea indexes the list without that check, so it needs a valid index.
        /// </summary>
        public int CurrentSpriteIdx = 51;
        public GameObjectSpriteBrushPanel(int startX, int startY)
        {
            collection.UpdateLocation(startX, startY);
            // Controls sit 30 below the collection origin and are stacked 25 apart. With startY
            // 100, the first checkbox lands at 130 and the layer counter at 255.
            startY += 30;
            avoidSameObjectsOnlyCheckbox.UpdateLocation(startX, startY);
            avoidOverlapCheckbox.UpdateLocation(startX, startY + 25);
            horiFlipCheckbox.UpdateLocation(startX, startY + 25 * 2);
            vertFlipCheckbox.UpdateLocation(startX, startY + 25 * 3);
            placeCountCounter.UpdateLocation(startX, startY + 25 * 4);
            layerCounter.UpdateLocation(startX, startY + 25 * 5);
            // The Pick button sits 220 to the right of the control column, 60 below the first row.
            pickButton.UpdateLocation(startX + 220, startY + 60);

            closenessRadiusVar = new IntVariable(5, 1, 500, 1);
            // The slider is placed at the layer counter's bottom edge, so it must be built after
            // the layer counter is positioned.
            closenessRadiusSlider = new GUIControlSlider(
                new Rectangle(startX, layerCounter.Location.Bottom, 130, 25), 20, "Distance Radius", closenessRadiusVar);

            // AddToUIControls hands over only the collection, so controls reach the UI list
            // through these calls.
            collection.AddControl(avoidSameObjectsOnlyCheckbox);
            collection.AddControl(avoidOverlapCheckbox);
            collection.AddControl(horiFlipCheckbox);
            collection.AddControl(vertFlipCheckbox);
            collection.AddControl(placeCountCounter);
            collection.AddControl(layerCounter);
            collection.AddControl(closenessRadiusSlider);
            collection.AddControl(pickButton);
        }

        internal void AddToUIControls(List<GUIControlBase> UIControls) {
            UIControls.Add(collection);
        }

        /// <summary>
        /// Values follow the SpriteEffects bits, with FlipHorizontally = 1 and FlipVertically = 2,
        /// so 3 means both flips are set.
        /// </summary>
        internal byte GetFlipState() {
            if (horiFlipCheckbox.Checked && vertFlipCheckbox.Checked)
                return 3;
            else if (horiFlipCheckbox.Checked)
                return 1;
            else if (vertFlipCheckbox.Checked)
                return 2;
            else
                return (byte)Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
        }

        internal void Draw(BaseGame game) {
            if (CurrentSpriteIdx != -1 && BaseGame.allSprites.sprites.Count > CurrentSpriteIdx) {
                // Centres the sprite within SPRITE_BRUSH_WIDTH, 5 below the lowest control. With a
                // width of 200 and a 64-wide sprite, X is the slider's X plus 100 - 32 = 68.
                Rectangle r = new Rectangle(
                    new Point(closenessRadiusSlider.Location.X, collection.GetLowestHeight() + 5) +
                        new Point(GameObjectBrushPanel.SPRITE_BRUSH_WIDTH/2 - BaseGame.allSprites.sprites[CurrentSpriteIdx].sourceSize.X/2, 0)
                        , BaseGame.allSprites.sprites[CurrentSpriteIdx].sourceSize);
                // The white rectangle is drawn first so it shows behind the sprite.
                game.DrawColoredRectangle(r, Color.White);
                game.DrawSprite(BaseGame.allSprites.sprites[CurrentSpriteIdx], r, Color.White);
            }
        }

        internal int GetBottomOfDisplayArea() {
            // This leaves out the 5-pixel gap that Draw adds above the sprite.
            return collection.GetLowestHeight() + BaseGame.allSprites.sprites[CurrentSpriteIdx].sourceSize.Y;
        }
    }

    public class SpriteBrushTemplate {
        public bool horiFlip;
        public bool vertFlip;
        public int placeCount;
        public int closenessRadiusVar;
        public int spriteIdx;

        public SpriteBrushTemplate() {

        }
        /// <summary>
        /// The avoid-overlap checkboxes and the layer counter are not copied here. BrushTemplate
        /// keeps the avoid flags once for the whole brush.
        /// </summary>
        public SpriteBrushTemplate(GameObjectSpriteBrushPanel inputPanel) {
            horiFlip = inputPanel.horiFlipCheckbox.Checked;
            vertFlip = inputPanel.vertFlipCheckbox.Checked;
            placeCount = inputPanel.placeCountCounter.CounterValue;
            closenessRadiusVar = inputPanel.closenessRadiusVar.Value;
            spriteIdx = inputPanel.CurrentSpriteIdx;
        }

        internal void SetPanelValues(GameObjectSpriteBrushPanel inputPanel) {
            inputPanel.horiFlipCheckbox.Checked = horiFlip;
            inputPanel.vertFlipCheckbox.Checked = vertFlip;
            inputPanel.placeCountCounter.SetValue(placeCount);
            inputPanel.closenessRadiusVar.Value = closenessRadiusVar;
            inputPanel.CurrentSpriteIdx = spriteIdx;
        }
    }

    public class BrushTemplate {
        public string Name = "";
        public bool avoidsameobjectoverlap;
        public bool avoidoverlap;
        public bool placeaftermove;
        public double placementSpeedVar;
        public List<SpriteBrushTemplate> spriteBrushes;

        public BrushTemplate() {

        }

        public BrushTemplate(GameObjectBrushPanel brushSettingsPanel) {
            AdjustSettings(brushSettingsPanel);
            Name = FindUnusedName(brushSettingsPanel.brushTemplateChoice);
        }

        internal void AdjustSettings(GameObjectBrushPanel brushSettingsPanel) {
            // The avoid flags are read only from the first sprite panel, so at least one panel
            // must exist. SetPanelSettingsForBrush writes them back to every panel.
            avoidsameobjectoverlap = brushSettingsPanel.SpriteBrushes[0].avoidSameObjectsOnlyCheckbox.Checked;
            avoidoverlap = brushSettingsPanel.SpriteBrushes[0].avoidOverlapCheckbox.Checked;
            placeaftermove = brushSettingsPanel.placeAfterMoveCheckbox.Checked;
            placementSpeedVar = brushSettingsPanel.placementSpeedVar.Value;
            // A fresh list is built, so calling this again replaces the earlier snapshot instead
            // of appending to it.
            spriteBrushes = new List<SpriteBrushTemplate>();
            for (int i = 0; i < brushSettingsPanel.SpriteBrushes.Count; i++) {
                SpriteBrushTemplate sT = new SpriteBrushTemplate(brushSettingsPanel.SpriteBrushes[i]);
                spriteBrushes.Add(sT);
            }
        }

        /// <summary>
        /// Each time a match is found, the scan restarts from the first option with the next
        /// number. For options "Brush1" and "Brush0", "Brush0" matches at j=1, the restart then
        /// finds "Brush1", and the result is "Brush2".
        /// </summary>
        private string FindUnusedName(GUIControlDropdown brushTemplateChoice) {
            int i = 0;
            for (int j = 0; j < brushTemplateChoice.OptionCount; j++) {
                if (brushTemplateChoice.GetOption(j) == ("Brush" + i)) {
                    i++;
                    j = -1;
                }
            }
            return ("Brush" + i);
        }

        internal void SetPanelSettingsForBrush(GameObjectBrushPanel brushSettingsPanel) {
            // IndexChangeEvent runs after the count is set and before any values are copied in.
            // The check below copies only into sprite panels that exist at that point.
            brushSettingsPanel.spriteBrushCounter.SetValue(spriteBrushes.Count);
            brushSettingsPanel.spriteBrushCounter.IndexChangeEvent();
            for (int i = 0; i < spriteBrushes.Count; i++) {
                if (brushSettingsPanel.SpriteBrushes.Count > i) {
                    spriteBrushes[i].SetPanelValues(brushSettingsPanel.SpriteBrushes[i]);
                    brushSettingsPanel.SpriteBrushes[i].avoidSameObjectsOnlyCheckbox.Checked = avoidsameobjectoverlap;
                    brushSettingsPanel.SpriteBrushes[i].avoidOverlapCheckbox.Checked = avoidoverlap;
                }
            }
            // Brush-wide settings are restored last, after all the sprite panels.
            brushSettingsPanel.placeAfterMoveCheckbox.Checked = placeaftermove;
            brushSettingsPanel.placementSpeedVar.Value = placementSpeedVar;
        }
    }
}
