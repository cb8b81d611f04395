/*
 * Pet-shop browsing customer: on entering, it walks to a pet podium found by the shop, comments on
 * the pet for up to 100 ticks, then leaves. If no podium is available, it says so and leaves at
 * once. A floating bubble with the animal is drawn only while the order names a sim ID and is
 * neither accepted nor declined.
 */
using System;
using Microsoft.Xna.Framework;
using TopDownEditor.NewUI.Overlays;
using BaseGameUI = MonoProtoFramework.UI_Helpers;
using BaseGameMP = MonoProtoFramework.BaseGame;
using SpriteTypes = MonoProtoFramework.NewSprites.SpriteTypes;

namespace TopDownEditor
{
	class SimOrder_GoodStoreAnimalBrowser : SimOrder_ShopQueuer
	{

		private InteractableObject podium;

		public override SimActivity GetActivity()
		{
			return SimActivity.SHOPPING;
		}

		/// <summary>
		/// Pre-queue ticks left; a sick pet sets it to zero, so the browser leaves on the next
		/// tick.
		/// </summary>
		private int pausecount = 100;

		public SimOrder_GoodStoreAnimalBrowser(Shop shop) : base(shop, null) { }

		protected override string GetAwaitingServiceLine()
		{
			return GetCachedLine("GS_AWAITING_SERVICE");
		}

		public override string ToString()
		{
			return "Animal browser";
		}

		internal override void Draw(BaseGameMP game)
		{
			base.Draw(game);

			// ItemID is set to -1 on entry, so the bubble appears only once something else sets a
			// real sim ID; that ID is looked up in the permanent sim table and the animal is drawn
			// into a 48-pixel box.
			if (myOrder != null && myOrder.ItemID != -1
			                    && !myOrder.Accepted && !myOrder.Declined
			                    && state != OrderState.LEAVING)
			{
				Point drawPos = new Point(sim.moveComp.Location.Center.X,
					sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGameMP.gametime.TotalGameTime.TotalSeconds * 5) * 4));
				BaseGameUI.DrawCenteredSpriteAndGetDrawnSize(game, 6183, drawPos);

				// Display the animal
				if (SimManager.PermanentSimLookup.ContainsKey(myOrder.ItemID))
				{
					SimManager.PermanentSimLookup[myOrder.ItemID].AnimComp.EditorDraw(
						game,
						new Rectangle(drawPos.X - 24, drawPos.Y - 24, 48,48),
						SimManager.PermanentSimLookup[myOrder.ItemID].UniqueID,
						false);
				}


			}
		}

		protected override void HandleEnteredShop()
		{
			myOrder = new CustomerOrder();

			podium = shop.FindPetPodiumsToBrowse();

			if (podium != null)
			{
				sim.Destination = podium.GetNavPoint();
			}
			else
			{
				// Nothing to browse, so leave
				sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemNoneLeft", sim), 2.0);
				
				this.HandleLeaving();
				return;
			}
			// Set as an animal based
			myOrder.ItemID = -1;

			// Random.Next's upper bound is exclusive, so the rating is 1 to 4.
			myOrder.Rating = BaseGameMP.randgenerator.Next(1, (5));
			myOrder.SetupCustomer(sim);
			
			state = OrderState.CUSTOMPREQUEUE;
		}

		protected override void HandleCustomPreQueue()
		{
			// Comment on the pet for a while
			if (pausecount > 0)
			{
				pausecount--;

				// A healthy pet gets a comment on every tick until the count runs out.
				if (podium.stall.IsPetHealthy())
				{
					sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_CutePet", sim), 2.0);
				}
				else
				{
					sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_SickPet", sim), 2.0);

					// Shortcut don't wait for theirs
					pausecount = 0;
				}
			}
			else
			{
				HandleLeaving();
			}
		}
		
		/// <summary>
		/// Marks the order accepted, which also hides the bubble in Draw.
		/// </summary>
		internal void HandleBarterEnd()
		{
			myOrder.Accepted = true;
		}
		
	
		protected override void HandleCustomOnLeave()
		{
			return;
		}

		protected override void ReactToChoiceEnd()
		{
		}
	}
}
