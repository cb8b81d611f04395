/*
 * Holds a named reminder with one details text for PC and one for gamepad.
 */
namespace TopDownEditor
{
	using MonoProtoFramework;

	public class Reminder
	{
        public string Name;
        public string PCDetails;
        public string GamepadDetails;

		public Reminder(string n, string pcdeets, string gamepaddeets)
        {
            Name = n;
            PCDetails = pcdeets;
            GamepadDetails = gamepaddeets;
        }
	}
}
