/*
 * Runs a celebration at one location on days 7 and 14, between hours 6 and 20 exclusive. While the
 * player is on that map, each update tick adds one scripted celebrator at the level exit as long
 * as the level holds fewer than 15 people.
 */
using TopDownEditor;

namespace TopDownEditor
{
    public class DruidaDayEvent : WorldEvent
    {
        internal override WorldEventType GetEventType()
        {
            return WorldEventType.DRUIDA;
        }

        internal override void Update()
        {
            // Outside the schedule the event is flagged as ended, but the rest of this tick still
            // runs.
            if (!ShouldActivate())
            {
                HasEnded = true;
            }

            if (!GameStatePlayGame.IsCurrentMap((int)this.LocationID))
            {
                return;
            }

            if (SimManager.GetPeopleInLevel(GameStatePlayGame.GetCurrentMapID()) < ENGAGED_PEOPLE)
            {
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(GameStatePlayGame.FindLevelExit(), ScriptedBehaviours.DruidaCelebrator, SimManager.RandomGender()));
            }

        }

        internal override bool ShouldActivate()
        {
            if ((GameStatePlayGame.CURRENT_DAY == 7
                || GameStatePlayGame.CURRENT_DAY == 14)
                && GameStatePlayGame.TimeOfDay > 6 && GameStatePlayGame.TimeOfDay < 20)
            {
                return true;
            }
            return false;
        }

        static int ENGAGED_PEOPLE = 15;

    }

}
