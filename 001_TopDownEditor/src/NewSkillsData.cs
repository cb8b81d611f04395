/*
 * Records how many of each item the player has handed in, nested by skill tree, then skill, then
 * item, then count. GiveItem compares the stored count with the requirement from SkillTreeManager,
 * adds one if short, then rechecks the skill. TestSkillUnlock passes only when every listed item
 * meets its requirement, and then adds the reward skill to the player's acquired skills once.
 */
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor
{
	public class NewSkillsData
	{
		public SerializableDictionary<int, SkillTree> skillTrees;

		public NewSkillsData()
		{
			skillTrees = new SerializableDictionary<int, SkillTree>();
		}

		/// <summary>
		/// Creates any missing tree, skill and item entries, with counts starting at 0, so the
		/// indexers used elsewhere find a value. As a result, merely reading a quantity also adds
		/// entries.
		/// </summary>
		void CheckEntryExists(int skillTree, int skill, int item)
		{

			if (!skillTrees.ContainsKey(skillTree))
			{
				skillTrees[skillTree] = new SkillTree();
			}
			
			if(!skillTrees[skillTree].skills.ContainsKey(skill))
			{
				skillTrees[skillTree].skills[skill] = new SkillTree.Skill();
			}
			
			if(!skillTrees[skillTree].skills[skill].itemsGiven.ContainsKey(item))
			{
				skillTrees[skillTree].skills[skill].itemsGiven[item] = 0;
			}
		}

		public bool GiveItem(int skillTree, int skill, int item)
		{
			var requirement = this.GetItemRequiredQuantity(skillTree, skill, item);
			var current = this.GetItemCurrentQuantity(skillTree, skill, item);
			// Hands in one item per call. For example, with 2 given of 3 required, the count
			// becomes 3 and the unlock check runs; a further call returns false and changes
			// nothing.
			if(current < requirement)
			{
				skillTrees[skillTree].skills[skill].itemsGiven[item]++;

				this.TestSkillUnlock(skillTree, skill);
				return true;
			}
			return false;
		}

		public bool TestSkillUnlock(int skillTree, int skill)
		{
			SkillLine skillLine = SkillTreeManager.SkillTreesLookup[skillTree].skillLines[skill];
			foreach (int id in skillLine.ItemIDs)
			{
				if (!this.HasGivenEnoughItems(skillTree, skill, id))
				{
					return false;
				}
			}

			if(skillLine.GivesSkill)
			{
				// The Contains check keeps the reward from being added twice when the skill is
				// tested again after it has unlocked.
				if(!GameStatePlayGame.saveData.PlayerData.AcquiredSkills.Contains(skillLine.RewardUID))
				{
					GameStatePlayGame.saveData.PlayerData.AcquiredSkills.Add(skillLine.RewardUID);
				}
			}
			
			return true;
		}

		public int GetItemCurrentQuantity(int skillTree, int skill, int item)
		{
			CheckEntryExists(skillTree, skill, item);
			return skillTrees[skillTree].skills[skill].itemsGiven[item];
		}

		public int GetItemRequiredQuantity(int skillTree, int skill, int item)
		{
			return SkillTreeManager.SkillTreesLookup[skillTree].GetQuantityRequirement(skill, item);
		}
		public bool HasGivenEnoughItems(int skillTree, int skill, int item)
		{
			var currentGiven = this.GetItemCurrentQuantity(skillTree, skill, item);
			var requiredQuantity = this.GetItemRequiredQuantity(skillTree, skill, item);
			return currentGiven >= requiredQuantity;
		}
		
		public class SkillTree
		{
			public SerializableDictionary<int, Skill> skills;

			public SkillTree()
			{
				skills = new SerializableDictionary<int, Skill>();
			}
			public class Skill
			{
				public SerializableDictionary<int, int> itemsGiven;

				public Skill()
				{
					itemsGiven = new SerializableDictionary<int, int>();

				}
			}
		}
	}
}
