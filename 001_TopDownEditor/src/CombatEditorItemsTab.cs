/*
 * Shows the editable fields of one combat item, chosen from a dropdown of every key in
 * CombatData.ItemData, and writes changes back into that item's CombatItemData. SetItemLookup
 * clears the container and builds a row only for each optional field that currently has a value.
 * Fields can therefore be edited here but not added or removed. A dropdown change only stores the
 * new key in SetNextItemLookup, and Update performs the rebuild on its next call and clears the
 * request. Numeric boxes ignore text that fails to parse, so the previous value is kept.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Linq;
using TopDownEditor.Combat;
using TopDownEditor.Editor.Combat;

namespace TopDownEditor
{
    public class CombatEditorItemsTab : CombatEditorTab
    {
        public ItemLookup CurrentItemLookup;
        /// <summary>
        /// Item names in the order the ItemData keys enumerate. The dropdown's options and its
        /// selected index both come from this array.
        /// </summary>
        public string[] ItemsArray;
        /// <summary>
        /// Pending selection set by the dropdown handler. Update applies it once and resets it to
        /// null.
        /// </summary>
        public ItemLookup? SetNextItemLookup;
        public CombatEditorItemsTab() : base("Items")
        {
            ItemsArray = CombatData.ItemData.Keys.Select(i => i.ToString()).ToArray();
            // Builds the first panel for the first key, so ItemData needs at least one entry or
            // indexing ItemsArray[0] throws.
            SetItemLookup(ItemsArray[0].ConvertTo<ItemLookup>());
        }

        public override void Update()
        {
            base.Update();

            // The rebuild runs here rather than in the dropdown handler, so the container is not
            // cleared while its own dropdown is raising ChangedIndex.
            if (SetNextItemLookup.HasValue)
            {
                SetItemLookup(SetNextItemLookup.Value);
                SetNextItemLookup = null;
            }
        }

        public void SetItemLookup(ItemLookup itemLookup)
        {
            // Every rebuild starts from an empty container, so no controls from the previously
            // shown item remain.
            ControlContainer.ClearControls();
            ControlContainer.ControlPaddingX = 5;

            CurrentItemLookup = itemLookup;

            // Array.IndexOf compares the enum's name with the stored strings. Both come from
            // ToString on ItemLookup, so any key taken from ItemData is found.
            GUIControlDropdown itemDropdown = new GUIControlDropdown(new Rectangle(0, 0, 250, 25), "Item", ItemsArray, Array.IndexOf(ItemsArray, CurrentItemLookup.ToString()));
            itemDropdown.ChangedIndex = (index) =>
            {
                if (Enum.TryParse(itemDropdown.CurrentOption, out ItemLookup result))
                {
                    SetNextItemLookup = result;
                }
            };
            ControlContainer.AddControlNewLine(itemDropdown);

            // A key missing from ItemData leaves a panel with only the dropdown.
            if (!CombatData.ItemData.TryGetValue(itemLookup, out CombatItemData item))
            {
                return;
            }

            // The buff type is shown as a plain label, with no way to edit it.
            if(item.StatsBuffType.HasValue)
            {
                GUIControlLabel statsBuffLabel = ControlContainer.CreateLabel(item.StatsBuffType.Value.ToString(), 200);
                ControlContainer.AddControlNewLine(statsBuffLabel);
            }

            // Rows only appear when the value exists. An item without a buff duration gets no row
            // for it and cannot be given one here.
            if (item.StatsBuffDuration.HasValue)
            {
                GUIControlLabel statsBuffLabel = ControlContainer.CreateLabel("Stat Buff Time", 200);
                GUIControlTextBox statsBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuffDuration.Value.ToString(), 200);
                statsBuffTextbox.NameChanged += (text) =>
                {
                    // float.TryParse uses the current culture's number format, so the accepted
                    // decimal separator depends on the machine's settings.
                    if (float.TryParse(text, out float result))
                    {
                        item.StatsBuffDuration = result;
                    }
                };
                ControlContainer.AddControlNewLine(statsBuffLabel);
                ControlContainer.AddControlSameLine(statsBuffTextbox);
            }

            // One row per stat of the buff. Each handler parses an int and replaces only its own
            // stat, and the Buff STA row edits StaminaRechargeRate.
            if (item.StatsBuff.HasValue)
            {
                GUIControlLabel hpBuffLabel = ControlContainer.CreateLabel("Buff HP", 200);
                GUIControlTextBox hpBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuff.Value.Health.ToString(), 200);
                hpBuffTextbox.NameChanged += (text) =>
                {
                    if(int.TryParse(text, out int result))
                    {
                        // CombatStats sits in a Nullable, so it is a value type and Value returns
                        // a copy. Assigning a field on Value directly would not compile, so the
                        // copy is changed and assigned back. For example, with Health 10, typing
                        // 15 stores a copy with Health 15 and every other stat unchanged.
                        CombatStats stats = item.StatsBuff.Value;
                        stats.Health = result;
                        item.StatsBuff = stats;
                    }
                };
                ControlContainer.AddControlNewLine(hpBuffLabel);
                ControlContainer.AddControlSameLine(hpBuffTextbox);

                GUIControlLabel strBuffLabel = ControlContainer.CreateLabel("Buff STR", 200);
                GUIControlTextBox strBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuff.Value.Strength.ToString(), 200);
                strBuffTextbox.NameChanged += (text) =>
                {
                    if (int.TryParse(text, out int result))
                    {
                        CombatStats stats = item.StatsBuff.Value;
                        stats.Strength = result;
                        item.StatsBuff = stats;
                    }
                };
                ControlContainer.AddControlNewLine(strBuffLabel);
                ControlContainer.AddControlSameLine(strBuffTextbox);

                GUIControlLabel spdBuffLabel = ControlContainer.CreateLabel("Buff Speed", 200);
                GUIControlTextBox spdBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuff.Value.Speed.ToString(), 200);
                spdBuffTextbox.NameChanged += (text) =>
                {
                    if (int.TryParse(text, out int result))
                    {
                        CombatStats stats = item.StatsBuff.Value;
                        stats.Speed = result;
                        item.StatsBuff = stats;
                    }
                };
                ControlContainer.AddControlNewLine(spdBuffLabel);
                ControlContainer.AddControlSameLine(spdBuffTextbox);

                GUIControlLabel tghBuffLabel = ControlContainer.CreateLabel("Buff TGH", 200);
                GUIControlTextBox tghBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuff.Value.Toughness.ToString(), 200);
                tghBuffTextbox.NameChanged += (text) =>
                {
                    if (int.TryParse(text, out int result))
                    {
                        CombatStats stats = item.StatsBuff.Value;
                        stats.Toughness = result;
                        item.StatsBuff = stats;
                    }
                };
                ControlContainer.AddControlNewLine(tghBuffLabel);
                ControlContainer.AddControlSameLine(tghBuffTextbox);

                GUIControlLabel conBuffLabel = ControlContainer.CreateLabel("Buff CON", 200);
                GUIControlTextBox conBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuff.Value.Constitution.ToString(), 200);
                conBuffTextbox.NameChanged += (text) =>
                {
                    if (int.TryParse(text, out int result))
                    {
                        CombatStats stats = item.StatsBuff.Value;
                        stats.Constitution = result;
                        item.StatsBuff = stats;
                    }
                };
                ControlContainer.AddControlNewLine(conBuffLabel);
                ControlContainer.AddControlSameLine(conBuffTextbox);

                GUIControlLabel intBuffLabel = ControlContainer.CreateLabel("Buff INT", 200);
                GUIControlTextBox intBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuff.Value.Intelligence.ToString(), 200);
                intBuffTextbox.NameChanged += (text) =>
                {
                    if(int.TryParse(text, out int result))
                    {
                        CombatStats stats = item.StatsBuff.Value;
                        stats.Intelligence = result;
                        item.StatsBuff = stats;
                    }
                };
                ControlContainer.AddControlNewLine(intBuffLabel);
                ControlContainer.AddControlSameLine(intBuffTextbox);

                GUIControlLabel accBuffLabel = ControlContainer.CreateLabel("Buff ACC", 200);
                GUIControlTextBox accBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuff.Value.Accuracy.ToString(), 200);
                accBuffTextbox.NameChanged += (text) =>
                {
                    if (int.TryParse(text, out int result))
                    {
                        CombatStats stats = item.StatsBuff.Value;
                        stats.Accuracy = result;
                        item.StatsBuff = stats;
                    }
                };
                ControlContainer.AddControlNewLine(accBuffLabel);
                ControlContainer.AddControlSameLine(accBuffTextbox);

                GUIControlLabel staBuffLabel = ControlContainer.CreateLabel("Buff STA", 200);
                GUIControlTextBox staBuffTextbox = ControlContainer.CreateTextbox(item.StatsBuff.Value.StaminaRechargeRate.ToString(), 200);
                staBuffTextbox.NameChanged += (text) =>
                {
                    if (int.TryParse(text, out int result))
                    {
                        CombatStats stats = item.StatsBuff.Value;
                        stats.StaminaRechargeRate = result;
                        item.StatsBuff = stats;
                    }
                };
                ControlContainer.AddControlNewLine(staBuffLabel);
                ControlContainer.AddControlSameLine(staBuffTextbox);
            }

            // Damage is parsed as an int, so text such as 2.5 is rejected and the old value kept.
            if(item.Damage.HasValue)
            {
                GUIControlLabel staBuffLabel = ControlContainer.CreateLabel("Damage", 200);
                GUIControlTextBox staBuffTextbox = ControlContainer.CreateTextbox(item.Damage.Value.ToString(), 200);
                staBuffTextbox.NameChanged += (text) =>
                {
                    if (int.TryParse(text, out int result))
                    {
                        item.Damage = result;
                    }
                };
                ControlContainer.AddControlNewLine(staBuffLabel);
                ControlContainer.AddControlSameLine(staBuffTextbox);
            }

            // Healing accepts decimals, such as 0.5 or 50, and stores whatever parses without any
            // range check.
            if (item.HealingPercentage.HasValue)
            {
                GUIControlLabel healingLabel = ControlContainer.CreateLabel("Healing %", 200);
                GUIControlTextBox healingTextbox = ControlContainer.CreateTextbox(item.HealingPercentage.Value.ToString(), 200);
                healingTextbox.NameChanged += (text) =>
                {
                    if (float.TryParse(text, out float result))
                    {
                        item.HealingPercentage = result;
                    }
                };
                ControlContainer.AddControlNewLine(healingLabel);
                ControlContainer.AddControlSameLine(healingTextbox);
            }

            // Unlike the rows above, this one has no HasValue check and appears for every item
            // found in ItemData. Its handler copies Checked each time the event fires.
            GUIControlCheckbox removeDebuffsCheckbox = ControlContainer.CreateCheckbox("Remove Debuffs?", item.RemoveDebuffs, 200);
            removeDebuffsCheckbox.EnabledChanged = () =>
            {
                item.RemoveDebuffs = removeDebuffsCheckbox.Checked;
            };
            ControlContainer.AddControlNewLine(removeDebuffsCheckbox);

        }
    }
}
