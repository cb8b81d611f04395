/*
 * Adds this game's own setup to the BaseGame framework. At initialisation it creates the UI
 * manager, the menu state (which becomes the current state) and a 3D camera. At content load it
 * loads the shader effect. It registers every PNG and JPG in the graphics folder, PNGs in the
 * placeholder folder, and WAV files in the sound folder as assets that reload automatically. When
 * Enable3D is set, each draw prepares the effect and hands 3D drawing to the current game state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class Game1 : BaseGame
    {
        /// <summary>
        /// Loaded in GameSpecificLoadContent; GameSpecificDraw reads its technique and parameters.
        /// </summary>
        public static Effect effect;
        public static Matrix worldMatrix = Matrix.Identity;

        public static RasterizerState rs = new RasterizerState();
        /// <summary>
        /// When false, GameSpecificDraw returns at once and the effect is not touched.
        /// </summary>
        public static bool Enable3D = false;

        protected override void GameSpecificInit()
        {
            // The UI manager is not stored here; only its Game property is set.
            new NewUI.UIManager() { Game = this };
            gameStateMenu = new GameStateMenu(this);
            currentGameState = gameStateMenu;
         
            camera3d = new Camera3D(this);
            camera3d.Initialize();
        }

        protected override void GameSpecificLoadContent()
        {
            effect = Content.Load<Effect>("effects");
        }

        protected override void AddPrototypeSpecificBackgroundTextures()
        {
            // Textures are added in three groups: graphics PNGs, graphics JPGs, then placeholder
            // PNGs. Directory.GetFiles does not guarantee any order within a group.
            string[] textureNames = System.IO.Directory.GetFiles(GraphicsPath, "*.png");
            for (int i = 0; i < textureNames.Length; ++i)
            {
                backgroundtextures.Add(new AutoReloadedTexture2D(textureNames[i]));
            }
            textureNames = System.IO.Directory.GetFiles(GraphicsPath, "*.jpg");
            for (int i = 0; i < textureNames.Length; ++i)
            {
                backgroundtextures.Add(new AutoReloadedTexture2D(textureNames[i]));
            }
            textureNames = System.IO.Directory.GetFiles(PlaceholderGraphicsPath, "*.png");
            for (int i = 0; i < textureNames.Length; ++i)
            {
                backgroundtextures.Add(new AutoReloadedTexture2D(textureNames[i]));
            }
        }


        protected override void AddPrototypeSpecificSoundEffects()
        {
            string[] soundFileNames = System.IO.Directory.GetFiles(SoundPath, "*.wav");
            for (int i = 0; i < soundFileNames.Length; ++i)
            {
                soundeffects.Add(new AutoReloadedSoundEffect(soundFileNames[i]));
            }
        }

        public override void GameSpecificDraw(GameTime gameTime)
        {
            if (!Enable3D)
            {
                return;
            }

            RasterizerState rs = new RasterizerState();
            // With culling off, triangles are drawn whichever way they face.
            rs.CullMode = CullMode.None;
            GraphicsDevice.RasterizerState = rs;

            RasterizerState fillRSModifier = rs;

            GraphicsDevice.RasterizerState = fillRSModifier;

            effect.CurrentTechnique = effect.Techniques["Colored"];
            effect.Parameters["xView"].SetValue(camera3d.View);
            effect.Parameters["xProjection"].SetValue(camera3d.Projection);
            effect.Parameters["xWorld"].SetValue(worldMatrix);

            // Normalising gives about (0.577, -0.577, -0.577), which points down and away along
            // the Z axis.
            Vector3 lightDirection = new Vector3(1.0f, -1 , -1);
            
            lightDirection.Normalize();
            effect.Parameters["xLightDirection"].SetValue(lightDirection);
            effect.Parameters["xAmbient"].SetValue(0.1f);
            effect.Parameters["xEnableLighting"].SetValue(true);

            // Every pass of the Colored technique is applied before the current state draws its 3D
            // content.
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
            }

            currentGameState.Draw3D(gameTime, this);

        }
    }
}
