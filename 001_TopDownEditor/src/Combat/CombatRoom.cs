/*
 * Describes the contents of one combat room: a room type, at most one spawn per character
 * location, and a list of bonus loot drops. Each spawn is built in one of two ways. A plain entity
 * type leaves the loot, dialogue, sprite and rescue fields null. A Specials value picks an elite
 * hag entity type together with its dialogue character, its intro and defeat keys, and a sprite
 * name.
 */
using System;
using System.Collections.Generic;

namespace TopDownEditor.Combat

{
    internal struct CombatRoomSpawn
    {
        public CombatEntityType EntityType;
        public CombatLootDrop? LootDrop;
        public string dialogueCharacter, dialogueKeyIntro, dialogueKeyDefeated, fakeSprite;
        public NoticeboardRescueTask rescueTask;

        public enum Specials
        {
            HagSally, HagAlice, HagBetty
        }

        public CombatRoomSpawn(CombatEntityType entityType)
        {
            this.EntityType = entityType;
            this.LootDrop = null;
            this.dialogueCharacter = null;
            this.dialogueKeyIntro = null;
            this.dialogueKeyDefeated = null;
            this.fakeSprite = null;
            this.rescueTask = null;
        }

        /// <summary>
        /// Each path that returns assigns every field, which a struct constructor needs. LootDrop
        /// and rescueTask are always null here and stay null unless set on the struct afterwards.
        /// </summary>
        public CombatRoomSpawn(Specials special)
        {
            this.LootDrop = null;
            this.rescueTask = null;

            switch (special)
            {
                case Specials.HagSally:
                    this.EntityType = CombatEntityType.EliteForestHag;
                    this.dialogueCharacter = "HagSally";
                    this.dialogueKeyIntro = "HagSally_Intro";
                    this.dialogueKeyDefeated = "HagSally_Defeated";
                    this.fakeSprite = "rowan";
                    break;
                case Specials.HagBetty:
                    this.EntityType = CombatEntityType.EliteNightHag;
                    this.dialogueCharacter = "HagBetty";
                    this.dialogueKeyIntro = "HagBetty_Intro";
                    this.dialogueKeyDefeated = "HagBetty_Defeated";
                    this.fakeSprite = "cow";
                    break;
                case Specials.HagAlice:
                    this.EntityType = CombatEntityType.EliteWaterHag;
                    this.dialogueCharacter = "HagAlice";
                    this.dialogueKeyIntro = "HagAlice_Intro";
                    this.dialogueKeyDefeated = "HagAlice_Defeated";
                    this.fakeSprite = "sword";
                    break;
                // A Specials value outside the three named ones, such as one cast from an int,
                // throws here instead of producing a half-filled spawn.
                default:
                    throw new Exception("Nope");
            }
        }
    }
    internal class CombatRoom
    {
        public CombatRoomType RoomType;

        public bool IsCombatRoom => this.RoomType == CombatRoomType.Combat || this.RoomType == CombatRoomType.EliteCombat;

        /// <summary>
        /// Keyed by location, so adding a second spawn for the same location with Add throws, while
        /// the indexer replaces the old one.
        /// </summary>
        internal readonly Dictionary<CharacterNode.Locations, CombatRoomSpawn> Spawns = new Dictionary<CharacterNode.Locations, CombatRoomSpawn>();
        internal readonly List<CombatLootDrop> BonusDrops = new List<CombatLootDrop>();
    }
}
