/*
 * Draws a texture stretched over the element's scaled rectangle, tinted with the colour its base
 * class passes in when drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewUI
{
    /// <summary>A texture (e.g. a render target) stretched over the element's rectangle.</summary>
    public class UITexture : UIElementBase
    {
        public Texture2D Texture;

        public UITexture(UIElementBase parent, Texture2D texture, Rectangle offset) : base(parent, offset, false)
        {
            Texture = texture;
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            // Draws nothing while no texture is set or the texture has been disposed, so a
            // released render target is never drawn.
            if (Texture != null && !Texture.IsDisposed) Renderer.StaticSpriteBatch.Draw(Texture, ScaledPosition, color);
        }
    }
}
