/*
 * Spawns two scripted wanderer NPCs once, on a fixed in-game date and map. ShouldActivate gates
 * the event by date alone. Update waits for the map match too, and SpawnedPeeps makes sure this
 * event instance creates the pair only once.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class DruidaWandererEvent : WorldEvent
    {
        bool SpawnedPeeps = false;
        internal override void Update()
        {
            // The date test repeats the one in ShouldActivate, so Update does nothing on other
            // dates. The map ID check is made only here.
            if (!SpawnedPeeps &&
                    GameStatePlayGame.CURRENT_DAY == 2 && GameStatePlayGame.CURRENT_YEAR == 1 && GameStatePlayGame.CURRENT_SEASON == 2 &&
                    GameStatePlayGame.GetCurrentMapID() == 15)
            {
                ScriptSim_NPC s1 = SimManager.CreateScriptedNPC(new Point(3600, 3180), ScriptedBehaviours.DruidaWanderer, Gender.Male, null, -1);
                s1.Name = "Wanderer";
                s1.moveComp.FacingDirection = new Vector2(0, 1);
                s1.saveData.simChatData.AddWholeGroupToSay("Wanderer1Intro",true,TextContextType.General);
                s1.CanGift = false;
                s1.CanFollow = false;
                SimManager.AddTemporarySim(s1);

                // The variable is reused for the second sim. That sim keeps its default facing,
                // since none is set for it.
                s1 = SimManager.CreateScriptedNPC(new Point(3100, 3180), ScriptedBehaviours.DruidaWanderer, Gender.Female, null, -1);
                s1.Name = "Wanderess";
                s1.saveData.simChatData.AddWholeGroupToSay("Wanderer2Intro", true, TextContextType.General);
                s1.CanGift = false;
                s1.CanFollow = false;
                SimManager.AddTemporarySim(s1);

                // Without this flag, every frame on that date and map would add another pair of
                // temporary sims.
                SpawnedPeeps = true;
            }
        }

        /// <summary>
        /// Checks the date only, so the event can be active on other maps without spawning anyone.
        /// </summary>
        internal override bool ShouldActivate()
        {
            return GameStatePlayGame.CURRENT_DAY == 2 && GameStatePlayGame.CURRENT_YEAR == 1 && GameStatePlayGame.CURRENT_SEASON == 2;
        }
    }
}
