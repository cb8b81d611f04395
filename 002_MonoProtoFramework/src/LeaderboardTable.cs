/*
 * Keeps a ranked list of string rows, ordered by one column read as an integer, highest or lowest
 * first as the caller asks, and never longer than MaxEntries. CheckPositionOfNewEntry gives the
 * 1-based place a row would take and AddNewEntry puts it there, so both need the same column and
 * direction. Cells are parsed with Int32.Parse, so a non-numeric cell throws FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework
{
    public class LeaderboardTable
    {
        public List<string> ColumnNames = new List<string>();
        public List<int> ColumnWidth = new List<int>();
        public List<TableEntry> Entries = new List<TableEntry>();

        public int MaxEntries = 10;
        public LeaderboardTable()
        {

        }

        public int CheckPositionOfNewEntry(LeaderboardEntry entry,  int comparisoncolumn, bool highisbetter)
        {
            // Stops at the first row the new one strictly beats, so ties rank below existing rows.
            // Example with high is better: for scores 90, 70, 50 and a new 70, the first two don't
            // lose to it but 50 does, giving place 3.
            for(int i = 0; i < Entries.Count; i++)
            {
                if (highisbetter == false)
                {
                    if (System.Int32.Parse(Entries[i].values[comparisoncolumn]) > System.Int32.Parse(entry.values[comparisoncolumn]))
                    {
                        return i + 1;
                    }
                }
                else
                {
                    if (System.Int32.Parse(Entries[i].values[comparisoncolumn]) < System.Int32.Parse(entry.values[comparisoncolumn]))
                    {
                        return i + 1;
                    }
                }
            }
            // Returns -1 when the row beats none, including on an empty table, even though
            // AddNewEntry would still append it there if MaxEntries allows.
            return -1;
        }

        public void AddNewEntry( LeaderboardEntry entry, int comparisoncolumn, bool highisbetter)
        {
            bool inserted = false;

            for (int i = 0; i < Entries.Count; i++)
            {
                if (highisbetter == false)
                {
                    if (System.Int32.Parse(Entries[i].values[comparisoncolumn]) > System.Int32.Parse(entry.values[comparisoncolumn]))
                    {
                        Entries.Insert(i, entry);
                        inserted = true;
                        break;
                    }
                }
                else
                {
                    if (System.Int32.Parse(Entries[i].values[comparisoncolumn]) < System.Int32.Parse(entry.values[comparisoncolumn]))
                    {
                        Entries.Insert(i, entry);
                        inserted = true;
                        break;
                    }
                }
            }

            // A row that beats nothing only gets in at the end while there is room.
            if (inserted == false && Entries.Count < MaxEntries)
            {
                   Entries.Add(entry);

            }

            // An insertion into a full table leaves one row too many. With MaxEntries 10 and 11
            // rows, the last, lowest-ranked row is removed.
            if (Entries.Count > MaxEntries)
            {
                //remove all the entries we need to trim
                Entries.RemoveRange(MaxEntries, Entries.Count - MaxEntries);
            }
        }
    }

    public class TableEntry
    {
        /// <summary>
        /// Cell values by column, held as the list passed in, so later changes to that list show in
        /// the table.
        /// </summary>
        public List<string> values;

        public TableEntry()
        {

        }

        public TableEntry(List<string> values)
        {
            this.values = values;
        }
    }


    public class LeaderboardEntry : TableEntry
    {
        public LeaderboardEntry(List<string> values)
        {
            this.values = values;
        }
    }
}
