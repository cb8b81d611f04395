/*
 * A table row bound to one StrengthAffectedStats preset that maps three stat columns to its values
 * for both drawing and editing. Stat1 is AnimSpeed, Stat2 is Damage and Stat3 is StaminaRecovery.
 * Any other column draws nothing and ignores adjustments.
 */
namespace TopDownEditor
{
    using MonoProtoFramework;
    using MonoProtoFramework.GUI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    class StrengthValue : RowValue
    {
        private StrengthAffectedStats preset;

        public StrengthValue(StrengthAffectedStats preset, string name)
        {
            this.preset = preset;
            this.Name = name;
        }

        internal override void Draw(BaseGame game, Vector2 location, ColumnType colType)
        {
            // Values are drawn in the bold dialogue style, left-aligned at the given location.
            switch (colType)
            {
                case ColumnType.Stat1:
                    game.DrawStyledString(preset.AnimSpeed.ToString(), location, TextStyleEnum.DIALGUEBOLD, GUI.TextAlignment.LEFT);
                    break;
                case ColumnType.Stat2:
                    game.DrawStyledString(preset.Damage.ToString(), location, TextStyleEnum.DIALGUEBOLD, GUI.TextAlignment.LEFT);
                    break;
                case ColumnType.Stat3:
                    game.DrawStyledString(preset.StaminaRecovery.ToString(), location, TextStyleEnum.DIALGUEBOLD, GUI.TextAlignment.LEFT);
                    break;
            }
        }

        /// <summary>
        /// Adds amount directly with no clamping, so a negative amount lowers the stat: Damage 4
        /// with amount -1 becomes 3, and values can fall below zero.
        /// </summary>
        internal override void AdjustValue(ColumnType currentColumn, int amount)
        {
            switch (currentColumn)
            {
                case ColumnType.Stat1:
                    preset.AnimSpeed += amount;
                    break;
                case ColumnType.Stat2:
                    preset.Damage += amount;
                    break;
                case ColumnType.Stat3:
                    preset.StaminaRecovery += amount;
                    break;

            }
        }
    }
}
