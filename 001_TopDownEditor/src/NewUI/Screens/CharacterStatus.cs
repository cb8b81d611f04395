/*
 * Builds a character status screen: a side set of detail sheets for one selected character, and a
 * tabbed list of character rows with a Family tab and region tabs. Open adds a new UI root and
 * constructs the screen, then can preselect a sim through SetSim. The constructor builds every row
 * once. ChangeNPCTab then reattaches only the NPC rows of the current region to the scroll box
 * whenever the tab changes. Selecting a row calls SelectSim, which refills the detail labels. Each
 * Update copies the root's selected row into selectedRow, which drives the chat-history hint.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens
{
	internal class CharacterStatus : UIElementBase
	{
		/// <summary>
		/// Opens the screen for the current game player, with no preselected sim and the
		/// second-root delay enabled.
		/// </summary>
		public static void Open()
		{
			Open(GameStatePlayGame.player, null, true);
		}

		/// <summary>
		/// The screen is not stored here; it lives as a child of the new root. SetSim runs only
		/// after construction, because it needs the rows and tabs that the constructor builds and
		/// then overrides the constructor's default selection.
		/// </summary>
		public static void Open(PlayerEntity player, ScriptSim_NPC sim = null, bool delayIfSecondRoot = true)
		{
			UIManagerBase instance = UIManager.Instance;
			UIRoot uiRoot = instance.AddNewRoot(false, true, delayIfSecondRoot, UIRoot.SoundSets.Open, null);
			CharacterStatus characterStatus = new CharacterStatus(uiRoot, new Rectangle(-128, 15, 340, 320), player).Align(UIElementBase.Aligns.Middle_Center) as CharacterStatus;
			if (sim != null)
			{
				characterStatus.SetSim(sim);
			}
		}

		/// <summary>
		/// The two row lists must exist before CreatePlayerPanel and CreateNPCPanel fill them. The
		/// player panel is built first because the ChangeNPCTab call at the end of CreateNPCPanel
		/// may walk familyRows.
		/// </summary>
		public CharacterStatus(UIElementBase parent, Rectangle rect, PlayerEntity player) : base(parent, rect, false)
		{
			this.toggleSheets = new ToggleSheets(this, new Rectangle(256, 12, 256, 280), ToggleSheets.Types.Side).Align(UIElementBase.Aligns.Bottom_Right) as ToggleSheets;
			this.likesPanel = this.toggleSheets.AddSheet(0, null);
			this.traitsPanel = this.toggleSheets.AddSheet(0, null);
			this.statsPanel = this.toggleSheets.AddSheet(0, null);
			// Heading labels are not kept. Value labels are kept in fields so SelectSim can
			// rewrite them, and they stack down the left column at 18-pixel steps: 4, 22, 40, 58,
			// 76, 94.
			new UILabel(this.likesPanel, TextManager.Get("UI_Character_Home", null), new Point(0, 4), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, true, null, true);
			this.labelLocation = new UILabel(this.likesPanel, "", new Point(0, 22), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, false, null, true);
			new UILabel(this.likesPanel, TextManager.Get("UI_Stats_Birthday", null), new Point(0, 40), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, true, null, true);
			this.labelBirthday = new UILabel(this.likesPanel, "", new Point(0, 58), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, false, null, true);
			// This is the mood heading, stored unlike the other headings so SelectSim can hide it
			// together with labelMood.
			this.labelMoodDescription = new UILabel(this.likesPanel, TextManager.Get("UI_Stats_Mood", null), new Point(0, 76), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, true, null, true);
			this.labelMood = new UILabel(this.likesPanel, "", new Point(0, 94), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, false, null, true);
			this.likes = new LikesDislikesDisplay(this.likesPanel, new Point(2, 116), LikesDislikesDisplay.Types.Likes, true, false).Align(UIElementBase.Aligns.Top_Left) as LikesDislikesDisplay;
			this.dislikes = new LikesDislikesDisplay(this.likesPanel, new Point(2, 152), LikesDislikesDisplay.Types.Dislikes, true, false).Align(UIElementBase.Aligns.Top_Left) as LikesDislikesDisplay;
			new UILabel(this.likesPanel, TextManager.Get("UI_Character_Stats", null), new Point(128, 4), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, true, null, true);
			this.stats = new NPCStats(this.likesPanel, 128, 22, 112, 16, TextStyleEnum.INVENTORY_DOTTED_BLACK, false, null, true);
			// Gathers the permanent-trait heading, its three labels and their bracket frames, so
			// SelectSim can show or hide the whole block at once. The temporary-trait elements are
			// not added to it.
			this.permTraitElements = new List<UIElementBase>();
			this.permTraitElements.Add(new UILabel(this.likesPanel, TextManager.Get("UI_Character_PermanentTraits", null), new Point(-60, 190), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, true, null, true).Align(UIElementBase.Aligns.Top_Center));
			new UILabel(this.likesPanel, TextManager.Get("UI_Character_TemporaryTraits", null), new Point(60, 190), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, true, null, true).Align(UIElementBase.Aligns.Top_Center);
			this.permTraits = new UILabel[3];
			this.tempTraits = new UILabel[3];
			// Three slots per column, at y = 208 + i * 18 (208, 226, 244), with permanent traits
			// at x -60 and temporary ones at x +60 from the top center.
			for (int i = 0; i < 3; i++)
			{
				this.permTraits[i] = (new UILabel(this.likesPanel, "", new Point(-60, 208 + i * 18), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, false, null, true).Align(UIElementBase.Aligns.Top_Center) as UILabel);
				this.tempTraits[i] = (new UILabel(this.likesPanel, "", new Point(60, 208 + i * 18), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.INVENTORY_DOTTED_BLACK, false, null, true).Align(UIElementBase.Aligns.Top_Center) as UILabel);
				this.permTraitElements.Add(this.permTraits[i]);
				// The frame reads the label's Offset after the label's Align call, so it lines up
				// with the already aligned label.
				this.permTraitElements.Add(new ThreeSlice(this.likesPanel, "UI/ThreeSlice", "paper_brackets", this.permTraits[i].Offset.Location, 112, null, 0, false, false, TextStyleEnum.INVENTORY_DOTTED_RED, true, false, null).Align(UIElementBase.Aligns.Top_Center));
				new ThreeSlice(this.likesPanel, "UI/ThreeSlice", "paper_brackets", this.tempTraits[i].Offset.Location, 112, null, 0, false, false, TextStyleEnum.INVENTORY_DOTTED_RED, true, false, null).Align(UIElementBase.Aligns.Top_Center);
			}
			this.tabbedPanels = new TabbedPanels(this, Point.Zero, TabbedPanels.Styles.Top, null);
			this.tabbedPanels.RenderQueuedTextBeforeThis = true;
			// The capacities 64 and 8 only presize the lists; more rows can be added.
			this.simRows = new List<UISimRow>(64);
			this.familyRows = new List<UISimRow>(8);
			this.CreatePlayerPanel(this.tabbedPanels, player);
			this.CreateNPCPanel(this.tabbedPanels);
			// The close hint asks the UI manager to close this root.
			new UI_ControlHint(base.Root, UIRoot.Corners.BottomRight, "UI_Close", UIManager.Actions.Close, null, false, false, false, UIControlHintBase.Modes.Default, null, null).Activated += UIManager.Instance.RequestCloseRoot;
			// The Disabled state of this hint is recomputed on every Update from the selected row.
			this.chatHistory = new UI_ControlHint(base.Root, UIRoot.Corners.BottomRight, "UI_ChatHistory_ChatHistory", UIManager.Actions.ToggleNPCFriendship, null, false, false, false, UIControlHintBase.Modes.Default, null, null);
			// Opens chat history only when the selected row's sim is a ScriptSim_NPC. For any
			// other row the handler does nothing.
			this.chatHistory.Activated += delegate ()
			{
				if (selectedRow != null)
				{
					ScriptSim_NPC sim = this.selectedRow.Sim as ScriptSim_NPC;
					if (sim != null)
					{
						ChatHistory.Open(sim.UniqueID);
						return;
					}
				}
			};
		}

		/// <summary>
		/// Pulls the current selection from the root without pushing it back. It then enables chat
		/// history only when the selected row has a sim whose name the player knows.
		/// </summary>
		protected override void Update()
		{
			if (base.Root.Frames < 5)
			{
				base.Root.Cursor.SnapNext();
			}
			this.SetSelectedOne(false, false);
			this.chatHistory.Disabled = ((this.selectedRow == null || this.selectedRow.Sim == null || !this.selectedRow.Sim.PlayerKnows(InfoType.NAME)) ? UIElementBase.DisabledValues.Disabled : UIElementBase.DisabledValues.Enabled);
		}

		public void SetSim(ScriptSim_NPC sim)
		{
			// Sims with ID 5, ID 43 before the sandbox is entered, the partner's ID, or a non-null
			// child are routed to the Family tab. All others go to the tab of their region. If no
			// family row matches, the Family tab stays shown and the selection is unchanged.
			if (sim.UniqueID == 5 || (sim.UniqueID == 43 && !GameStatePlayGame.saveData.PlayerData.EnteredSandbox) || sim.UniqueID == GameStatePlayGame.saveData.PlayerData.Partner || sim.child != null)
			{
				this.tabbedPanels.SelectPanelOrTab("Family", false, false, TabbedPanels.RunActions.OnUpdate);
				foreach (UISimRow uisimRow in this.familyRows)
				{
					// GetValueOrDefault turns a null Sim into 0, so the null check is what keeps a
					// row without a sim from matching a sim whose UniqueID is 0.
					int? uniqueID = uisimRow.Sim?.UniqueID;
					int simID = sim.UniqueID;
					if (uniqueID.GetValueOrDefault() == simID && uniqueID != null)
					{
						// The row is marked in its list, forced as the root's selection and stored
						// in selectedRow, then scrolled into view inside the masked box.
						uisimRow.SelectableListItem.SetIsSelectedOne(true, true);
						base.Root.ForceSelectElement(uisimRow, true);
						this.selectedRow = uisimRow;
						(uisimRow.Parent as UINineSlice).ScrollToChildElement(uisimRow, true);
						return;
					}
				}
				return;
			}
			// The region's tab key is found by scanning values. If no key matches, regionTab stays
			// null and is passed to SelectPanelOrTab as is.
			int associatedRegion = sim.GetAssociatedRegion();
			string regionTab = null;
			foreach (KeyValuePair<string, int> keyValuePair in CharacterStatus.StringToRegion)
			{
				if (keyValuePair.Value == associatedRegion)
				{
					regionTab = keyValuePair.Key;
					break;
				}
			}
			this.tabbedPanels.SelectPanelOrTab(regionTab, false, false, TabbedPanels.RunActions.OnUpdate);
			// Matching is by UniqueID across all NPC rows. A sim that got no row (dead, secret or
			// not an NPC) leaves the selection unchanged.
			foreach (UISimRow regionRow in this.simRows)
			{
				if (regionRow.Sim.UniqueID == sim.UniqueID)
				{
					regionRow.SelectableListItem.SetIsSelectedOne(true, true);
					base.Root.ForceSelectElement(regionRow, true);
					this.selectedRow = regionRow;
					(regionRow.Parent as UINineSlice).ScrollToChildElement(regionRow, true);
					break;
				}
			}
		}

		/// <summary>
		/// Adopts the root's selected element as selectedRow only when it is a UISimRow; otherwise
		/// the previous row is kept. With instant set, an attached row updates at once. With
		/// setSelectedElement set, selectedRow is pushed back into the root and marked selected.
		/// Update passes false twice; ChangeNPCTab passes true for setSelectedElement.
		/// </summary>
		private void SetSelectedOne(bool instant, bool setSelectedElement)
		{
			UISimRow uisimRow;
			if ((uisimRow = (base.Root.SelectedElement as UISimRow)) != null)
			{
				this.selectedRow = uisimRow;
				if (instant && uisimRow.Parent != null)
				{
					uisimRow.Update(base.game);
				}
			}
			if (setSelectedElement && this.selectedRow != null)
			{
				base.Root.SelectedElement = this.selectedRow;
				this.selectedRow.SelectableListItem.SetIsSelectedOne(true, instant);
			}
		}

		/// <summary>
		/// Builds the Family tab and stacks rows top to bottom, advancing rowY by each row's
		/// height. The order is: the player, then sims 43 and 5 before the sandbox is entered, then
		/// the partner, then each child that should spawn. For example, a first row of height 36
		/// puts the next one at y 36. Every handler passes family as true.
		/// </summary>
		private void CreatePlayerPanel(TabbedPanels tabbedPanels, PlayerEntity player)
		{
			UIElementBase panel = tabbedPanels.AddPanel("Family", "family", "UI_Character_Family", null, 0, 0, true, TabbedPanels.SideColors.Green);
			UINineSlice frame = new UINineSlice(panel, UINineSlice.Types.Inventory, UINineSliceBase.Modes.Default, false, ScrollBar.Styles.Inventory);
			// The masked box is 288 pixels tall and scrolls 36 pixels per notch.
			UINineSlice scrollBox = new UINineSlice(frame, UINineSlice.Types.Invisible, new Rectangle(0, 0, panel.Offset.Width, 288), UINineSliceBase.Modes.Mask, false, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Top_Left) as UINineSlice;
			scrollBox.ScrollNotchSize = 36;
			int rowY = 0;
			// Rows are 24 pixels narrower than the frame's inner width, leaving room for the
			// scrollbar.
			UISimRow uisimRow = new UISimRow(scrollBox, rowY, frame.WidthSubPadding - 24, GameStatePlayGame.player);
			uisimRow.SelectableListItem.Selected += delegate ()
			{
				// The player row passes the player rather than a sim, so SelectSim takes its
				// player branch.
				this.SelectSim(null, true, GameStatePlayGame.player);
			};
			this.familyRows.Add(uisimRow);
			rowY += uisimRow.Offset.Height;
			if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
			{
				for (int i = 0; i < 2; i++)
				{
					// The pass with i == 0 adds sim 43 and the pass with i == 1 adds sim 5, so 43
					// is listed first.
					UISimRow row = new UISimRow(scrollBox, rowY, frame.WidthSubPadding - 24, SimManager.PermanentSimLookup[(i == 0) ? 43 : 5], true, UISimRow.Modes.SelectableListItem, null);
					row.SelectableListItem.Selected += delegate ()
					{
						this.SelectSim(row.Sim, true, null);
					};
					this.familyRows.Add(row);
					rowY += row.Offset.Height;
				}
			}
			// A negative Partner value means no partner row is added.
			if (GameStatePlayGame.saveData.PlayerData.Partner >= 0)
			{
				UISimRow row = new UISimRow(scrollBox, rowY, frame.WidthSubPadding - 24, SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner], true, UISimRow.Modes.SelectableListItem, null);
				row.SelectableListItem.Selected += delegate ()
				{
					this.SelectSim(row.Sim, true, null);
				};
				this.familyRows.Add(row);
				rowY += row.Offset.Height;
			}
			for (int j = 0; j < GameStatePlayGame.saveData.PlayerData.Children.Count; j++)
			{
				if (GameStatePlayGame.saveData.PlayerData.Children[j].ShouldSpawn())
				{
					UISimRow child = new UISimRow(scrollBox, rowY, frame.WidthSubPadding - 24, SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Children[j].UID], true, UISimRow.Modes.SelectableListItem, null);
					// Each handler captures its own per-iteration local, so every row selects its
					// own sim.
					child.SelectableListItem.Selected += delegate ()
					{
						this.SelectSim(child.Sim, true, null);
					};
					this.familyRows.Add(child);
					rowY += child.Offset.Height;
				}
			}
		}

		/// <summary>
		/// Only the Vale panel gets a frame and a scroll box. The other region tabs are added with
		/// Vale's panel as an argument, and their titles read as unknown until the sandbox is
		/// entered. NPC rows are built once, unattached, and placed by ChangeNPCTab.
		/// </summary>
		private void CreateNPCPanel(TabbedPanels tabbedPanels)
		{
			bool entered = GameStatePlayGame.saveData.PlayerData.EnteredSandbox;
			UIElementBase scrollHolder;
			UIElementBase panel = tabbedPanels.AddPanel("Vale", "vale", "RegionVALE", null, 0, 0, true, TabbedPanels.SideColors.Green);
			tabbedPanels.AddPanel("Summerdown", "summerdown", entered ? "RegionSUMMERDOWN" : "UI_Unknown", panel, 0, 0, true, TabbedPanels.SideColors.Green);
			tabbedPanels.AddPanel("Mellowfields", "mellowfields", entered ? "RegionMELLOWFIELDS" : "UI_Unknown", panel, 0, 0, true, TabbedPanels.SideColors.Green);
			tabbedPanels.AddPanel("Woemarsh", "woemarsh", entered ? "RegionWOEMARSH" : "UI_Unknown", panel, 0, 0, true, TabbedPanels.SideColors.Green);
			UINineSlice frame = new UINineSlice(panel, UINineSlice.Types.Inventory, UINineSliceBase.Modes.Default, false, ScrollBar.Styles.Inventory);
			// scrollHolder is a plain holder sized to the frame's inner area minus the scrollbar
			// gutter. The clipping scroll box sits inside it, so rows cannot draw over the bar.
			UINineSlice scrollBox = new UINineSlice(scrollHolder = new UIEmpty(frame, new Rectangle(0, 0, frame.Offset.Width - frame.Padding - 6, frame.HeightSubPadding)), UINineSlice.Types.Invisible, new Rectangle(0, 0, panel.Offset.Width, 288), UINineSliceBase.Modes.Clip, false, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Top_Left) as UINineSlice;
			scrollBox.ScrollNotchSize = 36;
			// Each tab change re-places the rows for the new tab, with instant animation.
			tabbedPanels.ChangeTab += delegate ()
			{
				this.ChangeNPCTab(tabbedPanels.CurrentPanelKey, scrollBox, panel, true);
			};
			// tempSims is a shared static scratch list sorted by ReverseName. It is cleared after
			// use so the next build starts empty.
			CharacterStatus.tempSims.AddRange(from s in SimManager.PermanentSimLookup.Values
			orderby s.ReverseName
			select s);
			// The first pass adds sims whose name is known and the second adds unknown ones. Known
			// names therefore come first, and each group stays sorted by ReverseName. Non-NPCs,
			// sims in the special secret set and dead sims are skipped.
			for (int i = 0; i < 2; i++)
			{
				bool known = i == 0;
				foreach (ScriptSimBase baseSim in CharacterStatus.tempSims)
				{
					ScriptSim_NPC sim;
					if ((sim = (baseSim as ScriptSim_NPC)) != null && !UI_NPCOverview.SpecialSecretCharacter.Contains(baseSim.UniqueID) && !baseSim.IsDead() && baseSim.PlayerKnows(InfoType.NAME) == known)
					{
						// Rows start with a null parent and are shown only once ChangeNPCTab
						// attaches them.
						UISimRow row = new UISimRow(null, 0, frame.WidthSubPadding - 24, sim, true, UISimRow.Modes.SelectableListItem, null);
						row.SelectableListItem.Selected += delegate()
						{
							// Region rows pass family as false, so SelectSim hides the mood labels
							// for them.
							this.SelectSim(row.Sim, false, null);
						};
						this.simRows.Add(row);
					}
				}
			}
			CharacterStatus.tempSims.Clear();
			// The first placement for the starting tab is not animated instantly.
			this.ChangeNPCTab(tabbedPanels.CurrentPanelKey, scrollBox, panel, false);
		}

		/// <summary>
		/// mainTab must be a key of StringToRegion, or the dictionary lookup throws. The method
		/// resets the scroll to the top, attaches each NPC row of the matching region stacked from
		/// y 0 (heights of 36 give 0, 36, 72) and detaches all others. It selects the first
		/// attached row, or the first family row on the Family tab, then pushes the selection to
		/// the root.
		/// </summary>
		private void ChangeNPCTab(string mainTab, UIElementBase parent, UIElementBase npcPanel, bool instantAnimation)
		{
			int region = CharacterStatus.StringToRegion[mainTab];
			npcPanel.Visible = (mainTab != "Family");
			int rowY = 0;
			bool rowSelected = false;
			if (parent != null)
			{
				(parent as UINineSlice).SetScroll(Vector2.Zero, true);
			}
			foreach (UISimRow uisimRow in this.simRows)
			{
				if (uisimRow.Sim.GetAssociatedRegion() == region)
				{
					if (!rowSelected && mainTab != "Family")
					{
						this.selectedRow = uisimRow;
						rowSelected = true;
						base.Root.Select(uisimRow);
					}
					uisimRow.SetParent(parent, false);
					uisimRow.SetLocationAndOriginalLocation(new Point(uisimRow.OriginalOffset.X, rowY));
					uisimRow.UpdatePosition(true);
					rowY += uisimRow.Offset.Height;
				}
				else
				{
					uisimRow.SetParent(null, false);
				}
			}
			if (mainTab == "Family")
			{
				// Only the first family row is selected. With no family rows, selectedRow keeps
				// its previous value.
				foreach (UISimRow familyRow in this.familyRows)
				{
					if (!rowSelected)
					{
						this.selectedRow = familyRow;
						rowSelected = true;
						base.Root.Select(familyRow);
					}
				}
			}
			this.SetSelectedOne(instantAnimation, true);
		}

		/// <summary>
		/// Fills the detail sheet. The sim branch covers NPC and family rows and the player branch
		/// covers the player. Callers pass one or the other; if both were given, the player branch
		/// would run last and overwrite the labels.
		/// </summary>
		private void SelectSim(ScriptSimBase sim, bool family, PlayerEntity player = null)
		{
			this.toggleSheets.Bounce();
			if (sim != null)
			{
				foreach (UIElementBase traitElement in this.permTraitElements)
				{
					traitElement.Visible = true;
				}
				// Knowing the name gates the location text and all permanent and temporary traits.
				bool knowsName = sim.PlayerKnows(InfoType.NAME);
				if (sim.PlayerKnows(InfoType.BIRTHDAY))
				{
					// The birthday uses the saved date of birth when one is set, otherwise the
					// birthdate of the sim's info preset.
					this.labelBirthday.SetText((sim.saveData.DOB != null) ? sim.saveData.DOB.DaySeasonString() : NPCInfoManager.GetBirthdate(sim.NPCInfoPreset), false);
				}
				else
				{
					this.labelBirthday.SetText(TextManager.Get("UI_Unknown", null), false);
				}
				if (knowsName)
				{
					this.labelLocation.SetText(GameStatePlayGame.Overview.MapLookup[sim.AssociatedLevel].DisplayName, false);
				}
				else
				{
					this.labelLocation.SetText(TextManager.Get("UI_Unknown", null), false);
				}
				// Mood appears only for family rows, and never for the Sibling or Uncle_Bill NPCs.
				if (family && !sim.IsNPC(NPCLookup.Sibling) && !sim.IsNPC(NPCLookup.Uncle_Bill))
				{
					this.labelMood.Visible = true;
					this.labelMoodDescription.Visible = true;
					this.labelMood.SetText(sim.saveData.orderRota.MoodDisplayString(), false);
				}
				else
				{
					this.labelMood.Visible = false;
					this.labelMoodDescription.Visible = false;
				}
				this.likes.Visible = true;
				this.dislikes.Visible = true;
				this.likes.SetSim(sim);
				this.dislikes.SetSim(sim);
				ScriptSim_NPC scriptSim_NPC;
				if ((scriptSim_NPC = (sim as ScriptSim_NPC)) != null)
				{
					this.stats.SetSim(sim as ScriptSim_NPC, true, null, true);
					// All six trait slots are cleared first, so the previous sim's traits do not
					// linger.
					int traitIndex = 0;
					for (traitIndex = 0; traitIndex < 3; traitIndex++)
					{
						this.permTraits[traitIndex].SetText("", false);
						this.tempTraits[traitIndex].SetText("", false);
					}
					if (knowsName)
					{
						traitIndex = 0;
						foreach (int id in scriptSim_NPC.GetTraits())
						{
							// A trait is written only when its matching TRAIT info is known, but
							// the index advances either way. For example, knowing TRAIT_1 and
							// TRAIT_3 fills slots 0 and 2 and leaves slot 1 blank.
							if ((traitIndex == 0 && sim.PlayerKnows(InfoType.TRAIT_1)) || ((traitIndex == 1 && sim.PlayerKnows(InfoType.TRAIT_2)) || (traitIndex == 2 && sim.PlayerKnows(InfoType.TRAIT_3))))
							{
								string traitTag = StringCache.GetTraitTag(id);
								this.permTraits[traitIndex].SetText(traitTag, false);
							}
							traitIndex++;
							if (traitIndex == 3)
							{
								break;
							}
						}
						TraitEffect traitEffect;
						// Temporary traits come from the current buff only when it is a
						// TraitEffect, and at most the first three are shown.
						if ((traitEffect = (scriptSim_NPC.saveData.CurrentBuff as TraitEffect)) != null)
						{
							traitIndex = 0;
							foreach (ItemTrait itemTrait in traitEffect.details.itemTraits)
							{
								this.tempTraits[traitIndex].SetText(StringCache.GetTraitTag((int)itemTrait), false);
								traitIndex++;
								if (traitIndex == 3)
								{
									break;
								}
							}
						}
					}
				}
			}
			// For the player, the permanent-trait block shows only when at least one permanent
			// trait exists. The birthday comes from PlayerData.Date and the location is always the
			// WILLOWDOWNMAPID map. Likes, dislikes and mood are hidden.
			if (player != null)
			{
				foreach (UIElementBase traitElement in this.permTraitElements)
				{
					traitElement.Visible = (GameStatePlayGame.saveData.PlayerData.PermanentTraits.Count > 0);
				}
				this.labelBirthday.SetText(GameStatePlayGame.saveData.PlayerData.Date.DaySeasonString(), false);
				this.labelBirthday.Visible = true;
				this.labelLocation.SetText(GameStatePlayGame.Overview.MapLookup[GameStatePlayGame.WILLOWDOWNMAPID].DisplayName, false);
				this.labelLocation.Visible = true;
				this.likes.Visible = false;
				this.dislikes.Visible = false;
				this.labelMood.Visible = false;
				this.labelMoodDescription.Visible = false;
				this.stats.SetPlayer(true);
				int traitIndex = 0;
				// Fills up to three permanent traits, blanks the unused slots, and clears every
				// temporary slot before the buff is read.
				for (traitIndex = 0; traitIndex < 3; traitIndex++)
				{
					if (GameStatePlayGame.saveData.PlayerData.PermanentTraits.Count > traitIndex)
					{
						this.permTraits[traitIndex].SetText(StringCache.GetTraitTag((int)GameStatePlayGame.saveData.PlayerData.PermanentTraits[traitIndex]), false);
					}
					else
					{
						this.permTraits[traitIndex].SetText("", false);
					}
					this.tempTraits[traitIndex].SetText("", false);
				}
				TraitEffect traitEffect;
				if ((traitEffect = (GameStatePlayGame.saveData.PlayerData.CurrentBuff as TraitEffect)) != null)
				{
					traitIndex = 0;
					foreach (ItemTrait itemTrait in traitEffect.details.itemTraits)
					{
						this.tempTraits[traitIndex].SetText(StringCache.GetTraitTag((int)itemTrait), false);
						traitIndex++;
						if (traitIndex == 3)
						{
							// Returning here ends the method once all three temporary slots are
							// filled.
							return;
						}
					}
				}
			}
		}

		private TabbedPanels tabbedPanels;

		/// <summary>
		/// The row treated as current. It is set by SetSim, SetSelectedOne and ChangeNPCTab, and
		/// read by Update and by the chat-history handler.
		/// </summary>
		private UISimRow selectedRow;

		/// <summary>
		/// Holds every NPC row, but only the rows of the current region are attached to the scroll
		/// box.
		/// </summary>
		private List<UISimRow> simRows;

		/// <summary>
		/// Family rows stay attached to the Family scroll box for the screen's lifetime.
		/// </summary>
		private List<UISimRow> familyRows;

		private UIElementBase likesPanel;

		private UIElementBase traitsPanel;

		private UIElementBase statsPanel;

		private UILabel labelBirthday;

		private UILabel labelLocation;

		private UILabel labelMood;

		private UILabel labelMoodDescription;

		private UILabel[] permTraits;

		private UILabel[] tempTraits;

		private List<UIElementBase> permTraitElements;

		private ToggleSheets toggleSheets;

		private LikesDislikesDisplay likes;

		private LikesDislikesDisplay dislikes;

		private UI_ControlHint chatHistory;

		private NPCStats stats;

		/// <summary>
		/// A static scratch buffer shared by all instances; CreateNPCPanel fills it and empties it
		/// during one call.
		/// </summary>
		private static List<ScriptSimBase> tempSims = new List<ScriptSimBase>(128);

		/// <summary>
		/// Maps tab keys to the region numbers compared with GetAssociatedRegion. SetSim does the
		/// reverse lookup and takes the first key whose value matches.
		/// </summary>
		private static readonly Dictionary<string, int> StringToRegion = new Dictionary<string, int>
		{
			{
				"Family",
				99999
			},
			{
				"Vale",
				0
			},
			{
				"Summerdown",
				1
			},
			{
				"Mellowfields",
				2
			},
			{
				"Woemarsh",
				3
			},
			{
				"Pinehaven",
				5
			},
			{
				"Deepstone",
				4
			}
		};
	}
}
