namespace TopDownEditor
{
	/// <summary>
	/// Result kinds numbered by declaration order, BrandedCure 0 to Placebo 4.
	/// </summary>
	public enum ApothResult
	{
		BrandedCure,
		OffBrandCure,
		PartialCure,
		FailedCure,
		Placebo
	}
}
