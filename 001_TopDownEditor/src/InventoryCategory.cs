/*
 * Lists six inventory categories, valued zero to five in declaration order.
 */
namespace TopDownEditor
{
	public enum InventoryCategory
	{
		FOOD,
		ITEMS,
		EQUIPMENT,
		COLLECT,
		PROVERBS,
		BOOKS
	}
}
