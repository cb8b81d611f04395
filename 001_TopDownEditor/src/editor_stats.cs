/*
 * Provides a full-screen editor mode that shows the permanent NPCs as a table of ten base stats
 * and lets them be changed in place. DrawOverlay paints the table and, while doing so, records the
 * row under the mouse in itemIDAtMouse and the stat column in currentColumn. Update then reads
 * those two fields to apply arrow-key or shift-scroll edits and clipboard pastes, so an edit
 * always acts on the hover state of the last drawn frame. Each change goes to both the NPC's live
 * stats and its entry in NPCInfoManager.InfoPresets. Pasted numbers are turned back into base
 * stats by trying base values against the age-dependent stat getters.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Stat table editor mode; all hover state is kept in fields because it is found during drawing
    /// and used during the next update.
    /// </summary>
    internal class Editor_Stats : EditorMode
    {
        /// <summary>
        /// NPC rows in the order of SimManager.PermanentSims; itemOffset and itemIDAtMouse are
        /// indices into this list, which is filled once in the constructor.
        /// </summary>
        private List<ScriptSim_NPC> nPCs;
        /// <summary>
        /// Index of the first NPC row drawn; the wheel moves it in steps of five, Home sets it to 0
        /// and End to the last index.
        /// </summary>
        private int itemOffset;
        /// <summary>
        /// Index into nPCs of the row under the mouse, or -1 for none; because only DrawOverlay
        /// sets it, nothing can be edited before the first draw.
        /// </summary>
        private int itemIDAtMouse = -1;
        /// <summary>
        /// Stat column whose heading span contains the mouse X; DrawOverlay resets it to
        /// INTELLIGENCE each frame, so that column is edited when the mouse X is outside every
        /// heading.
        /// </summary>
        private StatColumn currentColumn;

        public Editor_Stats()
        {
            // DrawOverlay fills the whole window itself, so the main view is switched off for this
            // mode.
            IsMainViewVisible = false;

            nPCs = new List<ScriptSim_NPC>();
            // Keep only NPC sims, skipping any whose UniqueID is in
            // UI_NPCOverview.SpecialSecretCharacter; sims of other types give null from the
            // as-cast and are dropped.
            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                ScriptSim_NPC nPC = sim as ScriptSim_NPC;
                if (nPC != null && !UI_NPCOverview.SpecialSecretCharacter.Contains(nPC.UniqueID))
                {
                    nPCs.Add(nPC);
                }
            }
        }

        public override void Update()
        {
            ExitModeCheck();

            // Wheel down without Shift pages forward five rows only while itemOffset is below
            // nPCs.Count - 6; with 20 NPCs the offset goes 0, 5, 10, 15 and then stops because 15
            // is not below 14.
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && !BaseGame.IsShiftDown() && itemOffset < nPCs.Count - 6)
            {
                itemOffset += 5;
            }
            // Wheel up without Shift pages back five rows, clamped at 0: an offset of 7 becomes 2,
            // while 5 or less becomes 0.
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && !BaseGame.IsShiftDown())
            {
                if (itemOffset > 5)
                {
                    itemOffset -= 5;
                }
                else
                {
                    itemOffset = 0;
                }
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Home))
            {
                itemOffset = 0;
            }
            // End puts the last NPC at the top of the table.
            if (BaseGame.WasKeyPressed_Old(Keys.End))
            {
                itemOffset = nPCs.Count - 1;
            }
            // Stat edits and pastes need a hovered row; with Shift held the wheel steps stats
            // instead of scrolling.
            if (itemIDAtMouse != -1)
            {
                // Raise the current column's stat by one, capped at 20, and copy the result into
                // the NPC's info preset. The raise and lower checks are separate ifs, so both run
                // if both inputs arrive in the same frame.
                if (BaseGame.WasKeyPressed_Old(Keys.Up) || (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown()))
                {
                    switch (currentColumn)
                    {
                        case StatColumn.INTELLIGENCE:
                            nPCs[itemIDAtMouse].stats.BASE_INTELLIGENCE = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_INTELLIGENCE + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_INTELLIGENCE = nPCs[itemIDAtMouse].stats.BASE_INTELLIGENCE;
                            break;
                        case StatColumn.STRENGTH:
                            nPCs[itemIDAtMouse].stats.BASE_STRENGTH = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_STRENGTH + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_STRENGTH = nPCs[itemIDAtMouse].stats.BASE_STRENGTH;
                            break;
                        case StatColumn.STAMINA:
                            nPCs[itemIDAtMouse].stats.BASE_STAMINA = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_STAMINA + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_STAMINA = nPCs[itemIDAtMouse].stats.BASE_STAMINA;
                            break;
                        case StatColumn.BARTER:
                            nPCs[itemIDAtMouse].stats.BASE_BARTER = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_BARTER + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_BARTER = nPCs[itemIDAtMouse].stats.BASE_BARTER;
                            break;
                        case StatColumn.CHARM:
                            nPCs[itemIDAtMouse].stats.BASE_CHARM = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_CHARM + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_CHARM = nPCs[itemIDAtMouse].stats.BASE_CHARM;
                            break;
                        case StatColumn.ACCURACY:
                            nPCs[itemIDAtMouse].stats.BASE_ACCURACY = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_ACCURACY + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_ACCURACY = nPCs[itemIDAtMouse].stats.BASE_ACCURACY;
                            break;
                        case StatColumn.CONSTITUTION:
                            nPCs[itemIDAtMouse].stats.BASE_CONSTITUTION = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_CONSTITUTION + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_CONSTITUTION = nPCs[itemIDAtMouse].stats.BASE_CONSTITUTION;
                            break;
                        case StatColumn.TOUGHNESS:
                            nPCs[itemIDAtMouse].stats.BASE_TOUGHNESS = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_TOUGHNESS + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_TOUGHNESS = nPCs[itemIDAtMouse].stats.BASE_TOUGHNESS;
                            break;
                        case StatColumn.SPEED:
                            nPCs[itemIDAtMouse].stats.BASE_SPEED = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_SPEED + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_SPEED = nPCs[itemIDAtMouse].stats.BASE_SPEED;
                            break;
                        case StatColumn.VIRILITY:
                            nPCs[itemIDAtMouse].stats.BASE_VIRILITY = System.Math.Min(20, nPCs[itemIDAtMouse].stats.BASE_VIRILITY + 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_VIRILITY = nPCs[itemIDAtMouse].stats.BASE_VIRILITY;
                            break;
                    }
                }
                // Lower the current column's stat by one with a floor of 1, so a stat at 1 stays
                // at 1.
                if (BaseGame.WasKeyPressed_Old(Keys.Down) || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))
                {
                    switch (currentColumn)
                    {
                        case StatColumn.INTELLIGENCE:
                            nPCs[itemIDAtMouse].stats.BASE_INTELLIGENCE = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_INTELLIGENCE - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_INTELLIGENCE = nPCs[itemIDAtMouse].stats.BASE_INTELLIGENCE;
                            break;
                        case StatColumn.STRENGTH:
                            nPCs[itemIDAtMouse].stats.BASE_STRENGTH = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_STRENGTH - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_STRENGTH = nPCs[itemIDAtMouse].stats.BASE_STRENGTH;
                            break;
                        case StatColumn.STAMINA:
                            nPCs[itemIDAtMouse].stats.BASE_STAMINA = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_STAMINA - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_STAMINA = nPCs[itemIDAtMouse].stats.BASE_STAMINA;
                            break;
                        case StatColumn.BARTER:
                            nPCs[itemIDAtMouse].stats.BASE_BARTER = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_BARTER - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_BARTER = nPCs[itemIDAtMouse].stats.BASE_BARTER;
                            break;
                        case StatColumn.CHARM:
                            nPCs[itemIDAtMouse].stats.BASE_CHARM = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_CHARM - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_CHARM = nPCs[itemIDAtMouse].stats.BASE_CHARM;
                            break;
                        case StatColumn.ACCURACY:
                            nPCs[itemIDAtMouse].stats.BASE_ACCURACY = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_ACCURACY - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_ACCURACY = nPCs[itemIDAtMouse].stats.BASE_ACCURACY;
                            break;
                        case StatColumn.CONSTITUTION:
                            nPCs[itemIDAtMouse].stats.BASE_CONSTITUTION = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_CONSTITUTION - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_CONSTITUTION = nPCs[itemIDAtMouse].stats.BASE_CONSTITUTION;
                            break;
                        case StatColumn.TOUGHNESS:
                            nPCs[itemIDAtMouse].stats.BASE_TOUGHNESS = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_TOUGHNESS - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_TOUGHNESS = nPCs[itemIDAtMouse].stats.BASE_TOUGHNESS;
                            break;
                        case StatColumn.SPEED:
                            nPCs[itemIDAtMouse].stats.BASE_SPEED = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_SPEED - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_SPEED = nPCs[itemIDAtMouse].stats.BASE_SPEED;
                            break;
                        case StatColumn.VIRILITY:
                            nPCs[itemIDAtMouse].stats.BASE_VIRILITY = System.Math.Max(1, nPCs[itemIDAtMouse].stats.BASE_VIRILITY - 1);
                            NPCInfoManager.InfoPresets[nPCs[itemIDAtMouse].NPCInfoPreset].BASE_VIRILITY = nPCs[itemIDAtMouse].stats.BASE_VIRILITY;
                            break;
                    }
                }

                // Ctrl+V pastes tab-separated stat values. The clipboard is first split on tabs
                // only, and that count picks the mode: under 10 is rejected, exactly 10 is one row
                // for the hovered NPC, and more than 10 is read as named lines.
                if (BaseGame.WasKeyPressed_Old(Keys.V) && BaseGame.IsCtrlDown())
                {
                    string[] items = GameStateEnterName.clipboardThing.GetClipboardContents().Split('\t');
                    if (items.Length < 10)
                    {
                        BaseGame.AddBanner("Not enough columns for the 10 stats");
                        // Returning here also skips the Ctrl+S check below for this frame.
                        return;
                    }
                    else if (items.Length == 10)
                    {
                        // The ten values are applied in StatColumn order, first to intelligence
                        // and last to virility.
                        SetNPCBasedOnLine(nPCs[itemIDAtMouse], GameStateEnterName.clipboardThing.GetClipboardContents());
                    }
                    else
                    {
                        // Newlines do not split the tab count above, so two named lines of 11
                        // fields count as 21 items and land here, as does one named line of 11
                        // fields. In this mode the hovered row is not used; each line names its
                        // own character.
                        string[] lines = GameStateEnterName.clipboardThing.GetClipboardContents().Split('\n');
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(lines[i]))
                            {
                                string[] items2 = lines[i].Split('\t');
                                // A line must hold the name plus ten values; a line with any other
                                // field count gets a red banner and is skipped, and the remaining
                                // lines are still processed.
                                if (items2.Length == 11)
                                {
                                    // The name is resolved through SimManager, so a line can
                                    // update a character missing from nPCs, including one excluded
                                    // in the constructor; a non-NPC sim gives null from the
                                    // as-cast, which SetNPCBasedOnLine ignores.
                                    int id = SimManager.GetCharacterID(items2[0]);
                                    if (id != -1)
                                    {
                                        // Pass only what follows the first tab, which is the ten
                                        // values without the name.
                                        SetNPCBasedOnLine(SimManager.PermanentSimLookup[id] as ScriptSim_NPC, lines[i].Substring(lines[i].IndexOf('\t') + 1));
                                    }
                                    else
                                    {
                                        BaseGame.AddBanner("can't find character named " + items2[0], Color.Red);
                                    }
                                }
                                else
                                {
                                    BaseGame.AddBanner("line doesn't include name first " + lines[i], Color.Red);
                                }
                            }
                        }
                    }
                }
            }
            // Ctrl+S is the only call to SaveNPCInfoPresets in this mode, and it runs whether or
            // not a row is hovered.
            if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
            {
                NPCInfoManager.SaveNPCInfoPresets();
                BaseGame.AddBanner("Saved npc info");
            }
        }

        /// <summary>
        /// Applies one line of tab-separated values to an NPC, field k going to the k-th
        /// StatColumn. Each field is parsed, treated as an age-adjusted stat, turned into a base
        /// stat by ConvertToBaseStat with the NPC's age, passed through GetCappedValue, and then
        /// copied to the NPC's info preset. A null NPC is ignored.
        /// </summary>
        private void SetNPCBasedOnLine(ScriptSim_NPC npc, string line)
        {
            if (npc == null)
            {
                return;
            }
            // Only fields 0 to 9 are read; both callers supply exactly ten after any name is
            // removed.
            string[] ss = line.Split('\t');
            npc.stats.BASE_INTELLIGENCE = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[0]), StatColumn.INTELLIGENCE, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_INTELLIGENCE = npc.stats.BASE_INTELLIGENCE;
            npc.stats.BASE_STRENGTH = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[1]), StatColumn.STRENGTH, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_STRENGTH = npc.stats.BASE_STRENGTH;
            npc.stats.BASE_STAMINA = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[2]), StatColumn.STAMINA, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_STAMINA = npc.stats.BASE_STAMINA;
            npc.stats.BASE_BARTER = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[3]), StatColumn.BARTER, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_BARTER = npc.stats.BASE_BARTER;
            npc.stats.BASE_CHARM = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[4]), StatColumn.CHARM, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_CHARM = npc.stats.BASE_CHARM;
            npc.stats.BASE_ACCURACY = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[5]), StatColumn.ACCURACY, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_ACCURACY = npc.stats.BASE_ACCURACY;
            npc.stats.BASE_CONSTITUTION = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[6]), StatColumn.CONSTITUTION, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_CONSTITUTION = npc.stats.BASE_CONSTITUTION;
            npc.stats.BASE_TOUGHNESS = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[7]), StatColumn.TOUGHNESS, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_TOUGHNESS = npc.stats.BASE_TOUGHNESS;
            npc.stats.BASE_SPEED = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[8]), StatColumn.SPEED, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_SPEED = npc.stats.BASE_SPEED;
            npc.stats.BASE_VIRILITY = npc.stats.GetCappedValue(ConvertToBaseStat(UtilityFunctions.ParseInt(ss[9]), StatColumn.VIRILITY, npc.Age));
            NPCInfoManager.InfoPresets[npc.NPCInfoPreset].BASE_VIRILITY = npc.stats.BASE_VIRILITY;
        }

        /// <summary>
        /// Inverts an age-dependent stat getter by search: on a fresh CharacterStats with a spirit
        /// effect of 0, it tries base values 1 to 19 in order and returns the first whose derived
        /// value equals value. For example, if the getter gives 12 at this age for base 7 and for
        /// no lower base, a pasted 12 becomes 7.
        /// </summary>
        private static int ConvertToBaseStat(int value, StatColumn column, int age)
        {
            // A separate instance, so the search changes no NPC's stats.
            CharacterStats characterStats = new CharacterStats();
            switch (column)
            {
                case StatColumn.INTELLIGENCE:
                    // The loop stops before 20, so base 20 is never tried even though the arrow
                    // keys allow it.
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_INTELLIGENCE = baseValue;
                        if (characterStats.GetIntelligence(age, 0) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.STRENGTH:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_STRENGTH = baseValue;
                        if (characterStats.GetStrength(age, 0) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.STAMINA:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_STAMINA = baseValue;
                        // Stamina, charm, constitution, toughness and virility getters take only
                        // the age, so no spirit effect is passed for them.
                        if (characterStats.GetStamina(age) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.BARTER:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_BARTER = baseValue;
                        if (characterStats.GetBarter(age, 0) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.CHARM:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_CHARM = baseValue;
                        if (characterStats.GetCharm(age) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.ACCURACY:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_ACCURACY = baseValue;
                        if (characterStats.GetAccuracy(age, 0) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.CONSTITUTION:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_CONSTITUTION = baseValue;
                        if (characterStats.GetConstitution(age) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.TOUGHNESS:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_TOUGHNESS = baseValue;
                        if (characterStats.GetToughness(age) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.SPEED:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_SPEED = baseValue;
                        if (characterStats.GetSpeed(age, 0) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
                case StatColumn.VIRILITY:
                    for (int baseValue = 1; baseValue < 20; baseValue++)
                    {
                        characterStats.BASE_VIRILITY = baseValue;
                        if (characterStats.GetVirility(age) == value)
                        {
                            return baseValue;
                        }
                    }
                    break;
            }
            // With no match the input is returned unchanged and used as the base stat;
            // SetNPCBasedOnLine still caps it with GetCappedValue.
            return value;
        }

        /// <summary>
        /// Paints the table and records hover state for Update. Headings come first, then one
        /// 40-pixel row per NPC from itemOffset on, each showing the base stats in white and, 30
        /// pixels to the right, the getter results with age and spirit effect in green.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.BlanchedAlmond);
            // Cleared every frame so a row counts as hovered only while the mouse is over it in
            // this draw.
            itemIDAtMouse = -1;
            int startY = 30;
            int x = 320;
            int columnWidth = 120;
            // Default for the frame; DrawHeading overwrites it when the mouse X lies inside a
            // heading's span.
            currentColumn = StatColumn.INTELLIGENCE;
            // Casting i to StatColumn makes the enum order the heading order; heading k spans x
            // 320 + 120k to 440 + 120k, so STRENGTH covers 440 to 560.
            for (int i = 0; i < 10; i++)
            {
                // Remove(3) keeps the first three letters of the enum name, giving INT, STR, STA
                // and so on.
                DrawHeading(game, ((StatColumn)i).ToString().Remove(3), x, x + columnWidth, startY, (StatColumn)i);
                x += columnWidth;
            }
            // One row rectangle that is moved down 40 pixels per NPC, so rows never overlap and at
            // most one is hovered.
            Rectangle rectangle = new Rectangle(50, 100, BaseGame.GameWindowWidth - 110, 40);
            for (int j = itemOffset; j < nPCs.Count; j++)
            {
                // The hovered row is filled slate grey, every other row black.
                game.DrawColoredRectangle(rectangle, rectangle.Intersects(BaseGame.mouseInput.MousePosition) ? Color.SlateGray : Color.Black);
                if (rectangle.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    itemIDAtMouse = j;
                }
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, rectangle.Location - new Point(0, 4), rectangle.Width);
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(rectangle.X, rectangle.Bottom - 4), rectangle.Width);
                game.DrawString(nPCs[j].Name + "[" + nPCs[j].Age + "]", new Vector2(rectangle.X + 55, rectangle.Y + 10), Color.White);

                // Base values start 30 pixels into each heading span, since 350 is 320 + 30.
                x = 350;
                game.DrawString(nPCs[j].stats.BASE_INTELLIGENCE.ToString(), new Vector2(x, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_STRENGTH.ToString(), new Vector2(x + columnWidth, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_STAMINA.ToString(), new Vector2(x + columnWidth * 2, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_BARTER.ToString(), new Vector2(x + columnWidth * 3, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_CHARM.ToString(), new Vector2(x + columnWidth * 4, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_ACCURACY.ToString(), new Vector2(x + columnWidth * 5, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_CONSTITUTION.ToString(), new Vector2(x + columnWidth * 6, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_TOUGHNESS.ToString(), new Vector2(x + columnWidth * 7, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_SPEED.ToString(), new Vector2(x + columnWidth * 8, rectangle.Y + 10), Color.White);
                game.DrawString(nPCs[j].stats.BASE_VIRILITY.ToString(), new Vector2(x + columnWidth * 9, rectangle.Y + 10), Color.White);

                // Derived values sit a further 30 pixels right; only intelligence, strength,
                // barter, accuracy and speed include the NPC's spirit effect.
                x = 380;
                game.DrawString(nPCs[j].stats.GetIntelligence(nPCs[j].Age, nPCs[j].GetSpiritEffect(StatType.INTELLIGENCE)).ToString(), new Vector2(x, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetStrength(nPCs[j].Age, nPCs[j].GetSpiritEffect(StatType.STRENGTH)).ToString(), new Vector2(x + columnWidth, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetStamina(nPCs[j].Age).ToString(), new Vector2(x + columnWidth * 2, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetBarter(nPCs[j].Age, nPCs[j].GetSpiritEffect(StatType.BARTER)).ToString(), new Vector2(x + columnWidth * 3, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetCharm(nPCs[j].Age).ToString(), new Vector2(x + columnWidth * 4, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetAccuracy(nPCs[j].Age, nPCs[j].GetSpiritEffect(StatType.ACCURACY)).ToString(), new Vector2(x + columnWidth * 5, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetConstitution(nPCs[j].Age).ToString(), new Vector2(x + columnWidth * 6, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetToughness(nPCs[j].Age).ToString(), new Vector2(x + columnWidth * 7, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetSpeed(nPCs[j].Age, nPCs[j].GetSpiritEffect(StatType.SPEED)).ToString(), new Vector2(x + columnWidth * 8, rectangle.Y + 10), Color.Green);
                game.DrawString(nPCs[j].stats.GetVirility(nPCs[j].Age).ToString(), new Vector2(x + columnWidth * 9, rectangle.Y + 10), Color.Green);

                // Stop once the next row would pass the window bottom: with a 720-pixel window,
                // rows start at Y 100, 140 and so on up to 680, so 15 rows are drawn.
                rectangle.Y += rectangle.Height;
                if (rectangle.Bottom > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Draws one column heading, highlighted when the mouse X is strictly between startx and
        /// endx, and then makes column the current one. Only X is tested, so the mouse can be
        /// anywhere down the column, including over an NPC row.
        /// </summary>
        private void DrawHeading(BaseGame game, string text, int startx, int endx, int starty, StatColumn column)
        {
            if (BaseGame.mouseInput.MousePosition.X > startx && BaseGame.mouseInput.MousePosition.X < endx)
            {
                currentColumn = column;
                UI_Helpers.DrawMiniBox(game, text, new Point(startx, starty), true);
            }
            else
            {
                UI_Helpers.DrawInactiveMiniBox(game, text, new Point(startx, starty));
            }
        }

        /// <summary>
        /// The order matters: DrawOverlay casts 0 to 9 into it for the headings, and the drawn
        /// values and the pasted fields follow the same sequence.
        /// </summary>
        private enum StatColumn
        {
            INTELLIGENCE,
            STRENGTH,
            STAMINA,
            BARTER,
            CHARM,
            ACCURACY,
            CONSTITUTION,
            TOUGHNESS,
            SPEED,
            VIRILITY
        }
    }
}
