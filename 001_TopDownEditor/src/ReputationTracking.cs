/*
 * Five reputation counters, one per source, with a total, a reset and two writers. Both writers
 * emit one line per counter in the same fixed order, one to a stream and one to a StringBuilder.
 * BalanceTracking keeps one instance per tracked day.
 */
using System.Text;
using TopDownEditor;

namespace TopDownEditor
{
    internal class ReputationTracking
    {
        public int CombatRep;
        public int ShopRep;
        public int NPCRep;
        public int TaskRep;
        public int OtherRep;

        internal int GetTotal()
        {
            // A plain int sum: 3 combat, -1 shop and 0 elsewhere gives 2.
            return CombatRep + ShopRep + NPCRep + TaskRep + OtherRep;
        }

        internal void Clear()
        {
            CombatRep = 0;
            ShopRep = 0;
            NPCRep = 0;
            TaskRep = 0;
            OtherRep = 0;
        }

        internal void WriteInfo(System.IO.StreamWriter file)
        {
            file.WriteLine(CombatRep + " (combat)");
            file.WriteLine(ShopRep + " (shop)");
            file.WriteLine(NPCRep + " (npc)");
            file.WriteLine(TaskRep + " (task)");
            file.WriteLine(OtherRep + " (other)");
        }

        internal void WriteInfo(StringBuilder sb)
        {
            sb.AppendLine(CombatRep + " (combat)");
            sb.AppendLine(ShopRep + " (shop)");
            sb.AppendLine(NPCRep + " (npc)");
            sb.AppendLine(TaskRep + " (task)");
            sb.AppendLine(OtherRep + " (other)");
        }
    }
}
