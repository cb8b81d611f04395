/*
 * Tracks the current map's digging markers and decides which are active. PopulateDigSpotList must
 * run first to collect every marker of type DIGGING. ChooseDigSpots then activates a random
 * subset, and PopulateAllDigSpots activates them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    class DigSpotManager
    {
        public List<ScriptObject_LevelMarker> DigSpots = new List<ScriptObject_LevelMarker>();

        public DigSpotManager()
        {

        }

        public void PopulateDigSpotList()
        {
            DigSpots.Clear();
            foreach (ScriptableGameObject obj in GameStatePlayGame.currentMap.GameObjects)
            {
                ScriptObject_LevelMarker marker = obj as ScriptObject_LevelMarker;
                if (marker != null)
                {
                    if (marker.typeOfMarker == MarkerType.DIGGING)
                    {
                        DigSpots.Add(marker);
                    }
                }
            }
        }

        internal void ChooseDigSpots()
        {
            int chosenSpots = 0;

            for(int i = 0; i < DigSpots.Count; ++i)
            {
                // Every spot is turned off first, so only this call's random picks end up active.
                DigSpots[i].Active = false;
            }

            // Sweeps repeatedly until at least min(5, DigSpots.Count) spots are active, so the
            // loop ends even with fewer than five spots. The cap is checked only between sweeps,
            // so one sweep can push the count past five.
            while(chosenSpots < 5 && chosenSpots < DigSpots.Count)
            {
                for(int i = 0; i < DigSpots.Count; ++i)
                {
                    // Next(5) == 1 gives each inactive spot a 1-in-5 chance per sweep.
                    if(MonoProtoFramework.BaseGame.randgenerator.Next(5) == 1 && !DigSpots[i].Active)
                    {
                        DigSpots[i].Active = true; 
                        chosenSpots++;
                    }

                }
            }
        }

        internal void PopulateAllDigSpots()
        {
            for (int i = 0; i < DigSpots.Count; ++i)
            {
                if (!DigSpots[i].Active)
                {
                    DigSpots[i].Active = true;
                }
            }
        }
    }
}
