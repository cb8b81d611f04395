using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    /// <summary>
    /// Localized text: each key holds several lines, and lookups choose one at random.
    /// </summary>
    public class TextManager
    {
        // Key, List<Text>
        public static Dictionary<string, List<Text>> AllText = new Dictionary<string, List<Text>>();
        /// <summary>
        /// The keys of each text file, by the file's name without extension.
        /// </summary>
        public static Dictionary<string, List<string>> KeysForFile = new Dictionary<string, List<string>>();
        /// <summary>
        /// The lines looked up most recently, oldest first, for the text editor.
        /// </summary>
        public static List<TextLookup> RecentLookups = new List<TextLookup>();
        private const int MAX_RECENT_LOOKUPS = 50;
        /// <summary>
        /// A language for each folder of the text folder, named by its folder.
        /// </summary>
        public static List<LanguageOption> LanguageOptions = new List<LanguageOption>();

        public static void LoadText()
        {
            AllText.Clear();


            List<string> errors = new List<string>();

            var filepath = System.IO.Path.Combine(BaseGame.DataPath, "AllText.txt");
            if (System.IO.File.Exists(filepath))
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filepath))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            // Every non-blank line must hold " |= "; a line without it makes
                            // Substring throw on the -1 index.
                            string key = line.Substring(0, line.IndexOf(" |= "));

                            if (!AllText.ContainsKey(key))
                            {
                                AllText.Add(key, new List<Text>());
                            }

                            string text = line.Substring(line.IndexOf(" |= ") + 4);

                            // The two-character sequence \n in the file becomes a real line break.
                            AllText[key].Add(new Text(text.Replace("\\n", "\n"), key));

                            try
                            {
                                // Measuring only checks that the main font can draw the text; the
                                // line is kept either way.
                                GlobalFonts.GUIFont.MeasureString(text);
                            }
                            catch (Exception)
                            {
                                errors.Add(text + " has invalid characters for our main font");
                            }
                        }
                    }
                }
            }
            else
            {
                AllText.Add("Key1", new List<Text>() { new Text("Test line 1"), new Text("Test line 2"), new Text("Test line 3"), new Text("Test line 4"), new Text("Test line 5") });
                AllText.Add("Key2", new List<Text>() { new Text("Test line 6")});
                AllText.Add("Key3", new List<Text>() { new Text("Test line 7")});
                AllText.Add("Key4", new List<Text>() { new Text("Test line 8"), new Text("Test line 9") });
                AllText.Add("Key5", new List<Text>() { new Text("Test line 10")});
            }
            LoadLanguageFiles(errors);


            if (errors.Count > 0)
            {
                // All font errors go to TextErrors.txt in the working directory before the
                // exception, so one run reports every bad line.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter("TextErrors.txt"))
                {
                    for (int i = 0; i < errors.Count; i++)
                    {
                        sw.WriteLine(errors[i]);
                    }
                }
                throw new Exception("Encountered errors in text, see TextErrors.txt in the root folder for more details");
            }
        }

        /// <summary>
        /// Reads the files of the chosen language (Text/&lt;language&gt;/*.txt, each line
        /// "key |= text"), noting which file each key is in, and lists the languages there are.
        /// Books and signs have their own files and readers.
        /// </summary>
        private static void LoadLanguageFiles(List<string> errors)
        {
            KeysForFile.Clear();
            LanguageOptions.Clear();
            if (!System.IO.Directory.Exists(BaseGame.TextPath))
            {
                return;
            }
            foreach (string folder in System.IO.Directory.GetDirectories(BaseGame.TextPath))
            {
                string code = System.IO.Path.GetFileName(folder);
                LanguageOptions.Add(new LanguageOption() { Name = code, LanguageCode = code, Makers = "", Comment = "" });
            }
            string languageFolder = System.IO.Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage);
            if (!System.IO.Directory.Exists(languageFolder))
            {
                return;
            }
            foreach (string file in System.IO.Directory.GetFiles(languageFolder, "*.txt"))
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(file);
                if (fileName == "AllBooks" || fileName == "AllSigns")
                {
                    continue;
                }
                List<string> keys = new List<string>();
                KeysForFile[fileName] = keys;
                foreach (string line in System.IO.File.ReadAllLines(file))
                {
                    int split = line.IndexOf(" |= ");
                    if (split < 0)
                    {
                        continue;
                    }
                    string key = line.Substring(0, split);
                    if (!AllText.ContainsKey(key))
                    {
                        AllText.Add(key, new List<Text>());
                    }
                    if (!keys.Contains(key))
                    {
                        keys.Add(key);
                    }
                    AllText[key].Add(new Text(line.Substring(split + 4).Replace("\\n", "\n"), key));
                }
            }
        }

        /// <summary>
        /// Writes the file's keys and lines back, in the "key |= text" form it is read in. Without a
        /// file name every loaded text file is written.
        /// </summary>
        public static void SaveText(string fileName = null)
        {
            if (fileName == null)
            {
                foreach (string file in KeysForFile.Keys.ToList())
                {
                    SaveText(file);
                }
                return;
            }
            if (!KeysForFile.ContainsKey(fileName))
            {
                return;
            }
            string folder = System.IO.Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage);
            System.IO.Directory.CreateDirectory(folder);
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(folder, fileName + ".txt")))
            {
                foreach (string key in KeysForFile[fileName])
                {
                    if (AllText.ContainsKey(key))
                    {
                        foreach (Text text in AllText[key])
                        {
                            sw.WriteLine(key + " |= " + text.String.Replace("\n", "\\n"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a line under the key, listing the key in the file it is saved to.
        /// </summary>
        public static void AddText(string fileName, string key, string text)
        {
            if (!KeysForFile.ContainsKey(fileName))
            {
                KeysForFile.Add(fileName, new List<string>());
            }
            if (!KeysForFile[fileName].Contains(key))
            {
                KeysForFile[fileName].Add(key);
            }
            if (!AllText.ContainsKey(key))
            {
                AllText.Add(key, new List<Text>());
            }
            AllText[key].Add(new Text(text, key));
        }

        /// <summary>
        /// The file the key is saved in, or "" when none.
        /// </summary>
        public static string GetFileForKey(string key)
        {
            foreach (KeyValuePair<string, List<string>> pair in KeysForFile)
            {
                if (pair.Value.Contains(key))
                {
                    return pair.Key;
                }
            }
            return "";
        }

        public static void AddRecentLookup(string key, string lineSaid)
        {
            RecentLookups.Add(new TextLookup() { Key = key, LineSaid = lineSaid });
            if (RecentLookups.Count > MAX_RECENT_LOOKUPS)
            {
                RecentLookups.RemoveAt(0);
            }
        }

        public static bool DoesTextExist(string key)
        {
            return AllText.ContainsKey(key);
        }

        /// <summary>
        /// Whether some key starts with the text.
        /// </summary>
        public static bool DoesPartialTextKeyExist(string partialKey)
        {
            return AllText.Keys.Any(key => key.StartsWith(partialKey));
        }

        /// <summary>
        /// Whether the key, with the modifier added, has text.
        /// </summary>
        public static bool ContainsKey(string key, string modifier = "")
        {
            return AllText.ContainsKey(key + modifier);
        }

        /// <summary>
        /// Whether there is text for the key, counting the sim's own variants of it.
        /// </summary>
        public static bool IsKeyValid(string key, ScriptSimBase sim = null)
        {
            return FindKey(key, sim) != null;
        }

        public static int GetGroupCount(string key)
        {
            return AllText.ContainsKey(key) ? AllText[key].Count : 0;
        }

        /// <summary>
        /// The lines of the key with the modifier added; an empty list when there are none.
        /// </summary>
        public static List<Text> GetLinesByKey(string key, string modifier = "")
        {
            return AllText.TryGetValue(key + modifier, out List<Text> lines) ? lines : new List<Text>();
        }

        /// <summary>
        /// The first of the keys that has text: the key with a tag of the sim (kids' lines for a
        /// child, then each of its personalities), then the key itself; null when none.
        /// </summary>
        private static string FindKey(string key, ScriptSimBase sim)
        {
            if (sim != null)
            {
                if (sim.GetCurrentAge() < ScriptSim_NPC.AdultChange && AllText.ContainsKey(key + "[Kids]"))
                {
                    return key + "[Kids]";
                }
                if (sim.saveData != null)
                {
                    foreach (SimPersonalities personality in sim.saveData.Personalities)
                    {
                        string tagged = key + PersonalityTag(personality);
                        if (personality != SimPersonalities.Generic && AllText.ContainsKey(tagged))
                        {
                            return tagged;
                        }
                    }
                }
            }
            if (AllText.ContainsKey(key))
            {
                return key;
            }
            if (AllText.ContainsKey(key + "_PAD") || AllText.ContainsKey(key + "_KBM"))
            {
                return key;
            }
            return null;
        }

        /// <summary>
        /// The tag a key carries for lines of the personality, as the text files write it.
        /// </summary>
        private static string PersonalityTag(SimPersonalities personality)
        {
            switch (personality)
            {
                case SimPersonalities.Pious: return "[P]";
                case SimPersonalities.Quirky: return "[Q]";
                case SimPersonalities.Jovial: return "[J]";
                case SimPersonalities.Complainer: return "[C]";
                case SimPersonalities.Boastful: return "[B]";
                case SimPersonalities.Spouse: return "[Spouse]";
                case SimPersonalities.OwnKid: return "[OwnKid]";
                case SimPersonalities.OwnKidAdult: return "[OwnKidAdult]";
                default: return "";
            }
        }

        /// <summary>
        /// A line of the key, for the sim where it has its own, logged as a recent lookup.
        /// </summary>
        public static string Get(string key, ScriptSimBase sim = null)
        {
            return GiveMeRandomTextFromGroup(key, sim);
        }

        /// <summary>
        /// The name of an enum value: a level's map name, otherwise the key "Type_Value".
        /// </summary>
        public static string Get(Enum value)
        {
            if (value is LevelLookup level)
            {
                return Get(string.Format("MapName_{0}", (int)level));
            }
            return Get(value.GetType().Name + "_" + value);
        }

        /// <summary>
        /// A line of the key with {0}, {1}... filled by the values given; a sim among them picks
        /// the sim's own lines and fills nothing.
        /// </summary>
        public static string GetSub(string key, params object[] values)
        {
            return Substitute(Get(key, values.OfType<ScriptSimBase>().FirstOrDefault()), values);
        }

        public static string GiveMeRandomTextFromGroupWithSubstitution(string key, params object[] values)
        {
            return GetSub(key, values);
        }

        private static string Substitute(string text, object[] values)
        {
            object[] substitutes = values.Where(value => !(value is ScriptSimBase) && value != null).ToArray();
            return substitutes.Length == 0 ? text : string.Format(text, substitutes);
        }

        /// <summary>
        /// A random line of the group, the sim's own where it has them; modifier is added to the
        /// key. An unknown key gives "", with a banner when text was expected.
        /// </summary>
        public static string GiveMeRandomTextFromGroup(string key, ScriptSimBase sim = null, bool expectingText = true, string modifier = "")
        {
            string found = FindKey(key + modifier, sim) ?? key + modifier;
            string text = GiveMeText(found, expectingText);
            AddRecentLookup(found, text);
            return text;
        }

        public static string GiveMeRandomTextFromGroup(string key, bool expectingText, string modifier = "")
        {
            return GiveMeRandomTextFromGroup(key, null, expectingText, modifier);
        }

        /// <summary>
        /// The first line of a group of one line.
        /// </summary>
        public static string GiveMeTextFromSingleLineGroup(string key, ScriptSimBase sim = null, bool expectingText = true, string modifier = "")
        {
            return GiveMeSpecificTextFromGroup(key + modifier, 0, sim, expectingText);
        }

        public static string GiveMeTextFromSingleLineGroup(string key, bool expectingText, string modifier = "")
        {
            return GiveMeTextFromSingleLineGroup(key, null, expectingText, modifier);
        }

        /// <summary>
        /// The line at the index of the group; past the end gives the last line.
        /// </summary>
        public static string GiveMeSpecificTextFromGroup(string key, int index = 0, ScriptSimBase sim = null, bool expectingText = true)
        {
            string found = FindKey(key, sim);
            if (found == null || !AllText.ContainsKey(found) || AllText[found].Count == 0)
            {
                if (expectingText)
                {
                    BaseGame.AddBanner("Not found Text Key: " + key, Color.Red);
                }
                return "";
            }
            List<Text> lines = AllText[found];
            string text = lines[Math.Max(0, Math.Min(index, lines.Count - 1))];
            AddRecentLookup(found, text);
            return text;
        }

        /// <summary>
        /// The sim's own line of the key where there is one, else the key's; line picks one line,
        /// -1 a random one.
        /// </summary>
        public static string GiveMeTextWithFallbacks(string key, ScriptSimBase sim, int line = -1)
        {
            return line < 0 ? GiveMeRandomTextFromGroup(key, sim) : GiveMeSpecificTextFromGroup(key, line, sim);
        }

        /// <summary>
        /// Every line of the group in order, one a line, the sim's own where it has them.
        /// </summary>
        public static System.Text.StringBuilder GiveMeOrderedTextGroupWithFallbacks(string key, ScriptSimBase sim)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            string found = FindKey(key, sim);
            if (found != null && AllText.ContainsKey(found))
            {
                foreach (Text text in AllText[found])
                {
                    builder.AppendLine(text);
                }
            }
            return builder;
        }

        /// <summary>
        /// The personality of the line the seed picks from the key's lines for the sim, so the
        /// same line can be found again by GiveTextFromValidKey.
        /// </summary>
        public static SimPersonalities GetRandomPersonalityFromKey(string key, ScriptSimBase sim, int seed)
        {
            string found = FindKey(key, sim);
            if (found == null || !AllText.ContainsKey(found) || AllText[found].Count == 0)
            {
                return SimPersonalities.Generic;
            }
            return AllText[found][new Random(seed).Next(AllText[found].Count)].Personality;
        }

        /// <summary>
        /// A line said before, found again from how it was picked: the line index, or when that
        /// is -1 the seed among the lines of the personality (the kids' lines under the adult
        /// age). The name fills {0}.
        /// </summary>
        public static string GiveTextFromValidKey(string key, int line, int seed, SimPersonalities personality, string name, int age)
        {
            string found = key;
            if (age < ScriptSim_NPC.AdultChange && AllText.ContainsKey(key + "[Kids]"))
            {
                found = key + "[Kids]";
            }
            else if (personality != SimPersonalities.Generic && AllText.ContainsKey(key + PersonalityTag(personality)))
            {
                found = key + PersonalityTag(personality);
            }
            if (!AllText.ContainsKey(found) || AllText[found].Count == 0)
            {
                return "";
            }
            List<Text> lines = AllText[found];
            string text = line >= 0 ? lines[Math.Min(line, lines.Count - 1)] : lines[new Random(seed).Next(lines.Count)];
            return text.Contains("{0}") ? string.Format(text, name) : text;
        }

        /// <summary>
        /// The name of the season, 1 to 4.
        /// </summary>
        public static string GetSeason(int season)
        {
            return Get("Season_" + season);
        }

        /// <summary>
        /// A missing key falls back to key_PAD or key_KBM for the current input device; only when
        /// neither exists does it return an empty string, showing a banner if ExpectingText is
        /// true.
        /// </summary>
        internal static string GiveMeText(string key, bool ExpectingText = true)
        {
            if (!AllText.ContainsKey(key))
            {
                // Controller text is used only when a pad was the last input and mouse override is
                // off; otherwise the keyboard and mouse variant is used.
                if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride && AllText.ContainsKey(key + "_PAD"))
                {
                    key += "_PAD";
                }
                else if ((!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride) && AllText.ContainsKey(key + "_KBM"))
                {
                    key += "_KBM";
                }
                else
                {
                    if (ExpectingText)
                    {
                        BaseGame.AddBanner("Not found Text Key: " + key, Color.Red);
                    }
                    return "";
                }
            }

            // A single line is returned as is, even when device variants exist.
            if (AllText[key].Count == 1)
            {
                return AllText[key][0];
            }
            
            if (!key.EndsWith("_PAD") && !key.EndsWith("_KBM"))
            {
                int totalCount = AllText[key].Count;

                string addtionalKey = "";
                if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride && AllText.ContainsKey(key + "_PAD"))
                {
                    addtionalKey = key + "_PAD";
                }
                else if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                {
                    if (AllText.ContainsKey(key + "_KBM"))
                    {
                        addtionalKey = key + "_KBM";
                    }
                }

                // Device lines join the shared pool with equal weight: 3 base lines plus 2 _PAD
                // lines gives each a 1 in 5 chance, and results 3 and 4 map to _PAD entries 0 and
                // 1.
                if (addtionalKey != "")
                {
                    totalCount += AllText[addtionalKey].Count;
                    int result = BaseGame.randgenerator.Next(totalCount);

                    if (result < AllText[key].Count)
                    {
                        return AllText[key][result];
                    }
                    else
                    {
                        return AllText[addtionalKey][result - AllText[key].Count];
                    }

                }
                else
                {
                    return AllText[key][BaseGame.randgenerator.Next(AllText[key].Count)];
                }
            }
            else
            {
                return AllText[key][BaseGame.randgenerator.Next(AllText[key].Count)];
            }
        }
    }
}
