/*
 * Draws one character texture at twice its size in a scrolled list, with its name above it, and an
 * optional zoomed inset to its right at six times the texture's size. CheckMouseZoom selects a
 * 64-pixel square of the texture under the mouse. Draw shows that square beside the texture and
 * keeps it near y 200 while the texture spans that height. Hovering over either view calls
 * CharacterCustomiser.DrawColorForLocation with the texture pixel under the mouse.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
    internal class CustomiserCharacterTextureDisplay
    {
        public Rectangle location;
        public Texture2D texture;
        public Rectangle zoomedSection;

        public CustomiserCharacterTextureDisplay(Texture2D texture, Rectangle inLocation)
        {
            this.texture = texture;
            this.location = inLocation;
        }

        internal void Draw(BaseGame game, int ScrollOffset)
        {
            game.DrawStyledString(texture.Name, new Vector2(location.X, location.Y + ScrollOffset - 20), TextStyleEnum.HEADER_DIALOGUE, MonoProtoFramework.GUI.TextAlignment.CENTER_LEFT);

            var source = new Rectangle(location.X, location.Y + ScrollOffset, texture.Width * 2, texture.Height * 2);
            SpriteSheets.Draw(texture, source, Color.White);
            game.DrawRectOutline(Color.White, source, 1);

            // A zero size means no zoom area has been picked yet.
            if (zoomedSection.Size != new Point(0))
            {
                var offsetY = location.Y + ScrollOffset;
                var colOffset = 200;
                // Example: with the texture top at 50 and bottom at 500 after scrolling, offsetY
                // becomes 200. Because 500 - 384 < 200, it becomes 116, so the 384-pixel inset
                // ends level with the texture's bottom.
                if (offsetY < colOffset && location.Bottom + ScrollOffset > colOffset)
                {
                    offsetY = colOffset;
                    if (location.Bottom - zoomedSection.Height * 6 + ScrollOffset < colOffset)
                        offsetY = location.Bottom - zoomedSection.Height * 6 + ScrollOffset;
                }

                game.DrawRectOutline(Color.Yellow, new Rectangle(zoomedSection.Location * new Point(2) + source.Location, zoomedSection.Size * new Point(2)), 1);
                int mul = 6;
                var source2 = new Rectangle(source.Right + 20, offsetY, zoomedSection.Size.X * mul, zoomedSection.Size.Y * mul);
                game.DrawColoredRectangle(source2, Color.Pink);
                SpriteSheets.Draw(texture, source2, new Rectangle(zoomedSection.Location, zoomedSection.Size), Color.White);
                if (BaseGame.mouseInput.MousePosition.Intersects(source2))
                {
                    // Dividing by mul turns inset pixels back into texture pixels, offset by the
                    // zoomed section's position.
                    CharacterCustomiser.DrawColorForLocation(game, texture, (BaseGame.mouseInput.MousePosition.Location - source2.Location) / new Point(mul) + zoomedSection.Location);
                }
            }

            if (source.Intersects(BaseGame.mouseInput.MousePosition))
            {
                CharacterCustomiser.DrawColorForLocation(game, texture, (BaseGame.mouseInput.MousePosition.Location - source.Location) / new Point(2));
            }
        }

        internal void CheckMouseZoom(int ScrollOffset)
        {
            var use = new Rectangle(location.X, location.Y + ScrollOffset, location.Width, location.Height);
            if (BaseGame.mouseInput.MousePosition.Intersects(use))
            {
                // The mouse offset is halved because the texture is drawn at double scale.
                zoomedSection.Location = (BaseGame.mouseInput.MousePosition.Location - use.Location) / new Point(2);
                zoomedSection.Size = new Point(64);
            }
        }
    }

}
