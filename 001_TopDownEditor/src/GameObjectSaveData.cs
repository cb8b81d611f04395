/*
 * Holds one public integer, SaveID; the constructor sets nothing.
 */
namespace TopDownEditor
{
    public class GameObjectSaveData
    {
        public int SaveID;

        public GameObjectSaveData()
        {
        }
    }
}
