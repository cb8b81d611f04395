/*
 * Exposes the Hob entity's base stamina recharge, health, intelligence and speed as integer
 * properties that read and write straight into the shared CombatData.EntityStatsData table, so
 * nothing is cached in this class.
 */
namespace TopDownEditor.Combat
{
    public class InGameCombatBalance
    {
		// Stamina Recharge Rate
		[MonoProtoFramework.CounterAttribute(0, 20)]
		public int BaseHobStaminaRecharge
        {
			get
            {
				// Only element 0 of each stat array is read here and written by the matching
				// setter; any later elements stay untouched.
				return CombatData.EntityStatsData[CombatEntityType.Hob].BaseStats.StaminaRechargeRate[0];
			}
			set
			{
				// Writes into the shared stats entry, so every reader of CombatData sees the new
				// value.
				CombatData.EntityStatsData[CombatEntityType.Hob].BaseStats.StaminaRechargeRate[0] = value;
			}
		}
		// Health
		[MonoProtoFramework.CounterAttribute(0, 20)]
		public int BaseHobHealth
		{
			get
			{
				return CombatData.EntityStatsData[CombatEntityType.Hob].BaseStats.Health[0];
			}
			set
			{
				CombatData.EntityStatsData[CombatEntityType.Hob].BaseStats.Health[0] = value;
			}
		}
		// Intelligence
		[MonoProtoFramework.CounterAttribute(0, 20)]
		public int BaseHobIntelligence
		{
			get
			{
				return CombatData.EntityStatsData[CombatEntityType.Hob].BaseStats.Intelligence[0];
			}
			set
			{
				CombatData.EntityStatsData[CombatEntityType.Hob].BaseStats.Intelligence[0] = value;
			}
		}
		// Speed
		[MonoProtoFramework.CounterAttribute(0, 20)]
		public int BaseHobSpeed
		{
			get
			{
				return CombatData.EntityStatsData[CombatEntityType.Hob].BaseStats.Speed[0];
			}
			set
			{
				CombatData.EntityStatsData[CombatEntityType.Hob].BaseStats.Speed[0] = value;
			}
		}
	}
}
