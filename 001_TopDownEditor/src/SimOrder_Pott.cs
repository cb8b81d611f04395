/*
 * Moves a work sim among the level's POTT markers, one step per new day, and plays an occasional
 * idle animation. Update fills the list of marker centres once, and AdjustToLevelLoad advances the
 * index cyclically. Both the move and the animation stop once the sim's chat data holds an INTRO
 * line.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{    
    internal class SimOrder_Pott : SimOrder
    {
        /// <summary>
        /// Day of the last move, so a day moves the sim at most once; -1 lets the first call move
        /// it.
        /// </summary>
        int LastDayMoved = -1;

        List<Point> locationsToAppear = new List<Point>();
        
        int lastindex = -1;

        int countTillSweep = 500;

        public override SimActivity GetActivity()
        {
            return SimActivity.WORK;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
        }

        internal override void AdjustToLevelLoad()
        {
            if(LastDayMoved != GameStatePlayGame.CURRENT_DAY)
            {                
                if (locationsToAppear.Count > 0 && !sim.saveData.simChatData.HasLine("INTRO"))
                {
                    // A cyclic step: with 3 locations, index 2 wraps to 0 and any other index goes
                    // up by one.
                    lastindex = lastindex < (locationsToAppear.Count - 1) ? lastindex + 1 : 0;
                    SetPottPosition();
                    LastDayMoved = GameStatePlayGame.CURRENT_DAY;
                }
            }     
        }

        public override void Update()
        {
            if (locationsToAppear.Count==0)
            {
                var xx = GameStatePlayGame.GetAllMarkersOfType(MarkerType.POTT);
                
                for(int i = 0;i < xx.Count; i++)
                {
                        locationsToAppear.Add(xx[i].Location.Center);
                }
                // Random start index, which AdjustToLevelLoad then advances by one before placing
                // the sim. With no markers the list stays empty and is rebuilt on each update.
                lastindex = BaseGame.randgenerator.Next(locationsToAppear.Count);
                if (locationsToAppear.Count > 0)
                    AdjustToLevelLoad();
            }

            countTillSweep--;
            if (countTillSweep <= 0 && !sim.saveData.simChatData.HasLine("INTRO") && 
                sim.AnimComp.TemporaryOverrideAnimState == AnimationState.MAX)
            {
                if(BaseGame.randgenerator.Next(10) == 1)
                    sim.AnimComp.TrySettingTempState(AnimationState.RIGHT_BARK);
                else
                    sim.AnimComp.TrySettingTempState(AnimationState.RIGHT_EXCITED);

                // The next countdown is 1000 to 5999 updates; the bark is the 1-in-10 case.
                countTillSweep = 1000 + BaseGame.randgenerator.Next(5000);
            }
        }

        void SetPottPosition()
        {
            if (locationsToAppear != null && locationsToAppear.Count > 0)
            {
                // Subtracts half the sim's size so its rectangle centres on the marker point, then
                // drops any destination and route.
                sim.SetAndUseStartLocation(locationsToAppear[lastindex].X - sim.moveComp.Location.Size.X / 2,
                    locationsToAppear[lastindex].Y - sim.moveComp.Location.Size.Y / 2);

                sim.ClearDestination();
                sim.moveComp.ClearRoute();
            }
        }

    }
}
