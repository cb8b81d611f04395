namespace TopDownEditor
{
	/// <summary>
	/// Calendar event kinds with implicit values 0 to 12, in declared order.
	/// </summary>
	public enum CalendarEventType
	{
		PIG_RACING,
		PIG_AUCTION,
		GOODS_MARKET,
		TRAVELLING_TRADER,
		DRUIDA_DAY,
		SHEEP_RACING,
		SHEEP_AUCTION,
		CHICKEN_RACING,
		CHICKEN_AUCTION,
		FESTFIELD_FOOD_FESTIVAL,
		VEGETABLE_SHOW,
		FLOWER_SHOW,
		FISHING_COMPETITION
	}
}
