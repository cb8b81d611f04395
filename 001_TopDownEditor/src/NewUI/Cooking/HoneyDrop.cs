using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Cooking
{
    /// <summary>
    /// A drip of honey under the knife that cut it: it hangs from the blade while the knife is
    /// down, stretching, then drops once the knife lifts and is gone when it falls off the board.
    /// </summary>
    class HoneyDrop : UIElementBase
    {
        private const int FALL_DISTANCE = 96;

        private readonly FilletKnife knife;
        private readonly UISprite sprite;
        private float stretch;
        private float fallVelocity;
        private float fallen;

        public HoneyDrop(UIElementBase parent, int x, FilletKnife knife)
            : base(parent, new Rectangle(x, 0, 4, 4), false)
        {
            this.knife = knife;
            sprite = new UISprite(this, "Cooking_Chopping", "honey_drop", Point.Zero);
        }

        protected override void Update()
        {
            if (knife.Down && fallen == 0)
            {
                // Stretches a little each frame while the blade holds it.
                stretch = MathHelper.Min(stretch + 0.5f, 16);
            }
            else
            {
                fallVelocity += 0.2f;
                fallen += fallVelocity;
                if (fallen > FALL_DISTANCE)
                {
                    Destroy();
                    return;
                }
            }
            Offset.Y = OriginalOffset.Y + (int)(stretch + fallen);
            sprite.Offset.Height = 4 + (int)stretch;
        }
    }
}
