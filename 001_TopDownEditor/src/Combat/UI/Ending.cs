/*
 * Builds the scroll screen shown after a battle ends in a win or a death, and hands control back
 * to the combat scene when it is closed. The constructor picks the win or death path. The win path
 * shows the elapsed time and one EnemyCounter card per defeated enemy type that has a sprite. The
 * death path updates the per-area chance counters in the save data and lays out one stamp per
 * chance. Update then plays the death-stamp sequence frame by frame and unlocks the close button.
 * Closing either screen usually goes through EndCombatAndAwardRep, which grants reputation before
 * ending combat.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI;
using static MonoProtoFramework.NewUI.UIElementBase.Aligns;

namespace TopDownEditor.Combat.UI
{
	/// <summary>
	/// Handles the different displays used for after a battle end (win or death)
	/// </summary>
	public class Ending : UIElementBase
	{
		public enum Types
		{
			Dead,
			Win
		}

		private const string SpriteGroup = "Combat/UI/End";

		/// <summary>
		/// Chances allowed per situation before a death is counted; each value is also the number
		/// of stamps SetupDeath lays out.
		/// </summary>
		public const int SIMPLEWOOD_MAX_CHANCES = 5;
		public const int MIDWOOD_MAX_CHANCES = 3;
		public const int TOUGHWOOD_MAX_CHANCES = 1;

		/// <summary>
		/// Parent of the win banners; SetupDeath adds nothing to it.
		/// </summary>
		private UIElementBase mainPanel;

		private Types type;
		private UI_ControlHint closeButton;


		// Death only
		private int chancesUsed;
		/// <summary>
		/// One base sprite per chance, built in SetupDeath; empty for DaddyLongLegs, so Update
		/// skips the stamp sequence.
		/// </summary>
		private List<UISprite> stamps;

		/// <summary>
		/// Opens the death screen on its own new root, skipping the map-name lookup.
		/// </summary>
		public static void OpenDaddyLongLegs()
		{
			var root = UIManagerBase.Instance.AddNewRoot();
			var win = new Ending(root, Types.Dead, Situations.DaddyLongLegs);
		}

		public Ending(UIElementBase parent, Types type, Situations? overrideSituation = null) : base(parent)
		{
			this.type = type;

			// Fantasy scrolls, to the side
			var leftScroll = new UISprite(this, SpriteGroup, type == Types.Win ? "scroll_edge" : "scroll_dead_edge", new Point(-64-118 + (type == Types.Win ? -32 : 0), 0)).Align(Center);
			// The win scrolls sit 32 pixels further out on each side than the death scrolls, at
			// -214 and 214 against -182 and 182.
			var rightScroll = new UISprite(this, SpriteGroup, type == Types.Win ? "scroll_edge" : "scroll_dead_edge", new Point(64+118 + (type == Types.Win ? 32 : 0), 0)) { SpriteEffect = SpriteEffects.FlipHorizontally }.Align(Center);


			// Paper depending on win/lose
			mainPanel = new UISprite(this, SpriteGroup, type == Types.Dead ? "scroll_dead" : "scroll_complete").Align(Center);
			leftScroll.AnimateIn(UIElementBase.AnimationTypes.Slide, 1, -1.5f);
			rightScroll.AnimateIn(UIElementBase.AnimationTypes.Slide, 1, 1.5f);

			switch (type)
			{
				case Types.Dead:
					// The death counter goes up before SetupDeath runs, on every death path.
					GameStatePlayGame.saveData.PlayerProgress.CombatDeaths++;

					// Figure out the situation
					var situation = Situations.Simplewood;
					// An explicit situation wins over the map name; otherwise Midwood and
					// Toughwood are matched, and any other name shows a red banner and keeps
					// Simplewood.
					if (overrideSituation != null)
					{
						situation = (Situations)overrideSituation;
					}
					else
					{
						switch (GameStatePlayGame.currentMap.MapName)
						{
							case "Midwood":
								situation = Situations.Midwood;
								break;

							case "Toughwood":
								situation = Situations.Toughwood;
								break;

							default:
								BaseGame.AddBanner("Map not set up for chances", Color.Red);
								break;
						}
					}

					// Handle the actual death logic
					SetupDeath(situation);

					// Close button
					closeButton = new UI_ControlHint(Root, Corners.BottomLeft, "UI_Close", UIManagerBase.Actions.Cancel, null, true);
					// DaddyLongLegs only closes this root, so no reputation is granted and combat
					// is not ended from here.
					if (situation == Situations.DaddyLongLegs)
					{
						closeButton.Activated += Manager.RequestCloseRoot;
					}
					else
					{
						closeButton.Activated += EndCombatAndAwardRep;
					}
					break;

				case Types.Win:
					GameStatePlayGame.saveData.PlayerProgress.CombatWins++;
					SetupWin();

					// Close button
					closeButton = new UI_ControlHint(Root, Corners.BottomLeft, "UI_Close", UIManagerBase.Actions.Cancel, null, true);
					closeButton.Activated += EndCombatAndAwardRep;
					break;

				default:
					break;
			}
		}

		private void SetupWin()
		{
			GameStatePlayGame.FadeOutMusic();
			SoundManager.PlaySound("Combat_Fanfare");

			// Title slice
			new ThreeSlice(mainPanel, SpriteGroup, "banner_win", new Point(0, 3), 300, TextManager.Get("UI_Combat_AdventureComplete"), 9).Align(Top).AnimateIn(AnimationTypes.SlideSmallBounceIn, 1, 1);

			// Subtitle slice (count the time!)
			float totalFrames = Combat.Instance.TotalFrames;
			// Frames are split by 3600 and then by 60; for 7500 frames, hours is 2, the remainder
			// is 300 and minutes is 5.
			int hours = (int)Math.Floor(totalFrames / 60 / 60);
			totalFrames -= hours * 60 * 60;
			int minutes = (int)totalFrames / 60;
			new ThreeSlice(mainPanel, SpriteGroup, "banner_sub", new Point(0, 51), 180, TextManager.GetSub("UI_Combat_TimeTaken", $"{hours}:{StringCache.GetSecond(minutes)}"), 4).Align(Top).AnimateIn(AnimationTypes.SlideSmallBounceIn, 1, 1);

			// Display all the enemies you defeated this adventure through a mug shot and #
			// Need to count how many valid types we are going to count first
			int validAmountCounted = 0;
			// The first pass only counts the cards, so the second pass can centre the row before
			// placing any of them.
			foreach (var pair in Combat.Instance.TotalOpponentsDefeatedTypes)
			{
				if (EnemyCounter.ValidEntity(pair.Key))
				{
					validAmountCounted++;
				}
			}
			int validOn = 0;
			foreach (var pair in Combat.Instance.TotalOpponentsDefeatedTypes)
			{
				if (EnemyCounter.ValidEntity(pair.Key))
				{
					// For 3 valid types, preOffset is -57 and the cards land at -57, -9 and 39,
					// with start delays of 60, 80 and 100.
					int preOffset = validAmountCounted * -19;
					var e = new EnemyCounter(this, new Point(preOffset + validOn * 48, 32), pair.Key, pair.Value).Align(Center);
					e.AnimateIn(AnimationTypes.SlideOffscreenLeft, 1, 1, 60 + validOn * 20, false, null, "Combat_CardSlide");
					validOn++;
				}
			}

			// View All Loot
			var viewLootButton = new UI_ControlHint(Root, Corners.BottomLeft, "UI_Combat_ViewAllLoot", UIManagerBase.Actions.Menu);
			viewLootButton.Activated += ViewLoot;


			// EndCombatAndAwardRep reads this flag to decide whether to add the run-completion
			// bonus.
			Combat.Instance.Won = true;
		}

		private void SetupDeath(Situations situation)
		{
			GameStatePlayGame.FadeOutMusic();
			SoundManager.PlaySound("Combat_Defeat");

			// Setup chances
			int needChances = 1;
			switch (situation)
			{
				case Situations.Simplewood:
					// The counter is read back after the increment, so chancesUsed counts this
					// death. When it reaches the maximum, the counter resets to 0 and a tax death
					// is recorded; chancesUsed keeps the pre-reset value so the label and Update
					// can still see that the last chance is gone.
					GameStatePlayGame.saveData.PlayerData.tax.simplewoodChances++;
					chancesUsed = GameStatePlayGame.saveData.PlayerData.tax.simplewoodChances;
					needChances = SIMPLEWOOD_MAX_CHANCES;
					if (chancesUsed >= needChances)
					{
						GameStatePlayGame.saveData.PlayerData.tax.simplewoodChances = 0;
						GameStatePlayGame.saveData.PlayerData.tax.deaths += 1;
					}
					break;

				case Situations.Midwood:
					GameStatePlayGame.saveData.PlayerData.tax.midwoodChances++;
					chancesUsed = GameStatePlayGame.saveData.PlayerData.tax.midwoodChances;
					needChances = MIDWOOD_MAX_CHANCES;
					if (chancesUsed >= needChances)
					{
						GameStatePlayGame.saveData.PlayerData.tax.midwoodChances = 0;
						GameStatePlayGame.saveData.PlayerData.tax.deaths += 1;
					}
					break;

				case Situations.Toughwood:
					GameStatePlayGame.saveData.PlayerData.tax.toughwoodChances++;
					chancesUsed = GameStatePlayGame.saveData.PlayerData.tax.toughwoodChances;
					needChances = TOUGHWOOD_MAX_CHANCES;
					if (chancesUsed >= needChances)
					{
						GameStatePlayGame.saveData.PlayerData.tax.toughwoodChances = 0;
						GameStatePlayGame.saveData.PlayerData.tax.deaths += 1;
					}
					break;

				case Situations.DaddyLongLegs:
					// With no chances, the stamp loop adds nothing and a tax death is always
					// recorded.
					needChances = 0;
					GameStatePlayGame.saveData.PlayerData.tax.deaths += 1;
					break;
			}

			// setup the stamps
			stamps = new List<UISprite>(SIMPLEWOOD_MAX_CHANCES);

			// Middle panel
			var innerPanel = new UINineSlice(this, UINineSlice.Types.Paper_Decorated, new Rectangle(0, situation == Situations.DaddyLongLegs ? 0 : -32, 240, 176)).Align(Center).AnimateIn(AnimationTypes.SpinIn);

			// Seal
			new UISprite(innerPanel, SpriteGroup, "wax", new Point(0, innerPanel.Offset.Height / -2)).Align(Center).AnimateIn(AnimationTypes.SpinInFastScaleUpLockScale, 3.0f, 0.1f, 20);

			// "You died"
			new UILabel(innerPanel, TextManager.Get(situation == Situations.DaddyLongLegs ? "UI_Combat_InstantDeathTax" : chancesUsed >= needChances ? "UI_Combat_DeathTax" : "UI_Combat_DeathRevive"), new Rectangle(0, 0, innerPanel.Offset.Width - 16, innerPanel.Offset.Height), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.NewUIBlackHeader, false, true).Align(Center).AnimateIn(AnimationTypes.EaseInXRotating, 3, 0.5f);

			// Stamps, used for the chances. Dependent on the situation
			for (int i = 0; i < needChances; i++)
			{
				// The shift centres the row: with 5 stamps x is -96 to 96, with 3 an offset of 48
				// gives -48, 0 and 48, and with 1 an offset of 96 gives 0.
				int offset = 0;
				if (needChances < 5)
				{
					offset = 48;
				}
				if (needChances < 3)
				{
					offset = 48 * 2;
				}
				stamps.Add(new UISprite(this, SpriteGroup, "stamp_base", new Point(48 * (-2 + i) + offset, 96)).Align(Center) as UISprite);

				// Stamps up to chancesUsed are filled in, and only the newest one animates, so
				// earlier deaths appear already stamped.
				if (i < chancesUsed)
				{
					var stamp = new UISprite(stamps.Last(), SpriteGroup, "stamp").Align(Center) as UISprite;
					if (i == chancesUsed - 1)
					{
						stamp.AnimateIn(AnimationTypes.SpinInFastScaleUpLockScale, 0.75f, 1f, 60);
					}
				}
			}
		}

		private void DeathStamp()
		{
			new UISprite(this, SpriteGroup, "death", new Point(0, 104)).Align(Center);
		}

		protected override void Update()
		{
			switch (type)
			{
				case Types.Dead:
					// Timing things

					// Death stamp
					// if we died and used our last chance, offset the stamps
					if (stamps.Count > 0 && chancesUsed >= stamps.Count)
					{
						if (Root.Frames > 140 && Root.Frames < 200)
						{
							foreach (var stamp in stamps)
							{
								stamp.NudgeOffset = new Point((int)(Math.Sin((Root.Frames + stamp.Position.X)) * 2), 0);
							}
						}
						if (Root.Frames == 200)
						{
							// - replace stamp with a "Death" stamp
							new UISprite(this, SpriteGroup, "death", stamps[stamps.Count / 2].Offset.Location).Align(Center).AnimateIn(AnimationTypes.SpinInFastScaleUpLockScale);

							// - hide the other stamps
							foreach (var stamp in stamps)
							{
								stamp.Visible = false;
							}
						}

						// Input is held until the sequence has played, frame 280 here and 180 on
						// the shorter path below.
						closeButton.Disabled = (Root.Frames < 280 ? DisabledValues.NoInput : DisabledValues.None);
					}
					else
					{
						closeButton.Disabled = (Root.Frames < 180 ? DisabledValues.NoInput : DisabledValues.None);
					}
					break;

				case Types.Win:
					break;
			}
		}


		// Events

		public static void EndCombatAndAwardRep()
		{
			// Parameterless form that the close buttons subscribe to; it ends the combat directly
			// instead of running a custom action.
			EndCombatAndAwardRep(null);
		}
		public static void EndCombatAndAwardRep(Action endAction)
		{
			// Count rep for all enemies
			int totalGain = 0;
			// Each entry in TotalOpponentsDefeated passes its key and value to the stats manager,
			// and only the reputation part of the result is summed.
			foreach (var opponent in Combat.Instance.TotalOpponentsDefeated)
			{
				int combat_gain;
				int rep_gain;
				CombatStatsManager.GetEnemyDiedPlayerExpRepGain(Combat.Instance, opponent.Key, opponent.Value, out combat_gain, out rep_gain);
				totalGain += rep_gain;
			}

			// Add the reward for completing the adventure as a whole
			if (totalGain > 0 && GameStatePlayGame.saveData.PlayerData.grandmasterProgress != null)
			{
				if (Combat.Instance.Won)
				{
					totalGain += GameStatePlayGame.balance.GetCombatRunCompletedBonus(Combat.Instance.DungeonType, Combat.Instance.CurrentLevel);
					Command.Print("Completing run bonus is " + GameStatePlayGame.balance.GetCombatRunCompletedBonus(Combat.Instance.DungeonType, Combat.Instance.CurrentLevel));
				}
			

				// Add reputation with UI
				var ui = GameStatePlayGame.saveData.PlayerData.grandmasterProgress.AddRep(totalGain, true, true);

				// Send tracking for rep earning
				GameStatePlayGame.tracking.UpdateCombatRep(totalGain);
			

				// After the rep has been given, exit the combat scene
				if (endAction != null)
				{
					// after our own animation, run the action given
					ui.Root.AfterClose += endAction;
				}
				else
				{
					ui.Root.AfterClose += Combat.Instance.End;
				}
			}
			else if (endAction == null)
			{
				Combat.Instance.End();
			}
			else if (endAction != null)
			{
				endAction.Invoke();
			}

			// close the card display
			UIManagerBase.Instance.RequestCloseRoot();
		}

		public static void ViewLoot()
		{
			// The loot view opens on a separate root that closes on an outside click or on cancel,
			// leaving the ending screen underneath.
			var clue = UIManagerBase.Instance.AddNewRoot();
			clue.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
			clue.CloseOnCancel = UIRoot.CloseStyles.Standard;

			var ui = new UIGetLoot(clue, Combat.Instance, true);
		}



		// Types
		public enum Situations
		{
			/// <summary>
			/// Simplewood is also the fallback when the map name is not recognised.
			/// </summary>
			Simplewood,
			Midwood,
			Toughwood,
			DaddyLongLegs
		}
	}

	/// <summary>
	/// Custom element to handle an enemy killed group with UI
	/// </summary>
	class EnemyCounter : UIElementBase
	{
		private const string SpriteGroup = "Combat/UI/End";
		private const string SpriteGroupAvatars = "Combat/UI/End/Avatars";

		/// <summary>
		/// Only types with an entry in spriteNames get a card; the win screen filters with this
		/// before it builds an EnemyCounter, because the constructor indexes spriteNames directly.
		/// </summary>
		public static bool ValidEntity(CombatEntityType entity)
		{
			return spriteNames.ContainsKey(entity);
		}
		/// <summary>
		/// Elite types listed here reuse their base type's avatar in spriteNames and are told apart
		/// only by this palette swap.
		/// </summary>
		public static readonly Dictionary<CombatEntityType, string> paletteSwaps = new Dictionary<CombatEntityType, string>()
		{
			{ CombatEntityType.EliteFachen, "EliteFachen" },
			{ CombatEntityType.EliteOgyr, "EliteOgyr" },
			{ CombatEntityType.EliteForestHag, "EliteForestHag" },
			{ CombatEntityType.EliteWaterHag, "EliteWaterHag" },
			{ CombatEntityType.EliteNightHag, "EliteNightHag" },
		};	// Map from EnemyType to sprite name
		public static readonly Dictionary<CombatEntityType, string> spriteNames = new Dictionary<CombatEntityType, string>()
		{
			{ CombatEntityType.Hob, "hob" },
			{ CombatEntityType.Lob, "lob" },
			{ CombatEntityType.Nob, "nob" },
			{ CombatEntityType.Nymph, "nymph" },
			{ CombatEntityType.Banshee, "banshee" },
			{ CombatEntityType.EliteBanshee, "banshee_elite" },
			{ CombatEntityType.Barghest, "barghest" },
			{ CombatEntityType.Croaker, "croaker" },
			{ CombatEntityType.GreaterNob, "greaternob" },
			{ CombatEntityType.NightHag, "nighthag" },
			{ CombatEntityType.EliteNightHag, "nighthag" },
			{ CombatEntityType.Ogyr, "ogyr" },
			{ CombatEntityType.EliteOgyr, "ogyr" },
			{ CombatEntityType.Remnant, "remnant" },
			{ CombatEntityType.Spriggan, "spriggan" },
			{ CombatEntityType.Fachen, "fachen" },
			{ CombatEntityType.EliteFachen, "fachen" },
			{ CombatEntityType.ForestHag, "foresthag" },
			{ CombatEntityType.EliteForestHag, "foresthag" },
			{ CombatEntityType.WaterHag, "waterhag" },
			{ CombatEntityType.EliteWaterHag, "waterhag" }
		};

		/// <summary>
		/// Cards are 38 by 68, and the quantity label's x of 19 is the card's horizontal centre.
		/// </summary>
		public EnemyCounter(UIElementBase parent, Point offset, CombatEntityType entity, int quantity) : base(parent, new Rectangle(offset, new Point(38, 68)))
		{
			// Card back
			new UISprite(this, SpriteGroup, "enemy_back");

			// Card picture
			var card = new UISprite(this, SpriteGroupAvatars, spriteNames[entity]);
			if (paletteSwaps.ContainsKey(entity))
			{
				card.Sprite.PaletteSwap = new PaletteSwapInstance(paletteSwaps[entity]);
				card.Sprite.PaletteSwap.Set(0, 1);
			}

			// Card fore
			new UISprite(this, SpriteGroup, "enemy_fore");


			// Quantity label
			var quantLabel = new UILabel(this, StringCache.Get(quantity), new Point(19, 43), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Default, false, null, true);
		}
	}
}
