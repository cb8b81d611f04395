/*
 * Lets the player pick one of their unassigned, living, not-for-sale animals and a price, then
 * assigns that animal to a stall. SetInitialValues must supply the stall before InitForUse;
 * otherwise InitForUse returns false. InitForUse then builds the candidate list and registers
 * input actions under ID 2, which Cleanup removes together. Update runs in one of two modes chosen
 * by setPrice: browsing the list or editing the price, and accepting in either mode calls SetPet
 * and finishes. Draw scrolls a five-wide window over the list, can move the highlight on mouse
 * hover, and records the mouse-over flags that the next Update reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
	class UI_AnimalSelect : UI_ScreenBase
	{
		/// <summary>
		/// These flags are written in Draw and read in the following Update, so a click acts on
		/// hover state from the previous frame.
		/// </summary>
		bool mouseOverAccept = false;
		bool mouseOverExit = false;
		bool mouseOverAdjustPrice = false;
		bool mouseOverRight = false;
		bool mouseOverLeft = false;

		/// <summary>
		/// Index into toPickFrom; PressLeft and PressRight keep it within 0 to Count - 1.
		/// </summary>
		int currentHighlight = 0;
		/// <summary>
		/// While true, left and right are ignored, the price widget is updated, and exit goes back
		/// to browsing instead of closing the screen.
		/// </summary>
		bool setPrice = false;
		List<ScriptSim_Animal> toPickFrom = null;
		Component_Stall currentStall = null;
		UI_PricingWidget priceWidget = new UI_PricingWidget();

		/// <summary>
		/// Index of the first of up to five animals drawn in the row.
		/// </summary>
		int toPickOffset = 0;

		public UI_AnimalSelect(PlayerEntity parent) : base(parent) 
		{
			UsesButtonSlots = false;
		}
		public override bool InitForUse()
		{
			base.InitForUse();

			SetupKeys();
			// Returns before the list is rebuilt, so toPickFrom keeps whatever it held from the
			// previous use.
			if(currentStall == null)
			{
				return false;
			}
			currentHighlight = 0;
			setPrice = false;
			toPickFrom = new List<ScriptSim_Animal>();
			for(int i = 0; i < SimManager.PermanentSims.Count; i++)
			{
				// Only sims with both AssociatedHome and AssociatedLevel equal to 0 are
				// considered, and the `as` cast drops any that are not animals.
				if (SimManager.PermanentSims[i].AssociatedHome == 0 && SimManager.PermanentSims[i].AssociatedLevel == 0)
				{
					ScriptSim_Animal animal = SimManager.PermanentSims[i] as ScriptSim_Animal;
					if(animal != null && !animal.ForSale && !animal.Dead)
					{
						toPickFrom.Add(animal);
					}
				}
			}

			// Add the current pet here
			if(_parent.ObjToInteract != null && _parent.ObjToInteract.type == InteractType.PetPlinth && currentStall.HasItemToSell && SimManager.PermanentSimLookup.ContainsKey(currentStall.petID))
			{
				// Inserting at index 0 puts the stall's current pet first, where the reset
				// highlight already points, and preloads the stall's price.
				toPickFrom.Insert(0, SimManager.PermanentSimLookup[currentStall.petID] as ScriptSim_Animal);
				priceWidget.SetValue(currentStall.setPrice);
			}
			else
			{
				// Otherwise the price resets to 1, replacing any price SetInitialValues loaded.
				priceWidget.SetValue(1);
			}

			// False when no animal qualifies; ErrorTitle and ErrorMessage hold the matching text.
			return toPickFrom.Count > 0;
		}

		public override string ErrorTitle
		{
			get
			{
				return "Can't sell";
			}
		}

		public override string ErrorMessage
		{
			get
			{
				return "No animals found to sell";
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
			ClearKeys();
		}

		void SetupKeys()
		{
			// Every binding uses ID 2, so one RemoveAllKeyActionsForID(2) call in ClearKeys undoes
			// them all; D-pad, mapped UI keys and left stick reach the same handlers.
			BaseGame.inputManager.AddKeyAction(new KeyBinding(2, Buttons.DPadLeft, KeyBindingType.JUST_DOWN, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(2, Buttons.DPadRight, KeyBindingType.JUST_DOWN, 0.2), PressRight);

			GameStatePlayGame.keybindings.SetInputManagerAction(2, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, PressLeft, 0.2);
			GameStatePlayGame.keybindings.SetInputManagerAction(2, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, PressRight, 0.2);
			GameStatePlayGame.keybindings.SetInputManagerAction(2, MappingLookup.GAME_ALT_USE, KeyBindingType.JUST_DOWN, SetPriceToggle, 0.2);

			BaseGame.inputManager.AddKeyAction(new KeyBinding(2, StickDirection.LEFT, KeyBindingType.JUST_DOWN, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(2, StickDirection.RIGHT, KeyBindingType.JUST_DOWN, 0.2), PressRight);
		}

		void ClearKeys()
		{
			BaseGame.inputManager.RemoveAllKeyActionsForID(2);
		}

		void SetPriceToggle()
		{
			setPrice = !setPrice;
		}

		void PressRight()
		{
			// Stops at the last index, so pressing right on the last animal does nothing.
			if(!setPrice && currentHighlight < toPickFrom.Count -1)
				currentHighlight++;
		}

		void PressLeft()
		{
			if (!setPrice && currentHighlight > 0)
				currentHighlight--;
		}

		internal override void ResolutionChange()
		{
		}

		internal override void Update()
		{
			if(setPrice)
			{
				priceWidget.Update();
				// In price mode, exit only leaves price mode; the screen stays open.
				if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
				{
					setPrice = false;
				}

				// Accepting here sells at the widget's value, plays a sound, and returns at once
				// so nothing else runs this frame.
				if (CanGift() && (BaseGame.IsButtonJustDown(Buttons.A) || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept)))
				{
					currentStall.SetPet(toPickFrom[currentHighlight].UniqueID, priceWidget.GetValue());
					SoundManager.PlaySound("switch");
					Finished = true;
					return;
				}
			}
			else
			{
				// Y or a click on Adjust Price enters price mode; the exit and accept checks below
				// still run in this same frame.
				if (BaseGame.WasButtonPressed(Buttons.Y) || (mouseOverAdjustPrice && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
				{
					setPrice = true;
				}

				if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
				{
					Finished = true;
				}

				if (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverLeft)
				{
					PressLeft();
				}
				if (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverRight)
				{
					PressRight();
				}

				if (CanGift())
				{
					if (BaseGame.IsButtonJustDown(Buttons.A) || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept))
					{
						// Unlike the price-mode path, this sells without playing a sound.
						currentStall.SetPet(toPickFrom[currentHighlight].UniqueID, priceWidget.GetValue());
						Finished = true;
					}
				}
			}
		}

		internal void SetInitialValues(Component_Stall stall)
		{
			currentStall = stall;
			// The price is preloaded only if the stall is already selling something.
			if(stall.HasItemToSell)
			{
				priceWidget.SetValue(stall.setPrice);
			}
		}

		private bool CanGift()
		{
			return currentHighlight != -1;
		}

		internal override void Draw(BaseGame game)
		{
			int heightToShowOptionAt = 380;
			// Centres up to five slots 200 px apart with integer division: 3 animals give 3 / 2 =
			// 1, starting at half width - 200; 5 or more give 2, starting at half width - 400.
			int widthToStartDrawing = BaseGame.GameWindowWidth / 2 - (Math.Min(5, toPickFrom.Count) / 2 * 200);

			if(currentHighlight < toPickOffset)
			{
				toPickOffset = currentHighlight;
			}

			// Keeps the highlight inside the five visible slots: with highlight 7 and offset 0 the
			// gap is 7 > 4, so the offset becomes 3 and animals 3 to 7 are drawn.
			if(Math.Abs(toPickOffset - currentHighlight) > 4)
			{
				toPickOffset = Math.Max(0, currentHighlight - 4);
			}

			Rectangle animalBox = UIPositionManager.AnimalSelect_AnimalBox.OnScreenRect;
			//background behind
			game.DrawColoredRectangle(animalBox, Color.Black * 0.9f);
			UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, animalBox.Location - new Point(0, 4), animalBox.Width);
			UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(animalBox.X, animalBox.Bottom - 4), animalBox.Width);

			for (int i = toPickOffset; i < toPickFrom.Count && i-toPickOffset < 5; i++)
			{
				// The highlighted tile bobs up and down by up to 3 pixels, following a sine wave
				// on game time.
				int heightIn = (i == currentHighlight) ? (int)((Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 3)) : 0;

				UI_TileBox tileBox = new UI_TileBox(new Rectangle(widthToStartDrawing - 35, heightToShowOptionAt - 30 + heightIn, 128, 128), GameStatePlayGame.SimpleTileBoxSource);
				tileBox.Draw(game);

				// Hover only selects when the mouse has moved, so a still cursor does not undo a
				// keyboard choice; it is ignored in price mode.
				if (tileBox.Location.Intersects(BaseGame.mouseInput.MousePosition) && BaseGame.mouseInput.HasMouseLocationChanged(false) && !setPrice)
				{
					currentHighlight = i;
				}

				// Centres the animal sprite in the tile, using the size from its moveComp
				// location.
				toPickFrom[i].AnimComp.EditorDraw(game, new Rectangle(tileBox.Location.Center.X - toPickFrom[i].moveComp.Location.Width / 2, tileBox.Location.Center.Y - toPickFrom[i].moveComp.Location.Height / 2, toPickFrom[i].moveComp.Location.Width, toPickFrom[i].moveComp.Location.Height), toPickFrom[i].UniqueID, false);
				game.DrawStyledString(toPickFrom[i].Name, new Vector2(tileBox.Location.Center.X, tileBox.Location.Bottom + 10), TextStyleEnum.SUPER_THIN_BLACK, TextAlignment.CENTER);

				widthToStartDrawing += 200;
			}


			UI_Helpers.DrawSpriteIsMouseOver(game, 6332, new Point(550, 10));
			// A large preview of the highlighted animal and its name is drawn at a fixed position.
			toPickFrom[currentHighlight].AnimComp.EditorDraw(game, new Rectangle(626, 22, 128, 128), toPickFrom[currentHighlight].UniqueID, false);
			game.DrawStyledString(toPickFrom[currentHighlight].Name, new Vector2(690, 180), TextStyleEnum.SUPER_THIN_BLACK, TextAlignment.CENTER);

			// Cleared every frame so an arrow that is not drawn cannot be clicked.
			mouseOverLeft = false;
			mouseOverRight = false;

			// The left arrow appears only when there are more than five animals and the row has
			// scrolled past the first.
			if(toPickFrom.Count > 5 && toPickOffset > 0)
			{
				mouseOverLeft = UI_Helpers.DrawSpriteIsMouseOver(game, 6556, UIPositionManager.AnimalSelect_PriceLeftArrow.OnScreenPosition);
			}

			if(toPickFrom.Count > 5 && toPickOffset + 5 < toPickFrom.Count)
			{
				mouseOverRight = UI_Helpers.DrawSpriteIsMouseOver(game, 6557, UIPositionManager.AnimalSelect_PriceRightArrow.OnScreenPosition);
			}

			UI_Helpers.DrawStretchedElement(game, 3311, UIPositionManager.AnimalSelect_PriceBox.OnScreenRect.Location, UIPositionManager.AnimalSelect_PriceBox.OnScreenRect.Width);
			priceWidget.Draw(game, UIPositionManager.AnimalSelect_PriceString.OnScreenPosition, setPrice);

			if (CanGift())
			{
				// Shows "A" when a controller was last used, otherwise the name of the key mapped
				// to UI_ACCEPT.
				mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Sell", UIPositionManager.AnimalSelect_SellCI.OnScreenPosition);
			}

			mouseOverAdjustPrice = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "Y" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].mappedkey.ToString(), "Adjust Price", UIPositionManager.AnimalSelect_AdjustPriceCI.OnScreenPosition);
			mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "Esc", "Close", new Point(BaseGame.GameWindowWidth - 190, BaseGame.GameWindowHeight - 60));
		}
	}
}
