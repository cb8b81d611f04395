/*
 * Shows a status screen for one NPC: name, age, birthday, friendship context and heart, three
 * likes, three hates and three traits, each shown as "?" until the player knows it. Init stores
 * the NPC and must run before Update or Draw, since both use it. Draw lays everything out from the
 * window centre every frame and records whether the exit hint is hovered, which the next Update
 * reads to close the screen. DrawInfo and DrawOpinionHeart are static and take the player and NPC
 * as arguments, so they need no instance state apart from the shared mouseoverInfo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class UI_NPCStatus : UI_ScreenBase
    {
        ScriptSim_NPC target;
        /// <summary>
        /// Set in Draw from the exit hint, so Update acts on the hover state left by the previous
        /// frame.
        /// </summary>
        bool mouseOverExit;

        public UI_NPCStatus(PlayerEntity parent) : base(parent)
        {
        }

        internal void Init(ScriptSim_NPC scriptSim_NPC)
        {
            target = scriptSim_NPC;
        }

        internal override void Update()
        {
            CommonUpdate();

            // Closing is only checked while buttonDownOnUI is set; otherwise exit keys, right
            // clicks and clicks on the hint are ignored.
            if (buttonDownOnUI)
            {
                if (IsExitKeyPressed() || BaseGame.mouseInput.mouseRightClickedOnScreen || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked())) Finished = true;
            }
            // The NPC's active animation keeps advancing while the screen is open.
            target.AnimComp.UpdateActiveAnim();
        }

        internal override void Draw(BaseGame game)
        {
            // Every position below is recomputed from the window centre each frame, shifted 20
            // pixels right.
            Point middle = BaseGame.GameWindowRect.Center + new Point(20, 0);
            DrawInfo(game, _parent, target, InfoType.NAME, middle - new Point(100, 200), 140, Color.LightCoral, Color.Black, 3180);
            DrawInfo(game, _parent, target, InfoType.AGE, middle + new Point(100, -180), 40, Color.LightCoral, Color.Black, 3180);
            DrawInfo(game, _parent, target, InfoType.BIRTHDAY, middle - new Point(100, 160), 140, Color.LightCoral, Color.Black, 3180);
            UI_Helpers.DrawMiniBox(game, target.Opinion.GetFriendshipRatingContext(), middle - new Point(100, 110));
            DrawOpinionHeart(game, middle - new Point(150, 110), target.Opinion.GetRatingProgress());

            int yBias = -60;
            game.DrawStyledString("Likes", new Vector2(middle.X - 270, middle.Y + yBias));
            DrawInfo(game, _parent, target, InfoType.LIKE_1, new Point(middle.X - 300, middle.Y - 30), 140, Color.LightCoral, Color.Black, 3182);
            DrawInfo(game, _parent, target, InfoType.LIKE_2, new Point(middle.X - 300, middle.Y - 30 + 30), 140, Color.LightCoral, Color.Black, 3182);
            DrawInfo(game, _parent, target, InfoType.LIKE_3, new Point(middle.X - 300, middle.Y - 30 + 60), 140, Color.LightCoral, Color.Black, 3182);
            game.DrawStyledString("Hates", new Vector2(middle.X + 180, middle.Y + yBias));
            DrawInfo(game, _parent, target, InfoType.HATE_1, new Point(middle.X + 150, middle.Y - 30), 140, Color.LightCoral, Color.Black, 3183);
            DrawInfo(game, _parent, target, InfoType.HATE_2, new Point(middle.X + 150, middle.Y - 30 + 30), 140, Color.LightCoral, Color.Black, 3183);
            DrawInfo(game, _parent, target, InfoType.HATE_3, new Point(middle.X + 150, middle.Y - 30 + 60), 140, Color.LightCoral, Color.Black, 3183);

            game.DrawStyledString("Traits", new Vector2(middle.X - 70, middle.Y + 120));
            DrawInfo(game, _parent, target, InfoType.TRAIT_1, new Point(middle.X - 100, middle.Y + 150), 140, Color.LightCoral, Color.Black, 3181);
            DrawInfo(game, _parent, target, InfoType.TRAIT_2, new Point(middle.X - 100, middle.Y + 150+30), 140, Color.LightCoral, Color.Black, 3181);
            DrawInfo(game, _parent, target, InfoType.TRAIT_3, new Point(middle.X - 100, middle.Y + 150 + 60), 140, Color.LightCoral, Color.Black, 3181);
            mouseOverExit = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Map_Close, MappingLookup.UI_CANCEL);
        }

        /// <summary>
        /// Draws the heart sprite tinted black at full size, then overlays it cut from the bottom
        /// up in proportion to ratingprogress. The sprite is drawn at double scale, so the cut part
        /// is pushed down by twice the hidden rows. Example: a height of 20 and progress 0.5 give
        /// height 10, so source rows 10 to 19 are drawn 20 pixels below position. Progress above 1
        /// is clamped to the full height.
        /// </summary>
        internal static void DrawOpinionHeart(BaseGame game, Point position, float ratingprogress)
        {
            UI_Helpers.DrawExpandedSprite(game, 47598, position, Color.Black);
            int heightFull = BaseGame.allSprites.GetExpandedSprite(47598).sourcerect.Height;
            int height = Math.Min((int)(ratingprogress * BaseGame.allSprites.GetExpandedSprite(47598).sourcerect.Height), BaseGame.allSprites.GetExpandedSprite(47598).sourcerect.Height);
            UI_Helpers.DrawPartialExpandedSprite(game, 47598, position + new Point(0, (heightFull * 2) - height*2), new Rectangle(0, heightFull-height, -1, height));
        }

        /// <summary>
        /// Last info type the mouse was over in any DrawInfo call; static, so every screen shares
        /// it, and DebugAdd reads it to mark that info known.
        /// </summary>
        static InfoType mouseoverInfo = InfoType.AGE;

        public static void DrawInfo(BaseGame game, PlayerEntity _parent, ScriptSim_NPC target, InfoType infoType, Point topLeft, int width, Color boxColor, Color textColor, int spriteID)
        {
            Rectangle position = new Rectangle(topLeft, new Point(width, 45));
            // Info the player has not learned shows as "?".
            string info = _parent.KnowsInfo(infoType, target.UniqueID) ? target.GetInfo(infoType) : "?";
            int size = BaseGame.GetStringWidth(info, null);
            // The box takes the sprite's source size doubled, replacing the width passed in; the
            // mouse test below uses this size.
            position.Size = BaseGame.allSprites.sprites[spriteID].sourceSize * new Point(2);

            if (position.Intersects(BaseGame.mouseInput.MousePosition)) mouseoverInfo = infoType;
            
            // Text wider than the box less a 20 pixel margin gets a stretched three-part frame:
            // the 13 source pixels at each edge are drawn 26 wide, and the source strip from x 13
            // to 43 is stretched across the middle.
            if (size > position.Size.X-20)
            {
                Point pos = topLeft;
                Rectangle sheetDest = SpriteSheets.GetSource(spriteID);
                // left
                SpriteSheets.DrawFrame(spriteID, SpriteTypes.Standard, new Rectangle(pos, new Point(26,position.Size.Y)), Color.White, 0, null, SpriteEffects.None, SeasonEnum.SPRING, true, new Rectangle(0,0,13,sheetDest.Height));
                //middle(s)
                int middleWidth = size-22;
                SpriteSheets.DrawFrame(spriteID, SpriteTypes.Standard, new Rectangle(new Point(pos.X+26, pos.Y), new Point(middleWidth, position.Size.Y)), Color.White, 0, null, SpriteEffects.None, SeasonEnum.SPRING, true, new Rectangle(13,0,30,sheetDest.Height));
                // right
                SpriteSheets.DrawFrame(spriteID, SpriteTypes.Standard, new Rectangle(new Point(pos.X + 26+middleWidth, pos.Y), new Point(26, position.Size.Y)), Color.White, 0, null, SpriteEffects.None, SeasonEnum.SPRING, true, new Rectangle(sheetDest.Width-13, 0, 13, sheetDest.Height));

                // Total width is 26 + (size - 22) + 26, so the text below centres in the widened
                // frame; for text 150 wide the frame is 180 wide and the text centre sits 90
                // pixels right of topLeft.
                position.Width = size-22+52;
            }
            else game.DrawSprite(BaseGame.allSprites.sprites[spriteID], new Rectangle(topLeft, position.Size), Color.White);
            game.DrawString(info, position.Center.ToVector2(), textColor, TextAlignment.Middle);
        }

        /// <summary>
        /// Nothing to update, since Draw derives all positions from the current window each frame.
        /// </summary>
        internal override void ResolutionChange()
        {
        }

        /// <summary>
        /// Debug hook that adds an OK reaction with value 1 and reveals whichever info box was last
        /// hovered.
        /// </summary>
        internal override void DebugAdd()
        {
            target.Opinion.AddReaction(OpinionType.OK, 1);
            GameStatePlayGame.player.AddKnownInfo(target, mouseoverInfo, false);
        }

        /// <summary>
        /// Debug hook that adds a SAD reaction with value 0.2 and reveals nothing.
        /// </summary>
        internal override void DebugSub()
        {
            target.Opinion.AddReaction(OpinionType.SAD, 0.2f);
        }
    }
}
