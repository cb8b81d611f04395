/*
 * Holds one year's income and outgoings; profit is their difference, and Reset zeroes both while
 * keeping Year.
 */
namespace TopDownEditor
{
	public class AccountBalance
	{
		public int income;
		public int outgoings;
		public int Year;

		internal int GetProfitLoss()
		{
			return income - outgoings;
		}

		internal void Reset()
		{
			income = 0;
			outgoings = 0;
		}
	}
}
