/*
 * Collects the outcome of one gathering trip: the sim, the location as an int, experience,
 * overflow and heart values, item stacks, and an int-to-int enemies dictionary.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class GatheringResult
	{
		public List<Stock> items = new List<Stock>();
		public SerializableDictionary<int, int> enemies = new SerializableDictionary<int, int>();
		public int simId;
		public int gatherLocation;
		public int experience;
		public bool larderOverflow;
		public int hearts;

		public GatheringResult()
		{

		}
		public GatheringResult(int simId, GatherLocation location, int experience)
		{
			this.simId = simId;
			this.gatherLocation = (int)location;
			this.experience = experience;
		}

		/// <summary>
		/// Stacks merge only when both UID and star rating match. For example, (5,1,3) then (5,1,2)
		/// leaves one stock with count 5, but (5,2,2) adds a second stock.
		/// </summary>
		public void AddObject(int id, int rating, int count)
		{
			foreach(var item in this.items)
			{
				if(item.UID == id && item.StarRating == rating)
				{
					item.Count += count;
					return;
				}
			}
			this.items.Add(new Stock(id, rating, count));
		}
	}
}
