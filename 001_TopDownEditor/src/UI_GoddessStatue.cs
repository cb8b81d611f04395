/*
 * Runs the interaction screen for a goddess statue as a small state machine driven once per frame
 * by Update and Draw. A first visit passes through FIRST_UNLOCK for a single frame to record the
 * discovery, then reaches CHOICE. There the player picks between making an offering and
 * travelling, using the d-pad, the left stick, mapped left/right actions or mouse hover. Accepting
 * hands Update and Draw over to the player's gifting screen or teleport map until that sub-screen
 * reports Finished. The rectangles Draw stores are the hit areas Update tests for mouse clicks on
 * the following frame.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using static MonoProtoFramework.GUI.UIPositionManager;

namespace TopDownEditor
{
	public class UI_GoddessStatue : UI_ScreenBase
	{
		StatueState state;

		InteractableObject Statue;

		StatueOption SelectedState;

		Rectangle offeringBox;

		Rectangle travelBox;

		Rectangle statusBox;

		bool hasStuffToOffer = true;

		UI_GoddessStatus ui_GoddessStatus = new UI_GoddessStatus(null);

		public UI_GoddessStatue(PlayerEntity parent) : base(parent)
		{
		}

		public void Setup(bool firstUnlock, InteractableObject statue)
		{
			Statue = statue;
			SelectedState = StatueOption.OFFER;

			if (firstUnlock)
			{
				state = StatueState.FIRST_UNLOCK;
			}
			else
			{
				state = StatueState.CHOICE;
			}

			// Also reports whether there is anything to offer, which decides whether the offer box
			// is active or greyed out.
			hasStuffToOffer = GameStatePlayGame.player.ui_GoddessGiftingSecondEdition.InitForUse();
			ui_GoddessStatus.Init();

			// Every binding here is registered under the UI screen input id, so the single
			// id-based removal in Cleanup undoes them together.
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.ID10_UIScreen, Buttons.DPadLeft, KeyBindingType.PRESSED, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.ID10_UIScreen, Buttons.DPadRight, KeyBindingType.PRESSED, 0.2), PressRight);

			GameStatePlayGame.keybindings.SetInputManagerAction(InputManagerID.ID10_UIScreen, MappingLookup.UI_LEFT, KeyBindingType.PRESSED, PressLeft);
			GameStatePlayGame.keybindings.SetInputManagerAction(InputManagerID.ID10_UIScreen, MappingLookup.UI_RIGHT, KeyBindingType.PRESSED, PressRight);

			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.ID10_UIScreen, StickDirection.LEFT_LEFT, KeyBindingType.PRESSED, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.ID10_UIScreen, StickDirection.LEFT_RIGHT, KeyBindingType.PRESSED, 0.2), PressRight);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			// Drops all key actions under numeric id 10, including the left/right handlers added
			// in Setup.
			BaseGame.inputManager.RemoveAllKeyActionsForID(10);
		}

		private void PressRight()
		{
			// Right only moves to Travel when travelling is possible, so the selection cannot sit
			// on an inactive option.
			if(CanSelectTravel())
				SetSelectedState(StatueOption.TELEPORT);
		}

		private void PressLeft()
		{
			SetSelectedState(StatueOption.OFFER);
		}

		internal override void Update()
		{
			CommonUpdate();

			// The exit check runs before the switch: leaving the teleport map returns to CHOICE,
			// and the CHOICE case then still runs in the same frame.
			if (IsExitKeyPressed())
			{
				if (state == StatueState.CHOICE)
					Finished = true;
				else if (state == StatueState.TELEPORT)
				{
					GameStatePlayGame.player.ui_TeleportMap.Cleanup();
					state = StatueState.CHOICE;
				}
			}

			switch (state)
			{
				case StatueState.FIRST_UNLOCK:

					// Runs for exactly one frame, because the state changes to CHOICE at the end
					// of this case.
					GameStatePlayGame.saveData.PlayerData.GoddessStatuePlacesVisited.Add(GameStatePlayGame.GetCurrentMapID());

					if (_parent.ObjToInteract != null)
						_parent.ObjToInteract.SetDiscovered();

					SoundManager.PlaySound("DiscoverGoddessStatue");

					ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Goddess Statue Discovered", "");

					state = StatueState.CHOICE;

					break;

				case StatueState.CHOICE:

					// Whichever box was clicked, the action follows SelectedState; hovering a box
					// in Draw has already selected it.
					if (buttonDownOnUI)
					{
						if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.WasButtonPressed(Buttons.A) ||
							(offeringBox.Intersects(BaseGame.mouseInput.MousePosition) && GameStatePlayGame.IsPrimaryMouseButtonClicked()) ||
							(travelBox.Intersects(BaseGame.mouseInput.MousePosition) && GameStatePlayGame.IsPrimaryMouseButtonClicked()) ||
							(statusBox.Intersects(BaseGame.mouseInput.MousePosition) && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
						{
							if (SelectedState == StatueOption.OFFER)
							{
								GoToGiftingState();
							}
							else if (SelectedState == StatueOption.TELEPORT)
							{
								GoToTeleport();
							}
						}
					}

					break;

				case StatueState.GIFTING:
					GameStatePlayGame.player.ui_GoddessGiftingSecondEdition.Update();

					if (GameStatePlayGame.player.ui_GoddessGiftingSecondEdition.Finished)
					{
						GameStatePlayGame.player.ui_GoddessGiftingSecondEdition.Cleanup();

						// With only one statue visited, travel is impossible, so the screen closes
						// instead of returning to a menu with nothing else to choose.
						if(GameStatePlayGame.saveData.PlayerData.GoddessStatuePlacesVisited.Count > 1)
						{
							SelectedState = StatueOption.OFFER;
							state = StatueState.CHOICE;
						}
						else
						{
							Finished = true;
						}
					}

					break;

				case StatueState.TELEPORT:
					GameStatePlayGame.player.ui_TeleportMap.Update();

					if (GameStatePlayGame.player.ui_TeleportMap.Finished)
					{
						// The screen closes only when the global transport method shows a goddess
						// teleport; otherwise the map was left without travelling and the menu
						// comes back.
						if (GameStatePlayGame.transportMethod == TransportMethod.GoddessTeleport)
						{
							Finished = true;
						}
						else
						{
							state = StatueState.CHOICE;
						}
						GameStatePlayGame.player.ui_TeleportMap.Cleanup();
					}
					break;
			}
		}

		private void SetSelectedState(StatueOption newState)
		{
			// Draw calls this every frame while the mouse hovers a box, so the change check keeps
			// the sound to one play per switch. The state check ignores input outside the menu.
			if (SelectedState != newState && state == StatueState.CHOICE)
			{
				SelectedState = newState;

				if (SelectedState == StatueOption.OFFER)
				{
					SoundManager.PlaySound("ChooseOffering");
				}
				else
				{
					SoundManager.PlaySound("ChooseTeleport");
				}
			}
		}

		private void GoToTeleport()
		{
			state = StatueState.TELEPORT;
			GameStatePlayGame.player.ui_TeleportMap.InitForUse();
			// GoToTeleport initialises the map first and then sets its transport method to goddess
			// teleport.
			GameStatePlayGame.player.ui_TeleportMap.transportMethod = TransportMethod.GoddessTeleport;
		}

		private void GoToGiftingState()
		{
			state = StatueState.GIFTING;
			GameStatePlayGame.player.ui_GoddessGiftingSecondEdition.InitForUse();
		}

		internal override void Draw(BaseGame game)
		{
			switch (state)
			{
				case StatueState.CHOICE:
					// Draw window

					UI_Helpers.DrawMiniBox(game, "What do you wish to do?", new Point(500, 50), false);

					if (CanSelectOffer())
					{
						// Once an offering has been made, the same slot is labelled "Status"
						// instead of "Make Offering".
						offeringBox = UI_Helpers.DrawCenteredMiniBox(game, GameStatePlayGame.saveData.PlayerData.MadeOffering ? "Status" : "Make Offering", GoddessStatue_OfferingText.OnScreenPosition, SelectedState == StatueOption.OFFER);

						if (offeringBox.Intersects(BaseGame.mouseInput.MousePosition))
						{
							SetSelectedState(StatueOption.OFFER);
							// Redrawn with the highlight forced on so the hovered box looks
							// selected in the same frame.
							UI_Helpers.DrawCenteredMiniBox(game, GameStatePlayGame.saveData.PlayerData.MadeOffering ? "Status" : "Make Offering", GoddessStatue_OfferingText.OnScreenPosition, true);
						}
					}
					else
					{
						offeringBox = UI_Helpers.DrawInactiveCenteredMiniBox(game, GameStatePlayGame.saveData.PlayerData.MadeOffering ? "Status" : "Make Offering", GoddessStatue_OfferingText.OnScreenPosition);

						if (!hasStuffToOffer)
						{
							UI_Helpers.DrawInactiveCenteredMiniBox(game, "No Items To Offer", GoddessStatue_OfferingReason.OnScreenPosition);
						}
					}

					if (CanSelectTravel())
					{
						travelBox = UI_Helpers.DrawCenteredMiniBox(game, "Travel", GoddessStatue_TravelText.OnScreenPosition, SelectedState == StatueOption.TELEPORT);
						// The cost line shows the player's current count of item id 1, the same
						// item CanSelectTravel requires.
						UI_Helpers.DrawCenteredMiniBox(game, "Costs 1 Apple (" + _parent.Inventory.GetItemIDCount(1) + " in Inventory)", GoddessStatue_TravelCost.OnScreenPosition, false);

						if (travelBox.Intersects(BaseGame.mouseInput.MousePosition))
						{
							SetSelectedState(StatueOption.TELEPORT);
							UI_Helpers.DrawCenteredMiniBox(game, "Travel", GoddessStatue_TravelText.OnScreenPosition, true);
						}
					}
					else
					{
						travelBox = UI_Helpers.DrawInactiveCenteredMiniBox(game, "Travel", GoddessStatue_TravelText.OnScreenPosition);
						UI_Helpers.DrawInactiveCenteredMiniBox(game, "Costs 1 Apple", GoddessStatue_TravelCost.OnScreenPosition);
					}

					break;

				case StatueState.GIFTING:
					GameStatePlayGame.player.ui_GoddessGiftingSecondEdition.Draw(game);
					break;

				case StatueState.TELEPORT:
					GameStatePlayGame.player.ui_TeleportMap.Draw(game);
					break;
			}
		}

		private bool CanSelectOffer()
		{
			// Selectable after a past offering (for status) or when items are available; it is
			// greyed out only when neither is true.
			return GameStatePlayGame.saveData.PlayerData.MadeOffering || hasStuffToOffer;
		}

		internal override void DebugAdd()
		{
			if (state == StatueState.GIFTING)
			{
				GameStatePlayGame.player.ui_GoddessGiftingSecondEdition.DebugAdd();
			}
		}

		internal override void DebugSub()
		{
			if (state == StatueState.GIFTING)
			{
				GameStatePlayGame.player.ui_GoddessGiftingSecondEdition.DebugSub();
			}
		}

		bool CanMakeOffering()
		{
			return !GameStatePlayGame.saveData.PlayerData.MadeOffering && hasStuffToOffer;
		}

		private bool CanSelectTravel()
		{
			// Both conditions are needed: another visited statue to travel to, and at least one
			// item of id 1 in the inventory.
			return GameStatePlayGame.saveData.PlayerData.GoddessStatuePlacesVisited.Count > 1 && GameStatePlayGame.player.Inventory.ContainsItemOfID(1);
		}

		private enum StatueOption
		{
			OFFER,
			TELEPORT
		}

		private enum StatueState
		{
			FIRST_UNLOCK,
			CHOICE,
			GIFTING,
			TELEPORT
		}

		internal override void ResolutionChange()
		{

		}
	}
}
