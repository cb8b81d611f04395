/*
 * Shows a balance table for one character stat at a time. There is a row for each level entry in
 * that stat's affected-stats array and a column for each public field of the matching balance
 * class. The comma and period keys step currentStatType back or forward and rebuild columns and
 * rows through SetupDataSet. Each row holds sliders made by reflection over fields tagged with a
 * float or int counter attribute, built from that field and the level's object in
 * GameStatePlayGame.balance. SaveData saves GameStatePlayGame.balance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.Debug;

namespace TopDownEditor
{
    class Editor_StatBalance : Editor_TableBase
    {
        #region privates
        /// <summary>
        /// Starts on STRENGTH. Every change to this field has to be followed by SetupDataSet so
        /// that the table matches it.
        /// </summary>
        StatType currentStatType = StatType.STRENGTH;
        #endregion

        #region publics
        public Editor_StatBalance()
        {
            SetupDataSet();
        }

        #region overrides
        public override void Update()
        {
            base.Update();

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemComma))
            {
                // AdjustEnum moves one StatType value back, and SetupDataSet then replaces columns
                // and fullDataList with new lists for that stat.
                currentStatType = (StatType)UtilityFunctions.AdjustEnum<StatType>((int)currentStatType, -1);
                SetupDataSet();
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemPeriod))
            {
                currentStatType = (StatType)UtilityFunctions.AdjustEnum<StatType>((int)currentStatType, 1);
                SetupDataSet();
            }
        }
        #endregion
        #endregion

        #region privates
        /// <summary>
        /// Order matters here: columns and their filtering come before rows, and
        /// RefreshFilteredList then builds the view from the new fullDataList. A stat type missing
        /// from the switch leaves only the name column and no rows.
        /// </summary>
        void SetupDataSet()
        {
            // SETUP COLUMNS

            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });

            SetupColumnsForStat();
            SetupColumnFiltering();

            // SETUP DATA

            fullDataList = new List<RowValue>();

            switch (currentStatType)
            {
                case StatType.INTELLIGENCE:
                    // Row index i is the position in the array and is later labelled as level i +
                    // 1.
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.intelligenceAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.intelligenceAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.intelligenceAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.STRENGTH:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.strengthAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.strengthAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.strengthAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.STAMINA:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.staminaAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.staminaAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.staminaAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.BARTER:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.barterAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.barterAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.barterAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.CHARM:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.charmAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.charmAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.charmAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.ACCURACY:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.accuracyAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.accuracyAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.accuracyAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.CONSTITUTION:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.constitutionAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.constitutionAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.constitutionAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.TOUGHNESS:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.toughnessAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.toughnessAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.toughnessAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.SPEED:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.speedAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.speedAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.speedAffectedStats[i].GetType(), i));
                    }
                    break;
                case StatType.VIRILITY:
                    for (int i = 0; i < GameStatePlayGame.balance.characterStatBalance.virilityAffectedStats.Length; i++)
                    {
                        fullDataList.Add(CreateStatValue(GameStatePlayGame.balance.characterStatBalance.virilityAffectedStats[i], GameStatePlayGame.balance.characterStatBalance.virilityAffectedStats[i].GetType(), i));
                    }
                    break;
            }

            // FINALISE
            RefreshFilteredList();
        }

        /// <summary>
        /// Walks the same GetFields list as SetupColumnsForStat. A field gets a slider only when it
        /// carries FloatCounterAttribute, which is checked first, or CounterAttribute, and the
        /// slider takes the field's tooltip when one exists.
        /// </summary>
        RowValue CreateStatValue(object target, Type targetType, int index)
        {

            List<GUIControlSlider> sliders = new List<GUIControlSlider>();
            Type balancingClass = GetBalanceClass();

            if (balancingClass != null)
            {
                int sliderIndex = 0;
                foreach (FieldInfo info in balancingClass.GetFields())
                {
                    GUIControlSlider slider = null;

                    FloatCounterAttribute floatAttribute = info.TryGetAttribute<FloatCounterAttribute>(true);
                    if (floatAttribute != null)
                    {
                        FloatVariable counter = floatAttribute.GetFloatVariable(info, target);
                        counter.Text = "{0}";

                        slider = BaseGame.CreateSliderForDebug(info, target, counter);
                    }
                    else
                    {
                        CounterAttribute intAttribute = info.TryGetAttribute<CounterAttribute>(true);
                        if (intAttribute != null)
                        {
                            IntVariable counter = intAttribute.GetIntVariable(info, target);
                            counter.Text = "{0}";

                            slider = BaseGame.CreateSliderForDebug(info, target, counter);
                        }
                    }

                    if (slider != null)
                    {
                        TooltipAttribute tooltipAttrib = info.TryGetAttribute<TooltipAttribute>(true);
                        if (tooltipAttrib != null)
                        {
                            slider.SetTooltip(tooltipAttrib.Text, Vector2.Zero);
                        }

                        sliders.Add(slider);
                        sliderIndex++;
                        // The count rises after each slider is added, so the 21st slider throws,
                        // the same limit the column setup enforces.
                        if (sliderIndex > 20)
                        {
                            throw new Exception("Currently only 20 stats are handled");
                        }
                    }
                }
            }

            // Label example: STRENGTH at index 2 reads STRENGTH 3, with [P1] appended when a new
            // PlayerSavedData has strength 3.
            return new StatValue(sliders, (currentStatType + " " + (index + 1)) + (IsPlayerLevel(currentStatType, index + 1) ? " [P1]" : ""));
        }

        bool IsPlayerLevel(StatType currentStatType, int level)
        {
            // Builds a fresh PlayerSavedData on each call, so the comparison uses the values a
            // newly made PlayerSavedData holds.
            PlayerSavedData testPSD = new PlayerSavedData();
            return testPSD.characterStats.GetPlayerStat(currentStatType) == level;
        }

        void SetupColumnsForStat()
        {
            Type balancingClass = GetBalanceClass();

            if (balancingClass != null)
            {
                int sliderIndex = 0;
                foreach (FieldInfo info in balancingClass.GetFields())
                {
                    // Column types are assigned in sequence from Stat1, so field n, counting from
                    // 0, uses Stat1 + n. Every public field gets a column, tagged or not, and the
                    // field name is passed to the Column constructor.
                    columns.Add(new Column(info.Name) { type = (ColumnType)((int)ColumnType.Stat1 + sliderIndex) });
                    sliderIndex++;

                    TooltipAttribute tooltipAttrib = info.TryGetAttribute<TooltipAttribute>(true);
                    if (tooltipAttrib != null)
                    {
                        columns[columns.Count - 1].Tooltip = tooltipAttrib.Text;
                    }

                    // The 21st field throws before any further Stat column type is used.
                    if (sliderIndex > 20)
                    {
                        throw new Exception("Currently only 20 stats are handled");
                    }
                }
            }
        }


        /// <summary>
        /// Maps each handled StatType to its balance class. Any other value yields null, and then
        /// both reflection methods add nothing.
        /// </summary>
        Type GetBalanceClass()
        {
            switch (currentStatType)
            {
                case StatType.INTELLIGENCE:
                    return typeof(IntelligenceAffectedStats);
                case StatType.STRENGTH:
                    return typeof(StrengthAffectedStats);
                case StatType.STAMINA:
                    return typeof(StaminaAffectedStats);
                case StatType.BARTER:
                    return typeof(BarterAffectedStats);
                case StatType.CHARM:
                    return typeof(CharmAffectedStats);
                case StatType.ACCURACY:
                    return typeof(AccuracyAffectedStats);
                case StatType.CONSTITUTION:
                    return typeof(ConstitutionAffectedStats);
                case StatType.TOUGHNESS:
                    return typeof(ToughnessAffectedStats);
                case StatType.SPEED:
                    return typeof(SpeedAffectedStats);
                case StatType.VIRILITY:
                    return typeof(VirilityAffectedStats);
            }

            return null;
        }

        protected override void SaveData()
        {
            // Saves through GameStatePlayGame.balance as a whole, whichever stat type is currently
            // shown.
            GameStatePlayGame.balance.Save();
        }
        #endregion
    }
}
