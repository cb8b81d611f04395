/*
 * Keeps a queue of timed subtitle lines for one speaking character and draws the line at its head
 * above that character. Update may add a random line from the parent when the queue is empty and
 * the player is visible. It also removes the head line once that line reports it has finished, and
 * restarts the clock of the line that takes its place. Callers add lines with AddDialogue, replace
 * all of them with OverrideDialogue, or trim the queue with the two clear methods. Subtitle holds
 * one line's text, colours and timing, all measured against BaseGame's game clock.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class Component_Talk
    {
        ScriptSimBase parent;

        /// <summary>
        /// Pixel offset for the four shadow copies that Draw places diagonally around the text to
        /// outline it.
        /// </summary>
        static int DISTANCE = 1;
        public int QueueCount { get { return QueuedDialogue.Count; } }

        private List<Subtitle> QueuedDialogue = new List<Subtitle>();
        public bool AllowRandomLines = true;

        /// <summary>
        /// Offset of the text's top-left corner from movecomp.Location: 11 to the left and 54 up.
        /// </summary>
        public Point relativePosition = new Point(-11,-54);

        public MovementComponent movecomp;

        /// <summary>
        /// The movement component is cached from the parent. With a null parent it stays null, and
        /// random lines are never added.
        /// </summary>
        public Component_Talk(ScriptSimBase inParent)
        {
            parent = inParent;
            if (parent != null)
            {
                movecomp = parent.moveComp;
            }
        }

        public void Update()
        {
            // On each Update where the queue is empty and the player is within talk range, a
            // random line is added 10 times in 5000 (0.2%), for 2 seconds.
            if(AllowRandomLines && parent != null && QueuedDialogue.Count == 0 && BaseGame.randgenerator.Next(5000) < 10
                && WithinTalkRange())
            {
                QueuedDialogue.Add(new Subtitle(parent.GetSuitableDialogue(), 2 ,Color.Gold,Color.Black));
            }

            // Only the head line is checked. A line waiting behind it is not timed until it
            // reaches the front.
            if(QueuedDialogue.Count > 0 && QueuedDialogue[0].HasDialogueFinished(movecomp))
            {
                QueuedDialogue.RemoveAt(0);

                if (QueuedDialogue.Count > 0)
                {
                    // Each line's StartTime is set when it is built, so a line that waited in the
                    // queue would look expired already. Restarting it here gives it its full
                    // Duration from now.
                    QueuedDialogue[0].StartTalking();
                }
            }
        }

        /// <summary>
        /// Drops every queued line, including the one on screen, so the new line shows at once. Its
        /// clock starts when it is built.
        /// </summary>
        internal void OverrideDialogue(string textToAdd, double duration = 2.0)
        {
            QueuedDialogue.Clear();
            AddDialogue(textToAdd,duration);
        }

        /// <summary>
        /// Queues the line and returns how long it shows, in seconds.
        /// </summary>
        internal double AddDialogue(string textToAdd, double duration = 2.0)
        {
            QueuedDialogue.Add(new Subtitle(textToAdd, duration, Color.Gold, Color.Black));
            return duration;
        }

        /// <summary>
        /// Draws the head line five times: first in subtitleColor2 at the four diagonal DISTANCE
        /// offsets to form an outline, then in subtitleColor on top. Every copy wraps at 350
        /// pixels.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if(QueuedDialogue.Count > 0)
            {
                game.DrawWrappedString(QueuedDialogue[0].Text, new Vector2(movecomp.Location.X +relativePosition.X - DISTANCE, movecomp.Location.Y + relativePosition.Y - DISTANCE), QueuedDialogue[0].subtitleColor2,350);
                game.DrawWrappedString(QueuedDialogue[0].Text, new Vector2(movecomp.Location.X + relativePosition.X + DISTANCE, movecomp.Location.Y + relativePosition.Y - DISTANCE), QueuedDialogue[0].subtitleColor2, 350);
                game.DrawWrappedString(QueuedDialogue[0].Text, new Vector2(movecomp.Location.X + relativePosition.X + DISTANCE, movecomp.Location.Y + relativePosition.Y + DISTANCE),QueuedDialogue[0].subtitleColor2, 350);
                game.DrawWrappedString(QueuedDialogue[0].Text, new Vector2(movecomp.Location.X + relativePosition.X - DISTANCE, movecomp.Location.Y + relativePosition.Y + DISTANCE), QueuedDialogue[0].subtitleColor2, 350);
                game.DrawWrappedString(QueuedDialogue[0].Text, new Vector2(movecomp.Location.X + relativePosition.X, movecomp.Location.Y + relativePosition.Y),QueuedDialogue[0].subtitleColor, 350);
            }

        }

        internal void ClearDialogue()
        {
            QueuedDialogue.Clear();
        }

        /// <summary>
        /// Drops the lines waiting their turn; the one being shown stays.
        /// </summary>
        internal void ClearDialogueQueue()
        {
            // With 0 or 1 lines there is nothing waiting, so the queue is left unchanged.
            if (QueuedDialogue.Count > 1)
                QueuedDialogue.RemoveRange(1, QueuedDialogue.Count - 1);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes the caller makes alter this queue.
        /// </summary>
        internal List<Subtitle> GetQueue()
        {
            return QueuedDialogue;
        }


        /// <summary>
        /// Talk range is whatever the parent's IsPlayerVisible reports for 300.
        /// </summary>
        private bool WithinTalkRange()
        {
            return parent.IsPlayerVisible(300);
        }

        internal bool HasNoDialogue()
        {
            return QueuedDialogue.Count == 0;
        }
    }

    public class Subtitle
    {
        public string Text;
        public double Duration;
        public double StartTime;
        public Color subtitleColor;
        public Color subtitleColor2;

        /// <summary>
        /// StartTime is taken from the game clock at construction. Component_Talk resets it with
        /// StartTalking when a queued line reaches the front.
        /// </summary>
        public Subtitle(string t, double d, Color c, Color c2)
        {
            Text = t;
            Duration = d;
            subtitleColor = c;
            subtitleColor2 = c2;
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        /// <summary>
        /// A line of the given style, drawn in the usual subtitle colours.
        /// </summary>
        public Subtitle(string t, double d, TextStyleEnum style) : this(t, d, Color.Gold, Color.Black)
        {
        }

        /// <summary>
        /// Uses strict greater-than. For example, with StartTime 10.0 and Duration 2 the line
        /// counts as finished only once the clock passes 12.0.
        /// </summary>
        public bool HasDialogueFinished()
        {
            return (BaseGame.gametime.TotalGameTime.TotalSeconds > StartTime + Duration);
        }

        /// <summary>
        /// Whether the line is done, given the speaker's movement; by default when its time is up.
        /// </summary>
        public virtual bool HasDialogueFinished(MovementComponent movecomp)
        {
            return HasDialogueFinished();
        }

        /// <summary>
        /// Restarts the line's timing from the current game time, without changing Duration.
        /// </summary>
        internal void StartTalking()
        {
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }
    }
}
