/*
 * Plain data holders for family combat: one encounter's entity type, toughness and strength, and a
 * result carrying hearts left, loot and defeated entity types.
 */
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
	struct FamilyCombatEncounter
	{
		public CombatEntityType EntityType;
		public int Toughness;
		public int Strength;
		public FamilyCombatEncounter(CombatEntityType entityType, int toughness, int strength)
		{
			EntityType = entityType;
			Toughness = toughness;
			Strength = strength;
		}
	}

	class FamilyCombatResult
	{
		public int HeartsLeft;
		/// <summary>
		/// Both lists start empty rather than null, so callers can add to them at once.
		/// </summary>
		public List<CombatLootDrop> Loot = new List<CombatLootDrop>();
		public List<CombatEntityType> DefeatedEntityTypes = new List<CombatEntityType>();
	}
}
