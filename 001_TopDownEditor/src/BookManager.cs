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
        /// Loads the Books and UIText lists again from the data folder. A missing file leaves its
        /// list empty.
        /// </summary>
        public static void LoadBooks()
        {
            Books.Clear();
            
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
    }
}
