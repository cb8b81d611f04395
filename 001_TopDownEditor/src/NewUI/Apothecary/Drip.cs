/*
 * Shows a tinted oil drop that waits until its animation passes frame 4 and then falls,
 * accelerating. A drop that lands between 6 and 82 px right of the bowl's left edge and at least
 * 32 px below its top calls AddOil and is destroyed. A drop that reaches y 260 without landing is
 * simply destroyed.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework;

namespace TopDownEditor.NewUI.Apothecary
{
    class Drip : UIElementBase
    {
        private Bowl bowl;
        private Vector2 velocity, offset;
        private UISprite sprite;

        public Drip(UIElementBase parent, Point location, Bowl bowl, Color color)
            : base(parent, new Rectangle(location, new Point(4)), false)
        {
            this.bowl = bowl;
            sprite = new UISprite(this)
            {
                HAlign = HAligns.Center,
                VAlign = VAligns.Center
            }.SetColor(color);
            sprite.SetAnimation("apothecary_oil");

            // Offset is an integer Point, so a float copy accumulates sub-pixel movement.
            offset = Offset.Location.ToVector2();
        }

        protected override void Update()
        {
            if(sprite.Sprite.Animation.CurrentFrame > 4)
                UpdateFall();
        }

        private void UpdateFall()
        {
            // The first fall update clamps the speed up to 1, then it grows by 0.1 per update: 1,
            // 1.1, 1.2 and so on.
            velocity.Y += 0.1f;
            if (velocity.Y < 1)
                velocity.Y = 1;
            offset += velocity;
            Offset.Location = offset.ToPoint();

            if (Position.X >= bowl.Position.X + 6 && Position.X <= bowl.Position.X + 82)
            {
                if (Position.Y >= bowl.Position.Y + 32)
                {
                    bowl.AddOil();
                    Destroy();
                }
            }
            if (Position.Y >= 260)
                Destroy();
        }
    }
}
