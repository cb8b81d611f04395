/*
 * Builds a dish display for pie, bread or sandwich. Pie and bread get a back sprite plus a front
 * sprite drawn late, and a sandwich gets a single sprite. The element's width comes from that last
 * sprite. AddChunk collects partial-source sprites, which DrawUnique then draws.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Cooking
{
    class SimplePot : UIElementBase
    {
        private const string SpriteGroup = "UI_Cooking/SimplePot";
        
        public enum Types { Pie, Bread, Sandwich }
        Types type;

        private List<NewSprite> sprites;

        public SimplePot(UIElementBase parent, Point offset, Types type)
            : base(parent, new Rectangle(offset, Point.Zero))
        {
            this.type = type;
            Align(Aligns.Center);

            // Every Types value assigns this, and the width calculation below reads it.
            UISprite spriteBlueprint = null;

            switch (type)
            {
                case Types.Bread:
                    new UISprite(this, SpriteGroup, "bread").Align(Aligns.Center);
                    // DrawLate lets the front sprite draw after the other sprites, so it covers
                    // what is behind it.
                    spriteBlueprint = new UISprite(this, SpriteGroup, "bread_front") { DrawLate = true }.Align(Aligns.Center) as UISprite;
                    break;

                case Types.Sandwich:
                    spriteBlueprint = new UISprite(this, SpriteGroup, "sandwich").Align(Aligns.Center) as UISprite;
                    break;

                case Types.Pie:
                    new UISprite(this, SpriteGroup, "pie").Align(Aligns.Center);
                    spriteBlueprint = new UISprite(this, SpriteGroup, "pie_front") { DrawLate = true }.Align(Aligns.Center) as UISprite;
                    break;
            }

            sprites = new List<NewSprite>(32);

            // For example, a 96-pixel-wide blueprint gives the element a width of 64.
            Offset.Width = spriteBlueprint.Offset.Width - 32;
        }

        protected override void Update()
        {
        }

        public void AddIngredient(PickupableObject ingredient)
        {
        }

        public void AddChunk(string spriteGroup, string spriteName, Rectangle source)
        {
            NewSprite sprite = new NewSprite(spriteGroup, spriteName);
            // Only the given source rectangle of the sprite is shown.
            sprite.SetPartialSource(source);

            sprites.Add(sprite);
            // Placed at twice the element's position.
            sprite.SetPosition(Position.Location.ToVector2() * 2);
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            // Chunks draw in the order they were added, so later chunks draw over earlier ones.
            foreach (NewSprite sprite in sprites)
                sprite.Draw();
        }
    }
}
