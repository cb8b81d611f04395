/*
 * Holds the lines for one dialogue context and hands them out in shuffled order. No line repeats
 * until every line has been used; after that the index list is rebuilt and reshuffled. CurrentLine
 * reads the line at CurrentIndex, which is the last one handed out by NextLine.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class DialogueContextData
    {
        public DialogueContextType Type { get; set; }
        public string Key { get; set; }
        public List<Text> Lines { get; set; }
        public List<int> LineIndexes { get; set; }
        public int CurrentIndex { get; set; }

        public bool UsedToday { get; set; }

        public string CurrentLine
        {
            get
            {
                return (string)Lines[CurrentIndex];
            }
        }

        public float ContextCooldownTimer { get; set; }

        public DialogueContextData(string key, List<Text> lines, DialogueContextType type)
        {
            Type = type;
            Key = key;
            Lines = lines;
            LineIndexes = new List<int>();
        }

        public string NextLine()
        {
            // Lines must have at least one entry. With none, the index list stays empty and
            // reading its first item throws.
            if(LineIndexes.Count == 0)
            {
                for(int i = 0; i < Lines.Count; i++)
                {
                    LineIndexes.Add(i);
                }
                LineIndexes.Shuffle();
            }
            // Takes from the front of the shuffled list, so a cycle over 3 lines uses each of
            // indexes 0, 1 and 2 once.
            CurrentIndex = LineIndexes[0];
            LineIndexes.RemoveAt(0);
            return CurrentLine;
        } 

    }
}
