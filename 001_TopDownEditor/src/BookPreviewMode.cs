/*
 * Shows a book through the in-game books screen and lets the user step through BookManager.Books,
 * give the current book a type, and save the types. Escape leaves without reporting anything.
 * Enter closes the screen and passes the current BookID to the callback supplied at construction.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace TopDownEditor {
    class BookPreviewMode : EditorMode {
        private int BookID;
        private Action<int> SetBook;

        public BookPreviewMode(int bookID, Action<int> setbook) {
            BookID = bookID;
            SetBook = setbook;
            // Opens the starting book as soon as the mode is created, so something is on screen
            // before the first Update.
            NewUI.Screens.Books.Read(bookID, null);
        }

        public override void Update() {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape)) {
                Finished = true;
            }
            // Closes the book screen before handing BookID to SetBook. The callback may be null.
            if (BaseGame.WasKeyPressed_Old(Keys.Enter)) {
                Finished = true;
                BaseGame.uiManager.ForceClose();
                SetBook?.Invoke(BookID);
            }

            if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown()) {
                BookManager.SaveBookTypes();
                BaseGame.AddBanner("Saved book types");
            }

            // Wraps from the first book to the last. With 5 books, BookID 0 becomes 4. The closing
            // bracket wraps 4 back to 0.
            if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets)) {
                BookID--;
                if (BookID < 0) {
                    BookID = BookManager.Books.Count - 1;
                }
                UpdateDisplayedBook();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets)) {
                BookID++;
                if (BookID > BookManager.Books.Count - 1) {
                    BookID = 0;
                }
                UpdateDisplayedBook();
            }

            // Keys 1 to 3 give the current book types 0 to 2. These changes are written out only
            // by Ctrl+S.
            if (BaseGame.WasKeyPressed_Old(Keys.D1)) {
                BookManager.SetBookType(BookID, 0);
            }
            if (BaseGame.WasKeyPressed_Old(Keys.D2)) {
                BookManager.SetBookType(BookID, 1);
            }
            if (BaseGame.WasKeyPressed_Old(Keys.D3)) {
                BookManager.SetBookType(BookID, 2);
            }
        }

        /// <summary>
        /// Closes the screen that is showing, then opens the newly selected book in its place.
        /// </summary>
        private void UpdateDisplayedBook() {
            BaseGame.uiManager.ForceClose();
            TopDownEditor.NewUI.Screens.Books.Read(BookID, null);
        }

        internal override void Cleanup() {
            base.Cleanup();
        }

        internal override void DrawOverlay(BaseGame game) {
            // Header reads "id -> title -> type" for the book being shown.
            game.DrawStyledString(string.Format("{0} -> {1} -> {2}", BookID, BookManager.Books[BookID].Title, BookManager.GetBooktype(BookID)), new Vector2(10, 10), TextStyleEnum.BigBoldDefault, TextAlignment.Left);
        }
    }
}
