/*
 * Lists bottle kinds, each pinned to an explicit value from zero to six.
 */
namespace TopDownEditor
{
	public enum BottleType
	{
		WODDEN_BUCKET = 0,
		TIN_BUCKET = 1,
		JAR = 2,
		COPPER_BUCKET = 3,
		LUMINIUM_BUCKET = 4,
		SHADDERWRYTH_BUCKET = 5,
		ZINC_BUCKET = 6,
	}
}
