/*
 * Draws a static table of strings: a header row at startpos, then one row per entry below it, with
 * each column starting after the widths of the columns before it. Update does nothing, and
 * UpdateLocation only moves the start point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MonoProtoFramework.GUI
{
    public class GUIControlTable : GUIControlBase
    {
        private List<string> ColumnNames;
        private List<int> ColumnWidth;
        private List<TableEntry> Entries;
        private Vector2 startpos;


        public GUIControlTable(Vector2 startpos, List<string> ColumnNames, List<int> ColumnWidth, List<TableEntry> Entries)
        {
            // The lists are kept as given, so later changes to them appear at the next Draw.
            this.ColumnNames = ColumnNames;
            this.ColumnWidth = ColumnWidth;
            this.Entries = Entries;
            this.startpos = startpos;
        }

        public override void UpdateLocation(int x, int y)
        {
            startpos.X = x;
            startpos.Y = y;
        }

        public override void Update()
        {
        }

        public override void Draw(BaseGame game, SpriteFont font = null)
        {
            Vector2 textpos = startpos;
            DrawRow(ColumnNames, textpos, game);
            // The header gets 30 pixels and each row 25: starting at y 100, the header is at 100
            // and the rows at 130, 155, 180 and so on.
            textpos.Y += 30;

            foreach (var entry in Entries)
            {
                DrawRow(entry.values, textpos, game);
                textpos.Y += 25;
            }

        }

        private void DrawRow(List<string> rowvalues, Vector2 textpos, BaseGame game)
        {
            // Widths are indexed per value, so each row needs at least as many widths as values;
            // widths [100, 60] from x 20 put the columns at 20 and 120.
            for(int i = 0; i < rowvalues.Count; i++)
            {
                game.DrawString(rowvalues[i], textpos, Color.White);
                // textpos is a copy of the caller's Vector2, so moving it here leaves the row
                // start in Draw unchanged.
                textpos.X += ColumnWidth[i];
            }
        }
    }
}
