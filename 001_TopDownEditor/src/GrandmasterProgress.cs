/*
 * Tracks reputation across ten grandmaster levels, where each target in GetRepTarget is a running
 * total and not a per-level amount. AddRep raises CumulativeRep, passes the raw delta to the
 * player's KynseedTree, clamps to the current target and can return a reward popup. The
 * NonCumulative helpers subtract the previous level's target to give progress within the level.
 * StoredRepPerShop holds rep banked per shop, capped against the current target.
 */
using MonoProtoFramework;
using TopDownEditor.NewUI;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor
{
	public class GrandmasterProgress
	{
		static int MAX_LEVEL = 10;

		public int Level;
		public bool Completed;
		public int CumulativeRep;

		public SerializableDictionary<int, int> StoredRepPerShop = new SerializableDictionary<int, int>();

		internal bool HasReachedRepGoal(int repGoalLevel)
		{
			return this.Level == repGoalLevel && this.CumulativeRep >= this.GetRepTarget();
		}

		internal bool HasReachedCurrentRepGoal()
		{
			return this.CumulativeRep >= this.GetRepTarget();
		}

		internal bool HasCompletedProgress()
		{
			return this.HasReachedRepGoal(MAX_LEVEL);
		}

		/// <summary>
		/// For example, at level 3 with 3500 rep, the level-2 target of 2000 is subtracted, giving
		/// 1500 out of the 3000 (5000 - 2000) that GetNonCumulativeRepTarget returns.
		/// </summary>
		internal int NonCumulativeRep()
		{
			var minRep = this.Level > 1 ? this.GetRepTarget(this.Level - 1) : 0;
			return this.CumulativeRep - minRep;
		}

		internal int GetNonCumulativeRepTarget()
		{
			var minRep = this.Level > 1 ? this.GetRepTarget(this.Level - 1) : 0;
			return this.GetRepTarget() - minRep;
		}

		internal int GetRepTarget()
		{
			return this.GetRepTarget(this.Level);
		}

		internal int GetRepTarget(int level)
		{
			switch (level)
			{
				case 1:
					return 500;
				case 2:
					return 2000;
				case 3:
					return 5000;
				case 4:
					return 10000;
				case 5:
					return 17000;
				case 6:
					return 27000;
				case 7:
					return 40000;
				case 8:
					return 56000;
				case 9:
					return 76000;
				case 10:
					return 101000;
			}
			// Levels outside 1 to 10, including 0, return -1, so any non-negative rep compares as
			// having reached it.
			return -1;
		}

		internal void CompleteRepTarget()
		{
			this.CumulativeRep = this.GetRepTarget();
		}

		internal UIElementBase AddRep(int repDelta, bool withRewardPopup=true, bool rewardAfterRootsClosed=true)
		{
			// This is read before the change so the popup can show progress from the earlier
			// point. The tree still receives the full delta even when the clamp below drops part
			// of it.
			var nonCumulativeRepBefore = NonCumulativeRep();
			this.CumulativeRep += repDelta;
			GameStatePlayGame.player.KynseedTree.EarnedRep(repDelta);

			if (this.CumulativeRep > this.GetRepTarget())
			{
				this.CumulativeRep = this.GetRepTarget();
			}
			if(withRewardPopup)
			{
				return TopDownEditor.NewUI.GenericReward.Create(rewardAfterRootsClosed).AddGrandmasterPoints(repDelta, nonCumulativeRepBefore);
			}

			return null;
		}

		internal void AddStoredRep(int repDelta, int shopid)
		{
			if (!this.StoredRepPerShop.ContainsKey(shopid))
			{
				this.StoredRepPerShop.Add(shopid, 0);
			}
			// For example, with target 5000, CumulativeRep 4000, 800 already stored and a delta of
			// 500, the total 5300 exceeds 5000, so this shop gets only 200.
			if (this.CumulativeRep + this.GetTotalShopRep() + repDelta <= this.GetRepTarget())
			{
				this.StoredRepPerShop[shopid] += repDelta;
			}
			else
			{
				this.StoredRepPerShop[shopid] += this.GetRepTarget() - this.CumulativeRep - this.GetTotalShopRep();
			}
		}

		private int GetTotalShopRep()
		{
			var sum = 0;
			foreach (KeyValuePair<int, int> kvp in this.StoredRepPerShop)
			{
				sum += kvp.Value;
			}
			return sum;
		}

		/// <summary>
		/// Pulls rep back inside the current level's band. It is raised to the previous target if
		/// below it, or lowered to one under the current target if above it.
		/// </summary>
		internal void AdjustForBalance()
		{
			if (this.Level > 1 && this.GetRepTarget(this.Level - 1) > this.CumulativeRep)
			{
				this.CumulativeRep = this.GetRepTarget(this.Level - 1);
			}
			else if (this.CumulativeRep > this.GetRepTarget())
			{
				this.CumulativeRep = this.GetRepTarget() - 1;
			}
		}
	}
}
