/*
 * Builds a word-count report of the game text: per tag group from each text file, all signs, all
 * books, and any other English text files not already covered. It writes each count and a grand
 * total to TextStats.txt, then passes that path to Process.Start. Words are approximated by
 * counting space and newline characters, not by splitting text.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TopDownEditor
{
    class TextHelper
    {

        internal static void OutputTextStats()
        {
            // Path.Combine with a single element returns it unchanged, so the path stays relative
            // to the working directory and uses a backslash.
            string filename = Path.Combine(new string[] { "..\\TextStats.txt"  });
            using (StreamWriter file = new StreamWriter(filename))
            {
                int Total_Text_Count = 0;

                // Each KeysForFile entry pairs a file name with its list of tags, and
                // CalculateWordCount sums the text behind those tags.
                foreach (var text in TextManager.KeysForFile)
                {
                    int word_count = CalculateWordCount(text.Value);
                    file.WriteLine("Across the text file " + text.Key + $" {text.Value.Count} tags have the total word count of {word_count}");
                    Total_Text_Count += word_count;
                }

                int specialtext_count = 0;

                // The GC and PC text of each sign are both counted, and a null variant is skipped.
                foreach (var sign in BookManager.AllSigns)
                {
                    if (sign.Text_GC != null)
                    {
                        specialtext_count += sign.Text_GC.Count(x => x == ' ');
                        specialtext_count += sign.Text_GC.Count(x => x == '\n');
                    }
                    if (sign.Text_PC != null)
                    {
                        specialtext_count += sign.Text_PC.Count(x => x == ' ');
                        specialtext_count += sign.Text_PC.Count(x => x == '\n');
                    }

                }

                file.WriteLine($"Sign word count is {specialtext_count}");
                Total_Text_Count += specialtext_count;

                specialtext_count = 0;

                foreach (Book book in BookManager.Books)
                {
                    specialtext_count += book.GetWholeText().Count(x => x == ' ');
                    specialtext_count += book.GetWholeText().Count(x => x == '\n');
                }

                file.WriteLine($"Book word count is {specialtext_count}");
                Total_Text_Count += specialtext_count;

                specialtext_count = 0;

                // GetFiles returns the files in the English text folder. AllBooks, AllSigns and
                // names already in KeysForFile are skipped so their text is not counted twice.
                string[] languagedirectories = Directory.GetFiles(Path.Combine(BaseGame.TextPath, ConfigSetup.ENGLISH_LANGUAGE_CODE));
                for (int i = 0; i < languagedirectories.Length; i++)
                {
                    if (!(Path.GetFileNameWithoutExtension(languagedirectories[i]) == "AllBooks") && !(Path.GetFileNameWithoutExtension(languagedirectories[i]) == "AllSigns") && !TextManager.KeysForFile.ContainsKey(Path.GetFileNameWithoutExtension(languagedirectories[i])))
                    {
                        // Assigned rather than added, so each line reports one file while the
                        // total still accumulates.
                        specialtext_count = GetWordCountForLetter(languagedirectories[i]);
                        file.WriteLine($"{Path.GetFileNameWithoutExtension(languagedirectories[i])} word count is {specialtext_count}");
                        Total_Text_Count += specialtext_count;
                    }
                }


                file.WriteLine($"Overall total is {Total_Text_Count}");
            }

            System.Diagnostics.Process.Start(filename);
            return;
        }

        /// <summary>
        /// Counts only spaces, because ReadLine strips line endings, so "a b c" gives 2. A missing
        /// file gives 0.
        /// </summary>
        private static int GetWordCountForLetter(string filepath)
        {
            if (File.Exists(filepath))
            {
                using (StreamReader file = new StreamReader(filepath))
                {
                    string line;
                    int WordCount = 0;
                    while ((line = file.ReadLine()) != null)
                    {
                        WordCount += line.Count(x => x == ' ');
                    }

                    return WordCount;
                }
            }

            return 0;
        }

        /// <summary>
        /// Sums spaces and newlines over every string stored under each tag, so "Hello
        /// there\nfriend" gives 2. A tag missing from AllText throws KeyNotFoundException.
        /// </summary>
        private static int CalculateWordCount(List<string> value)
        {
            int WordCount = 0;
            for (int i = 0; i < value.Count; i++)
            {
                for (int k = 0; k < TextManager.AllText[value[i]].Count; k++)
                {
                    WordCount += TextManager.AllText[value[i]][k].String.Count(x => x == ' ');
                    WordCount += TextManager.AllText[value[i]][k].String.Count(x => x == '\n');
                }
            }

            return WordCount;
        }
    }
}
