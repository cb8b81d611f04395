/*
 * Runs a recycling minigame: first confirm the item, then stop a cycling counter. Init sets the
 * result to PENDING and returns to the confirmation step. Update moves from confirmation to the
 * minigame on accept, and from the minigame to the result when the player stops; after 120 frames
 * it writes SUCCESS or FAILURE, and cancelling at confirmation writes ABORT. Draw shows the
 * current step and records whether the mouse is over the Accept and Cancel indicators. Update
 * reads those flags as they were left by the most recent Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class UI_BlacksmithRecycle
    {
        /// <summary>
        /// NOT_COMPLETED and NOT_RESOLVED have the same value as PENDING, so a comparison against
        /// any of the three gives the same result.
        /// </summary>
        public enum RecycleResult
        {
            PENDING,
            SUCCESS,
            FAILURE,
            ABORT,

            NOT_COMPLETED = PENDING,
            NOT_RESOLVED = PENDING,
        }
        /// <summary>
        /// Starts as SUCCESS until Init sets it to PENDING; Update later replaces it with ABORT,
        /// SUCCESS or FAILURE.
        /// </summary>
        public RecycleResult recycleSuccess = RecycleResult.SUCCESS;
        private enum RecycleState
        {
            CONFIRMATION,
            RECYCLEMINIGAME,
            RESULT,
        }
        private RecycleState recycleState = RecycleState.CONFIRMATION;
        /// <summary>
        /// Counts from 0 to 25 during the minigame and freezes when the player stops; Init does not
        /// reset it, so a new session starts wherever the last one stopped.
        /// </summary>
        private int recycleCounter = 0;
        private int endcountdown = 120;
        PickupableObject objOfRecycle;
        internal void Draw(BaseGame game)
        {
            UI_TileBox tilebox = new UI_TileBox(UIPositionManager.BlacksmithRecycleBox.OnScreenRect, GameStatePlayGame.HiGreenTileBoxSource);
            tilebox.Draw(game);

            switch (recycleState)
            {
                case RecycleState.CONFIRMATION:
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, objOfRecycle.spriteIdx, new Point(BaseGame.GameWindowWidth / 2, tilebox.Location.Y + 70));
                    game.DrawStyledString("Confirm item to recycle : " + objOfRecycle.Name, BaseGame.GameWindowRect.Center.ToVector2(),
                        TextStyleEnum.NORMALSTYLE_NODROP, TextAlignment.CENTER);

                    // The accept label is "A" after controller input, or otherwise the name of the
                    // key bound to accept.
                    mouseOverConfirm = UI_Helpers.DrawControlIndicatorIsMouseOver(game, (BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString()), "Accept", new Point(340, 450));

                    mouseOverCancel = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "B" , "Cancel", new Point(760, 450));
                    
                    break;

                case RecycleState.RECYCLEMINIGAME:

                    DrawRecycleSprites(game);

                    // Highlights whichever outcome the counter shows at this moment.
                    game.DrawStyledString("Success", new Vector2(410, 410), (WillRecycleSucceed()) ? TextStyleEnum.BOLD_YELLOW : TextStyleEnum.NORMALSTYLE_NODROP, TextAlignment.CENTER);
                    game.DrawStyledString("Fail", new Vector2(830, 410), (!WillRecycleSucceed()) ? TextStyleEnum.BOLD_YELLOW : TextStyleEnum.NORMALSTYLE_NODROP, TextAlignment.CENTER);

                    mouseOverConfirm = UI_Helpers.DrawControlIndicatorIsMouseOver(game, (BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString()), "Stop", new Point(BaseGame.GameWindowWidth / 2 - 100, 470));

                    break;

                case RecycleState.RESULT:

                    DrawRecycleSprites(game);
                                        
                    UI_Helpers.DrawBoxWithText(game, "Recycle " + ((WillRecycleSucceed()) ? "SUCCESS" : "FAILED"), new Point(0, 400), GameStatePlayGame.CompleteDarkTileBoxSource);
                    
                    break;
            }
        }
        private void DrawRecycleSprites(BaseGame game)
        {
            // Both sprite IDs switch with the current outcome, so the images flicker in step with
            // the counter.
            UI_Helpers.DrawSpriteAndGetDrawnSize(game, (WillRecycleSucceed()) ? 6155 : 6157 , new Point(400, 300));
            UI_Helpers.DrawSpriteAndGetDrawnSize(game, (WillRecycleSucceed()) ? 6156 : 6154, new Point(800, 300));

        }

        public void Update()
        {
            switch (recycleState)
            {
                case RecycleState.CONFIRMATION:
                    if ((GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverConfirm) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT))
                    {
                        recycleState = RecycleState.RECYCLEMINIGAME;
                    }
                    if (BaseGame.WasButtonPressed_Old(Buttons.B) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverCancel) || (BaseGame.WasKeyPressed_Old(Keys.Escape, false)))
                    {
                        // The state stays at confirmation; the caller sees ABORT in
                        // recycleSuccess.
                        recycleSuccess = RecycleResult.ABORT;
                        return;
                    }
                    break;

                case RecycleState.RECYCLEMINIGAME:
                    if ((GameStatePlayGame.IsPrimaryMouseButtonJustPressed() && mouseOverConfirm) || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT))
                    {
                        // Stopping freezes recycleCounter and restarts the 120-frame countdown for
                        // showing the result.
                        endcountdown = 120;
                        recycleState = RecycleState.RESULT;
                        return;
                    }

                    recycleCounter++;

                    // The counter wraps from 26 back to 0, giving a 26-frame cycle in which 0 to
                    // 11 count as success, 12 of the 26 frames.
                    if (recycleCounter > 25) 
                    {
                        recycleCounter = 0;
                    }
                    break;

                case RecycleState.RESULT:

                    endcountdown--;

                    // The result is written once the countdown reaches 0 and is written again on
                    // every frame after that.
                    if (endcountdown <= 0)
                        recycleSuccess = (WillRecycleSucceed()) ? RecycleResult.SUCCESS : RecycleResult.FAILURE;

                    break;
            }
        }
        private bool WillRecycleSucceed()
        {
            // The counter does not change in RESULT, so the outcome shown matches the outcome
            // stored.
            return recycleCounter < 12;
        }
        internal void Init(PickupableObject toRecycle)
        {
            recycleSuccess = RecycleResult.PENDING;
            recycleState = RecycleState.CONFIRMATION;
            objOfRecycle = toRecycle;
        }
        /// <summary>
        /// Set by Draw on each call and read by Update.
        /// </summary>
        bool mouseOverConfirm;
        bool mouseOverCancel;
    }
}
