using System.Collections.Generic;
using TopDownEditor.Combat;

namespace TopDownEditor.Editor.Combat
{
	/// <summary>
	/// Common utilities for combat editors.
	/// </summary>
	public static class CombatEditorUtil
	{
		/// <summary>
		/// A list of combat entity types that should be excluded from the encounter editor entity type picker pane.
		/// </summary>
		public static readonly List<CombatEntityType> ExcludeEntityTypes = new List<CombatEntityType>
		{
			CombatEntityType.Player,
			CombatEntityType.Pet
		};

		/// <summary>
		/// Returns a list of names of entity types that should display in the encounter editor entity type picker pane.
		/// </summary>
		public static List<string> GetEntityTypes()
		{
			List<string> filtered = new List<string>();
			// Every enum value is tried, but a type only appears if it is not excluded and also
			// has an entry in CombatData.EntityStatsData, so types without stats data are hidden
			// from the picker.
			foreach(CombatEntityType e in System.Enum.GetValues(typeof(CombatEntityType)))
			{
				CombatEntityData data;
				if(!ExcludeEntityTypes.Contains(e) && CombatData.EntityStatsData.TryGetValue(e, out data))
				{
					// Names come from ToString, so renaming an enum member changes the string the
					// picker shows and returns.
					filtered.Add(e.ToString());
				}
			}
			return filtered;
		}
	}
}
