/*
 * Opens a book's text as a modal, paged UI over the game. The whole text is first wrapped by a
 * parentless label 180 wide. Each non-empty wrapped line is then copied as its own label onto
 * pages that come after a blank page and a title page. Closing plays the close sound and runs any
 * queued after-close actions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
	internal static class Books
	{
		public const string SpriteGroupBook = "UI_Books";

		public static void Read(int bookId, Action afterClose = null)
		{
			int horizontalDist = 180;
			int firstRow = 20;
			int rowLimit = 220;

			UIRoot openRoot = UIManagerBase.Instance.AddNewRoot(false, true, true);
			openRoot.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
			openRoot.CloseOnCancel = UIRoot.CloseStyles.PlaySoundOnAttempt;

			UIEmpty holder = new UIEmpty(openRoot, new Rectangle(0, 0, openRoot.Offset.Width, openRoot.Offset.Height));
			// The 438×256 book is aligned inside a holder that covers the whole root, so it sits
			// over the full screen area.
			UIBook book = new UIBook(holder, new Rectangle(0, 0, 438, 256), SpriteGroupBook, "cook_back", "cook_page", new Point(-5, 0)).Align() as UIBook;

			Book bookData = BookManager.Books[bookId];

			// This label has no parent and is never drawn. It only wraps the text, and its
			// MainTextLines give each wrapped line with a flag that widens the gap after it.
			UILabel origLabel = new UILabel(null, bookData.GetWholeText(), new Rectangle(0, 0, horizontalDist, Int32.MaxValue), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Readout);

			// The blank page comes first, so the title page is the second page.
			book.AddPage(new BookPage(book, SpriteGroupBook, "cook_page"));

			BookPage currentPage = book.AddPage(new BookPage(book, SpriteGroupBook, "cook_page"));
			currentPage.SetTurnButton(SpriteGroupBook, "recipe_corner", "recipe_corner_hover", "recipe_corner", "recipe_corner_disabled",
				"recipe_corner_gamepad", "recipe_corner_hover_gamepad", "recipe_corner_disabled");

			UILabel title = new UILabel(currentPage, bookData.TitleWithoutAuthor, new Rectangle(8, 64, currentPage.Offset.Width - 32, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Journal, true);
			// The author line sits 16 below however tall the title rendered, so a title that wraps
			// pushes it down.
			if (bookData.Author.Length > 0)
				new UILabel(currentPage, bookData.Author, new Rectangle(8, 64 + title.RenderedHeight + 16, currentPage.Offset.Width - 32, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Journal, false);

			BookPage page = null;
			int y = firstRow;

			foreach (KeyValuePair<string, bool> pair in origLabel.MainTextLines)
			{
				if (pair.Key.Length > 0)
				{
					// Rows start at 20 and step 16, or 32 when the line's flag is set. With single
					// steps, lines sit at 20 to 212, thirteen to a page, and the fourteenth sees y
					// at 228 and starts a new page.
					if (page == null || y > rowLimit)
					{
						page = book.AddPage(new BookPage(book, SpriteGroupBook, "cook_page"));
						page.SetTurnButton(SpriteGroupBook, "recipe_corner", "recipe_corner_hover", "recipe_corner", "recipe_corner_disabled",
							"recipe_corner_gamepad", "recipe_corner_hover_gamepad", "recipe_corner_disabled");

						y = firstRow;
					}

					new UILabel(page, pair.Key, new Rectangle(16, y, horizontalDist, 20), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Readout, TextStyleEnum.Journal);
					y += pair.Value ? 32 : 16;
				}
			}

			// Pads to an even page count, so blank, title and one text page become four.
			if (book.Pages.Count % 2 == 1)
				book.AddPage(new BookPage(book, SpriteGroupBook, "cook_page"));

			UI_ControlHint close = new UI_ControlHint(openRoot, UIRoot.Corners.BottomRight, "UI_Close", UIManagerBase.Actions.MenuBack);
			close.Activated += () => openRoot.Manager.RequestCloseRoot();

			SoundManager.Play("UI_Book_Open");
			openRoot.CloseSound = "UI_Book_Close";
			// Books not yet in the player's picked-up list also run DisplayBlock on close, queued
			// before the caller's action.
			if (!GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Contains(bookId))
				openRoot.AfterClose += () => DisplayBlock(bookData);
			if (afterClose != null)
				openRoot.AfterClose += afterClose;
		}

		static void DisplayBlock(Book book)
		{

		}
	}
}
