/*
 * Opens the goddess statue menu as its own UI root, with hints to close, show help, make or view
 * offerings, and travel. On the first visit, the tutorial banner is shown and existing roots are
 * cleared before the menu is added. Help also marks the tutorial as done, so later visits stack
 * the root on top instead. When an offering has been made, the offered items are drawn on the
 * bowls sprite. Offerings and Travel both close this root before opening their own screen, so the
 * statue menu is not left underneath them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.GoddessOfferings
{
	internal class GoddessStatue
	{
		public static void Open()
		{
			UIRoot root;
			// Help runs before the root is created, and because Help sets the tutorial flag, this
			// branch is taken only once per save.
			if (!GameStatePlayGame.saveData.PlayerData.GoddessStatueTutorialCompleted)
			{
				GoddessStatue.Help();
				root = UIManagerBase.Instance.AddNewRootAfterCurrentRootsCleared(false, true, true, UIRoot.SoundSets.ShopIn);
			}
			else
			{
				root = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.ShopIn, null);
			}
			// Close and Help both sit in the bottom-right corner, while the offerings and travel
			// hints share the bottom middle.
			new UI_ControlHint(root, UIRoot.Corners.BottomRight, "UI_Close", UIManagerBase.Actions.Back, default(Buttons?), false, false, false, UIControlHintBase.Modes.RegisterBlocks, default(Keys?), null).Activated += new Action(UIManagerBase.Instance.RequestCloseRoot);
			new UI_ControlHint(root, UIRoot.Corners.BottomRight, "UI_Help", UIManagerBase.Actions.Help, default(Buttons?), false, false, false, UIControlHintBase.Modes.RegisterBlocks, default(Keys?), null).Activated += new Action(GoddessStatue.Help);
			// The label offers to make offerings only on a goddess day when no offering has been
			// made yet; at any other time the same button just views them.
			UI_ControlHint offeringsHint = new UI_ControlHint(root, UIRoot.Corners.BottomMiddle, (GameStatePlayGame.IsGoddessDay() && !GameStatePlayGame.saveData.PlayerData.MadeOffering) ? "UI_GoddessOfferings_MakeOfferings" : "UI_GoddessOfferings_ViewOfferings", UIManagerBase.Actions.Start, default(Buttons?), false, false, false, UIControlHintBase.Modes.RegisterBlocks, default(Keys?), null);
			UI_ControlHint travelHint = new UI_ControlHint(root, UIRoot.Corners.BottomMiddle, "UI_GoddessOfferings_TravelButton", UIManagerBase.Actions.Jump, default(Buttons?), false, false, false, UIControlHintBase.Modes.RegisterBlocks, default(Keys?), null);
			// Travel stays visible but is marked illegal when the inventory holds no item of ID 1.
			if (GameStatePlayGame.player.Inventory.GetItemIDCount(1) == 0)
			{
				travelHint.Disabled = UIElementBase.DisabledValues.Illegal;
			}
			offeringsHint.Activated += new Action(GoddessStatue.Offerings);
			travelHint.Activated += new Action(GoddessStatue.Travel);
			// The bowls and statue head are children of their hints and sit 64 pixels above them,
			// so they follow the hint layout set below.
			UIElementBase bowls = new UISprite(offeringsHint, "UI/GoddessOffering", "bowls", new Point(0, -64)).Align(UIElementBase.Aligns.BottomMiddle);
			UIElementBase statueHead = new UISprite(travelHint, "UI/GoddessOffering", "statue_head", new Point(0, -64)).Align(UIElementBase.Aligns.BottomMiddle);
			root.CentralBottomControlHintOffset = -128;
			root.CentralBottomControlHintSpread = 16;
			if (GameStatePlayGame.saveData.PlayerData.MadeOffering)
			{
				// There are three bowl slots, and each slot pairs an item ID with the star rating
				// it was offered at.
				for (int i = 0; i < 3; i++)
				{
					int itemId = GameStatePlayGame.saveData.PlayerData.offeringData.NewUI_ItemsOffered[i];
					int starRating = GameStatePlayGame.saveData.PlayerData.offeringData.NewUI_ItemRatingsOffered[i];
					// A negative ID means that bowl is empty, and nothing is drawn for it.
					if (itemId >= 0)
					{
						UIPickupableObject offeredItem = new UIPickupableObject(bowls, new PickupableObject(LootManager.FullItemLookup[itemId])
						{
							StarRating = starRating
						}, false, false).Align(UIElementBase.Aligns.BottomMiddle) as UIPickupableObject;
						offeredItem.DrawQuantity = UIPickupableObject.NumberModes.None;
						offeredItem.MaximiseStars();
						// Slot 1 sits raised 24 pixels in the middle, while slots 0 and 2 flank it
						// 40 pixels to the left and right, 8 pixels lower.
						if (i == 1)
						{
							offeredItem.Offset.Location = new Point(0, -24);
						}
						if (i == 0)
						{
							offeredItem.Offset.Location = new Point(-40, 8);
						}
						if (i == 2)
						{
							offeredItem.Offset.Location = new Point(40, 8);
						}
					}
				}
			}
		}

		private static void Help()
		{
			GameStatePlayGame.saveData.PlayerData.GoddessStatueTutorialCompleted = true;
			ScreenBannerManager.SetupTextToDisplay(BannerType.Tutorial, TextManager.Get("GoddessStatueInstructionsTitle", null), TextManager.Get("GoddessStatueInstructions", null), -1.0, -1, -1, true, false, false);
		}

		private static void Offerings()
		{
			UIManagerBase.Instance.RequestCloseRoot();
			GoddessOfferings.Open();
		}

		private static void Travel()
		{
			UIManagerBase.Instance.RequestCloseRoot();
			UIWorldMap.Open(UIWorldMap.Types.GoddessWarp, null, null);
		}
	}
}
