using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// A combo sprite part that plays an animation: Frames sprites of the expanded list from
    /// SpriteIdx on, each shown for AnimSpeed updates (as a placed animated object does).
    /// </summary>
    public class AnimComboSpriteComponent : ComboSpriteComponent
    {
        public int Frames = 5;
        public int AnimSpeed = 10;

        public AnimComboSpriteComponent() { }

        public AnimComboSpriteComponent(int sprite, Point relativeLocation)
        {
            SpriteIdx = sprite;
            RelativeLocation = relativeLocation;
            AdjustSizeToSprite();
        }

        private int CurrentSprite
        {
            get
            {
                int updates = BaseGame.gametime != null ? (int)(BaseGame.gametime.TotalGameTime.TotalSeconds * 60) : 0;
                return SpriteIdx + (updates / System.Math.Max(1, AnimSpeed)) % System.Math.Max(1, Frames);
            }
        }

        internal override void Draw(BaseGame game)
        {
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(CurrentSprite);
            if (sprite != null)
                game.DrawSprite(sprite, ActualLocation, Color.White);
        }

        internal override void AdjustSizeToSprite()
        {
            Sprite sprite = BaseGame.allSprites != null ? BaseGame.allSprites.GetExpandedSprite(SpriteIdx) : null;
            if (sprite != null)
                ActualLocation.Size = sprite.GetSize() * new Point(2);
        }
    }
}
