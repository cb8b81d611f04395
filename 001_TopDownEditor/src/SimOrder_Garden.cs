/*
 * Gardening order that takes a sim around the tree-shake points of its level and home. Sims of the
 * player's family tend each tree by raising its collect level toward 100; other sims shake trees
 * and carry what falls to a pantry or stove, up to three items at a time.
 * HandleNewHourOutOfLevelOrder instead sets one tree's collect level to 100 each hour. Handled
 * points leave gardenPoints and Current is redrawn at random.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens;
namespace TopDownEditor
{
	public class SimOrder_Garden : SimOrder
	{
		private List<InteractableObject> gardenPoints = new List<InteractableObject>();
		private int Current;
		private int waitCounter = 100;
		private List<ScriptableGameObject> topickup = new List<ScriptableGameObject>();
		private List<PickupableObject> ToStore = new List<PickupableObject>();
		private InteractableObject larder;
		public override void Init(ScriptSimBase sim, object inObject)
		{
			base.Init(sim, inObject);
			GameStatePlayGame.GetInteractablesForLevel(this.gardenPoints, InteractType.TreeShake, sim.AssociatedLevel, sim.AssociatedHome, sim.moveComp.Location.Center);
		}
		internal override void HandleNewHourOutOfLevelOrder()
		{
			if (this.gardenPoints.Count == 0)
			{
				GameStatePlayGame.GetInteractablesForLevel(this.gardenPoints, InteractType.TreeShake, sim.AssociatedLevel, sim.AssociatedHome, sim.moveComp.Location.Center);
			}
			// Each hour a current tree already at 100 is dropped first, then the next point is
			// raised to 100 if below and removed, so up to two points leave per hour.
			if (this.gardenPoints.Count > 0)
			{
				if (this.gardenPoints[this.Current].type == InteractType.TreeShake && this.gardenPoints[this.Current].CollectLevel >= 100)
				{
					this.gardenPoints.RemoveAt(this.Current);
					this.Current = BaseGame.randgenerator.Next(this.gardenPoints.Count);
					// Next(0) gives 0 for an empty list, so returning here avoids indexing it.
					if (this.gardenPoints.Count == 0)
					{
						return;
					}
				}
				if (this.gardenPoints[this.Current].type == InteractType.TreeShake && this.gardenPoints[this.Current].CollectLevel < 100)
				{
					this.gardenPoints[this.Current].CollectLevel = 100;
				}
				this.gardenPoints.RemoveAt(this.Current);
				this.Current = BaseGame.randgenerator.Next(this.gardenPoints.Count);
			}
		}
		public override void Update()
		{
			if (this.gardenPoints.Count > this.Current && this.ToStore.Count < 3)
			{
				this.sim.Move(this.gardenPoints[this.Current].GetNavPoint());
				if (this.sim.HasReachedDestination())
				{
					this.HandleGardenPoint();
					return;
				}
			}
			else
			{
				if (this.ToStore.Count > 0)
				{
					if (this.larder != null)
					{
						this.sim.Move(this.larder.GetNavPoint());
						if (this.sim.HasReachedDestination())
						{
							// Only home ID 0 stores items into the player's larder; other homes
							// drop them on arrival.
							if (this.sim.AssociatedHome == 0)
							{
								while (this.ToStore.Count > 0)
								{
									if (this.larder.type == InteractType.Pantry)
									{
										if (!GameStatePlayGame.saveData.PlayerData.newLarder.TryToAddOneItem(this.ToStore[0]))
										{
											// With the pantry full, the pantry is looked up again
											// and the rest stay held for a later update.
											this.larder = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, this.sim.AssociatedHome);
											break;
										}
										else
										{
											this.ToStore.RemoveAt(0);
										}
									}
									else
									{
										// A stove stops the loop with the items still held; only a
										// scheduler sends them to overflow.
										if (this.larder.type != InteractType.Scheduler)
										{
											break;
										}
										GameStatePlayGame.saveData.PlayerData.AddToLarderOverflow(this.ToStore[0]);
										this.ToStore.RemoveAt(0);
									}
								}
							}
							else
							{
								this.ToStore.Clear();
							}
							return;
						}
					}
					else
					{
						// With neither pantry nor stove found, the lookup repeats each update
						// while items are held.
						this.larder = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, this.sim.AssociatedHome);
						if (this.larder == null)
						{
							this.larder = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Stove, this.sim.AssociatedHome);
						}
					}
				}
			}
		}
		private void HandleGardenPoint()
		{
			if (this.sim.IsPlayerFamily())
			{
				if (this.gardenPoints[this.Current].type == InteractType.TreeShake && this.gardenPoints[this.Current].CollectLevel < 100)
				{
					// The first AlterCollectLevel(2) comes after 100 calls and later ones every
					// 10; the counter is not reset when moving on, so later trees start from its
					// current value.
					this.waitCounter--;
					if (this.waitCounter <= 0)
					{
						this.gardenPoints[this.Current].AlterCollectLevel(2);
						this.waitCounter = 10;
					}
				}
				else
				{
					// A point that is not a tree or has reached 100 is dropped.
					this.gardenPoints.RemoveAt(this.Current);
					this.Current = BaseGame.randgenerator.Next(this.gardenPoints.Count);
				}
			}
			else
			{
				if (this.gardenPoints[this.Current].type == InteractType.TreeShake && this.gardenPoints[this.Current].CanTreeShake())
				{
					this.topickup.Clear();
					// Objects HandleTreeShake adds to the map's dynamic list are collected by
					// index from the old count upward.
					int count = GameStatePlayGame.currentMap.DynamicGameObjects.Count;
					this.gardenPoints[this.Current].HandleTreeShake(this.sim.AssociatedHome, false);
					while (count < GameStatePlayGame.currentMap.DynamicGameObjects.Count)
					{
						this.topickup.Add(GameStatePlayGame.currentMap.DynamicGameObjects[count]);
						count++;
					}
				}
				this.waitCounter--;
				// Every 100 calls one fallen object moves from the map into ToStore; with none
				// left the point is dropped.
				if (this.waitCounter <= 0)
				{
					if (this.topickup.Count == 0)
					{
						this.gardenPoints.RemoveAt(this.Current);
						this.Current = BaseGame.randgenerator.Next(this.gardenPoints.Count);
					}
					else
					{
						this.ToStore.Add(this.topickup[0] as PickupableObject);
						GameStatePlayGame.currentMap.RemoveDynamicGameObject(this.topickup[0]);
						this.topickup.RemoveAt(0);
					}
					this.waitCounter = 100;
				}
			}
		}
		internal override void Draw(BaseGame game)
		{
			base.Draw(game);
			if (Settings.OverlaySummaryNPC)
			{
				if (this.ToStore.Count > 0)
				{
					this.sim.UIOverhead.SetItem(this.ToStore, UIOverhead.ItemDisplay.Normal);
					return;
				}
			}
			else
			{
				for (int i = 0; i < this.ToStore.Count; i++)
				{
					// Icons are spaced 40 pixels apart, starting 20 pixels per item left of the
					// sim's centre, and bob 4 pixels with game time.
					Point position = new Point(this.sim.moveComp.Location.Center.X - this.ToStore.Count * 40 / 2 + i * 40, this.sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5.0) * 4.0));
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, position, null, null);
					UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, this.ToStore[i].GetInGameSprite(), position, null, null);
				}
			}
		}
		public override SimActivity GetActivity()
		{
			return SimActivity.GARDEN;
		}
		internal override void FamilyOrderCompleteAwards()
		{
			FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.Garden].RewardCompletion(this.sim, false);
		}
		public override string ToString()
		{
			return "Gardening";
		}
	}
}
