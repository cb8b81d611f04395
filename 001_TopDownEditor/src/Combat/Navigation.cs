/*
 * Draws a dungeon progress strip: up to 32 room pips above 10 depth pips with two end caps, laid
 * out leftward from the element's offset. Every sprite is created once in the constructor.
 * PreScissorDraw then swaps frames between lit and unlit, and hides room pips beyond the dungeon's
 * room count. Update hides the strip outside Normal mode and clears both flash flags, so a flag
 * lasts only until the next Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.Combat
{
    class Navigation : UIElementBase
    {
        #region Constants

        private const string SpriteGroup = "Combat/UI/Navigation";

        #endregion

        #region Members

        private List<UISprite> skullsFill;
        private List<UISprite> roomFills;

        private Combat combat;

        #endregion

        #region Properties

        /// <summary>
        /// When set, the pip after the current room or level blinks.
        /// </summary>
        public bool FlashNextRoom;
        public bool FlashNextLevel;

        #endregion

        #region Constructors

        public Navigation(UIElementBase parent, Point offset, Combat combat)
            : base(parent, new Rectangle(offset, Point.Zero))
        {
            this.combat = combat;

            skullsFill = new List<UISprite>(10);
            roomFills = new List<UISprite>(32);

            // Pip i sits 9 pixels left of pip i-1, so pip 0 is at x 0 and pip 31 is at x -279.
            for (int i = 0; i < 32; i++)
                roomFills.Add(new UISprite(this, SpriteGroup, "room_back_mid", new Point(i * -9, 0)).Align(UIElementBase.Aligns.Left) as UISprite);
            
            for (int i = 0; i < 10; i++)
                skullsFill.Add(new UISprite(this, SpriteGroup, "depth_back", new Point(i * -9, 12)).Align(UIElementBase.Aligns.Left) as UISprite);
         
            new UISprite(this, SpriteGroup, "depth_end", new Point(-94, 12));
            // The right end cap is the left cap's sprite flipped both ways.
            new UISprite(this, SpriteGroup, "depth_end", new Point(-1, 12)) { SpriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically };
        }

        #endregion

        #region Methods

        protected override void Update()
        {
            Visible = combat.Mode == Combat.Modes.Normal;
            FlashNextRoom = false;
            FlashNextLevel = false;
        }

        protected override void PreScissorDraw(BaseGame game, Color color)
        {
            for (int i = 0; i < skullsFill.Count; i++)
            {
                // Pips fill from the left because realIndex reverses the order. With CurrentLevel
                // 3, pips 9, 8 and 7 light up, at x -81, -72 and -63.
                bool lit = i < combat.CurrentLevel;
                // The blink is on for 6 frames and off for 6.
                if (FlashNextLevel && i == combat.CurrentLevel && (BaseGame.UpdateFrames % 12) < 6)
                    lit = true;

                int realIndex = skullsFill.Count - i - 1;
                skullsFill[realIndex].Sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, lit ? "depth_fill" : "depth_back");
            }

            for (int i = 0; i < roomFills.Count; i++)
            {
                int realIndex = roomFills.Count - i - 1;
                // Only the last DungeonLayout.Count realIndex values are shown. With 5 rooms,
                // realIndex 27 to 31 maps to pips 4 to 0, at x -36 to 0. With CurrentRoomNumber 2,
                // realIndex 27 and 28 light up, which are the two leftmost pips. A layout of 32
                // rooms or more shows every pip.
                if (realIndex >= roomFills.Count - combat.DungeonLayout.Count)
                {
                    bool lit = realIndex < combat.CurrentRoomNumber + roomFills.Count - combat.DungeonLayout.Count;
                    if (FlashNextRoom && realIndex == combat.CurrentRoomNumber + roomFills.Count - combat.DungeonLayout.Count && (BaseGame.UpdateFrames % 12) < 6)
                        lit = true;

                    roomFills[i].Visible = true;
                    if (realIndex == roomFills.Count - combat.DungeonLayout.Count)
                        roomFills[i].Sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, lit ? "room_back_first_g" : "room_back_first");
                    else if (realIndex == roomFills.Count - 1)
                    {
                        roomFills[i].Sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, lit ? "room_back_last_g" : "room_back_last");
                        // The rightmost pip uses the last-room frame, and its location is reset to
                        // (4, -2) on every draw.
                        roomFills[i].Offset.Location = new Point(4, -2);
                    }
                    else
                        roomFills[i].Sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(SpriteGroup, lit ? "room_back_mid_g" : "room_back_mid");
                }
                else
                    roomFills[i].Visible = false;
            }
        }

        #endregion
    }
}
