namespace TopDownEditor
{
	/// <summary>
	/// Values follow declaration order; append new abilities to keep existing numbers.
	/// </summary>
	public enum UnlockAbility
	{
		CAT_BUYING,
		SIBLINGRPS
	}
}
