/*
 * Runs the ghost trader's dialogue in its own root, leaving the game world unblurred. A player
 * already under the trader's curse gets a single line with no options. Otherwise, the conversation
 * goes greeting, trade, then yes or no; on yes, the bought line plays, and its end action runs
 * Transaction. Transaction closes the root, grants five random monster-filter pickups, and applies
 * a curse buff built from three distinct side-effect traits. It then shows a pop-up and broadcasts
 * a BoughtFromGhostTraderMessage.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.SpecialNPCs
{
	internal class GhostTrader : UIElementBase
	{
		public static void Open(ScriptSimBase trader)
		{
			UIRoot uirootno = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.None, null);
			uirootno.BlurGameWorld = Blurer.Modes.None;
			new GhostTrader(uirootno, trader);
		}

		public GhostTrader(UIElementBase parent, ScriptSimBase sim) : base(parent, false)
		{
			this.trader = sim;
			this.conversation = new DialogueConversation(this, sim, DialogueConversation.Modes.CustomGroup, null, false, null, 4, false, DialogueBox.Colors.Neutral, null, null);
			this.Begin();
		}

		private void Begin()
		{
			BaseGame.AddBanner("Need to program in whether the player is already cursed.");
			bool alreadyCursed = false;
			// Only an active buff of type GhostTraderCurse counts as cursed, which is the type
			// Transaction sets.
			if (GameStatePlayGame.player.activeBuff != null && GameStatePlayGame.player.activeBuff.BuffEffectType == BuffEffectType.GhostTraderCurse)
			{
				alreadyCursed = true;
			}
			if (alreadyCursed)
			{
				this.conversation.SetText("GhostTrader_AlreadyCursed", DialogueConversation.Modes.Single, false, DialogueBox.Colors.Neutral);
			}
			else
			{
				// The intro plays the whole text group, while the return and cursed lines use a
				// single line.
				if (!GameStatePlayGame.player.KnowsInfo(InfoType.NAME, this.trader.UniqueID))
				{
					this.conversation.SetText("GhostTrader_Intro", DialogueConversation.Modes.WholeGroup, false, DialogueBox.Colors.Neutral);
				}
				else
				{
					this.conversation.SetText("GhostTrader_Return", DialogueConversation.Modes.Single, false, DialogueBox.Colors.Neutral);
				}
				this.conversation.AddOption("UI_Trade", new Action(this.Trade), DialogueConversation.OptionButtons.Accept, false, null, false);
				this.conversation.AddOption("UI_Chat_Goodbye", new Action(this.Goodbye), DialogueConversation.OptionButtons.Cancel, false, null, false);
			}
			// This runs after the greeting is picked, so the first meeting shows the intro and
			// every later one shows the return line.
			GameStatePlayGame.player.AddKnownInfo(this.trader as ScriptSim_NPC, InfoType.NAME, true);
		}

		private void Trade()
		{
			this.conversation.SetText("GhostTrader_Confirm", DialogueConversation.Modes.WholeGroup, false, DialogueBox.Colors.Neutral);
			this.conversation.AddOption("UI_Yes", new Action(this.Confirmed), DialogueConversation.OptionButtons.Accept, false, null, false);
			this.conversation.AddOption("UI_No", new Action(this.Goodbye), DialogueConversation.OptionButtons.Cancel, false, null, false);
		}

		private void Goodbye()
		{
			this.conversation.SetText("GhostTrader_Goodbye", DialogueConversation.Modes.WholeGroup, false, DialogueBox.Colors.Neutral);
		}

		private void Confirmed()
		{
			this.conversation.SetText("GhostTrader_Bought", DialogueConversation.Modes.WholeGroup, false, DialogueBox.Colors.Neutral);
			// The reward waits until this line finishes, since Transaction is registered as the
			// end action rather than called directly.
			this.conversation.SetEndAction(new Action(this.Transaction));
		}

		private void Transaction()
		{
			// The root is closed first, so the reward and pop-up appear after the dialogue has
			// gone.
			base.Manager.RequestCloseRoot();
			GenericReward genericReward = GenericReward.Create(true, null);
			for (int i = 0; i < 5; i++)
			{
				int randomPickupBasedOnFilter = LootManager.GetRandomPickupBasedOnFilter(FilterForItems.MONSTER, null);
				genericReward.AddItem(randomPickupBasedOnFilter, 5, 1);
			}
			List<ItemTrait> list = new List<ItemTrait>();
			int traitCount = 3;
			// Traits are drawn with repeats rejected until three distinct ones are held, so the
			// side-effect pool needs at least three distinct traits for the loop to finish.
			while (list.Count < traitCount)
			{
				ItemTrait randomItem = ItemTraitManager.SideEffectTraits.GetRandomItem(BaseGame.randgenerator);
				if (!list.Contains(randomItem))
				{
					list.Add(randomItem);
				}
			}
			// The curse combines the chosen traits, lasts 48 units of in-game time, and is tagged
			// with the type that Begin checks on later visits.
			TraitEffect activeBuff = new TraitEffect(5, new ItemTraitDetails
			{
				itemTraits = list
			})
			{
				TimeLimit = new IngameTime(48),
				CanReplace = false,
				BuffEffectType = BuffEffectType.GhostTraderCurse
			};
			GameStatePlayGame.player.TrySetActiveBuff(activeBuff);
			PopUpBoxPrefab.PopUpSimpleText("GhostTrader_Cursed_Popup", null, null, 0, UIRoot.ClickOutsideActions.JustCloseNoEvent, 180, null, null, true, null);
			// The message carries no data; its type alone signals the purchase.
			GlobalMessageService.SendMessage<BoughtFromGhostTraderMessage>(default(BoughtFromGhostTraderMessage));
		}

		private DialogueConversation conversation;

		private ScriptSimBase trader;
	}
}
