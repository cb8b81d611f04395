/*
 * Runs the priest's dialogue in a root that leaves the game world unblurred. Begin picks a
 * greeting from the marriage and binding-band state, then AddOptions offers at most one of
 * divorce, marriage or binding band, followed by blessing water and goodbye. Most branches end by
 * calling Begin or AddOptions again, so the conversation loops back to the menu. It ends when the
 * player says goodbye, marries or takes the binding band, since those paths close the root.
 * Divorce costs a fixed 500 brass, which is checked before any charge.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.SpecialNPCs
{
	internal class Priest : UIElementBase
	{
		public static void Open(ScriptSimBase priest)
		{
			UIRoot uirootno = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.None, null);
			uirootno.BlurGameWorld = Blurer.Modes.None;
			new Priest(uirootno, priest);
		}

		public Priest(UIElementBase parent, ScriptSimBase sim) : base(parent, false)
		{
			this.conversation = new DialogueConversation(this, sim, DialogueConversation.Modes.CustomGroup, null, false, null, 4, false, DialogueBox.Colors.Neutral, null, null);
			this.Begin();
		}

		/// <summary>
		/// Married means the stored partner ID is a key in the permanent sim lookup; an ID with no
		/// sim there counts as unmarried.
		/// </summary>
		private bool PlayerIsMarried()
		{
			return SimManager.PermanentSimLookup.ContainsKey(GameStatePlayGame.saveData.PlayerData.Partner);
		}

		private void Begin()
		{
			// The greeting tests only marriage and the pie-plus-binding-band condition, while
			// AddOptions also checks marriage time between them.
			if (this.PlayerIsMarried())
			{
				this.conversation.SetText_FullText(TextManager.Get("PriestHello", null), true, DialogueBox.Colors.Neutral);
			}
			else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Pie_of_You_and_I) && GameStatePlayGame.player.ptm.CanGiveBindingBand())
			{
				this.conversation.SetText_FullText(TextManager.Get("PriestExchange", null), true, DialogueBox.Colors.Neutral);
			}
			else
			{
				this.conversation.SetText_FullText(TextManager.Get("PriestBindingBand", null), true, DialogueBox.Colors.Neutral);
			}
			this.AddOptions();
		}

		private void AddOptions()
		{
			PlayerTaskManager ptm = GameStatePlayGame.player.ptm;
			// The checks run in priority order, so a married player is offered only divorce, even
			// when the marriage or binding band conditions also hold.
			if (this.PlayerIsMarried())
			{
				this.conversation.AddOption("PriestOptionDivorce", new Action(this.Divorce), DialogueConversation.OptionButtons.Accept, false, null, false);
			}
			else if (ptm.IsMarriageTime())
			{
				this.conversation.AddOption("PriestOptionMarriage", new Action(this.Marriage), DialogueConversation.OptionButtons.Accept, false, null, false);
			}
			else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Pie_of_You_and_I) && ptm.CanGiveBindingBand())
			{
				this.conversation.AddOption("PriestOptionBindingBand", new Action(this.BindingBand), DialogueConversation.OptionButtons.Accept, false, null, false);
			}
			// Blessing and goodbye are added in every state, after the optional first choice.
			this.conversation.AddOption("PriestOptionBless", new Action(this.BlessWater), DialogueConversation.OptionButtons.AltAccept, false, null, false);
			this.conversation.AddOption("PriestOptionBye", new Action(base.Manager.RequestCloseRoot), DialogueConversation.OptionButtons.Cancel, false, null, false);
		}

		private void BindingBand()
		{
			// If the band should not be given, control falls back to Begin, which rebuilds the
			// greeting and options.
			if (GameStatePlayGame.player.ptm.ShouldGiveBindingBand())
			{
				this.conversation.SetText_FullText(TextManager.Get("PriestGiveBindingBand", null), true, DialogueBox.Colors.Neutral);
				this.conversation.ShowItem(ItemLookup.Binding_Band);
				this.conversation.AddOption("UI_Accept", new Action(this.ReceiveBindingBand), DialogueConversation.OptionButtons.Accept, false, null, false);
				return;
			}
			this.Begin();
		}

		private void Marriage()
		{
			// The root closes before the wedding cutscene starts with the partner character ID
			// from the task manager.
			base.Manager.RequestCloseRoot();
			GameStatePlayGame.StartWeddingCutscene(GameStatePlayGame.player.ptm.GetMarriagePartnerCharacterID());
		}

		private void Divorce()
		{
			// The text is filled with the current partner's display name and the cost as a cached
			// string.
			this.conversation.SetText_FullText(TextManager.GiveMeRandomTextFromGroupWithSubstitution("PriestAskDivorce", SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner].DisplayName, StringCache.Get(DIVORCE_COST), null), true, DialogueBox.Colors.Neutral);
			this.conversation.AddOption("PriestOptionDivorce", new Action(this.ActionDivorce), DialogueConversation.OptionButtons.Accept, false, null, false);
			this.conversation.FocusBrassCounter();
			// Cancel goes back to Begin, so the greeting and menu are shown again.
			this.conversation.AddOption("UI_Cancel", new Action(this.Begin), DialogueConversation.OptionButtons.Cancel, false, null, false);
		}

		private void ActionDivorce()
		{
			// Example: with 499 brass the player is refused and nothing is charged; with 500 or
			// more, DivorcePartner is called with the full 500.
			if (GameStatePlayGame.player.BrassCount < DIVORCE_COST)
			{
				this.conversation.SetText_FullText(TextManager.Get("PriestCannotAffordDivorce", null), true, DialogueBox.Colors.Neutral);
				this.AddOptions();
				return;
			}
			GameStatePlayGame.DivorcePartner(DIVORCE_COST);
			this.conversation.SetText_FullText(TextManager.GiveMeTextFromSingleLineGroup("DivorceMessage", null, true, ""), true, DialogueBox.Colors.Neutral);
			// The options are rebuilt after the divorce, so the menu reflects whatever state
			// DivorcePartner leaves.
			this.AddOptions();
		}

		private void BlessWater()
		{
			bool blessed = false;
			// The first matching water bottle is turned into blessed water right away. Accept only
			// shows it in the item collection overlay and returns to the greeting.
			ItemContainer bottle = GameStatePlayGame.player.Inventory.GetBottle(BottleContent.WATER, true);
			if (bottle != null)
			{
				bottle.contents = BottleContent.BLESSED_WATER;
				this.conversation.SetText_FullText(TextManager.Get("PriestBlessedWater", null), true, DialogueBox.Colors.Neutral);
				this.conversation.ShowItem(ItemLookup.Blessed_Water);
				this.conversation.AddOption("UI_Accept", new Action(this.ReceiveBlessedWater), DialogueConversation.OptionButtons.Accept, false, null, false);
				blessed = true;
			}
			// Without a water bottle, the refusal is shown and the menu is offered again.
			if (!blessed)
			{
				this.conversation.SetText_FullText(TextManager.Get("PriestNoWater", null), true, DialogueBox.Colors.Neutral);
				this.AddOptions();
			}
		}

		private void ReceiveBlessedWater()
		{
			Overlays.MainOverlay.ItemCollection.AddBlock(GameStatePlayGame.player.Inventory.GetBottle(BottleContent.BLESSED_WATER, true), null, false);
			this.Begin();
		}

		private void ReceiveBindingBand()
		{
			// The root closes first; then the band is taken, one item of ID 472 is removed, and
			// sims are refreshed for the new task state, in that order.
			base.Manager.RequestCloseRoot();
			GameStatePlayGame.player.ItemsFound.Remove(308);
			GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(ItemLookup.Binding_Band), true, false, true);
			GameStatePlayGame.player.Inventory.RemoveOneItemOfID(472);
			GameStatePlayGame.HandleSimsOnTaskState();
		}

		/// <summary>
		/// The cost in brass, used for the affordability check, the charge and the quoted text.
		/// </summary>
		private const int DIVORCE_COST = 500;

		private DialogueConversation conversation;
	}
}
