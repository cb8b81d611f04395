using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
    /// <summary>Shapes of screen the older screens are laid out for.</summary>
    public enum Ratio { R16_9, R4_3 }

    /// <summary>Which point of the game window a setting's offset is measured from.</summary>
    public enum UIAnchor { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    /// <summary>
    /// A named place on the screen of the older screens (kept by UIPositionManager): an offset from
    /// an anchor of the game window, with an optional sprite and text it can draw there.
    /// </summary>
    public class UIElementSetting
    {
        public string Name;
        public UIAnchor Anchor = UIAnchor.Center;
        public Point Offset;
        public string Text;
        /// <summary>Sprite of the game's sprite list drawn at the place (-1 for none).</summary>
        public int Sprite = -1;
        public TextStyleEnum Style = TextStyleEnum.Default;

        public UIElementSetting(string name)
        {
            Name = name;
            Text = DefaultText(name);
        }

        /// <summary>The last word of the name, as the text until a screen sets one.</summary>
        static string DefaultText(string name)
        {
            int split = name.LastIndexOf('_');
            return split >= 0 && split < name.Length - 1 ? name.Substring(split + 1) : name;
        }

        public Point OnScreenPosition { get { return UIPositionManager.AnchorPoint(Anchor) + Offset; } }

        /// <summary>Screen rectangle it takes (for the position editor).</summary>
        public virtual Rectangle Bounds { get { return new Rectangle(OnScreenPosition, new Point(64, 24)); } }

        /// <summary>Draws its sprite and text at its place.</summary>
        public virtual void Draw(BaseGame game)
        {
            Point at = OnScreenPosition;
            if (Sprite >= 0) at.X += UI_Helpers.DrawSprite(game, Sprite, at).X;
            if (!string.IsNullOrEmpty(Text))
            {
                TextStyleInfo style = TextStyles.Get(Style);
                if (style.Font != null) game.DrawString(Text, at.ToVector2(), style.Inner, style.Font);
            }
        }
    }

    /// <summary>A named rectangle on the screen: a place and a size.</summary>
    public class UIElementRectangleSetting : UIElementSetting
    {
        public Point Size = new Point(200, 40);

        public UIElementRectangleSetting(string name) : base(name) { }

        public Rectangle OnScreenRect { get { return new Rectangle(OnScreenPosition, Size); } }
        public override Rectangle Bounds { get { return OnScreenRect; } }

        /// <summary>Fills the rectangle dimly, with its sprite and text on it.</summary>
        public override void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(OnScreenRect, Color.Black * 0.5f);
            base.Draw(game);
        }
    }

    /// <summary>A named control hint on the screen: its text next to the key or pad button.</summary>
    public class UIElementControlHint : UIElementSetting
    {
        public UIElementControlHint(string name) : base(name) { }

        /// <summary>Draws the hint (the pad button's sprite while a pad is used, else the key); true when the mouse is over it.</summary>
        public bool Draw(BaseGame game, int buttonSprite, Keys key, Buttons button)
        {
            return Draw(game, buttonSprite, key.ToString(), button);
        }

        public bool Draw(BaseGame game, int buttonSprite, string key, Buttons button)
        {
            Sprite sprite = NewUI.UIManagerBase.GamepadDisplayMode && BaseGame.allSprites != null ? BaseGame.allSprites.GetExpandedSprite(buttonSprite) : null;
            if (sprite != null) return UI_Helpers.DrawControlIndicatorIsMouseOver(game, sprite, Text, OnScreenPosition);
            return UI_Helpers.DrawControlIndicatorIsMouseOver(game, key, Text, OnScreenPosition);
        }
    }
}
