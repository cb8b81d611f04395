/*
 * Tracks a fixed set of named skills, each with its own level and experience counter. SkillData's
 * constructor puts the same Skill instances held in its fields into AllSkills, so a change made
 * through a field also appears in the list. GainXP adds experience. When the counter reaches the
 * threshold, it raises the level, shows a banner, plays a sound, changes the player mode, clears
 * the counter and sets the next threshold.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SkillData
    {
        // FARMING
        public Skill Farmer = new Skill("Farmer", "Hoe");
        public Skill SheepFarmer = new Skill("Sheep farmer", "Shears");
        public Skill CropFarmer = new Skill("Crop farmer", "Sickle");

        // CRAFTING
        public Skill Blacksmith = new Skill("Blacksmith", "Hammer");
        public Skill Alchemist = new Skill("Alchemist", "Potion Bottle");

        // ENTERTAINMENT
        public Skill Bard = new Skill("Bard", "Lute");
        public Skill Musician = new Skill("Musician", "Lyre");

        public Skill Mystic = new Skill("Mystic", "Flute");

        public Skill Explorer = new Skill("Explorer", "Spade");

        // COMBAT

        public Skill Fighter = new Skill("Fighter", "Sword");
        public Skill Warrior = new Skill("Warrior", "Axe");
        public Skill Ranger = new Skill("Ranger", "Bow");
        public Skill Rogue = new Skill("Rogue", "Slingshot");
        public Skill Hunter = new Skill("Hunter", "Crossbow");

        // PROFESSIONS

        /// <summary>
        ///     Dig for ore and gems.
        /// </summary>
        public Skill Miner = new Skill("Miner", "Pickaxe");

        public Skill Fisherman = new Skill("Fisherman", "Rod");

        /// <summary>
        ///     Find snakes, lizards, frogs, etc
        /// </summary>
        public Skill Naturalist = new Skill("Naturalist", "Glass Jar");

        /// <summary>
        /// Only the constructor below fills this list, with 17 entries; a new skill field is left
        /// out of it unless a matching Add is written there.
        /// </summary>
        public List<Skill> AllSkills = new List<Skill>();

        public SkillData()
        {
            AllSkills.Add(Farmer);
            AllSkills.Add(SheepFarmer);
            AllSkills.Add(CropFarmer);
            AllSkills.Add(Blacksmith);
            AllSkills.Add(Alchemist);
            AllSkills.Add(Bard);
            AllSkills.Add(Musician);
            AllSkills.Add(Mystic);
            AllSkills.Add(Explorer);

            AllSkills.Add(Fighter);
            AllSkills.Add(Warrior);
            AllSkills.Add(Ranger);
            AllSkills.Add(Rogue);
            AllSkills.Add(Hunter);

            AllSkills.Add(Miner);
            AllSkills.Add(Fisherman);
            AllSkills.Add(Naturalist);
        }
    }

    public class Skill
    {
        string name;
        string tool;

        public int Level = 0;

        public int CurrentXP = 0;
        public int MaxLevel = 75;
        /// <summary>
        /// Starts at 5 for every skill except Explorer, which the constructor raises to 100 by an
        /// exact match on the name.
        /// </summary>
        public int XPToLevel = 5;

        public Skill(string name, string tool)
        {
            this.name = name;
            this.tool = tool;

            if(name == "Explorer")
                XPToLevel = 100;
        }

        internal string UIString()
        {
            return "Level " + this.Level + ": " + name;
        }

        // Returns if levelled up
        internal bool GainXP(int xpDelta, string UpgradeEffect)
        {
            this.CurrentXP += xpDelta;

            if (CurrentXP >= XPToLevel)
            {
                // A call gains at most one level, and experience past the threshold is dropped
                // when the counter is cleared; with XPToLevel 5 and CurrentXP 3, gaining 10
                // reaches 13, gives level 1, resets the counter to 0 and sets the threshold to 25.
                Level++;

                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, name + " Level " + Level + " Gained!", "You have gained a level in " + name + "!\n" + UpgradeEffect);

                SoundManager.PlaySound("Levelup", 0.2f);

                GameStatePlayGame.player.SetTempPlayerMode(PlayerMode.AnyKeyDismissRead);

                this.CurrentXP = 0;

                // From level 4 on no branch matches, so the threshold stays at 100; after its
                // first level, Explorer's starting 100 is replaced with 25.
                if(Level == 1)
                    XPToLevel = 25;
                else if(Level == 2)
                    XPToLevel = 50;
                else if(Level == 3)
                    XPToLevel = 100;

                return true;
            }

            return false;
        }

        internal float PercentToLevel()
        {
            // Returns a fraction, not a percentage: 10 XP against a threshold of 25 gives 0.4.
            return (float)CurrentXP / (float)XPToLevel;
        }
    }
}
