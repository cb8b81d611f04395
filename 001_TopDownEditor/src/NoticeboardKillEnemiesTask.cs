/*
 * Tracks a noticeboard task to defeat enemies, where each entry in Items counts down kills of one
 * enemy type. On its first Update the task subscribes OnEnemyDefeated to EnemyDefeatedMessage
 * through GlobalMessageService. Because _subscribed is XmlIgnore, a task loaded from save
 * subscribes again on its first Update. Update sums every Remaining value; at zero it sets
 * Completed and unsubscribes. Witch hunter elite tasks with exactly one item build their name and
 * description from text keys formed from the enemy and dungeon enum names, and all other tasks
 * return empty strings there.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    /// <summary>
    /// Holds one enemy type and how many kills of it are still needed. Remaining counts down and
    /// Max is not read here.
    /// </summary>
    public class KillEnemiesTaskItem
    {
        public CombatEntityType EnemyType = CombatEntityType.Dummy;
        public int Max = 1;
        public int Remaining = 1;

        public KillEnemiesTaskItem() { }
    }

    public class NoticeboardKillEnemiesTask : NoticeboardTask
    {
        /// <summary>
        /// When null, GetMapID falls back to the dungeon where the first item's enemy spawns.
        /// </summary>
        public CombatDungeonType? DungeonType = null;
        public List<KillEnemiesTaskItem> Items = new List<KillEnemiesTaskItem>();
        public bool IsWitchHunterEliteTask = false;
        /// <summary>
        /// When set, a kill counts only if its weapon's item lookup is in
        /// InventoryData.LegendarySwords. A kill with no weapon never counts.
        /// </summary>
        public bool NeedsLegendarySword = false;

        [XmlIgnore]
        private bool _subscribed = false;

        public NoticeboardKillEnemiesTask() : base() { }
        public NoticeboardKillEnemiesTask(int triggerUID) : base(triggerUID) { }

        public override CombatDungeonType? GetDungeonType()
        {
            return DungeonType;
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.KillEnemies;
        }

        internal string GetTaskName()
        {
            if (IsWitchHunterEliteTask && Items.Count == 1)
            {
                string name = TextManager.GetLinesByKey("WITCHHUNTER_KILL_ELITE_TASK_NAME")[0].String;
                // The key comes from the enum name, for example MONSTER_NAME_Dummy for
                // CombatEntityType.Dummy. Only the first line of each text entry is used.
                string enemy = TextManager.GetLinesByKey($"MONSTER_NAME_{Items[0].EnemyType}")[0].String;
                return name.Replace("{MONSTERNAME}", enemy);
            }
            return "";
        }

        internal string GetTaskDesc()
        {
            if (IsWitchHunterEliteTask && Items.Count == 1)
            {
                string desc = TextManager.GetLinesByKey("WITCHHUNTER_KILL_ELITE_TASK_DESC")[0].String;
                string dungeon = TextManager.GetLinesByKey($"DUNGEON_NAME_{DungeonType}")[0].String;
                string enemy = TextManager.GetLinesByKey($"MONSTER_NAME_{Items[0].EnemyType}")[0].String;
                return desc.Replace("{MONSTERNAME}", enemy).Replace("{DUNGEONNAME}", dungeon);
            }
            return "";
        }

        protected override string InternalGetTaskDisplayText()
        {
            return GetTaskName();
        }

        protected override string InternalGetNoticeboardText()
        {
            return GetTaskDesc();
        }

        internal override void LogTaskComplete()
        {
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        protected override string InternalGetPinnedTaskText()
        {
            return GetTaskName();
        }

        protected override string InternalGetDisplayDescription()
        {
            return GetTaskDesc();
        }

        internal void OnEnemyDefeated(EnemyDefeatedMessage message)
        {
            if (NeedsLegendarySword)
            {
                if (message.Weapon == null) return;
                if (!InventoryData.LegendarySwords.Contains(message.Weapon.GetItemLookup())) return;
            }

            // Every matching item is decremented, so two items with the same enemy type each count
            // the same kill. Counters stop at zero.
            foreach (KillEnemiesTaskItem item in Items)
            {
                if (item.EnemyType == message.Enemy.EntityType && item.Remaining > 0)
                {
                    item.Remaining--;
                }
            }
        }

        internal override int GetMapID()
        {
            // An explicit DungeonType wins over the first item's spawn dungeon. Toughwood and
            // Jabberwock share one map ID, and any other dungeon, or none, falls back to the base
            // result.
            CombatDungeonType? dungeon = DungeonType;
            if (!dungeon.HasValue && Items.Count > 0)
                dungeon = CombatData.GetDungeonWhereEnemySpawns(Items[0].EnemyType);

            if (dungeon.HasValue)
            {
                switch (dungeon.Value)
                {
                    case CombatDungeonType.Simplewood:
                        return 34;
                    case CombatDungeonType.Midwood:
                        return 35;
                    case CombatDungeonType.Toughwood:
                    case CombatDungeonType.Jabberwock:
                        return 47;
                }
            }

            return base.GetMapID();
        }

        internal override void Update()
        {
            // The flag stops Update from subscribing again on every call.
            if (!_subscribed)
            {
                GlobalMessageService.Subscribe<EnemyDefeatedMessage>(this, OnEnemyDefeated);
                _subscribed = true;
            }

            int remaining = 0;

            foreach (KillEnemiesTaskItem item in Items)
            {
                remaining += item.Remaining;
            }

            // For example, items with Remaining 2 and 0 sum to 2, so the task is not complete. An
            // empty Items list sums to 0 and completes on the first Update.
            if (remaining <= 0)
            {
                Completed = true;
                GlobalMessageService.Unsubscribe<EnemyDefeatedMessage>(this);
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
