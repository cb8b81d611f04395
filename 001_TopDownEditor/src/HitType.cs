/*
 * Tells body from head hits; Body is zero, so the default.
 */
namespace TopDownEditor
{
	public enum HitType
	{
		Body,
		Head,
	}
}
