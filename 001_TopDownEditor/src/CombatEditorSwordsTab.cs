/*
 * Editor tab for one sword's entry in CombatData.SwordData. It shows a dropdown to pick the sword,
 * per-level damage controls, and rows of bonus values against enemy types that can be added,
 * edited and removed. Handlers write straight into the sword data object taken from the
 * dictionary. Rebuilding the controls is deferred: handlers only set SetNextItemLookup, and Update
 * applies it after base.Update. This way the container is cleared and rebuilt outside a control's
 * own event handler.
 */
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor;
using TopDownEditor.Combat;
using TopDownEditor.Editor.Combat;

namespace TopDownEditor
{
	public class CombatEditorSwordsTab : CombatEditorTab
	{
		public ItemLookup CurrentItemLookup = new ItemLookup();
		/// <summary>
		/// Null means no rebuild is pending; any value is consumed and reset by Update.
		/// </summary>
		public ItemLookup? SetNextItemLookup = null;

		/// <summary>
		/// Holds the SwordData keys as strings, used both as dropdown options and for finding the
		/// selected index.
		/// </summary>
		public string[] ItemsArray;
		public List<string> EntityTypes = new List<string>();

		public CombatEditorSwordsTab() : base("Swords")
		{
			EntityTypes = CombatEditorUtil.GetEntityTypes();
			ItemsArray = CombatData.SwordData.Keys.Select(i => i.ToString()).ToArray();

			// SwordData must hold at least one entry, or ItemsArray[0] throws; the tab opens on
			// the first key.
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

		/// <summary>
		/// Schedules a rebuild of the current sword so that added or removed bonus rows appear on
		/// the next Update.
		/// </summary>
		public void RefreshControls()
		{
			SetNextItemLookup = CurrentItemLookup;
		}

		public void SetItemLookup(ItemLookup itemLookup)
		{
			ControlContainer.ClearControls();
			ControlContainer.ControlPaddingX = 5;

			CurrentItemLookup = itemLookup;

			// The selected index comes from Array.IndexOf on the item's string form, so an item
			// not in the array gives -1.
			var itemDropdown = new GUIControlDropdown(new Microsoft.Xna.Framework.Rectangle(0, 0, 250, 25), "Sword", ItemsArray, Array.IndexOf(ItemsArray, CurrentItemLookup.ToString()));
			itemDropdown.ChangedIndex = delegate (int index)
			{
				ItemLookup itemLookupToSet;

				// Option text that does not parse as an ItemLookup is ignored, and no switch is
				// scheduled.
				if (Enum.TryParse(itemDropdown.CurrentOption, out itemLookupToSet))
				{
					SetNextItemLookup = itemLookupToSet;
				}
			};
			ControlContainer.AddControlNewLine(itemDropdown);

			// Without data for this item, only the sword dropdown is shown.
			if (!CombatData.SwordData.TryGetValue(itemLookup, out var swordData))
			{
				return;
			}

			ControlContainer.CreateStatsListControls("Damage/Level", swordData.DamagePerLevel, "Level {i}");

			GUIControlLabel bonusVsEnemyLabel = ControlContainer.CreateLabel("Bonus Vs Enemy Types", 200);
			GUIControlDropdown bonusVsEnemyTypeDropdown = ControlContainer.CreateDropdown("Entity Type", EntityTypes.ToArray(), null, 250);

			GUIControlButton addBonusVsEnemyTypeButton = ControlContainer.CreateButton("Add Enemy Type");
			addBonusVsEnemyTypeButton.Clicked += delegate (object sender)
			{
				CombatEntityType combatEntityTypeToAdd;

				// Unparseable options and types already present are ignored. A new type starts
				// with a bonus of 0, and a rebuild is scheduled to show its row.
				if (Enum.TryParse(bonusVsEnemyTypeDropdown.CurrentOption, out combatEntityTypeToAdd))
				{
					if (swordData.BonusVsEnemy.ContainsKey(combatEntityTypeToAdd))
					{
						return;
					}

					swordData.BonusVsEnemy.Add(combatEntityTypeToAdd, 0);
					RefreshControls();
				}
			};

			ControlContainer.AddControlNewLine(bonusVsEnemyLabel, new Microsoft.Xna.Framework.Point(0, 15));
			ControlContainer.AddControlNewLine(bonusVsEnemyTypeDropdown);
			ControlContainer.AddControlSameLine(addBonusVsEnemyTypeButton);

			bool first = true;

			foreach (var bonusVsEnemy in swordData.BonusVsEnemy)
			{
				// Copied to a local inside the loop so that each row's handlers refer to that
				// row's own enemy type.
				CombatEntityType bonusVsType = bonusVsEnemy.Key;
				GUIControlLabel bonusVsEnemyTypeLabel = ControlContainer.CreateLabel(bonusVsType.ToString(), 200);
				GUIControlTextBox bonusVsEnemyValueTextbox = ControlContainer.CreateStatTextbox(bonusVsEnemy.Value.ToString());
				GUIControlButton bonusVsEnemyRemoveBtn = ControlContainer.CreateButton("Remove");

				bonusVsEnemyValueTextbox.NameChanged = delegate (string text)
				{
					float valueToSet;

					// Only text that parses as a float is stored; invalid text leaves the stored
					// bonus unchanged. No rebuild is scheduled because the row already shows the
					// typed text.
					if (float.TryParse(text, out valueToSet))
					{
						swordData.BonusVsEnemy[bonusVsType] = valueToSet;
					}
				};

				bonusVsEnemyRemoveBtn.Clicked += delegate (object sender)
				{
					swordData.BonusVsEnemy.Remove(bonusVsType);
					RefreshControls();
				};

				// Only the first bonus row gets a 15-pixel vertical offset, which separates the
				// list from the add controls above it.
				ControlContainer.AddControlNewLine(bonusVsEnemyTypeLabel, first ? new Microsoft.Xna.Framework.Point(0, 15) : (Microsoft.Xna.Framework.Point?)null);
				ControlContainer.AddControlSameLine(bonusVsEnemyValueTextbox);
				ControlContainer.AddControlSameLine(bonusVsEnemyRemoveBtn);

				first = false;
			}
		}
	}
}
