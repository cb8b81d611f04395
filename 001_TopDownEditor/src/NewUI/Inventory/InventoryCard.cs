/*
 * Recipe-style cards in the inventory hold checkboxes, and each box tracks whether a required
 * ingredient or item trait is covered by the player's current selection. Each frame a CheckBox
 * rebuilds its state from the inventory's selectable item list and shows a tick to match. The card
 * can also poll all its boxes through HasIngredientCheckbox and HasCheckedAllOfIngredient.
 * SetActive fades the card in, raises it among its parent's children and sets Active; SetInactive
 * and Disappear clear it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor;

namespace TopDownEditor.NewUI.Inventory
{
	class InventoryCard : UIElementBase
	{
		public InventoryCard(InventoryCardList parent, Rectangle offset) : base(parent, offset, false) { }

		public bool Active { get; private set; }

		public void SetActive()
		{
			AnimateIn(AnimationTypes.FadeOnlyAlternate);
			Parent.BringChildToTop(this);
			Active = true;
		}

		public void SetInactive()
		{
			Active = false;
		}

		public void Disappear()
		{
			Active = false;
		}

		public bool HasIngredientCheckbox(int uniqueId)
		{
			foreach (UIElementBase element in children)
			{
				if (element is CheckBox)
				{
					CheckBox checkBox = element as CheckBox;
					if (checkBox.PickupableObject?.UniqueID == uniqueId)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Refreshes each box's state first, so the answer does not depend on whether Update has
		/// run this frame. Returns false as soon as a box for this id is still Off; a card with no
		/// box for the id returns true.
		/// </summary>
		public bool HasCheckedAllOfIngredient(int uniqueId)
		{
			foreach (UIElementBase element in children)
			{
				if (element is CheckBox)
				{
					CheckBox checkBox = element as CheckBox;
					checkBox.CheckChecked();
					if (checkBox.PickupableObject?.UniqueID == uniqueId && checkBox.State == CheckBox.States.Off)
						return false;
				}
			}
			return true;
		}

		public class CheckBox : UIElementBase
		{
			/// <summary>
			/// Set only by the item constructor; trait boxes leave it null and match on trait
			/// instead.
			/// </summary>
			public PickupableObject PickupableObject { get; private set; }
			public States State { get; private set; }
			/// <summary>
			/// Ordered list of sibling checkboxes; CheckChecked uses this order to decide which of
			/// several boxes for the same item get ticked.
			/// </summary>
			private List<CheckBox> checkBoxList;
			private ItemTrait trait;

			private UISprite tickSprite;
			private UISprite semitickSprite;
			private float count;
			private UIInventory inventory;

			public enum States { Off, Semi, Checked }

			/// <summary>
			/// Trait box: ticked when any selected item with a use proverb carries this trait.
			/// </summary>
			public CheckBox(UIElementBase parent, List<CheckBox> checkBoxList, Point offset, ItemTrait trait, UIInventory inventory) : base(parent, new Rectangle(offset, new Point(10)), false)
			{
				this.trait = trait;
				this.inventory = inventory;

				new UISprite(this, "UI/Inventory", "recipe_checkbox", Point.Zero);
				tickSprite = new UISprite(this, "UI/Inventory", "recipe_checkbox_tick", Point.Zero);
				semitickSprite = new UISprite(this, "UI/Inventory", "recipe_checkbox_semitick", Point.Zero);
				tickSprite.Visible = false;
				semitickSprite.Visible = false;
				this.checkBoxList = checkBoxList;
			}

			/// <summary>
			/// Item box: ticked when enough selected items share this object's UniqueID.
			/// </summary>
			public CheckBox(UIElementBase parent, List<CheckBox> checkBoxList, Point offset, PickupableObject pickupable, UIInventory inventory) : base(parent, new Rectangle(offset, new Point(10)), false)
			{
				trait = ItemTrait.None;
				PickupableObject = pickupable;
				this.inventory = inventory;

				new UISprite(this, "UI/Inventory", "recipe_checkbox", Point.Zero);
				tickSprite = new UISprite(this, "UI/Inventory", "recipe_checkbox_tick", Point.Zero);
				semitickSprite = new UISprite(this, "UI/Inventory", "recipe_checkbox_semitick", Point.Zero);
				tickSprite.Visible = false;
				semitickSprite.Visible = false;
				this.checkBoxList = checkBoxList;
			}

			protected override void Update()
			{
				count++;

				// State is rebuilt every frame from the current selection before the sprites are
				// updated.
				CheckChecked();

				switch (State)
				{
					case States.Off:
						tickSprite.Visible = false;
						semitickSprite.Visible = false;
						break;
					case States.Semi:
						semitickSprite.Visible = true;
						tickSprite.Visible = false;
						break;
					case States.Checked:
						tickSprite.AnimateIn(AnimationTypes.Deviate, 3f, 0.5f, 0f, true);
						semitickSprite.Visible = false;
						break;
				}
			}

			/// <summary>
			/// Scratch buffer shared by every checkbox, cleared at the start of CheckChecked and on
			/// each way out of it.
			/// </summary>
			private static List<SelectedItem> tempList = new List<SelectedItem>();
			

			public void CheckChecked()
			{
				// Starts from Off, so a box stays unticked when the inventory has no selectable
				// list.
				State = States.Off;
				tempList.Clear();
				int numberOfSelected = 0;
				if (inventory.SelectableItemList != null)
				{
					tempList.AddRange(inventory.SelectableItemList.items);
					tempList.AddRange(inventory.SelectableItemList.itemsEggAndFlour);
					if (PickupableObject != null)
					{
						foreach (SelectedItem item in tempList)
						{
							if (item.PickupableObject?.PickupableObject?.UniqueID == PickupableObject.UniqueID)
							{
								numberOfSelected++;
							}
						}

						// Subtracts one for each box with the same id, up to and including this
						// one, so numberOfSelected ends as the selected count minus this box's
						// position among them. With one matching item selected and two boxes for
						// it, the first box gets 1 - 1 = 0 and ticks, and the second gets 1 - 2 =
						// -1 and stays Off.
						foreach (CheckBox checkBox in checkBoxList) 
						{
							if (checkBox.PickupableObject?.UniqueID == PickupableObject.UniqueID)
							{
								numberOfSelected--;
							}

							if (checkBox == this)
								break;
						}
					}

					foreach (SelectedItem item in tempList)
					{
						// A trait box ticks on the first matching trait and returns at once; the
						// item branch below keeps looping but can only set Checked.
						if (trait != ItemTrait.None)
						{
							if (item.PickupableObject != null && item.PickupableObject.PickupableObject != null && item.PickupableObject.PickupableObject.HasUseProverb())
							{
								ItemTraitDetails details = ItemTraitManager.GetTraitInfoForItem(item.PickupableObject.PickupableObject.UniqueID);
								if (details != null)
								{
									foreach (ItemTrait itemTrait in details.itemTraits)
									{
										if (itemTrait == trait)
										{
											State = States.Checked;
											tempList.Clear();
											return;
										}
									}
								}
							}
						}
						else if (PickupableObject != null)
						{
							if (item.PickupableObject?.PickupableObject != null && numberOfSelected >= 0 && item.PickupableObject.PickupableObject.UniqueID == PickupableObject.UniqueID)
							{
								State = States.Checked;
							}
						}
					}
				}
				
				tempList.Clear();
			}
		}
	}
}
