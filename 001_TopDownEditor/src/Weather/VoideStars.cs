/*
 * Draws a drifting starfield backdrop. Update moves every star by the camera movement and by a
 * slowly turning drift, both weighted by the star's depth, and wraps it back into range. Draw
 * renders the stars into a target with a margin and warps that through EffectVoide into a
 * window-sized target. It then draws the result over the camera window, and at higher emission
 * quality it also queues it as an emission sprite. Draw ends the caller's open StaticSpriteBatch
 * and leaves a new one open.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
namespace TopDownEditor.Weather
{
    public class VoideStars
    {
        List<Star> stars;
        RenderTarget2D target;
        RenderTarget2D target2;
        Vector2 lastCamera;
        float angle;

        SpriteFrame frame;

        public VoideStars()
        {
            stars = new List<Star>();

            // Places one star per 64-pixel cell, starting 128 pixels outside each edge, jittered
            // by up to 31 pixels and given a depth from 0.01 to 0.99.
            for (int i = -128; i < BaseGame.CameraWindowRect.Width + 128; i += 64)
            {
                for (int e = -128; e < BaseGame.CameraWindowRect.Height + 128; e += 64)
                {
                    stars.Add(new Star(new Vector2(i + BaseGame.randgenerator.Next(32), e + BaseGame.randgenerator.Next(32)), 0.01f + (BaseGame.randgenerator.Next(99) / 100f)));
                }
            }

            target = new RenderTarget2D(Renderer.StaticGraphicsDevice, ((Texture2D)Renderer.MainTarget).Width + 256, ((Texture2D)Renderer.MainTarget).Height + 256, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            // target2 preserves its contents because it is read again after other targets are
            // bound: once for the on-screen draw and once through frame in the emission pass.
            target2 = new RenderTarget2D(Renderer.StaticGraphicsDevice, ((Texture2D)Renderer.MainTarget).Width, ((Texture2D)Renderer.MainTarget).Height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            frame = new SpriteFrame();
            frame.OverrideTexture = target2;
            frame.SetFrameFullImage();
        }

        public void Update()
        {
            // Drift speed swings between 2 and 4 with a period of about 628 updates, while its
            // angle grows by 0.002 each update.
            Vector2 move = VectorMath.Move(angle, 3f + (float)Math.Sin(BaseGame.UpdateFrames / 100f));
            angle += 0.002f;

            Vector2 cameraMove = BaseGame.camera.MidPoint - lastCamera;

            if (Renderer.NoWarping)
            {
                cameraMove = Vector2.Zero;
                move = Vector2.Zero;
            }

            foreach (var star in stars)
            {
                star.Update(cameraMove, move);
            }

            lastCamera = BaseGame.camera.MidPoint;
        }
        public void Draw()
        {
            // Ending the caller's batch allows the render target to change. The bound targets are
            // saved here and restored once both passes are done.
            Renderer.StaticSpriteBatch.End();
            var data = Renderer.StaticGraphicsDevice.GetRenderTargets();
            Renderer.StaticGraphicsDevice.SetRenderTarget(target);
            Renderer.StaticGraphicsDevice.Clear(Color.Black);
            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearClamp, null, null, null, BaseGame.camera.GetTransformation( 64, 64));

            foreach (var star in stars)
            {
                star.Draw();
            }

            Renderer.StaticSpriteBatch.End();

            Renderer.StaticGraphicsDevice.SetRenderTarget(target2);
            Renderer.StaticGraphicsDevice.Clear(Color.Black);

            Renderer.EffectVoide.Parameters["time"].SetValue(BaseGame.UpdateFrames / 50f);
            // Gives the camera midpoint in units of the first target's size. With NoWarping set,
            // the shader is skipped entirely.
            Renderer.EffectVoide.Parameters["scrollOffset"].SetValue(BaseGame.camera.MidPoint / ((Texture2D)target).Bounds.Size.ToVector2() );
            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, null, null, Renderer.NoWarping ? null : Renderer.EffectVoide);
            // Drawing at -128 crops away the 128-pixel margin of the first target.
            Renderer.StaticSpriteBatch.Draw(target, new Vector2(-128), Color.White);
            Renderer.StaticSpriteBatch.End();

            Renderer.StaticGraphicsDevice.SetRenderTargets(data);


            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, BaseGame.camera._transform);
            Renderer.StaticSpriteBatch.Draw(target2, BaseGame.CameraWindowRect, Color.White);

            if (Renderer.EmissionQuality > 1)
            {
                Renderer.Instance.EmissionSprites.Add(new SpriteFrame.DrawData(frame, new Rectangle(BaseGame.CameraWindowRect.X, BaseGame.CameraWindowRect.Y, BaseGame.CameraWindowRect.Width, BaseGame.CameraWindowRect.Height), Color.White, 0f, Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, null, false, null, false, null ));

                Renderer.Instance.HasAddedActualEmissionSprite = true;
            }
        }

        class Star
        {
            public NewSprite Sprite;
            public float Depth;

            Vector2 position;

            public Star(Vector2 position,float depth)
            {
                string name = "star0";
                // Lower depth picks a higher-numbered sprite: 0.45 gives star3, 0.75 gives star1,
                // and 0.8 or more gives star0.
                if (depth < 0.1f)
                {
                    name = "star5";
                }
                else if (depth < 0.3f)
                {
                    name = "star4";
                }
                else if (depth < 0.5f)
                {
                    name = "star3";
                }
                else if (depth < 0.7f)
                {
                    name = "star2";
                }
                else if (depth < 0.8f)
                {
                    name = "star1";
                }
                Sprite = new NewSprite("Voide", name, 2f);
                this.position = position;
                Depth = depth;
            }

            public void Update(Vector2 cameraMove,Vector2 move)
            {
                // A star of depth 0.01 takes 99.5 percent of the camera movement and one of 0.99
                // takes 50.5 percent, while drift is scaled by a quarter of depth.
                position += cameraMove * (1f - (Depth * 0.5f));
                position += move * Depth * 0.25f;

                // Wraps into the window widened by 128 on each side. Stepping by the whole widened
                // span moves a star that leaves one edge to the opposite edge, even after a large
                // camera jump.
                while (position.X < BaseGame.CameraWindowRect.X - 128)
                {
                    position.X += BaseGame.CameraWindowRect.Width + 256;
                }
                while (position.X > BaseGame.CameraWindowRect.Right + 128)
                {
                    position.X -= BaseGame.CameraWindowRect.Width + 256;
                }
                while (position.Y < BaseGame.CameraWindowRect.Y - 128)
                {
                    position.Y += BaseGame.CameraWindowRect.Height + 256;
                }
                while (position.Y > BaseGame.CameraWindowRect.Bottom + 128)
                {
                    position.Y-= BaseGame.CameraWindowRect.Height + 256;
                }

                Sprite.Update(position);
            }

            public void Draw()
            {
                Sprite.Draw();
            }

        }
    }
}
