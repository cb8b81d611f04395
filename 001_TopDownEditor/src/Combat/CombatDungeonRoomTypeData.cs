/*
 * Pairs a combat room type with a count; the constructor sets both fields together.
 */
namespace TopDownEditor.Combat
{
    struct CombatDungeonRoomTypeData
    {
        public CombatRoomType RoomType;
        public int Count;

        public CombatDungeonRoomTypeData(CombatRoomType roomType, int count)
        {
            RoomType = roomType;
            Count = count;
        }
    }
}
