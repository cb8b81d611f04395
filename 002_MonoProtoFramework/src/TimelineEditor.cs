/*
 * Shows a timeline of maxtimeline time units split into four tracks, of which a window of
 * timetoshow units starting at minvisibletime is visible. Update reads the mouse each frame. The
 * wheel changes zoomlevel and thus timetoshow, and dragging on the scrollbar sets minvisibletime.
 * Hovering the timeline area sets currenttime and currenttrack; a left click there loads an event
 * at that exact time into the PropertyWindow, and a right click adds one. Draw turns the same
 * fields back into pixels with the same scale, and R refills the timeline with seven random
 * events.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    public class TimelineEditor
    {

        /// <summary>
        /// Both areas are 800 pixels wide from x = 100, and the scale factors mix their widths, so
        /// they must stay equal.
        /// </summary>
        Rectangle scrollbararea = new Rectangle(100, 520, 800, 30);
        Rectangle timelinearea = new Rectangle(100, 120, 800, 160);
        int currenttime;
        int minvisibletime;
        int timetoshow;
        /// <summary>
        /// Pixels that grid lines and the cursor extend below the timeline area; labels sit there
        /// too.
        /// </summary>
        int extramargin = 20;

        bool scrolling;

        /// <summary>
        /// Number of track rows; with a 160 pixel area each row is 40 pixels high.
        /// </summary>
        int concurrentevents = 4;
        int maxtimeline = 250;
        PropertyWindow propertywindow;
        Timeline timeline;

        int zoomlevel = 5;
        int maxzoomlevel = 5;

        /// <summary>
        /// -1 means the mouse is off the timeline area and no row is highlighted.
        /// </summary>
        int currenttrack = -1;

        public TimelineEditor()
        {
            timeline = new Timeline();

            propertywindow = new PropertyWindow(new Rectangle(100, 600, 600, 300));


            // Zoom levels 1 to 5 map to 250, 170, 100, 50 and 20 visible units, so a higher level
            // is more zoomed in. The same table is repeated in both wheel branches of Update, so a
            // change must be made in all three places.
            switch (zoomlevel)
            {
                case 1: timetoshow = 250; break;
                case 2: timetoshow = 170; break;
                case 3: timetoshow = 100; break;
                case 4: timetoshow = 50; break;
                case 5: timetoshow = 20; break;
                default: timetoshow = 50; break;
            }

            RandomTimeline();
        }

        /// <summary>
        /// Clears the events and adds seven at random times from 0 to maxtimeline - 1, since Next
        /// excludes its bound.
        /// </summary>
        public void RandomTimeline()
        {
            timeline.Events.Clear();

            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));
            timeline.Events.Add(new TimelineEvent(BaseGame.randgenerator.Next(maxtimeline), maxtimeline));

        }

        public void Update(GameTime gameTime)
        {
            propertywindow.Update(gameTime);

            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.R))
            {
                RandomTimeline();
            }

            // Wheel up zooms in one level and wheel down zooms out, clamped to levels 1 to 5.
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                zoomlevel++;
                if (zoomlevel > 5) zoomlevel = 5;
                switch (zoomlevel)
                {
                    case 1: timetoshow = 250; break;
                    case 2: timetoshow = 170; break;
                    case 3: timetoshow = 100; break;
                    case 4: timetoshow = 50; break;
                    case 5: timetoshow = 20; break;
                    default: timetoshow = 50; break;
                }
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                zoomlevel--;
                if (zoomlevel < 1) zoomlevel = 1;
                switch (zoomlevel)
                {
                    case 1: timetoshow = 250; break;
                    case 2: timetoshow = 170; break;
                    case 3: timetoshow = 100; break;
                    case 4: timetoshow = 50; break;
                    case 5: timetoshow = 20; break;
                    default: timetoshow = 50; break;
                }
            }
            

            // A drag starts only with a press inside the scrollbar, and it lasts until the button
            // is released, even if the mouse leaves the bar.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                if (BaseGame.mouseInput.MousePosition.Intersects(scrollbararea))
                {
                    scrolling = true;
                }
            }

            if (!BaseGame.mouseInput.mouseLeftPressed)
            {
                scrolling = false;
            }

            if (scrolling)
            {
                if (BaseGame.mouseInput.MousePosition.X < 100)
                {
                    minvisibletime = 0;
                }
                else
                {
                    // Maps mouse x to a start time at 800 / 250 = 3.2 pixels per unit: x = 420
                    // gives 320 / 3.2 = 100. Left of x = 100 the start is held at 0.
                    minvisibletime = ((int)((BaseGame.mouseInput.MousePosition.X - scrollbararea.X)  / ((float)scrollbararea.Width / (float)maxtimeline)));
                }
            }
            else
            {
                if (BaseGame.mouseInput.MousePosition.Intersects(timelinearea))
                {
                    // Time under the mouse: at zoom 5 each unit is 800 / 20 = 40 pixels, so x =
                    // 300 gives minvisibletime + 5.
                    currenttime = minvisibletime + ((int)((BaseGame.mouseInput.MousePosition.X - timelinearea.X) / ((float)scrollbararea.Width / (float)timetoshow)));

                    // Row under the mouse: y = 200 gives (200 - 120) / 40 = 2.
                    currenttrack = (BaseGame.mouseInput.MousePosition.Y - timelinearea.Y) / (timelinearea.Height / concurrentevents);
                    
                    if (BaseGame.mouseInput.mouseLeftClicked)
                    {
                        // Every event at exactly currenttime is loaded after a clear, so when
                        // several match, the last one in the list stays shown.
                        for (int x = 0; x < timeline.Events.Count; x++)
                        {
                            if (timeline.Events[x].timing.Value == currenttime)
                            {
                                propertywindow.ClearList();
                                timeline.Events[x].ShowEditableProperties(propertywindow);
                            }
                        }
                    }

                    if (BaseGame.mouseInput.mouseRightClicked)
                    {
                        // Only currenttime and maxtimeline are passed; the hovered row plays no
                        // part in the new event.
                        timeline.Events.Add(new TimelineEvent(currenttime, maxtimeline));
                    }
                }
                else
                {
                    currenttrack = -1;
                }
            }

            // Runs every frame, so zooming out also pulls the window back: the start is at most
            // 230 at zoom 5 and is forced to 0 at zoom 1.
            if (minvisibletime > (maxtimeline - timetoshow))
            {
                minvisibletime = (maxtimeline - timetoshow);
            }
        }    

        public void Draw(GameTime gameTime, BaseGame game)
        {
            propertywindow.Draw(game);

            game.DrawString("TIMELINE EDITOR", new Vector2(10, 10), Color.Gold);

            int divisions = 10;

            for (int i = 0; i <= divisions; i++)
            {
                game.DrawString((minvisibletime + timetoshow / divisions * i) + "s", new Vector2(scrollbararea.Width / divisions * i + 90, timelinearea.Y + timelinearea.Height + extramargin), Color.White);
                game.DrawLine(Color.White, new Vector2(scrollbararea.Width / divisions * i + timelinearea.X, timelinearea.Y + timelinearea.Height + extramargin), new Vector2(scrollbararea.Width / divisions * i + timelinearea.X, timelinearea.Y), 1);
            }

            if (currenttrack != -1)
            {
                game.DrawColoredRectangle(new Rectangle(timelinearea.X, timelinearea.Y + timelinearea.Height/concurrentevents * currenttrack, timelinearea.Width, timelinearea.Height/concurrentevents), Color.Green * 0.4f);
            }

            for (int i = 0; i <= concurrentevents; i++)
            {
                game.DrawLine(Color.White,  new Vector2(timelinearea.X, timelinearea.Y + timelinearea.Height/concurrentevents * i), new Vector2(scrollbararea.X + scrollbararea.Width, timelinearea.Y + timelinearea.Height / concurrentevents * i), (i == 0 || i == concurrentevents) ? 2 : 1);
            }

            float scaling = ((float)scrollbararea.Width / (float)timetoshow);

            // Cursor at currenttime, drawn with the same pixels-per-unit as the hover mapping in
            // Update.
            game.DrawLine(Color.Yellow, new Vector2(timelinearea.X + (int)((currenttime - minvisibletime) * scaling), timelinearea.Y + timelinearea.Height + extramargin), new Vector2(timelinearea.X + (int)((currenttime - minvisibletime) * scaling), timelinearea.Y), 1);

            game.DrawColoredRectangle(scrollbararea, Color.White * 0.2f);

            // Scrollbar thumb: it starts at 100 + minvisibletime * 3.2 and is timetoshow * 3.2
            // wide, for example 64 pixels at zoom 5.
            game.DrawColoredRectangle(new Rectangle(scrollbararea.X + (int)(minvisibletime * ((float)timelinearea.Width / (float)maxtimeline)), scrollbararea.Y, (int)(timetoshow * ((float)timelinearea.Width / (float)maxtimeline)), 30), Color.White * 0.6f);


            for (int i = 0; i < timeline.Events.Count; i++)
            {
                // Events in [minvisibletime, minvisibletime + timetoshow) get a 5 pixel marker in
                // the top row, purple when under the cursor.
                if (timeline.Events[i].timing.Value >= minvisibletime && timeline.Events[i].timing.Value < minvisibletime + timetoshow)
                {
                    if (currenttime == timeline.Events[i].timing.Value)
                    {
                        game.DrawColoredRectangle(new Rectangle(timelinearea.X + (int)((timeline.Events[i].timing.Value - minvisibletime) * scaling), timelinearea.Y, 5, timelinearea.Height / concurrentevents), Color.Purple);
                    }
                    else
                    {
                        game.DrawColoredRectangle(new Rectangle(timelinearea.X + (int)((timeline.Events[i].timing.Value - minvisibletime) * scaling), timelinearea.Y, 5, timelinearea.Height / concurrentevents), Color.White);
                    }
                }

                // Each event, visible or not, also gets a yellow tick on the scrollbar, (int)3.2 =
                // 3 pixels wide.
                game.DrawColoredRectangle(new Rectangle(scrollbararea.X + (int)(timeline.Events[i].timing.Value * ((float)timelinearea.Width / (float)maxtimeline)), scrollbararea.Y, (int)(((float)timelinearea.Width / (float)maxtimeline)), 30), Color.Yellow);
            }
        }
    }
}
