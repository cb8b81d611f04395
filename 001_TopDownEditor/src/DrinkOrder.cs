namespace TopDownEditor
{
	public class DrinkOrder
	{
		/// <summary>
		/// This holds a reference to the ordering sim.
		/// </summary>
		public SimOrder_Tavern orderer;
		public DrinkType DrinkType;
	}

	/// <summary>
	/// What a tavern guest asks for.
	/// </summary>
	public enum DrinkType
	{
		Beginners
	}
}
