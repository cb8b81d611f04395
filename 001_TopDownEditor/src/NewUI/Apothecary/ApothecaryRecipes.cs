/*
 * Builds an open-book recipe browser for either the apothecary or the cooking station, and turns a
 * picked recipe into crafting setup on the inventory screen. The constructor adds the tabs first,
 * then asks GetRecipesDict for recipes grouped by result type, then lays each group out at two
 * recipes per page, with makeable ones before unmakeable ones, and finally drops any tab that got
 * no pages. Each recipe is a nested RecipeInBook element. Clicking it either shows why it cannot
 * be made, or closes the book and passes the result, the ingredient filter and the cooking mode to
 * the inventory. The checkbox filters fade out recipes that match none of the checked categories,
 * and a preview mode only eases the book up and down in response to a button's state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using TopDownEditor;
using MonoProtoFramework.Debug;
using System.Linq;
using TopDownEditor.NewUI.Inventory;
using TopDownEditor.NewUI.Cooking;
using static TopDownEditor.NewUI.Apothecary.Apothecary;

namespace TopDownEditor.NewUI.Apothecary
{
	/// <summary>
	/// A UI element that owns one UIBook plus the recipe entries, tabs and page-to-type map that
	/// the population steps fill in, in that order.
	/// </summary>
	class ApothecaryRecipes : UIElementBase
	{
		public const String SpriteGroupBook = "UI_Books";

		/// <summary>
		/// Maps each made-item result type to the text key for its page heading.
		/// </summary>
		private static readonly Dictionary<PickupType, string> PageHeadings = new Dictionary<PickupType, string>
		{
			{PickupType.MADE_POWDER, "recipe_heading_powder" },
			{PickupType.MADE_CREAM, "recipe_heading_cream" },
			{PickupType.MADE_POTION, "recipe_heading_potion" },
			{PickupType.MADE_PIES, "recipe_heading_pies" },
			{PickupType.MADE_JAM, "recipe_heading_jams" },
			{PickupType.MADE_BREAD, "recipe_heading_breads" },
			{PickupType.MADE_SANDWICH, "recipe_heading_sandwiches" },
			{PickupType.MADE_SOUP, "recipe_heading_soups" },
			{PickupType.MADE_STEW, "recipe_heading_stews" },
			{PickupType.MADE_PUDDING, "recipe_heading_puddings" }
		};

		public enum Types
		{
			Apothecary,
			Cooking
		}

		public enum SelectTypes
		{
			Selected,
			Cancelled
		}

		/// <summary>
		/// Tells the close handlers whether the book closed through a recipe pick or a cancel;
		/// OnOpenB resets it to Cancelled and only a successful SelectRecipe sets Selected.
		/// </summary>
		public SelectTypes SelectType;

		/// <summary>
		/// The on/off state of each cooking category checkbox; all of them start off, and Filter
		/// reads the whole set each time one changes.
		/// </summary>
		private Dictionary<FilterForItems, bool> filters;

		/// <summary>
		/// One clickable recipe entry on a book page: it draws the title and either the cure traits
		/// (apothecary) or the ingredient icons and known traits (cooking), and it handles
		/// selection.
		/// </summary>
		public class RecipeInBook : UIElementBase
		{
			private ApothecaryRecipes apothecaryRecipes;

			public IRecipe CraftableRecipe { get; private set; }
			public BookPage Page { get; private set; }
			public PickupableObject Result { get; private set; }

			private List<UIPickupableObject> pickupables;
			private bool cannotMakeItHere;

			public InventoryCard RecipeCard { get; set;  }
			/// <summary>How far the recipe is faded out (0 drawn normally, 1 not seen), e.g. when a filter leaves it out.</summary>
			public float SemiTransparent;
			private Inventory.UIInventory inventory;

			public bool CannotMakeItHere
			{
				get
				{
					return cannotMakeItHere;
				}
			}

			/// <summary>
			/// Scratch lists shared by every entry; each user fills them, reads them and clears
			/// them again, so they must not be held across calls.
			/// </summary>
			private static List<int> temp_usedTraits = new List<int>(3);
			private static List<int> temp_ingredients = new List<int>(3);
			/// <summary>
			/// Overwrites the given list with the recipe's ingredient IDs; bread, pie and sandwich
			/// results also get two extra fixed item IDs appended, so those recipes count five
			/// entries where a three-ingredient recipe counts three.
			/// </summary>
			public void GetIngredientsAndAdditionalIngredients(List<int> list)
			{
				list.Clear();
				foreach (int ing in CraftableRecipe.GetIngredients())
				{
					list.Add(ing);
				}
				switch (CraftableRecipe.GetResultType())
				{
					case PickupType.MADE_BREAD:
					case PickupType.MADE_PIES:
					case PickupType.MADE_SANDWICH:
						list.Add(389);
						list.Add(326);
						break;
				}
			}

			/// <summary>
			/// Fades the entry by its filter state: at SemiTransparent 0.75 the colour passed down
			/// is scaled to 0.25.
			/// </summary>
			public override void Draw(BaseGame game, UIElementBase parent, Color color, bool instant = false)
			{
				base.Draw(game, parent, color * (1f - SemiTransparent), instant);
			}

			/// <summary>
			/// The entry is 32 pixels narrower than its page. currentlyValid decides between the
			/// makeable and the unmakeable layout, and for cooking entries only, the Selected hook
			/// opens the recipe card.
			/// </summary>
			public RecipeInBook(BookPage page, Point offset, int id, Inventory.UIInventory inventory, IRecipe recipe, ApothecaryRecipes apothecaryRecipes, int height, bool currentlyValid) : base(page, new Rectangle(offset.X, offset.Y, page.Offset.Width - 32, height))
			{
				Page = page;
				Selectable = true;
				this.inventory = inventory;
				this.apothecaryRecipes = apothecaryRecipes;
				ShowCursorForMouse = true;

				UIEmpty panel = new UIEmpty(this, new Rectangle(0, 0, Offset.Width, Offset.Height));

				// Stored inverted so that clicks, press animation and grayscale all check the same
				// "cannot make" flag.
				cannotMakeItHere = !currentlyValid;

				CraftableRecipe = recipe;

				String name;
				String traitName = null;
				switch (apothecaryRecipes.type)
				{
					case Types.Apothecary:
						name = recipe.GetResultName();
						traitName = (CraftableRecipe as CraftableRecipe).GetCureTraitName();
						break;
					default:
						name = recipe.GetResultName();
						break;
				}

				UINineSlice recipeBackground = new UINineSlice(panel, UINineSlice.Types.Recipe_Apothecary, UINineSlice.Modes.Stretch, scrollBar: ScrollBar.Styles.Inventory);

				// The title is measured in the bold font so that its backing strip can be set to
				// the text width plus 2 pixels.
				int nameWidth = (int)GlobalFonts.CleanPixelFontNativeBold.MeasureString(name).X;

				UISprite nameBack = new UISprite(panel, "UI_Apothecary", "recipe_titlebackground", new Point(0, -4)) { HAlign = HAligns.Centre };
				nameBack.SetWidth(nameWidth + 2);

				// Decorative arrows are added only when the title leaves more than 64 pixels spare
				// in the entry's width.
				if (nameWidth < Offset.Width - 64)
				{
					String sprite = "recipe_title";
					int xvoff = 0;
					int arrowxoff = 0;
					switch (LootManager.FullItemLookup[CraftableRecipe.Result()].typeOfPickup)
					{
						case PickupType.MADE_CREAM:
							sprite = "recipe_title_cream";
							xvoff = -3;
							arrowxoff = -5;
							break;
						case PickupType.MADE_POWDER:
							sprite = "recipe_title_powder";
							xvoff = -3;
							arrowxoff = -6;
							break;
						case PickupType.MADE_POTION:
							sprite = "recipe_title_potion";
							xvoff = -3;
							arrowxoff = -5;
							break;
						default:
							break;
					}
					// The arrows sit mirrored around the centre. For a title 80 pixels wide with
					// arrowxoff -5 they land at x = -40-16-5 = -61 and x = 40+16+5 = 61, and the
					// right one is flipped.
					new UISprite(panel, "UI_Apothecary", sprite, new Point(-nameWidth / 2 - 16 + arrowxoff, -6 + xvoff)) { HAlign = HAligns.Centre };
					new UISprite(panel, "UI_Apothecary", sprite, new Point(nameWidth / 2 + 16 - arrowxoff, -6 + xvoff)) { HAlign = HAligns.Centre, SpriteEffect = SpriteEffects.FlipVertically };
				}

				UILabel nameLabel = new UILabel(panel, name, new Point(0, -11), UILabel.TextHAlignments.Centre, UILabel.TextVAlignments.Centre, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Unlegendary_Headline, true);
				nameLabel.HAlign = HAligns.Centre;

				switch (apothecaryRecipes.type)
				{
					case Types.Apothecary:
						new UINineSlice(panel, UINineSlice.Types.Recipe_Apothecary, new Rectangle(0, 0, 32, 32), UINineSlice.Modes.Stretch, scrollBar: ScrollBar.Styles.Inventory).Align(Aligns.Centre);
						UIPickupableObject pickupable = new UIPickupableObject(panel, new PickupableObject(recipe.Result()), UIPickupableObject.Features.None, null, new Point(5, 0)) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false }.Align(Aligns.Centre) as UIPickupableObject;

						// Unmakeable apothecary recipes show their result icon in grayscale.
						if (cannotMakeItHere)
						{
							pickupable.OverrideGrayscale = true;
						}

						if (currentlyValid)
						{
							new UILabel(panel, align: UILabel.TextHAlignments.Centre, offset: new Rectangle(4, 6, Offset.Width - 8, 32), text: TextManager.GetSub("UI_Apothecary_Cures", traitName), writeStyle: UILabel.WriteStyles.Instant, style: TextStyleEnum.Heading);
							int yoff = 23;
							// Lists each trait this cure handles as a tag, stacked 16 pixels apart
							// starting at y 23 under the "cures" heading.
							foreach (ItemTrait trait in GameStatePlayGame.ApothRecipeManager.GetTraitsForCure(CraftableRecipe.Result()))
							{
								new UILabel(panel, align: UILabel.TextHAlignments.Left, offset: new Rectangle(8, yoff, -8, 58), text: StringCache.GetTraitTag((int)trait), writeStyle: UILabel.WriteStyles.Instant, style: TextStyleEnum.Heading);
								yoff += 16;
							}
						}
						else
						{
							new UILabel(panel, align: UILabel.TextHAlignments.Centre, offset: new Rectangle(4, 28, Offset.Width - 8, 32), text: TextManager.Get("UI_Apothecary_NotAvailable"), writeStyle: UILabel.WriteStyles.Instant, style: TextStyleEnum.Heading);
						}
						break;
					case Types.Cooking:

						// Fills the shared scratch list. The layout below branches on whether it
						// holds exactly three entries.
						GetIngredientsAndAdditionalIngredients(temp_ingredients);

						pickupables = new List<UIPickupableObject>(temp_ingredients.Count);

						// Three-ingredient recipes place the result at x 59 on the narrow backing;
						// any other count uses x 72 and the wider backing.
						UISprite resultSprite = new UISprite(panel, SpriteSheets.GetSpriteFrame(recipe.GetResultSprite(), SpriteTypes.Expanded), new Point(temp_ingredients.Count == 3 ? 59 : 72, 6)).Align(Aligns.Top) as UISprite;
						UISprite stat = new UISprite(panel, "UI_Cooking/BookTabs", temp_ingredients.Count == 3 ? "ingredient_backing_3" : "ingredient_backing_5", new Point(0, 4)) { }.Align(Aligns.Top) as UISprite;


						if (currentlyValid)
						{
							// Icons are spaced 40 pixels from x -61 for three ingredients (-61,
							// -21, 19); otherwise they are spaced 29 pixels from x -74 (-74, -45,
							// -16, 13, 42 for five).
							for (int i = 0; i < temp_ingredients.Count; i++)
							{
								int spaces = temp_ingredients.Count == 3 ? 40 : 29;
								int off = temp_ingredients.Count == 3 ? -61 : -74;
								PickupableObject item = LootManager.FullItemLookup[temp_ingredients[i]];
								int checkqty = GameStatePlayGame.player.Inventory.GetItemIDCount(item.UniqueID);

								UIPickupableObject line2sprite = new UIPickupableObject(panel, item, UIPickupableObject.Features.None, null, new Point(off + i * spaces, -4), false) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false }.Align(Aligns.Top) as UIPickupableObject;
								pickupables.Add(line2sprite);
								// An icon turns gray when the player owns fewer of that item than
								// the list needs. An item listed twice with one in the inventory
								// is grayed, and SelectRecipe later refuses it.
								if (checkqty < temp_ingredients.Count(ing => ing == temp_ingredients[i]))
								{
									line2sprite.OverrideGrayscale = true;
								}
							}

							// The scratch list is emptied only in this makeable branch.
							temp_ingredients.Clear();
						}
						else
						{
							string text = "UI_Unavailable";

							if (apothecaryRecipes.type == Types.Cooking)
							{
								// Cooking books read secondaryType here without a null check. The
								// value 2 gets the stove message and any other value gets the oven
								// message.
								if (apothecaryRecipes.secondaryType.Value == 2)
								{
									text = "UI_Cooking_RequiresStove";
								}
								else
								{
									text = "UI_Cooking_RequiresOven";
								}
							}

							new UILabel(panel, align: UILabel.TextHAlignments.Centre, offset: new Point(-22, 8), text: TextManager.Get(text), writeStyle: UILabel.WriteStyles.Instant, style: TextStyleEnum.Cooking_Recipe_Label).Align(Aligns.Top);
						}

						// Trait names stay hidden as LabelHelper.UNKNOWN until the player has made
						// this result at least once.
						bool hasRecipe = GameStatePlayGame.saveData.PlayerData.HasCreatedRecipe(recipe.Result());
						ItemTraitDetails traitsball = ItemTraitManager.GetTraitInfoForItem(recipe.Result());

						if (traitsball != null)
						{
							for (int i = 0; i < traitsball.itemTraits.Count; i++)
							{
								// The shared temp_usedTraits list skips repeated traits. Each
								// label's y is 32 + 14 × its index in the trait list, so a skipped
								// trait leaves a gap.
								if (!temp_usedTraits.Contains((int)traitsball.itemTraits[i]))
								{
									new UILabel(panel, align: UILabel.TextHAlignments.Centre, offset: new Point(0, 32 + i * 14), text: !hasRecipe ? LabelHelper.UNKNOWN : TextManager.Get(traitsball.itemTraits[i]), writeStyle: UILabel.WriteStyles.Instant, style: TextStyleEnum.Heading).Align(Aligns.Top);
									temp_usedTraits.Add((int)traitsball.itemTraits[i]);
								}
							}
						}

						temp_usedTraits.Clear();

						// For cooking, selecting or highlighting an entry already shows its recipe
						// card, before any click.
						Selected += PreSelectRecipe;
						break;
				}

				// Result is what the filters and the cannot-make popups test against.
				Result = new PickupableObject(recipe.Result());

				UIFeature_Pressable acceptFeature = AddFeature(new UIFeature_Pressable(this, action: UIManagerBase.Actions.Accept)) as UIFeature_Pressable;

				acceptFeature.Clicked += SelectRecipe;

				// Plays the paper sound on press and, for makeable entries only, nudges the panel
				// down 1 pixel while the button is held.
				acceptFeature.StateChanged += () =>
				{
					if (acceptFeature.State == UIFeature_Pressable.States.Down)
					{
						SoundManager.Play("UI-ButtonDown-Paper");
					}
					if (!cannotMakeItHere)
					{
						panel.Offset.Y = acceptFeature.State == UIFeature_Pressable.States.Down ? 1 : 0;
					}
				};
			}

			/// <summary>
			/// Creates the recipe card on first use and reuses it afterwards, then makes it the
			/// active card in the inventory's card list.
			/// </summary>
			private void PreSelectRecipe()
			{
				if (RecipeCard == null)
				{
					RecipeCard = new InventoryCard_Recipe(inventory.CardList, Point.Zero, this, inventory.Configuration);
				}

				inventory.CardList.ActivateCard(RecipeCard);
			}

			/// <summary>
			/// Accept handler for a recipe entry, run when the entry is clicked.
			/// </summary>
			private void SelectRecipe()
			{
				// Only potion, powder and cream results get an explanatory popup. An unmakeable
				// result of any other type does nothing on click.
				if (cannotMakeItHere)
				{
					switch (Result.typeOfPickup)
					{
						case PickupType.MADE_POTION:
							PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_CannotMakePotions");
							break;
						case PickupType.MADE_POWDER:
							PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_CannotMakePowders");
							break;
						case PickupType.MADE_CREAM:
							PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_CannotMakeCreams");
							break;
					}
				}
				else
				{
					// Apothecary entries have no Selected hook, so their card is opened here on
					// click.
					if (apothecaryRecipes.type == Types.Apothecary)
					{
						PreSelectRecipe();
					}

					bool valid = true;

					// pickupables exists only for cooking entries built with makeable ingredients.
					// Every grayed ingredient shakes, and any one of them blocks the selection.
					if (pickupables != null)
					{
						foreach (UIPickupableObject pickupable in pickupables)
						{
							if (pickupable.Grayscale)
							{
								pickupable.Shake();
								valid = false;
							}
						}
					}
					if (valid)
					{
						// Set before the book closes so that HideCardsIfNoMouseover keeps the
						// chosen recipe's card on screen.
						apothecaryRecipes.SelectType = SelectTypes.Selected;

						Page.Book.CloseBookRoot();

						GetIngredientsAndAdditionalIngredients(temp_ingredients);

						// The result is always handed to the item list. Cooking additionally
						// limits the grid to the recipe's ingredients (with any extras) and
						// switches the cooking mode by result type.
						inventory.SelectableItemList.SetCookingResult(CraftableRecipe.Result());
						if (apothecaryRecipes.type == Types.Cooking)
						{
							inventory.ObjectGrid.SetSpecificItemsFilter(temp_ingredients);
							inventory.SelectableItemList.SetCraftButtonCookingSprite(CraftableRecipe.GetResultType(), temp_ingredients);
							switch (CraftableRecipe.GetResultType())
							{
								case PickupType.MADE_JAM:
									CookingManager.SetMode(CookingManager.Modes.Jam);
									break;
								case PickupType.MADE_STEW:
									CookingManager.SetMode(CookingManager.Modes.Stew);
									break;
								case PickupType.MADE_SANDWICH:
									CookingManager.SetMode(CookingManager.Modes.Sandwich);
									break;
								case PickupType.MADE_SOUP:
									CookingManager.SetMode(CookingManager.Modes.Soup);
									break;
								case PickupType.MADE_BREAD:
									CookingManager.SetMode(CookingManager.Modes.Bread);
									break;
								case PickupType.MADE_PIES:
									CookingManager.SetMode(CookingManager.Modes.Pie);
									break;
								case PickupType.MADE_PUDDING:
									CookingManager.SetMode(CookingManager.Modes.Pudding);
									break;
							}
						}
						// The shared scratch list is cleared again once the inventory has been set
						// up from it.
						temp_ingredients.Clear();
						SoundManager.Play("UI_Paper_Open");
					}
				}
			}
		}

		private UIBook book;

		List<RecipeInBook> recipes;

		List<BookTab> tabs;
		Dictionary<BookPage, PickupType> pageTypes;

		/// <summary>
		/// Selects apothecary or cooking behaviour throughout.
		/// </summary>
		Types type;
		/// <summary>
		/// For cooking, the station kind: 1 allows soups, jams and stews, 2 allows bread, pies,
		/// puddings and sandwiches, and 0 allows both groups.
		/// </summary>
		int? secondaryType;
		private Vector2 originalOffset;
		private Vector2 offset;
		/// <summary>
		/// The target shift for preview mode; offset eases towards it and is added to
		/// originalOffset.
		/// </summary>
		private Vector2 idealOffset;
		private Inventory.UIInventory inventory;
		private bool isPreviewButton;

		/// <summary>
		/// The element is 484 by 256 at bookOffsetX. A preview instance skips the root's close,
		/// cancel and click-outside hooks, as well as the opening animation.
		/// </summary>
		public ApothecaryRecipes(UIElementBase parent, Types type, int? secondaryType, int bookOffsetX, int bookOffsetY, Inventory.UIInventory inventory, bool isPreviewButton, SpecialModes specialMode) : base(parent, new Rectangle(bookOffsetX, 0, 484, 256), false)
		{
			this.type = type;
			this.secondaryType = secondaryType;
			this.isPreviewButton = isPreviewButton;

			// Clicking outside the book counts as a cancel, so the cards get hidden when the root
			// is asked to close.
			if (!isPreviewButton)
			{
				Root.CloseOnCancel = UIRoot.CloseStyles.Animate;
				Root.OnCloseRequested += HideCardsIfNoMouseover;
				Root.ClickedOutside += () => { SelectType = SelectTypes.Cancelled; };
			}

			// Cooking pages are 256 pixels high against 224 for apothecary pages, to fit the
			// taller ingredient layout.
			int bookPageHeight = 224;
			if (type == Types.Cooking)
			{
				bookPageHeight = 256;
			}
			book = new UIBook(this, new Rectangle(0, bookOffsetY, 438, bookPageHeight), SpriteGroupBook, backSpriteName: type == Types.Cooking ? "cook_back" : "recipe_back", pageSpriteName: type == Types.Cooking ? "cook_page" : "recipe_page", backSpriteOffset: new Point(-5, 0)) { HAlign = HAligns.Centre };
			book.TurnedPage += SetCurrentTab;
			book.PageNumbers = true;

			this.inventory = inventory;

			// The order matters. GetRecipesDict builds the cooking groups from the tabs, and
			// RemoveUnusedTabs needs the pageTypes that population fills in.
			AddTabs();
			recipes = new List<RecipeInBook>();
			PopulateRecipesInBook(inventory, specialMode);
			RemoveUnusedTabs();

			if (isPreviewButton)
			{
				foreach (BookPage page in book.Pages)
				{
					// Make sure the preview mode looks correct (cards are already turned only at first, but the positioning is weird sometimes, so this might fix it)
					page.UpdateTurnAnimation(false);
				}
			}

			originalOffset = Offset.Location.ToVector2();

			// Every category starts unchecked, so no recipe is faded at first.
			filters = new Dictionary<FilterForItems, bool>
			{
				{ FilterForItems.COOKING_RECIPE_COMBAT, false },
				{ FilterForItems.COOKING_RECIPE_COMMERCE, false },
				{ FilterForItems.COOKING_RECIPE_GOSSIP, false },
				{ FilterForItems.COOKING_RECIPE_PRANKS, false },
				{ FilterForItems.COOKING_RECIPE_ROMANCE, false },
			};

			if (type == Types.Cooking)
			{
				// The filter window is offered only for cooking, and the book reopens at the
				// cooking page saved when it last closed.
				UI_ControlHint hint = new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Filter", mapping: UIManagerBase.Actions.Activate);
				hint.Activated += ShowFilterWindow;

				book.SnapToPage(GameStatePlayGame.saveData.UIData.CookingPage);
			}

			Root.AfterClose += SavePage;
		}

		/// <summary>
		/// Runs after the root closes and stores the current left page for cooking only. Apothecary
		/// books always start from their first page.
		/// </summary>
		private void SavePage()
		{
			switch (type)
			{
				case Types.Cooking:
					GameStatePlayGame.saveData.UIData.CookingPage = book.CurrentLeftPageId;
					break;
			}
		}

		/// <summary>
		/// Opens a separate pop-up root with one checkbox per category. Each checkbox starts from
		/// the stored state and calls Filter as soon as it is toggled.
		/// </summary>
		private void ShowFilterWindow()
		{
			UIRoot root = Manager.AddNewRoot();

			root.CloseOnCancel = UIRoot.CloseStyles.Delete;

			ElementList elemList = new ElementList(null, Point.Zero, 128, 4);

			elemList.AddLabel("UI_Apothecary_RecipesFor");

			elemList.AddCheckBox("UI_Apothecary_ForCombat", filters[FilterForItems.COOKING_RECIPE_COMBAT], (value) => { Filter(FilterForItems.COOKING_RECIPE_COMBAT, value); });
			elemList.AddCheckBox("UI_Apothecary_ForCommerce", filters[FilterForItems.COOKING_RECIPE_COMMERCE], (value) => { Filter(FilterForItems.COOKING_RECIPE_COMMERCE, value); });
			elemList.AddCheckBox("UI_Apothecary_ForGossip", filters[FilterForItems.COOKING_RECIPE_GOSSIP], (value) => { Filter(FilterForItems.COOKING_RECIPE_GOSSIP, value); });
			elemList.AddCheckBox("UI_Apothecary_ForPranks", filters[FilterForItems.COOKING_RECIPE_PRANKS], (value) => { Filter(FilterForItems.COOKING_RECIPE_PRANKS, value); });
			elemList.AddCheckBox("UI_Apothecary_ForRomance", filters[FilterForItems.COOKING_RECIPE_ROMANCE], (value) => { Filter(FilterForItems.COOKING_RECIPE_ROMANCE, value); });

			elemList.AddButton(TextManager.Get("UI_OK"), Manager.RequestCloseRoot);
			new PopUpBoxPrefab(root, elemList, null, null);
		}

		/// <summary>
		/// Records one checkbox and then recomputes every entry's fade from the whole filter set.
		/// </summary>
		private void Filter(FilterForItems filter, bool value)
		{
			filters[filter] = value;

			// With nothing checked, all entries are fully shown.
			bool nothingTrue = true;
			foreach (var item in filters)
			{
				if (item.Value)
				{
					nothingTrue = false;
				}
			}

			if (nothingTrue)
			{
				foreach (RecipeInBook recipeInBook in recipes)
				{
					recipeInBook.SemiTransparent = 0f;
				}
			}
			else
			{
				// Otherwise each entry starts at 0.75 and is restored to 0 on the first checked
				// category that its result matches. With only Combat checked, combat recipes show
				// and all others fade.
				foreach (RecipeInBook recipeInBook in recipes)
				{
					recipeInBook.SemiTransparent = 0.75f;
					foreach (var item in filters)
					{
						if (item.Value && Component_Inventory.MatchesFilter(recipeInBook.Result, item.Key))
						{
							recipeInBook.SemiTransparent = 0f;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Remembers ingredient IDs already reported so that each missing-data banner appears once
		/// per ID during a population run.
		/// </summary>
		private static List<int> PopulateRecipesInBook_temp = new List<int>();
		/// <summary>
		/// For each result type with recipes, it fills pages at two entries per page. It runs two
		/// passes, with makeable recipes in the first and unmakeable ones in the second, and the
		/// open page carries over between passes. For 3 makeable and 2 unmakeable recipes, page A
		/// holds makeable 1–2, page B holds makeable 3 and unmakeable 1, and page C holds
		/// unmakeable 2.
		/// </summary>
		private void PopulateRecipesInBook(Inventory.UIInventory inventory, SpecialModes specialMode)
		{
			pageTypes = new Dictionary<BookPage, PickupType>();

			PopulateRecipesInBook_temp.Clear();

			foreach (KeyValuePair<PickupType, List<IRecipe>> pair in GetRecipesDict())
			{
				if (pair.Value.Count > 0)
				{
					BookPage page = null;
					int recipesctr = 0;

					// Despite the name, leftPage marks the first (makeable) pass, not a page side.
					for (int o = 0; o < 2; o++)
					{
						bool leftPage = o == 0;

						foreach (IRecipe recipe in pair.Value)
						{
							bool currentlyValid = true;

							switch (type)
							{
								case Types.Apothecary:
									switch (specialMode)
									{
										case SpecialModes.Normal:
											currentlyValid = true;
											break;
										case SpecialModes.Apprentice:
											// Apprentice mode allows only powders unless the
											// player has entered sandbox mode.
											currentlyValid = GameStatePlayGame.saveData.PlayerData.EnteredSandbox || recipe.GetResultType() == PickupType.MADE_POWDER;
											break;
										case SpecialModes.UncleIllness:
											// In this mode, only the recipe whose result has that
											// single fixed ID is makeable.
											currentlyValid = (recipe as CraftableRecipe).GetResult().UniqueID == 789;
											break;
									}
									break;
								case Types.Cooking:
									switch (recipe.GetResultType())
									{
										case PickupType.MADE_SOUP:
										case PickupType.MADE_JAM:
										case PickupType.MADE_STEW:
											// Kettle-type results need station 1 or 0, and
											// oven-type results need station 2 or 0. Any other
											// result type stays makeable.
											currentlyValid = secondaryType.Value == 1 || secondaryType.Value == 0;
											break;
										case PickupType.MADE_BREAD:
										case PickupType.MADE_PIES:
										case PickupType.MADE_PUDDING:
										case PickupType.MADE_SANDWICH:
											currentlyValid = secondaryType.Value == 2 || secondaryType.Value == 0;
											break;
										default:
											break;
									}

									// Reports, through a red banner, each ingredient that has no
									// cooking data. This only flags the ingredient and does not
									// skip the recipe.
									foreach (int ing in recipe.GetIngredients())
									{
										if (!CookingItemLookup.GetIngredientData(ing).HasValue && !PopulateRecipesInBook_temp.Contains(ing))
										{
											string error = string.Format("Missing ingredient data for {0} {1}", ing, LootManager.FullItemLookup[ing].Name);
											BaseGame.AddBanner(error, Color.Red);
											PopulateRecipesInBook_temp.Add(ing);
										}
									}
									break;
							}

							// Entries are placed at recipeYOffset + counter × recipeHeight, which
							// gives y 26 and 116 for apothecary or 48 and 144 for cooking.
							int recipeHeight = 90;
							int recipeYOffset = 26;
							int elemHeight = 76;

							if (type == Types.Cooking)
							{
								recipeHeight = 96;
								elemHeight = 80;
								recipeYOffset = 48;
							}

							RecipeInBook rib = null;
							// Each recipe is placed in exactly one pass: makeable ones in the
							// first pass and unmakeable ones in the second.
							if ((leftPage && currentlyValid) || (!leftPage && !currentlyValid))
							{
								if (page == null)
								{
									// A new page is recorded in pageTypes with this group's result
									// type, which TabTo, SetCurrentTab and RemoveUnusedTabs rely
									// on.
									page = book.AddPage(new BookPage(book, SpriteGroupBook, book.PageSprite));
									recipesctr = 0;
									pageTypes.Add(page, recipe.GetResultType());
								}

								rib = new RecipeInBook(page, new Point(8, recipeYOffset + recipesctr * recipeHeight), recipes.Count, inventory, recipe, this, elemHeight, currentlyValid);
							}

							if (rib != null)
							{
								rib.Disabled = currentlyValid ? UIElementBase.DisabledValues.Enabled : UIElementBase.DisabledValues.Grayscale;

								recipes.Add(rib);
								recipesctr++;

								// A page with two entries is closed, so the next entry starts a
								// new page.
								if (recipesctr == 2)
								{
									// A turn button is added to a full page only when its PageId
									// is above 0.
									if (page.PageId > 0)
									{
										AddTurnButton(page);
									}
									page = null;
								}
							}
						}
					}
					
					// A page left partly filled at the end of a group still gets its turn button.
					if (page != null)
					{ 
						AddTurnButton(page);
					}

					// If the group ends on a left page, a blank partner page is added so the next
					// group starts on a fresh spread. Padding pages are not entered in pageTypes.
					AddRightPageIfRequired();
				}
			}

			// Highlights the tab for whichever group is on the current left page.
			SetCurrentTab(true);
		}

		/// <summary>
		/// Groups the recipes to show by result type, each list sorted alphabetically.
		/// </summary>
		private Dictionary<PickupType, List<IRecipe>> GetRecipesDict()
		{
			Dictionary<PickupType, List<IRecipe>> dict = new Dictionary<PickupType, List<IRecipe>>();

			switch (type)
			{
				case Types.Apothecary:
					dict.Add(PickupType.MADE_POWDER, new List<IRecipe>());

					foreach (ApothRecipeSetup apothRecipe in GameStatePlayGame.ApothRecipeManager.apothRecipes)
					{
						// The apothecary uses a single MADE_POWDER group holding only branded-cure
						// setups, sorted by the trait each one cures.
						if (apothRecipe.resultType == ApothResult.BrandedCure)
						{
							dict[PickupType.MADE_POWDER].Add(apothRecipe.CreateCraftableRecipe());
						}
					}

					dict[PickupType.MADE_POWDER] = dict[PickupType.MADE_POWDER].OrderBy(p => (p as CraftableRecipe).GetCureTraitName()).ToList();
					break;
				case Types.Cooking:
					// The cooking groups are keyed by the tab IDs. A recipe is added only if its
					// result passes the cooking filter and the player knows it, and its result
					// type must have a tab or the lookup throws.
					foreach (BookTab tab in tabs)
					{
						dict.Add((PickupType)tab.Id, new List<IRecipe>());
					}

					foreach (CraftableRecipe r in RecipeManager.recipes)
					{
						if (Component_Inventory.MatchesFilter(LootManager.FullItemLookup[r.result], FilterForItems.COOKING_RESULT) &&
							GameStatePlayGame.player.HasRecipe(r.result))
						{
							dict[r.GetResultType()].Add(r);
						}
					}
					foreach (BookTab tab in tabs)
					{
						dict[(PickupType)tab.Id] = dict[(PickupType)tab.Id].OrderBy(p => p.GetResultName()).ToList();
					}
					break;
			}


			return dict;
		}

		/// <summary>
		/// The apothecary book has no tabs. Cooking gets one tab per result group, and its ID is
		/// the PickupType value.
		/// </summary>
		private void AddTabs()
		{
			tabs = new List<BookTab>(8);

			switch (type)
			{
				case Types.Apothecary:
					break;
				case Types.Cooking:
					AddTab("UI_Cooking/BookTabs", "recipe_tab_soup", (int)PickupType.MADE_SOUP);
					AddTab("UI_Cooking/BookTabs", "recipe_tab_jam", (int)PickupType.MADE_JAM);
					AddTab("UI_Cooking/BookTabs", "recipe_tab_stew", (int)PickupType.MADE_STEW);

					AddTab("UI_Cooking/BookTabs", "recipe_tab_pie", (int)PickupType.MADE_PIES);
					AddTab("UI_Cooking/BookTabs", "recipe_tab_pudding", (int)PickupType.MADE_PUDDING);

					AddTab("UI_Cooking/BookTabs", "recipe_tab_bread", (int)PickupType.MADE_BREAD);

					AddTab("UI_Cooking/BookTabs", "recipe_tab_sandwich", (int)PickupType.MADE_SANDWICH);
					break;
				default:
					break;
			}

		}

		private void AddTab(string spriteGroup, string sprite, int id)
		{
			BookTab tab = book.AddTab(spriteGroup, sprite, id);
			// A tab's click turns to the first page found for its type.
			tab.Activated += () => TabTo((PickupType)id);
			tabs.Add(tab);
		}

		/// <summary>
		/// Drops tabs whose type has no page. They are destroyed inside the loop and removed from
		/// the list afterwards, since removing during foreach would throw.
		/// </summary>
		private void RemoveUnusedTabs()
		{
			foreach (BookTab tab in tabs)
			{
				bool used = false;
				foreach (BookPage page in book.Pages)
				{
					if (pageTypes.ContainsKey(page) && tab.Id == (int)pageTypes[page])
					{
						used = true;
						break;
					}
				}

				if (!used)
				{
					tab.Destroy();
				}
			}

			tabs.RemoveAll(t => t.ReadyToDestroy);
		}

		/// <summary>
		/// Turns to the first page entry found in pageTypes with the requested type, and does
		/// nothing if there is none.
		/// </summary>
		private void TabTo(PickupType type)
		{
			foreach (KeyValuePair<BookPage, PickupType> pair in pageTypes)
			{
				if (pair.Value == type)
				{
					book.TurnToPage(pair.Key);
					break;
				}
			}
		}
		/// <summary>
		/// Also hooked to page turns. It updates the tab only when asked to and when the book is
		/// not flicking between pages, and it looks up the current left page's type in pageTypes.
		/// </summary>
		private void SetCurrentTab(bool andSetTabs)
		{
			if (andSetTabs && !book.FlickingToPage)
			{
				book.SetTab((int)pageTypes[book.CurrentLeftPage], false);
			}
		}

		/// <summary>
		/// Maps the preview button's state to a target rise: 22 pixels on hover, 8 when pressed and
		/// 0 at rest.
		/// </summary>
		public void PreviewStateChanged(UIFeature_Pressable pressable)
		{
			switch (pressable.State)
			{
				case UIFeature_Pressable.States.Over:
					idealOffset.Y = -22;
					break;
				case UIFeature_Pressable.States.Down:
					idealOffset.Y = -8;
					break;
				case UIFeature_Pressable.States.Normal:
					idealOffset.Y = 0;
					break;
			}
		}

		/// <summary>
		/// Runs when the root is asked to close. Cards are hidden only on a cancel, so a selected
		/// recipe's card stays up.
		/// </summary>
		public void HideCardsIfNoMouseover()
		{
			if (SelectType == SelectTypes.Cancelled)
			{
				inventory.CardList.HideAll();
			}
		}

		/// <summary>
		/// Appends a blank page with a turn button when the last page is a left page.
		/// </summary>
		private void AddRightPageIfRequired()
		{
			var lastpage = book.Pages.Last();
			if (lastpage.Side == BookPage.Sides.Left)
			{
				BookPage page = book.AddPage(new BookPage(book, SpriteGroupBook, book.PageSprite));
				AddTurnButton(page);
			}
		}

		private void AddTurnButton(BookPage page)
		{
			page.SetTurnButton(SpriteGroupBook, "recipe_corner", "recipe_corner_hover", "recipe_corner", "recipe_corner_disabled", "recipe_corner_gamepad", "recipe_corner_hover_gamepad", "recipe_corner_disabled");
		}

		/// <summary>
		/// Each opening starts as a cancel, so closing without a pick hides the cards. Preview
		/// instances skip both the reset and the slide-in.
		/// </summary>
		protected override void OnOpenB()
		{
			if (!isPreviewButton)
			{
				SelectType = SelectTypes.Cancelled;
				Root.AnimateIn(AnimationTypes.SlideRight);
			}
		}

		/// <summary>
		/// In preview mode, it closes 20% of the remaining distance each update. Moving from 0
		/// towards -22 gives -4.4, then -7.92, and so on.
		/// </summary>
		protected override void DisabledUpdate()
		{
			if (isPreviewButton)
			{
				offset += (idealOffset - offset) * 0.2f;
				Offset.Location = (originalOffset + offset).ToPoint();
			}
		}

		/// <summary>
		/// Closes the book's root, as SelectRecipe does after a valid pick.
		/// </summary>
		protected void CloseBook()
		{
			book.CloseBookRoot();
		}
	}
}
