/*
 * Loads map notes from AllNotes.txt, one per line, where only the text comes from the file and
 * each note's area and reliability are random. Without the file ten notes are made, their text
 * random too.
 */
namespace TopDownEditor
{
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;
    using System.Collections.Generic;
    using System.IO;

    public class MapNoteManager
    {
        /// <summary>
        /// LoadNotes adds to this list without clearing it, so each call appends.
        /// </summary>
        public static List<MapNote> mapnotes = new List<MapNote>();

        // If the file doesn't exist we may have a load problem, so make one anyway
        public static void LoadNotes()
        {
            string loadFile = System.IO.Path.Combine(BaseGame.DataPath, "AllNotes.txt");
            if (File.Exists(loadFile))
            {
                using (StreamReader lineReader = new StreamReader(loadFile))
                {
                    string line;
                    while ((line = lineReader.ReadLine()) != null)
                    {
                        mapnotes.Add(new MapNote(line));
                    }
                }
            }
            else
            {
                for (int i = 0; i < 10; ++i)
                {
                    mapnotes.Add(new MapNote());
                }
            }
        }
    }

    public class MapNote
    {
        public string Note = "";
        public int Reliability;
        public int Mentions;
        public Rectangle Area;

        public MapNote()
        {
            // Text is "Note" plus a digit 0 to 9; reliability is 0 to 4; the area's corner is 0 to
            // 499 and each side 50 to 499.
            Note = "Note" + BaseGame.randgenerator.Next(10);
            Reliability = BaseGame.randgenerator.Next(5);
            Area.X = BaseGame.randgenerator.Next(500);
            Area.Y = BaseGame.randgenerator.Next(500);
            Area.Height = BaseGame.randgenerator.Next(50, 500);
            Area.Width = BaseGame.randgenerator.Next(50, 500);
        }

        public MapNote(string input)
        {
            Note = input;
            // Only the text comes from the line; the rest is random as in the other constructor,
            // and Mentions stays 0 in both.
            Reliability = BaseGame.randgenerator.Next(5);
            Area.X = BaseGame.randgenerator.Next(500);
            Area.Y = BaseGame.randgenerator.Next(500);
            Area.Height = BaseGame.randgenerator.Next(50, 500);
            Area.Width = BaseGame.randgenerator.Next(50, 500);
        }
    }
}
