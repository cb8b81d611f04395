using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    /// <summary>
    /// The glyphs text can show for the mouse and keys, and whether the UI font can draw a string.
    /// </summary>
    public static class TextDraw
    {
        public const string LEFTCLICK = "[LMB]";
        public const string RIGHTCLICK = "[RMB]";
        public const string MIDDLECLICK = "[MMB]";

        public static string GetKeyCode(Keys key)
        {
            return StringCache.GetKeyIcon(key);
        }

        /// <summary>
        /// True when the UI font has every character of text (or the font is not loaded yet).
        /// </summary>
        public static bool HasCharacter(string text)
        {
            SpriteFont font = GlobalFonts.GUIFont;
            if (font == null)
                return true;
            foreach (char c in text)
                if (!font.Characters.Contains(c))
                    return false;
            return true;
        }
    }
}
