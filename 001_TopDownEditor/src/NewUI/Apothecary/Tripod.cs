/*
 * Builds a stand from three bottom-aligned sprites so that its total height in pixels equals
 * height. The bottom piece sits at the base, the top piece is raised so that its upper edge
 * reaches height, and the middle piece starts above the bottom and is stretched to fill the gap.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Apothecary
{
    class Tripod : UIElementBase
    {
        public Tripod(UIElementBase parent, Point offset, int height)
            : base(parent, new Rectangle(offset, Point.Zero), false)
        {
            UISprite bottom = new UISprite(this, "UI_Apothecary", "tripod_bottom")
            {
                HAlign = UIElementBase.HAligns.Center,
                VAlign = UIElementBase.VAligns.Bottom
            };
            UISprite middle = new UISprite(this, "UI_Apothecary", "tripod_middle")
            {
                HAlign = UIElementBase.HAligns.Center,
                VAlign = UIElementBase.VAligns.Bottom
            };
            UISprite top = new UISprite(this, "UI_Apothecary", "tripod_top")
            {
                HAlign = UIElementBase.HAligns.Center,
                VAlign = UIElementBase.VAligns.Bottom
            };

            // Top's bottom edge sits at -height plus its own height. With height 150 and a 10 px
            // top, that gives -140.
            top.Offset.Y = -height + top.Offset.Height;
            middle.Offset.Y = -bottom.Offset.Height;
            // Clamped to 0 when height is less than the bottom and top pieces combined.
            middle.SetHeight(Math.Max(0, height - bottom.Offset.Height - top.Offset.Height));
        }
    }
}
