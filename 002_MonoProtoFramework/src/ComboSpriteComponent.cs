using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
    /// <summary>
    /// A single component of a combo sprite drawing
    /// </summary>
    [XmlInclude(typeof(AnimComboSpriteComponent))]
    public class ComboSpriteComponent
    {        
        /// <summary>
        /// Indexes BaseGame.allSprites.sprites directly in Draw and AdjustSizeToSprite, so it has
        /// to be in range.
        /// </summary>
        public int SpriteIdx;
        public Point RelativeLocation;
        /// <summary>
        /// Drawn mirrored left to right.
        /// </summary>
        public bool Flip;
        /// <summary>
        /// How far a faded component fades (interiors fade the parts in front of the player).
        /// </summary>
        public static float MIN_ALPHA = 0.7f;
        [XmlIgnore]
        public float Alpha = 1f;
        /// <summary>
        /// Not serialized; size comes back from AdjustSizeToSprite and position from
        /// SetActualLocation.
        /// </summary>
        [XmlIgnore]
        public Rectangle ActualLocation;// a shifted version of the last drawing position, so that object is separarted from render calls

        public ComboSpriteComponent()
        {
            // XmlSerializer uses this constructor, and the size here comes from the default index
            // before the loaded SpriteIdx is assigned.
            SpriteIdx = 300;
            AdjustSizeToSprite();
        }

        /// <summary>
        /// Copy constructor not copying actual location, since it only matters in context
        /// </summary>
        /// <param name="existing"></param>
        public ComboSpriteComponent(ComboSpriteComponent existing)
        {
            // ActualLocation stays zero; ComboSprite's copy constructor resizes afterwards.
            SpriteIdx = existing.SpriteIdx;
            RelativeLocation = existing.RelativeLocation;
        }

        public ComboSpriteComponent(int sprite)
        {
            SpriteIdx = sprite;
            AdjustSizeToSprite();
        }

        public ComboSpriteComponent(int sprite, Point relativeLocation) : this(sprite)
        {
            RelativeLocation = relativeLocation;
        }

        internal virtual void Draw(BaseGame game)
        {
            game.DrawSprite(BaseGame.allSprites.sprites[SpriteIdx], ActualLocation, Color.White * Alpha, Flip);
        }

        /// <summary>
        /// Fades the component towards MIN_ALPHA while the player (BaseGame.PlayerPos) is within
        /// location moved down by yOffset, and back to solid otherwise, a little each call.
        /// </summary>
        public void HandleAlpha(Rectangle location, int yOffset)
        {
            location.Y += yOffset;
            bool behind = location.Contains(new Vector2(BaseGame.PlayerPos.X, BaseGame.PlayerPos.Y));
            Alpha = MathHelper.Clamp(Alpha + (behind ? -0.05f : 0.05f), MIN_ALPHA, 1f);
        }

        /// <summary>
        /// Shifts the location in the game from the relative position + starting point
        /// </summary>
        /// <param name="startPoint"></param>
        internal void SetActualLocation(Point startPoint)
        {
            // Only the position changes; the size is kept.
            ActualLocation.X = startPoint.X + RelativeLocation.X;
            ActualLocation.Y = startPoint.Y + RelativeLocation.Y;
        }

        internal virtual void AdjustSizeToSprite()
        {
            // Parts are drawn at twice the sprite size; e.g. 16x8 becomes 32x16.
            ActualLocation.Size = (BaseGame.allSprites.sprites[SpriteIdx].GetSize() * new Point(2));
        }
    }
}
