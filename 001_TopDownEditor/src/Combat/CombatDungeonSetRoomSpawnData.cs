/*
 * Groups the spawn entries for one room number at one difficulty level.
 */
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    struct CombatDungeonSetRoomSpawnData
    {
        public int DifficultyLevel;
        public int RoomNumber;
        public List<CombatDungeonSetSpawnData> Spawns;
    }
}
