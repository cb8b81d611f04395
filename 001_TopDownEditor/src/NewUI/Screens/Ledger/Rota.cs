/*
 * Builds a weekly rota grid and lets the user paint values into it by pressing on one slot and
 * dragging to another. It works in one of two modes. In staff mode, shop workers are stamped into
 * time slots and saved through the shop. In orders mode, family orders are stamped into slots and
 * saved in the sim's saved order rota. A palette button (SelectableEmployee) sets the current
 * stamp through SetStamp. Downclick fixes the start slot and what will be written. Each Rota
 * Update rebuilds the selected rectangle up to the hovered slot, and Clicked writes the stamp into
 * every selected slot with a staggered delay that each RotaSlot counts down before showing its
 * icon. The nested classes read Rota's private drag state (dragging, InitialSlot, EndSlot, sim,
 * order) directly, and FloatingStamp draws the current stamp beside the cursor.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;
using System.Linq;

namespace TopDownEditor.NewUI.Screens.Ledger
{
	internal class Rota : UIElementBase
	{
		/// <summary>
		/// Chosen by which constructor runs; the nested classes check it to decide what a slot
		/// stores and shows.
		/// </summary>
		public enum Types
		{
			Staff,
			Orders
		}

		/// <summary>
		/// Adds two ledger pages and one staff-mode Rota: page1 holds the AM grid and the staff
		/// buttons, page2 the PM grid, and only page1 is registered as the tab's target.
		/// </summary>
		public static void AddToBook(UIBook book, Ledger ledger, Shop shop)
		{
			BookPage page1 = new BookPage(book, "UI_Books", "ledger_page");
			BookPage page2 = new BookPage(book, "UI_Books", "ledger_page");
			book.AddPage(page1);
			book.AddPage(page2);

			var rota = new Rota(page1, page2, shop);

			ledger.AddTab("UI/Ledger/Icons", "rota", page1);
		}

		Types type = Types.Staff;
		public UIFeature_Pressable Pressable { get; private set; }
		/// <summary>
		/// Employee currently chosen as the stamp in staff mode; Update resets it to the first
		/// worker when it is null or no longer in shop.Workers.
		/// </summary>
		private Employee sim = null;
		/// <summary>
		/// Corners of the drag rectangle: InitialSlot is fixed at press time, and EndSlot follows
		/// the hovered slot while the press is held.
		/// </summary>
		RotaSlot InitialSlot { get; set; }
		RotaSlot EndSlot { get; set; }
		/// <summary>
		/// Current order stamp in orders mode; null means no order is chosen, and pressing the same
		/// order button again sets it back to null.
		/// </summary>
		FamilyOrders_Orders.Orders? order = null;
		/// <summary>
		/// Value a release will write in staff mode, decided at press time; null means the drag
		/// erases.
		/// </summary>
		ScriptSimBase simToStamp;
		/// <summary>
		/// Same as simToStamp but for orders mode; null makes the drag an erase, which RotaSlot.Set
		/// turns into Relax.
		/// </summary>
		FamilyOrders_Orders.Orders? orderToStamp;
		BookPage page1;
		public bool ShowMood { get; set; }
		/// <summary>
		/// Indexed by mood change minus one, so a change of +2 picks "MoodUp2"; only magnitudes 1
		/// to 3 have a sprite.
		/// </summary>
		static readonly string[] MoodUpSprites = new string[]{ "MoodUp1", "MoodUp2", "MoodUp3" };
		static readonly string[] MoodDownSprites = new string[] { "MoodDown1", "MoodDown2", "MoodDown3" };
		/// <summary>
		/// True from a press on a slot until the release or the first frame the press is no longer
		/// held.
		/// </summary>
		bool dragging = false;
		Shop shop;
		FamilyOrders_Orders familyOrders;

		RotaGrid leftGrid;
		RotaGrid rightGrid;
		/// <summary>
		/// Every slot from both grids: 7 days times 8 time slots, doubled to Left and Right halves
		/// for a blacksmith shop.
		/// </summary>
		public List<RotaSlot> slots;
		/// <summary>
		/// Rebuilt each Update from the drag rectangle and consumed by Clicked on release.
		/// </summary>
		List<RotaSlot> selectedSlots;
		List<SelectableEmployee> employeesToChoose;
		List<SelectableEmployee> orderStampButtons; // just so we can disable the ones they don't have yet
		FloatingStamp floatingStamp;
		TickerLabel help;
		UISprite[] moodTotals;
		UILabel[] dayLabels;
		UILabel[] moodTotalLabels;

		public Rota(BookPage page1, BookPage page2, Shop shop) : base(page1, false)
		{
			type = Types.Staff;
			this.shop = shop;
			this.page1 = page1;

			// Listens on the whole book so a press anywhere counts; Update enables it only while a
			// RotaSlot is selected.
			Pressable = AddFeature(new UIFeature_Pressable(page1.Book, UIManagerBase.Actions.UI_Accept, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Active)) as UIFeature_Pressable;
			Pressable.DownClicked += Downclick;
			Pressable.Clicked += Clicked;

			// 4 * 7 * 2 = 56 Full slots; a blacksmith needs 112, and the list grows to fit.
			slots = new List<RotaSlot>(4 * 7 * 2);
			selectedSlots = new List<RotaSlot>(slots.Count);

			leftGrid = new RotaGrid(page1, this, false, TextManager.Get("UI_Ledger_Rota_AM"));
			rightGrid = new RotaGrid(page2, this, true, TextManager.Get("UI_Ledger_Rota_PM"));

			var label = new UILabel(page1, TextManager.Get("UI_Ledger_Rota_Staff"), new Point(16, 256));
			employeesToChoose = new List<SelectableEmployee>(4);
			// Four buttons, 34 px apart, to the right of the label; button i shows
			// shop.Workers[i], so i = 2 sits at 24 + label width + 68.
			for (int i = 0; i < 4; i++)
			{
				employeesToChoose.Add(new SelectableEmployee(page1, new Point(24 + label.RenderedWidth + i * 34, label.Offset.Y - 8), this, shop, i));
			}

			// Parented to Root so the stamp can follow the cursor anywhere on screen.
			floatingStamp = new FloatingStamp(Root, this);
		}

		public Rota(UIElementBase parent, FamilyOrders_Orders familyOrders, int offsetX, int offsetY, TickerLabel help = null) : base(parent, new Rectangle(offsetX, offsetY, 0, 0), false)
		{
			this.help = help;
			type = Types.Orders;
			Pressable = AddFeature(new UIFeature_Pressable(parent, UIManagerBase.Actions.UI_Accept, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Active)) as UIFeature_Pressable;
			Pressable.DownClicked += Downclick;
			Pressable.Clicked += Clicked;

			slots = new List<RotaSlot>(4 * 7 * 2);
			selectedSlots = new List<RotaSlot>(slots.Count);

			this.familyOrders = familyOrders;

			// Order matters: both grids create new moodTotals and moodTotalLabels arrays, but only
			// the one with a day column fills them. The left grid is built last so its filled
			// arrays are the ones kept, and Update indexes them.
			rightGrid = new RotaGrid(this, this, true, "", false);
			leftGrid = new RotaGrid(this, this, false, "", true);
			// Moves the PM grid to sit beside the AM grid, overlapping by 27 px: 251 - 27 = 224 px
			// to the right.
			rightGrid.Offset.X += leftGrid.Offset.Width - 27;
			employeesToChoose = new List<SelectableEmployee>(32);
			orderStampButtons = new List<SelectableEmployee>(32);

			int x = 0;
			int pointer = 1;
			// One button per child order, placed by key: key 3 gives x = 1 + 99 = 100.
			foreach (var item in FamilyOrders_Orders.ChildOrders) {
				x = pointer + (item.Key * 33);
				
				employeesToChoose.Add(new SelectableEmployee(parent, new Point(x, 233), (FamilyOrders_Orders.Orders)item.Key, this, familyOrders));
				orderStampButtons.Add(employeesToChoose.Last());
			}

			// The preset button is added last, so ChangedSim can reach it with Last().
			employeesToChoose.Add(new SelectableEmployee(parent, new Point(-pointer, 233), familyOrders).Align(Aligns.TopRight) as SelectableEmployee);

			floatingStamp = new FloatingStamp(Root, this);
		}

		public void SetTitles(string left, string right)
		{
			leftGrid.SetTitle(left);
			rightGrid.SetTitle(right);
		}

		/// <summary>
		/// Re-picking the same employee keeps it and skips the shake.
		/// </summary>
		public void SetStamp(Employee employee)
		{
			if (this.sim != employee) {
				this.sim = employee;
				floatingStamp.Shake();
			}
		}

		/// <summary>
		/// Acts as a toggle: picking the current order again clears the stamp, which hides the
		/// floating stamp.
		/// </summary>
		public void SetStamp(FamilyOrders_Orders.Orders order)
		{
			if (this.order != order) {
				this.order = order;
				floatingStamp.Shake();
			}
			else {
				this.order = null;
			}
		}

		/// <summary>
		/// Enables palette buttons by life stage and then reloads every slot from the sim's saved
		/// rota. Babies get every button disabled and children every button enabled. Adults first
		/// get their rota updated, lose a kid-only stamp, and have only the order buttons found in
		/// AdultOrders enabled, plus the preset button.
		/// </summary>
		public void ChangedSim(ScriptSimBase sim)
		{
			switch (sim.LifeStage) {
				case ScriptSimBase.LifeStages.Baby:
					foreach (var item in employeesToChoose) {
						item.Disabled = DisabledValues.BackgroundAndContents;
					}
				break;
				case ScriptSimBase.LifeStages.Child:
					foreach (var item in employeesToChoose) {
						item.Disabled = DisabledValues.Enabled;
					}
					break;
				default:
					familyOrders.Sim.saveData.orderRota.UpdateForAdult();
					if (order.HasValue) {
						if (order.Value == FamilyOrders_Orders.Orders.KidsSocialise || order.Value == FamilyOrders_Orders.Orders.KidsExplore || order.Value == FamilyOrders_Orders.Orders.KidsStudy) {
							order = null;
						}
					}
					employeesToChoose.Last().Disabled = DisabledValues.Enabled;

					foreach (var item in orderStampButtons) {
						item.Disabled = DisabledValues.BackgroundAndContents;
						foreach (var orderItem in FamilyOrders_Orders.AdultOrders) {
							if ((int)item.Order == orderItem.Key) {
								item.Disabled = DisabledValues.Enabled;
							}
						}
					}
				break;
			}

			// Silent stops the reload from playing the stamp shake and sound when the icons
			// change.
			for (int i = 0; i < slots.Count; i++) {
				slots[i].Set((FamilyOrders_Orders.Orders)familyOrders.Sim.saveData.orderRota.GetOrderForSlot(slots[i].Day, slots[i].TimeSlot), 0);
				slots[i].Silent = true;
			}
		}

		void Downclick()
		{
			// Staff drags need a chosen employee and an enabled page.
			if (type == Types.Staff && this.sim != null && page1.Disabled == DisabledValues.Enabled) {
				if (Root.SelectedElement is RotaSlot rotaSlot) {
					// Pressing on a slot that already holds the chosen employee turns the drag
					// into an erase.
					simToStamp = rotaSlot.CurrentSim == this.sim.LinkedNPC.UniqueID ? null : this.sim.LinkedNPC;
					InitialSlot = rotaSlot;
					EndSlot = rotaSlot;
					dragging = true;
					// Greys out slots of the other half type (Left or Right) so the drag stays in
					// the half it started in.
					foreach (var item in slots) {
						if (item.Type != InitialSlot.Type) {
							item.Disabled = DisabledValues.BackgroundOnly;
						}
					}
				}
			}

			if (type == Types.Orders && Parent.Visible) {
				if (Root.SelectedElement is RotaSlot orderSlot) {
					// For a non-adult, time slots 0 and 1 are fixed to Sleep, so pressing there
					// only shakes the slot and starts no drag.
					if (familyOrders.Sim.IsAdult() == false) {
						if (orderSlot.TimeSlot == 0 || orderSlot.TimeSlot == 1) {
							orderSlot.Shake(mode: ShakeModes.Sideways);
							return;
						}
					}
					// Pressing on a slot that already holds the current order turns the drag into
					// an erase.
					orderToStamp = orderSlot.CurrentOrder == order ? null : order;
					InitialSlot = orderSlot;
					EndSlot = orderSlot;
					dragging = true;

					foreach (var item in slots) {
						if (item.Type != InitialSlot.Type) {
							item.Disabled = DisabledValues.BackgroundOnly;
						}
					}
				}
			}
		}

		void Clicked()
		{
			// A release with no drag started, for example with no employee chosen, shows a hint
			// popup in staff mode only.
			if (dragging == false) {
				if (shop != null) {
						PopUpBoxPrefab.PopUpSimpleText("UI_Ledger_Rota_NoStaff");
				}
				return;
			}

			if (simToStamp == null && !orderToStamp.HasValue) {
				SoundManager.Play("UI_Erase", 0.2f);
			}

			// Non-erase stamps land one after another: the step is max(1, 5 - count / 10). With 12
			// slots selected the step is 4, giving delays 0, 4, 8 and so on; 50 or more slots give
			// a step of 1. Erases keep a delay of 0 so all slots clear together.
			int delay = 0;
			foreach (var item in selectedSlots) {
				if (item.Type == InitialSlot.Type) {
					if (type == Types.Staff)
						item.Set(simToStamp, delay);
					else
						item.Set(orderToStamp, delay);
					//now delete full from other half
					if (item.Type != RotaSlot.Types.Full) {
						// In a split cell, the same sim is removed from the opposite half of that
						// day and time so one worker can't fill both. When erasing, simToStamp is
						// null and the comparison never matches.
						var other = GetSlot(item.Day, item.TimeSlot, item.Type == RotaSlot.Types.Left ? RotaSlot.Types.Right : RotaSlot.Types.Left);
						if (other.CurrentSim == simToStamp?.UniqueID) {
							other.Set((ScriptSimBase)null, delay);
						}
					}

					if (simToStamp != null || orderToStamp.HasValue) {
						delay += Math.Max(1, 5 - (selectedSlots.Count / 10));
					}
				}
			}
			dragging = false;
		}

		/// <summary>
		/// Linear search over all slots; returns null when no slot has that day, time and type.
		/// </summary>
		RotaSlot GetSlot(int day, int timeSlot, RotaSlot.Types type)
		{
			foreach (var item in slots) {
				if (item.Day == day && item.TimeSlot == timeSlot && item.Type == type) {
					return item;
				}
			}
			return null;
		}

		protected override void DisabledUpdate()
		{
			floatingStamp.Visible = false;
		}

		protected override void Update()
		{
			// A press only counts while the selection is on a grid slot.
			Pressable.Enabled = Root.SelectedElement is RotaSlot;

			// Staff mode keeps the stamp pointing at a current worker, falling back to the first
			// one.
			if (shop != null) {
				if (!shop.Workers.Contains(sim)) {
					sim = null;
				}
				if (sim == null && shop.Workers.Count > 0) {
					sim = shop.Workers[0];
				}
				floatingStamp.SetSim(sim?.LinkedNPC);
			} else {
				floatingStamp.SetOrder(order);
			}

			selectedSlots.Clear();
			foreach (var item in slots) {
				item.SetSimColor(Color.White);
				item.SetDotColor(false);
				if (dragging == false) {
					foreach (var slot in slots) {
						slot.Disabled = DisabledValues.Enabled;
					}
				}
			}

			// While the press is held, selects every slot of the starting half type inside the
			// day-by-time rectangle. For example, a start at day 1, time 2 and an end at day 3,
			// time 0 cover days 1 to 3 and times 0 to 2, which is 9 slots. Erase drags tint them
			// red.
			if (Pressable.State == UIFeature_Pressable.States.Active && dragging) {
				int firstDay = Math.Min(InitialSlot.Day, EndSlot.Day);
				int lastDay = Math.Max(InitialSlot.Day, EndSlot.Day);
				int firstTimeSlot = Math.Min(InitialSlot.TimeSlot, EndSlot.TimeSlot);
				int lastTimeSlot = Math.Max(InitialSlot.TimeSlot, EndSlot.TimeSlot);

				for (int day = firstDay; day <= lastDay; day++) {
					for (int timeSlot = firstTimeSlot; timeSlot <= lastTimeSlot; timeSlot++) {
						var slot = GetSlot(day, timeSlot, InitialSlot.Type);
						if (simToStamp == null && !orderToStamp.HasValue) {
							slot.SetSimColor(Color.Red);
						}
						selectedSlots.Add(slot);
					}
				}

				Root.Cursor.Color = simToStamp == null && !orderToStamp.HasValue ? Color.Red : Color.White;

				// EndSlot is updated after the rectangle is built, so the selection follows the
				// hover one frame later.
				if (Root.SelectedElement is RotaSlot hoveredSlot) {
					EndSlot = hoveredSlot;
				}

				if (simToStamp != null || order.HasValue) {
					foreach (var item in selectedSlots) {
						item.SetDotColor(true);
					}
				}
			} else {
				// Any frame in which the press is not held ends the drag.
				dragging = false;
			}

			// Orders mode can swap the day numbers for each day's mood total. The total adds up
			// MoodChange for every saved order that day. The label shows its size, and the sign
			// picks the sprite: +2, -1 and -3 give -2, shown as "2" with MoodBigDown and the label
			// raised 4 px.
			if (type == Types.Orders) {
				for (int i = 0; i < 7; i++) {
					dayLabels[i].Visible = !ShowMood;
					moodTotals[i].Visible = ShowMood;
					if (ShowMood) {
						var orderSim = familyOrders.Sim;
						int total = 0;
						if (orderSim.saveData.orderRota?.orders != null) {
							NPCOrderSlots daySlots = orderSim.saveData.orderRota.orders[i];
							foreach (int slotOrder in daySlots.Slots) {
								var dayOrder = (FamilyOrders_Orders.Orders)slotOrder;
								if (FamilyOrders_Orders.OrderEffects.ContainsKey(dayOrder)) {
									total += FamilyOrders_Orders.OrderEffects[dayOrder].MoodChange;
								}
							}
						}
						moodTotalLabels[i].SetText(StringCache.Get(Math.Abs(total)));
						if (total >= 0) {
							moodTotals[i].SetSprite("UI/FamilyOrders", "MoodBigUp");
							moodTotalLabels[i].Offset.Y = moodTotalLabels[i].OriginalOffset.Y;
						} else {
							moodTotals[i].SetSprite("UI/FamilyOrders", "MoodBigDown");
							moodTotalLabels[i].Offset.Y = moodTotalLabels[i].OriginalOffset.Y - 4;
						}
					}
				}
			}
		}

		/// <summary>
		/// One half of the week, AM or PM: 7 rows 28 px tall and 4 time columns 56 px wide, with
		/// the slots added to the owning Rota's list.
		/// </summary>
		private class RotaGrid : UIElementBase
		{
			UILabel titleLabel;

			public RotaGrid(UIElementBase parent, Rota rota, bool pm, string title, bool includeDayColumn = true) : base(parent, new Rectangle(9, 44, 251, 198), false)
			{
				titleLabel = (new UILabel(this, title, new Point(0, -32), UILabel.TextHAlignments.Center)).Align(Aligns.Top) as UILabel;

				if (includeDayColumn)
					new UILabel(this, TextManager.Get("UI_Day"), new Point(0, -16));
				new UILabel(this, TextManager.Get(pm ? "UI_Ledger_Rota_TimeE" : "UI_Ledger_Rota_TimeA"), new Point(54, -16), UILabel.TextHAlignments.Center);
				new UILabel(this, TextManager.Get(pm ? "UI_Ledger_Rota_TimeF" : "UI_Ledger_Rota_TimeB"), new Point(110, -16), UILabel.TextHAlignments.Center);
				new UILabel(this, TextManager.Get(pm ? "UI_Ledger_Rota_TimeG" : "UI_Ledger_Rota_TimeC"), new Point(166, -16), UILabel.TextHAlignments.Center);
				new UILabel(this, TextManager.Get(pm ? "UI_Ledger_Rota_TimeH" : "UI_Ledger_Rota_TimeD"), new Point(222, -16), UILabel.TextHAlignments.Center);

				if (rota.type == Types.Orders) {
					rota.moodTotals = new UISprite[7];
					rota.moodTotalLabels = new UILabel[7];
				}

				if (includeDayColumn)
					rota.dayLabels = new UILabel[7];
				for (int i = 0; i < 7; i++)
				{
					// The first and last rows use end-cap sprites, and the rows between use the
					// middle one.
					var backSprite = new UISprite(this, "UI/Ledger", i == 0 ? "rota_top" : i < 6 ? "rota_middle" : "rota_bottom", new Point(0, i * 28));
					if (includeDayColumn)
						rota.dayLabels[i] = new UILabel(this, StringCache.Get(i + 1), new Point(11, 7 + i * 28), UILabel.TextHAlignments.Center);

					// Column j becomes TimeSlot j for AM and j + 4 for PM, so the two grids
					// together cover time slots 0 to 7.
					for (int j = 0; j < 4; j++)
					{
						// A blacksmith shop gets two 28 px half slots per cell; in orders mode
						// shop is null, so every slot is Full.
						if (rota.shop?.typeOfShop == ShopType.Blacksmith) {
							rota.slots.Add(new RotaSlot(this, new Point(26 + j * 56, 1 + i * 28), RotaSlot.Types.Left, rota, i, j + (pm ? 4 : 0)));
							rota.slots.Add(new RotaSlot(this, new Point(26 + j * 56, 1 + i * 28), RotaSlot.Types.Right, rota, i, j + (pm ? 4 : 0)));
						} else {
							rota.slots.Add(new RotaSlot(this, new Point(26 + j * 56, 1 + i * 28), RotaSlot.Types.Full, rota, i, j + (pm ? 4 : 0)));
						}

						if (rota.type == Types.Orders) {
							// Loads the saved order into the slot just added, with no delay.
							rota.slots[rota.slots.Count - 1].Set((FamilyOrders_Orders.Orders)rota.familyOrders.Sim.saveData.orderRota.GetOrderForSlot(i, pm ? 4 + j : j), 0);
						}
					}
					if (includeDayColumn && rota.type == Types.Orders) {
						// The mood badge sits on the row background, where the day label is drawn.
						rota.moodTotals[i] = new UISprite(backSprite, "UI/FamilyOrders", "MoodBigUp", new Point(5, 6));
						rota.moodTotalLabels[i] = (new UILabel(rota.moodTotals[i], "1", new Point(0, 4), UILabel.TextHAlignments.Center) {
							Font = TextStyleEnum.Calendar
						}).Align(Aligns.Center) as UILabel;
					}
				}
			}

			public void SetTitle(string title)
			{
				titleLabel.SetText(title);
			}
		}

		/// <summary>
		/// One cell of the grid. In staff mode it shows the avatar of the assigned sim, stored in
		/// the shop; in orders mode it shows an order icon, stored in the sim's order rota. A stamp
		/// is saved at once, but the icon changes only when delay, which drops by one each Update,
		/// reaches zero.
		/// </summary>
		public class RotaSlot : UIElementBase
		{
			public enum Types
			{
				Full,
				Left,
				Right
			}

			public int Day { get; private set; }
			public int TimeSlot { get; private set; }
			public Types Type { get; private set; }

			public bool Silent
			{
				get { return silent; }
				set { silent = value; }
			}

			/// <summary>
			/// Reads the id shown by uiSim, which Update changes only once the delay has run out.
			/// </summary>
			public int CurrentSim => uiSim.SimId;

			public FamilyOrders_Orders.Orders? CurrentOrder => order;

			Rota rota;
			UISprite dot;
			ScriptSimBase sim;
			UIElementBase iconHolder;
			FamilyOrders_Orders.Orders? order;
			UISim uiSim;
			UISprite orderSprite;
			UISprite moodSprite;
			private int delay;
			private int lastUpdateFrame;
			private bool silent;
			private bool wasDisabled;


			/// <summary>
			/// A Right half is moved 28 px right; Full slots are 56 px wide and halves 28 px.
			/// </summary>
			public RotaSlot(UIElementBase parent, Point position, Types type, Rota rota, int day, int timeSlot) : base(parent, new Rectangle(position.X + (type == Types.Right ? 28 : 0), position.Y, type == Types.Full ? 56 : 28, 28))
			{
				Type = type;
				this.rota = rota;
				Day = day;
				TimeSlot = timeSlot;
				dot = (new UISprite(this, "UI/Ledger", "rota_dot", Point.Zero)).Align(Aligns.Center) as UISprite;
				iconHolder = new UIEmpty(this, Point.Zero);
				
				if (rota.type == Rota.Types.Staff) {
					RefreshFromData();
				} else {
					orderSprite = new UISprite(iconHolder, "UI/FamilyOrders/Orders", FamilyOrders_Orders.OrderIcons[FamilyOrders_Orders.Orders.CareForPets], new Point(14, 1)) { Visible = false };
					moodSprite = (new UISprite(this, "UI/FamilyOrders", "MoodUp3", new Point(-3, 3))).Align(Aligns.TopRight) as UISprite;
				}

				BlockScrolling(Directions.Right, () => Scroll(new Vector2(1, 0)));
				BlockScrolling(Directions.Left, () => Scroll(new Vector2(-1, 0)));
				BlockScrolling(Directions.Up, () => Scroll(new Vector2(0, -1)));
				// Every direction gets custom navigation except down from the last day, day 6.
				if (day < 6) {
					BlockScrolling(Directions.Down, () => Scroll(new Vector2(0, 1)));
				}


			}

			/// <summary>
			/// Staff mode only: reloads the slot from the shop's saved id, where 0 means empty and
			/// a missing or dead sim counts as empty. It is marked silent so the reload plays no
			/// stamp effect.
			/// </summary>
			public void RefreshFromData()
			{
				if (rota.type == Rota.Types.Staff) {
					if (uiSim == null) {
						uiSim = new UISim(iconHolder, -1, new Point(Type == Types.Full ? 15 : 1, 2), true);
					}
					silent = true;
					if (rota.shop.GetSimForSlot(this.Type, this.Day, this.TimeSlot) != 0 && SimManager.PermanentSimLookup.ContainsKey(rota.shop.GetSimForSlot(this.Type, this.Day, this.TimeSlot)) && !SimManager.PermanentSimLookup[rota.shop.GetSimForSlot(this.Type, this.Day, this.TimeSlot)].Dead)
						Set(SimManager.PermanentSimLookup[rota.shop.GetSimForSlot(this.Type, this.Day, this.TimeSlot)], 0);
					else
						Set((ScriptSimBase)null, 0);
				}
			}

			public void SetDotColor(bool green)
			{
				dot.SetSprite("UI/Ledger", green ? "rota_dot_green" : "rota_dot");
			}

			public void SetSimColor(Color color)
			{
				iconHolder.LockCustomColor = color;
			}

			/// <summary>
			/// Saves to the shop immediately; the avatar follows after the delay, and a null sim is
			/// stored as id 0.
			/// </summary>
			public void Set(ScriptSimBase sim, int delay)
			{
				this.sim = sim;
				this.delay = delay;
				rota.shop.SetSimForSlot(Type, Day, TimeSlot, sim?.UniqueID ?? 0);
			}

			/// <summary>
			/// For a non-adult, time slots 0 and 1 are forced to Sleep with no delay. A null order
			/// becomes Relax, so the slot always holds and saves an order after this call.
			/// </summary>
			public void Set(FamilyOrders_Orders.Orders? order, int delay)
			{
				if (rota.type == Rota.Types.Orders && rota.familyOrders.Sim.IsAdult() == false) {
					if (TimeSlot == 0 || TimeSlot == 1) {
						order = FamilyOrders_Orders.Orders.Sleep;
						delay = 0;
					}
				}
				if (order == null)
					order = FamilyOrders_Orders.Orders.Relax;
				this.order = order;
				this.delay = delay;
				
				if (order != null) {
					rota.familyOrders.Sim.saveData.orderRota.SetOrderForSlot(Day, TimeSlot, (int)order);

				}
			}

			protected override void DisabledUpdate()
			{
				wasDisabled = true;
			}

			protected override void Update()
			{
				// If a frame was skipped, for example while hidden, the slot reloads from data so
				// changes made elsewhere show up: last frame 100 and current frame 102 trigger a
				// refresh.
				if (lastUpdateFrame < Root.Frames - 1) {
					RefreshFromData();
					wasDisabled = false;
				}
				lastUpdateFrame = Root.Frames;


				// A filled slot hides its icon until its delay runs out; an empty one keeps the
				// old icon while the delay is pending or the icon is shaking.
				if (sim != null || order != null) {
					iconHolder.Visible = delay <= 0;
				} else {
					iconHolder.Visible = delay > 0 || iconHolder.Shaking;
				}

				if (IsSelfSelected) {
					if (order == null)
						rota.help?.SetText("", true);
					else {
						string key = $"UI_FamilyLedger_Orders_{order}_Desc";
						// Every cooking variant, such as CookForSale_Pie, shares one description
						// key.
						if (key.Contains("UI_FamilyLedger_Orders_CookForSale") && key.Contains("Desc")) {
							key = "UI_FamilyLedger_Orders_CookForSale_Desc";
						}
						rota.help?.SetText(TextManager.Get(key), true);
					}
					
				}

				// The frame the stamp lands: erasures shake the old icon, and new sims or icons
				// are swapped in with a shake and sound. The effect is skipped when silent or
				// within the first 5 frames.
				if (delay == 0) {
					if (uiSim?.SimId >= 0 && sim == null) {
						iconHolder.Shake(mode: ShakeModes.Sideways);
					}

					if (orderSprite?.OwnVisibleProperty == true && order == null) {
						iconHolder.Shake(mode: ShakeModes.Sideways);
					}

					if (sim != null &&uiSim.SimId != sim?.UniqueID) {
						uiSim.SetSim(sim);
						if (Root.Frames > 5 && silent == false) {
							Shake(0.5f);
							SoundManager.Play("UI_StampLight", 0.5f);
						}
					}

					if (order.HasValue) {
						string sprite = FamilyOrders_Orders.OrderIcons[order.Value];
						if (orderSprite.Sprite.SpriteFrame.Name != sprite) {
							orderSprite.SetSprite("UI/FamilyOrders/Orders", sprite);
							if (Root.Frames > 5 && silent == false) {
								Shake(0.5f);
								SoundManager.Play("UI_StampLight", 0.5f);
							}
						}
						orderSprite.Visible = true;
					}
					silent = false;
				}

				// After an erase, the avatar or icon is cleared only once the shake has finished.
				if (delay < 0) {
					if (rota.type == Rota.Types.Staff && sim == null && !iconHolder.Shaking && uiSim.SimId >= 0) {
						uiSim.SetSim((ScriptSimBase)null);
					}

					if (rota.type == Rota.Types.Orders && order == null && !iconHolder.Shaking && orderSprite.OwnVisibleProperty) {
						orderSprite.SetSprite("Pixel", "Pixel");
						orderSprite.Visible = false;
					}
					silent = false;
				}

				// The counter keeps falling past zero, so the delay-zero effects play once per
				// stamp.
				delay--;

				ShowCursorForMouse = rota.Pressable.State == UIFeature_Pressable.States.Active;

				if (rota.type == Rota.Types.Orders) {
					// Mood changes of +1 to +3 and -1 to -3 map to sprites; a change of 0 or an
					// order with no effect hides the badge.
					if (rota.ShowMood && order != null && FamilyOrders_Orders.OrderEffects.ContainsKey(order.Value)) {
						moodSprite.Visible = true;
						var effect = FamilyOrders_Orders.OrderEffects[order.Value];
						if (effect.MoodChange > 0) {
							moodSprite.SetSprite("UI/FamilyOrders", MoodUpSprites[effect.MoodChange - 1]);
						} else if (effect.MoodChange < 0) {
							moodSprite.SetSprite("UI/FamilyOrders", MoodDownSprites[-effect.MoodChange - 1]);
						} else {
							moodSprite.Visible = false;
						}
					} else {
						moodSprite.Visible = false;
					}
				}
			}

			/// <summary>
			/// Moves the selection to the slot nearest a point away from this slot's centre: 32 px
			/// across or 28 px down. Crossing between grids uses larger steps: from slot 3 going
			/// right the step is 80 px, and from slot 4 going left it is 70 px.
			/// </summary>
			private void Scroll(Vector2 direction)
			{
				int offset = 32;
				if (TimeSlot == 3 && direction.X > 0)
					offset = 80;
				if (TimeSlot == 4 && direction.X < 0)
					offset = 70;
				Root.SelectItemClosestTo(Position.Center + (direction * new Vector2(offset, 28)).ToPoint());
			}

			public override void PositionCursor(UIFeature_Cursor cursor)
			{
				// During a drag, the cursor spans the bounding box of the start and end slots.
				if (rota.dragging && rota.Pressable.State == UIFeature_Pressable.States.Active) {
					int left = System.Math.Min(rota.InitialSlot.Position.X, rota.EndSlot.Position.X);
					int right = System.Math.Max(rota.InitialSlot.Position.Right, rota.EndSlot.Position.Right);
					int top = System.Math.Min(rota.InitialSlot.Position.Y, rota.EndSlot.Position.Y);
					int bottom = System.Math.Max(rota.InitialSlot.Position.Bottom, rota.EndSlot.Position.Bottom);

					cursor.SetCursor(new Rectangle(left, top, right - left, bottom - top));
				} else {
					base.PositionCursor(cursor);
				}
			}
		}

		/// <summary>
		/// A palette button that sets the current stamp: a shop worker by index, one order, or the
		/// preset picker.
		/// </summary>
		private class SelectableEmployee : UIElementBase
		{
			public enum Types
			{
				Staff,
				Order,
				Preset
			}

			Types type = Types.Staff;
			UISim sim;
			Employee employee;
			Shop shop;
			Rota rota;
			UISprite backSprite;
			UISprite orderIcon;
			string orderIconSprite;
			string orderIconGreySprite;
			UIFeature_Pressable pressable;

			public FamilyOrders_Orders.Orders Order { get; private set; }
			public List<FamilyOrders_Orders.Orders> ordersForIcon = null;
			FamilyOrders_Orders familyOrders;
			int index = 0;

			/// <summary>
			/// Index i shows shop.Workers[i] and hides itself when there are fewer workers.
			/// </summary>
			public SelectableEmployee(UIElementBase parent, Point offset, Rota rota, Shop shop, int index) : base(parent, new Rectangle(offset.X, offset.Y, 32, 32))
			{
				this.shop = shop;
				this.rota = rota;
				this.index = index;

				type = Types.Staff;

				pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.UI_Accept, null, UIFeature_Pressable.MouseClicks.Left)) as UIFeature_Pressable;
				pressable.DownClicked += Clicked;

				backSprite = new UISprite(this, "UI/Ledger", "avatar_box", Point.Zero);
				sim = new UISim(backSprite, 0, new Point(4), true);
			}

			public SelectableEmployee(UIElementBase parent, Point offset, FamilyOrders_Orders.Orders order, Rota rota, FamilyOrders_Orders familyOrders) : base(parent, new Rectangle(offset.X, offset.Y, 32, 32))
			{
				this.Order = order;
				this.rota = rota;
				this.familyOrders = familyOrders;

				type = Types.Order;

				pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.UI_Accept, null, UIFeature_Pressable.MouseClicks.Left)) as UIFeature_Pressable;
				pressable.DownClicked += Clicked;

				backSprite = new UISprite(this, "UI/Ledger", "order_box", Point.Zero);
				orderIcon = new UISprite(backSprite, "UI/FamilyOrders/Orders", FamilyOrders_Orders.OrderIcons[order], new Point(3));
				orderIconSprite = FamilyOrders_Orders.OrderIcons[order];
				orderIconGreySprite = $"{FamilyOrders_Orders.OrderIcons[order]}_grey";
				new Tooltip(this, TextManager.Get($"UI_FamilyLedger_Orders_{order}"));

				// Selecting the button shows that order's description in the help ticker.
				Selected += delegate
				{
					rota.help?.SetText(TextManager.Get($"UI_FamilyLedger_Orders_{order}_Desc"), true);
				};
			}

			public SelectableEmployee(UIElementBase parent, Point offset, FamilyOrders_Orders familyOrders) : base(parent, new Rectangle(offset.X, offset.Y, 32, 32))
			{
				type = Types.Preset;

				this.familyOrders = familyOrders;

				pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.UI_Accept, null, UIFeature_Pressable.MouseClicks.Left)) as UIFeature_Pressable;
				pressable.DownClicked += Clicked;

				backSprite = new UISprite(this, "UI/Ledger", "order_box", Point.Zero);
				orderIcon = new UISprite(backSprite, "UI/FamilyOrders/Orders", "Presets", new Point(3));
				new Tooltip(this, TextManager.Get("UI_FamilyLedger_Orders_Presets"));
			}

			void Clicked()
			{
				switch (type) {
					case Types.Preset:
						Dictionary<int, string> presets;
						// Age below AdultChange offers kid presets; otherwise adult presets. The
						// chosen preset is applied through familyOrders.
						if (familyOrders.Sim.GetCurrentAge() < ScriptSim_NPC.AdultChange)
							presets = FamilyOrders_Orders.KidPresets;
						else
							presets = FamilyOrders_Orders.AdultPresets;
						familyOrders.OpenQuestionBox(presets, new Action<int>((int choice) => {
							familyOrders.ApplyPreset(choice);
						}));
						break;
					case Types.Staff:
						rota.SetStamp(employee);
						break;
					case Types.Order:
						// Cooking asks which dish to cook and stamps the chosen order instead of
						// the generic one.
						if (Order == FamilyOrders_Orders.Orders.CookForSale) {
							familyOrders.OpenQuestionBox(FamilyOrders_Orders.CookingTypes, new Action<int>((int choice) => {
								rota.SetStamp((FamilyOrders_Orders.Orders)choice);
							}));
						} else {
							rota.SetStamp(Order);
						}

						// Lists the orders that light this button, so the cooking button stays lit
						// while any cooking variant is the stamp.
						ordersForIcon = new List<FamilyOrders_Orders.Orders>() { Order };

						if (Order == FamilyOrders_Orders.Orders.CookForSale) {
							ordersForIcon.Add(FamilyOrders_Orders.Orders.CookForSale_Bread);
							ordersForIcon.Add(FamilyOrders_Orders.Orders.CookForSale_Jam);
							ordersForIcon.Add(FamilyOrders_Orders.Orders.CookForSale_Pie);
							ordersForIcon.Add(FamilyOrders_Orders.Orders.CookForSale_Pudding);
							ordersForIcon.Add(FamilyOrders_Orders.Orders.CookForSale_Sandwich);
							ordersForIcon.Add(FamilyOrders_Orders.Orders.CookForSale_Soup);
							ordersForIcon.Add(FamilyOrders_Orders.Orders.CookForSale_Stew);
						}

						break;
				}
			}

			protected override void DisabledUpdate()
			{
				CheckEmployee();
			}

			protected override void Update()
			{
				// Pressed buttons sink 1 px; otherwise the button sinks when it holds the current
				// stamp, and order icons turn grey when they don't.
				CheckEmployee();

				switch (pressable.State) {
					case UIFeature_Pressable.States.Active:
						backSprite.Offset.Y = 1;
						if (type == Types.Order) {
							orderIcon.SetSprite("UI/FamilyOrders/Orders", orderIconSprite);
						}
						return;
					}

				switch (type) {
					case Types.Staff:
						backSprite.Offset.Y = employee != null && employee == rota.sim ? 1 : 0;
						return;
					case Types.Order:
						var has = rota.order.HasValue && ordersForIcon?.Contains(rota.order.Value) == true; // has a value, and the value is one of the options
						backSprite.Offset.Y = has ? 1 : 0;
						orderIcon.SetSprite("UI/FamilyOrders/Orders", has ? orderIconSprite : orderIconGreySprite);
						return;
					case Types.Preset:
						backSprite.Offset.Y = 0;
						return;

				}
			}

			/// <summary>
			/// Also runs while disabled so a button comes back once a worker fills its index;
			/// without a worker it is hidden and disabled.
			/// </summary>
			private void CheckEmployee()
			{
				if (shop != null) {
					if (shop.Workers.Count > index) {
						employee = shop.Workers[index];
					} else {
						employee = null;
					}

					sim.SetSim(employee?.LinkedNPC);
					Visible = employee != null;
					Disabled = employee != null ? DisabledValues.Enabled : DisabledValues.BackgroundAndContents;
				}
			}
		}

		/// <summary>
		/// Draws the current stamp beside the cursor: 8 px below and right of the mouse, or 8 px
		/// inside the cursor's bottom-right corner. It bobs up and down by 2 px over about 63
		/// frames.
		/// </summary>
		class FloatingStamp : UIElementBase
		{
			Rota rota;
			UISim sim;
			UISprite orderSprite;
			FamilyOrders_Orders.Orders? order;
			Point floatingStampPosition;

			public FloatingStamp(UIElementBase parent, Rota rota) : base(parent, new Rectangle(0, 0, 0, 0), false)
			{
				this.rota = rota;
				if (rota.type == Types.Staff) {
					sim = new UISim(this, 0, Point.Zero, true, UISim.Types.Avatar, UISim.Outlines.Full);
				} else {
					orderSprite = new UISprite(this, "Pixel", "Pixel");
					orderSprite.Visible = false;
				}
			}

			/// <summary>
			/// Only usable in staff mode, where the avatar is created.
			/// </summary>
			public void SetSim(ScriptSimBase sim)
			{
				this.sim.SetSim(sim);
			}

			public void SetOrder(FamilyOrders_Orders.Orders? order)
			{
				this.order = order;
				if (order.HasValue)
					orderSprite.SetSprite("UI/FamilyOrders/Orders", FamilyOrders_Orders.OrderIcons[(FamilyOrders_Orders.Orders)order]);
				orderSprite.Visible = order.HasValue;
			}

			protected override void DisabledUpdate()
			{
				Visible = false;
			}

			protected override void Update()
			{
				if (Manager.UsingMouse) {
					floatingStampPosition = Root.MousePosition + new Point(8, 8);
				} else {
					floatingStampPosition = new Point(Root.Cursor.Rect.Right, Root.Cursor.Rect.Bottom) + new Point(-8, -8);
				}
				Offset.Location = floatingStampPosition + new Point(0, (int)Math.Round(Math.Sin(Root.Frames / 10f) * 2));

				// Shows only while a stamp is chosen, and hides during a drag that erases.
				if (rota.type == Types.Staff)
					Visible = rota.Visible && rota.sim != null && (rota.dragging == false || rota.simToStamp != null);
				else
					Visible = rota.Visible && rota.order.HasValue && (rota.dragging == false || rota.orderToStamp.HasValue);
				
			}
		}
	}
}
