/*
 * Holds plain combat data: one struct reports what a single ability use produced, and another
 * holds lists of base stat values.
 */
namespace TopDownEditor
{
    using System.Collections.Generic;

    namespace Combat
    {
		public struct CombatAbilityResults
		{
			public bool WasCriticalHit;
			public bool WasShielded;
			public bool WasBlocked;
			public bool BreakBlock;
			/// <summary>
			/// In a default instance every flag is false and every nullable field is null, so
			/// missing damage, buff, ally or stun can be told apart from a zero value.
			/// </summary>
			public int? Damage;
			public CombatBuffType? BuffApplied;
			public CombatEntityType? SpawnAllyEntity;
			public float? StunDuration;
			public bool PlayerSwordDidBonusDamage;
		}

		internal struct BaseCombatStats
		{
			public List<int> Health;
			public List<int> Strength;
			public List<int> Speed;
			public List<int> Toughness;
			public List<int> Constitution;
			public List<int> Intelligence;
			public List<int> Accuracy;
			public List<int> StaminaRechargeRate;
		}
	}
}
