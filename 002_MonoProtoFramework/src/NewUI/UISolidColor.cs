/*
 * Fills the element's scaled rectangle with one colour, multiplied by the colour the tree passes
 * down when drawing.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>A rectangle filled with one colour.</summary>
    public class UISolidColor : UIElementBase
    {
        public Color Color;

        public UISolidColor(UIElementBase parent, Rectangle offset, Color color) : base(parent, offset, false)
        {
            Color = color;
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            // Channels multiply, so a parent colour at half alpha halves this fill's alpha.
            Renderer.StaticSpriteBatch.Draw(BaseGame.blank, ScaledPosition, new Color(Color.ToVector4() * color.ToVector4()));
        }
    }
}
