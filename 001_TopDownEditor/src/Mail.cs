/*
 * Holds one in-game letter: its topic, title, read state and text paragraphs. ReadTextFromFile
 * fills Paragraphs from a language text file, swapping in placeholders and, in debug builds,
 * cleaning up characters. GetTextHeight then measures the wrapped paragraphs once and caches the
 * total for layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    public class Mail
    {
        public MailType Topic;
        public List<string> Paragraphs = new List<string>();
        public string Title;
        public bool Opened;
        public int UID;
        public int NPCID = -1;
        public MailBase LinkedMail;
        /// <summary>
        /// This is the cached text height. Zero means it has not been measured yet.
        /// </summary>
        private int height;

        public Mail(MailType type)
        {
            this.Topic = type;
        }

        /// <summary>
        /// Only shop and gift letters can be thrown away.
        /// </summary>
        internal bool CanDiscard()
        {
            return this.Topic == MailType.Shop || this.Topic == MailType.Gift;
        }

        /// <summary>
        /// The first call that gets a non-zero total fixes the result, and later font or width
        /// arguments are ignored. Each paragraph adds its wrapped height plus 30. Wrapped heights
        /// 40 and 20 give 40+30+20+30 = 120.
        /// </summary>
        internal int GetTextHeight(SpriteFont fontused, int width)
        {
            if (this.height == 0)
            {
                for (int index = 0; index < this.Paragraphs.Count; ++index)
                {
                    Vector2 cursorPos;
                    BaseGame.WrapTextAndGetCursorPos(fontused, this.Paragraphs[index], width, out cursorPos);
                    this.height += (int)cursorPos.Y;
                    this.height += 30;
                }
            }
            return this.height;
        }

        /// <summary>
        /// The file is read from TextPath/DefaultLanguage/filename.txt, and each line becomes one
        /// paragraph added to any existing ones. A missing file shows a red banner and adds
        /// nothing.
        /// </summary>
        internal void ReadTextFromFile(string filename, int NPCID, PlayerLetterType? letterType = null)
        {
            bool charactersReplaced = false;
            string path = Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage, filename + ".txt");
            if (File.Exists(path))
            {
                using (StreamReader streamReader = new StreamReader(path))
                {
                    string line;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        if (line.Contains("<PlayerName>"))
                            line = line.Replace("<PlayerName>", GameStatePlayGame.saveData.PlayerData.Name);
                        if (line.Contains("<SenderName>"))
                        {
                            // The NPCID parameter is used here, not the field. An id missing from
                            // the lookup gives "Sibling".
                            string Name = SimManager.PermanentSimLookup.ContainsKey(NPCID) ? SimManager.PermanentSimLookup[NPCID].Name : "Sibling";
                            line = line.Replace("<SenderName>", Name);
                        }
                        AnnualCompetition letterCompetition = AnnualCompetitionManager.GetLetterCompetition(letterType);
                        if (letterCompetition != null)
                            line = AnnualCompetitionManager.ReplaceCompetitionText(letterCompetition, line);
                        // A literal backslash-n in the file becomes a real line break, and a tab
                        // becomes three spaces.
                        this.Paragraphs.Add(line.Replace("\\n", "\n").Replace("\t", "   "));
                        if (BaseGame.IsDebugEnabled)
                        {
                            try
                            {
                                // MeasureString throwing is how this detects characters the GUI
                                // font cannot draw, and the catch swaps them for valid input.
                                GlobalFonts.GUIFont.MeasureString(this.Paragraphs[this.Paragraphs.Count - 1]);
                            }
                            catch
                            {
                                BaseGame.NoteInvalidInputForString(this.Paragraphs[this.Paragraphs.Count - 1]);
                                this.Paragraphs[this.Paragraphs.Count - 1] = BaseGame.GetValidInputFromString(this.Paragraphs[this.Paragraphs.Count - 1]);
                                charactersReplaced = true;
                            }
                            string Input = WindowsSpecific.ClipboardWorkContainer.ReplaceMicrosoftOfficeCharacters(this.Paragraphs[this.Paragraphs.Count - 1]);
                            if (!Input.Equals(this.Paragraphs[this.Paragraphs.Count - 1]))
                            {
                                this.Paragraphs[this.Paragraphs.Count - 1] = Input;
                                charactersReplaced = true;
                            }
                        }
                    }
                }
            }
            else
                BaseGame.AddBanner("File not found " + path, Color.Red);
            // One banner is shown for the whole file, and only when some paragraph was changed.
            if (!charactersReplaced)
                return;
            BaseGame.AddBanner("Characters had to be replaced");
        }
    }
}
