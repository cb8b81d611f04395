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
        public static Dictionary<string, List<string>> AllText = new Dictionary<string, List<string>>();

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
                                AllText.Add(key, new List<string>());
                            }

                            string text = line.Substring(line.IndexOf(" |= ") + 4);

                            // The two-character sequence \n in the file becomes a real line break.
                            AllText[key].Add(text.Replace("\\n", "\n"));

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
                AllText.Add("Key1", new List<string>() { "Test line 1", "Test line 2", "Test line 3", "Test line 4", "Test line 5" });
                AllText.Add("Key2", new List<string>() { "Test line 6"});
                AllText.Add("Key3", new List<string>() { "Test line 7"});
                AllText.Add("Key4", new List<string>() { "Test line 8", "Test line 9" });
                AllText.Add("Key5", new List<string>() { "Test line 10"});
            }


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
