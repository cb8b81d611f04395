using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    /// <summary>
    /// Switch from using a full style sheet that's indexed by using a string method. This should be a little bit of a faster access.
    /// </summary>
    public enum OutlineStyleEnum
    {
        /// <summary>
        /// Black Text, White Outline
        /// </summary>
        BLACK_WHITE,
        /// <summary>
        /// White Text, Black Outline
        /// </summary>
        WHITE_BLACK,
        /// <summary>
        /// Gold Text, Black Outline
        /// </summary>
        GOLD_BLACK,
        /// <summary>
        /// Dark Green Text, Black Outline
        /// </summary>
        DARKGREEN_BLACK,
        /// <summary>
        /// Dark Red Text, White Outline
        /// </summary>
        DARKRED_WHITE,
        /// <summary>
        /// Green Text, Black Outline
        /// </summary>
        GREEN_BLACK,
        /// <summary>
        /// Yellow Text, Black Outline
        /// </summary>
        YELLOW_BLACK,
        /// <summary>
        /// Blue Text, Black Outline
        /// </summary>
        BLUE_BLACK
    }

    /// <summary>
    /// Style lists are read by position: OutlineStyles is indexed by OutlineStyleEnum, and
    /// NormalStyles by plain index.
    /// </summary>
    public class TextStyleManager
    {
        public static List<TextStyle> OutlineStyles = new List<TextStyle>();
        public static List<TextStyle> NormalStyles = new List<TextStyle>();

        // Colours of the UI windows' text: the plain ones sit on the window's light paper, the
        // light ones on its dark panels.
        public static Color COLOR_UI_BASE = new Color(74, 35, 14);
        public static Color COLOR_UI_GOLD = new Color(230, 180, 60);
        public static Color COLOR_UI_GREEN = new Color(58, 118, 36);
        public static Color COLOR_UI_GREEN_LIGHT = new Color(140, 210, 100);
        public static Color COLOR_UI_RED = new Color(160, 40, 30);
        public static Color COLOR_UI_RED_LIGHT = new Color(240, 110, 90);

        public enum SpecialColors
        {
            Base,
            Gold,
            Green,
            Red
        }

        public static Color GetColor(SpecialColors color)
        {
            switch (color)
            {
                case SpecialColors.Gold:
                    return COLOR_UI_GOLD;
                case SpecialColors.Green:
                    return COLOR_UI_GREEN;
                case SpecialColors.Red:
                    return COLOR_UI_RED;
                default:
                    return COLOR_UI_BASE;
            }
        }

        /// <summary>
        /// Each call appends to the lists, so it must run only once or the indices shift past the
        /// original set.
        /// </summary>
        public static void LoadStyles()
        {
            // The order must match OutlineStyleEnum exactly. BLACK_WHITE is 0 and BLUE_BLACK is 7.
            // Inserting or reordering here changes the colours every enum value gives.
            OutlineStyles.Add(new TextStyle(Color.Black, Color.White));
            OutlineStyles.Add(new TextStyle(Color.White, Color.Black));
            OutlineStyles.Add(new TextStyle(Color.Gold, Color.Black));
            OutlineStyles.Add(new TextStyle(Color.DarkGreen, Color.Black));
            OutlineStyles.Add(new TextStyle(Color.DarkRed, Color.White));
            OutlineStyles.Add(new TextStyle(Color.Green, Color.Black));
            OutlineStyles.Add(new TextStyle(Color.Yellow, Color.Black));
            OutlineStyles.Add(new TextStyle(Color.Blue, Color.Black));

            // Normal styles have the same inner and outer colour. Index 0 is white, 1 is black and
            // 2 is red.
            NormalStyles.Add(new TextStyle(Color.White));
            NormalStyles.Add(new TextStyle(Color.Black));
            NormalStyles.Add(new TextStyle(Color.Red));
        }
    }

    public class TextStyle
    {
        public Color Inner;
        public Color Outer;
        /// <summary>
        /// The font the style draws in; null for the GUI font.
        /// </summary>
        public SpriteFont Font;

        public void SetFont(SpriteFont font)
        {
            Font = font;
        }

        /// <summary>
        /// A single colour is used for both fill and outline, so text drawn with an outline pass
        /// looks unoutlined.
        /// </summary>
        public TextStyle(Color _inner)
        {
            Inner = _inner;
            Outer = _inner;
        }

        public TextStyle(Color _inner, Color _outer)
        {
            Inner = _inner;
            Outer = _outer;
        }
    }
}
