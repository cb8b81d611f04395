/*
 * Runs a two-stage life-tax screen over a black backdrop. The first stage is an invoice that lists
 * grow-up years, deaths, each taxed item with years left, an optional token discount and the
 * total. Pressing accept then runs DisplayMirror, which spends tokens, caps the years so the age
 * stays at or below 50, advances the game year and either ends or fades in a mirror. Update ticks
 * the mirror's age label up by one year every 60 frames, calling TakeOneTaxYear each time. It
 * plays an age-up sequence when the shown age reaches AdultChange and brings the accept hint back
 * once counting is done. Accept uses invoice visibility to tell which stage a press belongs to.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.NewUI.Screens
{
	class Tax : UIElementBase
	{
		const int LINE_HEIGHT = 20;
		
		UILabel label;
		UIElementBase mirror;
		UIElementBase invoice;
		UI_ControlHint accept;

		/// <summary>
		/// Frames spent in the mirror's counting stage; every 60th frame takes one year.
		/// </summary>
		int mirrorFrames;

		/// <summary>
		/// Years still to count on the mirror; set in DisplayMirror after tokens and the age cap
		/// are applied.
		/// </summary>
		int yearsToTake;
		int countUpYears;
		/// <summary>
		/// The age the mirror label counts up from, read once when the screen is built.
		/// </summary>
		int startYears;
		bool ageUp;
		int ageUpTimer;
		UISim avatar;
		/// <summary>
		/// Token count to spend. It is 0 unless growUp is 0, and DisplayMirror counts it down as it
		/// spends.
		/// </summary>
		int discount;
		
		public static void Open()
		{
			var root = UIManagerBase.Instance.AddNewRoot();
			new Tax(root);
		}
		
		Tax(UIElementBase parent) : base(parent)
		{			
			var blackout = new UISolidColor(this, new Rectangle(-32, -32, Offset.Width + 64, Offset.Height + 64), Color.Black);
						
			invoice = new UINineSlice(this, UINineSlice.Types.Paper_NewItem, new Rectangle(0, 0, 156, 256), UINineSliceBase.Modes.DrawSetSize, scrollBar: ScrollBar.Styles.Inventory) .Align(Aligns.Middle);
			
			var box = new UIEmpty(invoice, new Rectangle(12, 16, invoice.Offset.Width - 24, 0));

			var maxOnScreen = 5;
			var banner = new ThreeSlice(invoice, "UI/Tax", "banner", new Point(0, 17), 32, textStyle: TextStyleEnum.LargeTitle) .Align(Aligns.TopOf);
			new UISprite(banner, "UI/Tax", "wax", new Point(0, -6)).Align(Aligns.Middle);
			
			var titleTax = new ThreeSlice(box, "UI/ThreeSlice", "dialogue_top", new Point(0, 40), box.Offset.Width, TextManager.Get("UI_Tax_LifeTax"), -4, false, false, TextStyleEnum.Decorated, true, false, new Color(249, 244, 236));

			// More than five items with years left turns on scrolling in the list.
			var more = GameStatePlayGame.saveData.PlayerData.tax.TaxedItemsWithYearLeft().Count > maxOnScreen;
			// The height is LINE_HEIGHT times min(TaxedItems.Count + 1, 5), e.g. 2 items gives 60
			// px and 10 items gives 100 px, which is five rows.
			var scroll = new UIScrollableBox(box, new Rectangle(0, 50, box.Offset.Width, LINE_HEIGHT * Math.Min(GameStatePlayGame.saveData.PlayerData.tax.TaxedItems.Count + 1, maxOnScreen)), UINineSlice.Types.Invisible, more, true, LINE_HEIGHT, true, ScrollBar.Styles.Paper);
			int bottom = 0;
						
			if (GameStatePlayGame.saveData.PlayerData.tax.growUp > 0)
				AddLine(scroll, TextManager.Get("UI_Tax_GrowUp"), StringCache.Get(GameStatePlayGame.saveData.PlayerData.tax.growUp), ref bottom, false);

			if (GameStatePlayGame.saveData.PlayerData.tax.deaths > 0)
				AddLine(scroll, TextManager.Get("UI_Tax_Deaths"), StringCache.Get(GameStatePlayGame.saveData.PlayerData.tax.deaths), ref bottom, false);

			foreach (var item in GameStatePlayGame.saveData.PlayerData.tax.TaxedItemsWithYearLeft())
			{
				var name = TextManager.Get(TextManager.IsKeyValid(item.name) ? item.name : "UI_Unknown");
				AddLine(scroll, name, StringCache.Get(item.years), ref bottom, false);
			}

			// Lines inside the scroll box use its own coordinates, so bottom restarts just below
			// the box in the box's coordinates.
			bottom = scroll.Offset.Y + scroll.Offset.Height + 10;
			
			if (GameStatePlayGame.saveData.PlayerData.tax.growUp == 0)
			{
				// The discount is the smaller of the tax owed and the tokens held, e.g. 7 years
				// owed and 3 tokens gives 3, so the total shows 4.
				discount = Math.Min(GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount(), GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Fairweather_Token));
				if (discount > 0)
				{
					AddLine(box, TextManager.Get("UI_Tax_Discount"), StringCache.Get(-discount), ref bottom, false);
					bottom += 10;
				}
			}

			var titlePayment = new ThreeSlice(box, "UI/ThreeSlice", "dialogue_top", new Point(0, bottom), scroll.Offset.Width, TextManager.Get("UI_Tax_Payment"), -4, false, false, TextStyleEnum.Decorated, true, false, new Color(249, 244, 236));
			
			bottom += 16;
			AddLine(box, TextManager.Get("UI_Tax_Total"), StringCache.Get(GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount() - discount), ref bottom, false);

			// The invoice height follows its content and ends 28 px below the last line.
			invoice.Offset.Height = bottom + 28;

			// The width grows to fit the widest scroll label plus 64, and the box, scroll, banner
			// and titles are then resized from it.
			var width = invoice.Offset.Width;
			foreach (var child in scroll.Content.children)
			{
				UILabel uiLabel;
				if ((uiLabel = child as UILabel) != null)
					width = Math.Max(width, uiLabel.RenderedWidth + 64);
			}

			invoice.Offset.Width = width;
			box.Offset.Width = width - 32;
			scroll.SetWidth(width - 32);
			banner.Offset.Width = width + 19 + 19;
			titleTax.Offset.Width = width - 24;
			titlePayment.Offset.Width = width - 24;
			
			accept = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Accept", UIManagerBase.Actions.Accept);
			accept.Activated += Accept;
			// The hint stays hidden until Update fades it in at frame 120.
			accept.Visible = false;
			Root.CentralBottomControlHintOffset = -32;

			mirror = new UISprite(blackout, "UI/Tax", "mirror", Point.Zero) { Visible = false }.Align(Aligns.Middle) as UISprite;
			avatar = new UISim(mirror, 0, new Point(32, 64), true, UISim.Types.FullSprite);
			
			startYears = GameStatePlayGame.player.Age;

			label = new UILabel(mirror, StringCache.Get(startYears), new Point(0, -4), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, style: TextStyleEnum.BigMenuText).Align(Aligns.BottomOf) as UILabel;
		}

		/// <summary>
		/// Puts the label on the left and its value on the right of the same row, then moves y down
		/// one LINE_HEIGHT.
		/// </summary>
		void AddLine(UIElementBase parent, string text, string years, ref int y, bool bold)
		{
			new UILabel(parent, text, new Point(0, y), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, style: TextStyleEnum.Decorated, bold: bold);
			new UILabel(parent, years, new Point(0, y), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, style: TextStyleEnum.Decorated, bold: bold).Align(Aligns.TopRight);
			y += LINE_HEIGHT;
		}
		
		protected override void Update()
		{
			if (Root.Frames == 120)
				accept?.AnimateIn(UIElementBase.AnimationTypes.Fade, callback: null);
			
			// During age-up, year counting pauses because the counting branch is an else. Until
			// frame 120 the mirror shakes every 10 frames with strength timer/120. From 91 to 119
			// the avatar blinks. At 120 the sprite is swapped, and at 240 the sequence ends.
			if (ageUp)
			{
				ageUpTimer++;
				if (ageUpTimer < 120 && ageUpTimer % 10 == 0)
				{
					mirror.Shake((float)ageUpTimer / 120, UIElementBase.ShakeModes.Full);
					avatar.Visible = true;
				}
				if (ageUpTimer > 90 && ageUpTimer < 120)
				{
					if (ageUpTimer % 10 == 0)
						avatar.Visible = true;
					if (ageUpTimer % 10 == 5)
						avatar.Visible = false;
				}
				if (ageUpTimer == 120)
				{
					avatar.SetSim(0, UISim.Specials.None, MonoProtoFramework.NewSprites.NewSprite.Origins.BottomCenter);
					avatar.Visible = true;
				}
				if (ageUpTimer == 240)
				{
					ageUp = false;
				}
			}
			else if (mirror.Visible && !mirror.Animating && !accept.Visible)
			{
				// With a debugger attached, holding OemPlus sets the counter to 59, so the next
				// increment lands on a multiple of 60 and one year passes each frame.
				if (System.Diagnostics.Debugger.IsAttached && BaseGame.IsKeyDown(Keys.OemPlus))
					mirrorFrames = 59;
				mirrorFrames++;
				if (mirrorFrames > 0 && mirrorFrames % 60 == 0)
				{
					if (yearsToTake > 0)
					{
						yearsToTake--;
						GameStatePlayGame.saveData.PlayerData.tax.TakeOneTaxYear();
						countUpYears++;
						// Multiples of 120 play the tock sound and the other multiples of 60 play
						// the tick, so the two alternate.
						SoundManager.Play(mirrorFrames % 120 == 0 ? "LifeClockTock" : "LifeClockTick");
						label.Shake(0.5f, UIElementBase.ShakeModes.AffectsMe);
						label.SetText(StringCache.Get(startYears + countUpYears));

						if (startYears + countUpYears == ScriptSim_NPC.AdultChange)
							ageUp = true;
						// Stops at 50, matching the cap that DisplayMirror applies.
						if (startYears + countUpYears >= 50)
							yearsToTake = 0;
					}
					else
					{
						accept.AnimateIn(UIElementBase.AnimationTypes.Fade, callback: null);
					}
				}
			}
		}
		
		/// <summary>
		/// The first press comes from the invoice and opens the mirror; the second comes after
		/// counting and ends the screen.
		/// </summary>
		void Accept()
		{
			if (invoice.Visible)
				DisplayMirror();
			else
				End();
		}
			
		void DisplayMirror()
		{
			yearsToTake = GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount();
			
			// Each token pays one tax year at once and removes one item, e.g. 7 owed with discount
			// 3 leaves yearsToTake at 4.
			for (; discount > 0 && yearsToTake > 0; discount--, yearsToTake--)
			{
				GameStatePlayGame.saveData.PlayerData.tax.TakeOneTaxYear();
				GameStatePlayGame.player.Inventory.RemoveOneItemOfID(1170);
			}
				
			// Trims years so startYears + yearsToTake is at most 50, e.g. age 48 with 4 owed
			// leaves 2.
			for (; startYears + yearsToTake > 50; yearsToTake--);

			// The game year moves forward by the whole remainder here, before the mirror animates.
			// The mirror only counts the label and takes the matching tax years.
			GameStatePlayGame.saveData.PlayerProgress.TotalTax += yearsToTake;
			
			GameStatePlayGame.MoveYearForward(GameStatePlayGame.CURRENT_YEAR + yearsToTake);
			GameStatePlayGame.saveData.orphanage.UpdateChoices();
			GameStatePlayGame.saveData.UpdateShopAccounting();
			
			if (GameStatePlayGame.player.Age >= ScriptSim_NPC.AdultChange)
				GameStatePlayGame.SetPlayerCharacter(GameStatePlayGame.player.PlayerGender == Gender.Male ? 117 : 118);
												
			// If tokens or the age cap left nothing to count, the mirror is skipped entirely.
			if (yearsToTake > 0)
			{
				accept.SetText(TextManager.Get("UI_Continue"));
				accept.Visible = false;
				invoice.Visible = false;
				mirror.AnimateIn(UIElementBase.AnimationTypes.Fade, callback: null);
			}
			else
			{
				End();
			}
		}
		
		/// <summary>
		/// Hides the root before requesting the close.
		/// </summary>
		void End()
		{
			GameStatePlayGame.ReturnFromFairweather(true);
			Root.Visible = false;
			Manager.RequestCloseRoot();
		}
	}
}
