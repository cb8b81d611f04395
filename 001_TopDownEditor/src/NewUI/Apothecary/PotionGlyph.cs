/*
 * Animates one potion-colour glyph that rises, slows and fades out while leaving a smoky trail.
 * The constructor picks the sprite and a random spin, then runs Update until Y is 70 or less, so
 * the glyph first appears there with a trail already recorded. Each Update moves and spins the
 * glyph and keeps the last 80 rotation and height samples. Once Y is under 70, Update also redraws
 * the whole trail into a private render target. DrawUnique shows that target through the
 * smoke-wave shader at half height, and ReadyToCloseB disposes it.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Apothecary
{
    class PotionGlyph : UIElementBase
    {
        /// <summary>
        /// Offscreen canvas of 128 by 256 times Scale that Update paints the trail into and
        /// DrawUnique displays.
        /// </summary>
        RenderTarget2D renderTarget;
        float rotate;
        /// <summary>
        /// Inverse opacity: drawn colours are multiplied by (1 - fade). A fade of 0.9 means 10%
        /// visible, and the glyph is destroyed once fade reaches 0.99.
        /// </summary>
        float fade;
        /// <summary>
        /// Vertical pixels moved per update; negative means rising.
        /// </summary>
        float velocity;

        float rotateMultiplier;
        int frames;
        PotionIngredient.PotionColors color;
        NewSprite sprite;
        Vector2 offset;
        /// <summary>
        /// Trail samples, oldest first: X is the rotation, Y the height and Z the fade at that
        /// update.
        /// </summary>
        List<Vector3> rotationHistory;

        public PotionGlyph(UIElementBase parent, PotionIngredient.PotionColors color, float intensity, Point offset)
            : base(parent, new Rectangle(offset, Point.Zero), false)
        {
            this.color = color;
            renderTarget = new RenderTarget2D(Renderer.StaticGraphicsDevice, 128 * Scale.X, 256 * Scale.Y);

            switch (color)
            {
                case PotionIngredient.PotionColors.Black:
                    sprite = new NewSprite("UI_Apothecary", "potion_glyph_black");
                    break;

                case PotionIngredient.PotionColors.White:
                    sprite = new NewSprite("UI_Apothecary", "potion_glyph_white");
                    break;

                case PotionIngredient.PotionColors.Red:
                    sprite = new NewSprite("UI_Apothecary", "potion_glyph_red");
                    break;

                case PotionIngredient.PotionColors.Green:
                    sprite = new NewSprite("UI_Apothecary", "potion_glyph_green");
                    break;

                case PotionIngredient.PotionColors.Blue:
                    sprite = new NewSprite("UI_Apothecary", "potion_glyph_blue");
                    break;

                case PotionIngredient.PotionColors.Yellow:
                    sprite = new NewSprite("UI_Apothecary", "potion_glyph_yellow");
                    break;

                case PotionIngredient.PotionColors.Purple:
                    sprite = new NewSprite("UI_Apothecary", "potion_glyph_purple");
                    break;

                case PotionIngredient.PotionColors.Orange:
                    sprite = new NewSprite("UI_Apothecary", "potion_glyph_orange");
                    break;
            }

            // Spin pivot at (64, 64) in sprite pixels.
            sprite.Origin = new Vector2(64);

            this.offset = offset.ToVector2();

            // Higher intensity rises faster; intensity 2 gives -1.45 per update.
            velocity = -(1.2f + 0.125f * intensity);
            fade = 0.9f;
            // Random starting angle in steps of 1% of a full turn.
            rotate = BaseGame.randgenerator.Next(100) / 100f * MathHelper.TwoPi;
            
            // Spin per unit of speed is 0.01 to 0.049 before the divide, so 0.0025 to 0.01225
            // times intensity after it, with a random sign choosing the direction.
            rotateMultiplier = 0.01f + BaseGame.randgenerator.Next(40) * 0.001f;
            rotateMultiplier /= 4;
            rotateMultiplier *= intensity;

            if (BaseGame.randgenerator.Next(2) == 0)
            {
                rotateMultiplier *= -1;
            }

            rotationHistory = new List<Vector3>(32);

            // Fast-forwards the rise and fills the trail history. Nothing is painted while Y is
            // above 70, and with a starting Y of 70 or less the loop does not run.
            while (this.offset.Y > 70)
            {
                Update();
            }

            SoundManager.PlaySound("ApothecaryGlyph");
        }
        
        protected override CloseStates ReadyToCloseB()
        {
			// Frees the canvas. Update checks IsDisposed, so later updates stop painting and stop
			// slowing the glyph.
			renderTarget?.Dispose();
            return CloseStates.ClosedFirst;
        }
        
        protected override void Update()
		{
            frames++;
            
			offset.Y += velocity;
            // Spin is tied to speed, so it slows as the rise slows.
            rotate += velocity * rotateMultiplier;

            Offset.Location = offset.ToPoint();

            // Once the rise has slowed past -0.6, fade moves 7% of the way toward 1 on each
            // update, fading the glyph out. Before that, once Y is under 70, fade moves 10% toward
            // 0, fading the glyph in.
            if (velocity > -0.6f)
            {
                fade += (1 - fade) * 0.07f;
            }
            else if (offset.Y < 70)
            {
                fade += (0 - fade) * 0.1f;
            }

            fade = MathHelper.Clamp(fade, 0, 1);

            if (fade >= 0.99f)
            {
                Destroy();
            }

            int trailLength = 80;

            // The newest sample is appended and the oldest is dropped past 80, so once the history
            // is full, index 79 is always the newest.
            rotationHistory.Add(new Vector3(rotate, offset.Y, fade));
            if (rotationHistory.Count > trailLength)
            {
                rotationHistory.RemoveAt(0);
            }

            if (offset.Y < 70)
            {
                if (renderTarget?.IsDisposed == false)
                {
                    // Deceleration happens only under the line; starting from -1.45, it takes
                    // about 85 updates to pass -0.6 and begin fading out.
                    velocity += 0.01f;
                
                    // The trail is redrawn from scratch into the cleared canvas on every update,
                    // and the device target is set back to null at the end.
                    Renderer.StaticGraphicsDevice.SetRenderTarget(renderTarget);
                    Renderer.StaticGraphicsDevice.Clear(Color.Transparent);

                    Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

                    // Blend weight toward redColor grows by 0.02 per frame after frame 90 and is
                    // capped at 0.75, which is reached at frame 128. Before frame 90 it is
                    // negative.
                    float redness = Math.Min((frames - 90) * 0.02f, 0.75f);
                    Color redColor = Color.White;

                    // Black glyphs blend toward black instead of white, at twice the weight.
                    if (color == PotionIngredient.PotionColors.Black)
                    {
                        redColor = Color.Black;
                        redness *= 2;
                    }

                    Color blackStreakColor = Color.Lerp(PotionIngredient.PotionColorToColor(color), redColor, redness);

                    // Starts at 1, so index 0, the oldest sample, is never drawn.
                    for (int i = 1; i < rotationHistory.Count; i++)
                    {
                        sprite.Rotation = rotationHistory[i].X;

                        // The newest sample (only when the history is full) is drawn at the
                        // glyph's full opacity. The others get at most a quarter of it, older ones
                        // dimmer; for example, i = 40 gives 0.125 of (1 - fade).
                        if (i == trailLength - 1)
                        {
                            sprite.Color = blackStreakColor * (1 - fade);
                        }
                        else
                        {
                            float newFade = ((float)i / trailLength) * (1 - fade) * 0.25f;
                            // Lerp weight 1.5 - i/80 shifts older samples toward the pure potion
                            // colour and newer ones toward the streak colour.
                            sprite.Color = Color.Lerp(blackStreakColor * newFade, PotionIngredient.PotionColorToColor(color) * newFade, 1.5f - (float)i / trailLength);
                        }

                        // Only every other sample is drawn, plus the newest one.
                        if (i == trailLength - 1 || i % 2 == 0)
                        {
                            // Each sample is placed by how far below the current height it was,
                            // doubled because DrawUnique squashes the canvas to half height. For
                            // example, a sample 10 pixels lower lands 20 canvas pixels below
                            // centre.
                            sprite.Draw(new Point(renderTarget.Width / 2, renderTarget.Height / 2 + (int)((rotationHistory[i].Y - Offset.Location.Y) * 2)));
                        }
                    }

                    Renderer.StaticSpriteBatch.End();

                    Renderer.StaticGraphicsDevice.SetRenderTarget(null);
                }
            }
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            if (renderTarget == null) return;

            // The shader is applied only through a fresh Begin, so the batch in progress is ended
            // first and reopened without the effect after this draw.
            game.renderer.SpriteBatch.End();

            // time drives the wave animation, while textureSize and source describe the whole
            // canvas.
            Renderer.EffectSmokeWave.Parameters["time"].SetValue(frames * 0.1f);
            Renderer.EffectSmokeWave.Parameters["textureSize"].SetValue(new Vector2(renderTarget.Width, renderTarget.Height));
            Renderer.EffectSmokeWave.Parameters["source"].SetValue(new Vector4(0, 0, renderTarget.Width, renderTarget.Height));

            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, Renderer.EffectSmokeWave);
            // Drawn centred on the element with a vertical scale of 0.5.
            game.renderer.SpriteBatch.Draw(renderTarget, ScaledPosition.Location.ToVector2(), null, Color.White, 0, new Vector2(renderTarget.Width / 2, renderTarget.Height / 2), new Vector2(1, 0.5f), SpriteEffects.None, 0);

            game.renderer.SpriteBatch.End();

            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);
        }
    }
}
