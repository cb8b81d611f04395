/*
 * Builds and runs a local-map screen: the constructor collects markers for homes (with their
 * resident NPC avatars), exits, discovered date spots, interactables, shops, world events and,
 * with the angling skill, fish lists and fish icons. Each marker is stored in a category list and
 * starts hidden, with its world position kept as its original offset. Update fades the map in
 * through lerpIn, projects every marker through the scale-and-offset that DrawUnique captured on
 * the last draw, pushes overlapping home labels apart and clamps markers to the screen. It then
 * reveals one hidden marker of the selected category every third Update. Closing sets close, so
 * Update fades lerpIn back to zero and then closes the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using Steamworks;
using WindowsSpecific;

namespace TopDownEditor.NewUI
{
	public class UILocalMap : UIElementBase
	{

		enum Icons
		{
			Goddess, Noticeboard, Mine, Blacksmith, Apothecary, GoodsShop, Tavern, Rootway
		}

		MapNode mapNode;
		TopDownMap map;
		List<UILabel> labels;
		bool close;
		/// <summary>
		/// Fade progress from 0 to 1. It rises 0.025 per Update while opening and falls 0.035 while
		/// closing. Reaching 1 starts the marker reveal and shows the player avatar.
		/// </summary>
		float lerpIn;
		ThreeSlice titleThreeslice;
		UILabel title;
		UISim playerPos;
		ShadowedNPC playerPosHolder;
		/// <summary>
		/// bounceAvatar counts Updates for the avatar bob. scanY counts Updates to pace reveals,
		/// one per three.
		/// </summary>
		int bounceAvatar, scanY;
		bool foundFirstLabel;

		/// <summary>
		/// Selected index in the side list: 0 exits, 1 homes, 2 locations, 3 date spots, or
		/// anglingMapIndex for fish.
		/// </summary>
		int currentFilter;
		UISideList filter;
		/// <summary>
		/// Set by DrawUnique on every draw and read by the next Update to turn world positions into
		/// map texture positions.
		/// </summary>
		MapNode.ScaleAndOffset sao;
		List<UIElementBase> homes, exits, dates, locations, allLabels, anglingMap;
		int anglingMapIndex = -1;

		public UILocalMap(UIElementBase parent, MapNode mapNode, TopDownMap map) : base(parent, new Rectangle(0, 0, 640, 360))
		{
			Root.BlurGameWorld = Blurer.Modes.None;
			Root.SetCloseAnimation(AnimationTypes.Fade);
			Root.CloseOnCancel = UIRoot.CloseStyles.AllowGameInput;
			Root.HideMainOverlay = true;

			this.mapNode = mapNode;
			this.map = map;

			titleThreeslice = new ThreeSlice(this, "UI/ThreeSlice", "banner_maptitle", new Point(0, 16),
				32, null, 0, false, true, TextStyleEnum.Human).Align(Aligns.TopCenter) as ThreeSlice;

			titleThreeslice.Visible = false;
			// With no map node, the title falls back to the underground map name.
			title = new UILabel(titleThreeslice, mapNode != null ? mapNode.Name : TextManager.Get("UI_Map_Underground"), new Point(0, 3),
				UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, style: TextStyleEnum.Subheader2_Grey_Header1_Shaded).Align(Aligns.TopCenter) as UILabel;
			// The banner is sized to the rendered title plus an 80 px margin, so a 120 px title
			// gives a 200 px banner.
			titleThreeslice.Offset.Width = title.RenderedWidth + 80;

			labels = new List<UILabel>();

			// The avatar is created without a parent; ShadowedNPC on the next line reparents it.
			playerPos = new UISim(null, 0, Point.Zero, true, UISim.Types.Avatar, outlined: UISim.Outlines.None);
			playerPosHolder = new ShadowedNPC(this, Point.Zero, playerPos);

			UI_ControlHint cancel = new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Close", UIManagerBase.Actions.Menu_Cancel);
			cancel.Activated += Manager.RequestCloseRoot;
			UI_ControlHint worldMap = new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Map_WorldMap", UIManagerBase.Actions.Menu_Right);
			worldMap.Activated += OpenWorldMap;

			homes = new List<UIElementBase>();
			exits = new List<UIElementBase>();
			dates = new List<UIElementBase>();
			locations = new List<UIElementBase>();
			allLabels = new List<UIElementBase>();
			anglingMap = new List<UIElementBase>();

			if (mapNode != null)
			{
				foreach (SimHome home in GameStatePlayGame.Overview.MapLookup[mapNode.MapID].Homes)
				{
					// Homes with a monument are listed only once that monument has been found.
					if (!home.FoundMonument && home.HasMonument)
						continue;
					UIElementBase homeElement = AddLabel(home.Position, home.Name);
					homes.Add(homeElement);
					HouseInfo info = GameStatePlayGame.monumentManagement.Houses[home.UID];

					List<int> npcs = info.ActiveNPCS;

					// The holder is 24 px wide per resident and sits 18 px below the label. Three
					// residents give a 72 px row with avatars at x 0, 24 and 48.
					UIElementBase npcHolder = new UIEmpty(homeElement, new Rectangle(0, 18, npcs.Count * 24, 16)).Align(Aligns.TopCenter);

					int index = 0;
					foreach (int npcId in npcs)
					{
						new ShadowedNPC(npcHolder, new Point(index, 0),
							new UISim(npcHolder, SimManager.PermanentSimLookup[npcId], Point.Zero, true, UISim.Types.Avatar, outlined: UISim.Outlines.None));
						index += 24;
					}
				}

				OverviewMap overMap = GameStatePlayGame.Overview.MapLookup[mapNode.MapID];
				for (int i = 0; i < overMap.LevelLinks.Count; i++)
				{
					ScriptObject_LevelExit link = overMap.LevelLinks[i];
					if (link.ShouldDrawOnLocalMap)
					{
						// Exits whose centre lies outside the map's cloud boundary get no marker.
						if (!map.CloudBoundary.PointInside(link.Location.Center.ToVector2(), false))
							continue;

						// An exit leading back to this same map gets a mine icon. Otherwise it
						// gets a label with a direction arrow, naming the destination only if the
						// player has visited it.
						if (link.exitType == LevelExitType.UNLOCKABLE && overMap.LevelLinks[i].DestinationID == overMap.UniqueID)
							exits.Add(AddIcon(link.Location.Center, Icons.Mine));
						else if (link.DestinationID == overMap.UniqueID)
							exits.Add(AddIcon(link.Location.Center, Icons.Mine));
						else if (GameStatePlayGame.saveData.PlayerData.HasVisitedMap(link.DestinationID))
							exits.Add(AddLabel(link.Location.Center, GameStatePlayGame.Overview.MapLookup[link.DestinationID].LevelName, link.Direction));
						else
							exits.Add(AddLabel(link.Location.Center, LabelHelper.UNKNOWN, link.Direction));
					}
				}

				RegionRep region = (RegionRep)GameStatePlayGame.GetCurrentRegion();
				if (DatePlaceManager.placesForDates.ContainsKey(region))
				{
					foreach (DatePlace dp in DatePlaceManager.placesForDates[region])
					{
						if (dp.Level == mapNode.MapID && GameStatePlayGame.saveData.PlayerData.DateLocationsDiscovered.Contains(dp.UID))
						{
							string hintTag = "DateSpot_" + dp.HintTag;
							// A hint tag with no text key shows as "MISSING " plus the tag.
							dates.Add(AddLabel(dp.Location.Center, TextManager.IsKeyValid(hintTag) ? TextManager.Get(hintTag) : "MISSING " + dp.HintTag, StickDirection.DOWN));
						}
					}
				}

				for (int i = 0; i < GameStatePlayGame.currentMap.CachedInteractableObjects.Count; i++)
				{
					// Rootways are hidden until the player holds the wooden key.
					if (!GameStatePlayGame.HasFairweatherItem(FairweatherItemID.WoodenKey) && GameStatePlayGame.currentMap.CachedInteractableObjects[i].type == InteractType.Rootway)
						continue;
					if (GameStatePlayGame.currentMap.CachedInteractableObjects[i].type == InteractType.WantedPoster)
						locations.Add(AddIcon(GameStatePlayGame.currentMap.CachedInteractableObjects[i].Location.Center, Icons.Noticeboard));
					if (GameStatePlayGame.currentMap.CachedInteractableObjects[i].type == InteractType.Rootway)
						locations.Add(AddIcon(GameStatePlayGame.currentMap.CachedInteractableObjects[i].Location.Center, Icons.Rootway));
					if (GameStatePlayGame.currentMap.CachedInteractableObjects[i].type == InteractType.OfferingPlinth)
					{
						if (GameStatePlayGame.currentMap.CachedInteractableObjects[i].IsGoddessStatue())
							locations.Add(AddIcon(GameStatePlayGame.currentMap.CachedInteractableObjects[i].Location.Center, Icons.Goddess));
					}
				}

				for (int i = 0; i < GameStatePlayGame.saveData.SavedShops.Count; i++)
				{
					Shop shop = GameStatePlayGame.saveData.SavedShops[i];
					if (shop.LevelID == mapNode.MapID)
						locations.Add(AddIcon(shop.ShopData.MusicArea.Center, shop.typeOfShop == ShopType.Apothecary ? Icons.Apothecary : shop.typeOfShop == ShopType.Blacksmith ? Icons.Blacksmith : shop.typeOfShop == ShopType.GoodsStore ? Icons.GoodsShop : Icons.Tavern));
				}

				foreach (WorldEvent we in GameStatePlayGame.worldEventSystem.ActiveEvents)
					if (GameStatePlayGame.IsCurrentMap(we.LocationID) && we.ShouldDrawOnMap())
						locations.Add(AddIcon(we.GetLocation(), Icons.Apothecary, we.GetMapSprite().ToString()));

				if (GameStatePlayGame.player.HasSkill(SkillID.Angling_Map))
				{
					// The first pass gathers fish from every spawn point into the text list down
					// the left edge. Rows are 16 px apart starting at y 48, so the third distinct
					// fish sits at y 80.
					List<int> fish = new List<int>();

					foreach (InteractableObject iO in GameStatePlayGame.currentMap.CachedInteractableObjects)
						if (iO.Spawn != null)
							iO.Spawn.GetViableFish(fish, false);

					foreach (int id in fish.Distinct())
						anglingMap.Add(new UILabel(this, StringCache.GetItemTag(id), new Point(8, 48 + (anglingMap.Count * 16)),
							UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, style: TextStyleEnum.Subheader2_Grey_Header1_Shaded) { Visible = false });

					foreach (InteractableObject iO in GameStatePlayGame.currentMap.CachedInteractableObjects)
					{
						if (iO.Spawn != null && iO.type != InteractType.BeeHive)
						{
							// Only pond, pool, river and waterfall spawns get fish icons; bee
							// hives are skipped.
							if (iO.Spawn.PresetInfo.spawnCircumstance == SpawnCircumstance.Pond || iO.Spawn.PresetInfo.spawnCircumstance == SpawnCircumstance.Pool ||
								iO.Spawn.PresetInfo.spawnCircumstance == SpawnCircumstance.River || iO.Spawn.PresetInfo.spawnCircumstance == SpawnCircumstance.Waterfall)
							{
								// The fish list is cleared so this spot's icons show only its own fish.
								fish.Clear();
								iO.Spawn.GetViableFish(fish, true);

								int xOff = 0;
								foreach (int id in fish.Distinct())
								{
									UIPickupableObject titleUIPO = new UIPickupableObject(this, LootManager.FullItemLookup[id], true, false) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false, Visible = false };
									titleUIPO.LockCustomColor = Color.Black;
									// Icons for one spot are spaced 180 world units apart and
									// centred on it. With three fish, xOff 0, 1 and 2 give offsets
									// of -180, 0 and 180.
									titleUIPO.SetLocationAndOriginalLocation(iO.Location.Center + new Point((int)(((fish.Distinct().Count() - 1) * -0.5f + xOff) * (180)), 0));
									anglingMap.Add(titleUIPO);

									// Four copies are attached to each fish icon: black ones at
									// (-1,-1), (1,-1) and (0,1), and a white one at (0,-1). The
									// icon itself is locked to black.
									for (int i = 0; i < 4; i++)
									{
										UIPickupableObject shadowUIPO = new UIPickupableObject(titleUIPO, LootManager.FullItemLookup[id], true, false) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false };
										if (i == 3)
											shadowUIPO.Offset.Location = new Point(0, -1);
										if (i == 0)
											shadowUIPO.Offset.Location = new Point(-1, -1);
										if (i == 1)
											shadowUIPO.Offset.Location = new Point(1, -1);
										if (i == 2)
											shadowUIPO.Offset.Location = new Point(0, 1);
										shadowUIPO.LockCustomColor = i == 3 ? Color.White : Color.Black;
									}

									xOff++;
								}
							}
						}
					}
				}

				// Each category is sorted by world Y, which is still held in Offset at this point.
				// The reveal takes the first hidden marker, so markers appear from top to bottom.
				homes = homes.OrderBy((h) => { return h.Offset.Y; }).ToList();
				dates = dates.OrderBy((h) => { return h.Offset.Y; }).ToList();
				exits = exits.OrderBy((h) => { return h.Offset.Y; }).ToList();
				locations = locations.OrderBy((h) => { return h.Offset.Y; }).ToList();

				// The order of allLabels sets the index that Update uses to stagger the fish-icon
				// bob.
				allLabels.AddRange(homes);
				allLabels.AddRange(exits);
				allLabels.AddRange(dates);
				allLabels.AddRange(locations);
				allLabels.AddRange(anglingMap);
			}

			foreach (UIElementBase l in allLabels)
				l.Parent.BringChildToTop(l);

			List<string> filters = new List<string>() { TextManager.Get("UI_Map_Exits"), TextManager.Get("UI_Map_Homes"), TextManager.Get("UI_Map_Locations"), TextManager.Get("UI_Map_DateSpots") };
			if (GameStatePlayGame.player.HasSkill(SkillID.Angling_Map))
			{
				// Angling takes the next index after the four fixed filters. Without the skill,
				// anglingMapIndex stays -1, which matches no filter.
				anglingMapIndex = filters.Count;
				filters.Add(TextManager.Get("SkillName_Angling_Map"));
			}
			// Filter is passed as the side list's callback, so choosing a category runs it.
			filter = new UISideList(this, "", filters, new Point(16), 128, 0, Filter, UISideList.Styles.Default);
			// With no map node there are no markers, so the filter list is hidden and disabled.
			filter.Visible = mapNode != null;
			filter.Disabled = mapNode != null ? DisabledValues.None : DisabledValues.DisableAll;

			OnClose += OnMapCleanup;
		}

		private void OnMapCleanup()
		{
			// If the d-pad highlight was pointing the player at the map, closing clears it. While
			// the start-area blockage is active, closing also queues the map-stone task.
			if (GameStatePlayGame.player.HighlightForDpad == HighlightingDpad.Map)
			{
				GameStatePlayGame.player.HighlightForDpad = HighlightingDpad.None;
				if (GameStatePlayGame.StartAreaBlockageActive)
					GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.MAPSTONE), true);
			}
		}

		UIElementBase AddLabel(Point worldPosition, string name, StickDirection? pointer = null)
		{
			// The banner is created hidden at the world position. Update later reads that position
			// from OriginalOffset and replaces Offset with the projected screen position. Its
			// width is the text width plus 8.
			ThreeSlice background = new ThreeSlice(this, "UI/ThreeSlice", "maplabel", worldPosition,
				16, null, 0, false, true, TextStyleEnum.Human) { Visible = false };
			UILabel label = new UILabel(background, name, new Point(0, 2),
				UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, style: TextStyleEnum.MapLabel).Align(Aligns.TopCenter) as UILabel;
			background.Offset.Width = label.RenderedWidth + 8;
			background.AddShadow();

			if (pointer.HasValue)
			{
				switch (pointer.Value)
				{
					case StickDirection.UP:
						{
							// ElementName records the pointer side, and Update reads it to move
							// the label 16 px that way.
							background.ElementName = "up";
							new UISprite(background, "UI/ThreeSlice", "maplabel_up", new Point(0, -13)).Align(Aligns.TopCenter);
							break;
						}
					case StickDirection.DOWN:
						{
							background.ElementName = "down";
							new UISprite(background, "UI/ThreeSlice", "maplabel_down", new Point(0, 13)).Align(Aligns.BottomCenter);
							break;
						}
					case StickDirection.LEFT:
						{
							background.ElementName = "left";
							new UISprite(background, "UI/ThreeSlice", "maplabel_left", new Point(-15, 0)).Align(Aligns.MidLeft);
							break;
						}
					case StickDirection.RIGHT:
						{
							background.ElementName = "right";
							new UISprite(background, "UI/ThreeSlice", "maplabel_right", new Point(15, 0)).Align(Aligns.MidRight);
							break;
						}
				}
			}

			return background;
		}

		UIElementBase AddIcon(Point worldPosition, Icons icon, string overrideSprite = null)
		{
			// A hidden 1x1 anchor sits 6 units above the world point, with the icon bottom-aligned
			// on it. Update positions this anchor, not the sprite.
			UIElementBase highlighter = new UIEmpty(this, new Rectangle(worldPosition.X, worldPosition.Y - 6, 1, 1)) { Visible = false };

			string spriteName = overrideSprite == null ? (icon == Icons.Apothecary ? "icon_apothecary" : icon == Icons.Blacksmith ? "icon_blacksmith" : icon == Icons.GoodsShop ? "icon_goodshop" :
				icon == Icons.Goddess ? "icon_goddess" : icon == Icons.Mine ? "icon_mine" : icon == Icons.Noticeboard ? "icon_noticeboard" : icon == Icons.Rootway ? "icon_rootway" : "icon_tavern") : overrideSprite;

			UIElementBase spriteBackground = new UIEmpty(highlighter, new Rectangle(0, -8, 16, 16)).Align(Aligns.Center);
			spriteBackground.AddShadow();

			new UISprite(highlighter, "UI/Map", spriteName, new Point(0, 0)).Align(Aligns.BottomCenter);

			return highlighter;
		}

		void Filter(int filter)
		{
			currentFilter = filter;
			// Resetting scanY to 0 makes the next reveal check pass at once, since 0 % 3 is 0.
			scanY = 0;
			foundFirstLabel = true;

			// Hiding every marker lets the reveal start again from the top of the chosen category.
			foreach (UIElementBase label in allLabels)
				label.Visible = false;
		}

		void OpenWorldMap()
		{
			UIRoot newRoot = Manager.AddNewRoot(false, true, true, UIRoot.SoundSets.Minimap);
			newRoot.DimLowerRoots = false;
			newRoot.HideMainOverlay = true;
			newRoot.BlurGameWorld = Blurer.Modes.None;
			// This screen's root is hidden while the world map is open; ReturnFromDeeperRootB
			// shows it again.
			Root.Visible = false;

			new UIWorldMap(newRoot, UIWorldMap.Types.View);
		}

		protected override void ReturnFromDeeperRootB()
		{
			Root.Visible = true;
		}

		protected override void OnOpenB()
		{
			foreach (UILabel l in labels)
				l.Destroy();
			lerpIn = 0;
			close = false;
		}

		protected override CloseStates ReadyToCloseB()
		{
			close = true;

			foreach (UIElementBase l in allLabels)
				l.Visible = false;

			// Closing is returned while there is fade left and the screen is enabled, so Update
			// can run the fade-out and then call Root.Close.
			return lerpIn > 0 && Disabled == DisabledValues.None ? CloseStates.Closing : CloseStates.Normal;
		}

		protected override void Update()
		{
			if (close)
			{
				if (lerpIn > 0f)
				{
					// From a full fade, about 29 Updates pass before the root closes.
					lerpIn -= 0.035f;
					if (lerpIn <= 0)
					{
						lerpIn = 0;
						Root.Close();
					}
				}
			}
			else if (lerpIn < 1)
			{
				// Until the map render target has a scale, lerpIn is held at 0.1. Without a map
				// node the fade runs anyway. From 0.1, reaching 1 takes 36 Updates.
				bool render = MapNode.RenderTargetScale > 0f;

				if (render || mapNode == null)
				{
					lerpIn += 0.025f;
					if (lerpIn >= 1)
						lerpIn = 1;
				}
				else
					lerpIn = 0.1f;

				if (lerpIn >= 1)
					Filter(filter.Value);
			}

			if (MapNode.insideCloudBoundary)
			{
				if (lerpIn >= 1)
					playerPosHolder.AnimateIn(AnimationTypes.Bubble);
				else
					playerPosHolder.Visible = false;

				if (mapNode != null)
				{
					// The player's world location is projected like the markers and then shifted
					// by (-8, -4). Without a map node the avatar is parked off-screen at (-100,
					// -100).
					playerPosHolder.Offset.Location = (mapNode.PositionToMapTexturePosition(MapNode.lastKnownPlayerLocation, sao) / Scale.ToVector2()).ToPoint();
					playerPosHolder.Offset.Location += new Point(-8, -4);
				}
				else
					playerPosHolder.Offset.Location = new Point(-100);

				if (!playerPosHolder.Animating)
				{
					bounceAvatar++;
					// bounceAvatar / 10 is integer division, so the sine input changes every 10
					// Updates. Rounding the result yields -1, 0 or 1 px of bob.
					playerPos.Offset.Y = playerPos.OriginalOffset.Y + (int)Math.Round(Math.Sin(bounceAvatar / 10));
				}
			}
			else
				playerPos.Visible = false;

			int angling = 0;
			foreach (UIElementBase label in allLabels)
			{
				// Angling text rows stay at their fixed left-column place. Every other marker is
				// reprojected and centred horizontally on its point, then nudged 3 px right and
				// down.
				if(!anglingMap.Contains(label) || !(label is UILabel))
				{
					label.Offset.Location = (mapNode.PositionToMapTexturePosition(label.OriginalOffset.Location.ToVector2(), sao) / Scale.ToVector2()).ToPoint() + new Point(label.Offset.Width / -2, 0);
					label.Offset.X += 3;
					label.Offset.Y += 3;

					switch (label.ElementName)
					{
						case "up":
							label.Offset.Y -= 16;
							break;
						case "down":
							label.Offset.Y += 16;
							break;
						case "left":
							label.Offset.X -= 16;
							break;
						case "right":
							label.Offset.X += 16;
							break;
					}

					if (anglingMap.Contains(label) && label is UIPickupableObject)
					{
						label.Offset.X += -6;
						// Fish icons bob with a phase offset of 8 per marker index, so
						// neighbouring icons do not move in step.
						label.Offset.Y += (int)Math.Round(Math.Sin((Root.Frames + angling * 8) / 10));
					}
				}

				angling++;
			}

			// Overlap pass over the home labels, run up to 100 times and stopped early once a pass
			// moves nothing. Each overlapping pair is pushed 1.5 px apart along the line between
			// their centres. Each pair is visited in both orders, so it gets two pushes per pass.
			for (int i = 0; i < 100; i++)
			{
				bool movedSomething = false;
				foreach (UIElementBase label1 in homes)
					foreach (UIElementBase label2 in homes)
					{
						int size = 120;
						Rectangle a = label1.Offset;
						Rectangle b = label2.Offset;
						// Boxes are 24 px taller so the row of resident avatars counts toward
						// overlap.
						a.Height += 24; // only include name and MCs in intersection 
						b.Height += 24;

						if (a.Width < size)
						{
							// A box narrower than 120 is widened around its left edge. A width of
							// 40 gives a box from X-40 to X+40.
							a.X -= (size - a.Width) / 2; // shift to the left a bit 
							a.Width += (size - a.Width) / 2; // and right
						}

						if (b.Width < size)
						{
							b.X -= (size - b.Width) / 2; // shift to the left a bit 
							b.Width += (size - b.Width) / 2; // and right
						}

						if (label1 != label2 && a.Intersects(b))
						{
							float angle = label1.Offset.Center.ToVector2().AngleBetween(label2.Offset.Center.ToVector2());
							label1.Offset.Location += VectorMath.Move(angle + MathHelper.Pi, 1.5f).ToPoint();
							label2.Offset.Location += VectorMath.Move(angle, 1.5f).ToPoint();
							movedSomething = true;
							label1.UpdatePosition(true);
							label2.UpdatePosition(true);
						}
					}

				if (!movedSomething)
					break;
			}

			// Date labels are raised 40 px after the overlap pass.
			foreach (UIElementBase label in dates)
				label.Offset.Y -= 40;

			foreach (UIElementBase label in allLabels)
			{
				if(!anglingMap.Contains(label))
				{
					// Markers other than angling items are kept inside x 16 to 640 minus width
					// minus 16, and y 56 to 324.
					if (label.Offset.X < 16)
						label.Offset.X = 16;
					if (label.Offset.X > 640 - label.Offset.Width - 16)
						label.Offset.X = 640 - label.Offset.Width - 16;
					if (label.Offset.Y > 324)
						label.Offset.Y = 324;
					if (label.Offset.Y < 56)
						label.Offset.Y = 56;
				}
			}

			bool hasScanned = false;
			if (lerpIn >= 1 && scanY % 3 == 0)
			{
				// The angling index is tested first. It is -1 without the skill, so it never
				// matches. Any index that is not 0, 1 or 2 selects the date spots.
				List<UIElementBase> labels = currentFilter == anglingMapIndex ? anglingMap : currentFilter == 0 ? exits : currentFilter == 1 ? homes : currentFilter == 2 ? locations : dates;
				foreach (UIElementBase label in labels)
					if ((!label.Visible) && !hasScanned)
					{
						label.AnimateIn(AnimationTypes.Bubble);
						hasScanned = true;
					}
			}
			scanY++;
		}

		protected override void DrawUnique(BaseGame game, Color color)
		{
			// Drawing the local map returns the scale-and-offset that the next Update uses for
			// projection. Without a map node the screen is filled black.
			if (mapNode != null)
				sao = mapNode.DrawLocalMap(game, map, true, LocalMapFilter.Locations, lerpIn);
			else
				game.DrawColoredRectangle(Renderer.RenderRectangle, Color.Black);

			if (close)
				titleThreeslice.AnimateOut(AnimationTypes.MechNoZoom);
			else if (lerpIn >= 0.25f)
				titleThreeslice.AnimateIn(AnimationTypes.MechNoZoom);

			foreach (UILabel l in labels)
				l.Visible = lerpIn >= 1;
		}

		class ShadowedNPC : UIElementBase
		{
			/// <summary>
			/// The 20x24 box is placed 2 px inside the requested offset. The avatar is drawn at
			/// (-2, -4) in it, greyed out if the sim is unknown, and gets a shadow only when not
			/// greyed.
			/// </summary>
			public ShadowedNPC(UIElementBase parent, Point offset, UISim sim) : base(parent, new Rectangle(offset.X + 2, offset.Y + 2, 20, 24))
			{
				sim.SetParent(this, false);
				sim.Offset.Location = new Point(-2, -4);
				sim.GreyOutAsSolidColor = true;
				sim.GreyOutIfUnknown(sim.SimId);
				if(!sim.GreyedOut)
					AddShadow();
			}
		}
	}
}
