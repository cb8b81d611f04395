/*
 * Places and draws a half-transparent shadow sprite for an object. relativeShadow is an offset and
 * size from the owner, and Init or AdjustShadowBasedOnSize copy it into the world rectangle
 * shadow. UpdatePosition then follows the owner, and Draw renders the rectangle.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class Component_Shadow
    {
        /// <summary>
        /// ShadowIdx picks one of these entries, so it must be 0 or 1.
        /// </summary>
        public static int[] SHADOWS = new int[2] { 27973, 27975 };
        public Rectangle relativeShadow;
        [XmlIgnore]
        public Rectangle shadow;
        public int ShadowIdx;

        /// <summary>
        /// This runs once before the class is first used. It turns off automatic black emission on
        /// the shadow frames, and the change affects every user of those shared frames.
        /// </summary>
        static Component_Shadow()
        {
            for (int index = 0; index < SHADOWS.Length; ++index)
            {
                SpriteFrame spriteFrame = SpriteSheets.GetSpriteFrame(SHADOWS[index], SpriteTypes.Expanded);
                spriteFrame.DisableAutoBlackEmission_ThisIsForAllUsesOfThisSpriteFrame();
            }
        }

        /// <summary>
        /// Only the offset and index are copied. The world rectangle stays empty until Init is
        /// called.
        /// </summary>
        public Component_Shadow(Component_Shadow existingShadow)
        {
            this.relativeShadow = existingShadow.relativeShadow;
            this.ShadowIdx = existingShadow.ShadowIdx;
        }

        public Component_Shadow()
        {
        }

        /// <summary>
        /// Only the location moves here, and the size set by Init or AdjustShadowBasedOnSize is
        /// kept.
        /// </summary>
        internal virtual void UpdatePosition(Rectangle location)
        {
            this.shadow.Location = location.Location + this.relativeShadow.Location;
        }

        internal virtual void Init(Point location)
        {
            this.shadow.Location = this.relativeShadow.Location + location;
            this.shadow.Size = this.relativeShadow.Size;
        }

        internal virtual void AdjustShadowBasedOnSize(Point Location, double scaleX, double scaleY)
        {
            // Each part is scaled and truncated on its own. Scale 1.5 turns an X offset of 5 into
            // 7 before Location.X is added.
            this.shadow.X = (int)(this.relativeShadow.Location.X * scaleX) + Location.X;
            this.shadow.Y = (int)(this.relativeShadow.Location.Y * scaleY) + Location.Y;
            this.shadow.Width = (int)(this.relativeShadow.Size.X * scaleX);
            this.shadow.Height = (int)(this.relativeShadow.Size.Y * scaleY);
        }

        internal void Draw(BaseGame game)
        {
            // Nothing is drawn while the global shadow setting is off or the player is in a mine.
            if (!GameStatePlayGame.DrawShadows || GameStatePlayGame.IsInMine)
                return;
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Component_Shadow.SHADOWS[this.ShadowIdx]), this.shadow, Color.White * 0.5f);
        }
    }
}
