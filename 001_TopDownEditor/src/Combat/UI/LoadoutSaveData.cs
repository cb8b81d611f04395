using System.Collections.Generic;

namespace TopDownEditor.Combat.UI
{
    ///<summary> Saved to keep track of last loadout used in combat </summary>
    public class LoadoutSaveData
    {
        /// <summary>
        /// Each entry is an item tuple from ItemToTuple. The array lengths match the slot box
        /// counts.
        /// </summary>
        public KeyValuePair<int, int>[] wards = new KeyValuePair<int, int>[2];
        public KeyValuePair<int, int>[] items = new KeyValuePair<int, int>[10];
        public KeyValuePair<int, int>[] weapons = new KeyValuePair<int, int>[2];
        public KeyValuePair<int, int>[] meal = new KeyValuePair<int, int>[1];
        /// <summary>
        /// Pet unique ids. -1 means the slot was saved empty, and 0 means it was never saved.
        /// </summary>
        public int[] pets = new int[2];
    }
}
