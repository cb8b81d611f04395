/*
 * Shows a dialog for a picked-up tool, with its name, description and icon, and lets the player
 * choose a slot to bind it to before closing. Setup records the item ID and, on the keyboard path,
 * preselects a free slot. Update toggles Slot from hotbar keys, controller face buttons or mouse
 * clicks, then calls Complete to write the binding. Two paths run side by side: PC mappings, used
 * when USE_PC_MAPPINGS is set and the keyboard was last used, with slots 0 to 9 and an optional
 * equip; and the controller path, with slots 0 to 2 bound to X, Y and B. Closing takes two steps:
 * a press or on-screen button sets ExitButtonDownOnScreen, and a later check calls Complete. Draw
 * sets the mouse-over flags that the next Update reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
	class UI_ToolPickup : UI_ScreenBase
	{
		/// <summary>
		/// Set when A or Escape goes down on this screen or an on-screen close is chosen; Complete
		/// can only run once it is set. Setup and InitForUse clear it.
		/// </summary>
		bool ExitButtonDownOnScreen = false;
		/// <summary>
		/// Lets Complete run on the next Update without waiting for a key check.
		/// </summary>
		bool closedViaOnScreen = false;
		/// <summary>
		/// Tells Complete to also activate the slot after binding the item.
		/// </summary>
		bool shouldEquip = false;
		bool mouseOverClose = false;
		bool mouseOverEquipAndClose = false;

		/// <summary>
		/// Indexed by Slot + 1 in Draw, so Slot -1 shows the first frame and controller slots 0..2
		/// the rest; Slot values above 2 show the first frame.
		/// </summary>
		string[] animationFrames = new string[] { "5129", "5129_1", "5129_2", "5129_3" };

		public UI_ToolPickup(PlayerEntity parent) : base(parent)
		{
		}

		public override bool InitForUse()
		{
			closedViaOnScreen = false;
			shouldEquip = false;
			ExitButtonDownOnScreen = false;
			return base.InitForUse();
		}

		public override PlayerMode GetModeToReturnTo()
		{
			// Returns AnyKeyDismissRead when the item is 29 and a banner is still waiting for
			// any-key dismissal; otherwise the base mode.
			if (objectid == 29 && ScreenBannerManager.IsShowingAnyKeyDismiss)
			{
				return PlayerMode.AnyKeyDismissRead;
			}
			return base.GetModeToReturnTo();
		}

		internal override void Update()
		{
			CommonUpdate();

			// The press only arms the close; the WasButtonPressed / WasKeyPressed check below, or
			// an on-screen close, then calls Complete.
			if (BaseGame.IsButtonJustDown(Buttons.A) || BaseGame.IsKeyJustDown(Keys.Escape))
			{
				ExitButtonDownOnScreen = true;
			}
			if (ExitButtonDownOnScreen)
			{
				if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasKeyPressed(Keys.Escape) || closedViaOnScreen)
				{
					Complete();
				}
			}

			if (ButtonSlots.USE_PC_MAPPINGS && !BaseGame.LastUsedController)
			{
				// buttonDownOnUI comes from the base class; when it is set and UI_ACCEPT fires,
				// the dialog equips and closes.
				if (buttonDownOnUI && GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT))
				{
					EquipAndClose();
				}
				// Each hotbar key N selects slot N - 1, and pressing the key of the slot already
				// chosen clears it to -1. Example: with Slot 2, HOTBAR_3 gives -1 and HOTBAR_4
				// gives 3.
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_1))
				{
					if (Slot == 0)
					{
						Slot = -1;
					}
					else
					{
						Slot = 0;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_2))
				{
					if (Slot == 1)
					{
						Slot = -1;
					}
					else
					{
						Slot = 1;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_3))
				{
					if (Slot == 2)
					{
						Slot = -1;
					}
					else
					{
						Slot = 2;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_4))
				{
					if (Slot == 3)
					{
						Slot = -1;
					}
					else
					{
						Slot = 3;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_5))
				{
					if (Slot == 4)
					{
						Slot = -1;
					}
					else
					{
						Slot = 4;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_6))
				{
					if (Slot == 5)
					{
						Slot = -1;
					}
					else
					{
						Slot = 5;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_7))
				{
					if (Slot == 6)
					{
						Slot = -1;
					}
					else
					{
						Slot = 6;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_8))
				{
					if (Slot == 7)
					{
						Slot = -1;
					}
					else
					{
						Slot = 7;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_9))
				{
					if (Slot == 8)
					{
						Slot = -1;
					}
					else
					{
						Slot = 8;
					}
				}
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_10))
				{
					if (Slot == 9)
					{
						Slot = -1;
					}
					else
					{
						Slot = 9;
					}
				}
			}
			else
			{
				// On the controller path X, Y and B, or HOTBAR_1 to 3, toggle slots 0 to 2,
				// matching the buttons used in Complete's switch.
				if (BaseGame.WasButtonPressed(Buttons.X) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_1))
				{
					if (Slot == 0)
					{
						Slot = -1;
					}
					else
					{
						Slot = 0;
					}
				}
				if (BaseGame.WasButtonPressed(Buttons.Y) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_2))
				{
					if (Slot == 1)
					{
						Slot = -1;
					}
					else
					{
						Slot = 1;
					}
				}
				if (BaseGame.WasButtonPressed(Buttons.B) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.HOTBAR_3))
				{
					if (Slot == 2)
					{
						Slot = -1;
					}
					else
					{
						Slot = 2;
					}
				}
			}

			if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
			{
				if (!ButtonSlots.USE_PC_MAPPINGS)
				{
					// Uses the same panel rectangle as Draw; the three click targets sit 40 px
					// apart, starting at the panel's left edge + 200 and 40 px above its bottom.
					Rectangle togglePanel = new Rectangle(BaseGame.GameWindowWidth / 6, BaseGame.GameWindowHeight / 3, (BaseGame.GameWindowWidth / 3) * 2, BaseGame.GameWindowHeight / 3);

					Rectangle setHotkeyOneButton = new Rectangle(togglePanel.Left + 200, togglePanel.Bottom - 40, ButtonSlots.UI_X.Width, ButtonSlots.UI_X.Height);
					Rectangle setHotkeyTwoButton = new Rectangle(togglePanel.Left + 200 + 40, togglePanel.Bottom - 40, ButtonSlots.UI_X.Width, ButtonSlots.UI_X.Height);
					Rectangle setHotkeyThreeButton = new Rectangle(togglePanel.Left + 200 + 80, togglePanel.Bottom - 40, ButtonSlots.UI_X.Width, ButtonSlots.UI_X.Height);

					if (setHotkeyOneButton.Intersects(BaseGame.mouseInput.MousePosition))
					{
						if (Slot == 0)
						{
							Slot = -1;
						}
						else
						{
							Slot = 0;
						}
					}

					if (setHotkeyTwoButton.Intersects(BaseGame.mouseInput.MousePosition))
					{
						if (Slot == 1)
						{
							Slot = -1;
						}
						else
						{
							Slot = 1;
						}
					}

					if (setHotkeyThreeButton.Intersects(BaseGame.mouseInput.MousePosition))
					{
						if (Slot == 2)
						{
							Slot = -1;
						}
						else
						{
							Slot = 2;
						}
					}
				}
				else
				{
					// GetPCMappingAtMouse gives -1 when no slot is under the cursor; clicking the
					// chosen slot again clears it.
					int mapping = GameStatePlayGame.player.buttonSlots.GetPCMappingAtMouse();
					if (mapping != -1)
					{
						if (Slot == mapping)
						{
							Slot = -1;
						}
						else
						{
							Slot = mapping;
						}
					}
					// These flags come from the previous Draw, which sets them only on the
					// keyboard path.
					if (mouseOverEquipAndClose)
					{
						EquipAndClose();
					}
					if (mouseOverClose)
					{
						ExitButtonDownOnScreen = true;
						closedViaOnScreen = true;
					}
				}
			}
		}

		private void EquipAndClose()
		{
			// Sets closedViaOnScreen as well, so the next Update calls Complete without waiting
			// for a key.
			shouldEquip = true;
			ExitButtonDownOnScreen = true;
			closedViaOnScreen = true;
		}

		private void Complete()
		{
			if (ButtonSlots.USE_PC_MAPPINGS && !BaseGame.LastUsedController)
			{
				// Binds the item to Slot in the current combatMode.
				GameStatePlayGame.player.buttonSlots.SetPCMapping(Slot, GameStatePlayGame.player.buttonSlots.GetMapping(LootManager.GetMasterItemEntryFromUID(objectid).Name), GameStatePlayGame.player.buttonSlots.combatMode);
				if (shouldEquip)
				{
					// When the chosen slot is already the active mapping it is deactivated first,
					// then activated.
					if (GameStatePlayGame.player.buttonSlots.GetCurrentPCMapping() == Slot)
					{
						GameStatePlayGame.player.buttonSlots.DeactivatePCMapping(GameStatePlayGame.player.buttonSlots.combatMode);
					}
					GameStatePlayGame.player.buttonSlots.ActivatePCMapping(Slot, GameStatePlayGame.player.buttonSlots.combatMode);
				}
			}
			else
			{
				// Controller path: slots 0, 1 and 2 bind to X, Y and B; any other Slot, including
				// -1, binds nothing.
				switch (Slot)
				{
					case 0:
						GameStatePlayGame.player.buttonSlots.SetNewMapping(Buttons.X, GameStatePlayGame.player.buttonSlots.GetMapping(LootManager.GetMasterItemEntryFromUID(objectid).Name));
						break;
					case 1:
						GameStatePlayGame.player.buttonSlots.SetNewMapping(Buttons.Y, GameStatePlayGame.player.buttonSlots.GetMapping(LootManager.GetMasterItemEntryFromUID(objectid).Name));
						break;
					case 2:
						GameStatePlayGame.player.buttonSlots.SetNewMapping(Buttons.B, GameStatePlayGame.player.buttonSlots.GetMapping(LootManager.GetMasterItemEntryFromUID(objectid).Name));
						break;
				}
			}

			if (objectid == 29) // if CID is 29, unlock skills banner!
			{
				GameStatePlayGame.player.UnlockSkillsDpad();
			}

			Finished = true;
		}

		/// <summary>
		/// Set by Setup; Draw and Complete look the item up through LootManager with this ID.
		/// </summary>
		int objectid = -1;
		/// <summary>
		/// -1 means no slot is chosen.
		/// </summary>
		int Slot = -1;

		internal void Setup(int standinForObjectID)
		{
			Finished = false;
			ExitButtonDownOnScreen = false;
			objectid = standinForObjectID;
			Slot = -1;
			// A free slot is preselected only when the item exists in FullItemLookup; otherwise
			// Slot stays -1.
			if (ButtonSlots.USE_PC_MAPPINGS && !BaseGame.LastUsedController && LootManager.FullItemLookup.ContainsKey(objectid))
			{
				Slot = GameStatePlayGame.player.buttonSlots.GetFreePCMapping(LootManager.GetMasterItemEntryFromUID(objectid).Name);
			}
		}

		internal override void Draw(BaseGame game)
		{
			Rectangle dialogSidesTwoPanel = new Rectangle(BaseGame.GameWindowWidth / 6, BaseGame.GameWindowHeight / 3, (BaseGame.GameWindowWidth / 3) * 2, BaseGame.GameWindowHeight / 3);
			new UI_TileBox(dialogSidesTwoPanel, GameStatePlayGame.CompleteDarkTileBoxSource).Draw(game);

			game.DrawString(LootManager.GetMasterItemEntryFromUID(objectid).Name, new Vector2(BaseGame.GameWindowWidth / 2, dialogSidesTwoPanel.Top + 20), Color.Gold, GlobalFonts.HeadingsFont, true);

			game.DrawStyledString(LootManager.GetMasterItemEntryFromUID(objectid).Description, new Vector2(dialogSidesTwoPanel.Left + 50, dialogSidesTwoPanel.Top + 50), TextStyleEnum.SUPER_THIN_BLACK, TextAlignment.TOP_LEFT, null, dialogSidesTwoPanel.Width - 40);

			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.GetMasterItemEntryFromUID(objectid).spriteIdx), new Rectangle(dialogSidesTwoPanel.Right - 96, dialogSidesTwoPanel.Center.Y - 32, 64, 64), Color.White);

			if (ButtonSlots.USE_PC_MAPPINGS && !BaseGame.LastUsedController)
			{
				if (Slot != -1)
				{
					string mapping = GameStatePlayGame.player.buttonSlots.GetPCMappingName(Slot);
					if (mapping != "EMPTY")
					{
						// Slot 9 is shown as 0, matching the keyboard row, and other slots as Slot
						// + 1; for example, Slot 0 reads "slot 1".
						game.DrawString("Replace " + GameStatePlayGame.player.buttonSlots.GetPCMappingName(Slot) + " in slot " + (Slot==9?0:Slot+1), new Vector2(dialogSidesTwoPanel.Left + 240, dialogSidesTwoPanel.Bottom - 40), Color.White);
					}
					else
					{
						game.DrawString("Item will default to slot " + (Slot == 9 ? 0 : Slot + 1), new Vector2(dialogSidesTwoPanel.Left + 240, dialogSidesTwoPanel.Bottom - 40), Color.White);
					}
				}
			}
			else
			{
				// The frame is drawn at twice the source size of sprite 5129.
				Point pointToUse = BaseGame.allSprites.sprites[5129].sourceSize * new Point(2);
				SpriteSheets.DrawFrame("UI Tileset 01 - Tiles.png", animationFrames[(Slot >= -1 && Slot < animationFrames.Length - 1) ? Slot + 1 : 0], new Rectangle(new Point(dialogSidesTwoPanel.Left + 100, dialogSidesTwoPanel.Bottom - 60), pointToUse), Color.White, 0, null);
				if (Slot >= 0 && Slot < animationFrames.Length - 1)
				{
					// The item icon is drawn over the chosen slot, shifted 50 px for each slot
					// index.
					game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.GetMasterItemEntryFromUID(objectid).spriteIdx), new Rectangle(dialogSidesTwoPanel.Left + 128 + (Slot * 50), dialogSidesTwoPanel.Bottom - 28, 42, 44), Color.White);
				}

				game.DrawString(BaseGame.LastUsedController ? "Assign to slot?" : "Assign to hotkey?", new Vector2(dialogSidesTwoPanel.Left + 50, dialogSidesTwoPanel.Bottom - 60), Color.White);
			}

			_parent.buttonSlots.DrawActionIcons(game, Buttons.Back);

			if (ButtonSlots.USE_PC_MAPPINGS && !BaseGame.LastUsedController)
			{
				int mapping = GameStatePlayGame.player.buttonSlots.GetPCMappingAtMouse();
				if (mapping != -1)
				{
					GameStatePlayGame.player.buttonSlots.DrawSlotHighlight(game, mapping);
				}
				if (Slot != -1)
				{
					GameStatePlayGame.player.buttonSlots.DrawSlotHighlight(game, Slot);
				}
			}

			// Cleared every frame so the button cannot be clicked while it is hidden.
			mouseOverEquipAndClose = false;
			if (ButtonSlots.USE_PC_MAPPINGS && !BaseGame.LastUsedController && Slot != -1)
			{
				mouseOverEquipAndClose = UI_Helpers.DrawControlIndicatorIsMouseOver(game, GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Equip and close", new Point(dialogSidesTwoPanel.X + 30, dialogSidesTwoPanel.Bottom + 15));
			}

			// The Close button appears only when the item has no free PC mapping.
			if (ButtonSlots.USE_PC_MAPPINGS && !BaseGame.LastUsedController && _parent.buttonSlots.GetFreePCMapping(LootManager.GetMasterItemEntryFromUID(objectid).Name) == -1)
			{
				mouseOverClose = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Esc", "Close", new Point(dialogSidesTwoPanel.Center.X - 50, dialogSidesTwoPanel.Bottom + 15));
			}

			if (BaseGame.LastUsedController)
			{
				// On a controller, an extra hint for the accept action is drawn.
				UI_SpecificHelp.DrawControlHint(game, UIPositionManager.ToolPickup_Accept, "Esc", Buttons.A);
			}
		}

		internal override void ResolutionChange()
		{
		}
	}
}
