/*
 * Shows one home's standing: its name, one row per active NPC with portrait, name, friendship
 * rating and a points bar, then the home's overall friendship meter and whether item permission is
 * granted. Init must run first, because it picks the home index and refreshes that home's NPC list
 * and level before anything reads them. Draw writes the close-hint hover flag, and the following
 * Update reads it together with the exit key to finish the screen. In debug mode, bracket keys
 * step through home indexes, and DebugAdd/DebugSub change the rating of every active NPC in the
 * shown home.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class UI_Monument : UI_ScreenBase
    {
        /// <summary>
        /// Key used both in Overview.HomeLookup (for the name) and in monumentManagement.Houses
        /// (for NPCs, level and permission); set by Init and changed by the debug keys.
        /// </summary>
        private int infoForHome;

        /// <summary>
        /// Written at the end of Draw and read by the next Update, so a click on the close hint
        /// uses the previous frame's hover state.
        /// </summary>
        private bool mouseOverClose;
        public UI_Monument(PlayerEntity parent) : base(parent)
        {
        }

        internal override void ResolutionChange()
        {
        }

        internal override void Update()
        {
            if (IsExitKeyPressed() || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverClose)) {
                Finished = true;
            }

            if (BaseGame.IsDebugEnabled) {
                // The lower bound keeps the index at zero or above; there is no upper bound here,
                // and an index missing from HomeLookup makes Draw return before drawing anything.
                if (BaseGame.WasKeyPressed(Keys.OemOpenBrackets) && infoForHome > 0) {
                    infoForHome--;
                }

                if (BaseGame.WasKeyPressed(Keys.OemCloseBrackets)) {
                    infoForHome++;
                }
            }
        }
        internal override void Draw(BaseGame game)
        {
            // When the home is not in HomeLookup, nothing is drawn, including the close hint, so
            // mouseOverClose keeps whatever value it last had.
            if (!GameStatePlayGame.Overview.HomeLookup.ContainsKey(infoForHome)) {
                return;
            }

            Point drawStartPos = UIPositionManager.Mon_NameStart.OnScreenRect.Location;
            // currentArea is the portrait column's cursor: it starts 24 px above the name-start
            // point and moves down one row per NPC together with drawStartPos.
            Rectangle currentArea = new Rectangle(drawStartPos.X, drawStartPos.Y - 24, BaseGame.GameWindowWidth - 40, 80);

            // Shifting right by the name-start width puts the name, rating and meter columns after
            // the portrait column.
            drawStartPos.X += UIPositionManager.Mon_NameStart.OnScreenRect.Width;

            // The box grows by one row height per active NPC; for example, 3 NPCs with a 100 px
            // row add 300 px to the main box height.
            UI_TileBox withNPCs = new UI_TileBox(new Rectangle(UIPositionManager.Mon_MainBox.OnScreenRect.Location, new Point(UIPositionManager.Mon_MainBox.OnScreenRect.Width, UIPositionManager.Mon_MainBox.OnScreenRect.Height + GameStatePlayGame.monumentManagement.Houses[infoForHome].ActiveNPCS.Count * UIPositionManager.Mon_NameStart.OnScreenRect.Height)), GameStatePlayGame.MonumentStoneTileBoxSource);
            withNPCs.Draw(game);

            //Draw name.
            UIPositionManager.Mon_HouseName.Text = GameStatePlayGame.Overview.HomeLookup[infoForHome].Name;
            UIPositionManager.Mon_HouseName.Draw(game);

            //Draw NPC rows.
            for (int i = 0; i < GameStatePlayGame.monumentManagement.Houses[infoForHome].ActiveNPCS.Count; i++) {
                UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 19961, new Point(currentArea.X + 30, currentArea.Y + 24));
                ScriptSimBase npc = SimManager.PermanentSimLookup[GameStatePlayGame.monumentManagement.Houses[infoForHome].ActiveNPCS[i]];

                // Portrait placement depends on the sprite's collision width; one specific NPC ID
                // always uses the first idle frame at 128x128.
                if (npc.UniqueID == ScriptSim_NPC.MOTHERHUBBARD_ID) {
                    //Hack for the cemetery lady...
                    npc.AnimComp.DrawFirstIdlePartial(game, new Rectangle(currentArea.X, currentArea.Y + 14, 128, 128), Color.White, 60);
                }
                else if (npc.moveComp.Location.Width >= 128) {
                    npc.AnimComp.DrawIdlePartial(game, new Rectangle(currentArea.X, currentArea.Y + 14, 128, 128), Color.White, 60);
                }
                else if (npc.moveComp.Location.Width == 96) {
                    // A 96 px sprite is centred on x + 62: 62 - 96/2 gives an offset of 14 px.
                    npc.AnimComp.DrawIdlePartial(game, new Rectangle(currentArea.X + 62 - npc.moveComp.Location.Width / 2, currentArea.Y + 20, 96, 96), Color.White, 60);
                }
                else if (npc.moveComp.Location.Width == 64) {
                    // A 64 px sprite is drawn at its own size through EditorDraw, centred on x +
                    // 64, which gives an offset of 32 px.
                    npc.AnimComp.EditorDraw(game, new Rectangle(currentArea.X + 64 - npc.moveComp.Location.Width / 2, currentArea.Y + 14, npc.moveComp.Location.Width, npc.moveComp.Location.Height), npc.UniqueID, false);
                }
                else {
                    // Other widths are centred on x + 64 at their native size; a 32 px sprite
                    // lands at an offset of 48 px.
                    npc.AnimComp.DrawIdlePartial(game, new Rectangle(currentArea.X + 64 - npc.moveComp.Location.Width / 2, currentArea.Y + 14, npc.moveComp.Location.Width, npc.moveComp.Location.Height), Color.White, 60);
                }

                UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 19962, drawStartPos);
                UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 19963, drawStartPos + new Point(64, 0));
                UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 19964, drawStartPos + new Point(128, 0));
                game.DrawStyledString(npc.Name, drawStartPos.ToVector2() + new Vector2(20f, 24f), TextStyleEnum.PARAGRAPH, TextAlignment.LEFT);

                // The rating box offset is Mon_NPCRating's layout position minus Mon_NameStart's
                // origin, added to this row's drawStartPos, so it keeps the designed spacing as
                // the rows move down.
                UI_Helpers.DrawMiniBox(game, npc.Opinion.GetFriendshipRatingContext(), drawStartPos + new Point(UIPositionManager.Mon_NPCRating.OnScreenPosition.X - UIPositionManager.Mon_NameStart.OnScreenRect.X, UIPositionManager.Mon_NPCRating.OnScreenPosition.Y - UIPositionManager.Mon_NameStart.OnScreenRect.Y));
                UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 19965, drawStartPos + new Point(UIPositionManager.Mon_NPCMeter.OnScreenPosition.X - UIPositionManager.Mon_NameStart.OnScreenRect.X, 0));
                UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 19966, drawStartPos + new Point(UIPositionManager.Mon_NPCMeter.OnScreenPosition.X - UIPositionManager.Mon_NameStart.OnScreenRect.X + 64, 0));

                int viewedPoints = HouseInfo.GetPointsForNPC(GameStatePlayGame.monumentManagement.Houses[infoForHome].ActiveNPCS[i]);
                // Bar width is 10 + (points + 50) px; for example, 30 points gives a 90 px bar.
                game.DrawColoredRectangle(new Rectangle(drawStartPos.X + UIPositionManager.Mon_NPCMeter.OnScreenPosition.X - UIPositionManager.Mon_NameStart.OnScreenRect.X + 10, drawStartPos.Y + 22, 10 + (viewedPoints + 50), 20), Color.Green * 0.4f);
                game.DrawStyledString(viewedPoints + "pts", drawStartPos.ToVector2() + new Vector2(UIPositionManager.Mon_NPCPts.OnScreenPosition.X - UIPositionManager.Mon_NameStart.OnScreenRect.X, UIPositionManager.Mon_NPCPts.OnScreenPosition.Y - UIPositionManager.Mon_NameStart.OnScreenRect.Y), TextStyleEnum.PARAGRAPH, TextAlignment.LEFT);

                //Cleanup.
                currentArea.Y += UIPositionManager.Mon_NameStart.OnScreenRect.Height;
                // Both cursors move down by one row height, so row i sits i row heights below the
                // first.
                drawStartPos.Y += UIPositionManager.Mon_NameStart.OnScreenRect.Height;
            }

            game.DrawStyledString(GameStatePlayGame.monumentManagement.Houses[infoForHome].FriendshipLevel + " pts", new Vector2(UIPositionManager.Mon_FriendshipMeter.OnScreenRect.Right + 5, UIPositionManager.Mon_FriendshipMeter.OnScreenRect.Y + 5), TextStyleEnum.PARAGRAPH, TextAlignment.LEFT);
            // The meter gets the current friendship level and the required level, plus the
            // required level + 20 as its last argument.
            UI_Helpers.DrawMeter(game, new Rectangle(UIPositionManager.Mon_FriendshipMeter.OnScreenRect.Location, UIPositionManager.Mon_FriendshipMeter.OnScreenRect.Size), GameStatePlayGame.monumentManagement.Houses[infoForHome].FriendshipLevel, GameStatePlayGame.monumentManagement.Houses[infoForHome].GetRequiredFriendshipLevel(), GameStatePlayGame.monumentManagement.Houses[infoForHome].GetRequiredFriendshipLevel() + 20);

            if (GameStatePlayGame.monumentManagement.Houses[infoForHome].PermissionGranted) {
                // After the loop, drawStartPos is below the last NPC row, so this box appears
                // under the rows, 440 px right of the name column.
                UI_Helpers.DrawMiniBox(game, "Item permission granted", drawStartPos + new Point(440, 0));
            }
            mouseOverClose = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Mon_Close, MappingLookup.UI_CANCEL);
        }

        /// <summary>
        /// Calls AddRating on the opinion of each active NPC of the shown home; DebugSub below
        /// mirrors it with DropRating.
        /// </summary>
        internal override void DebugAdd()
        {
            for (int i = 0; i < GameStatePlayGame.monumentManagement.Houses[infoForHome].ActiveNPCS.Count; i++) {
                SimManager.PermanentSimLookup[GameStatePlayGame.monumentManagement.Houses[infoForHome].ActiveNPCS[i]].Opinion.AddRating();
            }
        }

        internal override void DebugSub()
        {
            for (int i = 0; i < GameStatePlayGame.monumentManagement.Houses[infoForHome].ActiveNPCS.Count; i++) {
                SimManager.PermanentSimLookup[GameStatePlayGame.monumentManagement.Houses[infoForHome].ActiveNPCS[i]].Opinion.DropRating();
            }
        }

        /// <summary>
        /// The NPC refresh runs before the level refresh and before any Draw, so the rows and meter
        /// read up-to-date data for homeID.
        /// </summary>
        internal void Init(int homeID)
        {
            infoForHome = homeID;
            GameStatePlayGame.monumentManagement.Houses[infoForHome].RefreshNPCs(homeID);
            GameStatePlayGame.monumentManagement.Houses[infoForHome].RefreshLevel();
        }
    }
}
