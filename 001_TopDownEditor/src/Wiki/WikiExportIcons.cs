/*
 * Writes PNG icons for the wiki. Every item in LootManager.EAItems is cut from its background
 * texture, and every ItemTrait that has a trait sprite is drawn from its UI sprite, each at normal
 * and double size. Each image is drawn into a new render target with a transparent clear and point
 * sampling, then the target is unbound, saved under ..\WikiExport\Icons and disposed. Files with
 * the same name are overwritten, and the folders must already exist or File.Create throws.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor.Wiki
{
    public static class WikiExportIcons
    {
        public static void Export()
        {
            SpriteBatch sb = BaseGame.gameInstance.renderer.SpriteBatch;

            foreach (var item in LootManager.EAItems)
            {
                var sprite = BaseGame.allSprites.GetExpandedSprite(item.spriteIdx);
                var textureIndex = BaseGame.GetSpriteTexture(sprite);
                // Items whose sprite maps to no loaded texture, or to a null texture, are skipped
                // with no file written.
                if (textureIndex >= 0 && textureIndex < BaseGame.backgroundtextures.Count)
                {
                    var tex = BaseGame.backgroundtextures[BaseGame.GetSpriteTexture(sprite)].Texture;
                    Rectangle srcRect = new Rectangle(sprite.sourceLoc, sprite.sourceSize);
                    if (tex != null)
                    {
                        // The target matches the source rectangle exactly, so the icon keeps the
                        // sprite's native pixels.
                        RenderTarget2D rt = new RenderTarget2D(BaseGame.graphics.GraphicsDevice, srcRect.Width, srcRect.Height);

                        sb.GraphicsDevice.SetRenderTarget(rt);
                        sb.GraphicsDevice.Clear(Color.Transparent);
                        // PointClamp keeps pixel edges hard, which matters most for the doubled
                        // copy.
                        sb.Begin(SpriteSortMode.Deferred, blendState: null, samplerState: SamplerState.PointClamp);
                        sb.Draw(tex, new Rectangle(Point.Zero, srcRect.Size), srcRect, Color.White);
                        sb.End();

                        // Unbinding before SaveAsPng sends drawing back to the back buffer and
                        // releases the target for reading.
                        sb.GraphicsDevice.SetRenderTarget(null);

                        using (FileStream fs = File.Create($"..\\WikiExport\\Icons\\Items\\{item.UniqueID}.png"))
                            rt.SaveAsPng(fs, rt.Width, rt.Height);
                        rt.Dispose();


                        // Second pass at twice the source size, e.g. a 16x16 icon is saved as
                        // 32x32 with each pixel doubled.
                        rt = new RenderTarget2D(BaseGame.graphics.GraphicsDevice, srcRect.Width * 2, srcRect.Height * 2);

                        sb.GraphicsDevice.SetRenderTarget(rt);
                        sb.GraphicsDevice.Clear(Color.Transparent);
                        sb.Begin(SpriteSortMode.Deferred, blendState: null, samplerState: SamplerState.PointClamp);
                        sb.Draw(tex, new Rectangle(Point.Zero, srcRect.Size * new Point(2)), srcRect, Color.White);
                        sb.End();

                        sb.GraphicsDevice.SetRenderTarget(null);

                        using (FileStream fs = File.Create($"..\\WikiExport\\Icons\\Items\\{item.UniqueID}_x2.png"))
                            rt.SaveAsPng(fs, rt.Width, rt.Height);
                        rt.Dispose();
                    }
                }
            }


            foreach (var item in (ItemTrait[])Enum.GetValues(typeof(ItemTrait)))
            {
                // Traits without an entry in TraitSprites produce no files.
                if (NPCOverheadManager.TraitSprites.TryGetValue(item, out string sprName))
                {
                    NewSprite sprNew = new NewSprite("UI/NPCOverlay/TraitIcons", sprName, 1);
                    NewSprite sprNewX2 = new NewSprite("UI/NPCOverlay/TraitIcons", sprName, 2);
                    // The normal-size target is half the scale-1 sprite's DrawRect, while the _x2
                    // target uses the full DrawRect of the scale-2 sprite.
                    RenderTarget2D rt = new RenderTarget2D(BaseGame.graphics.GraphicsDevice, sprNew.DrawRect.Width/2, sprNew.DrawRect.Height/2);

                    sb.GraphicsDevice.SetRenderTarget(rt);
                    sb.GraphicsDevice.Clear(Color.Transparent);
                    sb.Begin(SpriteSortMode.Deferred, blendState: null, samplerState: SamplerState.PointClamp);
                    sprNew.Draw();
                    sb.End();

                    sb.GraphicsDevice.SetRenderTarget(null);

                    using (FileStream fs = File.Create($"..\\WikiExport\\Icons\\Traits\\{item}.png"))
                        rt.SaveAsPng(fs, rt.Width, rt.Height);
                    rt.Dispose();





                    rt = new RenderTarget2D(BaseGame.graphics.GraphicsDevice, sprNewX2.DrawRect.Width, sprNewX2.DrawRect.Height);

                    sb.GraphicsDevice.SetRenderTarget(rt);
                    sb.GraphicsDevice.Clear(Color.Transparent);
                    sb.Begin(SpriteSortMode.Deferred, blendState: null, samplerState: SamplerState.PointClamp);
                    sprNewX2.Draw();
                    sb.End();

                    sb.GraphicsDevice.SetRenderTarget(null);

                    using (FileStream fs = File.Create($"..\\WikiExport\\Icons\\Traits\\{item}_x2.png"))
                        rt.SaveAsPng(fs, rt.Width, rt.Height);
                    rt.Dispose();
                }
            }
        }
    }
}
