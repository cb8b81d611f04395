using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    /// <summary>Font and colours of one text style.</summary>
    public class TextStyleInfo
    {
        public SpriteFont Font;
        public Color Inner;
        /// <summary>Outline colour, or null for none.</summary>
        public Color? Outline;
        /// <summary>Drop shadow colour, or null for none.</summary>
        public Color? Shadow;
    }

    /// <summary>
    /// Gives every TextStyleEnum its look. There is no style sheet, so a style's look is read
    /// from the words of its name: size words pick the font (title/heading/big/large → headings,
    /// small/tiny/mini → small), colour words the fill, outline/border words an outline and
    /// shadow words a drop shadow. Anything else is the main font in dark ink.
    /// </summary>
    public static class TextStyles
    {
        static readonly Dictionary<TextStyleEnum, TextStyleInfo> cache = new Dictionary<TextStyleEnum, TextStyleInfo>();

        static readonly Color Ink = new Color(62, 39, 35);

        public static TextStyleInfo Get(TextStyleEnum style)
        {
            TextStyleInfo info;
            if (cache.TryGetValue(style, out info) && info.Font != null) return info;
            info = Build(style.ToString().ToLowerInvariant());
            cache[style] = info;
            return info;
        }

        static bool Has(string name, params string[] words)
        {
            foreach (string word in words) if (name.Contains(word)) return true;
            return false;
        }

        static TextStyleInfo Build(string name)
        {
            TextStyleInfo info = new TextStyleInfo();

            if (Has(name, "small", "tiny", "mini", "micro", "subtle", "_08", "note"))
                info.Font = GlobalFonts.GUIFontSmall;
            else if (Has(name, "title", "tittle", "heading", "header", "headline", "big", "large", "huge", "banner", "font40", "36"))
                info.Font = GlobalFonts.HeadingsFont;
            else
                info.Font = GlobalFonts.GUIFont;
            if (info.Font == null) info.Font = GlobalFonts.GUIFont;

            if (Has(name, "white", "light", "invert", "bloom", "hud", "overlay", "oog", "program", "pixel"))
                info.Inner = Color.White;
            else if (Has(name, "gold", "brass", "yellow", "selected", "highlight", "tangerine"))
                info.Inner = new Color(255, 206, 84);
            else if (Has(name, "red", "error", "bad", "warning", "invalid", "horror"))
                info.Inner = new Color(190, 40, 40);
            else if (Has(name, "blue"))
                info.Inner = new Color(52, 90, 168);
            else if (Has(name, "green", "good"))
                info.Inner = new Color(58, 128, 52);
            else if (Has(name, "gray", "grey", "sepia", "faint", "disabled", "lock"))
                info.Inner = new Color(120, 110, 100);
            else if (Has(name, "black", "dark"))
                info.Inner = Color.Black;
            else
                info.Inner = Ink;

            if (Has(name, "outline", "border", "bordered", "stone"))
                info.Outline = info.Inner == Color.Black || info.Inner == Ink ? Color.White : Color.Black;
            else if (info.Inner == Color.White || Has(name, "gold", "yellow"))
                info.Outline = new Color(40, 24, 20);

            if (Has(name, "shadow"))
                info.Shadow = Color.Black * 0.5f;

            return info;
        }
    }
}
