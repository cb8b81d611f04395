namespace TopDownEditor
{
    using System.Collections.Generic;

    using MonoProtoFramework;

    /// <summary>
    /// Balance data for one gather location: a name, a weighted list of encounters and whether it
    /// is a haven or a combat location.
    /// </summary>
    public class GatherLocationBalance
    {
        //=====================================================================================
        // Data
        //=====================================================================================

        public enum LocationType
        {
            Haven,
            Combat,
        }

        [Tooltip("Location Name")]
        public string Name = null;

        [CanRemoveFromList]
        public List<GatherDiceRollBalance> DiceRollBalances = new List<GatherDiceRollBalance>();

        public LocationType locationType = 0;

        //=====================================================================================
        // Public API
        //=====================================================================================

        // Choose an encounter for this location
        // This is determined by the sum total of the chances for each dice roll
        // e.g.: three dice rolls with chances 1, 3, 6 will have a 10% 30%, 60% chance of being chosen respectively
        internal GatherDiceRollBalance RollDice()
        {
            // Weights are plain ints summed at roll time, so they need not add up to 100.
            int sumChance = 0;

            // First determine the sum of the throws, as this will be the upper bound for the chance
            for (int i = 0; i < this.DiceRollBalances.Count; i++)
            {
                // The sum is rebuilt on every call, so edits to the list in the editor take effect
                // on the next roll.
                sumChance += this.DiceRollBalances[i].Chance;
            }

            // Then generate a random number between that sum and zero
            int randomNum = BaseGame.randgenerator.Next(sumChance);

            // Finally determine which encounter that number has chosen by summing the individual chances
            sumChance = 0;
            for (int i = 0; i < this.DiceRollBalances.Count; i++)
            {
                // Each roll owns the half-open range [sum, sum + Chance); with chances 1, 3, 6 a
                // draw of 0 picks the first, 1 to 3 the second and 4 to 9 the third.
                if (randomNum < sumChance + this.DiceRollBalances[i].Chance)
                {
                    return this.DiceRollBalances[i];
                }

                sumChance += this.DiceRollBalances[i].Chance;
            }

            // Reached when the list is empty or every chance is zero; then Next(0) returns 0 and
            // no range can hold it, so callers must handle null.
            return null;
        }
    }
}
