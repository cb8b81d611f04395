using System;
using System.IO;

namespace MonoProtoFramework
{
    /// <summary>
    /// The framework's own test program: BaseGame, starting on TestGameStateMenu, with the
    /// textures found in GraphicsPath and the sprite list in DataPath for the sprite-list editor.
    /// </summary>
    public class TestGame : BaseGame
    {
        protected override void AddPrototypeSpecificBackgroundTextures()
        {
            string[] textureNames = Directory.GetFiles(GraphicsPath, "*.png");
            Array.Sort(textureNames);
            foreach (string textureName in textureNames)
                backgroundtextures.Add(new AutoReloadedTexture2D(textureName));
        }

        protected override void GameSpecificLoadContent()
        {
            allSprites = SpriteList.LoadList(Path.Combine(DataPath, "AllSpritesList"));
            allSprites.Setup();
            AddSpriteList(allSprites);
        }
    }
}
