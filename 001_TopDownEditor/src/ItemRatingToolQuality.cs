/*
 * A rating condition met when the player's tool level is at least Level. Level is a plain integer
 * with no enum, so GetEnumToSet returns null. Change keeps Level within 2 to 10, while SetValue
 * assigns any value as given. Display text comes from a "ConditionTool" key or falls back to "Tool
 * Level" plus the number.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ItemRatingToolQuality : ItemRatingConditionBase
    {
        public int Level = 10;

        internal override Type GetEnumToSet()
        {
            return null;
        }

        internal override bool HasTextForCondition()
        {
            return TextManager.DoesTextExist("ConditionTool" + Level);
        }

        internal override string GetTextForCondition()
        {
            if (TextManager.DoesTextExist("ConditionTool" + Level))
            {
                return TextManager.GiveMeTextFromSingleLineGroup("ConditionTool" + Level, null, true);
            }
            else
            {
                return "Tool Level " + Level;
            }
        }

        public override bool IsActive(Component_Growable growable = null)
        {
            return (GameStatePlayGame.player.GetToolLevel() >= Level);
        }

        internal override bool IsImplemented()
        {
            return true;
        }

        internal override void SetValue(int newVal)
        {
            Level = newVal;
        }

        public override string ToString()
        {
            return ToolLevel.GetItemLevelName(Level);
        }

        internal override void Change(int amount)
        {
            // Clamped rather than wrapped: Level 9 stepped by +3 becomes 10, and Level 3 stepped
            // by -5 becomes 2.
            Level += amount;

            if (Level < 2)
            {
                Level = 2;
            }
            else if (Level > 10)
            {
                Level = 10;
            }
        }
    }
}
