/*
 * Assigns each sim a role, and from that role a daily activity list and rolled base stats, using
 * three static lookup tables keyed by SimRoleType. SetNewSimRoleRoutine is the entry point. It
 * records the old role and asks GetSimRole for the role to hold. It can re-roll the ten base stats
 * and the traits from RoleStatRanges, and it swaps a baby personality for an adult one once the
 * role is no longer Baby. It then calls SetSimRoutine to load the matching RoleRoutines list.
 * GetSimRole keeps an existing role unless asked for a new one; otherwise it chooses by age, then
 * by which staff slots of a non-player shop linked to the sim's home are still open, and lastly at
 * random. All random draws go through the one shared RNG.
 */
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// Has no instance state, so every caller shares the same public dictionaries and the same RNG.
    /// An entry changed in a table at run time affects every sim looked up after that.
    /// </summary>
    public static class SimRoleManager
    {
		
		/// <summary>
		/// Maps only the two counter roles to WorkMarkerType.WorkCounter. Reading this with the
		/// dictionary indexer for any other role throws KeyNotFoundException, while TryGetValue
		/// returns false.
		/// </summary>
		public static Dictionary<SimRoleType, WorkMarkerType> WorkMarkersByRole = new Dictionary<SimRoleType, WorkMarkerType>()
		{
			{ SimRoleType.ChemistCounter, WorkMarkerType.WorkCounter },
			{ SimRoleType.BlacksmithCounter, WorkMarkerType.WorkCounter }
		};

		/// <summary>
		/// Holds one list per role, each exactly 24 activities long, and SetSimRoutine hands the
		/// whole list to the sim's routine. Repeated entries give an activity more of the list:
		/// ChemistCounter is 5 SLEEP, then GETUP, EAT and OPENSHOP, then 10 WORK, then GOHOME and 2
		/// EAT, then 3 SLEEP, so 5 + 3 + 10 + 3 + 3 = 24. None has no list. Homemaker, Farmer and
		/// Gardener have lists, although GetSimRole never picks those roles itself.
		/// </summary>
		public static Dictionary<SimRoleType, List<SimActivity>> RoleRoutines = new Dictionary<SimRoleType, List<SimActivity>>()
		{
			{ SimRoleType.Baby, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.BABYAWAKE,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},
			{ SimRoleType.ChemistCounter, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,					
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.OPENSHOP,					
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,					
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},
			{ SimRoleType.ChemistGeneral, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,					
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.OPENSHOP,					
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,					
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},

			{ SimRoleType.Innkeeper, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.OPENSHOP,					
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.BARTENDER,
					SimActivity.GOHOME,
					SimActivity.EAT
				}
			},
			{ SimRoleType.InnWorker, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.EAT,
					SimActivity.OPENSHOP,					
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.GOHOME,
					SimActivity.EAT
				}
			},

			{ SimRoleType.BlacksmithCounter, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,					
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.OPENSHOP,					
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,					
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},
			{ SimRoleType.BlacksmithGeneral, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,					
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.OPENSHOP,					
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,					
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},
			{ SimRoleType.Trader, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.OPENSHOP,					
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,
					SimActivity.WORK,					
					SimActivity.WORK,
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},

			{ SimRoleType.Homemaker, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.HOUSE,
					SimActivity.HOUSE,
					SimActivity.HOUSE,
					SimActivity.COOK,
					SimActivity.COOK,
					SimActivity.COOK,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GARDEN,					
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.RELAX,
					SimActivity.RELAX,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},
			{ SimRoleType.Shopper, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.SHOPPING,
					SimActivity.SHOPPING,
					SimActivity.SHOPPING,
					SimActivity.SHOPPING,
					SimActivity.SHOPPING,
					SimActivity.SHOPPING,
					SimActivity.TAVERN,
					SimActivity.TAVERN,
					SimActivity.TAVERN,					
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.RELAX,
					SimActivity.RELAX,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},

			{ SimRoleType.GoodChild, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.RELAX,
					SimActivity.RELAX,
					SimActivity.RELAX,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},
			{ SimRoleType.BadChild, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.PLAY,
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP
				}
			},
			{ SimRoleType.Farmer, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.OFFERING,
					SimActivity.FARMING,
					SimActivity.FARMING,
					SimActivity.FARMING,
					SimActivity.FARMING,
					SimActivity.FARMING,
					SimActivity.FARMING,
					SimActivity.FARMING,
					SimActivity.FARMING,
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.RELAX,
					SimActivity.RELAX,
					SimActivity.RELAX,
					SimActivity.RELAX
				}
			},
			{ SimRoleType.Gardener, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GARDEN,
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT,
					SimActivity.RELAX,
					SimActivity.RELAX,
					SimActivity.RELAX,
					SimActivity.SLEEP
				}
			},

			{ SimRoleType.Explorer, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.OFFERING,
					SimActivity.WALK,
					SimActivity.WALK,
					SimActivity.WALK,
					SimActivity.WALK,
					SimActivity.WALK,
					SimActivity.WALK,					
					SimActivity.SHOPPING,
					SimActivity.SHOPPING,
					SimActivity.SHOPPING,
					SimActivity.WALK,
					SimActivity.WALK,
					SimActivity.WALK,
					SimActivity.GOHOME,
					SimActivity.EAT,
					SimActivity.EAT
				}
			},
			{ SimRoleType.Layabout, new List<SimActivity>()
				{
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.SLEEP,
					SimActivity.GETUP,
					SimActivity.EAT,
					SimActivity.TAVERN,
					SimActivity.TAVERN,
					SimActivity.TAVERN,
					SimActivity.TAVERN,
					SimActivity.WALK,
					SimActivity.WALK,
					SimActivity.WALK,					
					SimActivity.TAVERN,
					SimActivity.TAVERN,
					SimActivity.TAVERN,
					SimActivity.TAVERN,
					SimActivity.GOHOME,
					SimActivity.EAT
				}
			}

		};

		/// <summary>
		/// Gives each role bounds for the ten base stats; SetNewSimRoleRoutine passes each
		/// two-number BaseStatRange to GetRandomValue. None holds a bare RoleBaseStatRanges with no
		/// ranges set and serves as the fallback for a role missing here. The ChemistCounter and
		/// ChemistGeneral entries hold identical numbers, as do Innkeeper and InnWorker and the two
		/// Blacksmith roles, so both members of a shop pair roll from the same bounds.
		/// </summary>
		public static Dictionary<SimRoleType, RoleBaseStatRanges> RoleStatRanges = new Dictionary<SimRoleType, RoleBaseStatRanges>()
		{
			{ SimRoleType.None, new RoleBaseStatRanges() },
			{ SimRoleType.Baby, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(1,1),
					BASE_INTELLIGENCE = new BaseStatRange(1,1),
					BASE_TOUGHNESS = new BaseStatRange(1,1),

					BASE_BARTER = new BaseStatRange(1,1),
					BASE_CHARM = new BaseStatRange(1,1),

					BASE_CONSTITUTION = new BaseStatRange(1,1),
					BASE_STAMINA = new BaseStatRange(1,1),

					BASE_ACCURACY = new BaseStatRange(1,1),
					BASE_SPEED = new BaseStatRange(1,1),

					BASE_VIRILITY = new BaseStatRange(1,1)

				}
			},
			{ SimRoleType.ChemistCounter, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(5,8),
					BASE_INTELLIGENCE = new BaseStatRange(10,14),
					BASE_TOUGHNESS = new BaseStatRange(5,7),

					BASE_BARTER = new BaseStatRange(9,12),
					BASE_CHARM = new BaseStatRange(8,12),

					BASE_CONSTITUTION = new BaseStatRange(9,15),
					BASE_STAMINA = new BaseStatRange(8,14),

					BASE_ACCURACY = new BaseStatRange(6,11),
					BASE_SPEED = new BaseStatRange(6,12),

					BASE_VIRILITY = new BaseStatRange(5,12)

				}
			},
			{ SimRoleType.ChemistGeneral, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(5,8),
					BASE_INTELLIGENCE = new BaseStatRange(10,14),
					BASE_TOUGHNESS = new BaseStatRange(5,7),

					BASE_BARTER = new BaseStatRange(9,12),
					BASE_CHARM = new BaseStatRange(8,12),

					BASE_CONSTITUTION = new BaseStatRange(9,15),
					BASE_STAMINA = new BaseStatRange(8,14),

					BASE_ACCURACY = new BaseStatRange(6,11),
					BASE_SPEED = new BaseStatRange(6,12),

					BASE_VIRILITY = new BaseStatRange(5,12)

				}
			},
			{ SimRoleType.Innkeeper, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(6,10),
					BASE_INTELLIGENCE = new BaseStatRange(6,11),
					BASE_TOUGHNESS = new BaseStatRange(7,12),

					BASE_BARTER = new BaseStatRange(7,12),
					BASE_CHARM = new BaseStatRange(8,14),

					BASE_CONSTITUTION = new BaseStatRange(7,13),
					BASE_STAMINA = new BaseStatRange(8,14),

					BASE_ACCURACY = new BaseStatRange(7,12),
					BASE_SPEED = new BaseStatRange(7,13),

					BASE_VIRILITY = new BaseStatRange(4,12)

				}
			},
			{ SimRoleType.InnWorker, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(6,10),
					BASE_INTELLIGENCE = new BaseStatRange(6,11),
					BASE_TOUGHNESS = new BaseStatRange(7,12),

					BASE_BARTER = new BaseStatRange(7,12),
					BASE_CHARM = new BaseStatRange(8,14),

					BASE_CONSTITUTION = new BaseStatRange(7,13),
					BASE_STAMINA = new BaseStatRange(8,14),

					BASE_ACCURACY = new BaseStatRange(7,12),
					BASE_SPEED = new BaseStatRange(7,13),

					BASE_VIRILITY = new BaseStatRange(4,12)
				}
			},
			{ SimRoleType.BlacksmithCounter, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(9,14),
					BASE_INTELLIGENCE = new BaseStatRange(4,9),
					BASE_TOUGHNESS = new BaseStatRange(8,14),

					BASE_BARTER = new BaseStatRange(5,10),
					BASE_CHARM = new BaseStatRange(6,12),

					BASE_CONSTITUTION = new BaseStatRange(7,12),
					BASE_STAMINA = new BaseStatRange(8,14),

					BASE_ACCURACY = new BaseStatRange(8,14),
					BASE_SPEED = new BaseStatRange(6,12),

					BASE_VIRILITY = new BaseStatRange(4,11)

				}
			},
			{ SimRoleType.BlacksmithGeneral, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(9,14),
					BASE_INTELLIGENCE = new BaseStatRange(4,9),
					BASE_TOUGHNESS = new BaseStatRange(8,14),

					BASE_BARTER = new BaseStatRange(5,10),
					BASE_CHARM = new BaseStatRange(6,12),

					BASE_CONSTITUTION = new BaseStatRange(7,12),
					BASE_STAMINA = new BaseStatRange(8,14),

					BASE_ACCURACY = new BaseStatRange(8,14),
					BASE_SPEED = new BaseStatRange(6,12),

					BASE_VIRILITY = new BaseStatRange(4,11)
				}
			},
			{ SimRoleType.Trader, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(5,10),
					BASE_INTELLIGENCE = new BaseStatRange(8,13),
					BASE_TOUGHNESS = new BaseStatRange(4,9),

					BASE_BARTER = new BaseStatRange(10,15),
					BASE_CHARM = new BaseStatRange(9,15),

					BASE_CONSTITUTION = new BaseStatRange(5,11),
					BASE_STAMINA = new BaseStatRange(7,13),

					BASE_ACCURACY = new BaseStatRange(5,11),
					BASE_SPEED = new BaseStatRange(7,12),

					BASE_VIRILITY = new BaseStatRange(5,12)

				}
			},
			{ SimRoleType.Homemaker, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(5,10),
					BASE_INTELLIGENCE = new BaseStatRange(6,12),
					BASE_TOUGHNESS = new BaseStatRange(6,12),

					BASE_BARTER = new BaseStatRange(3,10),
					BASE_CHARM = new BaseStatRange(4,10),

					BASE_CONSTITUTION = new BaseStatRange(5,12),
					BASE_STAMINA = new BaseStatRange(6,13),

					BASE_ACCURACY = new BaseStatRange(4,11),
					BASE_SPEED = new BaseStatRange(4,11),

					BASE_VIRILITY = new BaseStatRange(5,12)

				}
			},
			{ SimRoleType.Shopper, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(5,10),
					BASE_INTELLIGENCE = new BaseStatRange(6,12),
					BASE_TOUGHNESS = new BaseStatRange(6,12),

					BASE_BARTER = new BaseStatRange(6,12),
					BASE_CHARM = new BaseStatRange(6,12),

					BASE_CONSTITUTION = new BaseStatRange(5,11),
					BASE_STAMINA = new BaseStatRange(6,12),

					BASE_ACCURACY = new BaseStatRange(5,11),
					BASE_SPEED = new BaseStatRange(6,12),

					BASE_VIRILITY = new BaseStatRange(6,12)
				}
			},
			{ SimRoleType.GoodChild, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(3,5),
					BASE_INTELLIGENCE = new BaseStatRange(2,6),
					BASE_TOUGHNESS = new BaseStatRange(3,6),

					BASE_BARTER = new BaseStatRange(1,3),
					BASE_CHARM = new BaseStatRange(2,6),

					BASE_CONSTITUTION = new BaseStatRange(3,7),
					BASE_STAMINA = new BaseStatRange(4,9),

					BASE_ACCURACY = new BaseStatRange(3,5),
					BASE_SPEED = new BaseStatRange(3,7),

					BASE_VIRILITY = new BaseStatRange(1,1)
				}
			},
			{ SimRoleType.BadChild, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(3,6),
					BASE_INTELLIGENCE = new BaseStatRange(2,5),
					BASE_TOUGHNESS = new BaseStatRange(3,7),

					BASE_BARTER = new BaseStatRange(1,3),
					BASE_CHARM = new BaseStatRange(2,5),

					BASE_CONSTITUTION = new BaseStatRange(3,7),
					BASE_STAMINA = new BaseStatRange(4,9),

					BASE_ACCURACY = new BaseStatRange(3,5),
					BASE_SPEED = new BaseStatRange(3,8),

					BASE_VIRILITY = new BaseStatRange(1,1)
				}
			},
			{ SimRoleType.Farmer, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(7,13),
					BASE_INTELLIGENCE = new BaseStatRange(5,11),
					BASE_TOUGHNESS = new BaseStatRange(6,12),

					BASE_BARTER = new BaseStatRange(5,11),
					BASE_CHARM = new BaseStatRange(5,11),

					BASE_CONSTITUTION = new BaseStatRange(7,13),
					BASE_STAMINA = new BaseStatRange(8,14),

					BASE_ACCURACY = new BaseStatRange(5,11),
					BASE_SPEED = new BaseStatRange(6,12),

					BASE_VIRILITY = new BaseStatRange(6,12)
				}
			},
			{ SimRoleType.Gardener, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(6,10),
					BASE_INTELLIGENCE = new BaseStatRange(6,12),
					BASE_TOUGHNESS = new BaseStatRange(6,12),

					BASE_BARTER = new BaseStatRange(4,10),
					BASE_CHARM = new BaseStatRange(6,12),

					BASE_CONSTITUTION = new BaseStatRange(6,12),
					BASE_STAMINA = new BaseStatRange(6,12),

					BASE_ACCURACY = new BaseStatRange(5,11),
					BASE_SPEED = new BaseStatRange(4,10),

					BASE_VIRILITY = new BaseStatRange(6,12)
				}
			},
			{ SimRoleType.Explorer, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(7,13),
					BASE_INTELLIGENCE = new BaseStatRange(6,12),
					BASE_TOUGHNESS = new BaseStatRange(6,12),

					BASE_BARTER = new BaseStatRange(4,10),
					BASE_CHARM = new BaseStatRange(6,12),

					BASE_CONSTITUTION = new BaseStatRange(6,12),
					BASE_STAMINA = new BaseStatRange(6,12),

					BASE_ACCURACY = new BaseStatRange(6,12),
					BASE_SPEED = new BaseStatRange(6,12),

					BASE_VIRILITY = new BaseStatRange(6,12)
				}
			},
			{ SimRoleType.Layabout, new RoleBaseStatRanges()
				{
					BASE_STRENGTH = new BaseStatRange(6,10),
					BASE_INTELLIGENCE = new BaseStatRange(4,10),
					BASE_TOUGHNESS = new BaseStatRange(6,12),

					BASE_BARTER = new BaseStatRange(3,10),
					BASE_CHARM = new BaseStatRange(5,11),

					BASE_CONSTITUTION = new BaseStatRange(6,12),
					BASE_STAMINA = new BaseStatRange(6,12),

					BASE_ACCURACY = new BaseStatRange(6,12),
					BASE_SPEED = new BaseStatRange(6,12),

					BASE_VIRILITY = new BaseStatRange(6,12)

				}
			}
		};

		/// <summary>
		/// Is the single shared Random behind every role choice and stat roll in this class. Each
		/// draw advances it, so the order of calls decides which values each sim receives.
		/// </summary>
		public static Random RNG = new Random();
		
		/// <summary>
		/// Sets a sim's role and routine and returns true only when the stored role changed. With
		/// newRole false, a sim that already has a role keeps it; the call then reloads the
		/// routine, rolls stats if asked, and returns false. With newRole true the role is chosen
		/// afresh: a Layabout re-rolled as Shopper returns true, while one re-rolled as Layabout
		/// again returns false.
		/// </summary>
		public static bool SetNewSimRoleRoutine (ScriptSimBase sim, bool newRole, bool updateBaseStats, GenerationsSimData simData = null)
		{
			// When no record is passed in, loads it by the sim's UniqueID; every read and write
			// below goes to this one record.
			if (simData == null)
				simData = GenerationsSimData.FromID(sim.UniqueID);

			// Keeps the role before it is replaced, so the return value can compare the old role
			// with the new one.
			SimRoleType oldRole = simData.SimRoleType;
			// GetSimRole gets this same record, so its choice rests on the role, age and house
			// stored before the new role is written.
			simData.SimRoleType = GetSimRole (sim, newRole, simData);

			if (updateBaseStats)
			{
				RoleBaseStatRanges ranges;
				// A role with no entry in RoleStatRanges rolls from the None entry instead of
				// making the indexer throw.
				if (!(RoleStatRanges.TryGetValue (simData.SimRoleType, out ranges)))
					ranges = RoleStatRanges[SimRoleType.None];

				
				// Takes one draw from RNG per stat, in this order, which differs from the order
				// the tables list them in. Reordering these lines changes which random number each
				// stat receives.
				simData.BaseStats.BASE_INTELLIGENCE = ranges.BASE_INTELLIGENCE.GetRandomValue(RNG);
				simData.BaseStats.BASE_STRENGTH = ranges.BASE_STRENGTH.GetRandomValue(RNG);
				simData.BaseStats.BASE_STAMINA = ranges.BASE_STAMINA.GetRandomValue(RNG);
				simData.BaseStats.BASE_BARTER = ranges.BASE_BARTER.GetRandomValue(RNG);
				simData.BaseStats.BASE_CHARM = ranges.BASE_CHARM.GetRandomValue(RNG);
				simData.BaseStats.BASE_ACCURACY = ranges.BASE_ACCURACY.GetRandomValue(RNG);
				simData.BaseStats.BASE_CONSTITUTION = ranges.BASE_CONSTITUTION.GetRandomValue(RNG);
				simData.BaseStats.BASE_TOUGHNESS = ranges.BASE_TOUGHNESS.GetRandomValue(RNG);
				simData.BaseStats.BASE_SPEED = ranges.BASE_SPEED.GetRandomValue(RNG);
				simData.BaseStats.BASE_VIRILITY = ranges.BASE_VIRILITY.GetRandomValue(RNG);

				// Called only after all ten stats are assigned, so it works on the complete new
				// set.
				simData.UpdateInfoBaseStats();

				// Rebuilds traits from the freshly rolled stats, so this line must stay after the
				// assignments above. Without updateBaseStats, the existing stats and traits are
				// kept unchanged.
				simData.Traits = ScriptSim_NPC.GenerateTraits (simData.BaseStats.GetTraitsFromStats ());
			}
			// Runs whether or not stats were rolled. Once the role is anything but Baby, a sim
			// still holding a BabyPersonality gets a new SimPersonality, initialised against its
			// NPC. A sim that stays Baby keeps whatever personality it has.
			if (simData.SimRoleType != SimRoleType.Baby)
			{				
				if (simData.NPC.Personality is BabyPersonality)
				{
					simData.NPC.Personality = new SimPersonality ();
					simData.NPC.Personality.Init (simData.NPC);
				}
			}

			// SetSimRoutine looks the record up again by UniqueID and calls GetSimRole with
			// newRole false. Because GetSimRole never returns None, the role just written is
			// returned as is, provided FromID yields the record updated here.
			SetSimRoutine(sim);

			return oldRole != simData.SimRoleType;
		}

		/// <summary>
		/// Chooses a role in priority order: keep the stored one, then decide by age, then take an
		/// open slot at a linked shop, then pick at random. Every path returns a concrete role,
		/// never None.
		/// </summary>
		public static SimRoleType GetSimRole(ScriptSimBase sim, bool newRole, GenerationsSimData simData = null)
		{
			if (simData == null)
				simData = GenerationsSimData.FromID (sim.UniqueID);

			// With newRole false, any stored role other than None short-circuits everything below,
			// including the age checks. A sim stored as Baby therefore stays Baby until this is
			// called with newRole true.
			if (!(newRole) && simData.SimRoleType != SimRoleType.None)
				return simData.SimRoleType;

			//Age-based roles
			if (simData.IsBaby)
				return SimRoleType.Baby;

			// Splits kids evenly between the two child roles. RNG.Next(0, 10) yields 0 to 9; the
			// five values 5 to 9 give GoodChild and the five values 0 to 4 give BadChild.
			if (simData.IsKid)
			{
				if (RNG.Next (0, 10) >= 5)
					return SimRoleType.GoodChild;
				else
					return SimRoleType.BadChild;
			}


            SimHome home = GameStatePlayGame.Overview.HomeLookup [simData.HouseID];
			// Finds the shop from the sim's AssociatedHome, while the housemates on the next line
			// come from the record's HouseID.
			Shop shopForHome = GameStatePlayGame.saveData.GetShopForHomeID(sim.AssociatedHome);
			// Lists the housemates whose roles decide which shop slots are taken; only their
			// SimRoleType is read below.
			List<GenerationsSimData> otherAdultSims = GenerationsManager.GetOtherAdultSimsInHome(simData, simData.HouseID);
			//Shop-based roles
			if (shopForHome != null)
			{
				// A player-owned shop assigns no staff roles, so its occupants fall through to the
				// random pick at the end.
				if (!(shopForHome.IsPlayerOwned()))
				{
					// Each listed shop type has one or two slots, filled in a fixed order: the
					// first slot that no housemate holds is returned. A shop type not handled
					// here, or one with every slot taken, breaks out to the random pick.
					switch (shopForHome.typeOfShop)
					{
						// If one housemate is already ChemistCounter and none is ChemistGeneral,
						// this returns ChemistGeneral. If both roles are present, the case breaks
						// and a random role follows.
						case ShopType.Apothecary:
							{
								// Set from the housemates' stored roles; the else-if counts each
								// housemate toward at most one of the two flags.
								bool hasChemistCounter = false;
								bool hasChemistGeneral = false;

								foreach (GenerationsSimData sd in otherAdultSims)
								{
									if (sd.SimRoleType == SimRoleType.ChemistCounter)
										hasChemistCounter = true;
									else if (sd.SimRoleType == SimRoleType.ChemistGeneral)
										hasChemistGeneral = true;
								}
								// Checks the counter slot before the general one, so a household
								// with neither role gets ChemistCounter first.
								if (!(hasChemistCounter))
									return SimRoleType.ChemistCounter;

								if (!(hasChemistGeneral))
									return SimRoleType.ChemistGeneral;
							}
							break;

						// Applies the same two-slot rule, with Innkeeper first and then InnWorker.
						case ShopType.Inn:
							{
								bool hasInnkeeper = false;
								bool hasInnWorker = false;

								foreach (GenerationsSimData sd in otherAdultSims)
								{
									if (sd.SimRoleType == SimRoleType.Innkeeper)
										hasInnkeeper = true;
									else if (sd.SimRoleType == SimRoleType.InnWorker)
										hasInnWorker = true;
								}
								if (!(hasInnkeeper))
									return SimRoleType.Innkeeper;

								if (!(hasInnWorker))
									return SimRoleType.InnWorker;
							}
							break;

						// Applies the same two-slot rule, with BlacksmithCounter first and then
						// BlacksmithGeneral.
						case ShopType.Blacksmith:
							{
								bool hasBlacksmithCounter = false;
								bool hasBlacksmithGeneral = false;

								foreach (GenerationsSimData sd in otherAdultSims)
								{
									if (sd.SimRoleType == SimRoleType.BlacksmithCounter)
										hasBlacksmithCounter = true;
									else if (sd.SimRoleType == SimRoleType.BlacksmithGeneral)
										hasBlacksmithGeneral = true;
								}
								if (!(hasBlacksmithCounter))
									return SimRoleType.BlacksmithCounter;

								if (!(hasBlacksmithGeneral))
									return SimRoleType.BlacksmithGeneral;
							}
							break;

						// Has only one slot; once any housemate is Trader, further adults in that
						// home get a random role.
						case ShopType.GoodsStore:
							{
								bool hasTrader = false;

								foreach (GenerationsSimData sd in otherAdultSims)
								{
									if (sd.SimRoleType == SimRoleType.Trader)
										hasTrader = true;
								}
								if (!(hasTrader))
									return SimRoleType.Trader;
							}
							break;
					}
				}
			}


			//Other misc. roles
			switch (RNG.Next (0, 3))
			{
				// RNG.Next(0, 3) yields 0, 1 or 2, so Shopper, Explorer and Layabout each come up
				// one time in three; the default branch takes 2.
				case 0:
					return SimRoleType.Shopper;
				case 1:
					return SimRoleType.Explorer;
				default:
					return SimRoleType.Layabout;
			}
		}

		/// <summary>
		/// Loads the routine for the sim's current role without changing the role. GetSimRole with
		/// newRole false returns the stored role, or picks one if the stored role is None, but that
		/// pick is not written back to the record.
		/// </summary>
		public static void SetSimRoutine(ScriptSimBase sim)
		{
			SimRoleType role = GetSimRole (sim, false);
			// Uses the indexer, which throws KeyNotFoundException for a role with no list. Every
			// role that can be stored on a sim therefore needs an entry in RoleRoutines.
			List<SimActivity> list = RoleRoutines [role];

			// Passes the role's 24-entry list from the table to the sim's routine, which takes the
			// whole list in one call.
			sim.routine.SetFromList (list);
		}
	}
}
