/*
 * A stack of inventory cards in which one card at a time is active. ActivateCard adopts a card if
 * needed, makes it the only active one and moves it to the end of Cards. Update then shows only
 * the last two cards and sizes the list to its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Inventory
{
	class InventoryCardList : UIElementBase
	{
		public List<InventoryCard> Cards { get; private set; }

		public InventoryCard ActiveCard
		{
			get
			{
				foreach (InventoryCard card in Cards)
				{
					if (card.Active)
						return card;
				}

				return null;
			}
		}

		public UIInventory Inventory { get; private set; }

		public InventoryCardList(UIInventory inventory, Point offset) : base(inventory, new Rectangle(offset, new Point(128, 0)), false)
		{
			Inventory = inventory;
			Cards = new List<InventoryCard>();
		}

		public void ActivateCard(InventoryCard newCard)
		{
			if (!Cards.Contains(newCard))
			{
				// A card not yet in the list is reparented here before being added.
				newCard.SetParent(this, false);
				Cards.Add(newCard);
			}

			foreach (InventoryCard card in Cards)
			{
				if (card == newCard)
					card.SetActive();
				else
					card.SetInactive();
			}

			// The active card is kept last so Update's visibility rule always includes it.
			if (Cards.Last() != newCard)
			{
				Cards.Remove(newCard);
				Cards.Add(newCard);
			}

			SoundManager.PlaySound("RecipeCard-Activate", 1f, 0.25f);
		}

		protected override void Update()
		{
			Offset.Height = LowestChildBottom();

			// Only the last two entries stay visible: with four cards, indices 2 and 3 show.
			for (int i = Cards.Count - 1; i >= 0; i--)
				Cards[i].Visible = i >= Cards.Count - 2;
		}

		public void HideAll()
		{
			foreach (var card in Cards)
			{
				card.Disappear();
			}
		}

		public InventoryCard GetActiveCard()
		{
			foreach (InventoryCard card in Cards)
			{
				if (card.Active)
					return card;
			}

			return null;
		}
	}
}
