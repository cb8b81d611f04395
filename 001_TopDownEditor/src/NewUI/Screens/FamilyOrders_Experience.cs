/*
 * Shows a ledger page with per-stat experience for the sim picked in the side tabs. The
 * constructor builds two diary halves and a paper backing. The backing holds a hidden message
 * label and a container with three column headers and one ExperienceRow per stat. Update reloads
 * every row when the selected tab key changes or when the page missed the previous frame. It
 * parses the key as an instance id and fills the rows only for player children; for any other sim
 * it hides the container and shows the message. Each row shows the stat's value, its progress
 * toward the next level and the XP its slotted orders give.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Screens.Ledger;
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using TopDownEditor;

namespace TopDownEditor.NewUI.Screens
{
	class FamilyOrders_Experience : UIElementBase
	{
		TabbedPanels tabs;
		string selectedSim;

		List<ExperienceRow> rows;
		UIEmpty main;
		UILabel disabledLabel;
		/// <summary>
		/// Holds Root.Frames from the last Update; a gap shows the page was not updated for a while
		/// and forces a refresh when it reappears.
		/// </summary>
		int lastFrameActive;

		public FamilyOrders_Experience(UIElementBase parent, TabbedPanels sideTabs) : base(parent)
		{
			tabs = sideTabs;

			UINineSlice nine = new UINineSlice(this, UINineSlice.Types.DiaryLeft,
				new Rectangle(0, 0, Offset.Width / 2, Offset.Height));

			new UINineSlice(this, UINineSlice.Types.DiaryRight,
				new Rectangle(0, 0, Offset.Width / 2, Offset.Height)).Align(Aligns.TopRight);


			//create back
			UINineSlice back = new UINineSlice(this, UINineSlice.Types.Paper_Recipe ,new Rectangle(8, 8, Offset.Width - 16, 282));

			//label
			disabledLabel = new UILabel(back, TextManager.Get("UI_FamilyLedger_NoSpouseXP"), Point.Zero,
				UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UILarge, false, null)
									.Align(Aligns.Middle) as UILabel;
			disabledLabel.Visible = false;

			//create main
			main = new UIEmpty(back, new Rectangle(0, 0, back.Offset.Width, back.Offset.Height));


			//create labels
			new UILabel(main, TextManager.Get("UI_FamilyLedger_Stat"), new Point(32, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top,
				int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UILarge, true);
			new UILabel(main, TextManager.Get("UI_FamilyLedger_Progress"), new Point(192, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top,
				int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UILarge, true);
			new UILabel(main, TextManager.Get("UI_FamilyLedger_WeeklyXP"), new Point(372, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top,
				int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UILarge, true);

			//create rows
			rows = new List<ExperienceRow>();
			// Rows start below the headers at y 16 and step by 22, the same as each row's height.
			int pos_y = 40;
			foreach (StatType type in NPCStats.Stats)
			{
				// VIRILITY gets no row, and pos_y advances only for added rows, so the rows leave
				// no gap.
				if (type != StatType.VIRILITY)
				{
					rows.Add(new ExperienceRow(main, type, new Point(32, pos_y)));
					pos_y += 22;
				}
			}
		}

		protected override void Update()
		{
			// Example: if the last Update ran at frame 100 and Root.Frames is now 105, then 100 !=
			// 104, so the rows reload even though the tab is the same.
			if (selectedSim != tabs.CurrentPanelKey || lastFrameActive != Root.Frames - 1)
			{
				selectedSim = tabs.CurrentPanelKey;

				//get instance id
				int instanceID = UtilityFunctions.ParseInt(tabs.CurrentPanelKey);


				// The tab key is expected to parse to an instance id present in
				// PermanentSimLookup.
				ScriptSim_NPC sim = SimManager.PermanentSimLookup[instanceID] as ScriptSim_NPC;
				if (sim.IsPlayerChild())
				{
					main.Visible = true;
					disabledLabel.Visible = false;

					selectedSim = tabs.CurrentPanelKey;

					foreach (ExperienceRow row in rows)
					{
						row.SetSim(sim);
					}
				}
				else
				{
					main.Visible = false;
					disabledLabel.Visible = true;
				}
			}

			// Recording the frame here lets the next frame's check see an unbroken run and skip
			// the reload.
			lastFrameActive = Root.Frames;

		}

		/// <summary>
		/// One 320 by 22 line: stat name, current value, progress bar, progress text and weekly XP,
		/// each at a fixed x position.
		/// </summary>
		class ExperienceRow : UIElementBase
		{
			private Bar bar;
			private ScriptSim_NPC sim;
			private UILabel number;
			private UILabel toLevel;
			private UILabel weeklyXP;

			private UIElementBase orders;
			private StatType stat;

			public ExperienceRow(UIElementBase parent, StatType stat, Point offset) : base(parent, new Rectangle(offset.X, offset.Y, 320, 22))
			{
				this.stat = stat;

				new UILabel(this, NPCStats.GetStatName(stat), new Point(0, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top,
					int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UILarge);

				number = new UILabel(this, "0", new Point(104, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top,
					int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UILarge);

				bar = new Bar(this, new Point(160, 4), Bar.Color.Purple, 10f, 96);

				toLevel = new UILabel(this, "0/0", new Point(260, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top,
					int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UILarge);
				weeklyXP = new UILabel(this, "0/0", new Point(340, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top,
					int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.UILarge);

				orders = new UIEmpty(this, new Point(380, 0));
			}

			public void SetSim(ScriptSim_NPC newSim)
			{
				sim = newSim;

				//set number
				number.SetText(StringCache.Get(sim.stats.GetStat(stat)), false);

				//set points to and from
				float towards = (float)sim.child.statProgress.GetPointsTowardsStat(stat);
				float toLvl = (float)sim.child.statProgress.GetPointsToLevelStat(stat);

				bar.Set(towards, toLvl);

				// Example: towards 12.7 and toLvl 40 give "12/40" followed by the XP abbreviation.
				toLevel.SetText(Math.Floor(towards) + "/" + (int)toLvl + " " + TextManager.Get("UI_Abbreviation_ExperiencePoints"), false);

				//weekly xp
				if (WeeklyXP() != 0)
				{
					// WeeklyXP rescans the whole rota on each call, so here it runs twice.
					weeklyXP.SetText(StringCache.GetPlus(WeeklyXP()) + " " + TextManager.Get("UI_Abbreviation_ExperiencePoints"), false);
				}
				else
				{
					// Stats with no weekly XP show an empty label, not a zero.
					weeklyXP.SetText("", false);
				}

				//orders
				List<FamilyOrders_Orders.Orders> orderCards = new List<FamilyOrders_Orders.Orders>();

				// A missing rota or a missing order list skips the scan.
				if (sim.saveData.orderRota?.orders != null)
				{
					foreach (NPCOrderSlots slots in sim.saveData.orderRota.orders)
					{
						foreach (int ord in slots.Slots)
						{
							// Slot values are cast straight to the order enum; values without an
							// OrderEffects entry are skipped by the next check.
							FamilyOrders_Orders.Orders order = (FamilyOrders_Orders.Orders)ord;

							//exists and has stat values
							if (FamilyOrders_Orders.OrderEffects.ContainsKey(order) &&
									FamilyOrders_Orders.OrderEffects[order].AffectedStats != null)
							{
								foreach (StatType type in FamilyOrders_Orders.OrderEffects[order].AffectedStats)
								{
									// Each distinct order that touches this stat is collected
									// once, even if it fills several slots.
									if (type == stat && !orderCards.Contains(order))
									{
										orderCards.Add(order);
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Sums XPGain over every slotted order whose AffectedStats include this stat, with no
			/// de-duplication. Example: one order with XPGain 5 in two slots adds 10, and a stat
			/// listed twice in one order's AffectedStats is counted twice.
			/// </summary>
			private int WeeklyXP()
			{
				int xp = 0;

				if (sim.saveData.orderRota?.orders != null)
				{
					foreach (NPCOrderSlots slots in sim.saveData.orderRota.orders)
					{
						foreach (int ord in slots.Slots)
						{
							FamilyOrders_Orders.Orders order = (FamilyOrders_Orders.Orders)ord;

							//exists and has stat values
							if (FamilyOrders_Orders.OrderEffects.ContainsKey(order) &&
									FamilyOrders_Orders.OrderEffects[order].AffectedStats != null)
							{
								foreach (StatType type in FamilyOrders_Orders.OrderEffects[order].AffectedStats)
								{
									if (type == stat)
									{
										xp += FamilyOrders_Orders.OrderEffects[order].XPGain;
									}
								}
							}
						}
					}
				}

				return xp;
			}
		}
	}
}
