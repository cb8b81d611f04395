/*
 * Harvest order that takes a sim around the tree-shake points of its level and home, shaking each
 * tree, picking up what falls and carrying it to a pantry or stove. Update works the current point
 * through HandleGardenPoint until three items are held, then finds and walks to the store. The
 * hourly handler HandleNewHourOutOfLevelOrder instead pulls loot straight from each tree's loot
 * table. Both paths share gardenPoints, Current and ToStore, and cleanup stores whatever is still
 * held.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens;
namespace TopDownEditor
{
	public class SimOrder_FruitFarm : SimOrder
	{
		/// <summary>
		/// Points still to visit; a handled point is removed and Current is redrawn at random
		/// within the shorter list.
		/// </summary>
		private List<InteractableObject> gardenPoints = new List<InteractableObject>();
		private int Current;
		/// <summary>
		/// Counted down once per HandleGardenPoint call; each time it hits zero one item is picked
		/// up or the point is dropped.
		/// </summary>
		private int waitCounter = 100;
		private List<ScriptableGameObject> topickup = new List<ScriptableGameObject>();
		private List<PickupableObject> ToStore = new List<PickupableObject>();
		/// <summary>
		/// Pantry, else stove, for the sim's home, looked up in Update; stays null while neither is
		/// found.
		/// </summary>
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
			// Collects until at least two items are held; one tree can yield several, so the count
			// may pass two, and the next hour then stores them.
			if (this.ToStore.Count < 2)
			{
				while (this.gardenPoints.Count > 0 && this.ToStore.Count < 2)
				{
					if (this.gardenPoints[this.Current].type == InteractType.TreeShake && this.gardenPoints[this.Current].CanTreeShake())
					{
						int lootTable = this.gardenPoints[this.Current].GetLootTable(true);
						this.ToStore.AddRange(LootManager.GetLoot(0, 0, lootTable, false, 0).OfType<PickupableObject>());
						this.gardenPoints[this.Current].ClearCollectablesFromTree();
						this.gardenPoints.RemoveAt(this.Current);
						// Next(0) returns 0 when the list empties, leaving Current ready for the
						// refill.
						this.Current = BaseGame.randgenerator.Next(this.gardenPoints.Count);
						if (this.gardenPoints.Count == 0)
						{
							break;
						}
					}
					else
					{
						this.gardenPoints.RemoveAt(this.Current);
						this.Current = BaseGame.randgenerator.Next(this.gardenPoints.Count);
					}
				}
			}
			else
			{
				this.PutGrabbedItemsInStore();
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
						if (!this.sim.HasReachedDestination())
						{
							return;
						}
						// Only a sim with home ID 0 puts items into the player's stores; other
						// homes drop them on arrival.
						if (this.sim.AssociatedHome == 0)
						{
							this.PutGrabbedItemsInStore();
							return;
						}
						this.ToStore.Clear();
						return;
					}
					else
					{
						this.larder = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, this.sim.AssociatedHome);
						if (this.larder == null)
						{
							this.larder = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Stove, this.sim.AssociatedHome);
						}
					}
				}
			}
		}
		/// <summary>
		/// Stores items in order until the list is empty. With no target it uses the larder and its
		/// overflow, a pantry uses the larder and then overflow, a scheduler goes straight to overflow,
		/// and any other type stops and keeps the remaining items.
		/// </summary>
		private void PutGrabbedItemsInStore()
		{
			while (this.ToStore.Count > 0)
			{
				if (this.larder == null)
				{
					if (!GameStatePlayGame.saveData.PlayerData.newLarder.TryToAddOneItem(this.ToStore[0]))
					{
						GameStatePlayGame.saveData.PlayerData.AddToLarderOverflow(this.ToStore[0]);
					}
					this.ToStore.RemoveAt(0);
				}
				else
				{
					if (this.larder.type == InteractType.Pantry)
					{
						if (!GameStatePlayGame.saveData.PlayerData.newLarder.TryToAddOneItem(this.ToStore[0]))
						{
							GameStatePlayGame.saveData.PlayerData.AddToLarderOverflow(this.ToStore[0]);
							this.ToStore.RemoveAt(0);
						}
						else
						{
							this.ToStore.RemoveAt(0);
						}
					}
					else
					{
						// Update only assigns a pantry or stove, so a stove ends the loop here
						// with the items still in ToStore.
						if (this.larder.type != InteractType.Scheduler)
						{
							break;
						}
						GameStatePlayGame.saveData.PlayerData.AddToLarderOverflow(this.ToStore[0]);
						this.ToStore.RemoveAt(0);
					}
				}
			}
		}
		private void HandleGardenPoint()
		{
			if (this.gardenPoints[this.Current].type == InteractType.TreeShake && this.gardenPoints[this.Current].CanTreeShake())
			{
				this.topickup.Clear();
				// Objects HandleTreeShake adds are taken from the map's dynamic object list at
				// indexes from the old count upward.
				int count = GameStatePlayGame.currentMap.DynamicGameObjects.Count;
				this.gardenPoints[this.Current].HandleTreeShake(this.sim.AssociatedHome, false);
				while (count < GameStatePlayGame.currentMap.DynamicGameObjects.Count)
				{
					this.topickup.Add(GameStatePlayGame.currentMap.DynamicGameObjects[count]);
					count++;
				}
			}
			// Example: from 100, the first item is picked up on the hundredth call at the point,
			// and each further one 100 calls later.
			this.waitCounter--;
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
					// Icons sit 40 pixels apart and bob 4 pixels with game time; for three items
					// and centre X 100 they are drawn at X 40, 80 and 120.
					Point position = new Point(this.sim.moveComp.Location.Center.X - this.ToStore.Count * 40 / 2 + i * 40, this.sim.moveComp.Location.Y - 55 + (int)(System.Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5.0) * 4.0));
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, position, null, null);
					UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, this.ToStore[i].GetInGameSprite(), position, null, null);
				}
			}
		}
		public override SimActivity GetActivity()
		{
			return SimActivity.FARMING;
		}
		internal override void FamilyOrderCompleteAwards()
		{
			FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.Farm].RewardCompletion(this.sim, false);
		}
		public override string ToString()
		{
			return "Fruit farm";
		}
		protected override void InternalCleanup()
		{
			// Ending the order stores whatever is still held, using the current larder.
			this.PutGrabbedItemsInStore();
		}
	}
}
