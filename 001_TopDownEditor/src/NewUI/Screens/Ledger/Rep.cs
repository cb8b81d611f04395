/*
 * Builds the reputation and perks spread of the ledger book. The left page shows the shop's world
 * reputation rank as a filling bar beside seven region boxes, which open every two ranks. The
 * right page shows a grid of perk stamps the player can buy. AddToBook creates both pages, fills
 * them and registers a ledger tab. The right page owns the stamps and lends them one shared title
 * label and one shared description label, into which the selected stamp writes its perk text.
 * Unlocking runs from a stamp click through a confirmation popup into the save data, after which
 * the right page makes every stamp redraw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens.Ledger
{
	class Rep
	{
		private const string SpriteGroup = "UI/Ledger/Perks";

		/// <summary>
		/// Maps every perk value to a sprite frame name, which is the enum member's name; the
		/// static constructor fills it once, so a lookup by any perk finds an entry.
		/// </summary>
		private static readonly Dictionary<ShopPerk, string> Sprites = new Dictionary<ShopPerk, string>();

		static Rep()
		{
			foreach(ShopPerk p in Enum.GetValues(typeof(ShopPerk)))
			{
				Sprites.Add(p, p.ToString());
			}
		}

		public Rep() { }

		public static void AddToBook(UIBook book, Ledger ledger, Shop shop)
		{
			// The pages are added left then right so they face each other. Only the left page gets
			// a tab, and the right page is built with specialisation false.
			BookPage leftPage = new BookPage(book, "UI_Books", "ledger_page");
			BookPage rightPage = new BookPage(book, "UI_Books", "ledger_page");
			book.AddPage(leftPage);
			book.AddPage(rightPage);

			new RepLeft(leftPage, shop);
			new RepRight(rightPage, shop, false);

			ledger.AddTab("UI/Ledger/Icons", "perks", leftPage);
		}


		class RepLeft : UIElementBase
		{
			UIElementBase barCropper;

			public RepLeft(BookPage page, Shop shop) : base(page)
			{
				new UILabel(this, TextManager.Get("UI_Ledger_Reputation"),
						new Point(page.Offset.Width / 2 - 8, 16),
						UILabel.TextHAlignments.CENTER, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.STANDARD_GAME_TEXT, true);


				UINineSlice panel = new UINineSlice(this, UINineSlice.Types.Ledger_Hire_Panel, new Rectangle(8, 40, 248, 232));

				// Banner scale
				shop.RefreshShopInfo(true);
				int rank = shop.shopStats.WorldRepLevel;
				// Fraction of the way to the next rank, 0 to 1 while progress stays under the
				// target. A target of zero or less counts as a full rank, so nothing is divided by
				// zero.
				float bias = 0f;
				if (shop.shopStats.GetNextWorldRepTarget(shop.typeOfShop) > 0)
				{
					bias = (float)shop.shopStats.ProgressToNextWorldRep
					/ shop.shopStats.GetNextWorldRepTarget(shop.typeOfShop);
				}
				else
				{
					bias = 1f;
				}

				var banner = new ThreeSlice(panel, "UI/ThreeSlice", "banner_rank", new Point(0, 8), 192,
						TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Ledger_Rank", rank + "", null), 2, false, true)
						.Align(Aligns.TOP);

				var container = new UISprite(panel, "UI/Ledger", "rep_back", new Point(0, 30)).Align(Aligns.TOP);


				barCropper = new UIEmpty(container, new Rectangle(5, -3, 20, 181)).SetProperty((e) =>
				{
					e.ScissorChildren = true;
				}).Align(Aligns.BOTTOM_LEFT);
				var bar = new UISprite(barCropper, "UI/Ledger", "rep_bar", new Point(0)).Align(Aligns.BOTTOM_LEFT) as UISprite;

				// The bar scales over 20 ranks. At rank 4 with progress 30 of 60, bias is 0.5 and
				// the factor is (4 + 0.5) / 20 = 0.225. With an original height of 181, the
				// cropper becomes floor(40.7) = 40 pixels, and clipping its children shows only
				// that bottom part of the bar sprite.
				barCropper.Offset.Height = (int)Math.Floor(barCropper.OriginalOffset.Height * (rank / 20f + bias / 20f));




				// Sprites
				for (int i = 0; i < 7; i++)
				{
					// Boxes alternate sides: even indexes sit on the left, flipped horizontally,
					// and odd indexes on the right. Each box sits 18 pixels above the one before
					// it.
					bool left = i % 2 == 0;
					// Box i needs rank 2 * i. At rank 5, boxes 0 to 2 (needing 0, 2 and 4) are
					// open, and box 3 (needing 6) shows a lock.
					bool locked = i * 2 > rank;
					UISprite box = new UISprite(container, "UI/Ledger", locked ? "rep_box_locked" : "rep_box",
						new Point(left ? 68 : -68, i * -18))
						.Align(Aligns.BOTTOM) as UISprite;
					if (left)
					{
						box.SpriteEffect = SpriteEffects.FlipHorizontally;
					}

					// Region Title
					var label = new UILabel(box, TextManager.Get(locked ? "UI_Unknown" : "Region" + shop.GetRegionForUnlock(i).ToString()),
						new Point(left ? 24 : -25, 6),
						UILabel.TextHAlignments.RIGHT, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.STANDARD_GAME_TEXT)
						.Align(Aligns.TOP_RIGHT) as UILabel;

					

					// Left boxes switch to left-aligned text so the label mirrors the flipped box.
					if (left)
					{
						label.Align(Aligns.TOP_LEFT);
						label.TextHAlignment = UILabel.TextHAlignments.LEFT;
					}



					//Lock
					if (locked)
					{
						var lockSprite = new UISprite(box, "UI/Ledger", "rep_lock", new Point(left ? 3 : -3, -1))
							.Align(left ? Aligns.CENTER_LEFT : Aligns.CENTER_RIGHT);
						// The lock shows the rank that opens this box.
						new UILabel(lockSprite, StringCache.Get(i * 2),
							new Point(-1, 7),
							UILabel.TextHAlignments.CENTER, UILabel.TextVAlignments.TOP, int.MaxValue)
							.Align(Aligns.CENTER);
					}
					else
					{



						RegionRep rep = shop.GetRegionForUnlock(i);


						// Any region with no case below keeps the vale icon.
						string iconString = "rep_icon_vale";
						switch (rep)
						{
							case RegionRep.MELLOWFIELDS:
								iconString = "rep_icon_mellowfields";
								break;
							case RegionRep.SUMMERDOWN:
								iconString = "rep_icon_summerdown";
								break;
							case RegionRep.TIRNANOG:
								iconString = "rep_icon_tirnanog";
								break;
							case RegionRep.EVERGREEN:
								iconString = "rep_icon_evergreen";
								break;
							case RegionRep.VOIDE:
								iconString = "rep_icon_voide";
								break;
							case RegionRep.WOEMARSH:
								iconString = "rep_icon_woemarsh";
								break;
						}

						var icon = new UISprite(box, "UI/Ledger", iconString, new Point(left ? 2 : -2, -1))
							.Align(left ? Aligns.CENTER_LEFT : Aligns.CENTER_RIGHT);
					}
				}

				//percentage
				var text = new UILabel(panel, StringCache.Get((int)shop.shopStats.ProgressToNextWorldRep) + "/" + StringCache.Get((int)shop.shopStats.GetNextWorldRepTarget(shop.typeOfShop)),
						new Point(0, 4),
						UILabel.TextHAlignments.CENTER, UILabel.TextVAlignments.TOP, int.MaxValue)
						.Align(Aligns.BOTTOM) as UILabel;

				text.OverrideInnerColor = new Color(169, 24, 24);
			}

			/// <summary>
			/// Nothing here refreshes per frame; reputation values are read once at construction.
			/// </summary>
			protected override void Update()
			{
			}
		}

		public class RepRight : UIElementBase
		{
			List<PerkStamp> stamps;
			UILabel title;
			UILabel description;
			UILabel points;
			/// <summary>
			/// The perk-point count as displayed, which trails the saved value and steps toward it
			/// in Update so changes animate.
			/// </summary>
			int displayPoints;

			public RepRight(BookPage page, Shop shop, Boolean specialisation) : base(page)
			{

				//Banner
				var bannerPanel = new ThreeSlice(this, "UI/ThreeSlice", "banner_perks", new Point(-4, 22), 240).Align(Aligns.TOP);

				//perk points
				UIElementBase perkRing = new UISprite(this, "UI/Ledger", "perks_ring", new Point(8, 19)).Align(Aligns.TOP_LEFT);
				new UILabel(perkRing, "", new Point(-38, 9),
					UILabel.TextHAlignments.RIGHT, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.SMALL_INFO).Align(Aligns.TOP_RIGHT);
				new UILabel(perkRing, TextManager.Get("UI_Ledger_PerkPoints"),
					new Point(40, 8),
					UILabel.TextHAlignments.LEFT, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.SMALL_INFO);
				points = new UILabel(perkRing, "", new Point(0, 9),
					UILabel.TextHAlignments.CENTER, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.SMALL_INFO).Align(Aligns.TOP) as UILabel;


				//paper
				UINineSlice paper = new UINineSlice(this, UINineSlice.Types.Paper_Border_Light, new Rectangle(16, 224, 242, 58),
					UINineSliceBase.Modes.LOOSE);
				// Title and description are shared by all stamps; a stamp writes its perk's text
				// into them when it is selected.
				title = new UILabel(paper, "", new Rectangle(4, -8, paper.Offset.Width - 4, 16),
					UILabel.TextHAlignments.LEFT, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.STANDARD_GAME_TEXT, true, true)
					{ SolidBackground = new Color(226, 203, 160) };

				description = new UILabel(paper, "", new Rectangle(4, 6, paper.Offset.Width - 4, paper.Offset.Height - 8),
					UILabel.TextHAlignments.LEFT, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.STANDARD_GAME_TEXT, false, true);

				description.LineHeight = 16;


				//perks

				stamps = new List<PerkStamp>(24);

				

				List<ShopPerk> perks = ShopPerkData.GetPossibleShopPerks(shop, specialisation);
				int groupID = -1;


				int iterator = 0;
				// Perks fill a 6 by 4 grid row by row, 40 pixels apart. Slots past the end of the
				// list stay empty, and perks past the 24th get no stamp. groupID rises by one at
				// each perk with no unlock requirement, so perks that follow a root in the list
				// share its group and palette.
				for (int y = 0; y < 4; y++)
				{
					for (int x = 0; x < 6; x++)
					{
						if(iterator >= perks.Count)
							continue;
						if (!ShopPerkData.UnlockRequirements.ContainsKey(perks[iterator]))
						{
							groupID++;
						}
						stamps.Add(new PerkStamp(this, new Point(16 + x * 40, 56 + y * 40), perks[iterator], title, description, this, groupID, shop));
						iterator++;
					}
				}

				// Starting at the saved value keeps the counter from animating on first open.
				displayPoints = GameStatePlayGame.saveData.PlayerData.shopData.PerkPoints;


				UpdateAllCosts();
			}

			protected override void Update()
			{
				int targetPoints = GameStatePlayGame.saveData.PlayerData.shopData.PerkPoints;

				// The counter moves one step per 10 frames, so going from 3 to 6 points takes
				// about 30 frames.
				if (Root.Frames % 10 == 0)
				{
					if (displayPoints < targetPoints)
						displayPoints++;
					if (displayPoints > targetPoints)
						displayPoints--;
				}

				points.SetText(StringCache.Get(displayPoints));
			}

			/// <summary>
			/// Called after an unlock so each stamp re-evaluates its access, link art and cost.
			/// </summary>
			public void UpdateAllCosts()
			{
				foreach(PerkStamp stamp in stamps)
				{
					stamp.UpdateCostLabel();
				}
			}
		}

		/// <summary>
		/// A 38 by 38 clickable perk badge whose base, icon and link sprites share one palette
		/// chosen by its group.
		/// </summary>
		class PerkStamp : UIElementBase
		{
			ShopPerk perk;
			UILabel title;
			UILabel description;

			UILabel cost;
			UISprite baseSprite;
			UISprite iconSprite;
			UISprite linkSprite;

			RepRight rep;

			UIFeature_Pressable pressable;

			Boolean unlocked;

			/// <summary>
			/// Number of requirement links above this perk; 0 for a perk with no requirement.
			/// </summary>
			int depth = 0;

			Shop Shop;

			public PerkStamp(UIElementBase parent, Point offset,
				ShopPerk perk, UILabel title, UILabel description, RepRight rep, int groupId, Shop shop) : base(parent, new Rectangle(offset.X, offset.Y, 38, 38))
			{
				this.perk = perk;
				this.title = title;
				this.description = description;
				this.rep = rep;
				this.Shop = shop;

				

				// Walks up the requirement chain: if C requires B and B requires A, C ends with
				// depth 2.
				ShopPerk tmp = perk;
				while(ShopPerkData.UnlockRequirements.ContainsKey(tmp))
				{
					tmp = ShopPerkData.UnlockRequirements[tmp];
					depth++;
				}


				baseSprite = new UISprite(this, SpriteGroup, "base_0", new Point(-2));
				MonoProtoFramework.NewSprites.PaletteSwapInstance instance = new MonoProtoFramework.NewSprites.PaletteSwapInstance("Perks");
				// The palette index cycles from 1 to 5 by group. A stamp placed before any root
				// perk in the list still has groupId -1, which gives -1 % 5 = -1 and index 0.
				instance.Set("Base", 1 + groupId % 5);
				instance.Set("Icon1", 1 + groupId % 5);
				instance.Set("Icon2", 1 + groupId % 5);
				baseSprite.Sprite.PaletteSwap = instance;

				// A perk without its own frame in the sprite group shows the "missing" frame.
				if(MonoProtoFramework.NewSprites.SpriteSheets.HasSpriteFrame(SpriteGroup, Sprites[perk]))
				{
					iconSprite = new UISprite(this, SpriteGroup, Sprites[perk]);
				}
				else
				{
					iconSprite = new UISprite(this, SpriteGroup, "missing");
				}
				iconSprite.Sprite.PaletteSwap = instance;

				if (depth > 0)
				{
					// Depth 1 uses the short link; any deeper perk uses the long one.
					linkSprite = new UISprite(this, SpriteGroup, depth == 1 ? "base_link" : "base_link_long");
					linkSprite.Sprite.PaletteSwap = instance;
				}



				ShowCursorForMouse = true;

				pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.SELECT, mouseClick: UIFeature_Pressable.MouseClicks.LEFT)) as UIFeature_Pressable;
				pressable.Clicked += AskUnlock;

				// Read once here; afterwards only Unlock changes it.
				unlocked = GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(perk);

				
				cost = new UILabel(baseSprite, "", new Point(0, 2),
					UILabel.TextHAlignments.CENTER, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.SMALL_INFO).Align(Aligns.CENTER) as UILabel;

				UpdateCostLabel();

				

			}

			public void UpdateCostLabel()
			{
				// An owned perk hides its cost and picks a base by depth, capped at base_3 from
				// depth 3 on.
				if (unlocked)
				{
					cost.Visible = false;
					switch (depth)
					{
						case 0:
							baseSprite.SetSprite(SpriteGroup, "base_0");
							break;
						case 1:
							baseSprite.SetSprite(SpriteGroup, "base_1");
							break;
						case 2:
							baseSprite.SetSprite(SpriteGroup, "base_2");
							break;
						default:
							baseSprite.SetSprite(SpriteGroup, "base_3");
							break;
					}

					if(linkSprite != null)
					{
						linkSprite.SetSprite(SpriteGroup, depth == 1 ? "base_link" : "base_link_long");
						linkSprite.Offset.Location = new Point(-3, 18);

						
					}

				}
				else
				{
					baseSprite.SetSprite(SpriteGroup, CanAccess() ? "base_unlockable" : "base_locked");
					if(linkSprite != null)
					{
						if(CanAccess())
						{
							linkSprite.SetSprite(SpriteGroup, "base_link");
							linkSprite.Offset.Location = new Point(-3, 18);
						}
						else
						{
							// Use the short locked link for depth 1, or for a deeper perk whose
							// grandparent is owned; otherwise use the long one. The double lookup
							// is reached only when depth is above 1, where both links exist.
							if(depth == 1 || (depth > 1 && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerkData.UnlockRequirements[ShopPerkData.UnlockRequirements[perk]])))
							{
								linkSprite.SetSprite(SpriteGroup, "base_link_locked_short");
								linkSprite.Offset.Location = new Point(-13, 18);
							}
							else
							{
								linkSprite.SetSprite(SpriteGroup, "base_link_locked");
								linkSprite.Offset.Location = new Point(-13, 18);
							}
						}
					}
					

					// Cost text is set only when the requirement is owned. Otherwise the label
					// stays visible with its earlier text, which is empty on a new stamp.
					cost.Visible = true;
					if (CanAccess())
					{
						cost.SetText(StringCache.Get(GameStatePlayGame.saveData.PlayerData.shopData.GetPerkCost(perk)));
					}
				}
			}

			/// <summary>
			/// Scans the requirement table for this perk. A perk with no entry is always
			/// accessible; otherwise it becomes accessible once its direct requirement is owned.
			/// </summary>
			private Boolean CanAccess()
			{
				foreach(KeyValuePair<ShopPerk, ShopPerk> entry in ShopPerkData.UnlockRequirements)
				{
					if (entry.Key == perk)
					{
						return GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(entry.Value);
					}
				}

				return true;
			}

			protected override void Update()
			{

				// The icon shows only for owned perks.
				iconSprite.Visible = unlocked;

				//Only do this when selected
				if (JustSelected)
				{
					// Width is opened up before the text is set, then shrunk to the rendered
					// width, so the title's solid background ends where the text does.
					title.Offset.Width = 1000;
					title.SetText(GameStatePlayGame.saveData.PlayerData.shopData.GetPerkTitle(perk));
					description.SetText(GameStatePlayGame.saveData.PlayerData.shopData.GetPerkDescription(perk));

					title.Offset.Width = title.RenderedWidth;
					title.UpdatePosition();
				}

				//Icon effect
				if(CanAccess() && !unlocked)
				{
					// An accessible, unowned stamp sinks one pixel while held, as press feedback.
					baseSprite.Offset.Y = baseSprite.OriginalOffset.Y + ((pressable.State == UIFeature_Pressable.States.HELD) ? 1 : 0);
				}
			}


			private void AskUnlock()
			{
				if (unlocked)
				{
					return;
				}

				// A refused click, where the requirement is missing or the perk is unaffordable,
				// only shakes the base.
				if(!CanAccess() || !GameStatePlayGame.saveData.PlayerData.shopData.AffordPerk(perk))
				{
					baseSprite.Shake(1f);
					return;
				}


				//title
				UIEmpty parent = new UIEmpty(null, new Rectangle(0, 0, 180, 0));

				// The popup content copies the current text of the shared title and description
				// labels into a detached container 180 pixels wide.
				new UILabel(parent, title.RawText, Point.Zero,
					UILabel.TextHAlignments.CENTER, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.SMALL_INFO).Align(Aligns.TOP);

				UILabel desc = new UILabel(parent, description.RawText, new Rectangle(0, 24, 180, 0),
					UILabel.TextHAlignments.LEFT, UILabel.TextVAlignments.TOP, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.SMALL_INFO, wrap: true)
					{ LineHeight = 16 };

				// The description takes its rendered height, and the container is then sized to
				// the description's bottom edge so the popup fits the wrapped text.
				desc.Offset.Height = desc.RenderedHeight;

				parent.Offset.Height = desc.Position.Bottom;



				// The popup opens on a new root; confirming calls Unlock, and the cancel button
				// leaves the save data unchanged.
				new PopUpBoxPrefab(Manager.AddNewRoot(), parent, "UI_Unlock", Unlock).AddCancelButton();
			}

			private void Unlock()
			{
				// UnlockPerk decides success. Only then is the stamp marked owned and every stamp
				// refreshed, since this unlock may open its dependents.
				if (GameStatePlayGame.saveData.PlayerData.shopData.UnlockPerk(perk, Shop))
				{
					unlocked = true;
					Shake(1f, ShakeModes.JUMP);
					rep.UpdateAllCosts();
				}

				// The popup root closes whether or not the unlock succeeded.
				Manager.RequestCloseRoot();
			}

		}
	}
}
