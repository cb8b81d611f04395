/*
 * Runs the editor's layer panel: a mode chooser plus one row per layer, with layer 0 drawn at the
 * bottom and the highest layer at the top. Each frame, Update does three things. Bracket keys or
 * the D-pad cycle the selected layer. A left click toggles a row's visibility or selects that row.
 * A right click passes a layer index to the editor state. Map drawing then calls IsLayerVisible
 * and CanDrawOnLayer, which combine the chosen mode, the per-row ticks and an override flag that
 * Update clears. RefreshLayerInfo copies tile and collision counts from the current map into the
 * rows for display.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class PanelLayer : PanelBase
    {
        /// <summary>
        /// Number of layer rows built; the list index doubles as the layer ID, so every layer
        /// argument below must lie in 0..LayerCount-1.
        /// </summary>
        public static int LayerCount = 8;
        public static int LayerRectHeight = 20;
        private static int CONTROL_HEIGHT = 24;

        private LayerMode layerMode;
        public int SelectedLayer;

        /// <summary>
        /// One option per layer, indexed by layer ID rather than by screen position.
        /// </summary>
        private List<LayerOption> LayerOptions = new List<LayerOption>();
        private int layerOptionHeight = 20;

        private GUIControlMultiChoiceLarge layerModeChoice;

        public PanelLayer(int x, int y) : base(x, y, "Layers")
        {
            // Mode indexes 0, 1 and 2 feed the switch in IsLayerVisible, so reordering these
            // labels changes what each index shows.
            layerModeChoice = new GUIControlMultiChoiceLarge(new Rectangle(x,y,EditorPanel.PANEL_WIDTH, CONTROL_HEIGHT), "Layer Mode",
                new string[] { "Show All", "Show Current", "Show Current and lower"},
                new List<Rectangle>() { GUIControlBase.LAYERS, GUIControlBase.LAYERS_2, GUIControlBase.LAYERS_2 },
                0,
                CONTROL_HEIGHT, CONTROL_HEIGHT, false, Color.LightSeaGreen);
            for (int i = 0; i < LayerCount; i++)
            {
                // Rows are stacked upside down: with eight layers and 20-pixel rows, layer 7 sits
                // at y and layer 0 at y + 140.
                LayerOptions.Add(new LayerOption(x, y + (LayerCount-1 - i) * layerOptionHeight, i));
            }
            // LayerOption already starts every row with HasCollision set, so after this line all
            // rows allow collision.
            LayerOptions[0].HasCollision = true;
        }

        /// <summary>
        /// Called by the base panel when the header moves. The mode chooser goes directly under the
        /// header. Rows run from header bottom + 20 (layer 7) to header bottom + 160 (layer 0).
        /// </summary>
        internal override void ChangeYStart()
        {
            layerModeChoice.UpdateLocation(HeaderButton.Location.X, HeaderButton.Location.Y + HeaderButton.Location.Height);
            for (int i = 0; i < LayerCount; i++)
            {
                LayerOptions[i].UpdateLocation(HeaderButton.Location.X, HeaderButton.Location.Y + HeaderButton.Location.Height + ((LayerCount - i) * layerOptionHeight));
            }
        }

        public override void Draw(MonoProtoFramework.BaseGame game)
        {
            base.Draw(game);
            if (IsExpanded)
            {
                layerModeChoice.Draw(game);
                for (int i = 0; i < LayerOptions.Count; i++)
                {
                    // Tells the row whether it is the selected layer, which decides the yellow
                    // outline.
                    LayerOptions[i].Draw(game, (SelectedLayer == i));
                }
            }
        }

        
        /// <summary>
        /// When set, IsLayerVisible uses "current and lower" whatever the mode; Update clears it at
        /// its start, so it holds only from an OverrideLayerVisible call until the next Update.
        /// </summary>
        private bool overrideLayerVisible;
        public override void Update(int startY)
        {
            base.Update(startY);
            overrideLayerVisible = false;
            //Control our layer name changing
            if (EditorTileState.SuitableModeForMouse() && GameStateGameModeEditor.IsInLayerMode())
            {
                if (MonoProtoFramework.BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets) || MonoProtoFramework.BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.DPadDown))
                {
                    // [ or D-pad down steps down one layer, wrapping from 0 to LayerCount - 1 (7
                    // with eight layers).
                    if (SelectedLayer == 0) SetSelectedLayer(LayerCount - 1);
                    else SelectedLayer--;
                }
                if (MonoProtoFramework.BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets) || MonoProtoFramework.BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.DPadUp))
                {
                    // ] or D-pad up steps up one layer, wrapping from the top layer back to 0.
                    SelectedLayer++;
                    if (SelectedLayer >= LayerCount)
                    {
                        SelectedLayer = 0;
                    }
                }
            }            
            layerModeChoice.Update();
            if (IsExpanded)
            {
                if (BaseGame.mouseInput.mouseLeftClicked || MonoProtoFramework.BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A))
                {
                    for (int i = 0; i < LayerOptions.Count; i++)
                    {
                        // The eye toggle lies inside the row rectangle (x + 5 to x + 25 of a
                        // 180-wide row), so it is tested first; otherwise clicking the eye would
                        // also select the layer. The break stops at the first hit.
                        if (LayerOptions[i].VisibleRect.Intersects(BaseGame.mouseInput.MousePosition))
                        {
                            LayerOptions[i].ToggleVisible();
                            break;
                        }

                        if (LayerOptions[i].LayerRect.Intersects(BaseGame.mouseInput.MousePosition))
                        {
                            SelectedLayer = i;
                            break;
                        }
                    }
                }
            }
            if (IsExpanded)
            {
                if (BaseGame.mouseInput.mouseRightClicked || MonoProtoFramework.BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.Y))
                {
                    for (int i = 0; i < LayerOptions.Count; i++)
                    {
                        if (LayerOptions[i].LayerRect.Intersects(BaseGame.mouseInput.MousePosition))
                        {
                            // A right click or Y on a row hands that layer index to the editor
                            // state instead of selecting it here.
                            GameStateGameModeEditor.SelectNewLayerPosition(i);                           
                            break;
                        }
                    }
                }
            }
            //Update our layer rectangles for toggling
            for (int i = 0; i < LayerOptions.Count; i++)
            {
                // Rows update every frame, whether the panel is expanded or collapsed.
                LayerOptions[i].Update();
            }
        }

        private void SetSelectedLayer(int newLayer)
        {
            SelectedLayer = newLayer;
        }

        public override int GetPanelContentsHeight()
        {
            // A collapsed panel reports only its header height.
            if (!IsExpanded) return HeaderButton.GetHeight();
            // One 20-pixel row per layer plus the header and the mode chooser; with eight layers
            // and both controls reporting 24, that is 160 + 48 = 208.
            return (LayerOptions.Count * layerOptionHeight) + HeaderButton.GetHeight() + layerModeChoice.GetHeight();
        }

        /// <summary>
        /// From Outside via Map Draw. Mostly this comes from the panel layer visibility option (all, single, below)
        /// Overridden temorarily for pulling a collision area to a location on the map
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        internal bool IsLayerVisible(int layer)
        {
            if (overrideLayerVisible)
            {
                return (layer <= SelectedLayer);
            }
            // Any index outside 0..2 falls back to the Show All behaviour, which uses the per-row
            // ticks.
            switch (layerModeChoice.Index)
            {
                case 0://Show All: Respect ticks on this layer visibility panel
                    return LayerOptions[layer].Visible;
                case 1://Show current layer
                    return layer == SelectedLayer;
                case 2://Show current layer and all layers below 
                    return layer <= SelectedLayer;
                default:
                    return LayerOptions[layer].Visible;
            }
        }

        internal bool CanDrawOnLayer(bool drawingCollision)
        {
            // Drawing needs the selected layer's tick to be on; drawing collision also needs
            // HasCollision. For example, with layer 3 unticked and selected, this returns false
            // for both tiles and collision.
            return LayerOptions[SelectedLayer].Visible && 
                (!drawingCollision || LayerOptions[SelectedLayer].HasCollision);
        }

        public void RefreshLayerInfo()
        {
            // Loops over the map's own layer count, which must not exceed LayerCount, or
            // SetLayerCounts indexes past the option list.
            for (int i = 0; i < GameStateGameModeEditor.currentMap.LayerCount; i++)
            {
                SetLayerCounts(i, GameStateGameModeEditor.currentMap.GetTileCount(i), GameStateGameModeEditor.currentMap.GetCollisionCount(i));
            }
        }

        public void SetLayerCounts(int layer, int count, int collision)
        {
            LayerOptions[layer].CollisionCount = collision;
            LayerOptions[layer].TileCount = count;
        }

        internal void OverrideLayerVisible()
        {
            overrideLayerVisible = true;
        }
    }

    /// <summary>
    /// One layer row: its tile and collision counts, its visibility tick, its collision permission,
    /// and the rectangles used for drawing and hit testing.
    /// </summary>
    public class LayerOption
    {
        public int TileCount;
        public int CollisionCount;
        public bool Visible;
        public bool HasCollision;
        public Rectangle LayerRect;
        public Rectangle LayerButtonRect;
        public Rectangle VisibleRect;
        
        public int LayerID;
                                        
        public GUIControlButton LayerButton;
        public GUIControlButton VisibleButton;

        /// <summary>
        /// The rectangles start at the origin with fixed widths and are placed by UpdateLocation;
        /// SetButtonColor then matches the eye icon to Visible.
        /// </summary>
        public LayerOption(int x, int y, int LayerID)
        {
            Visible = true;
            HasCollision = true;//Depends on layer!
            this.LayerID = LayerID;
            LayerRect = new Rectangle(0, 0, 180, PanelLayer.LayerRectHeight);
            LayerButtonRect = new Rectangle(0, 0, 155, PanelLayer.LayerRectHeight);
            VisibleRect = new Rectangle(0, 0, 20, PanelLayer.LayerRectHeight);
            LayerButton = new GUIControlButton(LayerButtonRect, "");
            VisibleButton = new GUIControlButton(GUIControlBase.VISIBLE, VisibleRect);
            UpdateLocation(x, y);
            SetButtonColor();
        }

        internal void ToggleVisible()
        {
            Visible = !Visible;
            SetButtonColor();
        }

        /// <summary>
        /// Shows the visible icon in green or the hidden icon in grey, following Visible.
        /// </summary>
        private void SetButtonColor()
        {
            if (Visible)
            {
                VisibleButton.SetSource(GUIControlBase.VISIBLE);
                VisibleButton.SetColor(Color.Green);
            }
            else
            {
                VisibleButton.SetSource(GUIControlBase.NOT_VISIBLE);
                VisibleButton.SetColor(Color.Gray);
            }
        }

        public void Update()
        {
            LayerButton.Update();
            VisibleButton.Update();
        }

        internal void UpdateLocation(int x, int y)
        {
            // Row layout from x: the 20-wide eye at x + 5, and the 155-wide layer button at x +
            // 25, so the button ends at x + 180, level with the 180-wide row rectangle.
            LayerRect.X = x;
            LayerButtonRect.X = x + 25;
            VisibleRect.X = x + 5;

            //We always need these as we may expand etc. and these restore
            LayerRect.Y = y;
            LayerButtonRect.Y = y;
            VisibleRect.Y = y;
            // The two buttons are also moved to the new rectangle corners.
            LayerButton.UpdateLocation(LayerButtonRect.X, LayerButtonRect.Y);
            VisibleButton.UpdateLocation(VisibleRect.X, VisibleRect.Y);
        }

        public override string ToString()
        {
            return $"Tiles:{TileCount}|Collision:{CollisionCount}";
        }

        internal void Draw(MonoProtoFramework.BaseGame game, bool selectedLayer)
        {            
            LayerButton.Draw(game);
            VisibleButton.Draw(game);            

            // Text sits 5 pixels below the row top; from the button's left edge, icons go at +10
            // and +90 and the counts at +35 and +115.
            int textY = LayerButtonRect.Y + 5;
            game.DrawGUITexture(GUIControlBase.LAYERS, new Rectangle(LayerButtonRect.X + 10, LayerButtonRect.Y, 20, 20), Color.White);
            game.DrawSmallString($"{TileCount}", new Vector2(LayerButtonRect.X + 35, textY), Color.Black);
            game.DrawGUITexture(GUIControlBase.COLLISION, new Rectangle(LayerButtonRect.X + 90, LayerButtonRect.Y, 20, 20), Color.White);
            game.DrawSmallString($"{CollisionCount}", new Vector2(LayerButtonRect.X + 115, textY), Color.Black);

            if (selectedLayer)
            {
                game.DrawRectOutline(Color.Yellow, LayerRect, 2);
            }
            // Depth is read from the current map using this row's LayerID and drawn 20 pixels
            // right of the button, centred vertically.
            game.DrawSmallString($"Depth: {GameStateGameModeEditor.currentMap.GetLayerDepth(LayerID)}", new Vector2(LayerButtonRect.Right + 20, LayerButtonRect.Center.Y), Color.Black);
        }
    }
}
