/*
 * Holds the player's Kynseed tree state: a random seed made at construction, ids of fruit on the
 * ground, and one YearData record per year. NewYear stores the brass count as the current record's
 * end, archives the record and starts a new one opening at that same count. It does this only once
 * the tree is planted and the player has reached adult age; otherwise the current record keeps
 * accumulating.
 */
using MonoProtoFramework;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace TopDownEditor
{
	public class KynseedTree
	{
		public int Seed;

		/// <summary>
		/// Skipped by XML serialization, so after loading it keeps its initial value of false.
		/// </summary>
		[XmlIgnore]
		public bool DroppedFruit = false;

		public List<int> FruitOnTheGround = new List<int>();

		public YearData CurrentYear = new YearData();
		public List<YearData> Years = new List<YearData>();

		public KynseedTree()
		{
			this.Seed = BaseGame.randgenerator.Next(int.MaxValue);
		}

		public void NewYear()
		{
			if(GameStatePlayGame.saveData.PlayerData.KynseedPlanted && GameStatePlayGame.player.Age >= ScriptSim_NPC.AdultChange)
			{
				this.CurrentYear.EndBrass = GameStatePlayGame.saveData.PlayerData.BrassCount;
				this.Years.Add(this.CurrentYear);
				this.CurrentYear = new YearData();
				this.CurrentYear.StartBrass = GameStatePlayGame.saveData.PlayerData.BrassCount;
			}
		}

		public class YearData
		{
			public enum ChallengeTypes
			{
				Stamina,
				Fairweather,
				Stat
			}

			public bool Taxed;
			public bool Love;
			public List<int> Children = new List<int>();
			public List<int> CompleteChallenges = new List<int>();

			public int StartBrass;
			public int EndBrass;
			public int CombatWins;
			public int ShopApoth;
			public int ShopBlack;
			public int ShopGood;

			/// <summary>
			/// Recording a child also sets the Love flag for that year.
			/// </summary>
			public void AddChild(int uniqueId)
			{
				this.Love = true;
				this.Children.Add(uniqueId);
			}

			public void AddCompleteChallenge(ChallengeTypes type)
			{
				this.CompleteChallenges.Add((int)type);
			}
		}
	}
}
