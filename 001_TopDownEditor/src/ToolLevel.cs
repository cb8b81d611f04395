/*
 * Tracks a tool's level from 1 to 10 together with its fractional XP, using XP thresholds that
 * depend on the tool type. GainToolXP scales each gain by the player's XP rate and levels the tool
 * up once the threshold is met. On a level-up the XP is set to zero, so any excess is not carried
 * over. The two LevelUp overloads differ only in whether a banner and a sound are played.
 * ExactCurrentXP is the stored value; CurrentXP is a truncated view of it and is left out of XML
 * serialization.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using TopDownEditor;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    public class ToolLevel
    {
        /// <summary>
        /// Kept between 1 and 10 by the cap in LevelUp and the clamp in SetLevel.
        /// </summary>
        public int Level = 1;
        [XmlIgnore]
        public int CurrentXP => (int)ExactCurrentXP;
        public ToolLevellingType type;
        public double ExactCurrentXP;

        public int GetXPToNextLevel() { return GetXPToNextLevel(Level); }
        /// <summary>
        /// The thresholds come from three tables chosen by tool type, and any level outside 1 to 10
        /// falls through to 0. For example, a Sword at level 3 needs 1000 XP.
        /// </summary>
        public int GetXPToNextLevel(int LevelToCheck)
        {
            switch(type)
            {
                case ToolLevellingType.Sickle:
                case ToolLevellingType.Slingshot:
                case ToolLevellingType.FishingRod:
                case ToolLevellingType.Spade:
                case ToolLevellingType.Pickaxe:
                    switch (LevelToCheck)
                    {
                        case 1: return 50;
                        case 2: return 100;
                        case 3: return 150;
                        case 4: return 250;
                        case 5: return 500;
                        case 6: return 1000;
                        case 7: return 2000;
                        case 8: return 2500;
                        case 9: return 3000;
                        case 10: return 3500;
                    }
                    break;
                case ToolLevellingType.Sword:
                case ToolLevellingType.Bow:
                    switch (LevelToCheck)
                    {
                        case 1: return 250;
                        case 2: return 500;
                        case 3: return 1000;
                        case 4: return 2500;
                        case 5: return 5000;
                        case 6: return 7500;
                        case 7: return 10000;
                        case 8: return 12500;
                        case 9: return 15000;
                        case 10: return 20000;
                    }
                    break;
                default:
                    switch (LevelToCheck)
                    {
                        case 1: return 25;
                        case 2: return 80;
                        case 3: return 160;
                        case 4: return 280;
                        case 5: return 500;
                        case 6: return 1000;
                        case 7: return 2000;
                        case 8: return 5000;
                        case 9: return 20000;
                        case 10: return 20000;
                    }
                    break;
            }
            

            return 0;
        }
        internal string GetItemLevelName() { return GetItemLevelName(Level); }
        /// <summary>
        /// Returns an empty string for any level outside 1 to 10.
        /// </summary>
        internal static string GetItemLevelName(int LevelToCheck)
        {
            switch (LevelToCheck)
            {
                case 1: return TextManager.Get("UI_ToolLevel_1");
                case 2: return TextManager.Get("UI_ToolLevel_2");
                case 3: return TextManager.Get("UI_ToolLevel_3");
                case 4: return TextManager.Get("UI_ToolLevel_4");
                case 5: return TextManager.Get("UI_ToolLevel_5");
                case 6: return TextManager.Get("UI_ToolLevel_6");
                case 7: return TextManager.Get("UI_ToolLevel_7");
                case 8: return TextManager.Get("UI_ToolLevel_8");
                case 9: return TextManager.Get("UI_ToolLevel_9");
                case 10: return TextManager.Get("UI_ToolLevel_10");
            }

            return "";
        }

        internal void GainToolXP(PickupableObject item, int? amount = null)
        {
            // A tool at level 10 gains no XP.
            if (Level == 10) return;

            // With no amount the gain equals the XP rate; with an amount it is amount times rate,
            // for example 20 at a rate of 1.5 gives 30.
            double amountToGain = GameStatePlayGame.player.GetXPRate();

            if (amount.HasValue)
            {
                amountToGain = amount.Value * amountToGain;
            }

            // The check uses the truncated XP. For example, a Pickaxe at level 1 with 40 XP that
            // gains 15 reaches 55, which is at least 50, so it becomes level 2 with 0 XP and the
            // extra 5 is dropped.
            if (CurrentXP + amountToGain >= GetXPToNextLevel())
            {
                //Level Up Visual
                LevelUp(item);
            }
            else
            {
                //Gain XP
                ExactCurrentXP += amountToGain;
            }
        }
        /// <summary>
        /// This overload also shows the level-up banner for the item and plays a sound.
        /// </summary>
        public void LevelUp(PickupableObject item)
        {
            if (Level < 10)
            {
                Level += 1;
                ExactCurrentXP = 0;
                Banner.CreateToolLevelUp(item);
                MonoProtoFramework.SoundManager.Play("UI_Accept");
            }
        }
        internal string GetLevelBonus()
        {
            // Sword and Bow use one text for every level; other tools look up a key built from the
            // type and level, for example "PickaxeLevel3".
            if (type == ToolLevellingType.Sword) return TextManager.Get("SwordLevelUp");
            if(type == ToolLevellingType.Bow) return TextManager.Get("BowLevelUp");
            string Key = type.ToString() + "Level" + Level;
            if (TextManager.DoesTextExist(Key)) return TextManager.Get(Key);
            return "THIS NEEDS FILLING IN!";
        }

        internal float GetPercentToLevel()
        {
            // For example, 75 XP out of 100 gives 0.75; the result is clamped to the range 0 to 1.
            return MathHelper.Clamp((float)CurrentXP / GetXPToNextLevel(), 0, 1);
        }

        /// <summary>
        /// Same as the other LevelUp overload but with no banner or sound.
        /// </summary>
        internal void LevelUp()
        {
            if (Level < 10)
            {
                Level += 1;
                ExactCurrentXP = 0;
            }
        }
        internal void SetLevel(int NewLevel)
        {
            // Out-of-range values are clamped, so 12 becomes 10, and XP is reset.
            Level = MathHelper.Clamp(NewLevel, 1, 10);
            ExactCurrentXP = 0;
        }
    }
}
