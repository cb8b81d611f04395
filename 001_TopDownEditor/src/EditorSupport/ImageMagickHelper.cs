using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    /// <summary>
    /// Writes textures out as image files.
    /// </summary>
    static class ImageMagickHelper
    {
        /// <summary>
        /// Saves the texture as a PNG at path, making its folder if needed. The texture must not be
        /// bound as the render target while it is read back.
        /// </summary>
        public static void SavePNG(Texture2D texture, string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            using (FileStream stream = File.Create(path))
            {
                texture.SaveAsPng(stream, texture.Width, texture.Height);
            }
        }
    }
}
