/*
 * Presents one GrowablePreset as a table row whose four season columns show and edit whether the
 * preset is valid in that season. Draw and AdjustValue both read validity through
 * preset.ValidForSeason, and AdjustValue writes through preset.seasonUse, so a change made in one
 * call shows on the next draw.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class GrowableValue : RowValue
    {
        private GrowablePreset preset;

        public GrowableValue(GrowablePreset preset)
        {
            this.preset = preset;
            // The row's label comes from ResultName, which the base DrawName and the name sort in
            // RowValue.CompareTo use.
            Name = preset.ResultName;
        }

        internal override void Draw(BaseGame game, Vector2 position, ColumnType colType)
        {
            // Only the four season columns draw anything; any other column leaves the cell blank.
            // A valid season shows "True" in Title1 and an invalid one "False" in SimHighlight, so
            // a preset valid only in summer shows True under Summer and False under the other
            // three.
            switch (colType)
            {
                case ColumnType.Spring:
                    game.DrawStyledString(preset.ValidForSeason(SeasonEnum.SPRING) ? "True" : "False", position, preset.ValidForSeason(SeasonEnum.SPRING) ? TextStyleEnum.Title1 : TextStyleEnum.SimHighlight, TextAlignment.Left, null);
                    break;
                case ColumnType.Summer:
                    game.DrawStyledString(preset.ValidForSeason(SeasonEnum.SUMMER) ? "True" : "False", position, preset.ValidForSeason(SeasonEnum.SUMMER)?TextStyleEnum.Title1: TextStyleEnum.SimHighlight, TextAlignment.Left, null);
                    break;
                case ColumnType.Autumn:
                    game.DrawStyledString(preset.ValidForSeason(SeasonEnum.AUTUMN) ? "True" : "False", position, preset.ValidForSeason(SeasonEnum.AUTUMN) ? TextStyleEnum.Title1 : TextStyleEnum.SimHighlight, TextAlignment.Left, null);
                    break;
                case ColumnType.Winter:
                    game.DrawStyledString(preset.ValidForSeason(SeasonEnum.WINTER) ? "True" : "False", position, preset.ValidForSeason(SeasonEnum.WINTER) ? TextStyleEnum.Title1 : TextStyleEnum.SimHighlight, TextAlignment.Left, null);
                    break;
            }
        }
        internal override void AdjustValue(ColumnType currentColumn, int amount)
        {
            // The sign and size of amount are not read. Each season column passes its
            // SeasonValidity flag and the preset's current validity for that season to
            // AdjustSeasonMask, which gets preset.seasonUse by ref and can change it in place. Any
            // other column does nothing.
            if(currentColumn == ColumnType.Spring)
            {
                SeasonSpriteManager.AdjustSeasonMask(ref preset.seasonUse, SeasonValidity.SPRING, preset.ValidForSeason(SeasonEnum.SPRING));
            } else if(currentColumn == ColumnType.Summer)
            {
                SeasonSpriteManager.AdjustSeasonMask(ref preset.seasonUse, SeasonValidity.SUMMER, preset.ValidForSeason(SeasonEnum.SUMMER));
            } else if(currentColumn == ColumnType.Autumn)
            {
                SeasonSpriteManager.AdjustSeasonMask(ref preset.seasonUse, SeasonValidity.AUTUMN, preset.ValidForSeason(SeasonEnum.AUTUMN));
            } else if(currentColumn == ColumnType.Winter)
            {
                SeasonSpriteManager.AdjustSeasonMask(ref preset.seasonUse, SeasonValidity.WINTER, preset.ValidForSeason(SeasonEnum.WINTER));
            }
        }
    }
}
