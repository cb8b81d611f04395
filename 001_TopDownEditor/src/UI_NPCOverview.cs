/*
 * Shows a scrollable, name-sorted list of permanent NPCs in one region, along with whatever the
 * player knows about each one: name, age, friendship, home level, and up to three likes and three
 * dislikes. RefreshHiddenCharacters must have built SpecialSecretCharacter before eligibility is
 * checked. InitForUse chooses the region and builds FilteredNPCs. Each frame, Update reads the
 * input that moves the cursor or changes the region, and Draw renders the rows starting from the
 * cursor. Mouse hover over the region arrows is recorded during Draw and used by the next Update.
 * Switching regions is only possible once the save has entered sandbox.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Steamworks;
using TopDownEditor;

namespace TopDownEditor
{
	public class UI_NPCOverview : UI_ScreenBase
	{

		private RegionRep region;
		/// <summary>
		/// Rebuilt by RefreshFilteredNPCs each time, so it holds only ScriptSim_NPC entries, sorted
		/// by Name.
		/// </summary>
		private List<ScriptSim_NPC> FilteredNPCs = new List<ScriptSim_NPC>();
		/// <summary>
		/// Index into FilteredNPCs of the selected row, which is always drawn as the first row of
		/// the list.
		/// </summary>
		private int currentNPC;
		/// <summary>
		/// Game time in seconds before a held up or down key may move again; -1 lets the next press
		/// act at once.
		/// </summary>
		internal double heldDelay = -1;
		/// <summary>
		/// UniqueIDs of sims that are kept out of the list.
		/// </summary>
		public static HashSet<int> SpecialSecretCharacter;
		private bool mouseOverPrevious, mouseOverNext;

		/// <summary>
		/// Adds to the set that RefreshHiddenCharacters creates, so it must run after that set
		/// exists.
		/// </summary>
		public static void AddSandboxSpecialCharacters()
		{
			SpecialSecretCharacter.Add(5);
			SpecialSecretCharacter.Add(43);
		}
		
		/// <summary>
		/// Builds the set anew every call, so earlier sandbox or Summertide additions are dropped
		/// before being added again from the current save.
		/// </summary>
		public static void RefreshHiddenCharacters()
		{
			SpecialSecretCharacter = new HashSet<int>
			{
				0,
				33,
				42,
				44,
				79,
				81,
				82,
				84,
				85,
				104,
				110,
				111,
				113,
				115,
				117,
				118,
				119,
				140,
				141,
				142,
				143,
				108,
			};
			// With no save loaded, only the fixed IDs are hidden.
			if (GameStatePlayGame.saveData == null)
				return;
			if (GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
				AddSandboxSpecialCharacters();
			foreach (var chosenNpc in GameStatePlayGame.saveData.SummertideChosen) 
				SpecialSecretCharacter.Add(chosenNpc);
		}
		
		/// <summary>
		/// Rejects hidden IDs, anything that is not a ScriptSim_NPC, the sim named "Trader", and
		/// sims whose level fails CheckLevelEligibility.
		/// </summary>
		private static bool IsEligibleSim(int i)
		{
			if (SpecialSecretCharacter.Contains(SimManager.PermanentSims[i].UniqueID)) return false;
			
			if (!(SimManager.PermanentSims[i] is ScriptSim_NPC simnpc)) return false;
			if (simnpc.Name == "Trader") return false;
			return CheckLevelEligibility(simnpc.AssociatedLevel);
		}
		
		public UI_NPCOverview (PlayerEntity parent) : base(parent)
		{
		}
		
		internal override void ResolutionChange ()
		{
		}
		
		/// <summary>
		/// Outside sandbox, or at region 3 and above, the region keeps its previous value.
		/// </summary>
		public override bool InitForUse ()
		{
			if (GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
			{
				int currentRegion = GameStatePlayGame.GetCurrentRegion();
				if (currentRegion < 3) region = (RegionRep) currentRegion;
			}
			RefreshFilteredNPCs();
			return base.InitForUse();
		}

		/// <summary>
		/// Also returns the cursor to the top, so every region change starts at the first name.
		/// </summary>
		private void RefreshFilteredNPCs()
		{
			FilteredNPCs.Clear();
			currentNPC = 0;
			for (int i = 0; i < SimManager.PermanentSims.Count; i++)
			{
				if (IsEligibleSim(i) && SimManager.PermanentSims[i].GetAssociatedRegion() == (int) region)
				{
					FilteredNPCs.Add(SimManager.PermanentSims[i] as ScriptSim_NPC);
				}
			}
			// Sorts with string.CompareTo, which compares by the current culture.
			FilteredNPCs.Sort((setA, setB) => setA.Name.CompareTo(setB.Name));
		}
		
		internal override void Update ()
		{
			CommonUpdate();
			NPCStatusUpdate();
		}
		
		private void NPCStatusUpdate()
		{
			// Scrolling the wheel up moves the selection up; the wheel is read twice, once for
			// each direction.
			if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
				MoveUp();
			if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
				MoveDown();
			// A trigger counts only on the frame it crosses the threshold, so holding it down
			// changes the region once.
			if ((BaseGame.currentGamePadState.Triggers.Left >= PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY &&
			     BaseGame.oldGamePadState.Triggers.Left < PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY) || (mouseOverPrevious && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
			{
				ChangeRegion(-1);
			}

			if ((BaseGame.currentGamePadState.Triggers.Right >= PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY &&
			     BaseGame.oldGamePadState.Triggers.Right < PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY) ||
			    (mouseOverNext && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
			{
				ChangeRegion(+1);
			}

			if (BaseGame.WasKeyPressed_Old(Keys.Tab))
			{
				if (BaseGame.IsShiftDown())
				{
					ChangeRegion(-1);
				}
				else
				{
					ChangeRegion(+1);
				}
			}
			
			// Key repeat: a held key moves once, waits INVENTORY_HELD_TIME_TILL_MOVE, then moves
			// again each time that delay runs out; holding down and up together moves both ways.
			if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
			{
				if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN))
					MoveDown();
				if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP))
					MoveUp();
				if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN) ||
				    GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP))
				{
					heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds +
					            UI_Inventory.INVENTORY_HELD_TIME_TILL_MOVE;
				}
				else
				{
					// Releasing both keys clears the delay, so the next press acts immediately.
					heldDelay = -1;
				}
			}
		}

		private void ChangeRegion(int delta)
		{
			// Outside sandbox the region stays fixed.
			if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox) return;
			// Keeps the region within 0 to 2; a step past either end is ignored, but the list is
			// still rebuilt and the cursor returns to the top.
			if ((int)region + delta < 3 && (int)region+delta >= 0)
				region = (RegionRep) ((int) region + delta);
			RefreshFilteredNPCs();
		}

		private void MoveDown()
		{
			// Stops at the last entry, and the tick sound plays only when the cursor actually
			// moved; on an empty list it does nothing.
			if (currentNPC+1 < FilteredNPCs.Count) currentNPC++;
			else return;
			SoundManager.PlaySound("UITick");
		}
		
		private void MoveUp()
		{
			// Stops at index 0, and the sound plays only when the cursor moves.
			if (currentNPC-1 >= 0) { }
			else return;
			SoundManager.PlaySound("UITick");
			currentNPC--;
		}
		
		internal override void Draw (BaseGame game)
		{
			DrawNPCStatus(game);
		}
		
		private void DrawNPCStatus(BaseGame game)
		{
			// With debug enabled, the region label also shows how many NPCs are listed.
			if (BaseGame.IsDebugEnabled)
				UI_Helpers.DrawFixedBoxsizeTextElement(game, region + " ["+FilteredNPCs.Count+"]", UIPositionManager.NPCStatus_LocationBox.OnScreenRect,
                3311, TextStyleEnum.HEADING);
			else
				UI_Helpers.DrawFixedBoxsizeTextElement(game, region.ToString(), UIPositionManager.NPCStatus_LocationBox.OnScreenRect,
                    3311, TextStyleEnum.HEADING);

			if (GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
			{
				if (BaseGame.LastUsedController)
				{
					UIPositionManager.Status_FilterLT.Draw(game);
					UIPositionManager.Status_FilterRT.Draw(game);
				}
				else
				{
					// Cleared on every mouse-mode draw, so an arrow that is not drawn at a region
					// edge cannot be clicked.
					mouseOverNext = false; mouseOverPrevious = false;
					if ((int) region > 0)
						mouseOverPrevious = UI_Helpers.DrawSpriteIsMouseOver(game, 6549,
							UIPositionManager.NPCStatus_LeftArrow.OnScreenPosition, Color.RosyBrown);
					if ((int) region + 1 < 3)
						mouseOverNext = UI_Helpers.DrawSpriteIsMouseOver(game, 6550,
							UIPositionManager.NPCStatus_RightArrow.OnScreenPosition, Color.RosyBrown);
				}
			}

			UI_TileBox headerBox;
			headerBox = new UI_TileBox(new Rectangle(UIPositionManager.NPCOverview_ListHeadingStart.OnScreenPosition.X, UIPositionManager.NPCOverview_ListHeadingStart.OnScreenPosition.Y,
						 BaseGame.GameWindowWidth-140, 80), GameStatePlayGame.LightGreenTileBoxSource);
			headerBox.Draw(game);
			game.DrawStyledString("Name",
				new Vector2(170, UIPositionManager.NPCOverview_ListHeadingStart.OnScreenPosition.Y + 26),
				TextStyleEnum.HEADING_SMALL_DARK, TextAlignment.BOTTOMLEFT);
			game.DrawStyledString("Age",
				new Vector2(345, UIPositionManager.NPCOverview_ListHeadingStart.OnScreenPosition.Y + 26),
				TextStyleEnum.HEADING_SMALL_DARK, TextAlignment.BOTTOMLEFT);
			game.DrawStyledString("Friendship",
				new Vector2(400, UIPositionManager.NPCOverview_ListHeadingStart.OnScreenPosition.Y + 26),
				TextStyleEnum.HEADING_SMALL_DARK, TextAlignment.BOTTOMLEFT);
			game.DrawStyledString("Home",
				new Vector2(570, UIPositionManager.NPCOverview_ListHeadingStart.OnScreenPosition.Y + 26),
				TextStyleEnum.HEADING_SMALL_DARK, TextAlignment.BOTTOMLEFT);

			UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 47594, new Point(920, UIPositionManager.NPCOverview_ListHeadingStart.OnScreenPosition.Y + 11));
			UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 47596, new Point(1115, UIPositionManager.NPCOverview_ListHeadingStart.OnScreenPosition.Y + 11));
			// The header and region controls still draw when no NPC is listed.
			if (FilteredNPCs.Count == 0) return;
			
			UI_TileBox ourbox = new UI_TileBox(new Rectangle(UIPositionManager.NPCOverview_ListStart.OnScreenPosition.X, UIPositionManager.NPCOverview_ListStart.OnScreenPosition.Y,
						 BaseGame.GameWindowWidth-40, 80), GameStatePlayGame.HiLightGreenTileBoxSource);
			// Rows are drawn from the cursor downward until a box reaches the bottom of the
			// window, so earlier entries scroll off the top.
			for (int i=currentNPC;i<FilteredNPCs.Count && ourbox.Location.Bottom < BaseGame.GameWindowHeight;i++)
			{
				if (i==currentNPC)
					ourbox.SetSource(GameStatePlayGame.HiLightGreenTileBoxSource);
				else
					ourbox.SetSource(GameStatePlayGame.LightGreenTileBoxSource);
				ScriptSim_NPC toDisplay = FilteredNPCs[i];
				ourbox.Draw(game);
				int startX = ourbox.Location.X + 140;
				// Any detail the player does not know is shown as "?".
				game.DrawString(GameStatePlayGame.player.KnowsInfo(InfoType.NAME,toDisplay.UniqueID)?toDisplay.Name:"?",new Vector2(startX, ourbox.Location.Center.Y), Color.Black,
					TextAlignment.LEFT, null);
				// Draw their age.
				game.DrawString(GameStatePlayGame.player.KnowsInfo(InfoType.AGE,toDisplay.UniqueID)?toDisplay.GetCurrentAge().ToString():"?",new Vector2(startX+190, ourbox.Location.Center.Y), Color.Black,
					TextAlignment.LEFT, null);
				// Draw their friendship rating.
				game.DrawString(GameStatePlayGame.player.KnowsInfo(InfoType.NAME,toDisplay.UniqueID)?toDisplay.Opinion.GetFriendshipRatingContext():"?",new Vector2(startX+240, ourbox.Location.Center.Y), Color.Black,
					TextAlignment.LEFT, null);

				game.DrawString(GameStatePlayGame.player.KnowsInfo(InfoType.NAME,toDisplay.UniqueID)?toDisplay.GetLevel():"?",new Vector2(startX+410, ourbox.Location.Center.Y), Color.Black,
					TextAlignment.LEFT, null);

				// Draw the sim in the specific location :( 
				if (toDisplay.moveComp.Location.Width >= 128)
					toDisplay.AnimComp.DrawIdlePartial(game, new Rectangle(ourbox.Location.X, ourbox.Location.Y + 4, 128,
						128), Color.White, 60);
				else if (toDisplay.moveComp.Location.Width == 96)
					toDisplay.AnimComp.DrawIdlePartial(game,
						new Rectangle(ourbox.Location.X + 64 - toDisplay.moveComp.Location.Width/2, ourbox.Location.Y + 4, 96,
						96), Color.White, 60);
				else if (toDisplay.moveComp.Location.Width == 64)
					toDisplay.AnimComp.EditorDraw(game,
						new Rectangle(ourbox.Location.X + 64 - toDisplay.moveComp.Location.Width/2, ourbox.Location.Y + 4, 
							toDisplay.moveComp.Location.Width, toDisplay.moveComp.Location.Height), 
						toDisplay.UniqueID, false);
				else
					toDisplay.AnimComp.DrawIdlePartial(game,
						new Rectangle(ourbox.Location.X + 64 - toDisplay.moveComp.Location.Width/2, ourbox.Location.Y + 4,
							toDisplay.moveComp.Location.Width, toDisplay.moveComp.Location.Height), Color.White, 60);

				// Icon slots are 54 pixels apart; dislikes use slots 3 to 5 plus an extra 40
				// pixels, which leaves a gap after the likes.
				const int iconPadding = 54;
				startX += 720;
				// The tooltip follows the mouse horizontally and sits 10 pixels above the row.
				var ourTooltipLoc = new Point(BaseGame.mouseInput.MousePosition.X, ourbox.Location.Y - 10);
				string tooltipStr = "";
				
				// Draw Likes
				if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_1,toDisplay.UniqueID))
					if (DrawItem(game, NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Likes[0], startX, ourbox.Location.Center.Y))
						tooltipStr = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Likes[0]].Name;
				if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_2,toDisplay.UniqueID))
					if (DrawItem(game, NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Likes[1], startX+iconPadding, ourbox.Location.Center.Y))
						tooltipStr = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Likes[1]].Name;
				if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_3,toDisplay.UniqueID))
					if (DrawItem(game, NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Likes[2], startX+iconPadding*2, ourbox.Location.Center.Y)) 
						tooltipStr = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Likes[2]].Name;
				startX+=40;
				// Draw Dislikes
				if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_1,toDisplay.UniqueID))
					if (DrawItem(game, NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Hates[0], startX+iconPadding*3, ourbox.Location.Center.Y)) 
						tooltipStr = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Hates[0]].Name;
				if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_2,toDisplay.UniqueID))
					if (DrawItem(game, NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Hates[1], startX+iconPadding*4, ourbox.Location.Center.Y)) 
						tooltipStr = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Hates[1]].Name;
				if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_3,toDisplay.UniqueID))
					if (DrawItem(game, NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Hates[2], startX+iconPadding*5, ourbox.Location.Center.Y)) 
						tooltipStr = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[toDisplay.NPCInfoPreset].Hates[2]].Name;
				
				// When several icons are hovered, the last one checked supplies the tooltip.
				if (tooltipStr != "")
					UI_Helpers.DrawCenteredMiniBox(game, tooltipStr, ourTooltipLoc);
				
				// The next row starts 12 pixels above this row's bottom, so 80-pixel boxes step
				// down by 68 and overlap.
				ourbox.AdjustLocation(ourbox.Location.X, ourbox.Location.Bottom-12, ourbox.Location.Width, ourbox.Location.Height);
			}
			// The scrollbar marker's Y value is 94 + currentNPC*(H-94)/(Count+1). For example,
			// with a window height of 720, 9 entries and the cursor at 4, it gives 94 + 2504/10 =
			// 344.
			UI_Helpers.DrawSprite(game, UI_Helpers.SCROLLBAR_SPRITE, new Point(BaseGame.GameWindowWidth - 20, 94 + currentNPC*(BaseGame.GameWindowHeight-94)/(FilteredNPCs.Count+1)));
		}
		
		/// <summary>
		/// Sandbox mode includes everything, but regular DLC1 gameplay is limited. Use this for any map placement decision.
		/// </summary>
		public static bool CheckLevelEligibility(int associatedLevel)
		{
			// In sandbox, any known level counts unless it is a hidden map; debug mode shows
			// hidden maps too. Otherwise only known levels in region 0 count.
			if (GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
				return GameStatePlayGame.Overview.MapLookup.ContainsKey(associatedLevel) && (BaseGame.IsDebugEnabled || !GameStatePlayGame.Overview.MapLookup[associatedLevel].HiddenMap);
			return GameStatePlayGame.Overview.MapLookup.ContainsKey(associatedLevel) &&
			       GameStatePlayGame.Overview.MapLookup[associatedLevel].RegionID == 0;
		}

		/// <summary>
		/// Returns false and draws nothing for an item missing from FullItemLookup; otherwise it
		/// draws the icon centred on the point and reports whether the mouse is inside the drawn
		/// rectangle.
		/// </summary>
		public static bool DrawItem(BaseGame game, int itemToLookup, int centerX, int centerY)
		{
			if (!LootManager.FullItemLookup.ContainsKey(itemToLookup))
				return false;
			var rect = UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game,
				LootManager.FullItemLookup[itemToLookup].spriteIdx, new Point(centerX, centerY));
			return rect.Intersects(BaseGame.mouseInput.MousePosition);
		}
	}
}
