/*
 * Lists files waiting in an import folder, pairs each with a raw sprite file of the same name, and
 * lets the user copy the new file over the old one or open it. The constructor scans both folders.
 * Update then matches one import file per frame and sorts the list once all are matched, while
 * DrawOverlay draws the scrollable rows and handles their Copy and Open boxes. FileToImport holds
 * each file's size and creation time, which drive both the sort and the row colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    /// <summary>
    /// Snapshot of one file's path, name without extension, size and creation time, read from disk
    /// when built and again on Refresh.
    /// </summary>
    internal class FileToImport
    {
        public string Name;
        public string Fullpath;
        public long size;
        public DateTime CreationTime;

        /// <summary>
        /// Raw sprite file with the same name, or null when none was found.
        /// </summary>
        public FileToImport PotentialMatch;

        public FileToImport(string filepath)
        {
            Fullpath = filepath;
            Name = System.IO.Path.GetFileNameWithoutExtension(filepath);
            CreationTime = System.IO.File.GetCreationTime(Fullpath);
            size = (new System.IO.FileInfo(Fullpath).Length);
        }

        /// <summary>
        /// Re-reads size and creation time after the file on disk was overwritten.
        /// </summary>
        internal void Refresh()
        {
            size = (new System.IO.FileInfo(Fullpath).Length);
            CreationTime = System.IO.File.GetCreationTime(Fullpath);
        }
    }

    internal class ImageImporter : EditorMode
    {
        int fileoffset = 0;
        int check = 0;
        List<FileToImport> filesToImport = new List<FileToImport>();
        List<FileToImport> existingfiles = new List<FileToImport>();

        public ImageImporter()
        {
            IsMainViewVisible = false;

            CheckFilesForImport();
        }

        private void CheckFilesForImport()
        {
            // Both folders, one folder above the working folder, are scanned recursively; an
            // absent folder makes Directory.GetFiles throw while the mode is being built.
            GenerateFilesList(System.IO.Path.Combine("..", "Art To Import"), filesToImport);
            GenerateFilesList(System.IO.Path.Combine("..", "Sprites", "Raw"), existingfiles);
        }

        /// <summary>
        /// Replaces the list's contents with every file under the folder and its subfolders,
        /// skipping paths that contain " Mockup".
        /// </summary>
        private void GenerateFilesList(string filepath, List<FileToImport> filelist)
        {
            string[] filepaths = System.IO.Directory.GetFiles(filepath, "*.*", System.IO.SearchOption.AllDirectories);
            filelist.Clear();
            for (int i = 0; i < filepaths.Length; i++)
            {
                // We don't check file extension to restrict file types in case we need one in the future
                if(filepaths[i].Contains(" Mockup"))
                {
                    continue;
                }

                filelist.Add(new FileToImport(filepaths[i]));
            }
        }

        public override void Update()
        {
            ExitModeCheck();

            // Scrolling the wheel down moves three rows further into the list.
            if (MonoProtoFramework.BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                AdjustOffset(3);
            }
            else if (MonoProtoFramework.BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                AdjustOffset(-3);
            }

            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Home, false))
            {
                fileoffset = 0;
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.End, false))
            {
                fileoffset = Math.Max(0, filesToImport.Count - 1);
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.PageDown, false))
            {
                AdjustOffset(25);
            }
            if (MonoProtoFramework.BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.PageUp, false))
            {
                AdjustOffset(-25);
            }

            // Matching is spread over frames, one import file per Update, taking the first raw
            // file with an equal name. Sorting waits until the last file is checked, so the
            // reorder cannot shift entries still to be matched.
            if(check < filesToImport.Count)
            {
                for (int i = 0; i < existingfiles.Count; i++)
                {
                    if(existingfiles[i].Name == filesToImport[check].Name)
                    {
                        filesToImport[check].PotentialMatch = existingfiles[i];
                        break;
                    }
                }
                check++;

                if(check == filesToImport.Count)
                {
                    OrderFiles();
                }
            }

            if(MonoProtoFramework.BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.F5, false))
            {
                OrderFiles();
            }
        }

        private void OrderFiles()
        {
            // Matched files come first, and among them those whose size differs from their match;
            // full path then decides. A changed match, an unchanged match and an unmatched file
            // always list in that order.
            filesToImport = filesToImport.OrderByDescending(i => i.PotentialMatch != null).ThenByDescending(i => i.PotentialMatch != null && (i.size != i.PotentialMatch.size)).ThenBy(i => i.Fullpath).ToList();
        }

        /// <summary>
        /// Keeps the offset within 0 to Count - 1; with an empty list the upper clamp gives -1 and
        /// the lower clamp then restores 0.
        /// </summary>
        private void AdjustOffset(int adjustment)
        {
            fileoffset += adjustment;
            if (fileoffset > filesToImport.Count - 1)
            {
                fileoffset = filesToImport.Count - 1;
            }
            if (fileoffset < 0)
            {
                fileoffset = 0;
            }
        }

        internal override void DrawOverlay(MonoProtoFramework.BaseGame game)
        {
            game.DrawColoredRectangle(MonoProtoFramework.BaseGame.GameWindowRect, Microsoft.Xna.Framework.Color.Beige);
            game.DrawString($"{existingfiles.Count} existing - {filesToImport.Count} ready for import", new Microsoft.Xna.Framework.Vector2(10, 10), Microsoft.Xna.Framework.Color.Black);
            int drawY = 40;

            // Rows are 30 pixels apart from y 40, and drawing stops once the next row's position
            // passes the window height.
            for (int i = fileoffset; i < filesToImport.Count; i++)
            {
                game.DrawStyledString($"{i}: {filesToImport[i].Name} - {filesToImport[i].CreationTime}", new Microsoft.Xna.Framework.Vector2(10, drawY), GetTextStyle(i));

                // Copy is offered only when a match exists and its size differs from the import
                // file.
                if(filesToImport[i].PotentialMatch != null && filesToImport[i].size != filesToImport[i].PotentialMatch.size)
                {
                    if(game.DrawStringInBox($"Copy", new Microsoft.Xna.Framework.Vector2(700, drawY), Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Black, 5))
                    {
                        if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                        {
                            CopyFileToImport(i);
                        }
                    }
                }

                if (game.DrawStringInBox($"Open", new Microsoft.Xna.Framework.Vector2(900, drawY), Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Black, 5))
                {
                    if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                    {
                        // Opens the matched raw file when there is one, otherwise the import file
                        // itself.
                        System.Diagnostics.Process.Start(filesToImport[i].PotentialMatch == null ? filesToImport[i].Fullpath : filesToImport[i].PotentialMatch.Fullpath);
                    }
                }

                drawY += 30;
                if(drawY > MonoProtoFramework.BaseGame.GameWindowHeight)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Overwrites the matched raw file with the import file, then refreshes the match so its
        /// size equals the import file's and the row loses its Copy box and error style; the order
        /// only changes on the next sort.
        /// </summary>
        private void CopyFileToImport(int i)
        {
            System.IO.File.Copy(filesToImport[i].Fullpath, filesToImport[i].PotentialMatch.Fullpath, true);
            filesToImport[i].PotentialMatch.Refresh();
        }

        /// <summary>
        /// Error style for a size mismatch, tiny-button style for an equal-size match, small for an
        /// unmatched file.
        /// </summary>
        private MonoProtoFramework.TextStyleEnum GetTextStyle(int i)
        {
            if(filesToImport[i].PotentialMatch != null)
            {
                if (filesToImport[i].size != filesToImport[i].PotentialMatch.size)
                {
                    return MonoProtoFramework.TextStyleEnum.DefaultError;
                }
                else
                {
                    return MonoProtoFramework.TextStyleEnum.DefaultTinyButton;
                }
            }
            return MonoProtoFramework.TextStyleEnum.Small;
        }
    }
}
