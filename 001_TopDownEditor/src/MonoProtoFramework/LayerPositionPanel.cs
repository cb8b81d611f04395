/*
 * Runs a modal overlay for moving one map layer to a new position in the layer order. Setup stores
 * the layer being moved; Update watches Escape, the two buttons and clicks on the stacked layer
 * boxes to pick a target index; DrawOverlay shows a warning, the boxes and the buttons. Accept
 * applies the move to the current map, refreshes the layer panel and clears the undo history.
 * Finished tells the caller to close the overlay, and Cleanup clears it again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using TopDownEditor;

namespace MonoProtoFramework
{
    class LayerPositionPanel
    {
        public bool Finished = false;

        /// <summary>
        /// Target layer index, -1 until a layer box is clicked in Update.
        /// </summary>
        int newPosition = -1;
        int CurrentPosition = -1;

        GUIControlButton acceptBtn = new GUIControlButton(new Rectangle(480, 550, 50, 30),"Accept", TextLocation.MiddleMiddle);
        GUIControlButton cancelBtn = new GUIControlButton(new Rectangle(550, 550, 50, 30), "Cancel", TextLocation.MiddleMiddle);

        public LayerPositionPanel()
        {
            acceptBtn.Clicked += AcceptBtn_Clicked;
            cancelBtn.Clicked += CancelBtn_Clicked;
        }

        private void CancelBtn_Clicked(object sender)
        {
            Finished = true;
        }

        private void AcceptBtn_Clicked(object sender)
        {
            // The map is changed first so that RefreshLayerInfo reads the new order; the undo
            // history is then cleared, as the warning text in DrawOverlay tells the user.
            GameStateGameModeEditor.currentMap.ApplyLayerChange(CurrentPosition, newPosition);
            GameStateGameModeEditor.editingPanel.layerPanel.RefreshLayerInfo();
            GameStateGameModeEditor.undoManager.Reset();
        }

        public void Setup(int position)
        {
            CurrentPosition = position;
        }

        internal void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(200, 200, 400, 400), Color.Black);

            game.DrawSmallString("WARNING!! You will lose all potential undos by carrying this out currently",new Vector2(210,220),Color.White);
            game.DrawSmallString( "if you need to undo a layer change, swap it back the other way for now....", new Vector2(210, 240), Color.White);
            // One box per layer, stacked upward from y=550 in 30-pixel steps: layer 0 at y=550,
            // layer 2 at y=490. White for the chosen target is checked last, so it overrides green
            // for the current layer; all other layers are red.
            for (int i = 0; i < GameStateGameModeEditor.currentMap.LayerCount; i++)
            {
                var c = Color.Red;
                if (i == CurrentPosition)
                {
                    c = Color.Green;
                }
                if (newPosition == i)
                {
                    c = Color.White;
                }
                game.DrawColoredRectangle(new Rectangle(250, 550-(i*30), 80, 20), c);
            }

            acceptBtn.Draw(game,null);
            cancelBtn.Draw(game,null);
        }

        internal void Update()
        {
            if (BaseGame.WasKeyPressed(Keys.Escape))
            {
                Finished = true;
            }
            acceptBtn.Update();
            cancelBtn.Update();

            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                for (int i = 0; i < GameStateGameModeEditor.currentMap.LayerCount; i++)
                {
                    // Must match the rectangle drawn in DrawOverlay, or clicks will select a
                    // different box from the one the user sees.
                    Rectangle rect = new Rectangle(250, 550 - (i * 30), 80, 20);
                    if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        newPosition = i;
                        // Boxes do not overlap, so the first hit is the only one.
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Only the Finished flag is reset here.
        /// </summary>
        internal void Cleanup()
        {
            Finished = false;
        }
    }
}
