/*
 * Defines the base row type for the editor's value tables: a named row that subclasses override
 * per column to draw, adjust, click, set or sort its cells. Every hook defaults to doing nothing
 * or to an empty result (null, 0 or -1), except DrawName and CompareTo, which work from Name, and
 * the DrawItemInfo helper that subclasses can use for item cells.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class RowValue
    {
        public string Name;
        internal virtual void AdjustValue(ColumnType currentColumn, int v)
        {
        }

        /// <summary>
        /// Returning null means no editor mode opens for the click.
        /// </summary>
        internal virtual EditorMode LeftClickValue(ColumnType currentColumn)
        {
            return null;
        }

        internal virtual void Draw(BaseGame game, Vector2 location, ColumnType currentColumn)
        {
        }

        internal virtual void DrawCentered(BaseGame game, Vector2 location, ColumnType currentColumn)
        { 
        }

        internal virtual void DrawName(BaseGame game, Vector2 namepos)
        {
            game.DrawStyledString(Name, namepos, TextStyleEnum.Title1, TextAlignment.Left, null);
        }

        internal virtual void RightClickValue(ColumnType currentColumn)
        {
        }

        internal virtual int GetMaxRating()
        {
            return 0;
        }
        internal virtual int GetGossipCount()
        {
            return 0;
        }
        internal virtual int CompareTo(RowValue setB, ColumnType currentColumn)
        {
            // Sorts by Name whatever the column, so Name must be set on this row before rows are
            // compared.
            return Name.CompareTo(setB.Name);
        }

        internal virtual void SetValue(ColumnType currentColumn, int newVal)
        {
        }


        internal virtual Type GetEnumToSet(ColumnType type)
        {
            return null;
        }

        internal virtual int GetEnumValue(ColumnType currentColumn)
        {
            return -1;
        }

        protected void DrawItemInfo(BaseGame game, Vector2 loc, PickupableObject pickup)
        {
            if (pickup != null)
            {
                // The sprite sits 12 px above loc and the name 32 px to its right; a null pickup
                // prints "Unset" at loc instead.
                pickup.DrawInventorySprite(game, loc.ToPoint() - new Point(0, 12));
                loc.X += 32;
                game.DrawStyledString(pickup.Name, loc, TextStyleEnum.Title2, TextAlignment.Left, null);
            }
            else { game.DrawStyledString("Unset", loc, TextStyleEnum.Title2, TextAlignment.Left, null); }
        }
        
    }
}
