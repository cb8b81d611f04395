/*
 * Fills a rescue task with a random animal type, a name and species when names exist for that
 * type, and sometimes a fixed level; any other task type throws a bare Exception.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailAnimalRescueType : TriggerDetailBase
    {
        internal override string GetDisplayInfo()
        {
            return "Determines the animal name/type to rescue";
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardRescueTask)
            {
                NoticeboardRescueTask rt = task as NoticeboardRescueTask;

                // Next(5) returns 0..4, so every case below assigns a type.
                int animaltp = BaseGame.randgenerator.Next(5);
                switch (animaltp)
                {
                    case 0: rt.animalType = AnimalType.Cat; break;
                    case 1: rt.animalType = AnimalType.Dog; break;
                    case 2: rt.animalType = AnimalType.Pig; break;
                    case 3: rt.animalType = AnimalType.Sheep; break;
                    case 4: rt.animalType = AnimalType.Chicken; break;
                }

                // Names is keyed by the enum's name; with no entry, PersonID and animalSpecies
                // keep their earlier values.
                if (AnimalNameManager.Names.ContainsKey(rt.animalType.ToString()))
                {
                    rt.PersonID = AnimalNameManager.GetRandomNameIDExcludingPlayerExisting(rt.animalType.ToString());
                    rt.animalSpecies = ScriptSim_Animal.GetRandomSpeciesFromType(rt.animalType);
                }

                // Next(3) returns 0..2: 0 leaves LevelID as it was, while 1 and 2 each pick one of
                // two fixed levels.
                int randomlocation = BaseGame.randgenerator.Next(3);
                if (randomlocation == 1)
                {
                    rt.LevelID = 35;
                }
                else if (randomlocation == 2)
                {
                    rt.LevelID = 47;
                }
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
