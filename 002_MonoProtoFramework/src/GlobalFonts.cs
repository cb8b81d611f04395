/*
 * Holds the program's shared fonts in static fields that any code can read. Each field starts as
 * null until something assigns it, so use the fonts only after content is loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MonoProtoFramework
{
    public static class GlobalFonts
    {
        public static SpriteFont GUIFont;
        public static SpriteFont GUIFont12;
        public static SpriteFont GUIFontSmall;
        public static SpriteFont NumbersFont;
        public static SpriteFont CreepyFont;
        public static SpriteFont FrightenedFont;
        public static SpriteFont HeadingsFont;
        public static SpriteFont LooseFont;
        // These have no font files of their own; BaseGame.LoadContent points them at the fonts
        // above.
        public static SpriteFont EditorFont;
        public static SpriteFont CleanPixelFont;
        public static SpriteFont CleanPixelFontNative;
        public static SpriteFont CleanPixelFontNativeBold;
        public static SpriteFont IntroFont2;
    }
}
