using System.Collections.Generic;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
	public static class EventGameModifierManager
	{
		// this is allowed just to set a variable, and not remove a previous one if there already is something there. Useful stuff like sim death
		public static void AddModifier(EventGameModifierType modifierType, EventGameModifierSourceType sourceType, ItemLookup itemType, FriendshipRating friendshipRating, int simID, float floatValue, bool allowDuplicateSource)
		{
			if (!allowDuplicateSource && HasModifierWithSource(sourceType))
			{
				return;
			}
			GameStatePlayGame.saveData.EventGameModifiers.Add(new EventGameModifier() { ModifierType = modifierType, SourceType = sourceType, ItemType = itemType, FriendshipRating = friendshipRating, SimID = simID, FloatValue = floatValue });
		}

		public static bool HasModifierWithSource(EventGameModifierSourceType sourceType)
		{
			foreach (var e in GameStatePlayGame.saveData.EventGameModifiers)
			{
				if (e.SourceType == sourceType)
				{
					return true;
				}
			}
			return false;
		}

		public static List<EventGameModifier> GetSimModifiersByType(ScriptSimBase sim, EventGameModifierType type)
		{
			// The caller owns the rented list and must return it to GlobalObjectPool.
			List<EventGameModifier> modifiers = GlobalObjectPool<List<EventGameModifier>>.Rent();
			modifiers.Clear();

			foreach (EventGameModifier modifier in GameStatePlayGame.saveData.EventGameModifiers)
			{
				if (modifier.ModifierType == type && modifier.SimID == sim.UniqueID)
				{
					modifiers.Add(modifier);
				}
			}

			return modifiers;
		}

		//Currently only have discount on shops for the event. Can add more methods here later if needed. Make sure to check for this event ongoing, should already be added/removed in event end.
		public static int GetShopPlayerDiscount(Shop shop, int price)
		{
			// The first matching shop discount wins and returns an amount to subtract, not a final
			// price. For example, price 100 with FloatValue 0.2 gives 20. Fae discounts apply only
			// when no shop-specific discount matched.
			foreach (var m in GameStatePlayGame.saveData.EventGameModifiers)
			{
				if (m.ModifierType == EventGameModifierType.SimShopDiscount)
				{
					ScriptSimBase shopCharacter = SimManager.GetSimFromPermOrTempLists(m.SimID);
					if (shopCharacter.AssociatedHome == shop.HomeID)
					{
						return (int)(price * m.FloatValue);
					}
				}
			}

			if (GameStatePlayGame.IsInFaeRegion())
			{
				foreach (var m in GameStatePlayGame.saveData.EventGameModifiers)
				{
					if (m.ModifierType == EventGameModifierType.FaeShopDiscount)
					{
						return (int)(price * m.FloatValue);
					}
				}
			}
			return 0;
		}

		public static void HandleNPCItemGifted(ScriptSim_NPC npc, ItemLookup item)
		{
			List<EventGameModifier> modifiers = EventGameModifierManager.GetSimModifiersByType(npc, EventGameModifierType.PayForGift);

			foreach (EventGameModifier mod in modifiers)
			{
				// see if we're giving the right item
				if (mod.ItemType == item)
				{
					// set by event to be how much we pay for it.
					GenericReward.Create().AddItem((int)ItemLookup.Brass, 0, (int)mod.FloatValue);
				}
			}

			GlobalObjectPool.Return<List<EventGameModifier>>(modifiers);

		}

		public static bool CheckNoEmployeeStaminaLoss(ScriptSim_NPC npc)
		{
			if (npc == null)
			{
				return false;
			}

			List<EventGameModifier> stamLossList = EventGameModifierManager.GetSimModifiersByType(npc, EventGameModifierType.NoStaminaLossAtFriendshipRating);

			bool foundStaminaLoss = false;

			//Multiple events can affect stamina loss, so checking if any of them are active - but if they are specific to a character we still want to check it's rating.
			foreach (var task in stamLossList)
			{
				if ((int)npc.Opinion.CurrentRating >= (int)task.FriendshipRating)
				{
					foundStaminaLoss = true;
				}
			}

			GlobalObjectPool.Return<List<EventGameModifier>>(stamLossList);

			return foundStaminaLoss;
		}

		//Can't have item acceptance modifiers as there is already a generic system for that.
		public static bool CheckNeverUnhappyWithPay(ScriptSim_NPC npc)
		{
			if (npc == null)
			{
				return false;
			}

			List<EventGameModifier> neverUnhappyList = EventGameModifierManager.GetSimModifiersByType(npc, EventGameModifierType.NeverUnhappyWithPayAtFriendshipRating);

			bool foundBoolean = false;

			foreach (var task in neverUnhappyList)
			{
				if ((int)npc.Opinion.CurrentRating >= (int)task.FriendshipRating)
				{
					foundBoolean = true;
				}
			}

			GlobalObjectPool.Return<List<EventGameModifier>>(neverUnhappyList);

			return foundBoolean;
		}
	}

	public class EventGameModifier
	{
		public EventGameModifierType ModifierType;
		public EventGameModifierSourceType SourceType;
		public ItemLookup ItemType;
		public FriendshipRating FriendshipRating;
		public int SimID;
		public float FloatValue;

		public EventGameModifier()
		{
		}
	}
}
