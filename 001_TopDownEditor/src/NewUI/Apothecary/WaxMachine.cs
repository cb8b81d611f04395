/*
 * Melts wax using heat from its own Bunsen. The flame size pushes a temperature that has inertia
 * and is capped by a slowly following maximum. Above 0.25 it emits a back and a front WaxDrop
 * stream toward the bowl each update and drains quantity, which is shown as a shrinking gauge.
 * Drops are plain objects in a reusable list, updated in Update and drawn in DrawUnique as colored
 * rectangles. Only front drops that hit the wax surface add wax to the bowl.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.NewUI.Apothecary
{
    class WaxMachine : UIElementBase
    {
        public class WaxDrop
        {
            public static Color FrontColor {get; private set;}
            private static Color backColor;
            public Vector2 Position { get; private set; }
            private Bowl bowl;
            private bool front;
            private bool finished;
            private float size;

            static WaxDrop()
            {
                FrontColor = new Color(208, 156, 10);
                backColor = new Color(190, 80, 0);
            }

            /// <summary>
            /// Drops smaller than 1.5 are discarded. Otherwise the first finished drop is reused,
            /// and a new drop is appended only when none is free, so the list grows only to the
            /// peak number of live drops.
            /// </summary>
            public static void AddWaxDrop(List<WaxDrop> toList, Vector2 position, float size, Bowl bowl, bool front)
            {
                if (size < 1.5f)
                    return;

                foreach (WaxDrop drop in toList)
                {
                    if (drop.finished)
                    {
                        drop.finished = false;
                        drop.Position = position;
                        drop.size = size;
                        drop.front = front;
                        return;
                    }
                }
                toList.Add(new WaxDrop(position, size, bowl, front));
            }

            private WaxDrop(Vector2 pos, float size, Bowl bowl, bool front)
            {
                Position = pos;
                this.size = size;
                this.bowl = bowl;
                this.front = front;
            }

            public void Update()
            {
                if (finished)
                    return;
                Position += new Vector2(0, 2);

                // A hit needs X left of bowl plus 72, and Y between the wax surface (42 minus
                // Fullness below the bowl top) and bowl plus 48.
                if (Position.X < bowl.Position.X + 72
                    && Position.Y >= bowl.Position.Y + 42 - bowl.Fullness && Position.Y < bowl.Position.Y + 48)
                {
                    // Only front drops within 4 px of the surface add wax, at size times 0.01. For
                    // example, size 2 adds 0.02.
                    if(front && Position.Y < bowl.Position.Y + 42 - bowl.Fullness + 4)
                        bowl.AddWax(size * 0.01f);
                    finished = true;
                }

                if (Position.Y > 276)
                    finished = true;
            }

            public void Draw(BaseGame game, Point scale)
            {
                if (finished)
                    return;
                // Width scales with size and scale.X, with a minimum of 1, and the rectangle is
                // centered on X and two scaled pixels tall.
                int adjustedSize = (int)(size * scale.X);
                if (adjustedSize < 1)
                    adjustedSize = 1;

                game.DrawColoredRectangle(new Rectangle((Position.ToPoint() * scale) + new Point((int)(adjustedSize * -0.5f), 0), new Point(adjustedSize, scale.Y * 2)), front ? FrontColor : backColor);
            }
        }

        private Bunsen bunsen;
        private Bowl bowl;
        private List<WaxDrop> drops;
        private UISprite waxTop, waxBar;

        public WaxMachine(UIElementBase parent, Point point, Bowl bowl)
            : base(parent, new Rectangle(point, new Point(64, 64)), false)
        {
            this.bowl = bowl;
            drops = new List<WaxDrop>(256);
            new Tripod(this, new Point(19, 150), 150);
            // Passing bowl makes the lever drain while the bowl is Full. The first mapping lowers
            // the gas and the second raises it.
            bunsen = new Bunsen(this, new Point(-29, 64), true, bowl, MappingLookup.UI_TAB_NEXT, MappingLookup.UI_SECONDARYTAB_NEXT);

            (new UISprite(this, "UI_Apothecary", "waxmachine_back", new Point(0, -50))).SetWidth(50).SetHeight(80);

            waxTop = new UISprite(this, "UI_Apothecary", "waxbar_top", new Point(31, 0));
            waxBar = new UISprite(this, "UI_Apothecary", "waxbar", new Point(31, 0));  

            new UISprite(this, "UI_Apothecary", "waxmachine_a")
            {
                HAlign = UIElementBase.HAligns.Center,
                VAlign = UIElementBase.VAligns.Bottom
            };
            new UISprite(this, "UI_Apothecary", "waxmachine_b")
            {
                HAlign = UIElementBase.HAligns.Center,
                VAlign = UIElementBase.VAligns.Bottom
            };
            quantity = 1; 
        }

        private float count;
        private float quantity;
        private float temperature;
        private float temperatureVelocity;
        private float maxSize;

        protected override void Update()
        {
            // Heat accelerates only when FlameSize is above 0.25. FlameSize 1 adds 0.000375 per
            // update, and the speed is capped at ±0.05.
            temperatureVelocity += (-0.25f + bunsen.FlameSize) * 0.0005f;
            temperatureVelocity = MathHelper.Clamp(temperatureVelocity, -0.05f, 0.05f);

            // maxSize moves 5% per update toward FlameSize plus 0.2, at most 1, and limits how hot
            // a weaker flame can get.
            maxSize = MathHelper.Clamp((maxSize + (bunsen.FlameSize + 0.2f - maxSize) * 0.05f), 0, 1);
            temperature += temperatureVelocity;
            temperature = MathHelper.Clamp(temperature, 0, maxSize);

            count += 0.1f;

            if (temperature >= 0.25f)
            {
                if (quantity > 0)
                {
                    // Temperature 0.65 gives size 2. Below 0.55 the size is under 1.5, so
                    // AddWaxDrop drops it.
                    float size = (temperature - 0.25f) * 5;
                    float fractionExtra = 1;
                    // Below 0.1, drops shrink in proportion to quantity. For example, quantity
                    // 0.05 halves their size.
                    if (quantity < 0.1f)
                        fractionExtra = quantity * 10;
                    // Both streams come out at x minus 109 and wobble by ±1 px, with the front one
                    // at double frequency and offset by half a cycle.
                    WaxDrop.AddWaxDrop(drops, (Position.Location + new Point(-109 + (int)Math.Round(Math.Sin(count)), 52)).ToVector2(), size * fractionExtra, bowl, false);
                    WaxDrop.AddWaxDrop(drops, (Position.Location + new Point(-109 + (int)Math.Round(Math.Sin(count * 2 + MathHelper.Pi)), 52)).ToVector2(), size * fractionExtra, bowl, true);
                    // Quantity drains with drop size. Size 2 costs 0.0004 per update.
                    quantity -= size * 0.0002f;
                }
                    
                if (quantity < 0)
                    quantity = 0;
            }

            foreach (WaxDrop drop in drops)
                drop.Update();
            // The gauge is scaled to 50 px: at quantity 1 the top sits 50 px up and the bar is 50
            // px tall.
            waxTop.Offset.Y = (int)(quantity * -50);
            waxBar.Offset.Y = (int)(quantity * -50) + 30;
            waxBar.SetHeight((int)(quantity * 50));
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            foreach (WaxDrop drop in drops)
                drop.Draw(game, UIElementBase.Scale);
        }
    }
}
