/*
 * Collects values for one plotted series of a line graph. AddValue sums values during a frame, and
 * Update turns that sum into a point and a one-pixel-wide segment. Update then trims the oldest
 * segments and shifts the rest left so the trace scrolls. Draw renders the segments and the latest
 * value as text.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    public class GraphSeries
    {
        List<long> points;
        List<GraphLines> lines;
        Color color;

        Rectangle bounds;

        long valuesforframe = 0;
        long range = 50;

        public GraphSeries(Color color, Rectangle bounds)
        {
            this.bounds = bounds;
            this.color = color;
            lines = new List<GraphLines>();
            points = new List<long>();
        }

        internal void AddValue(long value)
        {
            valuesforframe += value;
        }

        internal void AddValueForFrame(long value)
        {
            points.Add(value);
            // The vertical scale only grows: a value of 80 over the starting range of 50 raises it
            // to 90. Segments already stored keep their old heights.
            if (value > range)
            {
                range = value + 10;
            }
            if (points.Count > 1)
            {
                // Maps the value to a y coordinate with 0 at the bottom edge, e.g. Y 0, Height
                // 100, range 50 and value 25 give 100 - 2 * 25 = 50. The first point adds no
                // segment.
                float linevalue = bounds.Y + bounds.Height - ((float)bounds.Height / (float)range) * value;
                lines.Add(new GraphLines(lines.Count > 0 ? lines[lines.Count - 1].end : new Vector2(bounds.X, linevalue), new Vector2(lines.Count > 0 ? lines[lines.Count - 1].end.X + 1 : bounds.X + 1, linevalue)));
            }
        }

        internal void Draw(BaseGame game)
        {
            for (int loop = 0; loop < lines.Count; loop++)
            {
                game.DrawLine(color, lines[loop].begin, lines[loop].end, 1);
            }
            if (points.Count > 0)
                game.DrawNumberString(points[points.Count - 1].ToString(), new Vector2(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2), Color.Orange);
        }

        internal void Update(int availablewidth)
        {

            AddValueForFrame(valuesforframe);
            valuesforframe = 0;
            while (lines.Count > availablewidth)
            {
                lines.RemoveAt(0);
                for (int loop = 0; loop < lines.Count; loop++)
                {
                    lines[loop].begin.X -= 1;
                    lines[loop].end.X -= 1;
                }
            }
        }
    }
}
