namespace TopDownEditor
{
	/// <summary>
	/// Value type; a default instance has all three fields at zero.
	/// </summary>
	struct OfferingBalance
	{
		public int primary;
		public int secondaryleft;
		public int secondaryright;

	}
}
