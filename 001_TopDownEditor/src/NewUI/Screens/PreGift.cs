/*
 * Shows a small menu before gifting to an NPC. It offers a plain gift option, unless the sim is
 * the master, and one option for each task that has item requests. Open skips the menu and goes
 * straight to Gifting when the sim wants no items. Choosing an option calls Proceed, closes the
 * root and opens the matching gifting screen. The proceed flag then tells ReadyToCloseB and the
 * AfterClose handler whether the player left by cancelling. While the menu is up, any passed
 * conversation is hidden and disabled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Screens;

internal class PreGift : UIElementBase
{
    /// <summary>
    /// Set only by Proceed; read when closing to tell a chosen option apart from a cancel.
    /// </summary>
    protected bool proceed;
	private DialogueConversation conversation;

	/// <summary>
	/// The visible box is parented to a UIEmpty under parent, not to this element, which is created
	/// with zero size.
	/// </summary>
	public PreGift(UIElementBase parent, Dictionary<GameTask, List<ItemRequest>> taskList, ScriptSim_NPC sim, bool partOfChat, DialogueConversation conversation=null, Chat newChat=null) :base(parent, new Rectangle(0, 0, 0, 0), false)
	{
		UIElementBase superBox = new UIEmpty(parent, new Point(0, 0)).Align(UIElementBase.Aligns.Center);
		UIElementBase box = new UINineSlice(superBox, conversation==null? UINineSlice.Types.Paper : UINineSlice.Types.Paper_Potts, new Rectangle(0, 0, 180, 0), UINineSliceBase.Modes.ConnectingPin, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Center);
		if (conversation != null)
		{
            this.conversation = conversation;
            conversation.Visible = false;
			conversation.Disabled = DisabledValues.RootRelatedControl;
		}
		// Row width starts at 180-32 = 148 and grows to fit the widest label plus 32, capped at
		// 260 further down; a 200-pixel label gives 232 and a box width of 264.
		int x2 = box.Offset.Width - 32;
		List<Option> options = new List<Option>();

        // Rows start 16 pixels down and step by 22; a gift row plus two task rows ends at y = 82,
        // so the box height is 98.
        int y = 16;
		if (!sim.IsMaster())
		{
			var button = new Option(box, TextManager.Get("UI_Interact_Gift", null), 16, y, box.Offset.Width - 32, delegate
			{
                Proceed();
                Manager.RequestCloseRoot();
				Gifting.Open(sim, conversation, newChat);

            }, null);
			options.Add(button);
			x2 = Math.Max(x2, button.Label.RenderedWidth + 32);
			y += 22;
		}

		foreach (var task in taskList)
		{
			var button = new Option(box, task.Key.GetFormattedDisplayText(), 16, y, box.Offset.Width - 32, delegate
			{
                Proceed();
                Manager.RequestCloseRoot();
				Gifting_Tasks.Open(sim, newChat, task);
			},  task.Value);
			options.Add(button);
			x2 = Math.Max(x2, button.Label.RenderedWidth + 32);
			y += 22;
		}

		x2 = Math.Min(x2, 260);
		box.Offset.Width = x2 + 32;
		foreach (var option in options)
		{
			// Widths are set after all options exist because the final width depends on every
			// label.
			option.SetNewWidth(x2);
		}

		box.Offset.Height = y + 16;


		// Cancel closes just this root when standalone, closes all roots when a new chat exists,
		// and otherwise restores the chat's conversation. That last path dereferences newChat, so
		// partOfChat needs a non-null newChat.
		var cancelControlHint = new UI_ControlHint(Root, UIRoot.Corners.TopRight, "UI_Cancel", UIManagerBase.Actions.ButtonUp, null, false, false);
		if (!partOfChat)
		{
			if (newChat == null)
			{
				cancelControlHint.Activated += Root.Manager.RequestCloseRoot;
			}
			else
			{
				cancelControlHint.Activated += Root.Manager.RequestCloseAllRoots;
			}
		}
		else
		{
			cancelControlHint.Activated += delegate
			{
				Root.Manager.RequestCloseRoot();
				newChat.Conversation.Visible = true;
				newChat.Conversation.Disabled = DisabledValues.None;
			};
		}
	}

	protected override UIElementBase.CloseStates ReadyToCloseB()
	{
		// On a cancel, the hidden conversation's text is cleared so no stale line remains; after
		// Proceed it is left alone.
		if (conversation != null && !proceed)
		{
			conversation.SetText_FullText("", true, DialogueBox.Colors.Neutral);
			conversation.Visible = false;
		}
		return UIElementBase.CloseStates.Ready;
	}

	private void Proceed()
	{
        if (conversation != null)
        {
            conversation.HideOptions();
            conversation.Visible = false;
        }
        proceed = true;
    }

	public static void Open(ScriptSim_NPC sim, bool partOfChat, DialogueConversation conversation=null, Chat newChat=null)
	{
		Dictionary<GameTask, List<ItemRequest>> taskRequests = new Dictionary<GameTask, List<ItemRequest>>();
		// Passes taskRequests for GetItemsWantedList to fill with the requests grouped by task,
		// and those groups become the task options.
		List<ItemRequest> list = sim.GetItemsWantedList(null, false, taskRequests);
		if (list.Count==0)
		{
			Gifting.Open(sim, conversation, newChat);
			return;
		}

		UIRoot root;
		root = UIManagerBase.Instance.AddNewRoot();
		// Without a conversation, clicking outside closes the menu; with one, the root's
		// outside-click function is used instead.
		root.ClickOutsideAction = conversation==null? UIRoot.ClickOutsideActions.Close : UIRoot.ClickOutsideActions.ClockOutsideActionFunction;


		var preGift = new PreGift(root, taskRequests, sim, partOfChat, conversation, newChat);

		if (partOfChat)
		{
			// When the chat's menu closes without a choice, the chat is told the task returned
			// false.
			root.AfterClose += delegate
			{
                if (!preGift.proceed)
                {
					newChat?.ReturnFromTask(false);
                }
			};
		}
	}

	/// <summary>
	/// One clickable row: a list_item background, a left-aligned label truncated with an ellipsis,
	/// and right-aligned icons for each requested item.
	/// </summary>
	private class Option : UIElementBase
	{
		public UILabel Label { get; private set; }
		private ThreeSlice threeSlice;
		private UIFeature_Pressable pressable;
		private int items;


		public Option(UIElementBase parent, string text, int x, int y, int width, Action action, List<ItemRequest> itemRequests) : base(parent, new Rectangle(x, y, width, 20), true)
		{
			threeSlice = new ThreeSlice(this, "UI/ThreeSlice", "list_item", new Point(0, y), width, null, 0, false, false, TextStyleEnum.HeaderWhiteScaled2x, true, false, null) { Selectable = true };

			pressable = (UIFeature_Pressable)AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.ButtonRight, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Keyboard), true);
			pressable.Clicked += action;

			Label = new UILabel(threeSlice, "", new Rectangle(4, 2, int.MaxValue, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Program, false, true) { TruncateWithEllipsis = true };
			Label.SetText(text, false);

			// Icons are placed by index, 8 pixels in from the right and then 14 more per slot (-8,
			// -22, …). A request with a negative UID is skipped but still uses up its slot.
			for (int i = 0; itemRequests != null && i < itemRequests.Count; i++)
			{
				if (itemRequests[i].UID >= 0)
				{
					UIPickupableObject uiPickupableObject = new UIPickupableObject(threeSlice, LootManager.FullItemLookup[itemRequests[i].UID], true, false) { DrawStars = false, DrawQuantity = UIPickupableObject.NumberModes.None }.Align(UIElementBase.Aligns.Right) as UIPickupableObject;
					uiPickupableObject.Offset.Y = 1;
					uiPickupableObject.Offset.X = i * -14 - 8;
					items++;

					// The icon is greyed when the player holds fewer than are still needed (Count
					// - Given); a request of 3 with 1 given and 1 held is greyed.
					if (GameStatePlayGame.player.Inventory.GetItemIDCount(itemRequests[i].UID) < itemRequests[i].Count - itemRequests[i].Given)
					{
						uiPickupableObject.OverrideGrayscale = true;
					}
				}
			}
		}

		public void SetNewWidth(int width)
		{
			Offset.Width = width;
		    threeSlice.Offset.Width = width;
		    // Space is reserved for the icons: width 200 with two items leaves 200-8-28 = 164 for
		    // the text.
		    Label.Offset.Width = width - 8 - items * 14;
			// Setting the text again makes the ellipsis truncation apply to the new width.
			Label.SetText(Label.RawText, false);
		}

		protected override void Update()
		{
			// Hover nudges the background down one pixel and highlights it. Keyboard selection
			// highlights it without moving it, and any other state resets both.
			if (pressable.State == UIFeature_Pressable.States.Hovering)
			{
				threeSlice.Offset.Y = 1;
				threeSlice.SetSprite("list_item_selected");
			}
			else if (pressable.State == UIFeature_Pressable.States.Selected)
			{
				threeSlice.SetSprite("list_item_selected");
			}
			else
			{
				threeSlice.Offset.Y = 0;
				threeSlice.SetSprite("list_item");
			}
		}
	}
}
