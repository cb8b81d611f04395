/*
 * Lets a user edit the noticeboard task triggers held in NoticeboardTaskManager.taskTriggers,
 * along with each trigger's conditions, details and rewards. A DisplayPanel value picks the
 * screen, and SetPanel rebuilds the OnscreenControls list every time it changes. Each control's
 * callback writes straight into the selected trigger or into one of its list entries. Property
 * panels are built by reflection over an entry's public fields, and choosing a new type for an
 * entry puts a fresh instance in its place in the list. Update runs an open item picker, then
 * shortcuts, then the controls, stopping as soon as a callback switches panel. DrawOverlay draws
 * the controls and, on the list panel, the filtered trigger list next to sample text made by
 * Generate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
	/// <summary>
	/// Editor mode with one list panel, four tab panels (properties, conditions, details, rewards)
	/// and three property panels. Each property panel opens from one entry on its tab. All state
	/// lives in private fields, and the panel shown at any moment is whatever SetPanel last put
	/// into OnscreenControls.
	/// </summary>
	internal class Editor_NoticeboardTaskEditor : EditorMode
	{
		/// <summary>
		/// Creates every control that stays alive for the whole session. Per-row buttons and
		/// reflection-built field controls are made later by SetPanel. The bottom-bar rectangles
		/// set here are overwritten by SetPanel, which places that bar relative to the window
		/// height.
		/// </summary>
		public Editor_NoticeboardTaskEditor()
		{
			// Each button gets its click action at construction. What the New and Back actions do
			// depends on currentPanel at the moment of the click.
			this.newButton = new GUIControlButton(new Rectangle(200, 800, 100, 30), "New", new Action(this.CreateNew));
			this.backButton = new GUIControlButton(new Rectangle(320, 800, 100, 30), "Back", new Action(this.Back));
			this.deleteTask = new GUIControlButton(new Rectangle(440, 800, 100, 30), "Delete", new Action(this.DeleteCurrentTask));
			this.ShowNoticeboardCheckbox = new GUIControlCheckbox(new Rectangle(500, 800, 250, 30), "Noticeboard", this.ShowNoticeboardTasks, false, Color.White, new Action<bool>(this.ChangedShowNoticeboard));
			this.ShowNPCStoryCheckbox = new GUIControlCheckbox(new Rectangle(800, 800, 250, 30), "NPC Story", this.ShowNPCStoryTasks, false, Color.White, new Action<bool>(this.ChangedShowNPCStory));
			this.ShowWitchHunterCheckbox = new GUIControlCheckbox(new Rectangle(1100, 800, 250, 30), "WitchHunter", this.ShowWitchHunterTasks, false, Color.White, new Action<bool>(this.ChangedShowWitchHunter));
			// The filter box only stores its text in FilterTasksByName. DrawTaskList reads that
			// field each frame to hide non-matching triggers.
			this.FilterTextbox = new GUIControlTextBox(new Rectangle(500, 875, 300, 30), "", true, false, true);
			this.FilterTextbox.NameChanged = new Action<string>(this.FilterNameChanged);
			this.propertyTab = new GUIControlButton(new Rectangle(150, 130, 100, 30), "Properties", new Action(this.SetPropertyTab));
			this.conditionsTab = new GUIControlButton(new Rectangle(300, 130, 100, 30), "Conditions", new Action(this.SetConditionTab));
			this.detailsTab = new GUIControlButton(new Rectangle(450, 130, 100, 30), "Details", new Action(this.SetDetailsTab));
			this.rewardTab = new GUIControlButton(new Rectangle(600, 130, 100, 30), "Rewards", new Action(this.SetRewardsTab));
			this.nameTextBox = new GUIControlTextBox(new Rectangle(150, 180, 400, 30), "Name", false, false, true);
			this.nameTextBox.NameChanged = new Action<string>(this.ChangedName);
			this.descriptionTextBox = new GUIControlTextBox(new Rectangle(150, 240, 800, 30), "Description", false, false, true);
			this.descriptionTextBox.NameChanged = new Action<string>(this.ChangedDescription);
			this.weightingTextBox = new GUIControlTextBox(new Rectangle(150, 300, 300, 30), "Weighting", false, false, true);
			this.weightingTextBox.NameChanged = new Action<string>(this.ChangedWeighting);
			// ChangedRecurrence casts the chosen index straight back to TriggerFrequency, so the
			// index is treated as the enum's underlying value.
			this.recurrenceDropdown = new GUIControlDropdown(new Rectangle(150, 340, 200, 30), "Recurrence", UtilityFunctions.GetEnumValues(typeof(TriggerFrequency)), 0, -1, false);
			this.randomRewardCB = new GUIControlCheckbox(new Rectangle(150, 380, 250, 30), "Random Reward", true, false, Color.White, new Action<bool>(this.ChangedRandomReward));
			this.needsCharacterCB = new GUIControlCheckbox(new Rectangle(150, 420, 250, 30), "Needs Character", true, false, Color.White, new Action<bool>(this.ChangedNeedCharacter));
			this.npcStoryCB = new GUIControlCheckbox(new Rectangle(150, 460, 250, 30), "NPC Story?", true, false, Color.White, new Action<bool>(this.ChangedNPCStory));
			this.witchHunterCB = new GUIControlCheckbox(new Rectangle(150, 500, 250, 30), "Witch Hunter Task?", true, false, Color.White, new Action<bool>(this.ChangedWitchHunter));
			this.afterPrologueCB = new GUIControlCheckbox(new Rectangle(150, 540, 250, 30), "After Prologue?", true, false, Color.White, new Action<bool>(this.ChangedAfterPrologue));
			this.favourCB = new GUIControlCheckbox(new Rectangle(150, 580, 250, 30), "Favour", true, false, Color.White, new Action<bool>(this.ChangedFavour));
			this.onlyFavourCB = new GUIControlCheckbox(new Rectangle(150, 620, 250, 30), "Only Favour?", true, false, Color.White, new Action<bool>(this.ChangedOnlyFavour));
			this.recurrenceDropdown.ChangedIndex = new Action<int>(this.ChangedRecurrence);
			// Options come from TriggerTaskType, and ChangedTask casts the chosen index back to
			// that enum, just as the recurrence dropdown does.
			this.taskDropdown = new GUIControlDropdown(new Rectangle(150, 200, 200, 30), "Task Type", UtilityFunctions.GetEnumValues(typeof(TriggerTaskType)), 0, -1, false);
			this.taskDropdown.ChangedIndex = new Action<int>(this.ChangedTask);
			base.ShowObjectHighlight = false;
			// Adds the IDs 0 to 9999 to the found-items list of the shared save data before any
			// panel is shown.
			for (int i = 0; i < 10000; i++)
			{
				GameStatePlayGame.saveData.PlayerData.ItemsFound.Add(i);
			}
			// The home dropdowns built in AddInControlsForClass read their names and IDs from this
			// overview, so it has to be loaded before any property panel opens.
			GameStatePlayGame.Overview = OverviewMapSelector.LoadMapOverview("World");
			// Starts on the trigger list. Going through SetPanel also moves the bottom bar to
			// match the current window size.
			this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.LIST);
		}

		/// <summary>
		/// Returns null when currentSelectedTrigger is negative or past the end, for example -1
		/// after the first trigger is deleted. Most callers read it without checking, so they run
		/// only after a trigger has been selected.
		/// </summary>
		private NoticeboardTaskTrigger currentTaskTrigger
		{
			get
			{
				if (NoticeboardTaskManager.taskTriggers.Count > this.currentSelectedTrigger && this.currentSelectedTrigger >= 0)
				{
					return NoticeboardTaskManager.taskTriggers[this.currentSelectedTrigger];
				}
				return null;
			}
		}

		/// <summary>
		/// Checks currentConditionIdx against the selected trigger's conditions and returns null
		/// when the index falls outside them. It reads currentTaskTrigger directly, so a trigger
		/// must already be selected.
		/// </summary>
		private TriggerConditionBase currentTriggerCondition
		{
			get
			{
				if (this.currentTaskTrigger.conditions.Count > this.currentConditionIdx && this.currentConditionIdx >= 0)
				{
					return this.currentTaskTrigger.conditions[this.currentConditionIdx];
				}
				return null;
			}
		}

		/// <summary>
		/// Same bounds rule as currentTriggerCondition, applied to currentRewardIdx and the rewards
		/// list.
		/// </summary>
		private TriggerRewardBase currentTriggerReward
		{
			get
			{
				if (this.currentTaskTrigger.rewards.Count > this.currentRewardIdx && this.currentRewardIdx >= 0)
				{
					return this.currentTaskTrigger.rewards[this.currentRewardIdx];
				}
				return null;
			}
		}

		/// <summary>
		/// Same bounds rule as currentTriggerCondition, applied to currentDetailIdx and the details
		/// list.
		/// </summary>
		private TriggerDetailBase currentTriggerDetail
		{
			get
			{
				if (this.currentTaskTrigger.details.Count > this.currentDetailIdx && this.currentDetailIdx >= 0)
				{
					return this.currentTaskTrigger.details[this.currentDetailIdx];
				}
				return null;
			}
		}

		/// <summary>
		/// Fills generatedTasks with up to ten sample tasks from the selected trigger, three lines
		/// each, so at most 30 strings. A CreateTask call that returns null adds nothing, which
		/// leaves the list shorter. DrawTaskList shows the result in the right-hand column.
		/// </summary>
		private void Generate()
		{
			this.generatedTasks.Clear();
			for (int i = 0; i < 10; i++)
			{
				// The result is discarded. The call is made with a zero argument and an empty set
				// before every CreateTask.
				this.currentTaskTrigger.AreConditionsMet(0, new HashSet<int>(), false);
				NoticeboardTask sampleTask = this.currentTaskTrigger.CreateTask(0, -1);
				if (sampleTask != null)
				{
					// Only the noticeboard text goes through ReplaceItemReference. The description
					// and reward text are stored as returned.
					this.generatedTasks.Add(this.ReplaceItemReference(sampleTask.GetNoticeboardText()));
					this.generatedTasks.Add(sampleTask.GetDisplayDescription());
					this.generatedTasks.Add(sampleTask.GetRewardText());
				}
			}
		}

		/// <summary>
		/// Replaces an item tag with the item's name. For "Bring &lt;item:12&gt; now", idText
		/// becomes "12&gt; now", which has no colon before '&gt;', so it is cut at '&gt;' to "12".
		/// The tag text "&lt;item:12&gt;" is then replaced by the name of item 12. For
		/// "&lt;item:12:3&gt;", idText is "12:3&gt;", the colon at position 2 comes before '&gt;'
		/// at 4, and the ID is again "12".
		/// </summary>
		private string ReplaceItemReference(string name)
		{
			string result = name;
			if (name.Contains("<item:"))
			{
				// The offset 6 is the length of "<item:", so idText starts at the item ID.
				string idText = name.Substring(name.IndexOf("<item:") + 6);
				// A colon before the closing '>' means more data follows the ID inside the tag, so
				// the ID ends at that colon instead.
				if (idText.IndexOf(":") != -1 && idText.IndexOf(":") < idText.IndexOf(">"))
				{
					idText = idText.Remove(idText.IndexOf(":"));
				}
				else
				{
					idText = idText.Remove(idText.IndexOf(">"));
				}
				int itemID = UtilityFunctions.ParseInt(idText);
				// The replaced span runs from "<item:" to the first '>' in the whole string.
				// string.Replace swaps every copy of that exact tag text.
				result = name.Replace(name.Substring(name.IndexOf("<item:"), name.IndexOf(">") + 1 - name.IndexOf("<item:")), LootManager.FullItemLookup[itemID].Name);
			}
			return result;
		}

		private void SetDetailsTab()
		{
			this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS);
		}

		private void SetConditionTab()
		{
			this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS);
		}

		private void SetPropertyTab()
		{
			this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.PROPERTIES);
		}

		/// <summary>
		/// Steps back one level. A tab panel returns to LIST, and each property panel returns to
		/// its parent tab. DETAIL_PROPERTIES breaks out of the switch to reach the final
		/// SetPanel(DETAILS). On LIST nothing happens.
		/// </summary>
		private void Back()
		{
			switch (this.currentPanel)
			{
			default:
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.PROPERTIES:
			case Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS:
			case Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS:
			case Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS:
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.LIST);
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.CONDITION_PROPERTIES:
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS);
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.REWARD_PROPERTIES:
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS);
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.DETAIL_PROPERTIES:
				break;
			case Editor_NoticeboardTaskEditor.DisplayPanel.LIST:
				return;
			}
			this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS);
		}

		/// <summary>
		/// Switching the task type rebuilds the details tab. Each row is then tested against the
		/// task class for the new type, and the type dropdowns are trimmed again by
		/// RefineListForTasktype.
		/// </summary>
		private void ChangedTask(int newvalue)
		{
			this.currentTaskTrigger.taskType = (TriggerTaskType)newvalue;
			this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS);
		}

		private void ChangedRecurrence(int newvalue)
		{
			this.currentTaskTrigger.frequency = (TriggerFrequency)newvalue;
		}

		private void ChangedName(string newname)
		{
			this.currentTaskTrigger.Name = newname;
		}

		private void ChangedDescription(string newname)
		{
			this.currentTaskTrigger.Description = newname;
		}

		/// <summary>
		/// Text that is not a valid int, including an empty box, puts the trigger's current
		/// weighting back into the box. For example, typing "12a" over 10 shows "10" again and
		/// leaves the weighting unchanged.
		/// </summary>
		private void ChangedWeighting(string newname)
		{
			int weighting;
			if (int.TryParse(newname, out weighting))
			{
				this.currentTaskTrigger.Weighting = weighting;
				return;
			}
			this.weightingTextBox.Name = this.currentTaskTrigger.Weighting.ToString();
		}

		private void ChangedRandomReward(bool newval)
		{
			this.currentTaskTrigger.GiveRandomReward = newval;
		}

		/// <summary>
		/// The three category filters and the name filter only set fields. DrawTaskList applies
		/// them on the next frame.
		/// </summary>
		private void ChangedShowNoticeboard(bool newval)
		{
			this.ShowNoticeboardTasks = newval;
		}

		private void ChangedShowNPCStory(bool newval)
		{
			this.ShowNPCStoryTasks = newval;
		}

		private void ChangedShowWitchHunter(bool newval)
		{
			this.ShowWitchHunterTasks = newval;
		}

		private void FilterNameChanged(string newval)
		{
			this.FilterTasksByName = newval;
		}

		private void ChangedNeedCharacter(bool newval)
		{
			this.currentTaskTrigger.requiresCharacter = newval;
		}

		private void ChangedNPCStory(bool newval)
		{
			this.currentTaskTrigger.IsNPCStory = newval;
		}

		private void ChangedWitchHunter(bool newval)
		{
			this.currentTaskTrigger.IsWitchHunterTask = newval;
		}

		private void ChangedAfterPrologue(bool newval)
		{
			this.currentTaskTrigger.AfterPrologue = newval;
		}

		private void ChangedFavour(bool newval)
		{
			this.currentTaskTrigger.Favour = newval;
		}

		private void ChangedOnlyFavour(bool newval)
		{
			this.currentTaskTrigger.OnlyFavour = newval;
		}

		/// <summary>
		/// Removes the selected trigger, then moves the selection one row up so the previous
		/// trigger stays selected. Deleting index 0 leaves -1, and currentTaskTrigger then returns
		/// null. The LIST branch of SetPanel does not read the selected trigger, so calling it
		/// before the decrement is fine.
		/// </summary>
		private void DeleteCurrentTask()
		{
			NoticeboardTaskManager.taskTriggers.RemoveAt(this.currentSelectedTrigger);
			this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.LIST);
			this.currentSelectedTrigger--;
		}

		private void SetRewardsTab()
		{
			this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS);
		}

		/// <summary>
		/// Rebuilds OnscreenControls for the given panel. Setting panelChanged tells Update's
		/// control loop to stop, because a callback that called this method has replaced the list
		/// being iterated. Clearing IsInputtingText re-enables the keyboard shortcuts in Update
		/// after a text box loses its panel.
		/// </summary>
		private void SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel newpanel)
		{
			this.panelChanged = true;
			BaseGame.IsInputtingText = false;
			this.currentPanel = newpanel;
			this.SetTabButtonColors();
			// The bottom bar sits 140 pixels above the window's lower edge and is placed again on
			// every call, so it follows window resizes whenever the panel changes.
			this.newButton.UpdateLocation(200, BaseGame.GameWindowHeight - 140);
			this.backButton.UpdateLocation(BaseGame.GameWindowWidth - 300, BaseGame.GameWindowHeight - 140);
			this.deleteTask.UpdateLocation(440, BaseGame.GameWindowHeight - 140);
			this.ShowNoticeboardCheckbox.UpdateLocation(350, BaseGame.GameWindowHeight - 140);
			this.ShowNPCStoryCheckbox.UpdateLocation(550, BaseGame.GameWindowHeight - 140);
			this.ShowWitchHunterCheckbox.UpdateLocation(800, BaseGame.GameWindowHeight - 140);
			// The filter box goes 15 pixels below the noticeboard checkbox, whatever height that
			// checkbox reports.
			this.FilterTextbox.UpdateLocation(350, this.ShowNoticeboardCheckbox.Location.Y + this.ShowNoticeboardCheckbox.GetHeight() + 15);
			if (this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.LIST)
			{
				this.OnscreenControls.Clear();
				this.OnscreenControls.Add(this.newButton);
				this.OnscreenControls.Add(this.ShowNoticeboardCheckbox);
				this.OnscreenControls.Add(this.ShowNPCStoryCheckbox);
				this.OnscreenControls.Add(this.ShowWitchHunterCheckbox);
				this.OnscreenControls.Add(this.FilterTextbox);
				return;
			}
			// Always true at this point, since the LIST case has already returned. Every other
			// panel starts with the four tabs and the Back button.
			if (this.currentPanel != Editor_NoticeboardTaskEditor.DisplayPanel.LIST)
			{
				this.OnscreenControls.Clear();
				this.OnscreenControls.Add(this.propertyTab);
				this.OnscreenControls.Add(this.detailsTab);
				this.OnscreenControls.Add(this.rewardTab);
				this.OnscreenControls.Add(this.conditionsTab);
				this.OnscreenControls.Add(this.backButton);
				// Top-left corner of the first row on the list tabs. Rows are stacked 40 pixels
				// apart, and each row's type dropdown sits 600 pixels to the right.
				int xpos = 200;
				int ypos = 200;
				switch (this.currentPanel)
				{
				case Editor_NoticeboardTaskEditor.DisplayPanel.PROPERTIES:
				{
					this.OnscreenControls.Add(this.deleteTask);
					// Controls are loaded from the selected trigger before they are added, so they
					// show its current values.
					this.nameTextBox.SetName(this.currentTaskTrigger.Name);
					this.nameTextBox.SetTooltip("Name", Vector2.Zero);
					// A null description is shown as an empty box.
					this.descriptionTextBox.SetName(this.currentTaskTrigger.Description ?? "");
					this.descriptionTextBox.SetTooltip("Description", Vector2.Zero);
					this.weightingTextBox.SetName(this.currentTaskTrigger.Weighting.ToString());
					this.weightingTextBox.SetTooltip("Weighting", Vector2.Zero);
					this.randomRewardCB.SilentSet(this.currentTaskTrigger.GiveRandomReward, false);
					this.OnscreenControls.Add(this.randomRewardCB);
					this.needsCharacterCB.SilentSet(this.currentTaskTrigger.requiresCharacter, false);
					this.OnscreenControls.Add(this.needsCharacterCB);
					this.npcStoryCB.SilentSet(this.currentTaskTrigger.IsNPCStory, false);
					this.witchHunterCB.SilentSet(this.currentTaskTrigger.IsWitchHunterTask, false);
					this.afterPrologueCB.SilentSet(this.currentTaskTrigger.AfterPrologue, false);
					this.favourCB.SilentSet(this.currentTaskTrigger.Favour, false);
					this.onlyFavourCB.SilentSet(this.currentTaskTrigger.OnlyFavour, false);
					this.OnscreenControls.Add(this.npcStoryCB);
					this.OnscreenControls.Add(this.witchHunterCB);
					this.OnscreenControls.Add(this.afterPrologueCB);
					this.OnscreenControls.Add(this.favourCB);
					this.OnscreenControls.Add(this.onlyFavourCB);
					this.recurrenceDropdown.SetCurrentOption((int)this.currentTaskTrigger.frequency);
					this.OnscreenControls.Add(this.recurrenceDropdown);
					this.OnscreenControls.Add(this.nameTextBox);
					this.OnscreenControls.Add(this.descriptionTextBox);
					this.OnscreenControls.Add(this.weightingTextBox);
					return;
				}
				case Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS:
				{
					this.OnscreenControls.Add(this.newButton);
					// The test delegate captures i, which the whole loop shares. That works here
					// because SetButtonColorFromTest invokes the delegate at once, while i still
					// holds this row's index.
					int i = 0;
					while (i < this.currentTaskTrigger.conditions.Count)
					{
						GUIControlButton button = new GUIControlButton(new Rectangle(xpos, ypos, 500, 30), this.currentTaskTrigger.conditions[i].GetDisplayInfo(), TextAlignment.Center);
						button.AssociatedObject = this.currentTaskTrigger.conditions[i];
						this.SetButtonColorFromTest(delegate
						{
							// The result is ignored. The row turns red only if evaluating the
							// condition with a zero argument and an empty list throws.
							this.currentTaskTrigger.conditions[i].IsConditionMet(0, new List<int>());
						}, button);
						button.Clicked += this.ConditionClicked;
						// Right-click removes the entry by the object reference in
						// AssociatedObject, not by index, and then redraws the tab without it.
						button.RightClicked += delegate
						{
							this.currentTaskTrigger.conditions.Remove(button.AssociatedObject as TriggerConditionBase);
							this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS);
						};
						this.OnscreenControls.Add(button);
						// The dropdown lets the user replace this condition with another condition
						// type through ChangeCondition.
						this.AddDropdownForClassType<TriggerConditionBase>(xpos + 600, ypos, this.currentTaskTrigger.conditions[i], new Action<string, object>(this.ChangeCondition));
						ypos += 40;
						i++;
					}
					return;
				}
				case Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS:
				{
					this.OnscreenControls.Add(this.newButton);
					int i = 0;
					while (i < this.currentTaskTrigger.rewards.Count)
					{
						GUIControlButton button2 = new GUIControlButton(new Rectangle(xpos, ypos, 500, 30), this.currentTaskTrigger.rewards[i].GetDisplayInfo(), TextAlignment.Center);
						button2.AssociatedObject = this.currentTaskTrigger.rewards[i];
						this.SetButtonColorFromTest(delegate
						{
							// Builds a task from the trigger and creates this reward for it. An
							// exception from either step marks the row red.
							this.currentTaskTrigger.rewards[i].CreateReward(this.currentTaskTrigger.CreateTask(0, -1));
						}, button2);
						button2.Clicked += this.RewardClicked;
						button2.RightClicked += delegate
						{
							this.currentTaskTrigger.rewards.Remove(button2.AssociatedObject as TriggerRewardBase);
							this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS);
						};
						this.OnscreenControls.Add(button2);
						this.AddDropdownForClassType<TriggerRewardBase>(xpos + 600, ypos, this.currentTaskTrigger.rewards[i], new Action<string, object>(this.ChangeReward));
						ypos += 40;
						i++;
					}
					return;
				}
				case Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS:
				{
					this.OnscreenControls.Add(this.newButton);
					// Detail rows start one row lower than condition and reward rows, leaving room
					// for the task type dropdown placed at the end of this case.
					ypos += 40;
					int i = 0;
					while (i < this.currentTaskTrigger.details.Count)
					{
						GUIControlButton button3 = new GUIControlButton(new Rectangle(xpos, ypos, 500, 30), this.currentTaskTrigger.details[i].GetDisplayInfo(), TextAlignment.Center);
						button3.AssociatedObject = this.currentTaskTrigger.details[i];
						// The test object is a new task of the class that matches the trigger's
						// task type, built with the trigger's UID, which the detail then adjusts.
						// An unexpected type shows a red banner, and the row keeps its normal
						// colour.
						switch (this.currentTaskTrigger.taskType)
						{
						case TriggerTaskType.Cook_Wanted:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardCookingTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.Lost_Item:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardLostItemTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.Item_Wanted:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardItemWantedTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.Big_Request:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardRequestTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.Farm_Watering:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardFarmWateringTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.TinkererBlacksmith:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardTinkererBlacksmithTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.PrankFamily:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardPrankFamilyTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.MakeFriend:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardMakeFriendTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.GiveSimItemTrait:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardGiveSimItemTraitTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.BuyAllShopItems:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardBuyAllShopItemsTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.KillEnemies:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardKillEnemiesTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.GoddessOffering:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardGoddessOfferingTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.FarmGrowing:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardFarmGrowingTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.Mine:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardMineTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.BuyShop:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardBuyShopTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.HireSim:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardHireSimTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.WinCompetition:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardWinCompetitionTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.GoToRegions:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardGoToRegionsTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.AutoComplete:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardAutoCompleteTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.AnnualDance:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardAnnualDanceTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.ClearWitchHunterTasks:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardClearWitchHunterTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.EventParticipation:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardEventParticipationTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.FindBook:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardFindBookTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.ScriptedEvent:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardScriptedEventTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.PlayGame:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardPlayGameTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.Date:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardDateTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.CombatCounters:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardCombatCountersTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						case TriggerTaskType.CombatCombos:
							this.SetButtonColorFromTest(delegate
							{
								this.currentTaskTrigger.details[i].AdjustTask(new NoticeboardCombatComboTask(this.currentTaskTrigger.UID));
							}, button3);
							break;
						default:
							BaseGame.AddBanner("Unexpected task type: " + this.currentTaskTrigger.taskType, Color.Red);
							break;
						}
						button3.Clicked += this.DetailClicked;
						button3.RightClicked += delegate
						{
							this.currentTaskTrigger.details.Remove(button3.AssociatedObject as TriggerDetailBase);
							this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS);
						};
						this.OnscreenControls.Add(button3);
						this.AddDropdownForClassType<TriggerDetailBase>(xpos + 600, ypos, this.currentTaskTrigger.details[i], new Action<string, object>(this.ChangeDetail));
						ypos += 40;
						i++;
					}
					// Set after the rows so it shows the trigger's current type. Picking another
					// type calls ChangedTask, which rebuilds this tab.
					this.taskDropdown.SetCurrentOption((int)this.currentTaskTrigger.taskType);
					this.OnscreenControls.Add(this.taskDropdown);
					return;
				}
				// The three property panels add a type dropdown and one editor per public field of
				// the selected entry. REWARD_PROPERTIES breaks out to the call after the switch.
				case Editor_NoticeboardTaskEditor.DisplayPanel.CONDITION_PROPERTIES:
					this.AddInControlsForClass<TriggerConditionBase>(xpos, ypos, this.currentTriggerCondition, new Action<string, object>(this.ChangeConditionProperties));
					return;
				case Editor_NoticeboardTaskEditor.DisplayPanel.REWARD_PROPERTIES:
					break;
				case Editor_NoticeboardTaskEditor.DisplayPanel.DETAIL_PROPERTIES:
					this.AddInControlsForClass<TriggerDetailBase>(xpos, ypos, this.currentTriggerDetail, new Action<string, object>(this.ChangeDetailProperties));
					return;
				default:
					return;
				}
				this.AddInControlsForClass<TriggerRewardBase>(xpos, ypos, this.currentTriggerReward, new Action<string, object>(this.ChangeRewardProperties));
			}
		}

		/// <summary>
		/// Runs a trial action for a list row. If it throws, the button turns red. If it completes,
		/// the button's colour is left unchanged.
		/// </summary>
		private void SetButtonColorFromTest(Action test, GUIControlButton button)
		{
			try
			{
				test.Invoke();
			}
			catch (Exception)
			{
				button.SetColor(Color.Red);
			}
		}

		/// <summary>
		/// Adds a type dropdown at (xpos, ypos), then one control per public field starting 60
		/// pixels lower, 40 pixels per field. Each control is inserted at the front of
		/// OnscreenControls, so Update and DrawControls reach it before the tab buttons. Every
		/// callback writes straight into sourceClass through FieldInfo.SetValue.
		/// </summary>
		private void AddInControlsForClass<T>(int xpos, int ypos, object sourceClass, Action<string, object> changeClassType) where T : class
		{
			Type type = ((T)sourceClass).GetType();
			this.AddDropdownForClassType<T>(xpos, ypos, sourceClass, changeClassType);
			ypos += 60;
			// GetFields with no binding flags returns the public fields of the entry's runtime
			// type, including those it inherits. The field order sets the row order.
			FieldInfo[] fields = type.GetFields();
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo attrib = fields[i];
				// For int fields the attributes are checked in a fixed order: item, NPC, home,
				// loot table, then counter. A field with none of these gets a plain text box.
				if (attrib.FieldType.Name == "Int32")
				{
					LootTableAttribute lootTableAttribute = UtilityFunctions.TryGetAttribute<LootTableAttribute>(attrib, true);
					ItemAttribute itemAttribute = UtilityFunctions.TryGetAttribute<ItemAttribute>(attrib, true);
					NPCAttribute npcattribute = UtilityFunctions.TryGetAttribute<NPCAttribute>(attrib, true);
					HomeAttribute homeAttribute = UtilityFunctions.TryGetAttribute<HomeAttribute>(attrib, true);
					if (itemAttribute != null)
					{
						// The button shows the name of the item whose ID is stored in the field.
						// Clicking it opens an ItemPicker, which Update and DrawOverlay then run
						// on its own until it reports Finished.
						GUIControlButton button = new GUIControlButton(new Rectangle(xpos, ypos, 400, 30), LootManager.FullItemLookup[(int)attrib.GetValue((T)((object)sourceClass))].Name, TextAlignment.Center);
						button.LeftClicked = delegate()
						{
							this.itemPicker = new ItemPicker((int)attrib.GetValue((T)((object)sourceClass)), delegate(int value)
							{
								// The picker callback stores the chosen item ID and renames the
								// button, so the row reflects the new item without rebuilding the
								// panel.
								attrib.SetValue((T)((object)sourceClass), value);
								button.SetName(LootManager.FullItemLookup[value].Name);
							}, PickupType.MAX);
						};
						this.OnscreenControls.Insert(0, button);
					}
					else if (npcattribute != null)
					{
						// Finds the dropdown index of the NPC whose character ID matches the
						// stored value. If stored is 7 and the NPCs have IDs 3, 7 and 9, the
						// selection is 1. No match leaves index 0.
						string[] permanentNPCs = SimManager.GetPermanentNPCs();
						int selection = 0;
						for (int j = 0; j < permanentNPCs.Length; j++)
						{
							if (SimManager.GetCharacterID(permanentNPCs[j]) == (int)attrib.GetValue((T)((object)sourceClass)))
							{
								selection = j;
								break;
							}
						}
						GUIControlDropdown npcDropdown = new GUIControlDropdown(new Rectangle(xpos, ypos, 200, 30), attrib.Name, SimManager.GetPermanentNPCs(), selection, -1, false);
						npcDropdown.ChangedIndex = delegate(int value)
						{
							// Converts the chosen index back into a character ID, so the field
							// always holds an ID, never a list position.
							attrib.SetValue((T)((object)sourceClass), SimManager.GetCharacterID(SimManager.GetPermanentNPCs()[value]));
						};
						this.OnscreenControls.Insert(0, npcDropdown);
					}
					else if (homeAttribute != null)
					{
						// The dropdown opens at the index equal to the stored value. A change
						// stores the home ID that GetHomeID returns for the chosen home name.
						GUIControlDropdown homeDropdown = new GUIControlDropdown(new Rectangle(xpos, ypos, 200, 30), attrib.Name, GameStatePlayGame.Overview.GetAllHomes(), (int)attrib.GetValue((T)((object)sourceClass)), -1, false);
						homeDropdown.ChangedIndex = delegate(int value)
						{
							attrib.SetValue((T)((object)sourceClass), GameStatePlayGame.Overview.GetHomeID(GameStatePlayGame.Overview.GetAllHomes()[value]));
						};
						this.OnscreenControls.Insert(0, homeDropdown);
					}
					else if (lootTableAttribute != null)
					{
						// The loot table field is read and written as an index into
						// LootManager.GetLootTableNames().
						GUIControlDropdown lootTableDropdown = new GUIControlDropdown(new Rectangle(xpos, ypos, 200, 30), attrib.Name, LootManager.GetLootTableNames(), (int)attrib.GetValue((T)((object)sourceClass)), -1, false);
						lootTableDropdown.ChangedIndex = delegate(int value)
						{
							attrib.SetValue((T)((object)sourceClass), value);
						};
						this.OnscreenControls.Insert(0, lootTableDropdown);
					}
					else
					{
						CounterAttribute counterAttribute = UtilityFunctions.TryGetAttribute<CounterAttribute>(attrib, true);
						if (counterAttribute != null)
						{
							// The counter attribute's Min and Max bound the slider, which steps by
							// 1 and writes every change back to the field.
							IntVariable variable = new IntVariable((int)attrib.GetValue((T)((object)sourceClass)), counterAttribute.Min, counterAttribute.Max, 1, "{0}");
							this.OnscreenControls.Insert(0, new GUIControlSlider(new Rectangle(xpos, ypos, 400, 30), 22, attrib.Name, variable, false, TextAlignment.Left, delegate(int value)
							{
								attrib.SetValue((T)((object)sourceClass), value);
							}));
						}
						else
						{
							// Plain int fields take typed text. Text that does not parse leaves
							// the field's old value in place, and the box is not reset.
							int value = (int)attrib.GetValue((T)((object)sourceClass));
							GUIControlTextBox textbox = new GUIControlTextBox(new Rectangle(xpos, ypos, 400, 30), value.ToString(), false, false, true);
							textbox.NameChanged += delegate(string sender)
							{
								int intvalue;
								if (int.TryParse(textbox.Name, out intvalue))
								{
									attrib.SetValue((T)((object)sourceClass), intvalue);
								}
							};
							this.OnscreenControls.Insert(0, textbox);
						}
					}
				}
				else if (attrib.FieldType.Name == "Single")
				{
					FloatCounterAttribute floatCounterAttribute = UtilityFunctions.TryGetAttribute<FloatCounterAttribute>(attrib, true);
					if (floatCounterAttribute != null)
					{
						// Float fields with a FloatCounterAttribute get a slider bounded by its
						// Min and Max, stepping by 0.01.
						FloatVariable floatVariable = new FloatVariable((float)attrib.GetValue((T)((object)sourceClass)), floatCounterAttribute.Min, floatCounterAttribute.Max, 0.01f, 2, "{0}");
						this.OnscreenControls.Insert(0, new GUIControlSlider(new Rectangle(xpos, ypos, 400, 30), 22, attrib.Name, floatVariable, false, TextAlignment.Left, delegate(float value)
						{
							attrib.SetValue((T)((object)sourceClass), value);
						}));
					}
					else
					{
						// Float fields without the attribute get a text box. As with ints, text
						// that fails float.TryParse leaves the field unchanged.
						float currentFloat = (float)attrib.GetValue((T)((object)sourceClass));
						GUIControlTextBox textbox = new GUIControlTextBox(new Rectangle(xpos, ypos, 400, 30), currentFloat.ToString(), false, false, true);
						textbox.NameChanged += delegate(string sender)
						{
							float floatvalue;
							if (float.TryParse(textbox.Name, out floatvalue))
							{
								attrib.SetValue((T)((object)sourceClass), floatvalue);
							}
						};
						this.OnscreenControls.Insert(0, textbox);
					}
				}
				else if (attrib.FieldType.BaseType.Name == "Enum")
				{
					GUIControlDropdown enumDropdown = new GUIControlDropdown(new Rectangle(xpos, ypos, 300, 30), attrib.Name, UtilityFunctions.GetEnumValues(attrib.FieldType), (int)attrib.GetValue((T)((object)sourceClass)), -1, false);
					enumDropdown.ChangedIndex = delegate(int value)
					{
						attrib.SetValue((T)((object)sourceClass), value);
					};
					this.OnscreenControls.Insert(0, enumDropdown);
				}
				else if (attrib.FieldType.Name == "Boolean")
				{
					GUIControlCheckbox checkbox = new GUIControlCheckbox(new Rectangle(xpos, ypos, 200, 30), attrib.Name, (bool)attrib.GetValue((T)((object)sourceClass)), false, Color.DarkGray, delegate(bool value)
					{
						attrib.SetValue((T)((object)sourceClass), value);
					});
					this.OnscreenControls.Insert(0, checkbox);
				}
				else if (attrib.FieldType.Name == "String")
				{
					// String fields are written again on every text change, so the entry always
					// holds what the box shows.
					GUIControlTextBox textbox = new GUIControlTextBox(new Rectangle(xpos, ypos, 400, 30), (string)attrib.GetValue((T)((object)sourceClass)), true, false, true);
					textbox.NameChanged += delegate(string sender)
					{
						attrib.SetValue((T)((object)sourceClass), textbox.Name);
					};
					this.OnscreenControls.Insert(0, textbox);
				}
				else
				{
					// Any other field type gets a button that shows the field's name and has no
					// click handler, so it cannot be edited here.
					this.OnscreenControls.Insert(0, new GUIControlButton(new Rectangle(xpos, ypos, 200, 30), attrib.Name, TextAlignment.Center));
				}
				ypos += 40;
			}
		}

		/// <summary>
		/// Offers every type name deriving from T as a replacement for the entry's current type.
		/// Detail types are first trimmed for the trigger's task type. When the entry's own type is
		/// not in the list, no dropdown is added. Choosing a name calls changeClassType with that
		/// name and the entry in AssociatedObject.
		/// </summary>
		private void AddDropdownForClassType<T>(int xpos, int ypos, object sourceClass, Action<string, object> changeClassType) where T : class
		{
			List<string> enumerableOfType = UtilityFunctions.GetEnumerableOfType<T>();
			UtilityFunctions.CheckXmlIncludesAllTypes<T>();
			if (typeof(T) == typeof(TriggerDetailBase))
			{
				this.RefineListForTasktype(enumerableOfType);
			}
			if (enumerableOfType.IndexOf(sourceClass.GetType().Name) != -1)
			{
				GUIControlDropdown item = new GUIControlDropdown(new Rectangle(xpos, ypos, 350, 30), "Type", enumerableOfType.ToArray(), enumerableOfType.IndexOf(sourceClass.GetType().Name), -1, false);
				item.AssociatedObject = sourceClass;
				item.setValue = changeClassType;
				this.OnscreenControls.Insert(0, item);
			}
		}

		/// <summary>
		/// Takes out the detail type names that are not offered for four of the task types. Other
		/// task types keep the full list. List.Remove returns false for a name that is absent, so a
		/// missing name is simply ignored.
		/// </summary>
		private void RefineListForTasktype(List<string> typeList)
		{
			switch (this.currentTaskTrigger.taskType)
			{
			case TriggerTaskType.Cook_Wanted:
				typeList.Remove("TriggerDetailItemQuantity");
				typeList.Remove("TriggerDetailRegion");
				typeList.Remove("TriggerDetailWantedItem");
				return;
			case TriggerTaskType.Lost_Item:
				typeList.Remove("TriggerDetailItemQuantity");
				typeList.Remove("TriggerDetailWantedItem");
				typeList.Remove("TriggerDetailItemFromIngredients");
				typeList.Remove("TriggerDetailCookingRequestType");
				return;
			case TriggerTaskType.Item_Wanted:
				typeList.Remove("TriggerDetailItemFromIngredients");
				typeList.Remove("TriggerDetailCookingRequestType");
				typeList.Remove("TriggerDetailRegion");
				return;
			case TriggerTaskType.Big_Request:
				typeList.Remove("TriggerDetailWantedItem");
				typeList.Remove("TriggerDetailItemFromIngredients");
				typeList.Remove("TriggerDetailCookingRequestType");
				typeList.Remove("TriggerDetailRegion");
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Replaces an entry with a new instance of the chosen type at the same index. For
		/// conditions [A, B, C], changing B to TriggerConditionSeason gives [A, new season, C]. The
		/// new instance comes from its parameterless constructor, so B's field values are lost.
		/// Because the index is unchanged, a property panel rebuilt afterwards still selects the
		/// new entry.
		/// </summary>
		private void ChangeCurrentListValue<T>(string newOption, object detail, List<T> existingList) where T : class
		{
			int index = existingList.IndexOf(detail as T);
			existingList.RemoveAt(index);
			// Type.GetType with a namespace-qualified name and no assembly name searches only the
			// calling assembly and the core library. The type must therefore be in the
			// TopDownEditor namespace of this assembly.
			Type type = Type.GetType("TopDownEditor." + newOption);
			existingList.Insert(index, (T)((object)Activator.CreateInstance(type)));
			// Rebuilds whichever panel is showing, so its rows or field controls match the new
			// type.
			this.SetPanel(this.currentPanel);
		}

		/// <summary>
		/// Looks up the clicked reward by reference, stores its index for currentTriggerReward, and
		/// opens its property panel. ConditionClicked and DetailClicked below do the same for their
		/// own lists.
		/// </summary>
		private void RewardClicked(object sender)
		{
			TriggerRewardBase triggerRewardBase = (sender as GUIControlButton).AssociatedObject as TriggerRewardBase;
			if (triggerRewardBase != null)
			{
				this.currentRewardIdx = this.currentTaskTrigger.rewards.IndexOf(triggerRewardBase);
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.REWARD_PROPERTIES);
			}
		}

		private void ConditionClicked(object sender)
		{
			TriggerConditionBase triggerConditionBase = (sender as GUIControlButton).AssociatedObject as TriggerConditionBase;
			if (triggerConditionBase != null)
			{
				this.currentConditionIdx = this.currentTaskTrigger.conditions.IndexOf(triggerConditionBase);
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.CONDITION_PROPERTIES);
			}
		}

		private void DetailClicked(object sender)
		{
			TriggerDetailBase triggerDetailBase = (sender as GUIControlButton).AssociatedObject as TriggerDetailBase;
			if (triggerDetailBase != null)
			{
				this.currentDetailIdx = this.currentTaskTrigger.details.IndexOf(triggerDetailBase);
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.DETAIL_PROPERTIES);
			}
		}

		/// <summary>
		/// What New adds depends on the panel. Conditions default to a season condition, details to
		/// an item ID detail and rewards to a money reward, each appended and selected. On LIST,
		/// the manager adds a trigger, which becomes the selected one, and its properties open.
		/// PROPERTIES does nothing.
		/// </summary>
		private void CreateNew()
		{
			switch (this.currentPanel)
			{
			default:
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.PROPERTIES:
				break;
			case Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS:
				this.currentTaskTrigger.conditions.Add(new TriggerConditionSeason());
				this.currentConditionIdx = this.currentTaskTrigger.conditions.Count - 1;
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS);
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS:
				this.currentTaskTrigger.details.Add(new TriggerDetailItemID());
				this.currentDetailIdx = this.currentTaskTrigger.details.Count - 1;
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS);
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS:
				this.currentTaskTrigger.rewards.Add(new TriggerRewardMoney());
				this.currentRewardIdx = this.currentTaskTrigger.rewards.Count - 1;
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS);
				break;
			case Editor_NoticeboardTaskEditor.DisplayPanel.LIST:
				NoticeboardTaskManager.AddNewTaskTrigger();
				this.currentSelectedTrigger = NoticeboardTaskManager.taskTriggers.Count - 1;
				this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.PROPERTIES);
				return;
			}
		}

		/// <summary>
		/// The tab for the current panel is green and the others are white. On property panels no
		/// tab is green.
		/// </summary>
		private void SetTabButtonColors()
		{
			this.propertyTab.SetColor((this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.PROPERTIES) ? Color.Green : Color.White);
			this.conditionsTab.SetColor((this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS) ? Color.Green : Color.White);
			this.detailsTab.SetColor((this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS) ? Color.Green : Color.White);
			this.rewardTab.SetColor((this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS) ? Color.Green : Color.White);
		}

		/// <summary>
		/// Reports whether the mouse is over any control on screen. Update uses this on the list
		/// panel so that clicks, F5 and scrolling go to the controls rather than the list.
		/// </summary>
		public bool OnscreenControlFocused()
		{
			foreach (GUIControlBase guicontrolBase in this.OnscreenControls)
			{
				if (guicontrolBase.mouseover)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Order within a frame: an open item picker takes over completely, then F7 and mouse
		/// button 4 are handled, then the shortcuts that are ignored while text is being typed,
		/// then the controls. List clicks and scrolling come last.
		/// </summary>
		public override void Update()
		{
			// Cleared at the start of every frame, so it shows only that a panel switch happened
			// during this frame's control updates.
			this.panelChanged = false;
			if (this.itemPicker != null)
			{
				this.itemPicker.Update();
				if (this.itemPicker.Finished)
				{
					this.itemPicker.Cleanup();
					this.itemPicker = null;
				}
				return;
			}
			if (BaseGame.WasKeyPressed(Keys.F7, false))
			{
				this.CompileNoticeboardTaskList();
			}
			// The fourth mouse button acts like the Back button.
			if (BaseGame.mouseInput.HasPressedMouseButton4())
			{
				this.Back();
			}
			if (!BaseGame.IsInputtingText)
			{
				// Escape moves up the same levels as Back. On LIST it sets Finished and leaves the
				// editor instead.
				if (BaseGame.WasKeyPressed_Old(Keys.Escape, false))
				{
					if (this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.CONDITION_PROPERTIES)
					{
						this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.CONDITIONS);
					}
					else if (this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.DETAIL_PROPERTIES)
					{
						this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.DETAILS);
					}
					else if (this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.REWARD_PROPERTIES)
					{
						this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.REWARDS);
					}
					else if (this.currentPanel != Editor_NoticeboardTaskEditor.DisplayPanel.LIST)
					{
						this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.LIST);
					}
					else
					{
						this.Finished = true;
					}
				}
				// Ctrl+S saves all triggers through the manager.
				if (BaseGame.WasKeyPressed_Old(Keys.S, false) && BaseGame.IsCtrlDown(false))
				{
					NoticeboardTaskManager.SaveTriggers();
				}
				// Ctrl+D on the list appends a copy of the selected trigger with a new UID. It
				// works only when the environment user name equals the fixed value in this
				// condition. The banner text says the copy shares object data with the source
				// until a save and restart.
				if (BaseGame.WasKeyPressed_Old(Keys.D, false) && BaseGame.IsCtrlDown(false) && this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.LIST && this.currentTaskTrigger != null && Environment.UserName == "EditorAdmin")
				{
					NoticeboardTaskTrigger trigger = new NoticeboardTaskTrigger(this.currentTaskTrigger);
					trigger.UID = NoticeboardTaskManager.GetNewTriggerUID();
					NoticeboardTaskManager.taskTriggers.Add(trigger);
					BaseGame.AddBanner("Save and quit required otherwise the object data is edited in both instances", Color.Red);
				}
				if (this.currentTaskTrigger != null)
				{
					// Comma and period change the selected trigger's weighting by one. The list
					// row shows the change at once because DrawTaskList reads Weighting every
					// frame.
					if (BaseGame.WasKeyPressed(Keys.OemComma, false))
					{
						this.currentTaskTrigger.Weighting--;
					}
					if (BaseGame.WasKeyPressed(Keys.OemPeriod, false))
					{
						this.currentTaskTrigger.Weighting++;
					}
				}
			}
			GUIControlBase guicontrolBase = null;
			int i = 0;
			while (i < this.OnscreenControls.Count)
			{
				// While a control holds focus, only that control is updated, so an open dropdown
				// or active text box gets the input to itself.
				if (this.focusedControl == null || this.OnscreenControls[i] == this.focusedControl)
				{
					this.OnscreenControls[i].Update();
				}
				// The bounds check is needed because a control's Update can shrink
				// OnscreenControls, for example when a right-click removes a row.
				if (i < this.OnscreenControls.Count && this.OnscreenControls[i].IsFocused)
				{
					guicontrolBase = this.OnscreenControls[i];
				}
				// A callback called SetPanel, so OnscreenControls is now a different list. The
				// rest of this frame is skipped, and focusedControl keeps its old value.
				if (this.panelChanged)
				{
					return;
				}
				i++;
			}
			// Becomes the last control found focused this frame, or null. A null here lets every
			// control update on the next frame.
			this.focusedControl = guicontrolBase;
			if (this.currentPanel == Editor_NoticeboardTaskEditor.DisplayPanel.LIST && !this.OnscreenControlFocused())
			{
				// A click in the left half opens the properties of whichever trigger is selected.
				// DrawTaskList selects a trigger when the mouse hovers over its row.
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen && BaseGame.mouseInput.MousePosition.X < BaseGame.GameWindowWidth / 2 && this.currentTaskTrigger != null)
				{
					this.SetPanel(Editor_NoticeboardTaskEditor.DisplayPanel.PROPERTIES);
				}
				if (BaseGame.WasKeyPressed_Old(Keys.F5, false))
				{
					this.Generate();
				}
				// Each wheel notch moves the list start five triggers, kept between 0 and the last
				// trigger index (0 when there are none).
				if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
				{
					this.triggerOffset += 5;
					if (this.triggerOffset > NoticeboardTaskManager.taskTriggers.Count - 1)
					{
						this.triggerOffset = Math.Max(NoticeboardTaskManager.taskTriggers.Count - 1, 0);
					}
				}
				if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
				{
					this.triggerOffset -= 5;
					if (this.triggerOffset < 0)
					{
						this.triggerOffset = 0;
					}
				}
			}
		}

		/// <summary>
		/// Copies one tab-separated line per plain noticeboard trigger to the clipboard, leaving
		/// out NPC story and witch hunter triggers. The columns are name, task type, AfterPrologue,
		/// Favour, conditions joined with " AND ", then sample noticeboard, description and reward
		/// text. Item tags are not replaced here, unlike in Generate.
		/// </summary>
		private void CompileNoticeboardTaskList()
		{
			StringBuilder export = new StringBuilder();
			for (int i = 0; i < NoticeboardTaskManager.taskTriggers.Count; i++)
			{
				NoticeboardTaskTrigger trigger = NoticeboardTaskManager.taskTriggers[i];
				if (!trigger.IsNPCStory && !trigger.IsWitchHunterTask)
				{
					string row = string.Concat(new object[]
					{
						trigger.Name,
						"\t",
						trigger.taskType,
						"\t",
						trigger.AfterPrologue.ToString(),
						"\t"
					});
					row = row + trigger.Favour.ToString() + "\t";
					for (int j = 0; j < trigger.conditions.Count; j++)
					{
						row += trigger.conditions[j].GetDisplayInfo();
						if (j < trigger.conditions.Count - 1)
						{
							row += " AND ";
						}
					}
					trigger.AreConditionsMet(0, new HashSet<int>(), false);
					NoticeboardTask sampleTask = trigger.CreateTask(0, -1);
					// A trigger that makes no task (as in Generate) keeps its row without the
					// sample columns.
					if (sampleTask != null)
					{
						row = row + "\t" + sampleTask.GetNoticeboardText();
						row = row + "\t" + sampleTask.GetDisplayDescription();
						row = row + "\t" + sampleTask.GetRewardText();
					}
					// Line breaks inside any column are removed so each trigger stays on one line.
					export.Append(row.Replace("\r\n", "").Replace("\n", "") + "\n");
				}
			}
			GameStateEnterName.clipboardThing.PasteToClipboard(export.ToString());
		}

		/// <summary>
		/// An open item picker is drawn instead of the editor. Otherwise a paper box inset 50
		/// pixels from each edge is drawn, then the controls, then text for the current panel.
		/// </summary>
		internal override void DrawOverlay(BaseGame game)
		{
			if (this.itemPicker != null)
			{
				this.itemPicker.DrawOverlay(game);
				return;
			}
			new UI_TileBox(new Rectangle(50, 50, BaseGame.GameWindowWidth - 100, BaseGame.GameWindowHeight - 100), GameStatePlayGame.PaperTileBoxSource).Draw(game);
			this.DrawControls(game);
			switch (this.currentPanel)
			{
			case Editor_NoticeboardTaskEditor.DisplayPanel.LIST:
				this.DrawTaskList(game);
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.CONDITION_PROPERTIES:
				game.DrawStyledString(this.currentTriggerCondition.GetDisplayInfo(), new Vector2(800f, 200f), TextStyleEnum.NORMAL_BOLD, TextAlignment.Top, null, 200, 1f);
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.DETAIL_PROPERTIES:
				// Detail properties show the detail's display info and, 250 pixels below it, its
				// example text.
				game.DrawStyledString(this.currentTriggerDetail.GetDisplayInfo(), new Vector2(800f, 200f), TextStyleEnum.NORMAL_BOLD, TextAlignment.Top, null, 350, 1f);
				game.DrawStyledString(this.currentTriggerDetail.GetExamples(), new Vector2(800f, 450f), TextStyleEnum.NORMAL_BOLD, TextAlignment.Top, null, 350, 1f);
				return;
			case Editor_NoticeboardTaskEditor.DisplayPanel.REWARD_PROPERTIES:
				game.DrawStyledString(this.currentTriggerReward.GetDisplayInfo(), new Vector2(800f, 200f), TextStyleEnum.NORMAL_BOLD, TextAlignment.Top, null, 200, 1f);
				return;
			default:
				return;
			}
		}

		private void DrawCurrentTaskConditionProperties(BaseGame game)
		{
		}

		/// <summary>
		/// Draws the trigger list from triggerOffset down to listBottom, 30 pixels per row. A
		/// trigger is hidden if its category checkbox is off, or if its name does not contain the
		/// filter text, compared case-insensitively through ToUpper. With the window 1080 high,
		/// listBottom is 890 and rows sit at y 100 to 880, which is 27 rows.
		/// </summary>
		private void DrawTaskList(BaseGame game)
		{
			int rowY = 100;
			int listBottom = this.newButton.Location.Y - 50;
			for (int i = this.triggerOffset; i < NoticeboardTaskManager.taskTriggers.Count; i++)
			{
				NoticeboardTaskTrigger trigger = NoticeboardTaskManager.taskTriggers[i];
				if (trigger.IsNPCStory)
				{
					if (!this.ShowNPCStoryTasks)
					{
						continue;
					}
				}
				else if (trigger.IsWitchHunterTask)
				{
					if (!this.ShowWitchHunterTasks)
					{
						continue;
					}
				}
				else if (!this.ShowNoticeboardTasks)
				{
					continue;
				}
				// An empty filter matches every trigger.
				if (string.IsNullOrEmpty(this.FilterTasksByName) || trigger.Name.ToUpper().Contains(this.FilterTasksByName.ToUpper()))
				{
					// The number shown is i + 1, the one-based position in the full list, so rows
					// keep their numbers when others are filtered out.
					game.DrawStyledString(string.Concat(new object[]
					{
						"#",
						i + 1,
						"  ",
						trigger.Name,
						" - ",
						trigger.taskType,
						" - ",
						trigger.Weighting
					}), new Vector2(130f, rowY), (this.currentSelectedTrigger == i) ? TextStyleEnum.NORMAL_BIG_BOLD : TextStyleEnum.NORMAL_BOLD, TextAlignment.Top, null, 0, 1f);
					// Hovering over a row in the left half selects that trigger and regenerates
					// its samples once. The click that opens it is handled in Update.
					if (BaseGame.mouseInput.MousePosition.Y >= rowY && BaseGame.mouseInput.MousePosition.Y < rowY + 30 && BaseGame.mouseInput.MousePosition.X < BaseGame.GameWindowWidth / 2 && this.currentSelectedTrigger != i)
					{
						this.currentSelectedTrigger = i;
						this.Generate();
					}
					rowY += 30;
					if (rowY > listBottom)
					{
						break;
					}
				}
			}
			// The upper marker appears once the list has been scrolled down.
			if (this.triggerOffset > 0)
			{
				UI_Helpers.DrawSpriteIsMouseOver(game, 6554, new Point(240, 80));
			}
			// After the loop, rowY above listBottom means rows were cut off, so the lower scroll
			// marker is drawn.
			if (rowY > listBottom)
			{
				UI_Helpers.DrawSpriteIsMouseOver(game, 6555, new Point(240, listBottom + 25));
			}
			// The selected trigger's conditions are drawn just right of the window's middle, each
			// line placed below the previous one by its measured height.
			rowY = 100;
			if (this.currentTaskTrigger != null)
			{
				for (int j = 0; j < this.currentTaskTrigger.conditions.Count; j++)
				{
					game.DrawStyledString(this.currentTaskTrigger.conditions[j].GetDisplayInfo(), new Vector2(BaseGame.GameWindowWidth / 2 + 10, rowY), TextStyleEnum.NORMAL, TextAlignment.Top, GlobalFonts.GUIFontSmall, 0, 1f);
					rowY += (int)GlobalFonts.GUIFontSmall.MeasureString(this.currentTaskTrigger.conditions[j].GetDisplayInfo()).Y;
				}
			}
			// Sample text from Generate forms a third column, 300 pixels right of the conditions.
			rowY = 100;
			for (int k = 0; k < this.generatedTasks.Count; k++)
			{
				game.DrawStyledString(this.generatedTasks[k], new Vector2(BaseGame.GameWindowWidth / 2 + 310, rowY), TextStyleEnum.NORMAL, TextAlignment.Top, GlobalFonts.GUIFontSmall, 0, 1f);
				rowY += (int)GlobalFonts.GUIFontSmall.MeasureString(this.generatedTasks[k]).Y;
			}
		}

		/// <summary>
		/// Controls are drawn in list order. Controls inserted at the front by
		/// AddInControlsForClass are drawn first.
		/// </summary>
		private void DrawControls(BaseGame game)
		{
			for (int i = 0; i < this.OnscreenControls.Count; i++)
			{
				this.OnscreenControls[i].Draw(game, TextStyleEnum.NORMAL, null);
			}
		}

		/// <summary>
		/// ChangeDetail serves the type dropdown on a detail row, and ChangeDetailProperties serves
		/// the one on the detail property panel. Both replace the entry in place. The condition and
		/// reward pairs below follow the same pattern.
		/// </summary>
		private void ChangeDetail(string newValue, object sourceObj)
		{
			this.ChangeCurrentListValue<TriggerDetailBase>(newValue, sourceObj, this.currentTaskTrigger.details);
		}

		private void ChangeDetailProperties(string newValue, object sourceObj)
		{
			this.ChangeCurrentListValue<TriggerDetailBase>(newValue, sourceObj, this.currentTaskTrigger.details);
		}

		private void ChangeCondition(string newValue, object sourceObj)
		{
			this.ChangeCurrentListValue<TriggerConditionBase>(newValue, sourceObj, this.currentTaskTrigger.conditions);
		}

		private void ChangeConditionProperties(string newValue, object sourceObj)
		{
			this.ChangeCurrentListValue<TriggerConditionBase>(newValue, sourceObj, this.currentTaskTrigger.conditions);
		}

		private void ChangeReward(string newValue, object sourceObj)
		{
			this.ChangeCurrentListValue<TriggerRewardBase>(newValue, sourceObj, this.currentTaskTrigger.rewards);
		}

		private void ChangeRewardProperties(string newValue, object sourceObj)
		{
			this.ChangeCurrentListValue<TriggerRewardBase>(newValue, sourceObj, this.currentTaskTrigger.rewards);
		}

		/// <summary>
		/// The category filters start true, so all three kinds of trigger are listed at first.
		/// </summary>
		public bool ShowNoticeboardTasks = true;

		public bool ShowNPCStoryTasks = true;

		public bool ShowWitchHunterTasks = true;

		public string FilterTasksByName = "";

		private Editor_NoticeboardTaskEditor.DisplayPanel currentPanel;

		private GUIControlButton newButton;

		private GUIControlCheckbox ShowNoticeboardCheckbox;

		private GUIControlCheckbox ShowNPCStoryCheckbox;

		private GUIControlCheckbox ShowWitchHunterCheckbox;

		private GUIControlTextBox FilterTextbox;

		private GUIControlButton backButton;

		private GUIControlButton propertyTab;

		private GUIControlButton conditionsTab;

		private GUIControlButton detailsTab;

		private GUIControlButton rewardTab;

		private GUIControlButton deleteTask;

		private GUIControlTextBox nameTextBox;

		private GUIControlTextBox descriptionTextBox;

		private GUIControlTextBox weightingTextBox;

		private GUIControlCheckbox randomRewardCB;

		private GUIControlCheckbox needsCharacterCB;

		private GUIControlCheckbox npcStoryCB;

		private GUIControlCheckbox witchHunterCB;

		private GUIControlCheckbox afterPrologueCB;

		private GUIControlCheckbox favourCB;

		private GUIControlCheckbox onlyFavourCB;

		private GUIControlDropdown recurrenceDropdown;

		private GUIControlDropdown taskDropdown;

		private ItemPicker itemPicker;

		/// <summary>
		/// Owned by SetPanel, which clears and refills it. Update, DrawControls and
		/// OnscreenControlFocused iterate it each frame.
		/// </summary>
		private List<GUIControlBase> OnscreenControls = new List<GUIControlBase>();

		/// <summary>
		/// Filled by Generate and drawn by DrawTaskList. It is cleared only when Generate runs
		/// again.
		/// </summary>
		private List<string> generatedTasks = new List<string>();

		/// <summary>
		/// Index of the first trigger DrawTaskList considers, counted before filtering. Scrolling
		/// moves it by five.
		/// </summary>
		private int triggerOffset;

		/// <summary>
		/// Index into NoticeboardTaskManager.taskTriggers. It starts at 0 and is set by hovering a
		/// row, by CreateNew and by DeleteCurrentTask.
		/// </summary>
		private int currentSelectedTrigger;

		private int currentConditionIdx;

		private int currentRewardIdx;

		private int currentDetailIdx;

		/// <summary>
		/// Set by SetPanel and cleared at the start of each Update, so the control loop can detect
		/// a rebuild mid-frame.
		/// </summary>
		private bool panelChanged;

		/// <summary>
		/// When non-null, Update updates only this control.
		/// </summary>
		private GUIControlBase focusedControl;

		/// <summary>
		/// LIST is the top level. The next four match the tab buttons, and each of the last three
		/// is a single-entry view under the tab that Back and Escape return to.
		/// </summary>
		private enum DisplayPanel
		{
			LIST,
			PROPERTIES,
			CONDITIONS,
			DETAILS,
			REWARDS,
			CONDITION_PROPERTIES,
			REWARD_PROPERTIES,
			DETAIL_PROPERTIES
		}
	}
}
