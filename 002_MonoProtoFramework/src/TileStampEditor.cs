/*
 * Edits the tile stamps of a SpriteList one at a time. Setup takes the list, a starting index and
 * the unsaved flag, and builds eight plus/minus buttons around the stamp's drawn area; Update and
 * Draw are then called each frame. Update lets the shown stamp handle input at drawLocation,
 * cycles the index with comma/period or the shoulder buttons, deletes the shown stamp on Backspace
 * and updates the buttons. Draw paints the stamp and buttons, and DrawOverlay paints the status
 * text. Callers read Finished and UnsavedChanges; Finished goes true on the divide key or once the
 * list is empty.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using System;
using System.Linq;

namespace MonoProtoFramework
{
    class TileStampEditor
    {
        /// <summary>
        /// Top-left of the stamp on screen, passed to the stamp's Update and Draw; Setup's button
        /// rectangles use fixed numbers near it rather than this field.
        /// </summary>
        private Point drawLocation = new Point(200, 200);
        /// <summary>
        /// Index into CurrentSpriteList.TileStamps of the stamp shown; it becomes -1 after the last
        /// stamp is deleted.
        /// </summary>
        int currentStampIdx;

        /// <summary>
        /// Buttons are BUTTON_WIDTH square, and each minus button sits BUTTON_SPACE past its plus
        /// partner, so with 20 and 30 there is a 10 pixel gap between them.
        /// </summary>
        private int BUTTON_WIDTH = 20;
        private int BUTTON_SPACE = 30;
        
        private GUIControlButton upButton;
        private GUIControlButton downButton;
        private GUIControlButton leftButton;
        private GUIControlButton rightButton;

        private GUIControlButton reduceupButton;
        private GUIControlButton reducedownButton;
        private GUIControlButton reduceleftButton;
        private GUIControlButton reducerightButton;

        SpriteList CurrentSpriteList;
        public bool UnsavedChanges;

        public bool Finished;

        /// <summary>
        /// idx must be a valid index, since every size read here uses it. Button positions are
        /// computed once, from the stamp at idx, and are not recomputed when Update changes the
        /// index. The bottom and right pairs sit past the stamp's far edge: for a stamp 3 tiles
        /// wide the right pair gets x = 3 * TILE_SIZE + 270.
        /// </summary>
        public void Setup(SpriteList CurrentSpriteList, int idx, bool unsaved)
        {
            this.CurrentSpriteList = CurrentSpriteList;
            currentStampIdx = idx;
            UnsavedChanges = unsaved;

            upButton = new GUIControlButton(new Rectangle(250, 150, BUTTON_WIDTH, BUTTON_WIDTH), "+", TextLocation.MiddleMiddle);
            downButton = new GUIControlButton(new Rectangle(250, CurrentSpriteList.TileStamps[currentStampIdx].Height * TileStamp.TILE_SIZE + 20 + 250, BUTTON_WIDTH, BUTTON_WIDTH), "+", TextLocation.MiddleMiddle);
            leftButton = new GUIControlButton(new Rectangle(150, 250, BUTTON_WIDTH, BUTTON_WIDTH), "+", TextLocation.MiddleMiddle);
            rightButton = new GUIControlButton(new Rectangle(CurrentSpriteList.TileStamps[currentStampIdx].Width * TileStamp.TILE_SIZE + 20 + 250, 250, BUTTON_WIDTH, BUTTON_WIDTH), "+", TextLocation.MiddleMiddle);

            reduceupButton = new GUIControlButton(new Rectangle(250 + BUTTON_SPACE, 150, BUTTON_WIDTH, BUTTON_WIDTH), "-", TextLocation.MiddleMiddle);
            reducedownButton = new GUIControlButton(new Rectangle(250 + BUTTON_SPACE, CurrentSpriteList.TileStamps[currentStampIdx].Height * TileStamp.TILE_SIZE + 20 + 250, BUTTON_WIDTH, BUTTON_WIDTH), "-", TextLocation.MiddleMiddle);
            reduceleftButton = new GUIControlButton(new Rectangle(150, 250 + BUTTON_SPACE, BUTTON_WIDTH, BUTTON_WIDTH), "-", TextLocation.MiddleMiddle);
            reducerightButton = new GUIControlButton(new Rectangle(CurrentSpriteList.TileStamps[currentStampIdx].Width * TileStamp.TILE_SIZE + 20 + 250, 250 + BUTTON_SPACE, BUTTON_WIDTH, BUTTON_WIDTH), "-", TextLocation.MiddleMiddle);
        }

        public void Update()
        {
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Divide))
            {
                Finished = true;
            }

            CurrentSpriteList.TileStamps[currentStampIdx].Update(drawLocation.X, drawLocation.Y);

            // Comma or the left shoulder steps back and wraps: with 4 stamps, index 0 becomes 3.
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemComma) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.LeftShoulder))
            {
                currentStampIdx--;
                if (currentStampIdx < 0) currentStampIdx = CurrentSpriteList.TileStamps.Count - 1;
            }

            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemPeriod) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.RightShoulder))
            {
                currentStampIdx++;
                if (currentStampIdx >= CurrentSpriteList.TileStamps.Count) currentStampIdx = 0;
            }

            // Removing the last stamp sets Finished and the index to -1, so Draw and DrawOverlay,
            // which index the list with it, need Finished checked first. Otherwise an index past
            // the end is pulled back: deleting index 2 of 3 leaves index 1.
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Back))
            {
                if (CurrentSpriteList.TileStamps.Count > 0)
                {
                    UnsavedChanges = true;
                    CurrentSpriteList.TileStamps.RemoveAt(currentStampIdx);
                    if (CurrentSpriteList.TileStamps.Count == 0)
                    {
                        Finished = true;
                        currentStampIdx = -1;
                    }
                    else if (currentStampIdx >= CurrentSpriteList.TileStamps.Count)
                    {
                        currentStampIdx = CurrentSpriteList.TileStamps.Count - 1;
                    }
                }
            }

            upButton.Update();
            downButton.Update();
            leftButton.Update();
            rightButton.Update();

            reduceupButton.Update();
            reducedownButton.Update();
            reduceleftButton.Update();
            reducerightButton.Update();
        }

        internal void Draw(BaseGame game)
        {
            CurrentSpriteList.TileStamps[currentStampIdx].Draw(game, drawLocation, Color.White, false, TileStamp.TILE_SIZE);

            upButton.Draw(game);
            downButton.Draw(game);
            leftButton.Draw(game);
            rightButton.Draw(game);

            reduceupButton.Draw(game);
            reducedownButton.Draw(game);
            reduceleftButton.Draw(game);
            reducerightButton.Draw(game);
        }

        /// <summary>
        /// The screen-space part: which stamp is shown, its size and the keys.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            TileStamp stamp = CurrentSpriteList.TileStamps[currentStampIdx];
            // The index is shown 1-based, so index 0 of 5 reads "1 of 5".
            game.DrawString("Tile stamp " + (currentStampIdx + 1) + " of " + CurrentSpriteList.TileStamps.Count + ": " + stamp.Width + "x" + stamp.Height, new Vector2(10, 10), Color.White);
            game.DrawString(", and . change stamp, Backspace deletes it, / finishes", new Vector2(10, 30), Color.White);
        }
    }
}
