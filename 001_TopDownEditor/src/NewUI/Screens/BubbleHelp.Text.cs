namespace TopDownEditor.NewUI.Screens
{
	internal static partial class BubbleHelp
	{
		/// <summary>
		/// A help bubble's texts are "{key}_Name" and "{key}_Desc": a key without a name text gets
		/// no bubble, and a missing text reads as empty.
		/// </summary>
		internal static bool HasText(string key)
		{
			return TextManager.DoesTextExist(key + "_Name");
		}

		internal static string GetName(string key)
		{
			return HasText(key) ? TextManager.Get(key + "_Name") : "";
		}

		internal static string GetDescription(string key)
		{
			return TextManager.DoesTextExist(key + "_Desc") ? TextManager.Get(key + "_Desc") : "";
		}
	}
}
