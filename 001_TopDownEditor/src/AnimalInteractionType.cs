namespace TopDownEditor
{
	/// <summary>
	/// Kinds of animal interaction; only General is defined.
	/// </summary>
	public enum AnimalInteractionType
	{
		General
	}
}
