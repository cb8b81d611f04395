/*
 * Runs the bartering minigame: a pointer sweeps around a circular gauge, and each press of the
 * accept key, gamepad A or a click on the stop prompt locks in a round. A press inside the
 * randomly placed green arc moves the price up, and a press outside it moves the price down. Setup
 * must be called first; it picks the round count from the starting price and sizes the arc from
 * the item's or order's star rating. Update advances the pointer and counts rounds, and when all
 * rounds are played it either stamps the price on the customer order or pays the player and
 * removes the item. Draw renders the gauge, tallies and price from the same fields.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TopDownEditor
{
	class UI_Bartering : UI_ScreenBase
	{
		/// <summary>
		/// Reports which player mode to restore when this screen closes: selling at the stall if
		/// the parent player still has one, otherwise free movement.
		/// </summary>
		public override PlayerMode GetModeToReturnTo()
		{
			if (_parent.stall != null)
			{
				return PlayerMode.SellingAtStall;
			}
			return PlayerMode.FreeMove;
		}

		/// <summary>
		/// Number of presses needed to end the barter. It is static, so every instance shares it
		/// and Setup overwrites it each time; DrawArrows draws this many slots per side.
		/// </summary>
		private static int ROUNDS = 1;
		private ScriptSim_NPC npc;
		private PickupableObject thing;
		private int towardsCustomer;
		/// <summary>
		/// Count of presses that land inside the green arc, each raising the price in
		/// GetCurrentPrice; towardsCustomer counts presses outside it, which lower the price.
		/// </summary>
		private int towardsPlayer;
		private int startingPrice = 10;
		/// <summary>
		/// Written by Draw from the stop prompt's hover test and read by Update, so a click is
		/// judged against the hover result of the previous frame.
		/// </summary>
		private bool mouseOverStop;
		private CustomerOrder associatedOrder;

		/// <summary>
		/// Green arc bounds in degrees; when GreenEnd is below GreenStart the arc wraps past 0.
		/// </summary>
		public float GreenStart = 80;
		public float GreenEnd = 90;
		/// <summary>
		/// When not -1, this value replaces the computed pointer speed for all instances.
		/// </summary>
		public static float SPEED_OVERRIDE = -1;

		private float PointerAngle;
		/// <summary>
		/// Frames left in the feedback after a press; Update ignores input until it reaches 0, and
		/// DrawGauge uses it to flash the gauge.
		/// </summary>
		private int HitReaction;
		/// <summary>
		/// True when the last press was inside the green arc, which makes the flash green rather
		/// than red.
		/// </summary>
		private bool YayOrBoo;

		/// <summary>
		/// Stays -1 while rounds are still being played; otherwise holds the frames left before
		/// Finished is set.
		/// </summary>
		private int CountBeforeFinish = -1;

		/// <summary>
		/// Shop whose currentlyServingOrder is the bartered order, found during Setup; its patience
		/// counter rises every frame this screen is open.
		/// </summary>
		private ShopLevelData relevantShop;

		public UI_Bartering(PlayerEntity parent) : base(parent)
		{
		}

		/// <summary>
		/// Prepares the barter for one NPC and either an inventory item or a customer order. A
		/// price above 50 gives 3 rounds, above 25 gives 2, and anything else gives 1, so a start
		/// of 30 needs 2 presses. The arc starts at 270 plus a random multiple of 11 up to 77, so
		/// somewhere from 270 to 347.
		/// </summary>
		internal void Setup(ScriptSim_NPC sim, PickupableObject objectToBarter, int startPrice, CustomerOrder order)
		{
			npc = sim;
			thing = objectToBarter;
			startingPrice = startPrice;
			associatedOrder = order;
			relevantShop = null;
			if (order != null)
			{
				FindRelevantShop();
			}
			ROUNDS = startingPrice > 50 ? 3 : startingPrice > 25 ? 2 : 1;
			GreenStart = 270 + BaseGame.randgenerator.Next(8) * 11;
			
			// Higher star ratings give a narrower arc: rating 1 adds 44 degrees, 2 adds 33, 3 adds
			// 22 or 33, 4 adds 22 and 5 adds 12. For example, a start of 336 with rating 1 gives
			// an end of 380, which wraps to 20.
			switch (objectToBarter != null ? objectToBarter.StarRating : order.Rating) 
			{
				case 1:
					GreenEnd = GreenStart + BaseGame.randgenerator.Next(4,5) * 11;
					if (GreenEnd > 360)
					{
						GreenEnd -= 360;
					}
					break;
				case 2:
					GreenEnd = GreenStart + BaseGame.randgenerator.Next(3,4) * 11;
					if (GreenEnd > 360)
					{
						GreenEnd -= 360;
					}
					break;
				case 3:
					GreenEnd = GreenStart + BaseGame.randgenerator.Next(2,4) * 11;
					if (GreenEnd > 360)
					{
						GreenEnd -= 360;
					}
					break;
				case 4:
					GreenEnd = GreenStart + 22;
					if (GreenEnd > 360)
					{
						GreenEnd -= 360;
					}
					break;
				case 5:
					GreenEnd = GreenStart + 12;
					if (GreenEnd > 360)
					{
						GreenEnd -= 360;
					}
					break;
			}

			// Clears the pointer, both tallies and the finish countdown so a reused screen starts
			// fresh.
			ResetValues();
		}

		/// <summary>
		/// Takes the first shop in the current map whose currentlyServingOrder is this same order
		/// object; relevantShop stays null if no shop matches.
		/// </summary>
		private void FindRelevantShop()
		{
			for (int i =0; i < GameStatePlayGame.currentMap.shopsInLevel.Count; i++)
			{
				if (GameStatePlayGame.currentMap.shopsInLevel[i].currentlyServingOrder == associatedOrder)
				{
					relevantShop = GameStatePlayGame.currentMap.shopsInLevel[i];
					break;
				}
			}
		}

		private void ResetValues()
		{
			PointerAngle = 0;
			towardsCustomer = 0;
			towardsPlayer = 0;
			CountBeforeFinish = -1;
		}

		internal override void Update()
		{
			if (HitReaction>0)
			{
				HitReaction--;
			}
			// The patience counter climbs every frame, including during the finish countdown,
			// because this step runs before that early return.
			if (relevantShop != null)
			{
				relevantShop.patienceCounter ++;
			}
			
			// Once all rounds are played only the countdown runs: the pointer stops and input is
			// ignored until Finished is set.
			if (CountBeforeFinish != -1)
			{
				CountBeforeFinish--;
				if (CountBeforeFinish == 0)
				{
					Finished = true;
				}
				return;
			}

			// No press is accepted during the 60 frames of reaction after the previous press.
			if (HitReaction == 0)
			{
				if ( GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT)|| BaseGame.IsButtonJustDown(Buttons.A) || ( GameStatePlayGame.IsPrimaryMouseButtonJustPressed() && mouseOverStop))
				{
					// A press with the pointer inside the green arc counts for the player.
					if (IsInPlayerZone())
					{
						towardsPlayer++;
						SoundManager.PlaySound("GotMoney");
						YayOrBoo = true;
					}
					else
					{
						towardsCustomer++;
						SoundManager.PlaySound("Kerching");
						YayOrBoo = false;
					}
					HitReaction = 60;
					// After the last round the result is applied once. An order only records
					// acceptance and the current price. A direct sale notifies the NPC, pays the
					// player that price and removes one of the item, matched by ID and star
					// rating, from the inventory.
					if (towardsCustomer + towardsPlayer >= ROUNDS)
					{
						if (associatedOrder != null)
						{
							associatedOrder.Accepted = true;
							associatedOrder.EndPrice = GetCurrentPrice();
						}
						else
						{
							npc.HandleBarterEnd();
							_parent.ChangeBrass(GetCurrentPrice());
							ScreenBannerManager.SetupTextToDisplay(BannerType.BarterResult, "Sold item", "For " + GetCurrentPrice() + " brass!", 2);
							_parent.Inventory.RemoveOneItemOfID(thing.UniqueID, thing.StarRating);
						}
						
						// Gives 80 frames for the result to show before the screen finishes.
						CountBeforeFinish = 80;
					}
				}
			}
			// The pointer moves only while rounds remain, and it wraps back below 360 after
			// passing it.
			PointerAngle += GetItemSpeed();
			if (PointerAngle > 360)
			{
				PointerAngle -= 360;
			}
		}

		internal override void Draw(BaseGame game)
		{
			game.DrawColoredRectangle(new Rectangle(500, 0, BaseGame.GameWindowWidth - 1000, BaseGame.GameWindowHeight), Color.Black * 0.5f);
			
			npc.AnimComp.EditorDraw(game, new Rectangle(BaseGame.GameWindowWidth / 2 - 64, 32, 128, 128), npc.UniqueID);
			game.DrawStyledString("Barter Skill " + npc.GetBarterSkill(), new Vector2(BaseGame.GameWindowWidth / 2, 175), TextStyleEnum.SUBHEADER, TextAlignment.CENTER);

			DrawGauge(game);
			DrawItemInfo(game);
			DrawArrows(game);

			// The sprite batch is restarted with the player's palette swap only around the player
			// sprite, then restored so later drawing is unaffected.
			if (GameStatePlayGame.player.animComponent.PaletteSwap != null)
			{
				Renderer.RestartSpriteBatch_PaletteSwap(GameStatePlayGame.player.animComponent.PaletteSwap, false, null);
			}
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(_parent.GetDefaultSprite()), new Rectangle(BaseGame.GameWindowWidth / 2 - 64, BaseGame.GameWindowHeight - 140, 128, 128), Color.White);
			if (GameStatePlayGame.player.animComponent.PaletteSwap != null)
			{
				Renderer.RestartSpriteBatch();
			}

			// The prompt shows either the keyboard binding for accept or the gamepad A button,
			// depending on the last input device used; its hover result feeds mouseOverStop.
			if (!BaseGame.LastUsedController)
			{
				mouseOverStop = UI_Helpers.DrawControlIndicatorIsMouseOver(game, GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), TextManager.GiveMeTextFromSingleLineGroup("Barter_Stop"), new Point(BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight-100));
			}
			else
			{
				mouseOverStop = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "A", TextManager.GiveMeTextFromSingleLineGroup("Barter_Stop"), new Point(BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight-100));
			}
		}

		/// <summary>
		/// Draws ROUNDS slots per side. Customer slots stack upward from above the gauge and player
		/// slots stack downward from below it, each step being the doubled sprite height plus 5
		/// pixels. Slot i switches to its filled sprite once that side has more than i presses.
		/// </summary>
		private void DrawArrows(BaseGame game)
		{
			int x = BaseGame.GameWindowWidth / 2 - 16;
			for (int i =0; i < ROUNDS; i++)
			{
				int spriteID = towardsCustomer > i ? 4148 : 4149;
				game.DrawSprite(BaseGame.allSprites.sprites[spriteID], new Rectangle(x, BaseGame.GameWindowHeight/2 - 135 - i * (BaseGame.allSprites.sprites[spriteID].sourceSize.Y * 2 + 5), 
				BaseGame.allSprites.sprites[spriteID].sourceSize.X * 2, BaseGame.allSprites.sprites[spriteID].sourceSize.Y*2), Color.White, 2);
			}
			for (int i =0; i < ROUNDS; i++)
			{
				int spriteID = towardsPlayer > i ? 4150 : 4149;
				game.DrawSprite(BaseGame.allSprites.sprites[spriteID], new Rectangle(x, BaseGame.GameWindowHeight/2 + 100 + i * (BaseGame.allSprites.sprites[spriteID].sourceSize.Y * 2 + 5), 
				BaseGame.allSprites.sprites[spriteID].sourceSize.X * 2, BaseGame.allSprites.sprites[spriteID].sourceSize.Y*2), Color.White);
			}
		}

		/// <summary>
		/// Draws a box holding either the bartered item's sprite at double size or, for an order,
		/// the animated sim found under the order's ItemID. The current price is drawn afterwards.
		/// </summary>
		private void DrawItemInfo(BaseGame game)
		{
			UI_TileBox items = new UI_TileBox(new Rectangle(BaseGame.GameWindowWidth / 2 + 170, BaseGame.GameWindowHeight/2 - 10, 160, 130), GameStatePlayGame.CompleteLightTileBoxSource);
			items.Draw(game);
			if (thing != null)
			{
				Point renderSize = BaseGame.allSprites.GetExpandedSprite(thing.spriteIdx).sourceSize * new Point(2);
				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(thing.spriteIdx), new Rectangle(items.Location.Center.X - renderSize.X/2, items.Location.Center.Y - renderSize.X/2, renderSize.X, renderSize.Y), Color.White);
			}
			else if (associatedOrder != null && SimManager.PermanentSimLookup.ContainsKey(associatedOrder.ItemID))
			{
				SimManager.PermanentSimLookup[associatedOrder.ItemID].AnimComp.EditorDraw(game, new Rectangle(items.Location.Center.X - 32, items.Location.Center.Y - 32, 64, 64), SimManager.PermanentSimLookup[associatedOrder.ItemID].UniqueID);
			}

			UI_Helpers.DrawBrassAmount(game, GetCurrentPrice(), UIPositionManager.Barter_Brass.OnScreenPosition.ToVector2());
		}

		/// <summary>
		/// Each press shifts the price by a fifth of the starting price, rounded down, with at
		/// least 1 per side. With a start of 30 the step is 6, so two player presses give 42. With
		/// a start of 4 the step is 0, so two player presses add only 1 in total, giving 5. A
		/// result in the customer's favour is clamped at 0.
		/// </summary>
		private int GetCurrentPrice()
		{
			int newPrice = startingPrice;
			if (towardsPlayer>0)
			{
				newPrice += System.Math.Max(1, (int)(startingPrice * 0.2) * towardsPlayer);
			}
			if (towardsCustomer > 0)
			{
				newPrice -= System.Math.Max(1, (int)(startingPrice * 0.2) * towardsCustomer);
				if (newPrice < 0)
				{
					newPrice =0;
				}
			}
			return newPrice;
		}

		/// <summary>
		/// Flashes green or red after a press: the gauge is coloured while HitReaction is 60 to 41
		/// or 19 to 1, and white from 40 to 20 and at 0.
		/// </summary>
		private void DrawGauge(BaseGame game)
		{
			Color color = Color.White;
			if(HitReaction > 40)
			{
				color = YayOrBoo ? Color.Green : Color.Red;
			}
			else if (HitReaction < 20 && HitReaction > 0)
			{
				color = YayOrBoo ? Color.Green : Color.Red;
			}
			
			UI_Helpers.DrawCenteredSprite(game, 6565, BaseGame.GameWindowRect.Center, color);
			UI_Helpers.DrawCenteredSprite(game, 6566, BaseGame.GameWindowRect.Center, color);

			// Segments are lit where their fixed angle lies in the green arc. Angles 270 to 354,
			// spaced 12 apart, are drawn starting at the center. Angles 6 to 90 reuse the same
			// sprite IDs, placed left of center by their doubled width, with the true flag passed
			// to DrawSprite.
			Point offset = BaseGame.GameWindowRect.Center - new Point(2,0);

			if (IsAngleIncluded(306))
			{
				game.DrawSprite(BaseGame.allSprites.sprites[4152], new Rectangle(offset, BaseGame.allSprites.sprites[4152].sourceSize * new Point(2)), Color.White);
			}
			if (IsAngleIncluded(294))
			{
				game.DrawSprite(BaseGame.allSprites.sprites[4153], new Rectangle(offset, BaseGame.allSprites.sprites[4153].sourceSize * new Point(2)), Color.White);
			}
			if (IsAngleIncluded(282))
			{
				game.DrawSprite(BaseGame.allSprites.sprites[4154], new Rectangle(offset, BaseGame.allSprites.sprites[4154].sourceSize * new Point(2)), Color.White);
			}
			if (IsAngleIncluded(270))
			{
				game.DrawSprite(BaseGame.allSprites.sprites[4155], new Rectangle(offset, BaseGame.allSprites.sprites[4155].sourceSize * new Point(2)), Color.White);
			}
			if (IsAngleIncluded(354))
			{
				game.DrawSprite(BaseGame.allSprites.sprites[4156], new Rectangle(offset, BaseGame.allSprites.sprites[4156].sourceSize * new Point(2)), Color.White);
			}
			if (IsAngleIncluded(342))
			{
				game.DrawSprite(BaseGame.allSprites.sprites[4157], new Rectangle(offset, BaseGame.allSprites.sprites[4157].sourceSize * new Point(2)), Color.White);
			}
			if (IsAngleIncluded(330))
			{
				game.DrawSprite(BaseGame.allSprites.sprites[4158], new Rectangle(offset, BaseGame.allSprites.sprites[4158].sourceSize * new Point(2)), Color.White);
			}
			if (IsAngleIncluded(318))
			{
				game.DrawSprite(BaseGame.allSprites.sprites[4159], new Rectangle(offset, BaseGame.allSprites.sprites[4159].sourceSize * new Point(2)), Color.White);
			}

			if (IsAngleIncluded(54))
			{
				offset.X = BaseGame.GameWindowRect.Center.X - BaseGame.allSprites.sprites[4152].sourceSize.X * 2 + 2;
				game.DrawSprite(BaseGame.allSprites.sprites[4152], new Rectangle(offset, BaseGame.allSprites.sprites[4152].sourceSize * new Point(2)), Color.White, true);
			}
			if (IsAngleIncluded(66))
			{
				offset.X = BaseGame.GameWindowRect.Center.X - BaseGame.allSprites.sprites[4153].sourceSize.X * 2 + 2;
				game.DrawSprite(BaseGame.allSprites.sprites[4153], new Rectangle(offset, BaseGame.allSprites.sprites[4153].sourceSize * new Point(2)), Color.White, true);
			}
			if (IsAngleIncluded(78))
			{
				offset.X = BaseGame.GameWindowRect.Center.X - BaseGame.allSprites.sprites[4154].sourceSize.X * 2 + 2;
				game.DrawSprite(BaseGame.allSprites.sprites[4154], new Rectangle(offset, BaseGame.allSprites.sprites[4154].sourceSize * new Point(2)), Color.White, true);
			}
			if (IsAngleIncluded(90))
			{
				offset.X = BaseGame.GameWindowRect.Center.X - BaseGame.allSprites.sprites[4155].sourceSize.X * 2 + 2;
				game.DrawSprite(BaseGame.allSprites.sprites[4155], new Rectangle(offset, BaseGame.allSprites.sprites[4155].sourceSize * new Point(2)), Color.White, true);
			}
			if (IsAngleIncluded(6))
			{
				offset.X = BaseGame.GameWindowRect.Center.X - BaseGame.allSprites.sprites[4156].sourceSize.X * 2 + 2;
				game.DrawSprite(BaseGame.allSprites.sprites[4156], new Rectangle(offset, BaseGame.allSprites.sprites[4156].sourceSize * new Point(2)), Color.White, true);
			}
			if (IsAngleIncluded(18))
			{
				offset.X = BaseGame.GameWindowRect.Center.X - BaseGame.allSprites.sprites[4157].sourceSize.X * 2 + 2;
				game.DrawSprite(BaseGame.allSprites.sprites[4157], new Rectangle(offset, BaseGame.allSprites.sprites[4157].sourceSize * new Point(2)), Color.White, true);
			}
			if (IsAngleIncluded(30))
			{
				offset.X = BaseGame.GameWindowRect.Center.X - BaseGame.allSprites.sprites[4158].sourceSize.X * 2 + 2;
				game.DrawSprite(BaseGame.allSprites.sprites[4158], new Rectangle(offset, BaseGame.allSprites.sprites[4158].sourceSize * new Point(2)), Color.White, true);
			}
			if (IsAngleIncluded(42))
			{
				offset.X = BaseGame.GameWindowRect.Center.X - BaseGame.allSprites.sprites[4159].sourceSize.X * 2 + 2;
				game.DrawSprite(BaseGame.allSprites.sprites[4159], new Rectangle(offset, BaseGame.allSprites.sprites[4159].sourceSize * new Point(2)), Color.White, true);
			}
			// The pointer sprite is drawn last, rotated by PointerAngle around a pivot at its
			// horizontal middle and 2 pixels down from its top.
			game.DrawSprite(BaseGame.allSprites.sprites[4151], new Rectangle(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight/2, BaseGame.allSprites.sprites[4151].sourceSize.X*2, BaseGame.allSprites.sprites[4151].sourceSize.Y*2), Color.White, PointerAngle, new Vector2(BaseGame.allSprites.sprites[4151].sourceSize.X/2, 2));
			
			// Debug readout of the angle, tinted when the pointer is inside the arc.
			if (GameStatePlayGame.DrawDebug)
			{
				game.DrawNumberString(PointerAngle + " degrees", BaseGame.GameWindowRect.Center.ToVector2() + new Vector2(0, BaseGame.GameWindowHeight/3),  IsInPlayerZone() ? Color.DarkSeaGreen : Color.Black);
			}
		}

		/// <summary>
		/// Applies the same arc test as IsInPlayerZone, but to a fixed gauge angle. With a start of
		/// 336 and an end of 20, angles 342 and 6 are included but 90 is not. If start equals end,
		/// neither branch matches and no segment is lit.
		/// </summary>
		private bool IsAngleIncluded(int angle)
		{
			return ( GreenStart > GreenEnd &&( angle >= GreenStart || angle <= GreenEnd)) || (GreenStart < GreenEnd && (angle >= GreenStart && angle <= GreenEnd));
		}

		internal override void ResolutionChange()
		{
			
		}

		/// <summary>
		/// Takes the base wheel speed from the balance data and subtracts WheelSpeedAdjust times
		/// the NPC's barter skill minus the player's. The result is clamped between the balance
		/// minimum and maximum.
		/// </summary>
		private float GetItemSpeed()
		{
			if (SPEED_OVERRIDE != -1)
			{
				return SPEED_OVERRIDE;
			}
			float speed = GameStatePlayGame.balance.characterStatBalance.GetBarterStatForPlayerLevel().DefaultWheelSpeed;
			int levelDifference =  npc.GetBarterSkill() - GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerBarter();
			return MathHelper.Clamp(speed - levelDifference * GameStatePlayGame.balance.characterStatBalance.GetBarterStatForPlayerLevel().WheelSpeedAdjust, GameStatePlayGame.balance.MinBarterWheelSpeed , GameStatePlayGame.balance.MaxBarterWheelSpeed);
		}

		/// <summary>
		/// True when PointerAngle lies within the green arc, inclusive at both ends, including the
		/// wrapped case; used to score a press and to tint the debug readout.
		/// </summary>
		private bool IsInPlayerZone()
		{
			return ( GreenEnd < GreenStart && (PointerAngle >= GreenStart || PointerAngle <= GreenEnd)) || (GreenEnd > GreenStart && (PointerAngle >= GreenStart && PointerAngle <= GreenEnd));
		}


	}
}
