/*
 * Shows one DatePlace as a table row and lets two of its columns be stepped: the wheel section it
 * affects and the amount. Level and region text come from GameStateGameModeEditor.currentOverview,
 * so that overview's MapLookup must contain the place's Level.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    internal class PlaceValue : RowValue
    {
        private DatePlace place;
        public PlaceValue(DatePlace item)
        {
            place = item;
            // HintTag doubles as the row name, used for sorting and the Name column.
            Name = place.HintTag;
        }

        internal override void Draw(BaseGame game, Vector2 location, ColumnType colType)
        {
            switch (colType)
            {
                case ColumnType.Level:
                    game.DrawStyledString(GameStateGameModeEditor.currentOverview.MapLookup[place.Level].LevelName, location, TextStyleEnum.Title1, TextAlignment.Left, null);
                    break;
                case ColumnType.Location:
                    game.DrawStyledString(GameStateGameModeEditor.currentOverview.GetRegionForLevel(place.Level).ToString(), location, TextStyleEnum.Title1, TextAlignment.Left, null);
                    break;
                case ColumnType.Name:
                    game.DrawStyledString(place.HintTag, location, TextStyleEnum.Title1, TextAlignment.Left, null);
                    break;
                case ColumnType.Wheel_Section:
                    // -1 stands for no section and shows "NONE"; any other value is shown as its
                    // WheelResult name.
                    game.DrawStyledString((place.SectionAffect != -1) ? ((WheelResult)place.SectionAffect).ToString() : "NONE", location, TextStyleEnum.Title1, TextAlignment.Left, null);
                    break;
                case ColumnType.Amount:
                    game.DrawStyledString(place.AffectAmount.ToString(), location, TextStyleEnum.Title1, TextAlignment.Left, null);
                    break;
            }
        }
        internal override void AdjustValue(ColumnType currentColumn, int amount)
        {
            // Steps through -1 (none) and 0 to 7, clamped at both ends: 6 + 3 = 9 is set to 7, and
            // -1 - 1 = -2 goes back to -1.
            if(currentColumn == ColumnType.Wheel_Section && place != null)
            {
                place.SectionAffect += amount;
                if(place.SectionAffect < -1)
                {
                    place.SectionAffect = -1;
                } else if(place.SectionAffect > 7)
                {
                    place.SectionAffect = 7;
                }
            } else if(currentColumn == ColumnType.Amount && place != null)
            {
                // Amount has no bounds and can go negative.
                place.AffectAmount += amount;
            }
        }
    }
}
