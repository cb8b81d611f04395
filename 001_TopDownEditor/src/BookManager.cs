using System;
using System.Collections.Generic;
using MonoProtoFramework;
using System.IO;

namespace TopDownEditor
{
    public static class BookManager
    {
        public static List<Book> Books = new List<Book>();
        public static List<Book> UIText = new List<Book>();
        /// <summary>
        /// The text of each sign, by the sign's custom data.
        /// </summary>
        public static List<Sign> AllSigns = new List<Sign>();
        /// <summary>
        /// Pott's tips, one a line of AllTips.txt.
        /// </summary>
        public static List<string> AllTips = new List<string>();
        /// <summary>
        /// The kind of each book, by book index; books past its end are lore.
        /// </summary>
        public static List<BookType> bookTypes = new List<BookType>();

        public enum BookType
        {
            Lore,
            Useful,
            Nonsense
        }

        /// <summary>
        /// Books the game opens by name, as their indexes in Books.
        /// </summary>
        public enum BookID
        {
            Mapping
        }

        public static bool DoesBookExist(int bookID)
        {
            return bookID >= 0 && bookID < Books.Count;
        }

        /// <summary>
        /// The book's kind by name: "Lore", "Useful" or "Nonsense".
        /// </summary>
        public static string GetBooktype(int bookID)
        {
            return (bookID >= 0 && bookID < bookTypes.Count ? bookTypes[bookID] : BookType.Lore).ToString();
        }

        public static void SetBookType(int bookID, int type)
        {
            while (bookTypes.Count <= bookID)
            {
                bookTypes.Add(BookType.Lore);
            }
            bookTypes[bookID] = (BookType)type;
        }

        /// <summary>
        /// Writes the kinds, one number a line in book order, to BookTypes.txt.
        /// </summary>
        public static void SaveBookTypes()
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(BaseGame.DataPath, "BookTypes.txt")))
            {
                foreach (BookType type in bookTypes)
                {
                    writer.WriteLine((int)type);
                }
            }
        }

        /// <summary>
        /// Reads the signs (one a line, in Sign's form), the tips and the book kinds; a missing
        /// file leaves its list empty.
        /// </summary>
        private static void LoadSignsTipsAndTypes()
        {
            AllSigns.Clear();
            string path = Path.Combine(BaseGame.DataPath, "AllSigns.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    AllSigns.Add(new Sign(line.Replace("\\n", "\n")));
                }
            }

            AllTips.Clear();
            path = Path.Combine(BaseGame.DataPath, "AllTips.txt");
            if (File.Exists(path))
            {
                AllTips.AddRange(File.ReadAllLines(path));
            }

            bookTypes.Clear();
            path = Path.Combine(BaseGame.DataPath, "BookTypes.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    bookTypes.Add((BookType)int.Parse(line));
                }
            }
        }

        /// <summary>
        /// Loads the Books and UIText lists again from the data folder. A missing file leaves its
        /// list empty.
        /// </summary>
        public static void LoadBooks()
        {
            Books.Clear();
            LoadSignsTipsAndTypes();
            
            // Get Books Loaded
            string booksPath = Path.Combine(BaseGame.DataPath, "AllBooks.txt");

            if (File.Exists(booksPath))
            {
                using (StreamReader reader = new StreamReader(booksPath))
                {
                    string line;
                    // Read line by line the file
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Adds to existing book
                        if (line.StartsWith("Title:"))
                        {
                            Books.Add(new Book());
                            // A line starting with "Title:" begins a new entry. Every "Title:" in
                            // the line is removed, not just the prefix.
                            Books[Books.Count - 1].Title = line.Replace("Title:", "");
                        }
                        else
                        {
                            // Each other line is one paragraph, with a literal \n turned into a
                            // newline. A paragraph line before any title would throw, because the
                            // list is still empty.
                            Books[Books.Count - 1].Paragraphs.Add(line.Replace("\\n", "\n"));
                        }
                    }
                }
            }


            // Get UI from file
            UIText.Clear();

            // Same format as AllBooks.txt.
            booksPath = Path.Combine(BaseGame.DataPath, "AllUI.txt");
            if (File.Exists(booksPath))
            {
                using (StreamReader reader = new StreamReader(booksPath))
                {
                    string line;
                    // Read line by line the file
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Adds to existing book
                        if (line.StartsWith("Title:"))
                        {
                            UIText.Add(new Book());
                            UIText[UIText.Count - 1].Title = line.Replace("Title:", "");
                        }
                        else
                        {
                            UIText[UIText.Count - 1].Paragraphs.Add(line.Replace("\\n", "\n"));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Title plus paragraphs, one paragraph per data line.
    /// </summary>
    public class Book
    {
        public string Title = "Book Title Goes Here";
        public List<string> Paragraphs = new List<string>();

        /// <summary>
        /// A title may name its author after " by ".
        /// </summary>
        public string TitleWithoutAuthor
        {
            get { int by = Title.LastIndexOf(" by "); return by < 0 ? Title : Title.Substring(0, by); }
        }

        public string Author
        {
            get { int by = Title.LastIndexOf(" by "); return by < 0 ? "" : Title.Substring(by + 4); }
        }

        /// <summary>
        /// The paragraphs as one text, a blank line between each.
        /// </summary>
        public string GetWholeText()
        {
            return string.Join("\n\n", Paragraphs);
        }
    }

}
