/*
 * Stands in for the person or animal being rescued in a noticeboard rescue task during combat. The
 * constructor builds a separate ScriptSim_NPC at a fixed spot. For an animal rescue it uses the
 * species' character data; otherwise it copies the existing sim's first character info and shadow.
 * Update, called each frame, jiggles the NPC in place while opponents remain. Once none are left
 * it walks the NPC down to y 240, then starts a rescue dialogue whose end action marks the task
 * completed, sets Finished and closes the UI.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;

namespace TopDownEditor.Combat
{
    class RescueNPC
    {
        private static readonly Point DefaultRescueNPCPosition = new Point(624, 64);

        /// <summary>
        /// Counts Update calls; drives the jiggle while opponents remain.
        /// </summary>
        private int frames = 0;
        public ScriptSimBase Sim { get; private set; }
        private int simId = 1;

        public bool Finished { get; private set; }

        private Combat combat;
        private NoticeboardRescueTask task;

        public RescueNPC(NoticeboardRescueTask inTask, Combat combat)
        {
            this.task = inTask;
            this.combat = combat;

            //Setup a fake "sim" for the NPC given their SimID (also has fake position)
            if (task.IsAnimalRescue())
            {
                simId = inTask.PersonID;
                // Animal rescues build the sim from the species' character entry and give it the
                // task's animal name.
                Sim = new ScriptSim_NPC(DefaultRescueNPCPosition.X, DefaultRescueNPCPosition.Y, CharacterManager.Characters[(int)task.animalSpecies], new SimRoutine());
                Sim.SetupBasedOnCharacterInfo();
                Sim.Name = task.GetAnimalName();
            }
            else
            {
                simId = inTask.PersonID;
                // The existing sim is looked up only to copy its first character info and shadow.
                ScriptSimBase orgSim = SimManager.GetSimFromPermOrTempLists(simId);
                Sim = new ScriptSim_NPC(DefaultRescueNPCPosition.X, DefaultRescueNPCPosition.Y, orgSim.AnimComp.GetFirstCharacterInfo(), new SimRoutine());
                Sim.moveComp.Shadow = orgSim.moveComp.Shadow;
            }
        }

        public void Update()
        {
            //mimic NPC springwalkers "walking" behavior
            frames++;
            Sim.AnimComp.UpdateActiveAnim();
            Sim.moveComp.Update();

            if (combat.opponents.Count == 0)
            {
                float diffX = 0f;
                // Walks 1.5 down per update until the sim's y reaches 240.
                float diffY = 1.5f;

                //walk downwards
                if (Sim.moveComp.Location.Y < 240)
                {
                    Sim.moveComp.ProcessMoveSim(ref diffX, ref diffY);
                    Sim.AnimComp.SetState(AnimationState.DOWN_WALK, true);
                }
                else
                {
                    //idle n' end the combat battle
                    Sim.AnimComp.SetState(AnimationState.DOWN_IDLE, true);
                    if (!Finished)
                    {
                        string rescueKey = "NPCRescue";
                        ScriptSimBase simToTalkTo = SimManager.GetSimFromPermOrTempLists(simId);
                        // An animal talks through the new sim, with a key chosen by animal type
                        // and cats as the fallback for any other type; a person talks through the
                        // existing sim under the NPCRescue key.
                        if (task.IsAnimalRescue())
                        {
                            rescueKey = task.animalType == AnimalType.Pig ? "PigRescue" :
                                        task.animalType == AnimalType.Sheep ? "SheepRescue" :
                                        task.animalType == AnimalType.Dog ? "DogRescue" :
                                        task.animalType == AnimalType.Chicken ? "ChickenRescue" :
                                        "CatRescue";
                            simToTalkTo = Sim as ScriptSimBase;
                        }

                        DialogueConversation.Begin(simToTalkTo, DialogueConversation.Modes.FullText
                            , TextManager.GiveMeRandomTextFromGroup(rescueKey, Sim)).SetEndAction(delegate
                        {
                            task.Completed = true;
                            Finished = true;
                            UIManagerBase.Instance.RequestCloseRoot();
                        });
                    }
                    return;
                }
            }
            else
            {
                // While opponents remain the NPC stays at its default spot, shifting between 0 and
                // 2 pixels right every 3 frames during frames 0 to 120 of each 240-frame cycle;
                // e.g. frames 3 to 5 give x+2, and from frame 121 to 239 it rests.
                Sim.moveComp.Location.Location = DefaultRescueNPCPosition + new Point((frames % 240 - 1 < 120 ? ((frames / 3) % 2 * 2) : 0), 0);
            }
        }
    }
}
