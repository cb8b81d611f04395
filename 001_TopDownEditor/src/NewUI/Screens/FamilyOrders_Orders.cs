/*
 * Builds the family-orders page of the ledger: a rota of order slots for the sim whose side tab is
 * selected, plus static tables of icon names, preset schedules, and per-order energy, mood, stat
 * and XP effects. A static constructor sorts the Orders and PresetNames enums by name prefix into
 * int-keyed name lists for adults, children and cooking variants. Update watches the side tabs
 * and, when the selected key changes, looks the sim up again and tells the Rota. OpenQuestionBox
 * shows a two-column button popup over any such int-keyed list and hands the picked key to a
 * callback, a shape that ApplyPreset fits by taking a preset's int value.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Screens.Ledger;

namespace TopDownEditor.NewUI.Screens
{
	class FamilyOrders_Orders : UIElementBase
	{
		public const string ORDER_ICONS_GROUP = "UI/FamilyOrders/Orders";
		/// <summary>
		/// Every CookForSale dish variant maps to the plain CookForSale icon name, so all dish
		/// kinds share one icon.
		/// </summary>
		public static readonly Dictionary<Orders, string> OrderIcons = new Dictionary<Orders, string>()
		{
			{Orders.CareForPets, "CareForPets" },
			{Orders.CollectHoney, "CollectHoney" },
			{Orders.CookForFamily, "CookForFamily" },
			{Orders.CookForSale, "CookForSale" },
			{Orders.MealBreak, "MealBreak" },
			{Orders.Farm, "Farm" },
			{Orders.Garden, "Garden" },
			{Orders.MakeOffering, "MakeOffering" },
			{Orders.MilkCow, "MilkCow" },
			{Orders.Relax, "Relax" },
			{Orders.Sleep, "Sleep" },
			{Orders.KidsExplore, "KidsExplore" },
			{Orders.KidsSocialise, "KidsSocialise" },
			{Orders.KidsStudy, "KidsStudy" },
			{Orders.CookForSale_Bread, "CookForSale" },
			{Orders.CookForSale_Jam, "CookForSale" },
			{Orders.CookForSale_Pie, "CookForSale" },
			{Orders.CookForSale_Pudding, "CookForSale" },
			{Orders.CookForSale_Sandwich, "CookForSale" },
			{Orders.CookForSale_Soup, "CookForSale" },
			{Orders.CookForSale_Stew, "CookForSale" },
		};

		/// <summary>
		/// Each preset lists exactly eight orders, one per time slot. ApplyPreset reads them both
		/// by slot index and by each slot's TimeSlot, so a shorter array would throw
		/// IndexOutOfRangeException.
		/// </summary>
		public static readonly Dictionary<PresetNames, Orders[]> Presets = new Dictionary<PresetNames, Orders[]>()
		{
			{PresetNames.Carefree, new [] { Orders.Sleep, Orders.Relax, Orders.Relax, Orders.MealBreak, Orders.Relax, Orders.Relax, Orders.Sleep, Orders.Sleep } },
			{PresetNames.AdultChef, new[] { Orders.Sleep, Orders.Sleep, Orders.CookForFamily, Orders.CookForSale, Orders.Relax, Orders.CookForSale, Orders.Farm, Orders.Relax } },
			{PresetNames.KidsChef, new[] { Orders.Sleep, Orders.Sleep, Orders.CookForFamily, Orders.CookForSale, Orders.Relax, Orders.CookForSale, Orders.Relax, Orders.Sleep } },
			{PresetNames.AdultFarmer, new[] { Orders.Sleep, Orders.Sleep, Orders.MilkCow, Orders.MealBreak, Orders.Farm, Orders.Farm, Orders.Farm, Orders.Relax } },
			{PresetNames.KidsFarmer, new[] { Orders.Sleep, Orders.Sleep, Orders.MilkCow, Orders.MealBreak, Orders.Farm, Orders.Farm, Orders.Relax, Orders.Sleep } },
			{PresetNames.AdultGardener, new[] { Orders.Sleep, Orders.Sleep, Orders.Garden, Orders.MealBreak, Orders.Garden, Orders.Garden, Orders.Relax, Orders.Relax } },
			{PresetNames.KidsGardener, new[] { Orders.Sleep, Orders.Sleep, Orders.Garden, Orders.MealBreak, Orders.Garden, Orders.Garden, Orders.Relax, Orders.Sleep } },
			{PresetNames.AdultHomemaker, new[] { Orders.Sleep, Orders.Sleep, Orders.CookForFamily, Orders.MakeOffering, Orders.CollectHoney, Orders.Relax, Orders.CareForPets, Orders.Relax } },
			{PresetNames.KidsHomemaker, new[] { Orders.Sleep, Orders.Sleep, Orders.CookForFamily, Orders.MakeOffering, Orders.CollectHoney, Orders.Relax, Orders.CareForPets, Orders.Sleep } },
			{PresetNames.AdultPetPal, new[] { Orders.Sleep, Orders.Sleep, Orders.CareForPets, Orders.MealBreak, Orders.MilkCow, Orders.CareForPets, Orders.CollectHoney, Orders.Relax } },
			{PresetNames.KidsPetPal, new[] { Orders.Sleep, Orders.Sleep, Orders.CareForPets, Orders.MealBreak, Orders.MilkCow, Orders.CareForPets, Orders.CollectHoney, Orders.Sleep } },
			{PresetNames.KidsAcademic, new[] { Orders.Sleep, Orders.Sleep, Orders.KidsStudy, Orders.KidsStudy, Orders.MealBreak, Orders.KidsStudy, Orders.Relax, Orders.Sleep } },
			{PresetNames.KidsAventurer, new[] { Orders.Sleep, Orders.Sleep, Orders.KidsExplore, Orders.MealBreak, Orders.KidsExplore, Orders.KidsExplore, Orders.Relax, Orders.Sleep } }
		};

		/// <summary>
		/// This is declared above OrderEffects because static field initializers run in textual
		/// order; placed below it, the table would take the field before it is set. All eight
		/// cooking orders share this one value and leave AffectedStats and XPGain at their
		/// defaults.
		/// </summary>
		static OrderEffect CookForSaleEffect = new OrderEffect() { EnergyChange = -1, MoodChange = -1 };
		/// <summary>
		/// Only Relax (+5 energy, +3 mood) and Sleep (+10, +1) restore energy; every other order
		/// costs 1 energy. Mood rises by 2 for CookForFamily, MealBreak and MakeOffering. XPGain is
		/// nonzero only where AffectedStats lists stats.
		/// </summary>
		public static readonly Dictionary<Orders, OrderEffect> OrderEffects = new Dictionary<Orders, OrderEffect>()
		{
			{Orders.CareForPets, new OrderEffect() { EnergyChange = -1, MoodChange = -1, AffectedStats = null, XPGain = 0 }},
			{Orders.CollectHoney, new OrderEffect() { EnergyChange = -1, MoodChange = -1, AffectedStats = new List<StatType>() { StatType.ACCURACY }, XPGain = 2 }},
			{Orders.CookForFamily, new OrderEffect() { EnergyChange = -1, MoodChange = 2, AffectedStats = null, XPGain = 0 }},
			{Orders.CookForSale, CookForSaleEffect},
			{Orders.CookForSale_Bread, CookForSaleEffect},
			{Orders.CookForSale_Jam, CookForSaleEffect},
			{Orders.CookForSale_Pie, CookForSaleEffect},
			{Orders.CookForSale_Pudding, CookForSaleEffect},
			{Orders.CookForSale_Sandwich, CookForSaleEffect},
			{Orders.CookForSale_Soup, CookForSaleEffect},
			{Orders.CookForSale_Stew, CookForSaleEffect},
			{Orders.MealBreak, new OrderEffect() { EnergyChange = -1, MoodChange = 2, AffectedStats = null, XPGain = 0 }},
			{Orders.Farm, new OrderEffect() { EnergyChange = -1, MoodChange = -1, AffectedStats = new List<StatType>() { StatType.STAMINA }, XPGain = 2 }},
			{Orders.Garden, new OrderEffect() { EnergyChange = -1, MoodChange = -1, AffectedStats = new List<StatType>() { StatType.STAMINA, StatType.ACCURACY }, XPGain = 1 }},
			{Orders.MakeOffering, new OrderEffect() { EnergyChange = -1, MoodChange = 2, AffectedStats = null, XPGain = 0 }},
			{Orders.MilkCow, new OrderEffect() { EnergyChange = -1, MoodChange = -1, AffectedStats = new List<StatType>() { StatType.ACCURACY }, XPGain = 1 }},
			{Orders.Relax, new OrderEffect() { EnergyChange = 5, MoodChange = 3, AffectedStats = null, XPGain = 0 }},
			{Orders.Sleep, new OrderEffect() { EnergyChange = 10, MoodChange = 1, AffectedStats = null, XPGain = 0 }},
			{Orders.KidsExplore, new OrderEffect() { EnergyChange = -1, MoodChange = -1, AffectedStats = new List<StatType>() { StatType.CONSTITUTION, StatType.SPEED }, XPGain = 1 }},
			{Orders.KidsSocialise, new OrderEffect() { EnergyChange = -1, MoodChange = -1, AffectedStats = new List<StatType>() { StatType.CHARM }, XPGain = 2 }},
			{Orders.KidsStudy, new OrderEffect() { EnergyChange = -1, MoodChange = -1, AffectedStats = new List<StatType>() { StatType.INTELLIGENCE }, XPGain = 2 }}
		};

		/// <summary>
		/// These are filled by the static constructor and keyed by the enum's int value, with the
		/// member name as the value. That int is what OpenQuestionBox passes to its callback.
		/// </summary>
		public static readonly Dictionary<int, string> AdultPresets = new Dictionary<int, string>();
		public static readonly Dictionary<int, string> KidPresets = new Dictionary<int, string>();
		public static readonly Dictionary<int, string> CookingTypes = new Dictionary<int, string>();

		public static readonly Dictionary<int, string> AdultOrders = new Dictionary<int, string>();
		public static readonly Dictionary<int, string> ChildOrders = new Dictionary<int, string>();

		TabbedPanels sideTabs;
		string selectedSim;
		TickerLabel help;
		Rota rota;

		/// <summary>
		/// Carefree starts with neither "Kid" nor "Adult", so it lands in both preset lists.
		/// ChildOrders gets every non-variant order, including adult ones like Farm, while
		/// AdultOrders drops the Kids ones; neither gets the CookForSale_ dish variants.
		/// CookingTypes matches the shorter prefix, so it holds plain CookForSale and all seven
		/// variants.
		/// </summary>
		static FamilyOrders_Orders()
		{
			foreach (Enum preset in Enum.GetValues(typeof(PresetNames)))
			{
				string name = preset.ToString();
				if (!name.StartsWith("Kid"))
				{
					// (int)(object) unboxes the boxed enum to its underlying int; with an
					// Enum-typed loop variable, a direct cast to int does not compile.
					AdultPresets.Add((int)(object)preset, name);
				}
				if (!name.StartsWith("Adult"))
				{
					KidPresets.Add((int)(object)preset, name);
				}
			}

			foreach (Enum order in Enum.GetValues(typeof(Orders)))
			{
				string name = order.ToString();
				if (!name.StartsWith("CookForSale_"))
				{
					if (!name.StartsWith("Kids"))
					{
						AdultOrders.Add((int)(object)order, name);
					}
					ChildOrders.Add((int)(object)order, name);
				}
				if (name.StartsWith("CookForSale"))
				{
					CookingTypes.Add((int)(object)order, name);
				}
			}
		}

		public ScriptSimBase Sim { get; private set; }
		public bool ShowMood { get => rota.ShowMood; set => rota.ShowMood = value; }

		/// <summary>
		/// Sim is looked up from the current tab here, but selectedSim stays null, so the first
		/// Update still calls SetSim and passes the sim to the Rota through ChangedSim.
		/// </summary>
		public FamilyOrders_Orders(UIElementBase parent, TabbedPanels sideTabs) : base(parent, new Rectangle(0, 0, parent.Offset.Width, parent.Offset.Height))
		{
			// The help ticker is built first so it can be passed to the Rota at the end of the
			// constructor.
			help = new TickerLabel (this, new Rectangle (10, -9, Offset.Width - 18, 16), "", false, TextStyleEnum.Neutral, 120).Align(Aligns.BottomLeft) as TickerLabel;

			// Two half-width diary pages cover the panel, the second aligned to the right; the
			// recipe-paper table built next becomes the Rota's parent.
			new UINineSlice (this, UINineSlice.Types.DiaryLeft, new Rectangle (0, 0, Offset.Width / 2, Offset.Height));
			new UINineSlice (this, UINineSlice.Types.DiaryRight, new Rectangle (0, 0, Offset.Width / 2, Offset.Height)).Align (Aligns.TopRight);

			var mainTable = new UINineSlice (this, UINineSlice.Types.Paper_Recipe, new Rectangle (8, 8, Offset.Width - 16, 232));

			this.sideTabs = sideTabs;

			Sim = SimManager.PermanentSimLookup [UtilityFunctions.ParseInt (sideTabs.CurrentPanelKey)];
			rota = new Rota (mainTable, this, 8, -20, help);
		}

		protected override void Update()
		{
			// Any change of the side tab's key reloads the sim, including on the first call, when
			// selectedSim is still null.
			if (selectedSim != sideTabs.CurrentPanelKey)
			{
				SetSim (sideTabs.CurrentPanelKey);
			}
		}

		/// <summary>
		/// Parses the tab key as the sim id, swaps Sim, and records the key so Update stops
		/// re-triggering; then it has the Rota refresh for the new sim.
		/// </summary>
		void SetSim(string stringId)
		{
			int id = UtilityFunctions.ParseInt (stringId);
			Sim = SimManager.PermanentSimLookup [id];
			selectedSim = stringId;

			rota.ChangedSim (Sim);
		}

		public void OpenQuestionBox (Dictionary <int, string> presets, Action<int> action)
		{
			// The popup lives in its own new root, which closes on cancel or on a click outside
			// it.
			UIRoot me = Manager.AddNewRoot (false, true);
			me.CloseOnCancel = UIRoot.CloseStyles.CloseRoot;
			me.ClickOutsideAction = UIRoot.ClickOutsideActions.CloseRoot;
			// Panel height grows by 36 per pair of buttons; an odd count rounds up to a full row,
			// e.g. 7 presets give 20 + 4 * 36 = 164.
			UIElementBase parent = new UINineSlice (me, UINineSlice.Types.Inventory, new Rectangle (0, 0, 280, 20 + (presets.Count + 1) / 2 * 36)).Align (Aligns.Center);

			ElementList toList = new ElementList(parent, new Point (0,0), 192, 4);

			int count = 0;
			foreach (var preset in presets)
			{
				// Buttons are laid out two per row: even indices go in the left column at x 10,
				// odd ones are right-aligned at x -10, and rows step down by 36 from 12. For
				// example, the fourth entry (count 3) sits on the right at y 48.
				int y = 12 + (count / 2) * 36;
				int x = (count % 2 == 0) ? 10 : -10;
				Aligns align = (count % 2 == 0) ? Aligns.TopLeft : Aligns.TopRight;
				// Button text comes from the key "UI_FamilyLedger_Orders_" plus the member name,
				// so renaming an enum member needs a matching text entry.
				new UIButton (parent, x, y, 128, TextManager.Get ("UI_FamilyLedger_Orders_" + preset.Value), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press).Align (align).Activated += () =>
				{
					// The foreach variable is fresh on each iteration, so each handler passes its
					// own key. The callback runs before the popup root is closed.
					action.Invoke(preset.Key);
					Manager.RequestCloseRoot();
				};
				count++;
			}
		}

		/// <summary>
		/// Overwrites every slot with the chosen preset's order, passing 0 as the second Set
		/// argument. Presets must hold an entry for the cast value, or the dictionary lookup throws
		/// KeyNotFoundException.
		/// </summary>
		public void ApplyPreset(int preset)
		{
			// This needs at least eight slots, since it indexes rota.slots by array position.
			for (int i = 0; i < Presets[(PresetNames)preset].Length; i++)
			{
				rota.slots [i].Set (Presets [(PresetNames)preset] [i], 0);
			}

			// Writes again by each slot's TimeSlot, which must lie in 0–7. Because this pass runs
			// last, its mapping is what stays wherever a slot's TimeSlot and its list position
			// differ.
			foreach (var slot in rota.slots)
			{
				slot.Set (Presets [(PresetNames)preset] [slot.TimeSlot], 0);
			}
		}

		/// <summary>
		/// Int values follow declaration order (CareForPets 0 to CookForSale_Stew 20) and are the
		/// keys of the int-keyed lists. A new member joins those lists by its name prefix alone.
		/// </summary>
		public enum Orders
		{
			CareForPets,
			CollectHoney,
			CookForFamily,
			CookForSale,
			MealBreak,
			Farm,
			Garden,
			MakeOffering,
			MilkCow,
			Relax,
			Sleep,
			KidsExplore,
			KidsSocialise,
			KidsStudy,
			CookForSale_Bread,
			CookForSale_Jam,
			CookForSale_Pie,
			CookForSale_Pudding,
			CookForSale_Sandwich,
			CookForSale_Soup,
			CookForSale_Stew,
		}

		/// <summary>
		/// KidsPetPal (9) is declared before AdultPetPal (10), unlike the order in the Presets
		/// table; only this enum order sets the ints. Each new member needs a Presets entry for
		/// ApplyPreset.
		/// </summary>
		public enum PresetNames
		{
			Carefree,
			AdultChef,
			KidsChef,
			AdultFarmer,
			KidsFarmer,
			AdultGardener,
			KidsGardener,
			AdultHomemaker,
			KidsHomemaker,
			KidsPetPal,
			AdultPetPal,
			KidsAcademic,
			KidsAventurer
		}
	}
}
