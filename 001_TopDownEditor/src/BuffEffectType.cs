namespace TopDownEditor
{
	/// <summary>
	/// Buff effect kinds; None is 0, the default value of an unset field.
	/// </summary>
	public enum BuffEffectType
	{
		None,
		GhostTraderCurse,
		AnnualDance
	}
}
