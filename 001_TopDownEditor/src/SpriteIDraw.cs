/*
 * Wraps a NewSprite as an IDraw item with its own layer, height, visibility and optional palette
 * swap or additive blend. Draw switches the renderer's sprite batch around the sprite when needed
 * and then restores the normal batch. The other members report address, layer, depth and screen
 * visibility.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
    public class SpriteIDraw : IDraw
    {
        public bool Visible = true;
        public PaletteSwapInstance PaletteSwap;
        public NewSprite sprite;
        public int height;
        public DrawLayer layer;
        public PickupableObject pickupableObject;
        public bool additive;

        /// <summary>
        /// The default sprite is created at scale 2.
        /// </summary>
        public SpriteIDraw()
        {
            this.sprite = new NewSprite(2f);
        }

        public SpriteIDraw(SpriteFrame frame, float scale = 2f)
        {
            this.sprite = new NewSprite(frame);
            this.sprite.SetScale(new Vector2(scale));
        }

        public SpriteIDraw(string group, string name, float scale = 2f)
        {
            this.sprite = new NewSprite(group, name, new float?(scale));
        }

        /// <summary>
        /// The item's pickup entry supplies the sprite index. The sprite is centred so it draws
        /// around its position.
        /// </summary>
        public SpriteIDraw(ItemLookup item)
        {
            this.pickupableObject = LootManager.FullItemLookup[(int)item];
            this.sprite = new NewSprite(this.pickupableObject.spriteIdx, SpriteTypes.Expanded, new float?(2f));
            this.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
        }

        public void Draw(BaseGame game)
        {
            // Nothing is drawn while the item is hidden or has no frame.
            if (!this.Visible || this.sprite.SpriteFrame == null)
                return;
            // Additive blending wins, so when it is on the palette swap is not applied.
            if (this.additive)
                Renderer.RestartSpriteBatch(true, null, BlendState.Additive, true);
            else if (this.PaletteSwap != null && this.PaletteSwap.Active)
                Renderer.RestartSpriteBatch_PaletteSwap(this.PaletteSwap, true);
            this.sprite.Draw();
            // The batch is restarted with the same branch choice as above, so only a batch that
            // was changed gets restored.
            if (this.additive)
                Renderer.RestartSpriteBatch(true, null, null, true);
            else if (this.PaletteSwap != null && this.PaletteSwap.Active)
                Renderer.RestartSpriteBatch(true, null, null, true);
        }

        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return this.PaletteSwap;
        }

        /// <summary>
        /// This does nothing for this type.
        /// </summary>
        public void DrawPartial(BaseGame game, int mistHeight)
        {
        }

        public int GetAddress()
        {
            return this.sprite.Address;
        }

        public int GetLayer()
        {
            return (int)this.layer;
        }

        /// <summary>
        /// This is the draw Y plus height. For example, Y 200 with height 24 gives 224.
        /// </summary>
        public int GetMaxHeight()
        {
            return (int)(double)this.sprite.drawPosition.Y + this.height;
        }

        /// <summary>
        /// Contains needs the whole draw rectangle inside the camera, so a partly visible sprite
        /// counts as off screen.
        /// </summary>
        public bool IsOnScreen()
        {
            return this.Visible && BaseGame.CameraWindowRect.Contains(this.sprite.DrawRect);
        }
    }
}
