/*
 * Scrolling line graph drawn inside a rectangle with axis labels. Callers add values to a series
 * during a frame with AddNewValue and call Update once per frame to commit each series' sum as a
 * new point. Draw then renders the translucent background, every series and the labels.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    public class RealtimeLineGraph
    {
        string xlabel;
        string ylabel;
        Rectangle bounds;
        bool onlyvisible;
        List<GraphSeries> series;

        public RealtimeLineGraph(Rectangle bounds, string xaxis, string yaxis, bool storeonlyvisible, int seriescount)
        {
            this.bounds = bounds;
            this.xlabel = xaxis;
            this.ylabel = yaxis;
            this.onlyvisible = storeonlyvisible;
            this.series = new List<GraphSeries>();
            for (int loop = 0; loop < seriescount; loop++)
            {
                // Every series starts black and plots inside the bounds, inset by 2 pixels on each
                // side.
                series.Add(new GraphSeries(Color.Black, new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4)));
            }
        }

        public void Update()
        {
            for (int loop = 0; loop < series.Count; loop++)
            {
                // Passing the full width caps each series at one segment per pixel column.
                series[loop].Update(bounds.Width);
            }
        }

        public void Draw(BaseGame game)
        {
            //Draw the border rectangle
            game.DrawColoredRectangle(bounds, Color.White * 0.5f);

            //Draw the series
            for (int loop = 0; loop < series.Count; loop++)
            {
                series[loop].Draw(game);
            }

            game.DrawString(ylabel, new Vector2(bounds.X, bounds.Y - 20), Color.DarkOrange);
            game.DrawString(xlabel, new Vector2(bounds.X + bounds.Width, bounds.Y + bounds.Height + 10), Color.DarkOrange);
        }

        public void AddNewValue(long value, int seriesindex)
        {
            // Values added several times in one frame are summed into a single point at the next
            // Update.
            series[seriesindex].AddValue(value);
        }

    }
}
