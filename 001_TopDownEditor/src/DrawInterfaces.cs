/*
 * Declares draw layers and two contracts used when drawing. IDrawMap takes callbacks with a game
 * and layer, row, column or depth numbers, plus yes-or-no queries on rows, columns, layers and
 * tiles. IDraw describes one drawable with an address, a maximum height and a layer. Its
 * PaletteSwapInstance has a default body returning null, so implementers may leave it out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor
{
    public enum DrawLayer
    {
        GROUND,
        PLAYER,
        PICKUP,
        FLYING,
        MAX,
        BELOWGROUND, NONE, OPPONENTS, SPECIAL_IN_WATER
    }

    public interface IDrawMap
    {
        void DrawAfterLayer(BaseGame game, int layer);
        void DrawAfterRow(BaseGame game, int layer, int y, int x);
        void DrawAfterDepthChange(BaseGame game, int layerDepth);

        bool IsHeightOnscreen(int y);
        bool IsWidthOnscreen(int x);
        bool ShouldDrawLayer(int layer);
        bool ShouldDrawTileAtPositionOnLayer(int layer, int y, int x);
    }

    public interface IDraw
    {
        int GetAddress();
        int GetMaxHeight();
        int GetLayer();

        void Draw(BaseGame game);
        bool IsOnScreen();
        MonoProtoFramework.NewSprites.PaletteSwapInstance PaletteSwapInstance() => null;
    }
}
