/*
 * Key bindings paired with a description: GameKeyBinding holds a keyboard Keys value, and
 * GameControllerKeyBinding holds a controller key named as text.
 */
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.Input
{
    public class GameKeyBinding
    {
		public Keys key;
		public string Description;

		public GameKeyBinding(Keys k, string desc)
		{
			key = k;
			Description = desc;
		}
    }

	public class GameControllerKeyBinding
	{
		public string Key;
		public string Description;

		public GameControllerKeyBinding(string k, string d)
		{
			Key = k;
			Description = d;
		}
	}
}
