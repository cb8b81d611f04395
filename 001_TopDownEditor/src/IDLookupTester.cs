using System;
using System.Text;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Checks that the ID enums still match the data: each ItemLookup names the item with that
    /// ID, and each LevelLookup the level at that index. Mismatches are recorded as errors.
    /// </summary>
    internal class IDLookupTester
    {
        internal void TestLookups()
        {
            foreach (ItemLookup item in Enum.GetValues(typeof(ItemLookup)))
            {
                if (!LootManager.FullItemLookup.TryGetValue((int)item, out PickupableObject found))
                {
                    BaseGame.RecordError("ItemLookup " + item + " has no item with ID " + (int)item);
                }
                else if (AsIdentifier(found.Name) != item.ToString())
                {
                    BaseGame.RecordError("ItemLookup " + item + " is item " + (int)item + " named " + found.Name);
                }
            }
            foreach (LevelLookup level in Enum.GetValues(typeof(LevelLookup)))
            {
                int index = GameStatePlayGame.Overview.GetLevelIndexOf(level.ToString().Replace('_', ' '));
                if (index != (int)level)
                {
                    BaseGame.RecordError("LevelLookup " + level + " is level " + (int)level + " but the level of that name is " + index);
                }
            }
        }

        /// <summary>
        /// The name as the enums spell it: letters and digits kept, anything else an underscore,
        /// and an underscore in front of a leading digit.
        /// </summary>
        private static string AsIdentifier(string name)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in name ?? "")
            {
                sb.Append(char.IsLetterOrDigit(c) ? c : '_');
            }
            if (sb.Length > 0 && char.IsDigit(sb[0]))
            {
                sb.Insert(0, '_');
            }
            return sb.ToString();
        }
    }
}
