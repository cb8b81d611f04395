/*
 * Shows the first pending gathering result from the save data as a scroll panel, then feeds its
 * experience into the gathering sim's levelling one point at a time. Open removes the result from
 * the list before building the screen, so each result is shown once. Accept banks the items,
 * closes this root and calls Open again, which steps through the remaining results until the list
 * is empty. Update keeps the blue bar in step with progress toward the next rating. It enables
 * Accept only once the pending experience reaches zero, or at once if the sim is not in the
 * permanent lookup.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.Combat.UI;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens.Ledger;
using System;
using System.Collections.Generic;
using System.Linq;
using Bar = TopDownEditor.NewUI.Screens.Ledger.Bar;

namespace TopDownEditor.NewUI.Screens
{
	/// <summary>Show the end of round stuff, collect treasure, defeated enemies, and let player finish battle</summary>
	class GatheringLoot : UIElementBase
	{
		private const string SpriteGroup = "Combat/UI/End";
		UIElementBase mainPanel;
		/// <summary>
		/// Kept so that Update and Accept read the same result that built the layout, even though
		/// Open has already removed it from the save list.
		/// </summary>
		private GatheringResult result;
		Bar experience;
		/// <summary>
		/// Experience still to award. Update counts it down by one per tick, and Accept stays
		/// disabled until it reaches zero.
		/// </summary>
		int experienceCount;
		UI_ControlHint accept;
		#region Public

		public static void Open()
		{
			// With an empty list nothing opens, which is also how the chain of Accept calling Open
			// comes to an end.
			if (GameStatePlayGame.saveData.PlayerData.gatheringResults.Count > 0)
			{
				UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.None);
				new GatheringLoot(root, GameStatePlayGame.saveData.PlayerData.gatheringResults[0]);
				GameStatePlayGame.saveData.PlayerData.gatheringResults.RemoveAt(0);
			}
		}

		#endregion
		#region Init
		public GatheringLoot(UIElementBase parent, GatheringResult result) : base(parent)
		{
			this.result = result;
			experienceCount = result.experience;
			// The edge sprites and the main panel switch to taller art when enemies were defeated,
			// which leaves room for the row of enemy counters. The item grid position further down
			// follows the same switch.
			UIElementBase scrollSet = new UISprite(this, SpriteGroup, result.enemies.Count > 0 ? "scroll_dead_edge" : "scroll_edge", new Point(-182, 0)).Align(Aligns.Center);//Close off
			UIElementBase scrollSet2 = new UISprite(this, SpriteGroup, result.enemies.Count > 0 ? "scroll_dead_edge" : "scroll_edge", new Point(182, 0)) { SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally }.Align(Aligns.Center);//Close off
			mainPanel = new UISprite(this, SpriteGroup, result.enemies.Count > 0 ? "scroll_tall" : "scroll_complete").Align(Aligns.Center);
			scrollSet.AnimateIn(AnimationTypes.Slide, 1, -1.5f, 0);
			scrollSet2.AnimateIn(AnimationTypes.Slide, 1, 1.5f, 0);
			new ThreeSlice(mainPanel, SpriteGroup, "banner_win", new Point(0, 3), 300, TextManager.Get("UI_FamilyLedger_Complete"), 9).Align(Aligns.Middle).AnimateIn(AnimationTypes.Smear, 1, 1, 0);
			new UISim(mainPanel, result.simId, new Point(-96, 80), true, UISim.Types.Avatar).Align(Aligns.Middle);
			int y = 64;
			// Locations from FROG to GEM inclusive also show a health row, with the label at y 54
			// and the heart sprite at 70, so the experience label lands at 86. Other locations
			// skip the row and place the label at 80, which is 64 plus 16.
			if (result.gatherLocation >= (int)GatherLocation.FROG && result.gatherLocation <= (int)GatherLocation.GEM)
			{
				y = 54;
				new UILabel(mainPanel, TextManager.Get("UI_Health"), new Point(16, y)).Align(Aligns.Middle);
				y += 16;
				new UISprite(mainPanel, "UI/Misc", string.Format("gathering_health_{0}", result.hearts), new Point(16, y)).Align(Aligns.Middle);
				y += 16;
			}
			else
			{
				y += 16;
			}
			new UILabel(mainPanel, TextManager.GetSub("UI_FamilyLedger_GatheringExperience", FamilyOrders_Gathering.LocationName((GatherLocation)result.gatherLocation), StringCache.Get(result.experience)), new Point(16, y)).Align(Aligns.Middle);
			y += 16;
			experience = new Bar(mainPanel, new Point(16, y), Bar.Color.Blue, 3, 160).Align(Aligns.Middle) as Bar;
			y += 16;
			// The first pass only counts the valid enemy types, so that the second pass can offset
			// the row by that count.
			int val = 0;
			foreach (var v in result.enemies)
			{
				if (EnemyCounter.ValidEntity((Combat.CombatEntityType)v.Key))
				{
					val++;
				}
			}
			int placement = 0;
			foreach (var v in result.enemies)
			{
				if (EnemyCounter.ValidEntity((Combat.CombatEntityType)v.Key))
				{
					// Counters sit 48 apart, starting at -19 times the count. With two valid types
					// they land at x -38 and x 10.
					int xAdd = ((val * -19));
					var enemy = new EnemyCounter(this, new Point(xAdd + placement * 48, -8), (Combat.CombatEntityType)v.Key, v.Value).Align(Aligns.Center);
					placement++;
				}
			}
			List<PickupableObject> consumablesList = new List<PickupableObject>();
			foreach (var v in result.items)
			{
				consumablesList.Add(new PickupableObject((ItemLookup)v.UID) { StarRating = v.StarRating, Count = v.Count });
			}
			// The grid moves down to 188 when enemies are listed, so that it sits under the
			// counters.
			var grid = new UI_ObjectGrid(mainPanel, new Point(16, result.enemies.Count > 0 ? 188 : 132), new Point(7, 2), UIPickupableObject.Features.None, null, consumablesList, null, false, UIGridBase.Themes.Inventory);
			grid.AddTooltipForCurrentItems();
			Root.CloseOnCancel = UIRoot.CloseStyles.Remove;
			accept = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Accept", UIManagerBase.Actions.Accept);
			accept.Activated += Accept;
			// Accept starts disabled, and Update enables it once all the experience has been
			// awarded.
			accept.Disabled = DisabledValues.True;
		}


		private void Accept()
		{
			int numItems = 0;
			int brass = 0;
			foreach (var v in result.items)
			{
				ItemLookup look = (ItemLookup)v.UID;
				// Brass and money bags go into the brass total rather than into storage, and they
				// are left out of the item count shown in the loot message.
				if (look == ItemLookup.Brass || look == ItemLookup.Money_Bag)
				{
					brass += v.Count;
				}
				else
				{
					GameStatePlayGame.player.StoreObject(new PickupableObject((ItemLookup)v.UID) { StarRating = v.StarRating }, count: v.Count);
					numItems += v.Count;
				}
			}
			MainOverlay.ItemCollection.AddBlock(ItemCollection.Specials.GenericLoot, false, TextManager.GetSub("UI_FamilyLedger_Loot", StringCache.GetX(numItems), null));
			if (brass > 0)
			{
				GameStatePlayGame.player.ChangeBrass(brass);
			}
			// This root closes before Open adds the root for the next pending result, if there is
			// one.
			Manager.RequestCloseRoot();
			Open();

		}
		#endregion
		#region Update
		protected override void Update()
		{
			// With debug enabled, pressing Plus adds 100 experience once the count has drained,
			// which lets the level-up path run again.
			if (BaseGame.IsDebugEnabled && experienceCount == 0 && BaseGame.IsKeyJustDown(Microsoft.Xna.Framework.Input.Keys.OemPlus))
			{
				experienceCount += 100;
			}
			var loc = (GatherLocation)result.gatherLocation;
			if (GatherLevel() != null)
			{
				// The bar shows progress inside the current rating. Its value is the total
				// location XP minus the threshold of the previous rating, and its max is the next
				// threshold minus that same previous threshold.
				experience.Set(GatherLevel().XPProgress[loc] - GatherLevel().GetPreviousMaxAmountToRating(loc));
			}
			if (SimManager.PermanentSimLookup.ContainsKey(result.simId))
			{
				// Nothing is awarded for the first 90 frames, then one point every third frame.
				// For example, 30 experience takes a further 90 frames.
				if (Root.Frames > 90 && Root.Frames % 3 == 0)
				{
					if (experienceCount > 0)
					{
						int old = GatherLevel().GetRatingForLocation(loc);
						GatherLevel().AddXPForLocation(loc, 1);
						experienceCount--;
						// A rating that changed after adding one point means a level was gained,
						// so a popup shows the new rating.
						if (old != GatherLevel().GetRatingForLocation(loc))
						{
							PopupTextMessage.OpenGatheringLevelUp(loc, GatherLevel().GetRatingForLocation(loc));
						}
					}
					else
					{
						accept.Disabled = DisabledValues.False;
					}
				}
			}
			else
			{
				accept.Disabled = DisabledValues.False;
			}
			if (GatherLevel() != null)
			{
				experience.SetMax((int)GatherLevel().GetMaxAmountToRating(loc) - GatherLevel().GetPreviousMaxAmountToRating(loc));
			}
		}
		/// <summary>
		/// Returns null when the sim id is not in the permanent lookup. The bar updates check for
		/// this before using the result.
		/// </summary>
		private GatherLevelling GatherLevel()
		{
			if (SimManager.PermanentSimLookup.ContainsKey(result.simId))
			{
				return SimManager.PermanentSimLookup[result.simId].saveData.orderRota.gatherLevelling;
			}
			return null;
		}
		#endregion
	}
}
