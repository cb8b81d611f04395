/*
 * Editor tab for one entry in CombatData.WardsCharmsData, showing a dropdown of the keys and a
 * list of buff values by star rating. A selection change only sets SetNextItemLookup, and Update
 * applies it after base.Update, so the container is rebuilt outside the dropdown's handler.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Linq;
using TopDownEditor.Combat;

namespace TopDownEditor
{
	public class CombatEditorWardsCharmsTab : CombatEditorTab
	{
		public ItemLookup CurrentItemLookup = new ItemLookup();
		public ItemLookup? SetNextItemLookup = null;

		public string[] ItemsArray;

		public CombatEditorWardsCharmsTab() : base("Wards & Charms")
		{
			ItemsArray = CombatData.WardsCharmsData.Keys.Select(i => i.ToString()).ToArray();
			// WardsCharmsData must hold at least one entry, or ItemsArray[0] throws.
			SetItemLookup(ItemsArray[0].ConvertTo<ItemLookup>());
		}

		public override void Update()
		{
			base.Update();

			if (SetNextItemLookup != null)
			{
				SetItemLookup(SetNextItemLookup.Value);
				SetNextItemLookup = null;
			}
		}

		public void SetItemLookup(ItemLookup itemLookup)
		{
			ControlContainer.ClearControls();
			ControlContainer.ControlPaddingX = 5;

			CurrentItemLookup = itemLookup;

			var itemDropdown = new GUIControlDropdown(new Microsoft.Xna.Framework.Rectangle(0, 0, 250, 25), "Ward/Charm", ItemsArray, Array.IndexOf(ItemsArray, CurrentItemLookup.ToString()));
			itemDropdown.ChangedIndex = delegate (int index)
			{
				ItemLookup itemLookupToSet;

				if (Enum.TryParse(itemDropdown.CurrentOption, out itemLookupToSet))
				{
					SetNextItemLookup = itemLookupToSet;
				}
			};

			ControlContainer.AddControlNewLine(itemDropdown);

			// When the selected item has no data, only the dropdown is shown.
			if (!CombatData.WardsCharmsData.TryGetValue(itemLookup, out var wardCharmData))
			{
				return;
			}

			ControlContainer.CreateStatsListControls("Value/Rating", wardCharmData.BuffValueByStarRating, "{i} Stars");
		}		
	}
}
