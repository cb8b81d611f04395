/*
 * Works out a shop's world reputation level and its unlocks from the shop's total reputation. The
 * shop balance gives each shop type a list of tiers, each with its own reputation cap, and a level
 * is reached once the running sum of caps is met. Init rebuilds the stats from scratch each time,
 * applying upgrade effects for every tier cleared, and reacts when the level has gone up.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TopDownEditor
{
	public class ShopStat
	{
		public int WorldRepLevel = 1;
		public int RegionsUnlocked = 0;
		public long ProgressToNextWorldRep = 0;
		public int ShoppersSupported = 1;
		public int WindowShoppers = 0;
		public int Tradeins = 0;
		public int AnimalBuyer;
		public int ShelfBrowser = 0;
		public int PerksUnlocked = 0;

		public bool WorldRepChanged;

		public ShopStat()
		{
			Reset();
		}

		internal void Reset()
		{
			RegionsUnlocked = 0;
			WorldRepLevel = 1;
			ProgressToNextWorldRep = 0;
			ShoppersSupported = 1;
			AnimalBuyer = 0;
			WindowShoppers = 1;
			Tradeins = 1;
			ShelfBrowser = 1;
			PerksUnlocked = 0;
		}

		/// <summary>
		/// For example, with tier caps 100 and 200, reputation 250 clears the first tier (250 ≥
		/// 100) but not the second (250 &lt; 300), so the level is 2.
		/// </summary>
		internal int GetNewWorldShopLevel(long shopReputation, ShopType typeOfShop)
		{
			int levelReached = 1;
			int previousCumulativeCap = 0;
			List<RepUpgrade> worldList = GameStatePlayGame.shopBalance.GetWorldList(typeOfShop);
			for (int i = 0; i < worldList.Count; i++)
			{
				if (shopReputation >= worldList[i].RepCap + previousCumulativeCap)
				{
					levelReached++;
					previousCumulativeCap += worldList[i].RepCap;
				}
				else
				{
					break;
				}
			}
			return levelReached;
		}

		/// <summary>
		/// Reset runs first, so unlocks are counted again from zero, and the old level is kept
		/// aside to spot a rise.
		/// </summary>
		internal void Init(Shop shop, bool flagRepChanges)
		{
			int previousWorldLevel = WorldRepLevel;
			Reset();
			long shopReputation = shop.ShopReputation;
			List<RepUpgrade> worldList = GameStatePlayGame.shopBalance.GetWorldList(shop.typeOfShop);
			int previousCumulativeCap = 0;
			for (int i = 0; i < worldList.Count; i++)
			{
				if (shopReputation >= worldList[i].RepCap + previousCumulativeCap)
				{
					HandleEffect(worldList[i].firstUpgrade);
					HandleEffect(worldList[i].secondUpgrade);
					WorldRepLevel++;
					previousCumulativeCap += worldList[i].RepCap;
				}
				else
				{
					// Progress is reputation beyond the last cleared tier; if every tier is
					// cleared this line never runs and progress stays 0.
					ProgressToNextWorldRep = shopReputation - previousCumulativeCap;
					break;
				}
			}

			// The side effects run only on a rise from the level held before this call; an
			// unchanged level triggers nothing. WorldRepChanged is only ever set to true here.
			if (WorldRepLevel > previousWorldLevel)
			{
				shop.AdjustRepPresenceForPotentialNewUnlock();

				if (WorldRepLevel >= 10)
				{
					shop.SendSpecialisationLetter();
				}

				if (flagRepChanges)
				{
					WorldRepChanged = true;
				}
			}
		}

		private void HandleEffect(RepUpgradeType effect)
		{
			switch (effect)
			{
				case RepUpgradeType.REGION_UNLOCK:
					RegionsUnlocked++;
					break;
				case RepUpgradeType.PERK_UNLOCKED:
					PerksUnlocked++;
					break;
			}
		}

		/// <summary>
		/// The level starts at 1, so index WorldRepLevel - 1 is the next tier's own cap; past the
		/// last tier the current progress is returned instead.
		/// </summary>
		internal long GetNextWorldRepTarget(ShopType typeOfShop)
		{
			if (GameStatePlayGame.shopBalance.GetWorldList(typeOfShop).Count > WorldRepLevel - 1)
			{
				return GameStatePlayGame.shopBalance.GetWorldList(typeOfShop)[WorldRepLevel - 1].RepCap;
			}
			return ProgressToNextWorldRep;
		}
	}
}
