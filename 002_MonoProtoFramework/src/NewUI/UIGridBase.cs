using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// A grid of GridSize slots of ItemSize each that scrolls by rows. The cursor moves a
    /// Coordinate inside the grid (leaving it only at the edges); the mouse sets the coordinate
    /// to the slot under it. Slots can be tinted (ColoredSlots) or flashed (FlashSlots).
    /// </summary>
    public abstract class UIGridBase : UIElementBase, IUIScrollable
    {
        public enum Themes { Default, Inventory }
        public enum Colors { Neutral, HintGreen, DarkenedSprite, Greyed, Purple, Red }

        public Themes Theme;
        /// <summary>Slots across and down that show at once.</summary>
        public Point GridSize;
        /// <summary>Step from one slot to the next (slot size plus spacing).</summary>
        public Point ItemSize;
        public Point Coordinate { get; private set; }
        public Dictionary<Point, Colors> ColoredSlots = new Dictionary<Point, Colors>();
        /// <summary>Slot → the frame it flashes on.</summary>
        public Dictionary<Point, int> FlashSlots = new Dictionary<Point, int>();
        public UIFeature_Pressable Pressable;
        public UIFeature_Pressable RightPressable;
        public ScrollBarBase scrollBar;

        /// <summary>Rows scrolled, eased (may be fractional while scrolling).</summary>
        public Vector2 RealScroll { get; private set; }
        float targetRow;

        protected UIGridBase(UIElementBase parent, Themes theme, Point location, Point gridSize, Point itemSize, Point spacing)
            : base(parent, new Rectangle(location, gridSize * (itemSize + spacing)), true)
        {
            Theme = theme;
            GridSize = gridSize;
            ItemSize = itemSize + spacing;
            ScissorChildren = true;
        }

        /// <summary>Number of items in the grid.</summary>
        protected abstract int ItemCount { get; }

        /// <summary>Hides any tooltip of the items (the cursor moved).</summary>
        protected virtual void HideTooltips() { }

        /// <summary>Called when the coordinate changes.</summary>
        protected virtual void NewCoordinateSelected() { }

        int Rows { get { return Math.Max(GridSize.Y, (ItemCount + GridSize.X - 1) / Math.Max(1, GridSize.X)); } }

        public void SetCoordinate(Point coordinate)
        {
            coordinate = new Point(MathHelper.Clamp(coordinate.X, 0, GridSize.X - 1), MathHelper.Clamp(coordinate.Y, 0, Rows - 1));
            if (coordinate == Coordinate) return;
            Coordinate = coordinate;
            HideTooltips();
            if (Coordinate.Y < targetRow) targetRow = Coordinate.Y;
            if (Coordinate.Y >= targetRow + GridSize.Y) targetRow = Coordinate.Y - GridSize.Y + 1;
            NewCoordinateSelected();
        }

        #region Scrolling

        public Point ContentSize { get { return new Point(GridSize.X * ItemSize.X, Rows * ItemSize.Y); } }
        public Point ViewPortSize { get { return GridSize * ItemSize; } }
        public Vector2 ScrollPosition { get { return new Vector2(0, RealScroll.Y * ItemSize.Y); } }
        float MaxRow { get { return Math.Max(0, Rows - GridSize.Y); } }

        public void Scroll(Vector2 amount, bool snap = false)
        {
            SetScroll(new Vector2(0, targetRow * ItemSize.Y + amount.Y), snap);
        }

        /// <summary>Scrolls so the row at this many pixels is the first shown (rounded to whole rows).</summary>
        public void SetScroll(Vector2 value, bool snap = false)
        {
            targetRow = MathHelper.Clamp((float)Math.Round(value.Y / Math.Max(1, ItemSize.Y)), 0, MaxRow);
            if (snap) RealScroll = new Vector2(0, targetRow);
        }

        public void ResetScroll()
        {
            targetRow = 0;
            RealScroll = Vector2.Zero;
        }

        #endregion

        public override void PositionCursor(UIFeature_Cursor cursor)
        {
            Point slot = new Point(Coordinate.X * ItemSize.X, (int)Math.Round((Coordinate.Y - RealScroll.Y) * ItemSize.Y));
            cursor.SetCursor(new Rectangle(Position.Location + slot, ItemSize));
        }

        void Move(Point direction)
        {
            SetCoordinate(Coordinate + direction);
            if (Manager != null) Manager.PlaySound(Manager.CursorMoveSound);
        }

        protected override void Update()
        {
            // The cursor moves inside the grid; at an edge the root moves it on to other elements.
            int last = ItemCount - 1;
            bool canLeft = Coordinate.X > 0;
            bool canRight = Coordinate.X < GridSize.X - 1 && Coordinate.X + Coordinate.Y * GridSize.X < last;
            bool canUp = Coordinate.Y > 0;
            bool canDown = (Coordinate.Y + 1) * GridSize.X <= last;
            if (canLeft) BlockScrolling(Directions.Left, () => Move(new Point(-1, 0)), true); else UnblockScrolling(Directions.Left);
            if (canRight) BlockScrolling(Directions.Right, () => Move(new Point(1, 0)), true); else UnblockScrolling(Directions.Right);
            if (canUp) BlockScrolling(Directions.Up, () => Move(new Point(0, -1)), true); else UnblockScrolling(Directions.Up);
            if (canDown) BlockScrolling(Directions.Down, () => Move(new Point(0, 1)), true); else UnblockScrolling(Directions.Down);

            // The mouse picks the slot under it.
            if (Manager != null && Manager.UsingMouse && MouseOver())
            {
                Point inside = MousePositionInside;
                Point slot = new Point(inside.X / Math.Max(1, ItemSize.X), (int)(inside.Y / (float)Math.Max(1, ItemSize.Y) + RealScroll.Y));
                if (slot.X < GridSize.X) SetCoordinate(slot);
            }

            targetRow = MathHelper.Clamp(targetRow, 0, MaxRow);
            float row = MathHelper.Lerp(RealScroll.Y, targetRow, 0.35f);
            if (Math.Abs(row - targetRow) < 0.01f) row = targetRow;
            RealScroll = new Vector2(0, row);
        }

        static Color SlotColor(Colors color)
        {
            switch (color)
            {
                case Colors.HintGreen: return new Color(90, 197, 79) * 0.5f;
                case Colors.DarkenedSprite: return Color.Black * 0.4f;
                case Colors.Greyed: return Color.Gray * 0.5f;
                case Colors.Purple: return new Color(140, 70, 170) * 0.5f;
                case Colors.Red: return new Color(190, 40, 40) * 0.5f;
                default: return Color.Transparent;
            }
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            float alpha = color.A / 255f;
            Point s = Scale;
            foreach (KeyValuePair<Point, Colors> slot in ColoredSlots)
            {
                Color c = SlotColor(slot.Value);
                if (c.A == 0) continue;
                Renderer.StaticSpriteBatch.Draw(BaseGame.blank, SlotRectangle(slot.Key), c * alpha);
            }
            foreach (KeyValuePair<Point, int> flash in FlashSlots)
            {
                int age = (Root != null ? Root.Frames : 0) - flash.Value;
                if (age < 0 || age > 30) continue;
                Renderer.StaticSpriteBatch.Draw(BaseGame.blank, SlotRectangle(flash.Key), Color.White * (alpha * (1 - age / 30f)));
            }
        }

        /// <summary>Screen rectangle of a slot (by grid coordinate, scroll applied).</summary>
        Rectangle SlotRectangle(Point slot)
        {
            Point at = Position.Location + new Point(slot.X * ItemSize.X, (int)Math.Round((slot.Y - RealScroll.Y) * ItemSize.Y));
            return new Rectangle(at * Scale, ItemSize * Scale);
        }
    }
}
