/*
 * Runs a chopping-board minigame as a UI element. It can be owned by an Apothecary, whose Mode
 * selects chopping or swiping, or by a cooking ChoppingBoard, whose Type and State select them.
 * Each frame, Update reads the click state, moves the chopper, chops or slices ingredients and
 * eases the board toward its rest or tilted position. It then moves IngredientPiece children
 * between the behind and in-front panels according to each piece's Infront flag. Three looping
 * sounds start at zero volume, and the per-frame code only changes their volume and pitch. The
 * loops stop when the board empties in swiping mode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Cooking;
using CookingChoppingBoard = TopDownEditor.NewUI.Cooking.ChoppingBoard;

namespace TopDownEditor.NewUI.Apothecary
{
	internal class ChoppingBoard : UIElementBase
	{
		/// <summary>
		/// Raised chopper height. The 32-unit span down to ChopperDownPos is what downAmount in
		/// UpdateChopping normalises to the range 0..1.
		/// </summary>
		private const float ChopperUpPos = -72f;

		private const float ChopperDownPos = -40f;

		private const int BoardPos = 0;

		/// <summary>
		/// Set true only by the cooking constructor, and passed to every Ingredient that
		/// AddIngredient creates.
		/// </summary>
		private bool forCooking;

		/// <summary>
		/// Indexed by spriteIndex, which is 0 to 2 at impact depending on how far the chopper is
		/// off centre.
		/// </summary>
		private static readonly string[] ChopperSprites = new string[3] { "chopper_1", "chopper_2", "chopper_3" };

		/// <summary>
		/// Indexed by (int)(BoardTilt / 2); with BoardTilt clamped to 0..3 this is only ever 0 or
		/// 1.
		/// </summary>
		private static readonly string[] ChopperTiltSprites = new string[2] { "chopper_tilt_1", "chopper_tilt_2" };

		/// <summary>
		/// Indexed by (int)BoardTilt, giving indices 0 to 3.
		/// </summary>
		private static readonly string[] BoardSprites = new string[4] { "board_1", "board_2", "board_3", "board_4" };

		private UISprite chopperSprite;

		private List<Ingredient> ingredients;

		/// <summary>
		/// Created in Init1 after the board sprite and before the chopper sprite; IngredientPiece
		/// children whose Infront is false are kept here.
		/// </summary>
		private UIElementBase behindChopperPanel;

		private SoundEffectInstance soundScrape;

		private SoundEffectInstance soundCrunch;

		private SoundEffectInstance soundRock;

		private SimplePot simplePot;

		private bool chopperDown;

		/// <summary>
		/// Set to 2 on each slice and lowered by 0.1 per frame. Because crunch volume is clamped to
		/// 1, the sound stays at full volume for about 10 frames, then fades over the next 10.
		/// </summary>
		private float sliceVolume;

		/// <summary>
		/// Extra chopper Y that eases toward -32 while a cooking board is placing items or is not
		/// the Apothecary type, and back toward 0 otherwise.
		/// </summary>
		private float cookingRestOffset;

		/// <summary>
		/// Ramps by 0.35 per frame while chopping is held: 0.35, 0.70, 1.05. The chopper only
		/// starts descending on the third frame.
		/// </summary>
		private float chopIntro;

		/// <summary>
		/// Extra upward lift applied while the chopper moves left during swiping.
		/// </summary>
		private float raiseChopperBackwards;

		/// <summary>
		/// Rest position. Swiping with pieces on the board targets originalOffset + (16, -78)
		/// instead.
		/// </summary>
		private Vector2 originalOffset;

		private Vector2 offset;

		/// <summary>
		/// Velocity state for easing the board offset with VelocityMove.
		/// </summary>
		private Vector2 velocity;

		/// <summary>
		/// Velocity state for easing chopper Y outside chopping mode.
		/// </summary>
		private Vector2 slowChopVelocity;

		/// <summary>
		/// Target position. chopperPos eases toward it each frame, and it is what gets drawn.
		/// </summary>
		private Vector2 idealChopperPos;

		private Vector2 chopperPos;

		public Apothecary Apothecary { get; private set; }

		public Point ChopperSpritePosition => chopperSprite.Position.Location;

		public UISprite BoardSprite { get; private set; }

		public UIElementBase InfrontChopperPanel { get; private set; }

		public int IngredientsCount => ingredients.Count;

		public CookingChoppingBoard CookingBoard { get; private set; }

		/// <summary>
		/// If an Apothecary is set, its mode decides. Otherwise CookingBoard must be non-null,
		/// which the cooking constructor guarantees.
		/// </summary>
		private bool ChoppingMode
		{
			get
			{
				if (Apothecary != null)
				{
					return Apothecary.Mode == Apothecary.Modes.PowderChopping;
				}
				return CookingBoard.Type == CookingChoppingBoard.Types.Apothecary && CookingBoard.State == CookingChoppingBoard.States.Chopping;
			}
		}

		private bool SwipingMode
		{
			get
			{
				if (Apothecary != null)
				{
					return Apothecary.Mode == Apothecary.Modes.PowderSwiping;
				}
				return CookingBoard.Type == CookingChoppingBoard.Types.Apothecary && CookingBoard.State == CookingChoppingBoard.States.Swiping;
			}
		}

		public bool IngredientsOnBoard { get; private set; }

		public float ChopperX => chopperPos.X;

		public float PreviousChopperX { get; private set; }

		public bool Impact { get; private set; }

		/// <summary>
		/// Height thresholds: -40 is fully down, -44 is mostly down, -72 is raised. Y grows
		/// downward toward the board.
		/// </summary>
		public bool ChopperFullyDown => chopperPos.Y >= -40f;

		public bool ChopperMostlyDown => chopperPos.Y >= -44f;

		public bool ChopperUp => chopperPos.Y <= -72f;

		/// <summary>
		/// Gates the scrape sound and the light-chop sound to chopper X values less than 96 past
		/// the board sprite's X offset.
		/// </summary>
		private bool ChopperLeftOfBoardRight => ChopperX < BoardSprite.Offset.X + 96;

		/// <summary>
		/// Kept within 0..3. It rises by 0.25 per frame near the swiping target and falls by 0.15
		/// otherwise.
		/// </summary>
		public float BoardTilt { get; private set; }

		public bool BoardTiltFull => BoardTilt >= 3f;

		/// <summary>
		/// Places one ingredient per crafting material of the linked shop. Slot 1 sits at (0,-48)
		/// on the behind panel; slots 0 and 2 sit at (-30,-38) and (30,-38) in front. Any index
		/// from 3 up keeps the default (-30,-38). Meat gets two copies spaced 24 apart and shifted
		/// by -12, so meat in slot 0 lands at (-42,-38) and (-18,-38). Init1 must run first because
		/// it creates the panels.
		/// </summary>
		public ChoppingBoard(UIElementBase parent, Point location, Apothecary apothecary)
			: base(parent, new Rectangle(location, new Point(256)))
		{
			Apothecary = apothecary;
			forCooking = false;
			Init1(location);
			if (apothecary.GetLinkedShop() != null)
			{
				List<Stock> craftingMaterials = apothecary.GetLinkedShop().ShopData.CraftingMaterials;
				for (int i = 0; i < craftingMaterials.Count; i++)
				{
					Point position = new Point(-30, -38);
					if (i == 1)
					{
						position = new Point(0, -48);
					}
					if (i == 2)
					{
						position = new Point(30, -38);
					}
					Ingredient.Types ingredientType = CookingItemLookup.GetIngredientType(apothecary.GetLinkedShop().ShopData.CraftingMaterials[i].UID);
					int xShift = ((ingredientType == Ingredient.Types.Meat) ? (-12) : 0);
					for (int j = 0; j < ((ingredientType == Ingredient.Types.Meat) ? 2 : 1); j++)
					{
						ingredients.Add(new Ingredient((i == 1) ? behindChopperPanel : InfrontChopperPanel, apothecary.GetLinkedShop().ShopData.CraftingMaterials[i], position + new Point(xShift + j * 24, 0), this, i == 1)
						{
							HAlign = HAligns.Middle,
							VAlign = VAligns.Center
						});
					}
				}
			}
			Init2();
		}

		/// <summary>
		/// Cooking variant. It starts empty, and ingredients arrive later through AddIngredient.
		/// </summary>
		public ChoppingBoard(UIElementBase parent, Point offset, CookingChoppingBoard cookingBoard, SimplePot simplePot)
			: base(parent, new Rectangle(offset, new Point(256)))
		{
			Align(Aligns.Middle | Aligns.Center);
			this.simplePot = simplePot;
			CookingBoard = cookingBoard;
			forCooking = true;
			Init1(offset);
			Init2();
		}

		/// <summary>
		/// Creation order fixes the child order: board, behind panel, chopper, in-front panel. Both
		/// panels span the element's full 256x256 size.
		/// </summary>
		private void Init1(Point location)
		{
			ingredients = new List<Ingredient>();
			originalOffset = location.ToVector2();
			BoardSprite = new UISprite(this, "UI_Apothecary", "board_1", new Point(0))
			{
				HAlign = HAligns.Middle,
				VAlign = VAligns.Center
			};
			behindChopperPanel = new UIEmpty(this, new Rectangle(Point.Zero, base.Offset.Size));
			chopperSprite = new UISprite(this, "UI_Apothecary", "chopper_1", new Point(0))
			{
				HAlign = HAligns.Middle,
				VAlign = VAligns.Center,
				TutorialFlash = true
			};
			InfrontChopperPanel = new UIEmpty(this, new Rectangle(Point.Zero, base.Offset.Size));
		}

		/// <summary>
		/// Starts the chopper raised and snaps the offset, so the board does not glide in on its
		/// first frame.
		/// </summary>
		private void Init2()
		{
			idealChopperPos.Y = -72f;
			chopperPos = idealChopperPos;
			StartSounds();
			UpdateOffset(snap: true);
		}

		/// <summary>
		/// number picks the X slot as -20 + 40 * number, so 0 gives -20 and 1 gives 20. The
		/// ingredient always goes on the in-front panel.
		/// </summary>
		public Ingredient AddIngredient(PickupableObject obj, int number)
		{
			Ingredient ingredient = new Ingredient(InfrontChopperPanel, obj, new Point(-20 + number * 40, -38), this, CookingItemLookup.GetIngredientType(obj.UniqueID), CookingItemLookup.GetIngredientSubType(obj.UniqueID), forCooking)
			{
				HAlign = HAligns.Middle,
				VAlign = VAligns.Center
			};
			ingredients.Add(ingredient);
			return ingredient;
		}

		/// <summary>
		/// Pads the list to three stocks, each drawn at random from herbs, monster drops or
		/// materials.
		/// </summary>
		private void AddTestStock(List<Stock> stock)
		{
			while (stock.Count < 3)
			{
				PickupableObject randomItem;
				switch (global::MonoProtoFramework.BaseGame.randgenerator.Next(3))
				{
				case 0:
					randomItem = LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.HERB)];
					break;
				case 1:
					randomItem = LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.MONSTER_DROP)];
					break;
				default:
					randomItem = LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.MATERIALS)];
					break;
				}
				stock.Add(new Stock(randomItem));
			}
		}

		/// <summary>
		/// The loops play from the start at zero volume, so later code only needs to raise or lower
		/// their volume.
		/// </summary>
		private void StartSounds()
		{
			soundScrape = global::MonoProtoFramework.SoundManager.PlayLoopingSound("ApothecaryScrape");
			soundScrape.Volume = 0f;
			soundRock = global::MonoProtoFramework.SoundManager.PlayLoopingSound("ApothecaryRock");
			soundRock.Volume = 0f;
			soundCrunch = global::MonoProtoFramework.SoundManager.PlayLoopingSound("ApothecaryCrunch");
			soundCrunch.Volume = 0f;
		}

		private void StopSounds()
		{
			global::MonoProtoFramework.SoundManager.StopLoopingSound(soundScrape);
			global::MonoProtoFramework.SoundManager.StopLoopingSound(soundRock);
			global::MonoProtoFramework.SoundManager.StopLoopingSound(soundCrunch);
		}

		/// <summary>
		/// chopperDown is read first so that chopping and swiping see the same input this frame.
		/// TestPiecesOnBoard must run before UpdateOffset, which reads IngredientsOnBoard.
		/// </summary>
		protected override void Update()
		{
			chopperDown = ChopperDown();
			TestPiecesOnBoard();
			UpdateChopping();
			UpdateSwiping();
			UpdateOffset();
			UpdateTestFinish();
			bool panelChanged = false;
			// Pieces whose Infront flag changed are appended to the other panel's list but not yet
			// removed, so they are briefly listed in both.
			foreach (UIElementBase child in InfrontChopperPanel.children)
			{
				if (child.GetType() == typeof(IngredientPiece))
				{
					IngredientPiece ingredientPiece = (IngredientPiece)child;
					if (!ingredientPiece.Infront)
					{
						behindChopperPanel.children.Add(ingredientPiece);
						panelChanged = true;
					}
				}
			}
			foreach (UIElementBase behindChild in behindChopperPanel.children)
			{
				if (behindChild.GetType() == typeof(IngredientPiece))
				{
					IngredientPiece behindPiece = (IngredientPiece)behindChild;
					if (behindPiece.Infront)
					{
						InfrontChopperPanel.children.Add(behindPiece);
						panelChanged = true;
					}
				}
			}
			// A finished piece on the behind panel triggers removal of all finished pieces from
			// that panel.
			bool anyFinished = false;
			foreach (UIElementBase behindChild in behindChopperPanel.children)
			{
				IngredientPiece piece = behindChild as IngredientPiece;
				if (piece != null && piece.Finished)
				{
					anyFinished = true;
					break;
				}
			}
			if (!anyFinished)
			{
				foreach (UIElementBase behindChild in behindChopperPanel.children)
				{
					IngredientPiece piece = behindChild as IngredientPiece;
					if (piece != null && piece.Finished)
					{
						anyFinished = true;
						break;
					}
				}
			}
			if (anyFinished)
			{
				behindChopperPanel.children.RemoveAll((UIElementBase i) => i.GetType() == typeof(IngredientPiece) && ((IngredientPiece)i).Finished);
			}
			// After any transfer, each piece is dropped from whichever list no longer matches its
			// Infront flag, leaving it listed exactly once.
			if (panelChanged || anyFinished)
			{
				behindChopperPanel.children.RemoveAll((UIElementBase i) => i.GetType() == typeof(IngredientPiece) && ((IngredientPiece)i).Infront);
				InfrontChopperPanel.children.RemoveAll((UIElementBase i) => i.GetType() == typeof(IngredientPiece) && !((IngredientPiece)i).Infront);
			}
			// Both panels are re-sorted every frame after their membership may have changed.
			behindChopperPanel.children.MergeSort();
			InfrontChopperPanel.children.MergeSort();
		}

		/// <summary>
		/// Counts every child on either panel, not only IngredientPiece instances.
		/// </summary>
		private void TestPiecesOnBoard()
		{
			IngredientsOnBoard = behindChopperPanel.children.Count > 0 || InfrontChopperPanel.children.Count > 0;
		}

		/// <summary>
		/// The board eases toward its target unless snap is set or fewer than 5 root frames have
		/// run. With tilt 2.9, adding 0.25 gives 3.15, which clamps to 3; the board sprite becomes
		/// board_4 and the tilt sprite index becomes (int)(3/2) = 1.
		/// </summary>
		private void UpdateOffset(bool snap = false)
		{
			Vector2 target;
			if (SwipingMode && IngredientsOnBoard)
			{
				target = originalOffset + new Vector2(16f, -78f);
				if (BoardTilt < 3f && Vector2.Distance(offset, target) < 64f)
				{
					BoardTilt += 0.25f;
				}
			}
			else
			{
				target = originalOffset;
				if (BoardTilt > 0f)
				{
					BoardTilt -= 0.15f;
				}
			}
			// Early frames snap straight to the target instead of easing.
			if (snap || base.Root.Frames < 5)
			{
				offset = target;
			}
			else
			{
				offset = offset.VelocityMove(target, ref velocity, 0.15f);
			}
			base.Offset.Location = offset.ToPoint();
			BoardTilt = MathHelper.Clamp(BoardTilt, 0f, 3f);
			BoardSprite.SetSprite("UI_Apothecary", BoardSprites[(int)BoardTilt]);
			if (BoardTilt > 0f)
			{
				chopperSprite.SetSprite("UI_Apothecary", ChopperTiltSprites[(int)(BoardTilt / 2f)]);
			}
		}

		/// <summary>
		/// Rightward strokes that are mostly down and left of the board edge drive the scrape
		/// sound. Volume is the X delta / 2 clamped to 0.2..1, and pitch is -1 + delta / 1.5
		/// clamped to -1..0. A delta of 1 gives volume 0.5 and pitch about -0.33. Otherwise the
		/// sound fades by 0.1 per frame when the chopper is down, or 0.2 when it is up.
		/// </summary>
		private void UpdateSwiping()
		{
			if (SwipingMode)
			{
				if (ChopperMostlyDown && !(ChopperX <= PreviousChopperX) && ChopperLeftOfBoardRight)
				{
					soundScrape.Volume = MathHelper.Clamp(MathHelper.Distance(PreviousChopperX, ChopperX) / 2f, 0.2f, 1f);
					soundScrape.Pitch = MathHelper.Clamp(-1f + MathHelper.Distance(PreviousChopperX, ChopperX) / 1.5f, -1f, 0f);
				}
				else if (ChopperMostlyDown)
				{
					soundScrape.Volume = MathHelper.Clamp(soundScrape.Volume - 0.1f, 0f, 1f);
				}
				else
				{
					soundScrape.Volume = MathHelper.Clamp(soundScrape.Volume - 0.2f, 0f, 1f);
				}
			}
		}

		private void UpdateChopping()
		{
			if (!base.Root.IsCurrentRootOrOverlay)
			{
				return;
			}
			// Once every ingredient is gone and the chopper is nearly raised, an Apothecary owner
			// moves on to swiping. With a cooking owner this does nothing.
			if (ChoppingMode && ingredients.Count == 0 && chopperPos.Y < -71f)
			{
				Apothecary?.SetMode(Apothecary.Modes.PowderSwiping);
			}
			if (ChoppingMode && (chopperDown || chopIntro > 0f))
			{
				if (chopIntro < 1f)
				{
					chopIntro += 0.35f;
				}
				// Descends 15 per frame from -72: -57, then -42, then -27, which clamps to -40.
				// Impact therefore fires on the third step.
				if (chopIntro >= 1f && chopperPos.Y < -40f)
				{
					chopperPos.Y += 15f;
					if (chopperPos.Y >= -40f)
					{
						chopperPos.Y = -40f;
						BounceBoard(8);
						Impact = true;
					}
					idealChopperPos = chopperPos;
				}
			}
			// Runs after the button is released following an impact, or whenever no chop is in
			// progress. Impact stays true while the button is held after a strike.
			if ((!chopperDown && Impact) || chopIntro == 0f)
			{
				idealChopperPos.Y = (chopperDown ? (-40f) : (-72f));
				if (ChoppingMode)
				{
					chopperPos.Y += (idealChopperPos.Y - chopperPos.Y) * 0.5f;
				}
				else if (SwipingMode && IngredientsOnBoard)
				{
					// While swiping, moving left with the chopper down updates lift as (lift - 12)
					// * 0.5, which converges to -12. Moving right cuts the lift by 90% each frame.
					if (global::MonoProtoFramework.BaseGame.LastUsedController)
					{
						if (ChopperX < PreviousChopperX)
						{
							raiseChopperBackwards = (raiseChopperBackwards - (chopperDown ? 12 : 0)) * 0.5f;
						}
						else
						{
							raiseChopperBackwards *= 0.1f;
						}
					}
					else
					{
						if (global::MonoProtoFramework.BaseGame.mouseInput.MouseVelocity.X < 0)
						{
							raiseChopperBackwards = (raiseChopperBackwards - (chopperDown ? 12 : 0)) * 0.5f;
						}
						if (global::MonoProtoFramework.BaseGame.mouseInput.MouseVelocity.X > 0)
						{
							raiseChopperBackwards *= 0.1f;
						}
					}
					bool mostlyDown = ChopperMostlyDown;
					chopperPos.Y = new Vector2(0f, chopperPos.Y).VelocityMove(new Vector2(0f, idealChopperPos.Y + raiseChopperBackwards), ref slowChopVelocity, 4f).Y;
					if (!mostlyDown && ChopperMostlyDown && ChopperLeftOfBoardRight)
					{
						global::MonoProtoFramework.SoundManager.PlaySound("ApothecaryChopLight");
					}
				}
				else
				{
					// Outside both modes, the chopper settles onto the board at -40.
					chopperPos.Y = new Vector2(0f, chopperPos.Y).VelocityMove(new Vector2(0f, -40f), ref slowChopVelocity, 0.1f).Y;
				}
				chopIntro = 0f;
				Impact = false;
			}
			// Maps ideal Y to a value between 0 and 1: -40 gives 1 (down) and -72 gives 0 (up).
			float downAmount = 1f - (idealChopperPos.Y - -40f) / -32f;
			float upAmount = 1f - downAmount;
			int targetX = 0;
			PreviousChopperX = ChopperX;
			if (ChoppingMode)
			{
				float followSpeed = 1f;
				if (global::MonoProtoFramework.BaseGame.LastUsedController)
				{
					targetX = (int)(GameStatePlayGame.keybindings.PrimaryThumbstick().X * 72f);
					followSpeed = 0.5f;
				}
				else
				{
					// Mouse X is measured relative to the element's centre, with both values
					// halved, then clamped to ±72.
					targetX = MathHelper.Clamp(global::MonoProtoFramework.BaseGame.mouseInput.MousePosition.X / 2 - base.ScaledPosition.Center.X / 2, -72, 72);
				}
				idealChopperPos.X = targetX;
				// Raised, the chopper reaches the full ±72; down, it reaches 75% of that, so a
				// target of 72 becomes 54.
				idealChopperPos.X *= 0.75f + upAmount / 4f;
				if (ChopperMostlyDown)
				{
					chopperPos.X += (idealChopperPos.X - chopperPos.X) * 0.4f * followSpeed;
				}
				else
				{
					chopperPos.X += (idealChopperPos.X - chopperPos.X) * 0.95f * followSpeed;
				}
			}
			else if (SwipingMode)
			{
				// A thumbstick value from -1 to 1 maps to minX + (x + 1) / 2 * maxX: -1 gives
				// -216, 0 gives 8 and 1 gives 232. The mouse is clamped to minX..maxX instead.
				int minX = -216;
				int maxX = 448;
				if (global::MonoProtoFramework.BaseGame.LastUsedController)
				{
					targetX = minX + (int)((GameStatePlayGame.keybindings.PrimaryThumbstick().X + 1f) * 0.5f * maxX);
				}
				else
				{
					targetX = MathHelper.Clamp(global::MonoProtoFramework.BaseGame.mouseInput.MousePosition.X / 2 - base.ScaledPosition.Center.X / 2, minX, maxX);
				}
				idealChopperPos.X = targetX;
				if (global::MonoProtoFramework.BaseGame.LastUsedController)
				{
					// Controller movement is capped at 16 units per frame, while the mouse nearly
					// snaps by closing 99% of the gap.
					chopperPos.X += MathHelper.Clamp((idealChopperPos.X - chopperPos.X) * 0.2f, -16f, 16f);
				}
				else
				{
					chopperPos.X += (idealChopperPos.X - chopperPos.X) * 0.99f;
				}
			}
			else
			{
				idealChopperPos.X = 0f;
				chopperPos.X += (idealChopperPos.X - chopperPos.X) * 0.1f;
			}
			if (ChoppingMode)
			{
				int spriteIndex = 0;
				if (Impact)
				{
					// At impact, the tilt frame is |x| * 0.12 truncated and capped at 2. X = 10
					// gives frame 1; X = -20 gives frame 2, flipped.
					spriteIndex = Math.Min(2, (int)Math.Abs(chopperPos.X * 0.12f));
				}
				chopperSprite.SetSprite("UI_Apothecary", ChopperSprites[spriteIndex]);
				chopperSprite.Sprite.SpriteEffect = ((chopperPos.X < 0f && spriteIndex > 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
				// A sideways slide of more than 2 units per frame slices any ingredient within 28
				// of the blade point whose Hits are used up. BounceBoard only chops ingredients
				// with Hits above 0, so each ingredient is chopped first and sliced after.
				if (ChopperMostlyDown && MathHelper.Distance(PreviousChopperX, ChopperX) > 2f)
				{
					foreach (Ingredient ingredient in ingredients)
					{
						float distance = Vector2.Distance(ingredient.Position.Location.ToVector2(), chopperSprite.Position.Location.ToVector2() + new Vector2(52f, 76f));
						if (ingredient.Hits <= 0 && distance < 28f)
						{
							ingredient.Slice((int)MathHelper.Clamp(MathHelper.Distance(PreviousChopperX, ChopperX), 3f, 4f));
							sliceVolume = 2f;
						}
					}
				}
				if (ChopperMostlyDown && Math.Abs(PreviousChopperX - ChopperX) > 0.1f)
				{
					soundRock.Volume = MathHelper.Clamp(MathHelper.Distance(PreviousChopperX, ChopperX) * 4f, 0.2f, 1f);
					soundRock.Pitch = -1f + MathHelper.Clamp(MathHelper.Distance(PreviousChopperX, ChopperX), 0f, 1f);
				}
				else
				{
					soundRock.Volume = 0f;
				}
				if (sliceVolume >= 0f)
				{
					sliceVolume -= 0.1f;
					soundCrunch.Volume = MathHelper.Clamp(sliceVolume, 0f, 1f);
				}
			}
			int yOffset = 0;
			if (!ChoppingMode)
			{
				if (SwipingMode)
				{
					// While swiping, the blade tips down in proportion to how far it is from the
					// board offset. For example, X 100 with offset 0 and fully down gives 10 + 12
					// = 22.
					yOffset = (int)((chopperPos.X - offset.X) * 0.1f * downAmount) + 12;
				}
				else if (chopIntro < 1f)
				{
					yOffset += (int)(-8f * chopIntro);
				}
			}
			if (CookingBoard != null && (CookingBoard.State == CookingChoppingBoard.States.Placement || CookingBoard.Type != CookingChoppingBoard.Types.Apothecary))
			{
				cookingRestOffset += (-32f - cookingRestOffset) * 0.1f;
				chopperSprite.SetSprite("UI_Apothecary", "chopper_1");
			}
			else
			{
				cookingRestOffset += -cookingRestOffset * 0.1f;
			}
			// The new chopper position is applied only while this root is active.
			if (base.Root.IsCurrentRootOrOverlay)
			{
				chopperSprite.Offset.Location = chopperPos.ToPoint() + new Point(0, yOffset + (int)cookingRestOffset);
			}
			// Undoes a bounce by 2 per frame, so a bounce of 8 recovers in 4 frames.
			if (BoardSprite.Offset.Y < 0)
			{
				BoardSprite.Offset.Y += 2;
			}
			ingredients.RemoveAll((Ingredient i) => i.ReadyToDestroy);
		}

		/// <summary>
		/// Knocks the board up by amount and picks a target among ingredients within 28 of the
		/// blade point that have Hits left. A later candidate replaces the current pick only if it
		/// has more hits and is also closer. The chosen ingredient is chopped; if there is none,
		/// the wood sound plays. Every piece on both panels bounces by half the amount.
		/// </summary>
		private void BounceBoard(int amount)
		{
			BoardSprite.Offset.Y = 0 - amount;
			Ingredient target = null;
			foreach (Ingredient candidate in ingredients)
			{
				float distance = Vector2.Distance(candidate.Position.Location.ToVector2(), chopperSprite.Position.Location.ToVector2() + new Vector2(52f, 76f));
				if (!(distance < 28f) || candidate.Hits <= 0 || (target != null && (candidate.Hits <= target.Hits || !(distance < Vector2.Distance(target.Position.Location.ToVector2(), chopperSprite.Position.Location.ToVector2() + new Vector2(52f, 76f))))))
				{
					continue;
				}
				target = candidate;
			}
			if (target == null)
			{
				global::MonoProtoFramework.SoundManager.PlaySound("ApothecaryChopWood");
			}
			else
			{
				target.Chop();
				global::MonoProtoFramework.SoundManager.PlaySound("ApothecaryChop");
			}
			foreach (UIElementBase child in InfrontChopperPanel.children)
			{
				if (child.GetType() == typeof(IngredientPiece))
				{
					((IngredientPiece)child).Bounce(amount * 0.5f);
				}
			}
			foreach (UIElementBase behindChild in behindChopperPanel.children)
			{
				if (behindChild.GetType() == typeof(IngredientPiece))
				{
					((IngredientPiece)behindChild).Bounce(amount * 0.5f);
				}
			}
		}

		/// <summary>
		/// Removes the piece from both panel lists before reparenting it, so it does not remain
		/// listed on the panel it is leaving.
		/// </summary>
		public void AddIngredientPiece(IngredientPiece piece, bool behind)
		{
			behindChopperPanel.children.Remove(piece);
			InfrontChopperPanel.children.Remove(piece);
			if (behind)
			{
				piece.SetParent(behindChopperPanel);
			}
			else
			{
				piece.SetParent(InfrontChopperPanel);
			}
		}

		/// <summary>
		/// Returns false if this root is inactive, if the mode is neither chopping nor swiping with
		/// full tilt, or if MousePosition falls inside X &lt; 128 and Y &lt; 64. Otherwise it
		/// returns true when the left mouse button is pressed or the left_click action is held.
		/// </summary>
		private bool ChopperDown()
		{
			if (!base.Root.IsCurrentRootOrOverlay)
			{
				return false;
			}
			if (!ChoppingMode && (!SwipingMode || !BoardTiltFull))
			{
				return false;
			}
			if (MousePosition.X < 128 && MousePosition.Y < 64)
			{
				return false;
			}
			if (!global::MonoProtoFramework.BaseGame.mouseInput.mouseLeftPressed)
			{
				return base.Root.ActionHeld(UIManagerBase.Actions.left_click);
			}
			return true;
		}

		/// <summary>
		/// In swiping mode, once both panels are empty, an Apothecary moves on to grinding, and the
		/// sound loops stop whichever owner the board has.
		/// </summary>
		private void UpdateTestFinish()
		{
			if (!SwipingMode)
			{
				return;
			}
			if (behindChopperPanel.children.Count > 0)
			{
				return;
			}
			if (InfrontChopperPanel.children.Count <= 0)
			{
				Apothecary?.SetMode(Apothecary.Modes.PowderGrinding);
				StopSounds();
			}
		}
	}
}
