namespace TopDownEditor
{
	/// <summary>
	/// Worker choices numbered 0 to 4 by declaration order, STORED first.
	/// </summary>
	public enum ApothWorkerChoice
	{
		STORED,
		CRAFT,
		PLACEBO,
		SELLER,
		VANISHED
	}
}
