/*
 * Callback entry that also keeps an on/off state, flipped on each activation. The state is shown
 * after the name as On in gold or Off in black.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
	public class MenuCallbackToggle : MenuCallback
	{
		private bool Value;
		public MenuCallbackToggle (string name, MenuCallbackHandler callbackevent, bool closeOnUse, bool togglevalue) : base(name, callbackevent, closeOnUse)
		{
			Value = togglevalue;
		}

		internal override void InterpretRight()
		{
			base.InterpretRight();
			// The state flips only after the base has run the handler and possibly closed the
			// menu.
			Value = !Value;
		}

		internal override void Draw(BaseGame game, int posx, int posy)
        {
            base.Draw(game, posx, posy);
            Vector2 textposition = new Vector2(posx + 2, posy + 2);
            game.DrawString(this.Name + " " + ((Value == true) ? "On" : "Off"), textposition, (Value == true)? Color.Gold : Color.Black);
        }
	}
}
