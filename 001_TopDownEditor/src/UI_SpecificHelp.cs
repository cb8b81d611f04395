/*
 * Turns abstract inputs into sprite indices for on-screen control hints and draws those hints. A
 * gamepad face button's sprite is a per-style base chosen by ConfigSetup.GamepadStyle plus a fixed
 * offset for that button. Mouse hints pick the left or right click sprite according to
 * ConfigSetup.IsLeftPrimary, and the blinking ones swap to a neutral sprite by
 * GameStatePlayGame.Counter. The DrawControlHint overloads take the keyboard key and gamepad
 * button either from GameStatePlayGame.keybindings or from the caller, then pass the resolved
 * sprite to the hint's own Draw.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{
    internal class UI_SpecificHelp 
    {
        /// <summary>
        /// Sprites returned for the mouse hints: a left-click state, a right-click state and a
        /// neutral state.
        /// </summary>
        private static int MOUSE_LEFT_CLICK = 25216;
        private static int MOUSE_RIGHT_CLICK = 25120;
        private static int MOUSE_NEUTRAL = 25248;

        public static int LEFT_BUMPER_HC = 3298;
        public static int RIGHT_BUMPER_HC = 3299;
        public static int LEFT_TRIGGER_HC = 3300;
        public static int RIGHT_TRIGGER_HC = 3301;

        public static int OLD_A_CONTROLHINT = 6321;
        public static int OLD_X_CONTROLHINT = 6322;
        public static int OLD_Y_CONTROLHINT = 6323;
        public static int OLD_B_CONTROLHINT = 6324;

        /// <summary>
        /// Offsets added to the style base from GetStyle. For example, B on style 2 is PS_STYLE_GP
        /// + 3, which is 7615.
        /// </summary>
        private static int A_CONTROLHINT = 0;
        private static int X_CONTROLHINT = 1;
        private static int Y_CONTROLHINT = 2;
        private static int B_CONTROLHINT = 3;

        /// <summary>
        /// Base sprite indices for each gamepad style. The four face buttons occupy the base and
        /// the next three indices.
        /// </summary>
        private static int XB_STYLE_GP = 7604;
        private static int SW_STYLE_GP = 7608;
        private static int PS_STYLE_GP = 7612;

        /// <summary>
        /// GamepadStyle 0 and any value outside 0 to 2 fall back to the XB base.
        /// </summary>
        private static int GetStyle()
        {
            switch (ConfigSetup.GamepadStyle)
            {
                case 0:
                    return XB_STYLE_GP;
                case 1:
                    return SW_STYLE_GP;
                case 2:
                    return PS_STYLE_GP;
            }

            return XB_STYLE_GP;
        }

        internal static int GetButtonB()
        {
            return GetStyle() + B_CONTROLHINT;
        }

        internal static int GetButtonA()
        {
            return GetStyle() + A_CONTROLHINT;
        }

        internal static int GetButtonX()
        {
            return GetStyle() + X_CONTROLHINT;
        }

        internal static int GetButtonY()
        {
            return GetStyle() + Y_CONTROLHINT;
        }

        /// <summary>
        /// Blinking sprite for whichever mouse button is set as primary: the right button when left
        /// is not primary.
        /// </summary>
        internal static int GetPrimaryMouseSprite()
        {
            if (!ConfigSetup.IsLeftPrimary)
                return UI_SpecificHelp.GetMouseSprite(MouseAction.RIGHT);
            else
                return UI_SpecificHelp.GetMouseSprite(MouseAction.LEFT);
        }

        /// <summary>
        /// Unlike GetPrimaryMouseSprite, this does not alternate and always returns the click
        /// sprite of the primary button.
        /// </summary>
        internal static int GetPrimaryMouseSpriteHeldDown()
        {
            if (!ConfigSetup.IsLeftPrimary)
                return UI_SpecificHelp.MOUSE_RIGHT_CLICK;
            else
                return UI_SpecificHelp.MOUSE_LEFT_CLICK;
        }

        /// <summary>
        /// Mirror of GetPrimaryMouseSprite, returning the blinking sprite for the other mouse
        /// button.
        /// </summary>
        internal static int GetSecondaryMouseSprite()
        {
            if (!ConfigSetup.IsLeftPrimary)
                return UI_SpecificHelp.GetMouseSprite(MouseAction.LEFT);
            else
                return UI_SpecificHelp.GetMouseSprite(MouseAction.RIGHT);
        }

        /// <summary>
        /// While GameStatePlayGame.Counter is below 50 the click sprite is returned, otherwise the
        /// neutral one. For example, Counter 30 gives the click sprite and 70 gives neutral. An
        /// action other than LEFT or RIGHT gets the left-click sprite without alternating.
        /// </summary>
        internal static int GetMouseSprite(MouseAction action)
        {
            switch (action)
            {
                case MouseAction.LEFT:
                    if (GameStatePlayGame.Counter < 50)
                        return UI_SpecificHelp.MOUSE_LEFT_CLICK;
                    else
                        return UI_SpecificHelp.MOUSE_NEUTRAL;
                case MouseAction.RIGHT:
                    if (GameStatePlayGame.Counter < 50)
                        return UI_SpecificHelp.MOUSE_RIGHT_CLICK;
                    else
                        return UI_SpecificHelp.MOUSE_NEUTRAL;
                default:
                    return UI_SpecificHelp.MOUSE_LEFT_CLICK;
            }
        }       
        /// <summary>
        /// Takes both the keyboard key and the gamepad button from the binding for mappinglookup,
        /// and returns whatever the hint's Draw returns.
        /// </summary>
        internal static bool DrawControlHint(BaseGame game, UIElementControlHint controlHint, MappingLookup mappinglookup)
        {
            return controlHint.Draw (game, GetButtonSprite(GameStatePlayGame.keybindings.BindingLookup[mappinglookup].mappedButton), 
                GameStatePlayGame.keybindings.BindingLookup[mappinglookup].mappedkey, 
                GameStatePlayGame.keybindings.BindingLookup[mappinglookup].mappedButton);
        }

        /// <summary>
        /// Keeps the bound keyboard key but shows the gamepad button given by the caller instead of
        /// the bound one.
        /// </summary>
        internal static bool DrawControlHint(BaseGame game, UIElementControlHint controlHint, MappingLookup mappinglookup, Buttons buttonToPress)
        {
            return controlHint.Draw(game, GetButtonSprite(buttonToPress),
                GameStatePlayGame.keybindings.BindingLookup[mappinglookup].mappedkey,
                buttonToPress);
        }

        /// <summary>
        /// Uses the caller's key text directly, without looking up any binding.
        /// </summary>
        internal static bool DrawControlHint(BaseGame game, UIElementControlHint controlHint, String kbKey, Buttons buttonToPress)
        {
            return controlHint.Draw(game, GetButtonSprite(buttonToPress),
                kbKey,
                buttonToPress);
        }

        /// <summary>
        /// A, B, X and Y follow the gamepad style, and LeftStick has a fixed sprite. Any other
        /// button shows a banner and falls back to the A sprite.
        /// </summary>
        static private int GetButtonSprite(Buttons buttonToPress)
        {
            switch (buttonToPress)
            {
                case Buttons.A:
                    return UI_SpecificHelp.GetButtonA();

                case Buttons.B:
                    return UI_SpecificHelp.GetButtonB();
                case Buttons.X:
                    return UI_SpecificHelp.GetButtonX();
                case Buttons.Y:
                    return UI_SpecificHelp.GetButtonY();
                case Buttons.LeftStick:
                    return 8049;
                default:
                    BaseGame.AddBanner("Unexpected button sprite " + buttonToPress.ToString());
                    return UI_SpecificHelp.GetButtonA();


            }
        }

        /// <summary>
        /// Returns true only when the item is drawn and the mouse lies within its drawn rectangle.
        /// An ID missing from FullItemLookup draws nothing and returns false.
        /// </summary>
        public static bool DrawItem(BaseGame game, int itemToLookup, int centerX, int centerY)
        {
            if (LootManager.FullItemLookup.ContainsKey(itemToLookup))
            {
                Point itemPosition = new Point(centerX, centerY);
                return UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[itemToLookup].spriteIdx, itemPosition).Intersects(BaseGame.mouseInput.MousePosition);
            }

            return false;
        }
    }
}
