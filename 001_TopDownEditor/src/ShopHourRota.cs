/*
 * Holds a day's staffing as eight three-hour slots, one array for counter staff and one for
 * crafters, each entry a worker ID with 0 meaning empty. The current slot comes from TimeOfDay
 * divided by 3, and the open, closed and current-worker checks use that slot.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
	public class ShopHourRota
    {
		/// <summary>
		/// Eight slots of three hours cover hours 0 to 23.
		/// </summary>
		public int[] CounterSlots = new int[8];
		public int[] CrafterSlots = new int[8];

		internal bool IsClosed()
		{
			return CounterSlots[GetRelevantSlotForCurrentTime()] == 0 && CrafterSlots[GetRelevantSlotForCurrentTime()] == 0;
		}

		internal bool IsOpen()
		{
			return CounterSlots[GetRelevantSlotForCurrentTime()] != 0 || CrafterSlots[GetRelevantSlotForCurrentTime()] != 0;
		}

		/// <summary>
		/// For example, hour 14 falls in slot 4, which covers hours 12 to 14.
		/// </summary>
		private int GetRelevantSlotForCurrentTime()
		{
			return GameStatePlayGame.TimeOfDay / 3;
		}

		internal int GetCounterWorker()
		{
			return CounterSlots[GetRelevantSlotForCurrentTime()];
		}

		internal int GetCrafterWorker()
		{
			return CrafterSlots[GetRelevantSlotForCurrentTime()];
		}

		/// <summary>
		/// Clears the worker from every slot in both arrays, so it removes all of that worker's
		/// shifts.
		/// </summary>
		internal void RemoveWorker(int uid)
		{
			for (int i = 0; i < CounterSlots.Length; i++)
			{
				if (CounterSlots[i] == uid)
				{
					CounterSlots[i] = 0;
				}
				if (CrafterSlots[i] == uid)
				{
					CrafterSlots[i] = 0;
				}
			}
		}
		internal bool IsWorkerWorking(int npcID, int hour)
		{
			return CounterSlots[hour / 3] == npcID || CrafterSlots[hour / 3] == npcID;
		}

		/// <summary>
		/// Only counter slots decide the open hours here; a slot with just a crafter adds no hours.
		/// </summary>
		internal List<int> GetOpenHours()
		{
			List<int> result = GlobalObjectPool<List<int>>.Rent();
			for (int i = 0; i < CounterSlots.Length; i++)
			{
				if (CounterSlots[i]!= 0)
				{
					result.Add(i*3);
					result.Add(i*3+1);
					result.Add(i*3+2);
				}
			}
			return result;
		}

		internal bool HasCrafterWorker()
		{
			for (int i = 0; i < CrafterSlots.Length; i++)
			{
				if (CrafterSlots[i] != 0)
				{
					return true;					
				}
			}
			return false;
		}

		internal bool HasCounterWorker()
		{
			for (int i = 0; i < CounterSlots.Length; i++)
			{
				if (CounterSlots[i] != 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
