/*
 * Draws a number of star sprites in an arc or a horizontal row, centred on the element. SetStars
 * hides every existing sprite, creates new ones only when the count exceeds what it already has,
 * shows the first n, and then ArcStars places them using the layout fixed at construction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
namespace TopDownEditor.NewUI
{
    class StarArc:UIElementBase
    {

        List<UISprite> sprites;
        int stars;
        Layout layout;
        float radius;

        public enum Layout { Arc,Horizontal}

        public StarArc(UIElementBase parent,int stars,Point offset,Layout layout,float radius=20) : base(parent, new Rectangle(offset,Point.Zero), false)
        { 
            this.layout = layout;
            this.radius = radius;
            sprites = new List<UISprite>(5);
            SetStars(stars);
        }

        public void SetStars(int stars)
        {
            this.stars = stars;
            foreach ( var item in sprites)
            {
                item.Visible = false;
            }
            for (int i = 0; i < stars; i++)
            {
                if ( sprites.Count < i + 1)
                {
                    // Sprites are only ever added. Lowering the count just hides the extras, which
                    // are reused later.
                    sprites.Add(new UISprite(this, "UI/Misc", "item_collect_star", Point.Zero).Align(Aligns.Centre) as UISprite);
                }
                sprites[i].Visible = true;
            }
            ArcStars(radius);
        }


        void ArcStars(float radius)
        {
            switch (layout)
            {
                case Layout.Arc:
                    // Stars sit 15 degrees apart, symmetric about -90 degrees. For 3 stars
                    // totalArc is 30, giving angles -120, -90 and -60. Max(1, …) avoids dividing
                    // by zero for a single star, which lands at -90.
                    float totalArc = (stars - 1) * 15;
                    for (int i = 0; i < stars; i++)
                    {
                        Vector2 pos = VectorMath.Move(MathHelper.ToRadians(MathHelper.Lerp(-totalArc, totalArc, (float)i / System.Math.Max(1,stars - 1)) - 90), radius);
                        sprites[i].Offset.Location = pos.ToPoint();
                    }
                    break;
                case Layout.Horizontal:
                    for (int i = 0; i < stars; i++)
                    {
                        // Stars sit 12 px apart, centred on zero, so 3 stars land at -12, 0 and
                        // 12.
                        sprites[i].Offset.Location = new Point(((stars - 1) * -6) + (i * 12), 0);
                    }
                    Offset.Width = stars * 18;
                    break;
                default:
                    break;
            }
        }
    }
}
