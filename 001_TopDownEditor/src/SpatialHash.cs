/*
 * Keeps a sparse grid of cells keyed by Point, creating a cell when an object first lands in it
 * and deleting it once empty. objectCells records the cells each object was put in, so
 * RemoveObject and UpdateObject work from that stored list rather than the object's current
 * rectangle, and UpdateObject must be called after a SpatialHashRect changes or queries keep using
 * the old cells. Each query gathers candidates from the cells its area touches, then applies an
 * exact test. The shared results set is cleared at the start of every query.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    /// <summary>
    /// A grid of cells over the world, each listing the objects whose SpatialHashRect touches it,
    /// so the objects near a place are found without looking at all of them. The sets the
    /// queries return are reused by the next query.
    /// </summary>
    public class SpatialHash<T> where T : class, ISpatialHashObject
    {
        public int CellWidth;
        public int CellHeight;

        private Dictionary<Point, SpatialHashCell<T>> cells = new Dictionary<Point, SpatialHashCell<T>>();
        private Dictionary<T, List<Point>> objectCells = new Dictionary<T, List<Point>>();
        private HashSet<T> results = new HashSet<T>();

        public SpatialHash(int cellWidth, int cellHeight)
        {
            // Clamping to at least 1 keeps the divisors in GetCells from being zero.
            CellWidth = Math.Max(1, cellWidth);
            CellHeight = Math.Max(1, cellHeight);
        }

        private List<Point> GetCells(Rectangle rect)
        {
            List<Point> list = new List<Point>();
            // Floor on float division maps negative coordinates to negative cells, and Right - 1
            // stops an edge that ends on a boundary from claiming the next cell. With width 32,
            // X=0 and width 32 give columns 0 to floor(31/32)=0, one column; X=-10 and width 10
            // give columns -1 to -1.
            int left = (int)Math.Floor(rect.Left / (float)CellWidth), right = (int)Math.Floor((rect.Right - 1) / (float)CellWidth);
            int top = (int)Math.Floor(rect.Top / (float)CellHeight), bottom = (int)Math.Floor((rect.Bottom - 1) / (float)CellHeight);
            // Math.Max gives an empty rectangle one cell: X=32 and width 0 give left 1 and right
            // 0, so column 1 is still visited.
            for (int x = left; x <= Math.Max(left, right); x++)
                for (int y = top; y <= Math.Max(top, bottom); y++)
                    list.Add(new Point(x, y));
            return list;
        }

        public bool Contains(T obj)
        {
            return objectCells.ContainsKey(obj);
        }

        public void AddObject(T obj)
        {
            // Re-adding first clears the old entries, so an object is never listed in cells it has
            // left.
            if (objectCells.ContainsKey(obj))
                RemoveObject(obj);
            List<Point> points = GetCells(obj.SpatialHashRect);
            foreach (Point point in points)
            {
                SpatialHashCell<T> cell;
                if (!cells.TryGetValue(point, out cell))
                {
                    cell = new SpatialHashCell<T>(point);
                    cells[point] = cell;
                }
                cell.CellObjects.Add(obj);
            }
            objectCells[obj] = points;
        }

        public void RemoveObject(T obj)
        {
            List<Point> points;
            if (!objectCells.TryGetValue(obj, out points))
                return;
            foreach (Point point in points)
            {
                SpatialHashCell<T> cell;
                if (cells.TryGetValue(point, out cell))
                {
                    cell.CellObjects.Remove(obj);
                    // Dropping empty cells keeps the dictionary to occupied cells only.
                    if (cell.CellObjects.Count == 0)
                        cells.Remove(point);
                }
            }
            objectCells.Remove(obj);
        }

        /// <summary>
        /// Moves an object to the cells its rectangle now touches.
        /// </summary>
        public void UpdateObject(T obj)
        {
            List<Point> points;
            if (!objectCells.TryGetValue(obj, out points))
            {
                AddObject(obj);
                return;
            }
            List<Point> now = GetCells(obj.SpatialHashRect);
            // The cells are rebuilt only when the set of cells changes, so moving within the same
            // cells costs one GetCells call.
            if (now.Count != points.Count || !now.TrueForAll(points.Contains))
                AddObject(obj);
        }

        private HashSet<T> Query(Rectangle area, Func<T, bool> test, T exclude)
        {
            results.Clear();
            foreach (Point point in GetCells(area))
            {
                SpatialHashCell<T> cell;
                if (cells.TryGetValue(point, out cell))
                    foreach (T obj in cell.CellObjects)
                        if (obj != exclude && test(obj))
                            results.Add(obj);
            }
            return results;
        }

        /// <summary>
        /// The other objects whose rectangles overlap obj's.
        /// </summary>
        public HashSet<T> IntersectsObject(T obj)
        {
            Rectangle rect = obj.SpatialHashRect;
            // Passing obj as exclude keeps an object from matching itself.
            return Query(rect, o => o.SpatialHashRect.Intersects(rect), obj);
        }

        public HashSet<T> IntersectsRect(Rectangle rect, T exclude = null)
        {
            return Query(rect, o => o.SpatialHashRect.Intersects(rect), exclude);
        }

        /// <summary>
        /// The objects whose rectangles reach within radius of center.
        /// </summary>
        public HashSet<T> IntersectsCircle(Point center, int radius, T exclude = null)
        {
            Rectangle area = new Rectangle(center.X - radius, center.Y - radius, radius * 2, radius * 2);
            return Query(area, o =>
            {
                Rectangle r = o.SpatialHashRect;
                // Clamping the centre into the rectangle gives the rectangle's nearest point. For
                // centre (0,0) and a rectangle at (10,0), dx is -10 and dy is 0, so it matches
                // once radius is at least 10.
                float dx = center.X - MathHelper.Clamp(center.X, r.Left, r.Right);
                float dy = center.Y - MathHelper.Clamp(center.Y, r.Top, r.Bottom);
                // Squared distances avoid a square root, and the float cast keeps radius * radius
                // from overflowing int.
                return dx * dx + dy * dy <= (float)radius * radius;
            }, exclude);
        }
    }
}
