/*
 * Overlays the whole game window with Color, faded by Time; multiplying by Time scales every
 * channel, alpha included.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScreenEffect
    {
        public float Time = 1f;
        public Color Color = Color.White;

        internal virtual void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color * Time);
        }

    }
}
