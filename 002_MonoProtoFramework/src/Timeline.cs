/*
 * Holds the list of TimelineEvent objects that TimelineEditor fills, clicks and draws; Update and
 * Draw have empty bodies.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MonoProtoFramework
{
    class Timeline
    {
        public List<TimelineEvent> Events;
        int currenttime;

        public Timeline()
        {
            Events = new List<TimelineEvent>();
        }

        public void Update(GameTime gameTime)
        {
        }

        public void Draw(GameTime gameTime, BaseGame game)
        {
        }

    }
}
