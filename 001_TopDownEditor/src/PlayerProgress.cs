/*
 * Public integer tallies of player life events, combat outcomes, damage dealt and total tax, with
 * no logic of their own.
 */
using System.Xml.Serialization;
using Steamworks;

namespace TopDownEditor
{
    public class PlayerProgress
    {
        public int PlayerMarried;
        public int PlayerChildren;
        public int PlayerDivorced;
        public int FishCaught;

        public int CombatRuns;
        public int CombatWins;
        public int CombatDeaths;
        public int CombatEscapes;
        public int DamageDealt;

        public int TotalTax;


    }
}
