/*
 * Builds the editor's right-hand sidebar and chooses which sub-panels it shows. The constructor
 * creates every panel and wires the general panel's mode choices to ChangedEditMode and
 * ChangedPaintMode. ChangedEditMode rebuilds activePanels for the chosen mode. Each Update
 * refreshes headers and stacks the active panels from top to bottom, and also works out whether
 * the mouse is over the sidebar. A thin button on the sidebar's left edge toggles it.
 * ChangedResolution must run after any window size change so the panels, the toggle strip and the
 * panel rectangle follow the new width.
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
    public class EditorPanel
    {
        /// <summary>
        /// The sidebar occupies the rightmost PANEL_WIDTH pixels. Its 10-pixel toggle strip sits at
        /// the left edge, and panel contents start 10 pixels in from that edge.
        /// </summary>
        public static int PANEL_WIDTH = 260;
        public static int CONTROL_WIDTH = 190;

        public static int PANEL_BUTTON_SIZE = 40;

        public static Color PANEL_COLOR = Color.DarkSlateGray;

        private bool ShowingPanel = true;

        GUIControlButton hideShowButton;

        /// <summary>
        /// Panels are updated, stacked and drawn in list order. It starts empty and is filled only
        /// by ChangedEditMode, which always puts generalPanel first and miscPanel last.
        /// </summary>
        private List<PanelBase> activePanels;

        public PanelGeneral generalPanel;
        public PanelLayer layerPanel;
        public PanelTileSelector tileSelectorPanel;
        public PanelMisc miscPanel;

        public PanelProjectTracking projectTrackingPanel;

        public PanelGameObjectBrowser gameObjectBrowserPanel;
        public PanelSelectedGameObject selectedObjectPanel;
        /// <summary>
        /// Shown in place of selectedObjectPanel while DisplayMultiSelect says so.
        /// </summary>
        public PanelMultiSelect multiSelectionPanel;
        /// <summary>
        /// Remembered so ChangedEditMode and RefreshSelectedPanel pick the right selection panel.
        /// DisplayMultiSelect is the only place that sets it.
        /// </summary>
        private bool showingMultiSelect;

        public PanelTileBrush brushPanel;

        public PanelTimeOfDay timeOfDayPanel;
        public PanelLight lightPanel;

        public PanelTileInfo tileInfoPanel;

        public PanelAIConfig AIPanel;
        public PanelSelectedAI SelectedAIPanel;
        
        /// <summary>
        /// Recomputed on every Update. It is true when the mouse is over the toggle strip, or over
        /// the sidebar while it is shown.
        /// </summary>
        public bool MouseInUse;

        Rectangle hideRect;

        Rectangle panelRect;

        /// <summary>
        /// Returns the width left for the map view. For a window 1280 wide that is 1020 with the
        /// sidebar shown and 1270 with it hidden, leaving room for the toggle strip.
        /// </summary>
        public int GetPanelWidth()
        {
            if (ShowingPanel)
            {
                return (BaseGame.GameWindowWidth - PANEL_WIDTH);
            }

            return (BaseGame.GameWindowWidth-10);
        }

        public EditorPanel(EditorGameObjectState gameObjectState)
        {
            // Each panel gets a starting Y that is a multiple of the header height (slots 1 to
            // 14). Its real vertical position is set later by the stacking in Update.
            int panelStartX = BaseGame.GameWindowWidth - PANEL_WIDTH + 10;

            generalPanel = new PanelGeneral(panelStartX, PanelBase.PanelHeaderHeight);
            
            generalPanel.editModeChoice.ChangedIndex += ChangedEditMode;
            generalPanel.paintModeChoice.ChangedIndex += ChangedPaintMode;

            layerPanel = new PanelLayer(panelStartX, PanelBase.PanelHeaderHeight * 2);

            tileSelectorPanel = new PanelTileSelector(panelStartX, PanelBase.PanelHeaderHeight * 3);

            projectTrackingPanel = new PanelProjectTracking(panelStartX, PanelBase.PanelHeaderHeight * 4);

            gameObjectBrowserPanel = new PanelGameObjectBrowser(panelStartX, PanelBase.PanelHeaderHeight * 5);
            selectedObjectPanel = new PanelSelectedGameObject(panelStartX, PanelBase.PanelHeaderHeight * 6);

            brushPanel = new PanelTileBrush(panelStartX, PanelBase.PanelHeaderHeight*7);

            timeOfDayPanel = new PanelTimeOfDay(panelStartX, PanelBase.PanelHeaderHeight * 8);
            lightPanel = new PanelLight(panelStartX, PanelBase.PanelHeaderHeight * 14);

            AIPanel = new PanelAIConfig(panelStartX, PanelBase.PanelHeaderHeight * 9);
            SelectedAIPanel = new PanelSelectedAI(panelStartX, PanelBase.PanelHeaderHeight * 10);

            miscPanel = new PanelMisc(panelStartX, PanelBase.PanelHeaderHeight*11, null);
            
            tileInfoPanel = new PanelTileInfo(panelStartX, PanelBase.PanelHeaderHeight * 12);

            multiSelectionPanel = new PanelMultiSelect(panelStartX, PanelBase.PanelHeaderHeight * 13, gameObjectState);

            activePanels = new List<PanelBase>();

            hideShowButton = new GUIControlButton(hideRect, "<", TextLocation.MiddleMiddle);
            hideShowButton.Clicked += HandleShowHide;

            // This call sets hideRect and panelRect and moves the toggle button into place, so it
            // must come after the button is created.
            ChangedResolution();

        }

        internal void ChangedResolution()
        {
            // The same start X as in the constructor, recomputed from the current window width and
            // pushed to every panel.
            int panelStartX = BaseGame.GameWindowWidth - PANEL_WIDTH + 10;

            AIPanel.AdjustStartX(panelStartX);
            brushPanel.AdjustStartX(panelStartX);
            gameObjectBrowserPanel.AdjustStartX(panelStartX);
            generalPanel.AdjustStartX(panelStartX);
            layerPanel.AdjustStartX(panelStartX);
            miscPanel.AdjustStartX(panelStartX);
            projectTrackingPanel.AdjustStartX(panelStartX);
            SelectedAIPanel.AdjustStartX(panelStartX);
            selectedObjectPanel.AdjustStartX(panelStartX);
            tileInfoPanel.AdjustStartX(panelStartX);
            tileSelectorPanel.AdjustStartX(panelStartX);
            timeOfDayPanel.AdjustStartX(panelStartX);
            lightPanel.AdjustStartX(panelStartX);
            multiSelectionPanel.AdjustStartX(panelStartX);

            // The toggle strip is 10 pixels wide and covers the middle third of the window's
            // height. For a 720-pixel-high window it runs from y 240 to 480.
            hideRect = new Rectangle(BaseGame.GameWindowWidth - PANEL_WIDTH, BaseGame.GameWindowHeight / 3, 10, BaseGame.GameWindowHeight / 3);
            hideShowButton.UpdateLocationSize(hideRect.Width, hideRect.Height);
            hideShowButton.UpdateLocation(hideRect.X, hideRect.Y);
            panelRect = new Rectangle(BaseGame.GameWindowWidth - PANEL_WIDTH, 0, PANEL_WIDTH, BaseGame.GameWindowHeight);

        }

        public void ChangedPaintMode()
        {
            // Casts the choice's index straight to PaintDrawingType, so the options must be listed
            // in the enum's order.
            UpdatePaintChoice((PaintDrawingType)generalPanel.paintModeChoice.Index);
        }

        /// <summary>
        /// Matches on the option's text, so each label here must equal the choice's text exactly.
        /// Any other option falls through to the last branch: layers and tile info only. Preview
        /// leaves the game-object choice as it was.
        /// </summary>
        public void ChangedEditMode()
        {
            if(generalPanel.editModeChoice.CurrentOption == "Game Objects")
            {
                activePanels.Clear();
                activePanels.Add(generalPanel);
                activePanels.Add(gameObjectBrowserPanel);
                // Keeps whichever selection panel DisplayMultiSelect last chose.
                activePanels.Add(showingMultiSelect ? (PanelBase)multiSelectionPanel : selectedObjectPanel);
                generalPanel.ShowGameObjectChoice();
            }
            else if (generalPanel.editModeChoice.CurrentOption == "AI")
            {
                activePanels.Clear();
                activePanels.Add(generalPanel);
                activePanels.Add(AIPanel);
                activePanels.Add(SelectedAIPanel);
                generalPanel.ShowGameObjectChoice();
            }
            else if (generalPanel.editModeChoice.CurrentOption == "Notes")
            {
                activePanels.Clear();
                activePanels.Add(generalPanel);
                activePanels.Add(projectTrackingPanel);
                generalPanel.ShowGameObjectChoice();
            }
            else if (generalPanel.editModeChoice.CurrentOption == "Preview")
            {
                activePanels.Clear();
                activePanels.Add(generalPanel);
                activePanels.Add(timeOfDayPanel);
                activePanels.Add(lightPanel);
            }
            else if(generalPanel.editModeChoice.CurrentOption == "Place Tiles")
            {
                activePanels.Clear();
                activePanels.Add(generalPanel);
                activePanels.Add(brushPanel);
                activePanels.Add(tileSelectorPanel);
                activePanels.Add(layerPanel);
                activePanels.Add(tileInfoPanel);

                generalPanel.HideGameObjectChoice();
            }
            else
            {
                activePanels.Clear();
                activePanels.Add(generalPanel);
                activePanels.Add(layerPanel);
                activePanels.Add(tileInfoPanel);

                generalPanel.HideGameObjectChoice();
            }
            // The collision choice is shown only in "Edit Collision" mode and hidden in every
            // other mode.
            if (generalPanel.editModeChoice.CurrentOption == "Edit Collision")
            {
                generalPanel.ShowCollisionChoice();
            }
            else
            {
                generalPanel.HideCollisionChoice();
            }

            // Added in every mode, so the misc panel always ends the stack.
            activePanels.Add(miscPanel);

 
        }

        private void HandleShowHide(object sender)
        {
            ShowingPanel = !ShowingPanel;

            if (ShowingPanel)
            {
                hideShowButton.UpdateLocation(hideRect.X, hideRect.Y);
            }
            else
            {
                // When hidden, the button moves to the window's right edge so it stays visible and
                // clickable. hideRect itself is not moved.
                hideShowButton.UpdateLocation(BaseGame.GameWindowWidth - 10, hideRect.Y);
            }
        }

        public void Update()
        {
            hideShowButton.Update();
            if (hideRect.Intersects(BaseGame.mouseInput.MousePosition))
            {
                MouseInUse = true;
            }
            else
            {
                MouseInUse = false;
            }

            if (ShowingPanel)
            {
                // When shown, this result replaces the toggle-strip test above. hideRect lies
                // inside panelRect, so the strip still counts as in use.
                if (panelRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    MouseInUse = true;
                }
                else
                {
                    MouseInUse = false;
                }

                // All headers are updated before any contents are laid out.
                for (int i = 0; i < activePanels.Count; ++i)
                {
                    activePanels[i].UpdateHeader();
                }

                int verticalPos = 0;
                // Each panel starts where the contents of the ones above it end. For example, with
                // content heights 100 and 60, the third panel starts at 160.
                for(int i = 0; i < activePanels.Count; ++i)
                {
                    activePanels[i].Update(verticalPos);
                    verticalPos += activePanels[i].GetPanelContentsHeight();
                }
            }
        }


        public void Draw(BaseGame game)
        {
            if (ShowingPanel)
            {
                game.DrawColoredRectangle(panelRect, PANEL_COLOR);
                
                for(int i = 0; i < activePanels.Count; ++i)
                {
                    activePanels[i].Draw(game);
                }
            }

            // The toggle button is drawn even when the sidebar is hidden.
            hideShowButton.Draw(game, null);
        }

        /// <summary>
        /// Swaps the selection panel in for the selected object panel (or back) in the current
        /// layout.
        /// </summary>
        internal void DisplayMultiSelect(bool show)
        {
            showingMultiSelect = show;
            // Replaces the other panel in place, so it keeps its position in the stack. If neither
            // panel is active in the current mode, only the flag changes, and ChangedEditMode
            // applies it later.
            int idx = activePanels.IndexOf(show ? (PanelBase)selectedObjectPanel : multiSelectionPanel);
            if (idx != -1)
            {
                activePanels[idx] = show ? (PanelBase)multiSelectionPanel : selectedObjectPanel;
            }
            if (show)
            {
                multiSelectionPanel.Init();
            }
        }

        /// <summary>
        /// Re-reads the selection into whichever selection panel is showing.
        /// </summary>
        internal void RefreshSelectedPanel()
        {
            if (showingMultiSelect)
            {
                multiSelectionPanel.Refresh();
            }
            else
            {
                selectedObjectPanel.RefreshInfo();
            }
        }

        /// <summary>
        /// Expands the brush panel for Rectangle and Brush, and the tile selector for FreeHand and
        /// Fill. It collapses both for Stamp and Select, and leaves both as they are for
        /// RandomStamp.
        /// </summary>
        internal void UpdatePaintChoice(PaintDrawingType type)
        {
            switch(type)
            {
                case PaintDrawingType.FreeHand:
                    brushPanel.Expand(false);
                    tileSelectorPanel.Expand(true);
                    break;
                case PaintDrawingType.Rectangle:
                    brushPanel.Expand(true);
                    tileSelectorPanel.Expand(false);
                    break;
                case PaintDrawingType.Brush:
                    brushPanel.Expand(true);
                    tileSelectorPanel.Expand(false);
                    break;
                case PaintDrawingType.Fill:
                    brushPanel.Expand(false);
                    tileSelectorPanel.Expand(true);
                    break;
                case PaintDrawingType.Stamp:
                    brushPanel.Expand(false);
                    tileSelectorPanel.Expand(false);
                    break;
                case PaintDrawingType.Select:
                    brushPanel.Expand(false);
                    tileSelectorPanel.Expand(false);
                    break;
                case PaintDrawingType.RandomStamp:
                    break;



            }
        }
    }
}
