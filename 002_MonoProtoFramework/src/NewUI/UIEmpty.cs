using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>A plain container: no art of its own, or a flat fill when FillColor is set.</summary>
    public class UIEmpty : UIElementBase
    {
        /// <summary>Fills the element's rectangle with this colour (none when null).</summary>
        public Color? FillColor;

        public UIEmpty(UIElementBase parent, Rectangle offset) : base(parent, offset, false) { }

        public UIEmpty(UIElementBase parent, Rectangle offset, bool selectable) : base(parent, offset, selectable) { }

        public UIEmpty(UIElementBase parent, Point offset, bool selectable = false) : base(parent, new Rectangle(offset, Point.Zero), selectable) { }

        public UIEmpty(UIElementBase parent) : base(parent, Rectangle.Empty, false) { }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            if (FillColor.HasValue)
                Renderer.StaticSpriteBatch.Draw(BaseGame.blank, ScaledPosition, new Color(FillColor.Value.ToVector4() * color.ToVector4()));
        }
    }
}
