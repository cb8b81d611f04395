/*
 * Builds a grid of labelled stat rows and fills it from the player, an NPC or an item's trait
 * effects. The four static arrays are parallel: index i of each string array belongs to Stats[i],
 * and the GetStat lookups search Stats and read the matching key. For each stat it shows, the
 * constructor creates a container holding a name, a value label and a modifier label, and records
 * them in dictionaries keyed by stat; stats left out through limitStats get no entries. The Set
 * methods then write values, signed modifiers, colours and visibility into those labels. After
 * each text change the modifier label is shifted left by its rendered width, so its right edge
 * stays fixed.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI
{
    class NPCStats : UIElementBase
    {
        /// <summary>
        /// This order fixes the layout: indices 0 to 4 form the first column and 5 to 9 the second,
        /// and each string array below must keep the same order.
        /// </summary>
        public static readonly StatType[] Stats = new StatType[] { StatType.ACCURACY, StatType.BARTER, StatType.CHARM, StatType.CONSTITUTION, StatType.INTELLIGENCE, StatType.SPEED, StatType.STAMINA, StatType.STRENGTH, StatType.TOUGHNESS, StatType.VIRILITY };
        public static readonly string[] StatStrings = new string[] { "UI_Stats_Accuracy", "UI_Stats_Barter", "UI_Stats_Charm", "UI_Stats_Constitution", "UI_Stats_Intelligence", "UI_Stats_Speed", "UI_Stats_Stamina", "UI_Stats_Strength", "UI_Stats_Toughness", "UI_Stats_Virility" };
        public static readonly string[] StatDescStrings = new string[] { "UI_StatsDesc_Accuracy", "UI_StatsDesc_Barter", "UI_StatsDesc_Charm", "UI_StatsDesc_Constitution", "UI_StatsDesc_Intelligence", "UI_StatsDesc_Speed", "UI_StatsDesc_Stamina", "UI_StatsDesc_Strength", "UI_StatsDesc_Toughness", "UI_StatsDesc_Virility" };
        public static readonly string[] StatPlayerDescStrings = new string[] { "UI_StatsDescPlayer_Accuracy", "UI_StatsDescPlayer_Barter", "UI_StatsDescPlayer_Charm", "UI_StatsDescPlayer_Constitution", "UI_StatsDescPlayer_Intelligence", "UI_StatsDescPlayer_Speed", "UI_StatsDescPlayer_Stamina", "UI_StatsDescPlayer_Strength", "UI_StatsDescPlayer_Toughness", "UI_StatsDescPlayer_Virility" };

        /// <summary>
        /// Keyed by stat and filled only for stats the constructor shows; tooltips stays empty when
        /// showTooltips is false.
        /// </summary>
        Dictionary<StatType, UILabel> names;
        Dictionary<StatType, UILabel> perms;
        Dictionary<StatType, UILabel> pluses;
        Dictionary<StatType, Tooltip> tooltips;
        /// <summary>
        /// Modifier colours, picked once from the text style: plain green and red for the UI_WINDOW
        /// styles, the light variants otherwise.
        /// </summary>
        Color green;
        Color red;


        /// <summary>
        /// Linear search over Stats; a stat outside the array yields the UI_Unknown text. The two
        /// methods below follow the same pattern with their own key arrays.
        /// </summary>
        public static string GetStatName(StatType stat)
        {
            for (int a = 0; a < Stats.Length; a++)
            {
                if (Stats[a] == stat)
                {
                    return TextManager.Get(StatStrings[a]);
                }
            }

            return TextManager.Get("UI_Unknown");
        }

        public static string GetStatDesc(StatType stat)
        {
            for (int a = 0; a < Stats.Length; a++)
            {
                if (Stats[a] == stat)
                {
                    return TextManager.Get(StatDescStrings[a]);
                }
            }

            return TextManager.Get("UI_Unknown");
        }

        public static string GetStatDescPlayer(StatType stat)
        {
            for (int a = 0; a < Stats.Length; a++)
            {
                if (Stats[a] == stat)
                {
                    return TextManager.Get(StatPlayerDescStrings[a]);
                }
            }

            return TextManager.Get("UI_Unknown");
        }


        /// <summary>
        /// Height holds five rows in two columns or ten rows in one, each verticalSpread tall.
        /// </summary>
        public NPCStats(UIElementBase parent, int xOffset, int yOffset, int width, int verticalSpread = 18, TextStyleEnum textStyle = TextStyleEnum.UI_WINDOW, bool twoColumns = true, List<StatType> limitStats = null, bool showTooltips = true)
            : base(parent, new Rectangle(xOffset, yOffset, width, (twoColumns ? 5 : 10) * verticalSpread), false)
        {
            names = new Dictionary<StatType, UILabel>(10);
            perms = new Dictionary<StatType, UILabel>(10);
            pluses = new Dictionary<StatType, UILabel>(10);
            tooltips = new Dictionary<StatType, Tooltip>(10);

            green = (textStyle == TextStyleEnum.UI_WINDOW || textStyle == TextStyleEnum.UI_WINDOW_SELECTED) ? TextStyleManager.COLOR_UI_GREEN : TextStyleManager.COLOR_UI_GREEN_LIGHT;
            red = (textStyle == TextStyleEnum.UI_WINDOW || textStyle == TextStyleEnum.UI_WINDOW_SELECTED) ? TextStyleManager.COLOR_UI_RED : TextStyleManager.COLOR_UI_RED_LIGHT;

            int y = 0;
            // y2 is the column and x the row within it, so Stats[y2 * 5 + x] walks the array in
            // order; y counts only the rows actually created.
            for (int y2 = 0; y2 < 2; y2++)
            {
                for (int x = 0; x < 5; x++)
                {
                    StatType stat = Stats[y2 * 5 + x];
                    if (limitStats == null || limitStats.Contains(stat))
                    {
                        string statString = TextManager.Get(StatStrings[y2 * 5 + x]);

                        // With two columns and width 200, column 1 starts at x 100 and each
                        // container is 100 wide. In one column each container is 200 wide and rows
                        // run from 0 to 9.
                        int xOff = y2 * width / 2;
                        int yOff = x * verticalSpread;
                        int plusXOff = xOff + width / 2;
                        int verticalCenter = width / 2;
                        if (!twoColumns)
                        {
                            xOff = 0;
                            yOff = (x + y2 * 5) * verticalSpread;
                            plusXOff = xOff + width;
                            verticalCenter += width / 2;
                        }
                        // With a filter, rows are packed by the running count y, so gaps from
                        // skipped stats close up; e.g. ACCURACY and SPEED alone get y offsets 0
                        // and verticalSpread.
                        if (limitStats != null)
                        {
                            yOff = y * verticalSpread;
                        }

                        UIEmpty container = new UIEmpty(this, new Rectangle(xOff, yOff, verticalCenter, verticalSpread)) { Selectable = showTooltips };

                        // The value label is right-aligned text anchored 18 pixels before the
                        // container's right edge, and the modifier label starts 2 pixels before
                        // that edge; the Set methods later pull the modifier left by its own
                        // width.
                        names.Add(stat, new UILabel(container, statString, Point.Zero, UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, textStyle));
                        perms.Add(stat, new UILabel(container, "", new Point(verticalCenter - 18, 0), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, textStyle).Align(Aligns.Left) as UILabel);
                        pluses.Add(stat, new UILabel(container, "", new Point(verticalCenter - 2, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, textStyle).Align(Aligns.Left) as UILabel);

                        if (showTooltips)
                        {
                            tooltips.Add(stat, new Tooltip(container, GetStatDesc(stat)));
                        }

                        y++;
                    }
                }
            }
        }

        /// <summary>
        /// Shows raw base stats with modifier labels hidden, and gives tooltips the player-specific
        /// descriptions. It indexes perms for every entry of Stats without a ContainsKey check, so
        /// it expects all ten stats to have labels.
        /// </summary>
        public void SetPlayerBaseStats()
        {
            foreach (StatType statType in Stats)
            {
                StatType stat = statType;

                int baseStat = GameStatePlayGame.saveData.PlayerData.characterStats.GetRawBaseStat(stat);

                perms[stat].SetText(StringCache.Get(baseStat));
                pluses[stat].Visible = false;

                // Update tooltip.
                if (tooltips.ContainsKey(statType))
                {
                    tooltips[statType].SetText(GetStatDescPlayer(statType));
                }

                // Hack alert:  Do not show virility for child stage character
                if (stat == StatType.VIRILITY && GameStatePlayGame.player.Age < ScriptSim_NPC.AdultChange)
                {
                    names[stat].Visible = false;
                    perms[stat].Visible = false;
                    if (tooltips.ContainsKey(statType))
                    {
                        tooltips[stat].SetText("");
                    }
                }
            }
        }


        /// <summary>
        /// Shows each present stat's permanent value plus the temporary modifier that
        /// TemporaryModifier writes into plus through ref.
        /// </summary>
        public void SetPlayer(bool includeCurrentTempModifiers = true)
        {
            includeCurrentTempModifiers = true;

            foreach (StatType statType in Stats)
            {
                StatType stat = statType;
                if (perms.ContainsKey(stat))
                {
                    int permStat = GameStatePlayGame.saveData.PlayerData.characterStats.PermanentStat(stat);
                    int plus = 0;
                    int tempStat = includeCurrentTempModifiers ? GameStatePlayGame.saveData.PlayerData.characterStats.TemporaryModifier(stat, ref plus) : 0;

                    perms[stat].SetText(StringCache.Get(permStat));

                    // Positive modifiers get an explicit plus sign, e.g. 3 shows as +3. Negatives
                    // go through StringCache.Get with no added prefix, and zero leaves the label
                    // empty.
                    if (plus > 0)
                    {
                        pluses[statType].SetText(string.Format("+{0}", plus));
                    }
                    else if (plus < 0)
                    {
                        pluses[statType].SetText(StringCache.Get(plus));
                    }
                    else
                    {
                        pluses[statType].SetText("");
                    }

                    // Must run after SetText because RenderedWidth depends on the new text. With
                    // an original x of 98 and a 12-pixel-wide +3, the label starts at 86, keeping
                    // its right edge at 98.
                    pluses[stat].Offset.X = pluses[stat].OriginalOffset.X - pluses[stat].RenderedWidth;
                    // Zero also picks red, but the label is empty then.
                    pluses[stat].OverrideInnerColor = (plus > 0) ? green : red;

                    // Show visibility if we previously hid it
                    names[statType].Visible = true;
                    perms[statType].Visible = true;
                    pluses[statType].Visible = true;

                    // Update tooltip.
                    if (tooltips.ContainsKey(statType))
                    {
                        tooltips[statType].SetText(GetStatDescPlayer(statType));
                    }

                    // Hack alert:  Do not show virility for child stage character
                    if (stat == StatType.VIRILITY && GameStatePlayGame.player.Age < ScriptSim_NPC.AdultChange)
                    {
                        names[stat].Visible = false;
                        perms[stat].Visible = false;
                        pluses[stat].Visible = false;
                        if (tooltips.ContainsKey(statType))
                        {
                            tooltips[stat].SetText("");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// With no sim, names stay visible, values and modifiers are hidden, and tooltips show the
        /// generic descriptions. Otherwise values come from sim.stats, and overrideAge is passed to
        /// PermanentStat and also counts in the virility check below.
        /// </summary>
        public void SetSim(ScriptSim_NPC sim, bool includeCurrentTempModifiers = true, int? overrideAge = null, bool mustKnowName = false)
        {
            if (sim == null)
            {
                foreach (StatType statType in Stats)
                {
                    StatType stat = statType;

                    if (!names.ContainsKey(stat))
                    {
                        continue;
                    }

                    names[stat].Visible = true;
                    perms[stat].Visible = false;
                    pluses[stat].Visible = false;

                    // Update tooltip.
                    if (tooltips.ContainsKey(statType))
                    {
                        tooltips[statType].SetText(GetStatDesc(statType));
                    }
                }

                return;
            }

            // Whether the player knows the sim's name; when mustKnowName is set and the name is
            // unknown, values show as ? and modifiers stay empty.
            bool known = sim.PlayerKnows(InfoType.NAME);
            includeCurrentTempModifiers = true;

            foreach (StatType statType in Stats)
            {
                StatType stat = statType;
                // Read for every stat, including those without labels; only present stats are
                // written below.
                int permStat = sim.stats.PermanentStat(stat, overrideAge);
                int plus = 0;
                int tempStat = includeCurrentTempModifiers ? sim.stats.TemporaryModifier(stat, ref plus) : 0;

                if (perms.ContainsKey(statType))
                {
                    perms[stat].SetText((!mustKnowName || known) ? StringCache.Get(permStat) : "?");

                    if (plus > 0 && (!mustKnowName || known))
                    {
                        pluses[statType].SetText(string.Format("+{0}", plus));
                    }
                    else if (plus < 0 && (!mustKnowName || known))
                    {
                        pluses[statType].SetText(StringCache.Get(plus));
                    }
                    else
                    {
                        pluses[statType].SetText("");
                    }

                    pluses[stat].Offset.X = pluses[stat].OriginalOffset.X - pluses[stat].RenderedWidth;
                    pluses[stat].OverrideInnerColor = (plus > 0) ? green : red;

                    // Show visibility if we previously hid it
                    names[statType].Visible = true;
                    perms[statType].Visible = true;
                    pluses[statType].Visible = true;

                    // Update tooltip.
                    if (tooltips.ContainsKey(statType))
                    {
                        tooltips[statType].SetText(GetStatDesc(statType));
                    }

                    // Hack alert:  Do not show virility for child stage character
                    if (stat == StatType.VIRILITY && (!sim.IsAdult() || (overrideAge.HasValue && overrideAge.Value < ScriptSim_NPC.AdultChange)))
                    {
                        names[stat].Visible = false;
                        perms[stat].Visible = false;
                        pluses[stat].Visible = false;
                        if (tooltips.ContainsKey(statType))
                        {
                            tooltips[stat].SetText("");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the modifier labels with the stat effects of a TraitEffect built from the item;
        /// permanent values are left as they are. SetStatModifier indexes pluses directly, so every
        /// stat in Stats needs a label.
        /// </summary>
        public void OverrideWithItemStats(PickupableObject obj)
        {
            TraitEffect effects = new TraitEffect(obj);
            foreach (StatType stat in Stats)
            {
                int amount = effects.GetStatEffect(stat);
                SetStatModifier(stat, amount);
            }
        }

        /// <summary>
        /// Only stats that have a modifier label are cleared before the one stat is set, so at most
        /// one modifier stays visible.
        /// </summary>
        public void SetSingleStatModifier(StatType stat, int amount)
        {
            // Zero out the others
            foreach (var kvp in pluses)
            {
                SetStatModifier(kvp.Key, 0);
            }

            // Set the specified one
            SetStatModifier(stat, amount);
        }

        /// <summary>
        /// Non-zero amounts are shown with a sign and a shake; zero empties and hides the label.
        /// </summary>
        private void SetStatModifier(StatType stat, int amount)
        {
            // Rectangle is a value type, so this is a copy. Comparing it after the reposition lets
            // UpdatePosition run only when the offset actually changed.
            Rectangle oldOffset = pluses[stat].Offset;
            if (amount != 0)
            {
                if (amount > 0)
                {
                    pluses[stat].SetText(string.Format("+{0}", amount));
                }
                else
                {
                    pluses[stat].SetText(StringCache.Get(amount));
                }
                pluses[stat].Shake(1f, ShakeModes.Active);

                pluses[stat].Visible = true;
            }
            else
            {
                pluses[stat].SetText("");

                pluses[stat].Visible = false;
            }

            pluses[stat].Offset.X = pluses[stat].OriginalOffset.X - pluses[stat].RenderedWidth;
            pluses[stat].OverrideInnerColor = (amount > 0) ? green : red;

            if (oldOffset != pluses[stat].Offset)
            {
                pluses[stat].UpdatePosition();
            }
        }
    }
}
