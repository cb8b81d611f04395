/*
 * Grows a portal sprite upward from a fixed bottom edge and renders it in two off-screen passes.
 * Update first sweeps the static pool of render targets shared by every portal. While active, it
 * grows the rectangle, draws the raw sprite into render and filters that through EffectPortal into
 * render2. Draw then shows render2 at scale 2 and queues it as an emission sprite, so nothing
 * appears until Update has created the targets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;


namespace TopDownEditor
{
    public class Component_Portal
    {
        private RenderTarget2D render;
        private RenderTarget2D render2;

        bool bigPortal;
        Rectangle portal;
        PortalExtras _extras;

        /// <summary>
        /// Fraction of the full height grown so far, from 0 to 1; for example 48 of 96 gives 0.5,
        /// which is passed to the shader as value.
        /// </summary>
        float Value => portal.Height / fullHeight;

        /// <summary>
        /// Shared by all portals: maps each render target to the UpdateFrames count when it was
        /// last used, so the sweep can free targets left idle for more than 500 frames.
        /// </summary>
        static Dictionary<RenderTarget2D,int> AllTargets = new Dictionary<RenderTarget2D, int>();

        float fullHeight = 0;

        MonoProtoFramework.NewSprites.SpriteFrame spriteFrame;
        public Component_Portal(Rectangle loc, PortalExtras extras,bool bigPortal,int? overrideHeight = null)
        {
            this.bigPortal = bigPortal;
            this.fullHeight = overrideHeight ?? (extras == PortalExtras.NONE ? 96 : 112);
            this._extras = extras;
            this.portal = loc;
            // The portal starts with zero height on the bottom edge of loc and grows upward from
            // there.
            this.portal.Y = loc.Bottom;
            // Position and width are rounded down to even numbers because the targets are half
            // size and drawn back at scale 2; a width of 75 becomes 74, giving a 37 pixel target.
            portal.X = (portal.X / 2) * 2;
            portal.Y = (portal.Y / 2) * 2;
            portal.Width = (portal.Width / 2) * 2;


            if(extras == PortalExtras.NONE)
            {
                portal.Y -= 30;
            }

            this.portal.Height = 0;
        }
        public void Draw(BaseGame game)
        {
            if (render != null)
            {
                // r is a drawing copy, so the Y shifts move only the on-screen image, not the
                // growing rectangle.
                Rectangle r = portal;
                if (_extras == PortalExtras.NONE)
                {
                    r.Y += 20;
                }
                else
                {
                    r.Y += 10;
                }
                // The origin is the target's bottom-left corner, so at scale 2 the image's bottom
                // sits on r.Bottom and it extends up and right from r.X.
                Renderer.StaticSpriteBatch.Draw(render2, new Vector2(r.X, r.Bottom), null, Color.White, 0, new Vector2(0, render.Height), 2, SpriteEffects.None, 0);


                for (int i = 0; i < 2; i++)
                {


                    var d = new MonoProtoFramework.NewSprites.SpriteFrame.DrawData(spriteFrame, r, Color.White, 0, Vector2.Zero, SpriteEffects.None);
                    Renderer.Instance.EmissionSprites.Add(d);

                }
                Renderer.Instance.HasAddedActualEmissionSprite = true;
            }

            
        }
        public void Update(bool active)
        {
            // The sweep runs even when inactive, and an inactive portal does not refresh its
            // timestamps, so its targets are freed after 500 idle frames and rebuilt below once it
            // is active again.
            DisposeOfUnusedTargets();
            if (!active)
            {
                return;
            }
            // Grows one pixel per active update while moving Y up one, keeping the bottom fixed; a
            // 96 tall portal takes 96 updates to form, shaking the camera while it is on screen.
            if (portal.Height < fullHeight)
            {
                portal.Height++;
                portal.Y--;
                
                if(BaseGame.CameraWindowRect.Intersects((this.portal)))
                {
                    BaseGame.camera.Shake(1);
                }
            }


            // Targets are half the final size; spriteFrame wraps render2 so the emission pass
            // draws the shader output.
            if (render == null || render.IsDisposed)
            {
                render = new RenderTarget2D(Renderer.StaticGraphicsDevice, portal.Width/2, (int)fullHeight/2, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

                render2 = new RenderTarget2D(Renderer.StaticGraphicsDevice, portal.Width/2, (int)fullHeight/2, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                AllTargets.Add(render, BaseGame.UpdateFrames);
                AllTargets.Add(render2, BaseGame.UpdateFrames);

                this.spriteFrame = new MonoProtoFramework.NewSprites.SpriteFrame();
                this.spriteFrame.OverrideTexture = render2;
                this.spriteFrame.SetFrameFullImage();
            }
            // Refreshing the timestamps on each active update keeps the sweep from freeing targets
            // in use.
            AllTargets[render] = BaseGame.UpdateFrames;
            AllTargets[render2] = BaseGame.UpdateFrames;

            Renderer.StaticGraphicsDevice.SetRenderTarget(render);
            Renderer.StaticGraphicsDevice.Clear(Color.Transparent);
            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);

            var f = MonoProtoFramework.NewSprites.SpriteSheets.GetSpriteFrame("Effects", "portal");
            if (_extras == PortalExtras.NONE)
            {
                // The sprite is anchored by its bottom-left corner on the target's bottom edge;
                // parts taller or wider than the target fall outside it.
                f?.Draw(new Vector2(0, render.Height), Renderer.StaticSpriteBatch, Color.White, 0, new Vector2(0, f.SourceSize.Y), Vector2.One, SpriteEffects.None);
            }
            else if (_extras == PortalExtras.BOTTOM_RIGHT)
            {
                // Flipped horizontally, with the origin shifted by the sprite width minus the
                // target width; any other extras value does the same with the rectangular sprite.
                f?.Draw(new Vector2(0, render.Height), Renderer.StaticSpriteBatch, Color.White, 0, new Vector2(f.SourceSize.X - render.Width, f.SourceSize.Y), Vector2.One, SpriteEffects.FlipHorizontally);
            }
            else
            {
                f = MonoProtoFramework.NewSprites.SpriteSheets.GetSpriteFrame("Effects", "portal_rect");
                f?.Draw(new Vector2(0, render.Height), Renderer.StaticSpriteBatch, Color.White, 0, new Vector2(f.SourceSize.X - render.Width, f.SourceSize.Y), Vector2.One, SpriteEffects.FlipHorizontally);

            }
            Renderer.StaticSpriteBatch.End();

            // Second pass: render is drawn through EffectPortal into render2, with the growth
            // fraction, side flags, frame count as time and a dissolve texture as inputs.
            Renderer.StaticGraphicsDevice.SetRenderTarget(render2);
            Renderer.StaticGraphicsDevice.Clear(Color.Transparent);

            Renderer.EffectPortal.Parameters["value"].SetValue(this.Value);

            Renderer.EffectPortal.Parameters["bottomLeft"].SetValue(_extras == PortalExtras.BOTTOM_LEFT);
            Renderer.EffectPortal.Parameters["bottomRight"].SetValue(_extras == PortalExtras.BOTTOM_RIGHT);

            Renderer.EffectPortal.Parameters["time"].SetValue((float)BaseGame.UpdateFrames);
            Renderer.EffectPortal.Parameters["bigPortal"].SetValue(this.bigPortal);
            Renderer.EffectPortal.Parameters["OtherTexture"].SetValue(MonoProtoFramework.NewSprites.SpriteSheets.GetSpriteFrame("FullScreens", "Dissolve64").Texture);

            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, Renderer.EffectPortal);

            Renderer.StaticSpriteBatch.Draw(render, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            Renderer.StaticSpriteBatch.End();
        }

        internal void InstaForm()
        {
            // Completes growth at once; Y moves up by the full height so the bottom edge stays
            // where the constructor put it.
            this.portal.Height = (int)this.fullHeight;
            this.portal.Y -= (int)fullHeight;
        }

        private void DisposeOfUnusedTargets()
        {
            RenderTarget2D r = null;
            // Disposes each target idle for more than 500 frames; removal waits until after the
            // loop because a dictionary can't change while enumerated, and r, the last one
            // disposed, is removed.
            foreach(var f in AllTargets)
            {
                if(!f.Key.IsDisposed && System.Math.Abs(f.Value-BaseGame.UpdateFrames)>500)
                {
                    r = f.Key;
                    f.Key.Dispose();
                }
            }
            if(r!=null)
            {
                AllTargets.Remove(r);
            }
        }
    }




}
