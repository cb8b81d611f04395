/*
 * Shows release notes read from Changelog.txt in the working directory, one page per version. The
 * mouse wheel scrolls within a page, and the arrows, arrow keys or shoulder buttons switch pages.
 * InitForUse reloads the file every time the screen opens and starts on the last version in the
 * file. Draw records whether the arrows are under the mouse, and Update reads that on the next
 * frame. Both methods return early when nothing was loaded.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.IO;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class UI_Changelog : UI_ScreenBase
    {
        /// <summary>
        /// Versions in file order, each holding the lines that follow its header.
        /// </summary>
        List<Changelog> Changelogs = new List<Changelog>();

        /// <summary>
        /// First line of the current page that is drawn; each wheel step moves it by one line.
        /// </summary>
        int changelogIndex;

        int displayedChangelog;

        bool mouseOverNext;
        bool mouseOverPrevious;

        public UI_Changelog(PlayerEntity parent) : base(parent) { }


        public override bool InitForUse()
        {
            PopulateChangelogs();

            return base.InitForUse();
        }

        void PopulateChangelogs()
        {
            Changelogs.Clear();

            string thisFilePath = "Changelog.txt";

            if (File.Exists(thisFilePath))
            {
                using (StreamReader sr = new StreamReader(thisFilePath))
                {
                    Changelog changelog = null;

                    while (true)
                    {
                        int i = 0;
                        string line = sr.ReadLine();
                        if (line != null)
                        {
                            foreach (char c in line.ToCharArray())
                            {
                                if (c == '.')
                                {
                                    i++;
                                }
                            }

                            if (i == 3 && line.IndexOf('.') == 1 && line.Length < 32)
                            {
                                changelog = new Changelog();
                                changelog.ChangelogNumber = line;
                                Changelogs.Add(changelog);
                            }
                            else if(changelog != null)
                            {
                                changelog.ChangelogList.Add(line.Replace("\t", "   "));
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // If the file has no header line this is -1, but Update and Draw return before
                // indexing because the list is empty.
                displayedChangelog = Changelogs.Count - 1;
            }
        }

        internal override void Update()
        {
            if (Changelogs.Count == 0)
            {
                return;
            }

            // Scrolling down shows later lines, clamped to the last line. The extra lower clamp
            // covers an empty page, where Count - 1 is -1.
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                changelogIndex++;

                if (changelogIndex >= Changelogs[displayedChangelog].ChangelogList.Count)
                {
                    changelogIndex = Changelogs[displayedChangelog].ChangelogList.Count - 1;
                }

                if (changelogIndex < 0)
                {
                    changelogIndex = 0;
                }
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                changelogIndex--;

                if (changelogIndex < 0)
                {
                    changelogIndex = 0;
                }
            }

            // && binds tighter than ||, so a click counts only over the arrow, while keys and
            // shoulder buttons work anywhere. Next takes precedence over previous, and the scroll
            // resets to the top only when the page actually changes.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen && mouseOverNext || BaseGame.WasKeyPressed(Keys.Right) || BaseGame.WasButtonPressed(Buttons.RightShoulder))
            {
                displayedChangelog++;
                if(displayedChangelog >= Changelogs.Count)
                {
                    displayedChangelog = Changelogs.Count - 1;
                }
                else
                {
                    changelogIndex = 0;
                }
            }
            else if (BaseGame.mouseInput.mouseLeftClickedOnScreen && mouseOverPrevious || BaseGame.WasKeyPressed(Keys.Left) || BaseGame.WasButtonPressed(Buttons.LeftShoulder))
            {
                displayedChangelog--;
                if (displayedChangelog < 0)
                {
                    displayedChangelog = 0;
                }
                else
                {
                    changelogIndex = 0;
                }
            }
        }

        internal override void ResolutionChange()
        {

        }

        internal override void Draw(BaseGame game)
        {
            UI_TileBox ui_Box = new UI_TileBox(BaseGame.GameWindowRect, GameStatePlayGame.HiLightGreenTileBoxSource);
            ui_Box.Draw(game);

            if (Changelogs.Count == 0)
            {
                return;
            }

            game.DrawStyledString(Changelogs[displayedChangelog].ChangelogNumber,
                new Vector2(30, 20), TextStyleEnum.TITLE, TextAlignment.LEFT, GlobalFonts.HeadingsFont);

            if (Changelogs.Count > 1)
            {
                // Each arrow is reset and hit-tested only when there is a page in its direction,
                // so a click where a hidden arrow would be does nothing.
                mouseOverNext = false;
                mouseOverPrevious = false;
                if (displayedChangelog > 0)
                {
                    mouseOverPrevious = UI_Helpers.DrawSpriteIsMouseOver(game, 6556, UIPositionManager.Changelog_LeftArrow.OnScreenPosition);
                }
                if (displayedChangelog < Changelogs.Count - 1)
                {
                    mouseOverNext = UI_Helpers.DrawSpriteIsMouseOver(game, 6557, UIPositionManager.Changelog_RightArrow.OnScreenPosition);
                }

                game.DrawStyledString(
                   string.Format("{0} of {1}", displayedChangelog + 1, Changelogs.Count),
                    new Vector2(500, 35), TextStyleEnum.TITLE);
            }


            // Lines stack downward from y 80 by their wrapped height, and drawing stops once the
            // next line would start within 60 pixels of the bottom.
            int vp = 80;

            for (int i = changelogIndex; i < Changelogs[displayedChangelog].ChangelogList.Count; i++)
            {
                game.DrawStyledString(Changelogs[displayedChangelog].ChangelogList[i], new Vector2(30, vp),
                    TextStyleEnum.TITLE_SMALL, TextAlignment.LEFT, null, BaseGame.GameWindowWidth - 60);

                Vector2 size = GlobalFonts.GUIFont.MeasureString(BaseGame.WrapText(GlobalFonts.GUIFont, Changelogs[displayedChangelog].ChangelogList[i], BaseGame.GameWindowWidth - 60));

                if (size.Y > 0){vp += (int)size.Y;}

                if (vp > BaseGame.GameWindowHeight - 60)
                {
                    break;
                }
            }

            // Scrollbar position is 80 + index * (height - 154) / (lines + 1). For a height of
            // 720, 10 lines and index 5 this gives 80 + 2830 / 11 = 337 with integer division.
            UI_Helpers.DrawSprite(game, UI_Helpers.SCROLLBAR_SPRITE, new Point(BaseGame.GameWindowWidth - 20, 80 + changelogIndex * (BaseGame.GameWindowHeight - 154) / (Changelogs[displayedChangelog].ChangelogList.Count + 1)));

        }        
    }

    /// <summary>
    /// One version page: ChangelogNumber is the header line exactly as read, and ChangelogList
    /// holds the lines up to the next header.
    /// </summary>
    class Changelog
    {
        public string ChangelogNumber;
        public List<string> ChangelogList = new List<string>();

        public Changelog()
        {

        }
    }
}
