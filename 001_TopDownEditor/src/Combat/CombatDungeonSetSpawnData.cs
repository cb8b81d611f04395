/*
 * Pairs a character node location with a combat entity type; the constructor sets both together.
 */
namespace TopDownEditor.Combat
{
    struct CombatDungeonSetSpawnData
    {
        public CharacterNode.Locations Location;
        public CombatEntityType EntityType;

        public CombatDungeonSetSpawnData(CharacterNode.Locations node, CombatEntityType entityType)
        {
            Location = node;
            EntityType = entityType;
        }
    }
}
