/*
 * Tracks the dances currently running, one per type, and the types stopped today. Start creates
 * the matching dance subclass unless that type is already active. Update forwards to every active
 * dance. Stop ends a dance, removes it and adds it to DancesDisabled, which the next
 * DayChangedMessage clears.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
	public static class AnnualDanceManager
	{
		// keep track of running events, so we know what to Stop/check if we can start multiple etc
		// these can all persist after a map switch etc
		public static Dictionary<AnnualDanceType, AnnualDance> ActiveDances = new Dictionary<AnnualDanceType, AnnualDance>();

		public static HashSet<AnnualDanceType> DancesDisabled = new HashSet<AnnualDanceType>();

		/// <summary>
		/// Used only as the subscriber identity for this static class's message subscription.
		/// </summary>
		private static object _subscriber = new object();

		static AnnualDanceManager()
		{
			// The static constructor runs once, on first use of the class, so the day-change
			// subscription is made once.
			GlobalMessageService.Subscribe<DayChangedMessage>(_subscriber, OnDayChanged);
		}

		public static void Setup()
		{
			// Entries are dropped without calling their Stop, and DancesDisabled is left
			// unchanged.
			ActiveDances.Clear();
		}

		private static void OnDayChanged(DayChangedMessage message)
		{
			DancesDisabled.Clear();
		}

		public static void Start(AnnualDanceType type)
		{
			// Starting a type that is already running does nothing, so each type has at most one
			// instance.
			if (ActiveDances.ContainsKey(type))
			{
				return;
			}

			switch (type)
			{
				case AnnualDanceType.Blossom:
					ActiveDances[type] = new BlossomDance();
					break;
				case AnnualDanceType.Maypole:
					ActiveDances[type] = new MaypoleDance();
					break;
				case AnnualDanceType.Samain:
					ActiveDances[type] = new SamainDance();
					break;
				case AnnualDanceType.Fel:
					ActiveDances[type] = new FelDance();
					break;
			}
		}

		public static void Update()
		{
			foreach (var kvp in ActiveDances)
			{
				kvp.Value.Update();
			}
		}

		/// <summary>
		/// Stops the dance and disables it for the rest of the day
		/// </summary>
		public static void Stop(AnnualDanceType type)
		{
			// Types that are not active are ignored.
			if (ActiveDances.TryGetValue(type, out var dance))
			{
				dance.Stop();
				ActiveDances.Remove(type);
				DancesDisabled.Add(type);
			}
		}
	}

	public class BlossomDance : AnnualDance
	{
		/// <summary>
		/// Each subclass only fixes the level, dance type and trait of the player's reward buff.
		/// </summary>
		public BlossomDance() : base(LevelLookup.FineFayre, AnnualDanceType.Blossom, ItemTrait.Charm)
		{

		}
	}

	public class MaypoleDance : AnnualDance
	{
		public MaypoleDance() : base(LevelLookup.FestField, AnnualDanceType.Maypole, ItemTrait.Virility)
		{

		}
	}

	public class SamainDance : AnnualDance
	{
		public SamainDance() : base(LevelLookup.Cuckoo_Wood, AnnualDanceType.Samain, ItemTrait.Intelligence)
		{

		}
	}

	public class FelDance : AnnualDance
	{
		public FelDance() : base(LevelLookup.Greymarket, AnnualDanceType.Fel, ItemTrait.Constitution)
		{
			
		}
	}
}
