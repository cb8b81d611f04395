using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
    /// <summary>
    /// A tile brush: sprites[i] is the expanded sprite placed at TilePosition i, so the nine
    /// edge and centre pieces come first and the four inner corners after them. A brush with
    /// fewer than TileMax sprites is incomplete and falls back to its centre piece.
    /// </summary>
    public class TileRectSet
    {
        public List<int> sprites { get; set; }

        [XmlIgnore]
        public int Count { get { return sprites.Count; } }

        [XmlIgnore]
        public bool Complete { get { return sprites.Count >= (int)TilePosition.TileMax; } }

        /// <summary>
        /// Slot picked in the editor to swap with the next slot clicked; -1 means none.
        /// </summary>
        private int selectedSlot = -1;

        private const int SLOT_SIZE = 64;
        private static Point SLOT_START = new Point(60, 120);
        private static Point TEST_START = new Point(420, 120);

        public TileRectSet()
        {
            sprites = new List<int>();
        }

        /// <summary>
        /// The selected sprites are ordered as they sit on their image, row by row from the top
        /// left, which gives a 3x3 block the TilePosition order. The editor can swap slots after.
        /// </summary>
        public TileRectSet(HashSet<int> selectedSprites)
        {
            sprites = selectedSprites.OrderBy(s => BaseGame.allSprites.GetExpandedSprite(s).sourcerect.Y)
                .ThenBy(s => BaseGame.allSprites.GetExpandedSprite(s).sourcerect.X).ToList();
        }

        public bool Contains(int spriteIdx)
        {
            return sprites.Contains(spriteIdx);
        }

        public bool IsTileIn(int tileID)
        {
            return Contains(tileID);
        }

        /// <summary>
        /// The sprite for a position; a position the brush has no sprite for gets the centre
        /// piece, or the last sprite of a brush too small to have one.
        /// </summary>
        public int GetTile(TilePosition position)
        {
            if ((int)position < sprites.Count)
            {
                return sprites[(int)position];
            }
            return sprites[Math.Min((int)TilePosition.Middle, sprites.Count - 1)];
        }

        /// <summary>
        /// Slots as DrawSpritesAndTest shows them: the nine pieces as a 3x3 grid and the four
        /// inner corners as a 2x2 grid to its right.
        /// </summary>
        private static Rectangle GetSlotRect(int slot)
        {
            if (slot < (int)TilePosition.CornerTopLeft)
            {
                return new Rectangle(SLOT_START.X + slot % 3 * SLOT_SIZE, SLOT_START.Y + slot / 3 * SLOT_SIZE, SLOT_SIZE, SLOT_SIZE);
            }
            int corner = slot - (int)TilePosition.CornerTopLeft;
            return new Rectangle(SLOT_START.X + (3 + corner % 2) * SLOT_SIZE + 20, SLOT_START.Y + corner / 2 * SLOT_SIZE, SLOT_SIZE, SLOT_SIZE);
        }

        /// <summary>
        /// Editor input: a click on one slot and then another swaps their sprites, so a brush
        /// whose pieces were laid out differently on the image can be put in order.
        /// </summary>
        public void Update()
        {
            if (!BaseGame.mouseInput.mouseLeftClicked)
            {
                return;
            }
            for (int i = 0; i < sprites.Count; i++)
            {
                if (GetSlotRect(i).Intersects(BaseGame.mouseInput.MousePosition))
                {
                    if (selectedSlot == -1)
                    {
                        selectedSlot = i;
                    }
                    else
                    {
                        int swap = sprites[i];
                        sprites[i] = sprites[selectedSlot];
                        sprites[selectedSlot] = swap;
                        selectedSlot = -1;
                        SpriteListEditor.UnsavedChanges = true;
                    }
                    return;
                }
            }
            selectedSlot = -1;
        }

        /// <summary>
        /// The nine pieces as a 90 pixel square preview with its top-left at x, y.
        /// </summary>
        public void Draw(BaseGame game, int x, int y)
        {
            for (int i = 0; i < (int)TilePosition.CornerTopLeft; i++)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(GetTile((TilePosition)i)), new Rectangle(x + i % 3 * 30, y + i / 3 * 30, 30, 30), Color.White);
            }
        }

        /// <summary>
        /// Draws each slot with its position name, and beside them a 5x5 test rectangle painted
        /// with the brush as the rectangle tool would paint it.
        /// </summary>
        public void DrawSpritesAndTest(BaseGame game, SpriteList spriteList)
        {
            for (int i = 0; i < (int)TilePosition.TileMax; i++)
            {
                Rectangle slot = GetSlotRect(i);
                if (i < sprites.Count)
                {
                    game.DrawSprite(spriteList.GetExpandedSprite(sprites[i]), slot, Color.White);
                }
                game.DrawRectOutline(i == selectedSlot ? Color.Gold : Color.Gray, slot, i == selectedSlot ? 2 : 1);
                game.DrawString(((TilePosition)i).ToString(), new Vector2(slot.X + 2, slot.Y + 2), Color.White, GlobalFonts.GUIFontSmall);
            }

            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    // Column 0, 1-3 and 4 pick left, middle and right; rows likewise pick top,
                    // middle and bottom.
                    int position = (y == 0 ? 0 : y == 4 ? 6 : 3) + (x == 0 ? 0 : x == 4 ? 2 : 1);
                    game.DrawSprite(spriteList.GetExpandedSprite(GetTile((TilePosition)position)), new Rectangle(TEST_START.X + x * SLOT_SIZE / 2, TEST_START.Y + y * SLOT_SIZE / 2, SLOT_SIZE / 2, SLOT_SIZE / 2), Color.White);
                }
            }
        }

        /// <summary>
        /// The file names of the images the brush's sprites come from.
        /// </summary>
        public List<string> GetImages()
        {
            return sprites.Select(s => BaseGame.backgroundtextures[BaseGame.allSprites.GetExpandedSprite(s).OverallImageIndex].FilePath).Distinct().ToList();
        }
    }
}
