/*
 * Screen that flips with Tab between drawing the session log and the level log, both at the same
 * argument, and collects a known-item count line each time it is opened.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class UI_Stats : UI_ScreenBase
    {
        private bool activitylog;
        List<string> stats = new List<string>();

        public UI_Stats(PlayerEntity parent) : base(parent)
        {
        }

        public override bool InitForUse()
        {
            // Cleared first so reopening the screen rebuilds the list instead of appending a
            // second count line.
            stats.Clear();

            stats.Add("Known items " + GameStatePlayGame.saveData.PlayerData.ItemsFound.Count);        
        

            return base.InitForUse();
        }

        internal override void Update()
        {
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Tab))
            {
                activitylog = !activitylog;
            }
        }

        internal override void ResolutionChange()
        {
           
        }

        internal override void Draw(BaseGame game)
        {
            // activitylog starts false, so the level log shows until Tab is first pressed.
            if (activitylog)
            {
                BaseGame.SessionLog.Draw(game, 90);
            }
            else
            {
                BaseGame.LevelLog.Draw(game, 90);
            }
        }
    }
}
