/*
 * Menu entry that runs a handler when activated with right, then flashes and can close the whole
 * debug menu. It ignores left and value changes. It returns false for up and down so the enclosing
 * section moves the selection instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.Debug
{
    public class MenuCallback : MenuItem
    {
        protected bool CloseDebugMenuOnUse;
        //Add your callback instances here.
        //These will be interpreted as the item is clicked on
        protected event MenuCallbackHandler callbackevent;

        public MenuCallback(string name, MenuCallbackHandler callbackevent, bool closeOnUse)
        {
            Name = name;
            this.callbackevent += callbackevent;
            CloseDebugMenuOnUse = closeOnUse;
        }

        internal override void Draw(BaseGame game, int posx, int posy)
        {
            base.Draw(game, posx, posy);
            Vector2 textposition = new Vector2(posx + 2, posy + 2);
            game.DrawString(Name, textposition, this.GetTextColor());
        }

        internal override void InterpretRight()
        {
            // The handler runs before the flash and before the menu closes.
            // BaseGame.DebugMenuActive is static, so clearing it affects the whole debug menu.
            callbackevent();

            Flash = true;
            if (CloseDebugMenuOnUse)
            {
                BaseGame.DebugMenuActive = false;
            }
        }

        internal override bool InterpretDown()
        {
            return false;
        }

        internal override void InterpretLeft()
        {
        }

        internal override bool InterpretUp()
        {
            return false;
        }

        internal override void ValueDown()
        {
        }

        internal override void ValueUp()
        {
        }
    }
}
