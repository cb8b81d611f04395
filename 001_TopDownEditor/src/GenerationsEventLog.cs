/*
 * Records sim life events in five lists, one list per kind of event. Each Add method scans its
 * list and skips the new event when a matching one is already there. As a result each sim has at
 * most one death, birth, creation and move-in record, and later calls for the same sim are ignored
 * even when their details differ.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    public class GenerationsEventLog
    {
        public List<SimDiedEvent> SimsDied = new List<SimDiedEvent>();
        public List<SimBornEvent> SimsBorn = new List<SimBornEvent>();

        public List<NewSimCreatedEvent> NewSimsCreated = new List<NewSimCreatedEvent>();

        public List<SimMovedIntoHouseEvent> SimsMovedIntoHouse = new List<SimMovedIntoHouseEvent>();

        public List<SimMarriageEvent> Marriages = new List<SimMarriageEvent>();

        public void AddSimDied(int simID, int age)
        {
            foreach (SimDiedEvent death in SimsDied)
            {
                if (death.SimID == simID)
                {
                    //already exists;
                    return;
                }
            }
            SimsDied.Add(new SimDiedEvent() { SimID = simID, DeathAge = age });
        }

        /// <summary>
        /// Keyed on the child's ID only; the parent IDs play no part in the duplicate check.
        /// </summary>
        public void AddSimBorn(int parent1ID, int parent2ID, int simID)
        {
            foreach (SimBornEvent born in SimsBorn)
            {
                if (born.SimID == simID)
                {
                    //already exists;
                    return;
                }
            }
            SimsBorn.Add(new SimBornEvent() { Parent1ID = parent1ID, Parent2ID = parent2ID, SimID = simID });
        }

        public void AddNewSimCreated(int simID, int houseID)
        {
            foreach (NewSimCreatedEvent newsim in NewSimsCreated)
            {
                if (newsim.SimID == simID)
                {
                    //already exists;
                    return;
                }
            }
            NewSimsCreated.Add(new NewSimCreatedEvent() { SimID = simID, HouseID = houseID });
        }
        /// <summary>
        /// Keyed on the sim alone, so once a sim has a move-in record, a move of that sim into a
        /// different house is not recorded.
        /// </summary>
        public void AddSimMovedIntoHouse(int simID, int houseID)
        {
            foreach (SimMovedIntoHouseEvent newSimIn in SimsMovedIntoHouse)
            {
                if (newSimIn.SimID == simID)
                {
                    //already exists;
                    return;
                }
            }
            SimsMovedIntoHouse.Add(new SimMovedIntoHouseEvent() { SimID = simID, HouseID = houseID });
        }

        /// <summary>
        /// Duplicates are matched on the ordered pair, so (1, 2) blocks another (1, 2), but a later
        /// (2, 1) is still added.
        /// </summary>
        public void AddMarriage(int sim1ID, int sim2ID)
        {
            foreach (SimMarriageEvent marriage in Marriages)
            {
                if (marriage.Sim1ID == sim1ID && marriage.Sim2ID == sim2ID)
                {
                    //already exists;
                    return;
                }
            }
            Marriages.Add(new SimMarriageEvent() { Sim1ID = sim1ID, Sim2ID = sim2ID });
        }
    }
}
