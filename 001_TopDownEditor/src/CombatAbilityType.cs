/*
 * Lists the combat abilities, valued from zero upward in declaration order.
 */
namespace TopDownEditor
{
	public enum CombatAbilityType
	{
		Attack1,
		Attack2,
		NodeBlock,
		NodeDamage,
		Heal1,
		HealAll,
		BuffDamage,
		BuffDefence,
		DebuffDamage,
		DebuffDefence,
		SummonSkelly
	}
}
