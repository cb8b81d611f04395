/*
 * Loads each effect the programs use through MonoGame's ContentManager and checks the pass counts,
 * array lengths and parameter names the game code relies on. Missing parameters give null from the
 * Parameters indexer, so the SetValue calls fail with a NullReferenceException. MonoGame's
 * SetValue throws InvalidCastException when the value's type does not match the declared one, so
 * these calls also check the declared types. The sprite effects are only checked for the presence
 * of their parameters.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The effects the programs load, read by MonoGame's ContentManager from the .xnb files the
    /// stand-in effect compiler writes, with the techniques and parameters the code sets.
    /// </summary>
    [Collection("Games")]
    public class EffectTests
    {
        private class DeviceGame : Game
        {
            /// <summary>
            /// Creating the GraphicsDeviceManager registers it in the game's services, which is
            /// where ContentManager later finds the graphics device; the instance need not be kept.
            /// </summary>
            public DeviceGame() { new GraphicsDeviceManager(this); }
        }

        [Fact]
        public void EffectsLoadWithTheTechniquesAndParametersTheCodeUses()
        {
            using (DeviceGame game = new DeviceGame())
            {
                // One frame initialises the game and creates the GraphicsDevice, which effects
                // need before they can be loaded.
                game.RunOneFrame();
                ContentManager content = new ContentManager(game.Services, Path.Combine(AppContext.BaseDirectory, "Content"));

                Effect light = content.Load<Effect>("lighteffect");
                Assert.Equal(2, light.Techniques["Technique1"].Passes.Count);
                light.Parameters["lightMask"].SetValue(new Texture2D(game.GraphicsDevice, 1, 1));
                // Elements.Count is the array length declared in the shader, so the arrays passed
                // below have exactly the 15 elements asserted here.
                int samples = light.Parameters["SampleWeights"].Elements.Count;
                Assert.Equal(15, samples);
                light.Parameters["SampleWeights"].SetValue(new float[samples]);
                light.Parameters["SampleOffsets"].SetValue(new Vector2[samples]);

                Effect effects = content.Load<Effect>("effects");
                Assert.NotNull(effects.Techniques["Colored"]);
                foreach (string matrix in new[] { "xView", "xProjection", "xWorld" })
                    effects.Parameters[matrix].SetValue(Matrix.Identity);
                effects.Parameters["xLightDirection"].SetValue(Vector3.Down);
                effects.Parameters["xAmbient"].SetValue(0.1f);
                effects.Parameters["xEnableLighting"].SetValue(true);

                // A float value, so a parameter declared with another type would throw here.
                content.Load<Effect>("creameffect").Parameters["pixel"].SetValue(1f / 128f);

                // The Renderer's sprite effects (Effects/NAME) and the parameters the game sets on them.
                string[][] spriteEffects = { new[] { "Water", "colourMode" }, new[] { "Portal", "value", "bottomLeft", "bottomRight", "time", "bigPortal", "OtherTexture" },
                    new[] { "Rainbow", "RainbowTexture", "Resolution", "Time", "ScrollOffset" }, new[] { "SmokeWave", "time", "textureSize", "source" },
                    new[] { "Voide", "time", "scrollOffset" }, new[] { "WaveTail", "time" }, new[] { "Grayscale" } };
                // Only each parameter's existence is asserted here; its type is not exercised.
                foreach (string[] names in spriteEffects)
                {
                    Effect effect = content.Load<Effect>("Effects/" + names[0]);
                    for (int i = 1; i < names.Length; i++)
                        Assert.NotNull(effect.Parameters[names[i]]);
                }

                // Unloading disposes the loaded effects while the graphics device still exists,
                // before the using block disposes the game.
                content.Unload();
            }
        }
    }
}
