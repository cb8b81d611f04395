using System.Collections.Generic;
using System.IO;

namespace MonoProtoFramework
{
    /// <summary>
    /// Counts frames per named activity. Totals are credited only when the activity changes, so the
    /// running activity shows separately in Draw.
    /// </summary>
    public class ActivityLog
    {
        private ulong FrameCounter = 0;
        private ulong ActivityStartFrame = 0;

        private Dictionary<string, ulong> activities = new Dictionary<string, ulong>();
        string CurrentActivity = "Uninitialised";

        internal void Update()
        {
            FrameCounter++;
        }
        
        /// <summary>
        /// The list is drawn x pixels from the left.
        /// </summary>
        public void Draw(BaseGame game, int x = 90)
        {
            int count = 0;  
            foreach (KeyValuePair<string,ulong> activity in activities)
            {
                // Totals are listed 30 pixels apart starting at y = 50, below the current-activity
                // line at y = 20.
                game.DrawString(activity.Key + ": " + activity.Value, new Microsoft.Xna.Framework.Vector2(x, 50+count*30), Microsoft.Xna.Framework.Color.White);
                count++;
            }
            game.DrawString(CurrentActivity + ": " + (FrameCounter - ActivityStartFrame), new Microsoft.Xna.Framework.Vector2(x, 20), Microsoft.Xna.Framework.Color.White);
        }

        // finish & log last activity, set new activity
        public void SetCurrentActivity(string newActivity)
        {
            // Setting the same name again is a no-op, so frames keep accumulating against it.
            if (CurrentActivity != newActivity)
            {
                // local frame count for this frame as added to total, then reset
                if (!activities.ContainsKey(CurrentActivity))
                {
                    activities.Add(CurrentActivity, 0);
                }
                // Example: an activity starting at frame 100 and switched at frame 160 adds 60
                // frames.
                activities[CurrentActivity] += (FrameCounter - ActivityStartFrame);
                ActivityStartFrame = FrameCounter;
                CurrentActivity = newActivity;
            }
        }

        // total activities and activity frames, if new add
        // save to file
        internal void SaveInfo()
        {
            // Switching to "Uninitialised" credits the running activity's frames before writing.
            // This also adds an "Uninitialised" entry if one is not present.
            SetCurrentActivity("Uninitialised"); // finishes last activity
            // A relative path, so the file lands in the working directory and is overwritten on
            // each save.
            using (StreamWriter AI = new StreamWriter(Path.Combine("ActivityLog.txt")))
            {
                foreach (KeyValuePair<string, ulong> activity in activities)
                {
                    AI.WriteLine(activity.Key + "," + activity.Value);
                }
            }
        }
    }
}
