/*
 * Spawns one wanderer NPC each time the player is on the Wisptrail map, and records in the save
 * data once its dialogue is used up. SpawnedPeep resets on leaving the map, so a later visit
 * spawns a fresh wanderer. ShouldActivate ends the event when the talk flag is set outside a
 * visit.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class WoemarshWandererEvent : WorldEvent
    {
        bool SpawnedPeep = false;
        ScriptSim_NPC sim = null;
        internal override void Update()
        {
            if(!SpawnedPeep && GameStatePlayGame.IsCurrentMap(LevelLookup.Wisptrail))
            {
                // The sim field keeps the latest spawn so later frames can watch its chat queue.
                sim = SimManager.CreateScriptedNPC(new Point(10681, 4294), ScriptedBehaviours.DruidaWanderer, Gender.Male, null, -1);
                sim.Name = "Wanderer";
                sim.moveComp.FacingDirection = new Vector2(0, 1);
                sim.saveData.simChatData.AddWholeGroupToSay("WoemarshWandererTalk", true, TextContextType.General);
                sim.CanGift = false;
                sim.CanFollow = false;
                SimManager.AddTemporarySim(sim);

                SpawnedPeep = true;
            }
            if(SpawnedPeep)
            {
                // Clearing the flag on leaving lets the next visit spawn again and lets
                // ShouldActivate stop the event once the talk is recorded.
                if (!GameStatePlayGame.IsCurrentMap(LevelLookup.Wisptrail))
                    SpawnedPeep = false;
                // An empty chat queue means the grouped lines have all been said, which marks the
                // talk as done in the save data.
                if (sim != null && sim.saveData.simChatData.HasNoLines())
                {
                    GameStatePlayGame.saveData.WoemarshWandererTalked = true;
                }
            }
        }

        internal override bool ShouldActivate()
        {
            // Stays active during a visit even after the talk is recorded, so the current wanderer
            // remains until the player leaves.
            if (GameStatePlayGame.saveData.WoemarshWandererTalked && !SpawnedPeep)
                return false;
            // A rating above 3 on permanent sim 135 counts as having talked: it sets the flag and
            // skips the wanderer.
            if ((int)SimManager.PermanentSimLookup[135].Opinion.CurrentRating > 3)
            {
                GameStatePlayGame.saveData.WoemarshWandererTalked = true;
                return false;
            }
            return true;
        }
    }
}
